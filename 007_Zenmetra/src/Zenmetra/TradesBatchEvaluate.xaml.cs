using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// TradesBatchEvaluate.xaml 的交互逻辑
    /// </summary>
    public partial class TradesBatchEvaluate : Zenmetra.Controls.BaseWindow
    {
        private TradesBatchEvaluateViewModel ViewModel { get; set; }

        #region 构造函数
        /// <summary>
        /// Opened from the menu with no trades; the view model downloads its own list.
        /// </summary>
        public TradesBatchEvaluate() : this(new List<TradeInfo>(), new List<TradeInfo>())
        {
        }

        /// <summary>
        /// 批量评价
        /// </summary>
        /// <param name="tradeList">当前页面中的交易列表</param>
        /// <param name="allTradeList">从数据库中查询到的所有待评价交易集合</param>
        public TradesBatchEvaluate(List<TradeInfo> tradeList, List<TradeInfo> allTradeList)
        {
            InitializeComponent();
            // The copy keeps changes the view model makes to its list from reaching the caller's
            // list, while the count passed is still the original page count.
            this.ViewModel = new TradesBatchEvaluateViewModel(new List<TradeInfo>(tradeList), tradeList.Count, allTradeList);
            // Win is the window's own root element, so binding it gives the whole dialog the view
            // model.
            this.Win.DataContext = this.ViewModel;
            this.MaxHeight = 440;
        } 
        #endregion
    }
}
