/*
 * Shows a delivery-note and invoice printing window. Each parameterized constructor builds a view
 * model from orders grouped by string key, hands this window to its Init, then binds it as
 * DataContext and exposes it through ViewModel. Window close events are forwarded to that view
 * model. A static field keeps the last window built so other code can reach it through
 * GetInstance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// PrintDlyAndInvoice.xaml 的交互逻辑
    /// </summary>
    public partial class PrintDlyAndInvoice : Zenmetra.Controls.BaseWindow
    {

        /// <summary>
        /// Each construction overwrites this reference, and neither close handler clears it.
        /// </summary>
        private static PrintDlyAndInvoice _instance;
        public PrintDlyAndInvoice()
        {
            InitializeComponent();
            _instance = this;
        }
        /// <summary>
        /// 获取视图模型
        /// </summary>
        public PrintDlyAndInvoiceViewModel ViewModel { get; set; }

        internal static PrintDlyAndInvoice GetInstance()
        {
            return _instance;
        }

        public PrintDlyAndInvoice(Dictionary<string, List<TradeInfo>> mdOrders, bool genPrintNo, bool isGarroren, bool isReGenerateOld)
            : this()
        {
            // TxtMsg is set in the object initializer, so it is already assigned when Init
            // receives this window.
            var viewModel = new PrintDlyAndInvoiceViewModel(mdOrders, genPrintNo, isGarroren, isReGenerateOld)
            {
                TxtMsg = message
            };
            // Init runs before DataContext is assigned, so bindings first see an initialized view
            // model.
            viewModel.Init(this);
            DataContext = viewModel;
            ViewModel = viewModel;
        }

        public PrintDlyAndInvoice(Dictionary<string, List<TradeInfo>> mdOrders, Dictionary<string, UserDlyFormsInfo> userDlyForms,
            bool genPrintNo, bool isGarroren, bool isReGenerateOld, bool isCainiao,int totalCount)
            : this()
        {
            // Same flow as the other constructor, but it also passes per-user delivery forms, the
            // isCainiao flag and totalCount.
            var viewModel = new PrintDlyAndInvoiceViewModel(mdOrders, userDlyForms, genPrintNo, isGarroren, isReGenerateOld, isCainiao, totalCount)
            {
                TxtMsg = message
            };
            viewModel.Init(this);
            DataContext = viewModel;
            ViewModel = viewModel;
        }


        private void _win_Closed(object sender, System.EventArgs e)
        {
            ViewModel.WinClosedCommand.Execute(this);
        }

        private void _win_Closing(object sender, CancelEventArgs e)
        {
            // Passing the CancelEventArgs through lets the view model cancel the close by setting
            // Cancel.
            ViewModel.WindowClosing(this, e);
        }
    }
}
