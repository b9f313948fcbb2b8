/*
 * Opens a window for delaying the receive time of a list of trades for a logged-in user. A
 * TradeDelayViewModel holds the trades and login info and is bound as DataContext. Closing is
 * blocked until that view model reports ready.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json.Linq;
using Dialogs;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using TradeDelay;

namespace Zenmetra.Views {
    /// <summary>
    /// DelayRecTime.xaml 的交互逻辑
    /// </summary>
    public partial class DelayRecTime : BaseWindow {
        
        private TradeDelayViewModel vm { get; set; }

        public DelayRecTime(List<TradeInfo> tradelist, LoginInfo loginInfo) {
            InitializeComponent();
            var vm = new TradeDelayViewModel(tradelist, loginInfo);
            // The progress indicator is hidden up front, before any delay work is started.
            vm.HideProgress();
            this.DataContext = vm;
            this.vm = vm;
        }


        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // While IsReady is false, a prompt asks the user to set the receive time, and setting
            // e.Cancel keeps the window open; once ready, closing proceeds normally.
            if (vm.IsReady == false) {
                MessageBoxHelper.ShowMessage("请快速设置收货时间", "提示", MessageBoxButton.OK, MessageBoxImage.Question);
                e.Cancel = true;
            }
        }

    }
}
