/*
 * Turns trade records from several sources into display text and enum states by comparing their
 * raw status fields against strings fetched by numeric id through GetResourceString.
 * FormatMatrixV2Label maps one status string to a label through an index table. The five other
 * Format methods build a combined label from a trade's status, pay_status and ship_status. The
 * Resolve*TradeStatus methods reduce the same three fields to a TradeStatus, and the
 * Resolve*StepStatus methods map step_trade_status to a StepTradeStatus. Each method casts its
 * object argument to one concrete trade type, and no state is kept between calls.
 */
using System;

using Zenmetra.Models;
using Zenmetra.ViewModels.Models;

namespace MatrixTradeStatusMapping
{
    /// <summary>
    /// Holds only static methods and no fields, so every result depends solely on the argument and
    /// on what GetResourceString returns for each id.
    /// </summary>
    class TradeStatusFormatter
    {
        /// <summary>
        /// Maps a raw status string to its display label in two steps. The lowered input is looked
        /// up in a table that gives an index from 0 to 22, and a switch turns that index into the
        /// id of the output string. c must be null or a string; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        internal static string FormatMatrixV2Label(object c)
        {
            // Left unassigned here because every switch case, the default and the else branch
            // below assign it, which definite assignment requires before the return.
            string label;

            // Null is handled before the cast, so a missing value yields an empty label instead of
            // a NullReferenceException from ToLower.
            if (c == null)
            {
                return "";
            }

            // Lowering makes the lookup ignore the caller's casing. The keys, though, are compared
            // exactly as GetResourceString returns them, because the dictionary uses the default
            // ordinal comparer.
            string key = ((string)c).ToLower();

            #region
            // The table is rebuilt, with 23 GetResourceString calls, on every call. The collection
            // initializer calls Add, so the 23 key strings must be distinct; a duplicate throws
            // ArgumentException and the method then fails for every input. The capacity of 23
            // matches the entry count, so the dictionary does not grow while being filled.
            var dic = new System.Collections.Generic.Dictionary<string, int>(23) {
                { GetResourceString(82338), 0 }, 
                { GetResourceString(181762), 1 }, 
                { GetResourceString(181780), 2 }, 
                { GetResourceString(181798), 3 }, 
                { GetResourceString(181832), 4 }, 
                { GetResourceString(181862), 5 }, 
                { GetResourceString(181914), 6 }, 
                { GetResourceString(181962), 7 }, 
                { GetResourceString(119760), 8 }, 
                { GetResourceString(181970), 9 }, 
                { GetResourceString(181988), 10 }, 
                { GetResourceString(182020), 11 }, 
                { GetResourceString(182048), 12 }, 
                { GetResourceString(182074), 13 }, 
                { GetResourceString(91062), 14 }, 
                { GetResourceString(182106), 15 }, 
                { GetResourceString(182136), 16 }, 
                { GetResourceString(182154), 17 }, 
                { GetResourceString(182180), 18 }, 
                { GetResourceString(182220), 19 }, 
                { GetResourceString(182268), 20 }, 
                { GetResourceString(182284), 21 }, 
                { GetResourceString(182300), 22 }, 
            };

            // 如果能转换
            int result;
            // TryGetValue sets result to 0 on a miss, so is_succeed, not result, decides whether
            // the switch runs; otherwise a miss would be read as index 0.
            bool is_succeed = dic.TryGetValue(key, out result);
            if (is_succeed)
            {
                // Each index maps to exactly one output id. For example, the key at index 8 (id
                // 119760) yields the string for id 106080. Adding or removing an entry means
                // keeping the dictionary index and the case here in step.
                switch (result)
                {
                    case 0:
                        label = GetResourceString(82552);
                        break;
                    case 1:
                        label = GetResourceString(182316);
                        break;
                    case 2:
                        label = GetResourceString(182324);
                        break;
                    case 3:
                        label = GetResourceString(182332);
                        break;
                    case 4:
                        label = GetResourceString(182348);
                        break;
                    case 5:
                        label = GetResourceString(182360);
                        break;
                    case 6:
                        label = GetResourceString(182378);
                        break;
                    case 7:
                        label = GetResourceString(182396);
                        break;
                    case 8:
                        label = GetResourceString(106080);
                        break;
                    case 9:
                        label = GetResourceString(182404);
                        break;
                    case 10:
                        label = GetResourceString(182412);
                        break;
                    case 11:
                        label = GetResourceString(182424);
                        break;
                    case 12:
                        label = GetResourceString(182444);
                        break;
                    case 13:
                        label = GetResourceString(182456);
                        break;
                    case 14:
                        label = GetResourceString(182472);
                        break;
                    case 15:
                        label = GetResourceString(182482);
                        break;
                    case 16:
                        label = GetResourceString(182494);
                        break;
                    case 17:
                        label = GetResourceString(182512);
                        break;
                    case 18:
                        label = GetResourceString(182528);
                        break;
                    case 19:
                        label = GetResourceString(182540);
                        break;
                    case 20:
                        label = GetResourceString(182560);
                        break;
                    case 21:
                        label = GetResourceString(182578);
                        break;
                    case 22:
                        label = GetResourceString(182594);
                        break;
                    default:
                        // 可能不会执行，预留
                        label = (string)c;
                        break;
                }
            }
            else
            {
                // An unknown status is returned as given, with its original casing rather than the
                // lowered key. For example, an input of "Abc" that is not in the table returns
                // "Abc".
                label = (string)c;
            }
            #endregion

            return label;
        }

