/*
 * Handles closing of the JD delivery-note and invoice print window and some trade-queue helpers. A
 * static constructor builds the logger and services that every instance shares. The close command
 * closes the window only when both IsPrintPending and IsClosing are true. WindowClosing marks the
 * trades of message-bearing groups with DlyBillStatus 1 and reports each to hander with code 0.
 * Other helpers build trade keys, look up trades, queue merged trades, report updates with code 1
 * and signal completion.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Zenmetra.BLL;
using Zenmetra.Models;
using System.Windows;
using log4net;
using Dialogs;
using Filtering;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 拉取订单后，打印京东快递单和发票
    /// </summary>
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs once, before the type is first used, so all view model instances reuse these
        /// service objects.
        /// </summary>
        static PrintJdDlyAndInvoiceViewModel()
        {
            logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            DlyCorpService = new Zenmetra.BLL.DlyCorp();
            TradeService = new Trade();
            DzmdDlyBillNoService = new DzmdDlyBillNo();
            UserDlyFormsService = new UserDlyForms();
        }

        protected override void CloseCommandExecute(Window win)
        {
            if (IsPrintPending && IsClosing)
            {
                win.Close();
                return;
            }
            // Each false flag shows its own message, so both can appear together and the window
            // stays open.
            if (!IsClosing)
            {
                MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(129650));
            }
            if (!IsPrintPending)
            {
                MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(129694));
            }
        }

        public void WindowClosing(System.Windows.Window win, CancelEventArgs e)
        {
            // Returns early, leaving every trade unchanged, when there are no pending trades, no
            // messages or no groups.
            if (PendingTrades.Count <= 0 || Messages.Count <= 0 || TradeGroups == null || TradeGroups.Count <= 0)
            {
                return;
            }
            List< Zenmetra.Models.TradeInfo> data=new List<TradeInfo>();
            // Only groups whose key is in Messages are collected, and keys missing from
            // TradeGroups are skipped.
            foreach (var key in Messages.Keys)
            {
                if (TradeGroups.ContainsKey(key))
                {
                    data.AddRange(TradeGroups[key]);
                }
            }
            string content = "";
            foreach (TradeInfo info in data)
            {
                info.DlyForm = content;
                info.DlyBillStatus = 1;
                // hander is called with code 0 only when it is set.
                if (hander != null)
                {
                    hander(info, 0);
                }               
            }
        }

        private static string FormatTradeKey(object prefix, object trade)
        {
            // Joins the prefix, a resource separator and the trade id; trade must be a TradeInfo
            // or the cast throws.
            return string.Concat(prefix, Resources2.ResourceLookup.GetString2(20680), ((TradeInfo)trade).TradeId);
        }

        private TradeInfo FindTradeByNo(string tradeNo)
        {
            TradeNoMatcher matcher = new TradeNoMatcher();
            matcher.tradeNo = tradeNo;
            // Returns the first matching trade, or null when none matches.
            return TradeList.FirstOrDefault(matcher.IsSameTrade);
        }

        private static bool IsNotNull(object value)
        {
            return value != null;
        }

        //得到打印对象队列
        private System.Collections.Concurrent.ConcurrentQueue<Zenmetra.Models.TradeInfo> FilterTrades(List<Zenmetra.Models.TradeInfo> liList,bool enableInvoicesLimit  , int shopCustomerId)
        {
            System.Collections.Concurrent.ConcurrentQueue<Zenmetra.Models.TradeInfo> queue = new System.Collections.Concurrent.ConcurrentQueue<Zenmetra.Models.TradeInfo>();
            // The queue keeps the order of the merged list.
            List<Zenmetra.Models.TradeInfo> newList = TradeMerger.MergeGroupedTrades(liList, enableInvoicesLimit, shopCustomerId, appConfigs, IsFiltered, TradeGroups);

            foreach (var l in newList)
            {
                queue.Enqueue(l);
            }

            return queue;
        }

        private void NotifyTradeUpdated(TradeInfo tInfo)
        {
            // Code 1 marks an update, as opposed to the 0 sent while closing.
            hander(tInfo, 1);
        }

        private void SignalDone()
        {
            // IsDisposed is set before DoneEvent is closed.
            IsDisposed = true;
            DoneEvent.Close();
        }
    }
}
