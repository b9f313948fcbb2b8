/*
 * Copies trades into new records under the physical shop id, and reports progress through bindable
 * properties. Live trades are cloned a given number of times each; history trades are converted by
 * property name and copied once each. Each constructor sets MaxNumber and starts the copy on a
 * background task at once, so no separate start call is needed. Every copy has its state, printing
 * and carrier fields reset and gets a tick-based TradeNo. The trade is saved first to obtain its
 * new id, then its orders are saved under that id. IsEnable stays false until the loop ends or the
 * task faults.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System.Threading.Tasks;
using System.Threading;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace TradeCopying
{
    /// <summary>
    /// 生单/面单打印Model
    /// </summary>
    class TradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 实体店铺ID
        /// </summary>
        private const int PHYSICAL_SHOP_ID = -100;
        /// <summary>
        /// 店铺类型
        /// </summary>
        private const string ImportShopType = "shop_type";
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly log4net.ILog LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 交易
        /// </summary>
        private static readonly Trade tradeBll = new Trade();
        /// <summary>
        /// 订单
        /// </summary>
        private static readonly Order orderBll = new Order();
        /// <summary>
        /// 历史交易
        /// </summary>
        private static readonly TradeHistory tradeHisBll = new TradeHistory();
        /// <summary>
        /// 历史订单
        /// </summary>
        private static readonly OrderHistory orderHisBll = new OrderHistory();

        /// <summary>
        /// 进度
        /// </summary>
        private int size;

        /// <summary>
        /// 消息文本
        /// </summary>
        private string textMsg;
        /// <summary>
        /// 消息文本
        /// </summary>
        public string TextMsg
        {
            get
            {
                return textMsg;
            }
            set
            {
                // PropertyChanged fires only when the text actually changes, so setting the same
                // message twice raises it once.
                if (textMsg != value)
                {
                    textMsg = value;
                    RaisePropertyChanged("TextMsg");
                }
            }
        }

        /// <summary>
        /// 值变化
        /// </summary>
        private int valueChange;
        /// <summary>
        /// 值变化
        /// </summary>
        public int ValueChange
        {
            get
            {
                return valueChange;
            }
            set
            {
                // Written from the copy task once per copy; a repeated value raises no
                // notification.
                if (valueChange != value)
                {
                    valueChange = value;
                    RaisePropertyChanged("ValueChange");
                }
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        private bool isEnable;
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                if (isEnable != value)
                {
                    isEnable = value;
                    RaisePropertyChanged("IsEnable");
                }
            }
        }

        /// <summary>
        /// 未完成交易列表
        /// </summary>
        private List<TradeInfo> incompleteTradeList;
        /// <summary>
        /// 未完成交易列表
        /// </summary>
        public List<TradeInfo> ErrorTradeList
        {
            get { return incompleteTradeList; }
            set
            {
                // The comparison is by reference: assigning a different list raises
                // ErrorTradeList, but adding items to the current list raises nothing.
                if (incompleteTradeList != value)
                {
                    incompleteTradeList = value;
                    RaisePropertyChanged("ErrorTradeList");
                }
            }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        private int max;
        /// <summary>
        /// 最大值
        /// </summary>
        public int MaxNumber
        {
            get
            {
                return max;
            }
            set
            {
                // Set once by each constructor to the total number of copies to be made.
                if (max != value)
                {
                    max = value;
                    RaisePropertyChanged("MaxNumber");
                }
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public TradeImportViewModel(List<TradeInfo> tradeList, int size)
        {
            // Save stays disabled while copying; with an empty list nothing is started, so
            // IsEnable stays false and TextMsg stays unset.
            IsEnable = false;
            this.size = size;
            // The range covers every copy to be made: 3 trades with size 2 give MaxNumber 6.
            this.MaxNumber = tradeList.Count * this.size;
            if (tradeList.Count > 0)
            {
                // Only the first trade's ShopId decides the mode. When it already equals the
                // physical shop id, each source trade in the list is also rewritten in place to
                // match its copies.
                StartDropDlyNo(tradeList, tradeList[0].ShopId == PHYSICAL_SHOP_ID);
            }   
        }

        /// <summary>
        /// 构造
        /// </summary>
        public TradeImportViewModel(List<TradeHistoryInfo> tradeList)
        {
            IsEnable = false;
            // History trades are copied exactly once each, so the range equals the list count.
            this.size = 1;
            this.MaxNumber = tradeList.Count * this.size;
            // Unlike the other constructor, this one calls the copy even for an empty list. There
            // StartDropDlyNoHistory shows the error text and IsEnable stays false.
            StartDropDlyNoHistory(tradeList);
        }
        /// <summary>
        /// 除单事件
        /// </summary>
        public static event EventHandler<DropDlyNoEventArgs> DropDlyNoEvent;
        /// <summary>
        /// 除单事件
        /// </summary>
        /// <param name="e"></param>
        private void OnDropDlyNo(DropDlyNoEventArgs e)
        {
            // The events are static, so a handler receives raises from every instance; the sender
            // argument tells which view model raised it.
            if (DropDlyNoEvent != null)
            {
                DropDlyNoEvent(this, e);
            }
        }

        /// <summary>
        /// 完成除单事件
        /// </summary>
        public static event EventHandler<ComplateDropDlyNoEventArgs> ComplateDropDlyNoEvent;
        /// <summary>
        /// 完成除单事件
        /// </summary>
        /// <param name="e"></param>
        private void OnComplateDropDlyNo(ComplateDropDlyNoEventArgs e)
        {
            if (ComplateDropDlyNoEvent != null)
            {
                ComplateDropDlyNoEvent(this, e);
            }
        }

        /// <summary>
        /// 克隆复制交易对象
        /// </summary>
        /// <param name="trade"></param>
        /// <returns></returns>
        private TradeInfo ConverTrade(TradeHistoryInfo trade)
        {
            // Fills a new TradeInfo from every property of the same name on TradeHistoryInfo.
            // Properties with no namesake, and those whose history value is null, keep the
            // defaults of a fresh TradeInfo.
            Type type = typeof(TradeInfo);
            Type hisType = typeof(TradeHistoryInfo);
            TradeInfo t = new TradeInfo();
            foreach (var p in type.GetProperties())
            {
                PropertyInfo property = hisType.GetProperty(p.Name);
                // CanWrite is checked on the history property being read, not on the TradeInfo
                // property being set.
                if (property != null && property.CanWrite)
                {
                    var value = property.GetValue(trade, null);
                    if (value != null)
                    {
                        p.SetValue(t, value, null);
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 克隆复制订单对象
        /// </summary>
        /// <param name="trade"></param>
        /// <returns></returns>
        private OrderInfo ConverOrder(OrderHistoryInfo trade)
        {
            // Same name-based copy as ConverTrade, applied to order lines; null values and
            // unmatched properties keep OrderInfo defaults.
            Type type = typeof(OrderInfo);
            Type hisType = typeof(OrderHistoryInfo);
            OrderInfo t = new OrderInfo();
            foreach (var p in type.GetProperties())
            {
                PropertyInfo property = hisType.GetProperty(p.Name);
                if (property != null && property.CanWrite)
                {
                    var value = property.GetValue(trade, null);
                    if (value != null)
                    {
                        p.SetValue(t, value, null);
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 保存指令
        /// </summary>
        /// <param name="obj"></param>
        protected override void SaveCommandExecute(Window obj)
        {
            // On a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            obj.DialogResult = true;
        }
        /// <summary>
        /// 开启除单线程
        /// </summary>
        /// <param name="tradeList"></param>
        private void StartDropDlyNoHistory(List<TradeHistoryInfo> tradeList)
        {
            try
            {
                // An empty list shows the error text and returns before any task starts, so
                // IsEnable is never set to true.
                if (tradeList == null || tradeList.Count == 0)
                {
                    this.TextMsg = "异常数据";
                    return;
                }
                // The loop runs on a background task. This method returns before any trade is
                // copied; the catch below only covers starting the task, and a failure inside it
                // is logged by the continuation, which enables save as well.
                Task.Factory.StartNew(() =>
                {
                    for (int i = 0; i < tradeList.Count; i++)
                    {
                        TradeInfo t = this.ConverTrade(tradeList[i]);
                        // The assignments below detach the copy from its source: it belongs to the
                        // physical shop and has no state, print number, carrier bill or colour
                        // mark.
                        t.ShopId = PHYSICAL_SHOP_ID;
                        t.ShopType = ImportShopType;
                        t.ShopIdent = string.Empty;
                        t.SellerFlag = 0;
                        t.StateInt = 0;
                        t.State = string.Empty;
                        t.StateDesc = string.Empty;
                        t.PrintNo = string.Empty;
                        t.DlyBillStatus = 0;
                        t.ShipBillStatus = 0;
                        t.DlyBillNo = string.Empty;
                        t.DlyCorpCode = "";
                        t.DlyCorp = "";
                        t.DlyForm = "";
                        t.ColorMark = 0;
                        t.CodStatus = "";
                        t.Source = 1;
                        t.IsSmart = false;
                        // Ticks count 100-nanosecond units, and the 500 ms pause below separates
                        // successive copies, so copies made in one run get different TradeNo
                        // values.
                        t.TradeNo = DateTime.Now.Ticks.ToString();
                        // Add returns the new trade id, which must be known before the orders can
                        // be linked to the copy.
                        int tradeId = tradeBll.Add(t);
                        t.TradeId = tradeId;

                        // Orders are looked up by the history trade's HisTradeId and then
                        // re-pointed at the new id.
                        List<OrderHistoryInfo> orderHisList = orderHisBll.GetTradeDetailsByTradeId(tradeList[i].HisTradeId);
                        foreach (var model in orderHisList)
                        {
                            OrderInfo order = this.ConverOrder(model);
                            order.TradeId = tradeId;
                            orderBll.Add(order);
                        }

                        // Here size is 1, so with 3 history trades the text reads 1/3, 2/3, 3/3.
                        this.TextMsg = string.Format("正在复制:{0} - {1}/{2}", tradeList[i].TradeNo, i + 1, tradeList.Count * this.size);
                        System.Threading.Thread.Sleep(500);
                        // Set after the pause, so the bar trails the message by 500 ms; after the
                        // last trade it equals MaxNumber.
                        this.ValueChange = i + 1;
                    }
                    // Save is enabled after every trade has been copied, or by the continuation
                    // when the copy fails.
                    IsEnable = true;
                }).ContinueWith(task =>
                {
                    // Runs only when the task faulted; task.Exception is an AggregateException.
                    // The loop stops at the failing trade, and copies saved before it are not
                    // undone here.
                    this.TextMsg = "出现异常";
                    LOG.ErrorFormat("{0}", task.Exception);
                    IsEnable = true;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                this.TextMsg = "出现异常";
                LOG.ErrorFormat("{0}", ex);
                IsEnable = true;
            }
        }

        /// <summary>
        /// 开启除单线程
        /// </summary>
        /// <param name="tradeList"></param>
        /// <param name="isImportShop"></param>
        private void StartDropDlyNo(List<TradeInfo> tradeList, bool isImportShop)
        {
            try
            {
                // The first constructor never passes an empty list, so this branch only matters
                // for other callers.
                if (tradeList == null || tradeList.Count == 0)
                {
                    this.TextMsg = "异常数据";
                    return;
                }
                // Each saved copy is appended to this list inside the task.
                List<TradeInfo> clonesTradeInfos = new List<TradeInfo>();
                Task.Factory.StartNew(() =>
                {
                    // count is the 1-based position of the copy being reported, across all trades
                    // and repetitions.
                    int count = 1;
                    for (int i = 0; i < tradeList.Count; i++)
                    {
                        // Makes size copies of each source trade, so the total is tradeList.Count
                        // times size.
                        for (int j = 0; j < this.size; j++)
                        {
                            // Each repetition starts from a new Clone of the source trade before
                            // its fields are reset.
                            TradeInfo t = (TradeInfo)tradeList[i].Clone();
                            t.ShopId = PHYSICAL_SHOP_ID;
                            t.ShopType = ImportShopType;
                            t.ShopIdent = string.Empty;
                            t.SellerFlag = 0;
                            t.StateInt = 0;
                            t.State = string.Empty;
                            t.StateDesc = string.Empty;
                            t.PrintNo = string.Empty;
                            t.DlyBillStatus = 0;
                            t.ShipBillStatus = 0;
                            t.DlyBillNo = string.Empty;
                            t.DlyCorpCode = "";
                            t.DlyCorp = "";
                            t.DlyForm = "";
                            t.ColorMark = 0;
                            t.CodStatus = "";
                            t.Source = 1;
                            // Same tick-based TradeNo as the history path; the pause at the end of
                            // each pass keeps successive values apart.
                            t.TradeNo = DateTime.Now.Ticks.ToString();
                            t.MailnoPosition = "";
                            t.PackageCenterName = "";
                            t.RouteCode = "";
                            t.CodeTitle = "";
                            t.CodeValue = "";
                            t.IsSmart = false;
                            int tradeId = tradeBll.Add(t);
                            t.TradeId = tradeId;
                            //order
                            List<OrderInfo> orderInfos = orderBll.GetModelList(tradeList[i].TradeId);
                            foreach (var model in orderInfos)
                            {
                                model.TradeId = tradeId;
                                orderBll.Add(model);
                            }
                            // In import-shop mode the source trade takes the copy's TradeNo,
                            // TradeId and reset values. The caller's list therefore ends up
                            // describing the last copy made of each trade. ShopId and ShopType on
                            // the source are not changed.
                            if (isImportShop)
                            {
                                tradeList[i].TradeNo = t.TradeNo;
                                tradeList[i].TradeId = t.TradeId;
                                tradeList[i].ShopIdent = t.ShopIdent;
                                tradeList[i].SellerFlag = 0;
                                tradeList[i].StateInt = 0;
                                tradeList[i].State = string.Empty;
                                tradeList[i].StateDesc = string.Empty;
                                tradeList[i].PrintNo = string.Empty;
                                tradeList[i].DlyBillStatus = 0;
                                tradeList[i].ShipBillStatus = 0;
                                tradeList[i].DlyBillNo = string.Empty;
                                tradeList[i].DlyCorpCode = "";
                                tradeList[i].DlyCorp = "";
                                tradeList[i].DlyForm = "";
                                tradeList[i].ColorMark = 0;
                                tradeList[i].CodStatus = "";
                                tradeList[i].Source = 1;
                                tradeList[i].MailnoPosition = "";
                                tradeList[i].PackageCenterName = "";
                                tradeList[i].RouteCode = "";
                                tradeList[i].CodeTitle = "";
                                tradeList[i].CodeValue = "";
                                tradeList[i].IsSmart = false;
                            }
                            // count++ reports the current position and then advances it: with 2
                            // trades and size 2 the messages run 1/4 to 4/4.
                            this.TextMsg = string.Format("正在复制:{0} - {1}/{2}", t.TradeNo, count++, tradeList.Count * this.size);
                            System.Threading.Thread.Sleep(500);
                            this.ValueChange = count;
                            clonesTradeInfos.Add(t);
                        }
                    }
                    // Reached only when every copy and its orders have been saved without an
                    // exception.
                    IsEnable = true;
                }).ContinueWith(task =>
                {
                    this.TextMsg = "出现异常";
                    LOG.ErrorFormat("{0}", task.Exception);
                    IsEnable = true;
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Catches only failures that happen before or while the task is started; failures
                // inside it go to the continuation above.
                this.TextMsg = "出现异常";
                LOG.ErrorFormat("{0}", ex);
                IsEnable = true;
            }
        }
    }
}