        /// <summary>
        /// Builds a one-line summary for a MatrixTradesV2. Two status values get fixed labels, and
        /// any other status gets a template filled with a pay part and a ship part. A null c throws
        /// at the first field read, and any other type throws InvalidCastException.
        /// </summary>
        internal static string FormatMatrixV2Summary(object c)
        {
            string label = "";
            string status = ((MatrixTradesV2)c).status;

            // string == compares by value and is false for null, so a null status matches neither
            // check and falls through to the combined pay and ship text.
            if (status == GetResourceString(82842))
            {
                label = GetResourceString(82870);
            }
            else if (status == GetResourceString(82882))
            {
                label = GetResourceString(82914);
            }
            else
            {
                // Both parts start empty, so an unmatched or null pay_status or ship_status
                // contributes an empty piece rather than stopping the label from being built.
                string pay_text = "";
                string ship_text = "";

                string pay_status = ((MatrixTradesV2)c).pay_status;
                // Seven pay_status values are recognised, each paired with its own output id in
                // order: 82926 gives 83088, 82942 gives 83098, and so on down to 83064, which
                // gives 83164. The first match wins.
                if (pay_status == GetResourceString(82926))
                {
                    pay_text = GetResourceString(83088);
                }
                else if (pay_status == GetResourceString(82942))
                {
                    pay_text = GetResourceString(83098);
                }
                else if (pay_status == GetResourceString(82966))
                {
                    pay_text = GetResourceString(83108);
                }
                else if (pay_status == GetResourceString(82996))
                {
                    pay_text = GetResourceString(83126);
                }
                else if (pay_status == GetResourceString(83016))
                {
                    pay_text = GetResourceString(83138);
                }
                else if (pay_status == GetResourceString(83042))
                {
                    pay_text = GetResourceString(83150);
                }
                else if (pay_status == GetResourceString(83064))
                {
                    pay_text = GetResourceString(83164);
                }

                // The ship chain does not depend on the pay chain; both run for every trade that
                // reaches this branch, and either may stay empty.
                string ship_status = ((MatrixTradesV2)c).ship_status;
                // Six ship_status values are recognised the same way, from 83176 giving 83320 down
                // to 83296 giving 83376.
                if (ship_status == GetResourceString(83176))
                {
                    ship_text = GetResourceString(83320);
                }
                else if (ship_status == GetResourceString(83194))
                {
                    ship_text = GetResourceString(83330);
                }
                else if (ship_status == GetResourceString(83222))
                {
                    ship_text = GetResourceString(83340);
                }
                else if (ship_status == GetResourceString(83244))
                {
                    ship_text = GetResourceString(83352);
                }
                else if (ship_status == GetResourceString(83270))
                {
                    ship_text = GetResourceString(83364);
                }
                else if (ship_status == GetResourceString(83296))
                {
                    ship_text = GetResourceString(83376);
                }

                // The template for id 83388 receives pay_text as argument 0 and ship_text as
                // argument 1. string.Format throws FormatException if that template refers to an
                // index above 1.
                label = string.Format(GetResourceString(83388), pay_text, ship_text);
            }

            return label;
        }

