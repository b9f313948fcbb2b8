/*
 * Opens a delivery window for a trade list and a login: both go onto a new view model, which is
 * set as the data context before its Init runs, and a static field holds a shared instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    public partial class DeliveryYL : BaseWindow
    {
        public DeliveryYL()
        {
            InitializeComponent();
        }

        static DeliveryYL win;

        /// <summary>
        /// May return null, since win_Closed clears the static reference.
        /// </summary>
        internal static DeliveryYL GetInstance()
        {
            return win;
        }

        public DeliveryYLViewModel ViewModel { get; set; }
        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs first.
        /// </summary>
        public DeliveryYL(List<TradeInfo> tradeList,LoginInfo loginInfo)
            : this()
        {
            this.ViewModel = new DeliveryYLViewModel();
            this.ViewModel.tradeList = tradeList;
            this.ViewModel.loginInfo = loginInfo;
            this.DataContext = this.ViewModel;

            this.ViewModel.Init();
        }
        private void win_Closed(object sender, EventArgs e)
        {
            win = null;
        }
    }
}
