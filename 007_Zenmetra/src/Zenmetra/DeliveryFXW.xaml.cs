/*
 * Code-behind for a BaseWindow that takes a TradeInfo list and a LoginInfo and hands them to a new
 * DeliveryFXWViewModel. It then makes that view model the DataContext and runs its Init. The
 * closed handler sets to null the static Instance field that GetInstance returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zenmetra.ViewModels;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Controls;

namespace Zenmetra
{
    /// <summary>
    /// DeliveryFXW.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryFXW : BaseWindow
    {
        public DeliveryFXW()
        {
            InitializeComponent();
        }


        private static DeliveryFXW Instance;

        public DeliveryFXWViewModel ViewModel { get; set; }

        internal static DeliveryFXW GetInstance()
        {
            return Instance;
        }

        public DeliveryFXW(List<TradeInfo> tradeList, LoginInfo loginInfo)
            : this()
        {
            ViewModel = new DeliveryFXWViewModel();
            // The list reference is assigned, not copied, so the view model and the caller share
            // the same list.
            ViewModel.tradeList = tradeList;

            ViewModel.LoginInfo = loginInfo;
            this.DataContext = ViewModel;


            // Init runs only after both inputs are set and the view model is the DataContext.
            ViewModel.Init();

        }

        private void DeliveryFXW_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }
    }
}