        /// <summary>
        /// Applies the same rules and ids as FormatMatrixV2Summary to a MatrixTrades, so records of
        /// the two types with equal status fields get equal labels. c must be a non-null
        /// MatrixTrades.
        /// </summary>
        internal static string FormatMatrixTradeLabel(object c)
        {
            string label = "";
            string status = ((MatrixTrades)c).status;

            // The two closing states are checked with ids 82842 and 82882, the same ids
            // ResolveMatrixTradeStatus maps to TradeFinished and TradeClosed, so the label and the
            // resolved enum agree for those states.
            if (status == GetResourceString(82842))
            {
                label = GetResourceString(82870);
            }
            else if (status == GetResourceString(82882))
            {
                label = GetResourceString(82914);
            }
            else
            {
                string pay_text = "";
                string ship_text = "";

                // pay_status is read only when status matched neither closing value, so a finished
                // or closed trade ignores its pay and ship fields entirely.
                string pay_status = ((MatrixTrades)c).pay_status;
                if (pay_status == GetResourceString(82926))
                {
                    pay_text = GetResourceString(83088);
                }
                else if (pay_status == GetResourceString(82942))
                {
                    pay_text = GetResourceString(83098);
                }
                else if (pay_status == GetResourceString(82966))
                {
                    pay_text = GetResourceString(83108);
                }
                else if (pay_status == GetResourceString(82996))
                {
                    pay_text = GetResourceString(83126);
                }
                else if (pay_status == GetResourceString(83016))
                {
                    pay_text = GetResourceString(83138);
                }
                else if (pay_status == GetResourceString(83042))
                {
                    pay_text = GetResourceString(83150);
                }
                else if (pay_status == GetResourceString(83064))
                {
                    pay_text = GetResourceString(83164);
                }

                // ship_status is tested even when pay_status matched nothing, so a trade can show
                // a ship part with an empty pay part.
                string ship_status = ((MatrixTrades)c).ship_status;
                if (ship_status == GetResourceString(83176))
                {
                    ship_text = GetResourceString(83320);
                }
                else if (ship_status == GetResourceString(83194))
                {
                    ship_text = GetResourceString(83330);
                }
                else if (ship_status == GetResourceString(83222))
                {
                    ship_text = GetResourceString(83340);
                }
                else if (ship_status == GetResourceString(83244))
                {
                    ship_text = GetResourceString(83352);
                }
                else if (ship_status == GetResourceString(83270))
                {
                    ship_text = GetResourceString(83364);
                }
                else if (ship_status == GetResourceString(83296))
                {
                    ship_text = GetResourceString(83376);
                }

                label = string.Format(GetResourceString(83388), pay_text, ship_text);
            }

            return label;
        }

        /// <summary>
        /// Applies the same label rules to a MatrixEcshopTrades. A change to any status id or
        /// output id must be copied into all five label builders, since each carries its own copy
        /// of these chains.
        /// </summary>
        internal static string FormatEcshopTradeLabel(object c)
        {
            string label = "";
            string status = ((MatrixEcshopTrades)c).status;

            if (status == GetResourceString(82842))
            {
                label = GetResourceString(82870);
            }
            else if (status == GetResourceString(82882))
            {
                label = GetResourceString(82914);
            }
            else
            {
                string pay_text = "";
                string ship_text = "";

                // The pay chain's ids are identical to those in the other builders, so a
                // pay_status string is rendered the same way whichever trade type it comes from.
                string pay_status = ((MatrixEcshopTrades)c).pay_status;
                if (pay_status == GetResourceString(82926))
                {
                    pay_text = GetResourceString(83088);
                }
                else if (pay_status == GetResourceString(82942))
                {
                    pay_text = GetResourceString(83098);
                }
                else if (pay_status == GetResourceString(82966))
                {
                    pay_text = GetResourceString(83108);
                }
                else if (pay_status == GetResourceString(82996))
                {
                    pay_text = GetResourceString(83126);
                }
                else if (pay_status == GetResourceString(83016))
                {
                    pay_text = GetResourceString(83138);
                }
                else if (pay_status == GetResourceString(83042))
                {
                    pay_text = GetResourceString(83150);
                }
                else if (pay_status == GetResourceString(83064))
                {
                    pay_text = GetResourceString(83164);
                }

                string ship_status = ((MatrixEcshopTrades)c).ship_status;
                if (ship_status == GetResourceString(83176))
                {
                    ship_text = GetResourceString(83320);
                }
                else if (ship_status == GetResourceString(83194))
                {
                    ship_text = GetResourceString(83330);
                }
                else if (ship_status == GetResourceString(83222))
                {
                    ship_text = GetResourceString(83340);
                }
                else if (ship_status == GetResourceString(83244))
                {
                    ship_text = GetResourceString(83352);
                }
                else if (ship_status == GetResourceString(83270))
                {
                    ship_text = GetResourceString(83364);
                }
                else if (ship_status == GetResourceString(83296))
                {
                    ship_text = GetResourceString(83376);
                }

                // When neither the pay nor the ship chain matched, both arguments are empty and
                // only the template's own text remains in the label.
                label = string.Format(GetResourceString(83388), pay_text, ship_text);
            }

            return label;
        }

