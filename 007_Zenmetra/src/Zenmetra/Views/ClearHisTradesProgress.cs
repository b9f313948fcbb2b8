/*
 * Shows progress while historical trades between two dates are cleared. The constructor builds the
 * view model from the dates and stores this window in a static field for GetInstance. On load the
 * view model is initialised and only then bound. Closing is refused until the view model reports
 * that it has finished.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Dialogs;

namespace Zenmetra.Views
{
    /// <summary>
    /// ClearHisTradesProgress.xaml 的交互逻辑
    /// </summary>
    public partial class ClearHisTradesProgress : BaseWindow
    {
        private static ClearHisTradesProgress Instance;

        public ClearHisTradesProgressViewModel ViewModel { get; set; } 

        public ClearHisTradesProgress(System.DateTime beginDate, System.DateTime endDate)
        {
            InitializeComponent();
            // Each new window overwrites the field. Nothing here clears it, so GetInstance returns
            // the latest window even after it closes.
            Instance = this;
            ViewModel = new ClearHisTradesProgressViewModel(beginDate, endDate);
        }

        internal static ClearHisTradesProgress GetInstance()
        {
            return Instance;
        }

        private void _win_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs before DataContext is assigned, so the bindings first see the initialised
            // state.
            ViewModel.Init();
            this.DataContext = ViewModel;
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ViewModel.isFinished)
            {
                MessageBoxHelper.ShowMessage("正在进行数据清理,请稍后...", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Cancelling keeps the window open while isFinished is false. The user sees a
                // warning instead.
                e.Cancel =true;
            }
        }

    }
}
