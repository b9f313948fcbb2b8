/*
 * Delivery window for a given list of trades. The constructor passes the trades and login info to
 * a new DeliveryJXViewModel, binds it as DataContext and then calls Init. GetCurrentWindow reads a
 * static field shared by all instances, and Window_Closed resets that field to null.
 */
namespace Zenmetra
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;
    using Zenmetra.Utility;
    using Zenmetra.BLL;
    using Zenmetra.DAL;
    using System.Windows.Media.Animation;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for DeliveryJX.xaml
    /// </summary>
    public partial class DeliveryJX : Zenmetra.Controls.BaseWindow
    {
        private static DeliveryJX currentWindow;

        internal static DeliveryJX GetCurrentWindow()
        {
            return currentWindow;
        }

        public DeliveryJXViewModel ViewModel { get; set; }

        public DeliveryJX(List<TradeInfo> tradeList, LoginInfo loginInfo)
        {
            InitializeComponent();
            this.ViewModel = new DeliveryJXViewModel();
            this.ViewModel.tradeList = tradeList;
            this.ViewModel.LoginInfo = loginInfo;
            this.DataContext = this.ViewModel;
            // Init is called only after tradeList and LoginInfo are set, so it can use both.
            this.ViewModel.Init();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            currentWindow = null;
        }
    }
}
