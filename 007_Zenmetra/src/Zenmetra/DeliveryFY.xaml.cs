/*
 * Delivery window: it wraps the trades and login info in a DeliveryFYViewModel, binds it as
 * DataContext and calls Init. A static field tracks a current instance, which Dlg_Closed resets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;


namespace Zenmetra
{
    /// <summary>
    /// DeliveryFY.xaml 的交互逻辑（发货处理）
    /// </summary>
    public partial class DeliveryFY : BaseWindow
    {

        /// <summary>
        /// Shared by every DeliveryFY and can be null, since Dlg_Closed sets it back to null.
        /// </summary>
        static DeliveryFY instance;

        internal static DeliveryFY GetCurrentInstance()
        {
            return instance;
        }

        public DeliveryFY()
        {  
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs first; Init is
        /// called last, once trades, login and DataContext are set.
        /// </summary>
        public DeliveryFY(List<TradeInfo> tradeList,LoginInfo loginInfo)
            : this()
        {
            ViewModel = new DeliveryFYViewModel();     
            ViewModel.tradeList = tradeList;
            ViewModel.LoginInfo = loginInfo;
            this.DataContext = ViewModel;
            ViewModel.Init();
        }

        public DeliveryFYViewModel ViewModel{ get; set; }

        void Dlg_Closed(object sender, EventArgs e)
        {
            instance = null;
        }
    }
}
