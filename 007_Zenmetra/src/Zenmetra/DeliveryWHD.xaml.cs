/*
 * Code-behind for a BaseWindow that takes a TradeInfo list and a LoginInfo and hands them to a new
 * DeliveryWHDViewModel. It then makes that view model the DataContext and runs its Init. The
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
    /// DeliveryWHD.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryWHD : BaseWindow
    {
        public DeliveryWHD()
        {
            InitializeComponent();
        }


        private static DeliveryWHD Instance;

        public DeliveryWHDViewModel ViewModel { get; set; }

        internal static DeliveryWHD GetInstance()
        {
            return Instance;
        }

        public DeliveryWHD(List<TradeInfo> tradeList, LoginInfo loginInfo)
            : this()
        {
            ViewModel = new DeliveryWHDViewModel();
            // The list reference is assigned, not copied, so the view model and the caller share
            // the same list.
            ViewModel.tradeList = tradeList;

            ViewModel.LoginInfo = loginInfo;
            this.DataContext = ViewModel;


            // Init runs only after both inputs are set and the view model is the DataContext.
            ViewModel.Init();

        }

        private void DeliveryWHD_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }
    }
}