        /// <summary>
        /// Applies the same label rules to an FYTrade; a null c or another type throws at the cast
        /// or at the first field read.
        /// </summary>
        internal static string FormatFyTradeLabel(object c)
        {
            string label = "";
            string status = ((FYTrade)c).status;

            if (status == GetResourceString(82842))
            {
                label = GetResourceString(82870);
            }
            else if (status == GetResourceString(82882))
            {
                label = GetResourceString(82914);
            }
            else
            {
                string pay_text = "";
                string ship_text = "";

                // As in the other builders, this chain compares against values fetched anew on
                // every call, so changing a resource string for one of these ids changes matching
                // for every trade type.
                string pay_status = ((FYTrade)c).pay_status;
                if (pay_status == GetResourceString(82926))
                {
                    pay_text = GetResourceString(83088);
                }
                else if (pay_status == GetResourceString(82942))
                {
                    pay_text = GetResourceString(83098);
                }
                else if (pay_status == GetResourceString(82966))
                {
                    pay_text = GetResourceString(83108);
                }
                else if (pay_status == GetResourceString(82996))
                {
                    pay_text = GetResourceString(83126);
                }
                else if (pay_status == GetResourceString(83016))
                {
                    pay_text = GetResourceString(83138);
                }
                else if (pay_status == GetResourceString(83042))
                {
                    pay_text = GetResourceString(83150);
                }
                else if (pay_status == GetResourceString(83064))
                {
                    pay_text = GetResourceString(83164);
                }

                // Ship states that match none of the six ids leave ship_text empty rather than
                // echoing the raw value, unlike FormatMatrixV2Label, which echoes unknown input.
                string ship_status = ((FYTrade)c).ship_status;
                if (ship_status == GetResourceString(83176))
                {
                    ship_text = GetResourceString(83320);
                }
                else if (ship_status == GetResourceString(83194))
                {
                    ship_text = GetResourceString(83330);
                }
                else if (ship_status == GetResourceString(83222))
                {
                    ship_text = GetResourceString(83340);
                }
                else if (ship_status == GetResourceString(83244))
                {
                    ship_text = GetResourceString(83352);
                }
                else if (ship_status == GetResourceString(83270))
                {
                    ship_text = GetResourceString(83364);
                }
                else if (ship_status == GetResourceString(83296))
                {
                    ship_text = GetResourceString(83376);
                }

                label = string.Format(GetResourceString(83388), pay_text, ship_text);
            }

            return label;
        }

