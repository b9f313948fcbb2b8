/*
 * Window that, after loading its XAML, has a DropDeliveryViewModel take the trades and delivery
 * numbers and binds it as data context.
 */
using log4net;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Models;
using DeliveryNoDrop;

namespace Zenmetra 
{
    /// <summary>
    /// TradeUpdateProcess.xaml 的交互逻辑
    /// </summary>
    public partial class TradeUpdateProcess : Zenmetra.Controls.BaseWindow
    {
        public TradeUpdateProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        private DropDeliveryViewModel viewModel;

        public TradeUpdateProcess(List<TradeInfo> tradeList,List<string> dlyNos, out List<TradeInfo> errors) : this()
        {
            // The view model's constructor fills errors, which goes straight back out to the
            // caller of this window's constructor.
            var vm = new DropDeliveryViewModel(tradeList, dlyNos, out errors);            
            this.DataContext = vm;
            viewModel = vm;
        }
    }
}
