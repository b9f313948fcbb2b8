/*
 * Window that builds a PrintRemaindViewModel from trades grouped by string key, the app config
 * list, the delivery bill settings and the regenerate-print-number flag, initializes it, and makes
 * it both the DataContext and the ViewModel property. When the window is closing, if the view
 * model's ShopList still holds entries, the user is asked a Yes/No question before closing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Controls;
using Zenmetra.Helper;
using Zenmetra.BLL;
using Dialogs;

namespace Zenmetra.Views
{
    /// <summary>
    /// PrintRemaind.xaml 的交互逻辑
    /// </summary>
    public partial class PrintRemaind : BaseWindow
    {
        public PrintRemaindViewModel ViewModel { get; set; }
        public PrintRemaind(Dictionary<string, List<TradeInfo>> list, List<AppConfigInfo> appConfigList, List<DeliveryBillSettingInfo> deliverylist, bool isReGeneratePrintNo)
        {
            InitializeComponent();
            PrintRemaindViewModel vm = new PrintRemaindViewModel(list,appConfigList,deliverylist, isReGeneratePrintNo);
            // Init runs before the view model becomes the DataContext, so bindings attach to its
            // already initialized state.
            vm.Init();
            this.DataContext = vm;
            this.ViewModel = vm;
        }
        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool needShowDialog = false;
            if (ViewModel.ShopList.Count > 0)
            {
                needShowDialog = true;
            }

            if (needShowDialog)
            {
                if (MessageBoxResult.Yes != MessageBoxHelper.ShowMessage("退出后未打印，确认取消打印吗？", "询问提示", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    // Setting Cancel keeps the window open, so only a Yes answer closes it; an
                    // empty ShopList closes without asking.
                    e.Cancel = true;
                }
            }
            
        }
    }
}
