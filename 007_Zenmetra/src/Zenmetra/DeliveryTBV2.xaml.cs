/*
 * Hosts a window backed by a DeliveryTBV2ViewModel, which the parameterized constructor fills with
 * the trade list, login info and delivery type, binds as DataContext and then initializes. A
 * static slot exposes the active window and is cleared when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using System.Windows.Interactivity;
using Zenmetra.Models;
namespace Zenmetra
{
    /// <summary>
    /// DeliveryTBV2.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryTBV2 : BaseWindow
    {
        public DeliveryTBV2()
        {
            InitializeComponent();
        }

        private DeliveryTBV2ViewModel _viewModel;
        private static DeliveryTBV2 _instance;

        internal static DeliveryTBV2 GetActiveInstance()
        {
            return _instance;
        }

        public DeliveryTBV2ViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
            }
        }

        /// <summary>
        /// Runs InitializeComponent first via this(); the three inputs are assigned before Init so
        /// that Init can read them.
        /// </summary>
        public DeliveryTBV2(List<Models.TradeInfo> tradeList, ViewModels.LoginInfo loginInfo, DeliveryType dlyType)
            : this()
        {
            ViewModel = new DeliveryTBV2ViewModel();
            ViewModel.tradeList = tradeList;
            ViewModel.loginInfo = loginInfo;
            ViewModel.dlyType = dlyType;
            DataContext = ViewModel;
            ViewModel.Init();
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            _instance = null;
        }
    }
}
