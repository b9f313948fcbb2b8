/*
 * Code-behind for a delivery window backed by DeliveryPDDViewModel. The parameterized constructor
 * first runs the parameterless one to load the XAML. It then gives a new view model the trade list
 * and login info, binds it as DataContext and calls Init last. GetInstance returns the static
 * Instance field, which the Closed handler clears to null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using ListBox = System.Windows.Controls.ListBox;
using Zenmetra.ViewModels;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using Zenmetra.DAL;
using DevExpress.Xpf.Printing;
using System.Net.Http;
using log4net.Appender;
using System.Web;

namespace Zenmetra
{
    /// <summary>
    /// DeliveryPDD.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryPDD : BaseWindow
    {
        public DeliveryPDD()
        {
            InitializeComponent();
        }

        private static DeliveryPDD Instance;

        internal static DeliveryPDD GetInstance()
        {
            return Instance;
        }

        public DeliveryPDDViewModel ViewModel { get; set; }
        public DeliveryPDD(List<TradeInfo> tradeList,ViewModels.LoginInfo loginInfo)
            :this()
        {
            ViewModel = new DeliveryPDDViewModel();
            ViewModel.tradeList = tradeList;
            ViewModel.loginInfo = loginInfo;
            this.DataContext = ViewModel;
            // Init is called after both fields and the DataContext are set, so it works on the
            // caller's data.
            ViewModel.Init();
        }
  
        private void _win_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }
    }
}
