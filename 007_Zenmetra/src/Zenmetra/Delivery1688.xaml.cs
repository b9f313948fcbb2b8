/*
 * Opens a delivery window for a trade list and a login: both are handed to a view model, which
 * becomes the data context and is then initialized, while a static field holds a shared instance.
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
    public partial class Delivery1688 : BaseWindow
    {
        public Delivery1688()
        {
            InitializeComponent();
        }

        static Delivery1688 win;

        internal static Delivery1688 GetInstance()
        {
            return win;
        }

        public Delivery1688ViewModel ViewModel { get; set; }
        /// <summary>
        /// Chaining to this() runs InitializeComponent before the view model is bound.
        /// </summary>
        public Delivery1688(List<TradeInfo> tradeList,LoginInfo loginInfo)
            : this()
        {
            Delivery1688ViewModel vm = new Delivery1688ViewModel();
            vm.tradeList = tradeList;
            vm.loginInfo = loginInfo;
            this.ViewModel = vm;
            this.DataContext = this.ViewModel;

            // Init is called last, once the trade list and login are already on the bound view
            // model.
            this.ViewModel.Init();
        }

        private void win_Closed(object sender, EventArgs e)
        {
            win = null;
        }
    }
}
