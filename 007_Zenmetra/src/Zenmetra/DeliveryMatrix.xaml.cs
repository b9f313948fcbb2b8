/*
 * Code-behind for a window that builds a DeliveryMatrixViewModel from a trade list, login info and
 * delivery type, binds it as the data context, then initialises it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;

namespace Zenmetra
{
    /// <summary>
    /// DeliveryMatrix.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryMatrix : BaseWindow
    {
        public DeliveryMatrix()
        {
            InitializeComponent();
        }

        private static DeliveryMatrix _current;

        internal static DeliveryMatrix GetCurrentInstance()
        {
            return _current;
        }

        public DeliveryMatrixViewModel ViewModel { get; set; }
        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs first; tradeList,
        /// LoginInfo and dlyType are all assigned, and DataContext set, before Init runs.
        /// </summary>
        public DeliveryMatrix(List<TradeInfo> tradeList, LoginInfo loginInfo, DeliveryType dlyType)
            : this()
        {
            ViewModel = new DeliveryMatrixViewModel();
            ViewModel.tradeList = tradeList;
            ViewModel.LoginInfo = loginInfo;
            ViewModel.dlyType = dlyType;
            this.DataContext = ViewModel;
            ViewModel.Init();
        }

        private void DeliveryMatrix_Closed(object sender, EventArgs e)
        {
            // Clears the shared static reference on close, so GetCurrentInstance returns null
            // afterwards.
            _current = null;
        }
    }
}
