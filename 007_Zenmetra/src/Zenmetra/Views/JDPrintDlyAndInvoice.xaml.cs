/*
 * Hosts a window driven by a JDPrintDlyAndInvoiceViewModel. Both data constructors build the view
 * model from the orders, flags and login info, let it initialize against this window, then bind it
 * as DataContext. The overload that takes user delivery forms also hands the ListView to the view
 * model. The window's Closing and Closed events are forwarded to the view model.
 */
using Gma.QrCodeNet.Encoding;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Thread = System.Threading.Thread;
using Zenmetra.Controls;
using System.Windows.Markup;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// JDPrintDlyAndInvoice.xaml 的交互逻辑
    /// </summary>
    public partial class JDPrintDlyAndInvoice : BaseWindow
    {
        public JDPrintDlyAndInvoice()
        {
            InitializeComponent();
        }

        public JDPrintDlyAndInvoiceViewModel ViewModel { get; set; }

        public JDPrintDlyAndInvoice(List<TradeInfo> mdOrders,bool genPrintNo, bool isGarroren, bool isReGenerateOld, LoginInfo loginInfo)
            : this()
        {
            var vm = new JDPrintDlyAndInvoiceViewModel(mdOrders, genPrintNo, isGarroren, isReGenerateOld, loginInfo);
            // Init receives the window before DataContext is set, so it runs before any bindings
            // resolve against the view model.
            vm.Init(this);
            DataContext = vm;
            ViewModel = vm;
        }

        public JDPrintDlyAndInvoice(List<TradeInfo> mdOrders, UserDlyFormsInfo userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld, LoginInfo loginInfo) 
            : this()
        {
            var vm = new JDPrintDlyAndInvoiceViewModel(mdOrders, userDlyForms, genPrintNo, isGarroren, isReGenerateOld, loginInfo);
            vm.Init(this);
            DataContext = vm;
            ViewModel = vm;
            ViewModel.ListView = ListView;
        }

        private void _win_Closed(object sender, EventArgs e)
        {
            ViewModel.WinClosedCommand.Execute(this);
        }

        /// <summary>
        /// The view model gets the CancelEventArgs, so it can set Cancel to keep the window open.
        /// </summary>
        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ViewModel.WindowClosing(this, e);
        }
    }
}
