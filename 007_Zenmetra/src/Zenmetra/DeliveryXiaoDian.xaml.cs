/*
 * Delivery window for a list of trades. The constructor gives a new DeliveryXiaoDianViewModel the
 * trades, the login info and the DeliveryType, binds it as DataContext and then calls Init.
 * GetCurrentWindow reads a static field shared by all instances, and Window_Closed resets that
 * field to null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Newtonsoft.Json;
using System;
using Zenmetra.Utility;

namespace Zenmetra
{
    /// <summary>
    /// Interaction logic for DeliveryXiaoDian.xaml
    /// </summary>
    public partial class DeliveryXiaoDian : Zenmetra.Controls.BaseWindow
    {
        private static DeliveryXiaoDian currentWindow;

        internal static DeliveryXiaoDian GetCurrentWindow()
        {
            return currentWindow;
        }

        public DeliveryXiaoDianViewModel ViewModel { get; set; }

        public DeliveryXiaoDian(List<TradeInfo> tradeList, LoginInfo loginInfo,DeliveryType dlyType)
        {
            InitializeComponent();
            this.ViewModel = new DeliveryXiaoDianViewModel();
            this.ViewModel.tradeList = tradeList;
            this.ViewModel.loginInfo = loginInfo;
            this.ViewModel.dlyType = dlyType;
            this.DataContext = this.ViewModel;
            // Init comes last, so tradeList, loginInfo and dlyType are already set when it runs.
            this.ViewModel.Init();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            currentWindow = null;
        }
    }
}
