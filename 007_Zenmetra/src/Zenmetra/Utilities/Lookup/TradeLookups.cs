/*
 * Converts raw trade values into display text or enum values through static lookups: status names,
 * order-status keys, numeric codes and courier names are each compared with strings fetched by
 * numeric id through LookupString. ResolveRegionName and MapTradeStatus test the same five
 * order-status keys, and MapTradeStatus also recognizes one more key, which maps to Finished.
 * GetDlyCorp works in two stages: a dictionary cached in StringIndexTables.DlyCorpIndex turns a
 * name into an index, and a switch turns that index into output text, so the two tables must stay
 * aligned by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using DevExpress.Xpf.Core;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.Services.MGJ;
using log4net;
using System.Web;

namespace Zenmetra.Utilities.Lookup
{
    /// <summary>
    /// 快递映射
    /// </summary>
    internal class TradeLookups
    {
        /// <summary>
        /// 状态名称
        /// </summary>
        /// <param name="statusName"></param>
        /// <returns></returns>
        internal static string ResolveStatusName(object statusName)
        {
            var result = "";
            if (statusName != null)
            {
                // Only the input is lowered, not the looked-up strings, so a branch can match only
                // if its resource text is itself lower case. When nothing matches, the original
                // unlowered input is returned: "Abc" comes back as "Abc". A non-string argument
                // throws InvalidCastException at this cast.
                string lowerName = ((string)statusName).ToLower();
                if (lowerName == LookupString(183478))
                    result = LookupString(183564);
                else if (lowerName == LookupString(183510))
                    result = LookupString(183578);
                else if (lowerName == LookupString(183542))
                    result = LookupString(183590);
                else
                    result = (string)statusName;
            }
            return (result);
        }
        /// <summary>
        /// 订单状态文字
        /// </summary>
        /// <param name="orderStatus"></param>
        /// <returns></returns>
        internal static string ResolveRegionName(object orderStatus)
        {
            var result = "";
            // The cast comes before the null check, which works because casting null to string
            // yields null. A non-string argument throws InvalidCastException here.
            string key = (string)orderStatus;
            if (key != null)
            {
                // These keys are the order-status values also tested in MapTradeStatus. Any other
                // key, including the one MapTradeStatus maps to Finished, leaves the result as the
                // empty string.
                if (key == LookupString(112784))
                    result = LookupString(183602);
                else if (key == LookupString(133078))
                    result = LookupString(183612);
                else if (key == LookupString(102546))
                    result = LookupString(114814);
                else if (key == LookupString(102576))
                    result = LookupString(183622);
                else if (key == LookupString(102608))
                    result = LookupString(183632);
            }
            return (result);
        }
        /// <summary>
        /// 订单状态
        /// </summary>
        /// <param name="trade"></param>
        /// <returns></returns>
        internal static Zenmetra.Models.TradeStatus MapTradeStatus(object trade)
        {
            // None is returned for a null trade, a blank orderStatus, or a value that matches none
            // of the six keys.
            var status = Zenmetra.Models.TradeStatus.None;
            if (trade != null)
            {
                // The argument must be a XiaoDianTrade; any other type throws
                // InvalidCastException.
                string orderStatus = ((XiaoDianTrade)trade).orderStatus;
                if (!string.IsNullOrWhiteSpace(orderStatus))
                {
                    // Comparison is exact and case-sensitive. Two different keys both map to
                    // Closed, so the returned status cannot tell which of them the trade carried.
                    if (orderStatus == LookupString(102494))
                        status = Zenmetra.Models.TradeStatus.Finished;
                    else if (orderStatus == LookupString(102576))
                        status = Zenmetra.Models.TradeStatus.Closed;
                    else if (orderStatus == LookupString(102608))
                        status = Zenmetra.Models.TradeStatus.Closed;
                    else if (orderStatus == LookupString(112784))
                        status = Zenmetra.Models.TradeStatus.WaitPay;
                    else if (orderStatus == LookupString(133078))
                        status = Zenmetra.Models.TradeStatus.WaitSend;
                    else if (orderStatus == LookupString(102546))
                        status = Zenmetra.Models.TradeStatus.WaitConfirm;
                }
            }
            return (status);
        }
        /// <summary>
        /// 代码文字
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        internal static string DescribeCode(int code)
        {
            var text = "";
            // Only codes 0 to 5 have text. Any other value, such as -1 or 6, falls through the
            // switch and returns the empty string.
            switch (code)
            {
                case 0:
                    text = LookupString(183644);
                    break;
                case 1:
                    text = LookupString(183652);
                    break;
                case 2:
                    text = LookupString(183672);
                    break;
                case 3:
                    text = LookupString(183686);
                    break;
                case 4:
                    text = LookupString(183704);
                    break;
                case 5:
                    text = LookupString(183716);
                    break;
            }
            return (text);
        }

        /// <summary>
        /// Translates a courier name into its output text. Null, empty or whitespace input returns
        /// the empty string, and a name missing from the index table is returned unchanged. The
        /// argument must be a string or null; otherwise the cast throws InvalidCastException.
        /// </summary>
        internal static string GetDlyCorp(object shipExpressName)
        {
            string dlyCorp = "";
            if (!string.IsNullOrWhiteSpace((string)shipExpressName))
            {
                string _key = (string)shipExpressName;
                // The name-to-index table is built on the first call and kept in
                // StringIndexTables.DlyCorpIndex for later calls. If anything else has already
                // set that field, its contents are used as they stand.
                if (StringIndexTables.DlyCorpIndex == null)
                {
                    #region //快递公司
                    // Each name maps to the position of its output text in the switch below.
                    // Adding a courier therefore means adding a key here and a case there with the
                    // same index. The capacity of 34 equals the number of entries added.
                    // Dictionary.Add throws ArgumentException if two ids resolve to the same text,
                    // so the looked-up names must be distinct.
                    var logisticsCorpsMap = new Dictionary<string, int>(34);
                    logisticsCorpsMap.Add(LookupString(40942), 0);
                    logisticsCorpsMap.Add(LookupString(40962), 1);
                    logisticsCorpsMap.Add(LookupString(41022), 2);
                    logisticsCorpsMap.Add(LookupString(41000), 3);
                    logisticsCorpsMap.Add(LookupString(40868), 4);
                    logisticsCorpsMap.Add(LookupString(40888), 5);
                    logisticsCorpsMap.Add(LookupString(183726), 6);
                    logisticsCorpsMap.Add(LookupString(183756), 7);
                    logisticsCorpsMap.Add(LookupString(183786), 8);
                    logisticsCorpsMap.Add(LookupString(40976), 9);
                    logisticsCorpsMap.Add(LookupString(183818), 10);
                    logisticsCorpsMap.Add(LookupString(183828), 11);
                    logisticsCorpsMap.Add(LookupString(183854), 12);
                    logisticsCorpsMap.Add(LookupString(183866), 13);
                    logisticsCorpsMap.Add(LookupString(183914), 14);
                    logisticsCorpsMap.Add(LookupString(183942), 15);
                    logisticsCorpsMap.Add(LookupString(183964), 16);
                    logisticsCorpsMap.Add(LookupString(183996), 17);
                    logisticsCorpsMap.Add(LookupString(184022), 18);
                    logisticsCorpsMap.Add(LookupString(184046), 19);
                    logisticsCorpsMap.Add(LookupString(184072), 20);
                    logisticsCorpsMap.Add(LookupString(184086), 21);
                    logisticsCorpsMap.Add(LookupString(184118), 22);
                    logisticsCorpsMap.Add(LookupString(184144), 23);
                    logisticsCorpsMap.Add(LookupString(184168), 24);
                    logisticsCorpsMap.Add(LookupString(184198), 25);
                    logisticsCorpsMap.Add(LookupString(184228), 26);
                    logisticsCorpsMap.Add(LookupString(184264), 27);
                    logisticsCorpsMap.Add(LookupString(184292), 28);
                    logisticsCorpsMap.Add(LookupString(184320), 29);
                    logisticsCorpsMap.Add(LookupString(184346), 30);
                    logisticsCorpsMap.Add(LookupString(184374), 31);
                    logisticsCorpsMap.Add(LookupString(184400), 32);
                    logisticsCorpsMap.Add(LookupString(184428), 33);
                    // The field is assigned only after every entry has been added. If an Add
                    // throws, the field stays null, and the next call tries to build the table
                    // again from the start.
                    StringIndexTables.DlyCorpIndex = logisticsCorpsMap;
                    #endregion
                }
                int num;
                // The dictionary uses the default string comparer, so the name must match exactly,
                // including case and surrounding spaces, because the input is not trimmed.
                if (StringIndexTables.DlyCorpIndex.TryGetValue(_key, out num))
                {
                    // Each index from 0 to 33 that the table above can produce has its own case.
                    // For example, a name stored with index 10 yields the text for id 29250.
                    switch (num)
                    {
                        case 0: dlyCorp = LookupString(41766); break;
                        case 1: dlyCorp = LookupString(41812); break;
                        case 2: dlyCorp = LookupString(41996); break;
                        case 3: dlyCorp = LookupString(41904); break;
                        case 4: dlyCorp = LookupString(41566); break;
                        case 5: dlyCorp = LookupString(41612); break;
                        case 6: dlyCorp = LookupString(41234); break;
                        case 7: dlyCorp = LookupString(41378); break;
                        case 8: dlyCorp = LookupString(41470); break;
                        case 9: dlyCorp = LookupString(41858); break;
                        case 10: dlyCorp = LookupString(29250); break;
                        case 11: dlyCorp = LookupString(41662); break;
                        case 12: dlyCorp = LookupString(184460); break;
                        case 13: dlyCorp = LookupString(184468); break;
                        case 14: dlyCorp = LookupString(184480); break;
                        case 15: dlyCorp = LookupString(184492); break;
                        case 16: dlyCorp = LookupString(41712); break;
                        case 17: dlyCorp = LookupString(184502); break;
                        case 18: dlyCorp = LookupString(184514); break;
                        case 19: dlyCorp = LookupString(41424); break;
                        case 20: dlyCorp = LookupString(184526); break;
                        case 21: dlyCorp = LookupString(184534); break;
                        case 22: dlyCorp = LookupString(184546); break;
                        case 23: dlyCorp = LookupString(184558); break;
                        case 24: dlyCorp = LookupString(184570); break;
                        case 25: dlyCorp = LookupString(184582); break;
                        case 26: dlyCorp = LookupString(184594); break;
                        case 27: dlyCorp = LookupString(184606); break;
                        case 28: dlyCorp = LookupString(184618); break;
                        case 29: dlyCorp = LookupString(184630); break;
                        case 30: dlyCorp = LookupString(184642); break;
                        case 31: dlyCorp = LookupString(184654); break;
                        case 32: dlyCorp = LookupString(184666); break;
                        case 33: dlyCorp = LookupString(184678); break;
                        // This branch runs only for an index outside 0 to 33, which the table
                        // built above never holds; the input name is then returned as it is.
                        default: dlyCorp = _key; break;
                    }
                }
                else
                {
                    // An unknown courier name is passed through unchanged, so the caller still
                    // gets a usable label.
                    dlyCorp = (string)shipExpressName;
                }
            }
            else
            {
                dlyCorp = "";
            }
            return dlyCorp;
        }

        private static string LookupString(int id)
        {
            // Every key and every output text in this class comes through this call, so each
            // comparison above depends on GetString2 returning the same text for the same id on
            // every call.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
