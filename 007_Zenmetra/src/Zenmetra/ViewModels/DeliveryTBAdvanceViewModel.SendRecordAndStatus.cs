/*
 * Queues shipment submissions on a background delegate, builds a note from an order's line
 * statuses, and maps bill numbers to status texts through a static table that is built on first
 * use. Thin casting wrappers cover string, path, INI, logging and BackgroundWorker calls. All
 * display text comes from GetResourceString, which forwards integer ids to
 * Resources2.ResourceLookup.GetString2. The static constructor sets up the shared services, the
 * logger and the trade cache before any static member is used. statusTexts is shared by every
 * instance and is filled the first time LookupStatusText gets a non-blank bill number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Drawing.Printing;
using System.Windows;
using System.Net.Sockets;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Grid;
using Zenmetra.DAL;
using Newtonsoft.Json;
using DevExpress.Data;
using log4net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Copies the twelve arguments into a SendRecordState and starts its SubmitShipment
        /// asynchronously, so this method returns without waiting for the submission to finish.
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion, int recRegion,
            string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress, string recAddress)
        {
            // The state object holds its own copy of each argument, so the background call can
            // still read them after this method has returned.
            var sd = new SendRecordState();
            sd.TradeId = tid;
            sd.totalFee = totalFee;
            sd.sendTime = sendTime;
            sd.sendRegion = sendRegion;
            sd.recRegion = recRegion;
            sd.dlyCorp = dlyCorp;
            sd.shopType = shopType;
            sd.shopIdent = shopIdent;
            sd.mdType = mdType;
            sd.dlyCode = dlyCode;
            sd.sendAddress = sendAddress;
            sd.recAddress = recAddress;

            Action sendAc = null;
            if (sendAc == null)
            {
                sendAc = new Action(sd.SubmitShipment);
            }
            try
            {
                // Passing null for both the callback and the state object means nothing is
                // notified when the call completes. The catch below only sees errors raised while
                // starting the call, not errors thrown inside SubmitShipment.
                sendAc.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                log.ErrorFormat((string)GetResourceString(126504), ex);
            }
        }

        /// <summary>
        /// Runs once, before the first static member is accessed or the first instance is created,
        /// so every instance shares the same services, logger and trade cache.
        /// </summary>
        static DeliveryTBAdvanceViewModel()
        {
            initializedFlag = 1;
            log = LogManager.GetLogger(typeof(DeliveryTBV2ViewModel));
            tradeService = new Zenmetra.BLL.Trade();
            billNoService = new Zenmetra.BLL.DzmdDlyBillNo();
            userFormsService = new Zenmetra.BLL.UserDlyForms();
            cachedTrades = new List<TradeInfo>();
            dlyCorpService = new Zenmetra.BLL.DlyCorp();
        }

        /// <summary>
        /// Maps a bill number to its status text. It stays null until LookupStatusText first needs
        /// it, and it is static, so all instances share it.
        /// </summary>
        private static Dictionary<string, string> statusTexts;

        /// <summary>
        /// Returns an empty string when the trade is null, has null Orders, or has no orders.
        /// Otherwise it walks the orders in sequence and tests each order's status against four
        /// resource texts in a fixed order. The first match ends the loop. For example, if the
        /// first order matches the third text and the second order matches the first text, the
        /// result is the third text.
        /// </summary>
        private string BuildOrderNote(Top.Api.Domain.Trade t)
        {
            string message = "";
            if (t == null || t.Orders == null || GetOrderCount(t.Orders) <= 0)
            {
                return message;
            }
            foreach (var order in t.Orders)
            {
                if (TradeStatusLookup.TradeStatusResolver.EqualsText(order.Status, GetResourceString(120670)))
                {
                    message = (string)GetResourceString(120670);
                    break;
                }
                if (TradeStatusLookup.TradeStatusResolver.EqualsText(order.Status, GetResourceString(120708)))
                {
                    message = (string)GetResourceString(120708);
                    break;
                }
                if (TradeStatusLookup.TradeStatusResolver.EqualsText(order.Status, GetResourceString(120750)))
                {
                    message = (string)GetResourceString(120750);
                    break;
                }
                if (TradeStatusLookup.TradeStatusResolver.EqualsText(order.Status, GetResourceString(120766)))
                {
                    message = (string)GetResourceString(120766);
                    break;
                }
            }
            return message;
        }

        /// <summary>
        /// Removes the delivery bill number derived from the trade through billNoService. Any
        /// exception, including one from GetDeliveryBillNo, is discarded, so the caller always
        /// continues.
        /// </summary>
        private void SaveTradeInfo(TradeInfo t)
        {
            try
            {
                DeleteBillNo(billNoService, global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(t));
            }
            catch
            {
            }
        }

        /// <summary>
        /// A blank bill number, or one not found in the table, yields the same fallback text. That
        /// text is formatted from dlyCorp, shopIdent, dlyBillNo and tid, in that order. A bill
        /// number that is one of the 35 keys returns its mapped text instead.
        /// </summary>
        private string LookupStatusText(string dlyCorp, string shopIdent, string dlyBillNo, string tid)
        {
            string abbrDlyCorp;
            if (ThreePlTradeViewModel.IsBlankText(dlyBillNo))
            {
                return (string)FormatWithArray(GetResourceString(81108), new object[] { dlyCorp, shopIdent, dlyBillNo, tid });
            }
            if (statusTexts == null)
            {
                // The table is built on first use and reused for every later lookup.
                statusTexts = BuildStatusTexts();
            }
            // TryGetValue throws ArgumentNullException on a null key, so the null test has to come
            // first.
            if (dlyBillNo == null || !statusTexts.TryGetValue(dlyBillNo, out abbrDlyCorp))
            {
                abbrDlyCorp = (string)FormatWithArray(GetResourceString(81108), new object[] { dlyCorp, shopIdent, dlyBillNo, tid });
            }
            return abbrDlyCorp;
        }

        /// <summary>
        /// Builds 35 key/value pairs from resource ids, with the capacity preset to 35. Several
        /// keys share a value; for example, ids 120784 and 121980 both map to 123584. Add throws
        /// ArgumentException if two key ids resolve to the same text, so the key texts must be
        /// distinct.
        /// </summary>
        private static Dictionary<string, string> BuildStatusTexts()
        {
            var texts = new Dictionary<string, string>(35);
            texts.Add((string)GetResourceString(120784), (string)GetResourceString(123584));
            texts.Add((string)GetResourceString(120866), (string)GetResourceString(123726));
            texts.Add((string)GetResourceString(120948), (string)GetResourceString(123856));
            texts.Add((string)GetResourceString(121030), (string)GetResourceString(124086));
            texts.Add((string)GetResourceString(121112), (string)GetResourceString(124218));
            texts.Add((string)GetResourceString(121194), (string)GetResourceString(124320));
            texts.Add((string)GetResourceString(121276), (string)GetResourceString(124472));
            texts.Add((string)GetResourceString(121322), (string)GetResourceString(124524));
            texts.Add((string)GetResourceString(121404), (string)GetResourceString(124606));
            texts.Add((string)GetResourceString(121488), (string)GetResourceString(124734));
            texts.Add((string)GetResourceString(121570), (string)GetResourceString(124790));
            texts.Add((string)GetResourceString(121652), (string)GetResourceString(124836));
            texts.Add((string)GetResourceString(121734), (string)GetResourceString(124892));
            texts.Add((string)GetResourceString(121816), (string)GetResourceString(125038));
            texts.Add((string)GetResourceString(121898), (string)GetResourceString(125236));
            texts.Add((string)GetResourceString(121980), (string)GetResourceString(123584));
            texts.Add((string)GetResourceString(122060), (string)GetResourceString(123726));
            texts.Add((string)GetResourceString(122140), (string)GetResourceString(123856));
            texts.Add((string)GetResourceString(122220), (string)GetResourceString(124086));
            texts.Add((string)GetResourceString(122300), (string)GetResourceString(124218));
            texts.Add((string)GetResourceString(122380), (string)GetResourceString(124320));
            texts.Add((string)GetResourceString(122460), (string)GetResourceString(124606));
            texts.Add((string)GetResourceString(122542), (string)GetResourceString(124524));
            texts.Add((string)GetResourceString(122622), (string)GetResourceString(125442));
            texts.Add((string)GetResourceString(122702), (string)GetResourceString(125490));
            texts.Add((string)GetResourceString(122782), (string)GetResourceString(125620));
            texts.Add((string)GetResourceString(122862), (string)GetResourceString(125674));
            texts.Add((string)GetResourceString(122942), (string)GetResourceString(125730));
            texts.Add((string)GetResourceString(123022), (string)GetResourceString(125876));
            texts.Add((string)GetResourceString(123102), (string)GetResourceString(126018));
            texts.Add((string)GetResourceString(123182), (string)GetResourceString(126206));
            texts.Add((string)GetResourceString(123264), (string)GetResourceString(125038));
            texts.Add((string)GetResourceString(123344), (string)GetResourceString(126352));
            texts.Add((string)GetResourceString(123424), (string)GetResourceString(126426));
            texts.Add((string)GetResourceString(123500), (string)GetResourceString(126478));
            return texts;
        }

        /// <summary>
        /// Returns object, so every caller casts the result to string.
        /// </summary>
        internal static object GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Throws InvalidCastException if target is not a DeliveryTBAdvanceViewModel.
        /// </summary>
        internal static void RaisePropertyChangedOn(object target, object propertyName)
        {
            ((DeliveryTBAdvanceViewModel)target).RaisePropertyChanged((string)propertyName);
        }

        /// <summary>
        /// The string operator compares by value with ordinal rules, and two nulls count as equal,
        /// so this returns false for them.
        /// </summary>
        internal static bool IsStringNotEqual(object left, object right)
        {
            return (string)left != (string)right;
        }

        internal static object GetShopKey(object value)
        {
            return LoginSupport.ShopLoader.GetShopKey(value);
        }

        internal static object CombinePath(object path1, object path2)
        {
            return Path.Combine((string)path1, (string)path2);
        }

        /// <summary>
        /// Throws InvalidCastException unless list is a List&lt;TradeInfo&gt;.
        /// </summary>
        internal static int GetTradeInfoCount(object list)
        {
            return ((List<TradeInfo>)list).Count;
        }

        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// string.Concat(object, object) treats a null argument as empty, so ("ab", 3) gives "ab3"
        /// and (null, "x") gives "x".
        /// </summary>
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat(first, second);
        }

        /// <summary>
        /// Set this before starting the worker, because ReportProgress throws
        /// InvalidOperationException while this is false.
        /// </summary>
        internal static void SetWorkerReportsProgress(object worker, bool value)
        {
            ((BackgroundWorker)worker).WorkerReportsProgress = value;
        }

        /// <summary>
        /// CancelAsync throws InvalidOperationException unless this has been set to true.
        /// </summary>
        internal static void SetWorkerSupportsCancellation(object worker, bool value)
        {
            ((BackgroundWorker)worker).WorkerSupportsCancellation = value;
        }

        /// <summary>
        /// The handler is added, not replaced, so subscribing the same handler twice makes DoWork
        /// run it twice.
        /// </summary>
        internal static void AddWorkerDoWork(object worker, object handler)
        {
            ((BackgroundWorker)worker).DoWork += (DoWorkEventHandler)handler;
        }

        internal static void AddWorkerProgressChanged(object worker, object handler)
        {
            ((BackgroundWorker)worker).ProgressChanged += (ProgressChangedEventHandler)handler;
        }

        internal static void AddWorkerRunCompleted(object worker, object handler)
        {
            ((BackgroundWorker)worker).RunWorkerCompleted += (RunWorkerCompletedEventHandler)handler;
        }

        /// <summary>
        /// The section, key and path must be strings. The given default is passed on to
        /// IniAccess.GetInt unchanged.
        /// </summary>
        internal static int ReadIniInt(object section, object key, object path, int defaultValue)
        {
            return IniAccess.GetInt((string)section, (string)key, (string)path, defaultValue);
        }

        internal static object ReadIniString(object section, object key, object path, object defaultValue)
        {
            return IniAccess.GetString((string)section, (string)key, (string)path, (string)defaultValue);
        }

        internal static bool IsStringEqual(object left, object right)
        {
            return (string)left == (string)right;
        }

        /// <summary>
        /// logger must be an ILog. The single argument fills the format's placeholder.
        /// </summary>
        internal static void LogErrorFormat(object logger, object format, object arg)
        {
            ((ILog)logger).ErrorFormat((string)format, arg);
        }

        /// <summary>
        /// IsBusy is true while a RunWorkerAsync call is in progress, and calling RunWorkerAsync
        /// again during that time throws InvalidOperationException.
        /// </summary>
        internal static bool IsWorkerBusy(object worker)
        {
            return ((BackgroundWorker)worker).IsBusy;
        }
    }
}