        /// <summary>
        /// Applies the same label rules to an FXWTrade.
        /// </summary>
        internal static string FormatFxwTradeLabel(object c)
        {
            string label = "";
            string status = ((FXWTrade)c).status;

            if (status == GetResourceString(82842))
            {
                label = GetResourceString(82870);
            }
            else if (status == GetResourceString(82882))
            {
                label = GetResourceString(82914);
            }
            else
            {
                string pay_text = "";
                string ship_text = "";

                string pay_status = ((FXWTrade)c).pay_status;
                if (pay_status == GetResourceString(82926))
                {
                    pay_text = GetResourceString(83088);
                }
                else if (pay_status == GetResourceString(82942))
                {
                    pay_text = GetResourceString(83098);
                }
                else if (pay_status == GetResourceString(82966))
                {
                    pay_text = GetResourceString(83108);
                }
                else if (pay_status == GetResourceString(82996))
                {
                    pay_text = GetResourceString(83126);
                }
                else if (pay_status == GetResourceString(83016))
                {
                    pay_text = GetResourceString(83138);
                }
                else if (pay_status == GetResourceString(83042))
                {
                    pay_text = GetResourceString(83150);
                }
                else if (pay_status == GetResourceString(83064))
                {
                    pay_text = GetResourceString(83164);
                }

                // The pay and ship chains always run in this order, but the order does not affect
                // the result because each writes only its own variable.
                string ship_status = ((FXWTrade)c).ship_status;
                if (ship_status == GetResourceString(83176))
                {
                    ship_text = GetResourceString(83320);
                }
                else if (ship_status == GetResourceString(83194))
                {
                    ship_text = GetResourceString(83330);
                }
                else if (ship_status == GetResourceString(83222))
                {
                    ship_text = GetResourceString(83340);
                }
                else if (ship_status == GetResourceString(83244))
                {
                    ship_text = GetResourceString(83352);
                }
                else if (ship_status == GetResourceString(83270))
                {
                    ship_text = GetResourceString(83364);
                }
                else if (ship_status == GetResourceString(83296))
                {
                    ship_text = GetResourceString(83376);
                }

                label = string.Format(GetResourceString(83388), pay_text, ship_text);
            }

            return label;
        }

