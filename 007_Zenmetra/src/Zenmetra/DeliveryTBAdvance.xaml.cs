/*
 * Opens a delivery window whose view model takes the window's _win member along with the trade
 * list, login and delivery type, becomes the data context and is then initialized; a static field
 * holds a shared instance.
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
    public partial class DeliveryTBAdvance : BaseWindow
    {
        public DeliveryTBAdvance()
        {
            InitializeComponent();
        }

        static DeliveryTBAdvance win;

        /// <summary>
        /// Returns the shared static reference, which win_Closed resets to null.
        /// </summary>
        internal static DeliveryTBAdvance GetInstance()
        {
            return win;
        }

        public DeliveryTBAdvanceViewModel ViewModel { get; set; }
        public DeliveryTBAdvance(List<TradeInfo> tradeList, LoginInfo loginInfo, DeliveryType dlyType)
            : this()
        {
            this.ViewModel = new DeliveryTBAdvanceViewModel(this._win);
            this.ViewModel.tradeList = tradeList;
            this.ViewModel._loginInfo = loginInfo;
            this.ViewModel.dlyType = dlyType;
            this.DataContext = this.ViewModel;

            // Init runs only after all three inputs and the data context are in place.
            this.ViewModel.Init();
        }

        private void win_Closed(object sender, EventArgs e)
        {
            win = null;
        }
    }
}
