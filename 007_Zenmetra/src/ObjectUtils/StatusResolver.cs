/*
 * Turns raw order and trade status values into display text and into the TradeStatus and
 * StepTradeStatus enums. Every status string it compares against or returns is fetched by index
 * through LookupText, so the words themselves live in the resource store. The code-to-text and
 * trade-status mappings each build a string-to-integer dictionary once, keep it in a static field,
 * and switch on the integer. Trades whose Type equals the text at index 119760 take a separate
 * step-payment branch in GetTradeStatusKey and ResolveTradeStatus. ToTradeStatus first passes its
 * input through NormalizeStatusName, so its lookup only ever sees that method's five possible
 * outputs.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using Top.Api.Domain;

namespace ObjectUtils
{
    /// <summary>
    /// 订单状态解析
    /// </summary>
    internal class StatusResolver
    {
        #region 全局变量

        /// <summary>
        /// Lookup caches, each null until the first call of the method that uses it, then kept for
        /// the life of the process; each maps a resource status string to the case number of that
        /// method's switch.
        /// </summary>
        private static Dictionary<string, int> statusCodeList;
        /// <summary>
        /// tradeKeyList and stepTradeStatusList are built from the same nine resource indices in
        /// the same order; tradeStatusList and normalTradeStatusList use the same eight, which
        /// leave out index 106236 and so renumber the last key from 8 to 7.
        /// </summary>
        private static Dictionary<string, int> tradeKeyList;
        private static Dictionary<string, int> tradeStatusList;
        private static Dictionary<string, int> stepTradeStatusList;
        private static Dictionary<string, int> normalTradeStatusList;

        #endregion

        #region 全局方法

        /// <summary>
        /// 获取状态显示文本
        /// </summary>
        /// <param name="status">原始状态</param>
        /// <returns>状态文本</returns>
        internal static string GetStatusText(object status)
        {
            string jstatus;
            if (status != null)
            {
                // Direct cast: a non-string argument throws InvalidCastException. The lowercased
                // copy is used only for comparison; four resource texts are recognised, each
                // replaced by its own display text.
                string status_new = ((string)status).ToLower();
                if (status_new == LookupText(211656))
                {
                    jstatus = LookupText(211698);
                }
                else if (status_new == LookupText(211668))
                {
                    jstatus = LookupText(183644);
                }
                else if (status_new == LookupText(211686))
                {
                    jstatus = LookupText(211714);
                }
                else if (status_new == LookupText(183818))
                {
                    jstatus = LookupText(29250);
                }
                else
                {
                    // Unrecognised values come back exactly as passed, in their original casing,
                    // not as the lowercased copy.
                    jstatus = (string)status;
                }
            }
            else
            {
                // Null input yields an empty string, not null.
                jstatus = "";
            }
            return jstatus;
        }

        /// <summary>
        /// 状态代码转换为文本
        /// </summary>
        /// <param name="status">状态代码</param>
        /// <returns>状态文本，无法识别时返回原值</returns>
        internal static string MapStatusCodeText(object status)
        {
            string jstatus;
            int value;
            if (status == null)
            {
                return "";
            }
            // The dictionary uses the default ordinal comparer, so a key is found only when it
            // equals this lowercased text exactly.
            string status_new = ((string)status).ToLower();
            // Built on first call with 22 resource texts numbered 0 to 21 in insertion order; Add
            // throws ArgumentException if two indices resolve to the same text. Each number picks
            // the display text in the switch below, e.g. the text at index 119760 is key 7 and
            // becomes the text at index 106080.
            if ((statusCodeList == null))
            {
                Dictionary<string, int> StatusList = new Dictionary<string, int>(22);
                StatusList.Add(LookupText(82338), 0);
                StatusList.Add(LookupText(181780), 1);
                StatusList.Add(LookupText(181798), 2);
                StatusList.Add(LookupText(181832), 3);
                StatusList.Add(LookupText(181862), 4);
                StatusList.Add(LookupText(181914), 5);
                StatusList.Add(LookupText(181962), 6);
                StatusList.Add(LookupText(119760), 7);
                StatusList.Add(LookupText(181970), 8);
                StatusList.Add(LookupText(181988), 9);
                StatusList.Add(LookupText(182020), 10);
                StatusList.Add(LookupText(182048), 11);
                StatusList.Add(LookupText(182074), 12);
                StatusList.Add(LookupText(91062), 13);
                StatusList.Add(LookupText(182106), 14);
                StatusList.Add(LookupText(182136), 15);
                StatusList.Add(LookupText(182154), 16);
                StatusList.Add(LookupText(182180), 17);
                StatusList.Add(LookupText(182220), 18);
                StatusList.Add(LookupText(182268), 19);
                StatusList.Add(LookupText(182284), 20);
                StatusList.Add(LookupText(182300), 21);
                statusCodeList = StatusList;
            }
            if (!statusCodeList.TryGetValue(status_new, out value))
            {
                // Unknown codes return the original argument unchanged.
                return (string)status;
            }
            switch (value)
            {
                case 0:
                    jstatus = LookupText(82552);
                    break;
                case 1:
                    jstatus = LookupText(182324);
                    break;
                case 2:
                    jstatus = LookupText(182332);
                    break;
                case 3:
                    jstatus = LookupText(182348);
                    break;
                case 4:
                    jstatus = LookupText(182360);
                    break;
                case 5:
                    jstatus = LookupText(182378);
                    break;
                case 6:
                    jstatus = LookupText(182396);
                    break;
                case 7:
                    jstatus = LookupText(106080);
                    break;
                case 8:
                    jstatus = LookupText(182404);
                    break;
                case 9:
                    jstatus = LookupText(182412);
                    break;
                case 10:
                    jstatus = LookupText(182424);
                    break;
                case 11:
                    jstatus = LookupText(182444);
                    break;
                case 12:
                    jstatus = LookupText(182456);
                    break;
                case 13:
                    jstatus = LookupText(182472);
                    break;
                case 14:
                    jstatus = LookupText(182482);
                    break;
                case 15:
                    jstatus = LookupText(182494);
                    break;
                case 16:
                    jstatus = LookupText(182512);
                    break;
                case 17:
                    jstatus = LookupText(182528);
                    break;
                case 18:
                    jstatus = LookupText(182540);
                    break;
                case 19:
                    jstatus = LookupText(182560);
                    break;
                case 20:
                    jstatus = LookupText(182578);
                    break;
                case 21:
                    jstatus = LookupText(182594);
                    break;
                default:
                    jstatus = (string)status;
                    break;
            }
            return jstatus;
        }

        /// <summary>
        /// 获取交易状态键
        /// </summary>
        /// <param name="status">交易</param>
        /// <param name="order">子订单，可为空</param>
        /// <returns>状态键</returns>
        internal static string GetTradeStatusKey(object status, Order order = null)
        {
            string strStatus;
            int value;
            // A null trade, or a trade with a null Status, gives an empty string; a non-Trade
            // argument throws on the cast.
            if (status == null || ((Trade)status).Status == null)
            {
                return "";
            }
            Trade trade = (Trade)status;
            // A child order's own status takes priority over the trade's when it is non-null and
            // non-empty; otherwise the trade-level status is used.
            string tradeStatus = (order != null && !string.IsNullOrEmpty(order.Status)) ? order.Status : trade.Status;
            // Type is lowercased so the step-type comparison below ignores the trade's casing.
            string type = string.IsNullOrEmpty(trade.Type) ? "" : trade.Type.ToLower();
            // Status is uppercased for this lookup, the opposite of MapStatusCodeText, so a key
            // matches only upper-case input.
            string status_new = tradeStatus.ToUpper();
            if ((tradeKeyList == null))
            {
                Dictionary<string, int> StatusList = new Dictionary<string, int>(9);
                StatusList.Add(LookupText(103214), 0);
                StatusList.Add(LookupText(106194), 1);
                StatusList.Add(LookupText(103246), 2);
                StatusList.Add(LookupText(82842), 3);
                StatusList.Add(LookupText(135370), 4);
                StatusList.Add(LookupText(82882), 5);
                StatusList.Add(LookupText(103162), 6);
                StatusList.Add(LookupText(106236), 7);
                StatusList.Add(LookupText(103294), 8);
                tradeKeyList = StatusList;
            }
            if (!tradeKeyList.TryGetValue(status_new, out value))
            {
                // Unknown statuses return the chosen raw status, the order's or the trade's, in
                // its original case.
                return tradeStatus;
            }
            bool isStepType;
            switch (value)
            {
                case 0:
                case 1:
                    // For keys 0, 1, 2 and 6 the result depends on whether the trade is a
                    // step-payment type; e.g. key 2 gives the text at 211754 for a step trade and
                    // the text at 211782 otherwise. The other keys ignore Type.
                    isStepType = type == LookupText(119760);
                    strStatus = !isStepType ? LookupText(83524) : LookupText(211722);
                    break;
                case 2:
                    isStepType = type == LookupText(119760);
                    strStatus = !isStepType ? LookupText(211782) : LookupText(211754);
                    break;
                case 3:
                case 4:
                    // Keys 3 and 4 collapse to the same display key.
                    strStatus = LookupText(82870);
                    break;
                case 5:
                    strStatus = LookupText(82914);
                    break;
                case 6:
                    isStepType = type == LookupText(119760);
                    strStatus = !isStepType ? LookupText(127862) : LookupText(211810);
                    break;
                case 7:
                    strStatus = LookupText(211848);
                    break;
                case 8:
                    strStatus = LookupText(103340);
                    break;
                default:
                    strStatus = tradeStatus;
                    break;
            }
            return strStatus;
        }

        /// <summary>
        /// 统一状态名称
        /// </summary>
        /// <param name="status">原始状态</param>
        /// <returns>统一后的状态名称</returns>
        internal static string NormalizeStatusName(object status)
        {
            string OrderStatus;

            // A null argument compares unequal to every text and reaches the final else; a
            // non-string argument throws InvalidCastException. Matching is exact and
            // case-sensitive.
            string status_new = (string)status;
            // The non-short-circuit | evaluates all three comparisons; any of the three texts maps
            // to the same normalized name (index 103246) that index 194274 also maps to below.
            if (status_new == LookupText(132886) | status_new == LookupText(211874) | status_new == LookupText(211892))
            {
                OrderStatus = LookupText(103246);
            }
            else if (status_new == LookupText(211912))
            {
                OrderStatus = LookupText(103214);
            }
            else if (status_new == LookupText(194274))
            {
                OrderStatus = LookupText(103246);
            }
            else if (status_new == LookupText(194310))
            {
                OrderStatus = LookupText(103162);
            }
            else if (status_new == LookupText(194352))
            {
                OrderStatus = LookupText(211932);
            }
            else
            {
                // Anything unrecognised, including null, becomes the text at index 82882, which is
                // also key 5 in the trade-status tables.
                OrderStatus = LookupText(82882);
            }
            return OrderStatus;
        }

        /// <summary>
        /// 状态转换为交易状态
        /// </summary>
        /// <param name="status">原始状态</param>
        /// <returns>交易状态</returns>
        internal static TradeStatus ToTradeStatus(object status)
        {
            TradeStatus jstatus;
            int value;
            // The input is first collapsed by NormalizeStatusName, so only its five possible
            // outputs, uppercased, reach this lookup. Trace: a null status normalizes to the text
            // at 82882, which is key 5 and yields Issued provided that text is unchanged by
            // ToUpper; the output at 211932 is not among the table's indices and falls to
            // WaitPaying unless its text equals one of them.
            string status_new = NormalizeStatusName(status).ToUpper();
            // Same eight keys as normalTradeStatusList, but held in a separate cache.
            if ((tradeStatusList == null))
            {
                Dictionary<string, int> StatusList = new Dictionary<string, int>(8);
                StatusList.Add(LookupText(103214), 0);
                StatusList.Add(LookupText(106194), 1);
                StatusList.Add(LookupText(103246), 2);
                StatusList.Add(LookupText(82842), 3);
                StatusList.Add(LookupText(135370), 4);
                StatusList.Add(LookupText(82882), 5);
                StatusList.Add(LookupText(103162), 6);
                StatusList.Add(LookupText(103294), 7);
                tradeStatusList = StatusList;
            }
            if (tradeStatusList.TryGetValue(status_new, out value))
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        jstatus = TradeStatus.WaitPickUp;
                        break;
                    case 2:
                        jstatus = TradeStatus.Deliver;
                        break;
                    case 3:
                    case 4:
                        jstatus = TradeStatus.Success;
                        break;
                    case 5:
                        jstatus = TradeStatus.Issued;
                        break;
                    case 6:
                        jstatus = TradeStatus.Close;
                        break;
                    case 7:
                        jstatus = TradeStatus.Yiqianshou;
                        break;
                    default:
                        jstatus = TradeStatus.WaitPaying;
                        break;
                }
            }
            else
            {
                jstatus = TradeStatus.WaitPaying; // 当收不到状态时默认为等待买家付款
            }
            return jstatus;
        }

        /// <summary>
        /// 解析交易的状态
        /// </summary>
        /// <param name="status">交易</param>
        /// <returns>交易状态</returns>
        internal static TradeStatus ResolveTradeStatus(object status)
        {
            TradeStatus jstatus;
            int value;
            // Unlike GetTradeStatusKey, a missing trade or status yields the WaitPaying enum value
            // rather than an empty result.
            if (status == null || ((Trade)status).Status == null)
            {
                return TradeStatus.WaitPaying;
            }
            Trade trade = (Trade)status;
            string tradeStatus = trade.Status;
            string type = string.IsNullOrEmpty(trade.Type) ? "" : trade.Type.ToLower();
            // The step flag selects both the table and the enum family (the Step members) used
            // below; no child order status is consulted here.
            bool isStepType = type == LookupText(119760);
            string status_new = tradeStatus.ToUpper();
            if (!isStepType)
            {
                // Eight keys without index 106236, so on a non-step trade that status is not found
                // and resolves to WaitPaying.
                if ((normalTradeStatusList == null))
                {
                    Dictionary<string, int> StatusList = new Dictionary<string, int>(8);
                    StatusList.Add(LookupText(103214), 0);
                    StatusList.Add(LookupText(106194), 1);
                    StatusList.Add(LookupText(103246), 2);
                    StatusList.Add(LookupText(82842), 3);
                    StatusList.Add(LookupText(135370), 4);
                    StatusList.Add(LookupText(82882), 5);
                    StatusList.Add(LookupText(103162), 6);
                    StatusList.Add(LookupText(103294), 7);
                    normalTradeStatusList = StatusList;
                }
                if (normalTradeStatusList.TryGetValue(status_new, out value))
                {
                    switch (value)
                    {
                        case 0:
                        case 1:
                            jstatus = TradeStatus.WaitPickUp;
                            break;
                        case 2:
                            jstatus = TradeStatus.Deliver;
                            break;
                        case 3:
                        case 4:
                            jstatus = TradeStatus.Success;
                            break;
                        case 5:
                            jstatus = TradeStatus.Issued;
                            break;
                        case 6:
                            jstatus = TradeStatus.Close;
                            break;
                        case 7:
                            jstatus = TradeStatus.Yiqianshou;
                            break;
                        default:
                            jstatus = TradeStatus.WaitPaying;
                            break;
                    }
                }
                else
                {
                    jstatus = TradeStatus.WaitPaying; // 当收不到状态时默认为等待买家付款
                }
            }
            else
            {
                if ((stepTradeStatusList == null))
                {
                    Dictionary<string, int> StatusList = new Dictionary<string, int>(9);
                    StatusList.Add(LookupText(103214), 0);
                    StatusList.Add(LookupText(106194), 1);
                    StatusList.Add(LookupText(103246), 2);
                    StatusList.Add(LookupText(82842), 3);
                    StatusList.Add(LookupText(135370), 4);
                    StatusList.Add(LookupText(82882), 5);
                    StatusList.Add(LookupText(103162), 6);
                    StatusList.Add(LookupText(106236), 7);
                    StatusList.Add(LookupText(103294), 8);
                    stepTradeStatusList = StatusList;
                }
                if (stepTradeStatusList.TryGetValue(status_new, out value))
                {
                    switch (value)
                    {
                        case 0:
                        case 1:
                        case 2:
                            // In the step family keys 0, 1 and 2 all map to StepWaitPickUp,
                            // whereas the normal branch sends key 2 to Deliver.
                            jstatus = TradeStatus.StepWaitPickUp;
                            break;
                        case 3:
                        case 4:
                            jstatus = TradeStatus.StepSuccess;
                            break;
                        case 5:
                            jstatus = TradeStatus.StepIssued;
                            break;
                        case 6:
                            jstatus = TradeStatus.StepClose;
                            break;
                        case 7:
                            // Only step trades can reach StepWaitFinalPay, through the text at
                            // index 106236.
                            jstatus = TradeStatus.StepWaitFinalPay;
                            break;
                        case 8:
                            // Key 8 (index 103294) yields the shared Yiqianshou member rather than
                            // a Step variant, the same result as key 7 in the normal branch.
                            jstatus = TradeStatus.Yiqianshou;
                            break;
                        default:
                            jstatus = TradeStatus.WaitPaying;
                            break;
                    }
                }
                else
                {
                    jstatus = TradeStatus.WaitPaying; // 当收不到状态时默认为等待买家付款
                }
            }
            return jstatus;
        }

        /// <summary>
        /// 解析交易的分阶段付款状态
        /// </summary>
        /// <param name="status">交易</param>
        /// <returns>分阶段付款状态</returns>
        internal static StepTradeStatus ResolveStepTradeStatus(object status)
        {
            StepTradeStatus jstatus;
            // Reads the trade's StepTradeStatus field rather than Status and compares it exactly,
            // with no case folding; a non-Trade argument throws on the cast.
            string status_new = ((Trade)status).StepTradeStatus;
            if (status_new == LookupText(103408))
            {
                jstatus = StepTradeStatus.FrontNoPaid;
            }
            else if (status_new == LookupText(103462))
            {
                jstatus = StepTradeStatus.FrontPaid;
            }
            else if (status_new == LookupText(103512))
            {
                jstatus = StepTradeStatus.FinalPaid;
            }
            else
            {
                // An unrecognised or null step status falls back to FrontNoPaid, the same value as
                // the first recognised text.
                jstatus = StepTradeStatus.FrontNoPaid;
            }
            return jstatus;
        }

        /// <summary>
        /// 读取资源文本
        /// </summary>
        /// <param name="index">资源索引</param>
        /// <returns>文本</returns>
        internal static string LookupText(int index)
        {
            // Every status string in this class is fetched through this call; an index only
            // identifies a resource entry, and a repeated index, such as 103246 across several
            // methods, always refers to the same text.
            return Resources2.ResourceLookup.GetString2(index);
        }

        #endregion
    }
}