        /// <summary>
        /// Reduces a MatrixEcshopTrades to a TradeStatus by testing status first and then
        /// ship_status and pay_status in a fixed priority order. The first matching test decides
        /// the result.
        /// </summary>
        internal static TradeStatus ResolveEcshopTradeStatus(object c)
        {
            // ThereIsRfundApply is the fallback. It is returned for a null c, for a null, empty or
            // whitespace status, and for any trade that passes none of the tests below.
            TradeStatus trade_status = TradeStatus.ThereIsRfundApply;

            // The null check on c comes first, and && short-circuits, so the cast and field read
            // never run on null. A non-null object of another type still throws
            // InvalidCastException.
            if (c != null && !string.IsNullOrWhiteSpace(((MatrixEcshopTrades)c).status))
            {
                string status = ((MatrixEcshopTrades)c).status;

                // Calling Equals on the fetched string rather than on the field means a null
                // ship_status or pay_status below compares unequal instead of throwing.
                if (GetResourceString(82842).Equals(status))
                {
                    trade_status = TradeStatus.TradeFinished;
                }
                else if (GetResourceString(82882).Equals(status))
                {
                    trade_status = TradeStatus.TradeClosed;
                }
                else if (GetResourceString(103356).Equals(status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(83194).Equals(((MatrixEcshopTrades)c).ship_status) || GetResourceString(83244).Equals(((MatrixEcshopTrades)c).ship_status) || GetResourceString(83222).Equals(((MatrixEcshopTrades)c).ship_status))
                {
                    trade_status = TradeStatus.WaitBuyerConfirmGoods;
                }
                else if (GetResourceString(82926).Equals(((MatrixEcshopTrades)c).pay_status) || GetResourceString(103386).Equals(((MatrixEcshopTrades)c).pay_status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(82942).Equals(((MatrixEcshopTrades)c).pay_status) || GetResourceString(82966).Equals(((MatrixEcshopTrades)c).pay_status))
                {
                    trade_status = TradeStatus.WaitSellerSendGoods;
                }
            }

            return trade_status;
        }

        /// <summary>
        /// Applies the same priority order and ids as ResolveEcshopTradeStatus to a MatrixTradesV2.
        /// The label from FormatMatrixV2Summary and this enum are computed separately from the same
        /// three fields.
        /// </summary>
        internal static TradeStatus ResolveMatrixV2TradeStatus(object c)
        {
            TradeStatus trade_status = TradeStatus.ThereIsRfundApply;

            // IsNullOrWhiteSpace treats a whitespace-only status as missing, so such a trade
            // returns the fallback even if its ship and pay fields would match a test.
            if (c != null && !string.IsNullOrWhiteSpace(((MatrixTradesV2)c).status))
            {
                string status = ((MatrixTradesV2)c).status;

                if (GetResourceString(82842).Equals(status))
                {
                    trade_status = TradeStatus.TradeFinished;
                }
                else if (GetResourceString(82882).Equals(status))
                {
                    trade_status = TradeStatus.TradeClosed;
                }
                else if (GetResourceString(103356).Equals(status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(83194).Equals(((MatrixTradesV2)c).ship_status) || GetResourceString(83244).Equals(((MatrixTradesV2)c).ship_status) || GetResourceString(83222).Equals(((MatrixTradesV2)c).ship_status))
                {
                    trade_status = TradeStatus.WaitBuyerConfirmGoods;
                }
                else if (GetResourceString(82926).Equals(((MatrixTradesV2)c).pay_status) || GetResourceString(103386).Equals(((MatrixTradesV2)c).pay_status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(82942).Equals(((MatrixTradesV2)c).pay_status) || GetResourceString(82966).Equals(((MatrixTradesV2)c).pay_status))
                {
                    trade_status = TradeStatus.WaitSellerSendGoods;
                }
            }

            return trade_status;
        }

        /// <summary>
        /// Applies the same resolution rules to a MatrixTrades.
        /// </summary>
        internal static TradeStatus ResolveMatrixTradeStatus(object c)
        {
            TradeStatus trade_status = TradeStatus.ThereIsRfundApply;

            // The status gate uses the same short-circuit as the other resolvers, so a null c
            // returns ThereIsRfundApply without a cast.
            if (c != null && !string.IsNullOrWhiteSpace(((MatrixTrades)c).status))
            {
                string status = ((MatrixTrades)c).status;

                if (GetResourceString(82842).Equals(status))
                {
                    trade_status = TradeStatus.TradeFinished;
                }
                else if (GetResourceString(82882).Equals(status))
                {
                    trade_status = TradeStatus.TradeClosed;
                }
                else if (GetResourceString(103356).Equals(status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(83194).Equals(((MatrixTrades)c).ship_status) || GetResourceString(83244).Equals(((MatrixTrades)c).ship_status) || GetResourceString(83222).Equals(((MatrixTrades)c).ship_status))
                {
                    trade_status = TradeStatus.WaitBuyerConfirmGoods;
                }
                else if (GetResourceString(82926).Equals(((MatrixTrades)c).pay_status) || GetResourceString(103386).Equals(((MatrixTrades)c).pay_status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(82942).Equals(((MatrixTrades)c).pay_status) || GetResourceString(82966).Equals(((MatrixTrades)c).pay_status))
                {
                    trade_status = TradeStatus.WaitSellerSendGoods;
                }
            }

            return trade_status;
        }

        /// <summary>
        /// Applies the same resolution rules to an FYTrade.
        /// </summary>
        internal static TradeStatus ResolveFyTradeStatus(object c)
        {
            TradeStatus trade_status = TradeStatus.ThereIsRfundApply;

            // Only null is filtered out here; an object of another type throws
            // InvalidCastException at the cast.
            if (c != null && !string.IsNullOrWhiteSpace(((FYTrade)c).status))
            {
                string status = ((FYTrade)c).status;

                if (GetResourceString(82842).Equals(status))
                {
                    trade_status = TradeStatus.TradeFinished;
                }
                else if (GetResourceString(82882).Equals(status))
                {
                    trade_status = TradeStatus.TradeClosed;
                }
                else if (GetResourceString(103356).Equals(status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(83194).Equals(((FYTrade)c).ship_status) || GetResourceString(83244).Equals(((FYTrade)c).ship_status) || GetResourceString(83222).Equals(((FYTrade)c).ship_status))
                {
                    trade_status = TradeStatus.WaitBuyerConfirmGoods;
                }
                else if (GetResourceString(82926).Equals(((FYTrade)c).pay_status) || GetResourceString(103386).Equals(((FYTrade)c).pay_status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(82942).Equals(((FYTrade)c).pay_status) || GetResourceString(82966).Equals(((FYTrade)c).pay_status))
                {
                    trade_status = TradeStatus.WaitSellerSendGoods;
                }
            }

            return trade_status;
        }

        /// <summary>
        /// Applies the same resolution rules to an FXWTrade. Any change to the test order must be
        /// copied into all five resolvers to keep results consistent across sources.
        /// </summary>
        internal static TradeStatus ResolveFxwTradeStatus(object c)
        {
            TradeStatus trade_status = TradeStatus.ThereIsRfundApply;

            if (c != null && !string.IsNullOrWhiteSpace(((FXWTrade)c).status))
            {
                string status = ((FXWTrade)c).status;

                if (GetResourceString(82842).Equals(status))
                {
                    trade_status = TradeStatus.TradeFinished;
                }
                else if (GetResourceString(82882).Equals(status))
                {
                    trade_status = TradeStatus.TradeClosed;
                }
                else if (GetResourceString(103356).Equals(status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(83194).Equals(((FXWTrade)c).ship_status) || GetResourceString(83244).Equals(((FXWTrade)c).ship_status) || GetResourceString(83222).Equals(((FXWTrade)c).ship_status))
                {
                    // Every Equals here compares with the default ordinal rules, so a ship_status
                    // that differs only in casing from the fetched string does not match.
                    trade_status = TradeStatus.WaitBuyerConfirmGoods;
                }
                else if (GetResourceString(82926).Equals(((FXWTrade)c).pay_status) || GetResourceString(103386).Equals(((FXWTrade)c).pay_status))
                {
                    trade_status = TradeStatus.WaitBuyerPay;
                }
                else if (GetResourceString(82942).Equals(((FXWTrade)c).pay_status) || GetResourceString(82966).Equals(((FXWTrade)c).pay_status))
                {
                    trade_status = TradeStatus.WaitSellerSendGoods;
                }
            }

            return trade_status;
        }

        /// <summary>
        /// Maps a MatrixTrades step_trade_status to a StepTradeStatus. Unlike the trade resolvers,
        /// it does not check c for null, so a null c throws at the field read.
        /// </summary>
        internal static StepTradeStatus ResolveMatrixStepStatus(object c)
        {
            StepTradeStatus step_trade_status = StepTradeStatus.Normal;
            string step = ((MatrixTrades)c).step_trade_status;

            // string == already returns false for null, so this check only skips the three
            // GetResourceString calls; a null step still returns Normal.
            if (step != null)
            {
                // Assigns the same value as the default, so a step matching id 103408 gives the
                // same result as a step matching nothing.
                if (step == GetResourceString(103408))
                {
                    step_trade_status = StepTradeStatus.Normal;
                }
                else if (step == GetResourceString(103462))
                {
                    step_trade_status = StepTradeStatus.Presale;
                }
                else if (step == GetResourceString(103512))
                {
                    // Only the id 103462 and 103512 strings move the result away from Normal; any
                    // other text, including an empty string, stays Normal.
                    step_trade_status = StepTradeStatus.Final;
                }
            }

            return step_trade_status;
        }

        /// <summary>
        /// Applies the same step mapping to a MatrixEcshopTrades; a null c throws at the field
        /// read.
        /// </summary>
        internal static StepTradeStatus ResolveEcshopStepStatus(object c)
        {
            StepTradeStatus step_trade_status = StepTradeStatus.Normal;
            string step = ((MatrixEcshopTrades)c).step_trade_status;

            if (step != null)
            {
                if (step == GetResourceString(103408))
                {
                    step_trade_status = StepTradeStatus.Normal;
                }
                else if (step == GetResourceString(103462))
                {
                    step_trade_status = StepTradeStatus.Presale;
                }
                else if (step == GetResourceString(103512))
                {
                    step_trade_status = StepTradeStatus.Final;
                }
            }

            return step_trade_status;
        }

        /// <summary>
        /// Applies the same step mapping to an FYTrade. The three step ids are shared by all step
        /// resolvers, so a value maps the same way for every trade type.
        /// </summary>
        internal static StepTradeStatus ResolveFyStepStatus(object c)
        {
            StepTradeStatus step_trade_status = StepTradeStatus.Normal;
            string step = ((FYTrade)c).step_trade_status;

            if (step != null)
            {
                if (step == GetResourceString(103408))
                {
                    step_trade_status = StepTradeStatus.Normal;
                }
                else if (step == GetResourceString(103462))
                {
                    step_trade_status = StepTradeStatus.Presale;
                }
                else if (step == GetResourceString(103512))
                {
                    step_trade_status = StepTradeStatus.Final;
                }
            }

            return step_trade_status;
        }

        /// <summary>
        /// Every comparison and output string in this class comes through this helper, which passes
        /// the id straight to Resources2.ResourceLookup.GetString2. Changing a mapping therefore
        /// means changing the ids used in this class, not literal text.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

    }
}
