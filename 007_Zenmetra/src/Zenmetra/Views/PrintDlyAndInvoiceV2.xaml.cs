/*
 * Code-behind for a print window over orders grouped by string key: each constructor builds a
 * PrintDlyAndInvoiceViewModelV2 from the given flags, calls Init with the window, binds it as
 * DataContext and exposes it via ViewModel, and both close events are forwarded to it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// 打印发货单窗口
    /// </summary>
    public partial class PrintDlyAndInvoiceV2 : BaseWindow
    {
        public PrintDlyAndInvoiceViewModelV2 ViewModel { get; set; }
        public PrintDlyAndInvoiceV2(Dictionary<string, List<Models.TradeInfo>> mdOrders, bool genPrintNo
                                , bool isGarroren, bool isReGenerateOld, bool isThreePl = false)
        {
            InitializeComponent();
            var viewModel = new PrintDlyAndInvoiceViewModelV2(mdOrders, genPrintNo, isGarroren, isReGenerateOld, isThreePl);
            viewModel.Init(this);
            this.DataContext = viewModel;
            this.ViewModel = viewModel;
        }

        //v3.5.1 增加系统单号和用户发货单对应关系，多用户
        public PrintDlyAndInvoiceV2(Dictionary<string, List<Models.TradeInfo>> mdOrders, Dictionary<string, Models.UserDlyFormsInfo> userDlyForms, bool genPrintNo
                                , bool isGarroren, bool isReGenerateOld, bool isSmart, bool isThreePl = false)
        {
            InitializeComponent();
            var viewModel = new PrintDlyAndInvoiceViewModelV2(mdOrders, userDlyForms, genPrintNo, isGarroren, isReGenerateOld, isSmart, isThreePl);
            viewModel.Init(this);
            this.DataContext = viewModel;
            this.ViewModel = viewModel;
            // Only this overload hands the view model the ListView control; the other constructor
            // leaves that property as it is.
            this.ViewModel.ListView = this.ListView;

        }

        private void _win_Closed(object sender, EventArgs e)
        {
            this.ViewModel.WinClosedCommand.Execute(this);
        }

        /// <summary>
        /// The CancelEventArgs is passed along, so the view model can stop the window from closing.
        /// </summary>
        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ViewModel.WindowClosing(this, e);
        }
    }
}
