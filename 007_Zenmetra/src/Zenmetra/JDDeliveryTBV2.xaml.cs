/*
 * Delivery window for a list of trades. Its three-argument constructor fills a
 * DeliveryTBV2ViewModel with the trades, login info and delivery type, binds it as DataContext and
 * calls Init. A static field holds a current instance, which JDDeliveryDialog_Closed resets to
 * null.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Window = System.Windows.Window;


namespace Zenmetra
{
    /// <summary>
    /// JDDeliveryTBV2.xaml 的交互逻辑（发货处理）
    /// </summary>
    public partial class JDDeliveryTBV2 : BaseWindow
    {

        static JDDeliveryTBV2 instance;

        internal static JDDeliveryTBV2 GetCurrentInstance()
        {
            return instance;
        }

        public JDDeliveryTBV2()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Init runs only after all three fields and the DataContext are assigned. The
        /// parameterless constructor leaves ViewModel null.
        /// </summary>
        public JDDeliveryTBV2(List<TradeInfo> tradeList,LoginInfo loginInfo,DeliveryType dlyType)
            : this()
        {
           
            ViewModel = new DeliveryTBV2ViewModel();     
            ViewModel.tradeList = tradeList;
            ViewModel.loginInfo = loginInfo;
            ViewModel.dlyType = dlyType;

            this.DataContext = ViewModel;
            ViewModel.Init();
        }

        public DeliveryTBV2ViewModel ViewModel{ get; set; }

        void JDDeliveryDialog_Closed(object sender, EventArgs e)
        {
            instance = null;
        }
    }
}
