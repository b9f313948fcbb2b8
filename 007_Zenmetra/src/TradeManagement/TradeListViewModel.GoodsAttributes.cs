/*
 * Fills each trade's goods attribute and sell-code text from one batch lookup on the order
 * service, keyed by trade id. The method joins all trade ids into a comma-separated string and
 * fetches a map from trade id to that trade's order lines. For each trade found in the map, it
 * joins the lines' stock attributes and their sell codes with semicolons, in the same order, so
 * the nth entries of both strings belong to the same line. Any exception is logged and swallowed,
 * so trades handled before the failure keep their new values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        #region 获取商品及属性代码
        /// <summary>
        /// 按订单批量查询商品属性和商家编码，写回到每个订单
        /// </summary>
        /// <param name="tc"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnrichTradesWithGoodsAttributes(ObservableCollection<TradeInfo> tc)
        {
            try
            {
                // An empty collection skips the service call; without this check, Substring(1) on
                // an empty string would throw.
                if (tc.Count > 0)
                {
                    StringBuilder trade_id = new StringBuilder();
                    for (int i = 0; i < tc.Count; i++)
                    {
                        TradeInfo tinfo = tc[i];
                        // Each id gets a leading comma that Substring(1) then strips, so ids 5 and
                        // 8 give ",5,8" and then "5,8".
                        trade_id.Append(",").Append(tinfo.TradeId);
                    }
                    var tradeid = trade_id.ToString().Substring(1);
                    var tradeUsedStockAttributeByShopIds = orderService.GetStockAttrByTradeIds(tradeid);
                    for (int i = 0; i < tc.Count; i++)
                    {
                        TradeInfo tinfo = tc[i];
                        // A trade missing from the map keeps whatever GoodsAttr and GoodsSellCode
                        // it already had.
                        if (tradeUsedStockAttributeByShopIds.ContainsKey(tinfo.TradeId))
                        {
                            List<OrderInfo> ots = tradeUsedStockAttributeByShopIds[tinfo.TradeId];
                            StringBuilder ssb = new StringBuilder();
                            StringBuilder scsb = new StringBuilder();
                            for (int j = 0; j < ots.Count; j++)
                            {
                                OrderInfo oo = ots[j];
                                // The separator goes before every entry except the first, so lines
                                // with attributes A and B give "A;B".
                                if (j > 0)
                                {
                                    ssb.Append(";");
                                    scsb.Append(";");
                                }
                                ssb.Append(oo.StockAttr);
                                scsb.Append(oo.SellCode);
                            }
                            tinfo.GoodsAttr = ssb.ToString();
                            tinfo.GoodsSellCode = scsb.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged rather than rethrown, so the caller carries on with the
                // trades as they are.
                logger.ErrorFormat("按trade查找订单的商品属性错误:{0}", ex);
            }
        }
        #endregion
    }
}
