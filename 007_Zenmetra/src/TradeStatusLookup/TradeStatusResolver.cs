/*
 * Maps the status text on trade records from several sources (MatrixTradesV2, MatrixTrades,
 * TradesItem, FYTrade, FXWTrade and MatrixEcshopTrades) to TradeStatus and StepTradeStatus values,
 * and to display labels. Every text it compares against or returns comes from LookupString, which
 * fetches a resource string by numeric id, so the meaning of each id lives in the resource table.
 * The entry methods take object parameters and read fields through small accessors that cast to
 * the concrete record type. The trade-status resolvers check the overall status first, then
 * shipping, then payment, and fall back to ALL_TRADES. All members are static and share no state,
 * so they can be called in any order.
 */
using System;
using Zenmetra.Models;
using Zenmetra.Services.YL;
using Zenmetra.ViewModels.Models;

namespace TradeStatusLookup
{
    /// <summary>
    /// Stateless set of status mappers; every match is an exact comparison against a resource
    /// string chosen by id.
    /// </summary>
    internal class TradeStatusResolver
    {
        /// <summary>
        /// Returns the resource text paired with one of five lowercase status texts, the original
        /// text when none matches, or "" for null.
        /// </summary>
        internal static string NormalizeStatusText(object text)
        {
            if (text == null)
            {
                return "";
            }

            // Lowering before the comparisons lets differently cased input hit the same branch;
            // String.ToLower() uses the current culture.
            object lower = ToLowerText(text);
            if (IsStringEqual(lower, LookupString(82338)))
            {
                return LookupString(82552);
            }
            if (IsStringEqual(lower, LookupString(103046)))
            {
                return LookupString(103110);
            }
            if (IsStringEqual(lower, LookupString(103060)))
            {
                return LookupString(103124);
            }
            if (IsStringEqual(lower, LookupString(103076)))
            {
                return LookupString(103136);
            }
            if (IsStringEqual(lower, LookupString(103092)))
            {
                return LookupString(103146);
            }
            // An unmatched value comes back as passed in, not lowered, so its casing survives; the
            // cast requires a string argument.
            return (string)text;
        }

        /// <summary>
        /// Builds a display label for a MatrixTradesV2 record, either a fixed text for two terminal
        /// statuses or a formatted pay and ship pair.
        /// </summary>
        internal static string BuildTradeLabel(object trade)
        {
            object status = GetMatrixV2Status(trade);
            // Ids 82842 and 82882 are the ones the resolvers below map to TRADE_CLOSED and
            // TRADE_FINISHED; matching either returns early without reading pay or ship status.
            if (IsStringEqual(status, LookupString(82842)))
            {
                return LookupString(82870);
            }
            if (IsStringEqual(status, LookupString(82882)))
            {
                return LookupString(82914);
            }

            // Both parts default to empty, so a null or unrecognised pay or ship status adds an
            // empty string to the label rather than failing.
            string payLabel = "";
            string shipLabel = "";

            object payStatus = GetMatrixV2PayStatus(trade);
            if (payStatus != null)
            {
                // The branches are exclusive and checked in order; IsStringEqual is an exact
                // ordinal comparison, so a value differing only in case matches none of them.
                if (IsStringEqual(payStatus, LookupString(82926)))
                {
                    payLabel = LookupString(83088);
                }
                else if (IsStringEqual(payStatus, LookupString(82942)))
                {
                    payLabel = LookupString(83098);
                }
                else if (IsStringEqual(payStatus, LookupString(82966)))
                {
                    payLabel = LookupString(83108);
                }
                else if (IsStringEqual(payStatus, LookupString(82996)))
                {
                    payLabel = LookupString(83126);
                }
                else if (IsStringEqual(payStatus, LookupString(83016)))
                {
                    payLabel = LookupString(83138);
                }
                else if (IsStringEqual(payStatus, LookupString(83042)))
                {
                    payLabel = LookupString(83150);
                }
                else if (IsStringEqual(payStatus, LookupString(83064)))
                {
                    payLabel = LookupString(83164);
                }
            }

            object shipStatus = GetMatrixV2ShipStatus(trade);
            if (shipStatus != null)
            {
                if (IsStringEqual(shipStatus, LookupString(83176)))
                {
                    shipLabel = LookupString(83320);
                }
                else if (IsStringEqual(shipStatus, LookupString(83194)))
                {
                    shipLabel = LookupString(83330);
                }
                else if (IsStringEqual(shipStatus, LookupString(83222)))
                {
                    shipLabel = LookupString(83340);
                }
                else if (IsStringEqual(shipStatus, LookupString(83244)))
                {
                    shipLabel = LookupString(83352);
                }
                else if (IsStringEqual(shipStatus, LookupString(83270)))
                {
                    shipLabel = LookupString(83364);
                }
                else if (IsStringEqual(shipStatus, LookupString(83296)))
                {
                    shipLabel = LookupString(83376);
                }
            }

            // Pay label is the first format argument, ship label the second. Example: pay status
            // equal to string 82942 and an unmatched ship status gives FormatLabel(string 83388,
            // string 83098, "").
            return FormatLabel(LookupString(83388), payLabel, shipLabel);
        }

        /// <summary>
        /// Label for a TradesItem status, using the same two terminal ids as BuildTradeLabel plus
        /// four item-specific ones.
        /// </summary>
        internal static string GetTradesItemLabel(object item)
        {
            object status = GetTradesItemStatus(item);
            if (IsStringEqual(status, LookupString(82842)))
            {
                return LookupString(82870);
            }
            if (IsStringEqual(status, LookupString(82882)))
            {
                return LookupString(82914);
            }
            // Ids 103162, 103214, 103246 and 103294 are the same ones ResolveTradesItemStatus maps
            // to confirm-goods, wait-pay, wait-send and refunding.
            if (IsStringEqual(status, LookupString(103162)))
            {
                return LookupString(83476);
            }
            if (IsStringEqual(status, LookupString(103214)))
            {
                return LookupString(83524);
            }
            if (IsStringEqual(status, LookupString(103246)))
            {
                return LookupString(83572);
            }
            if (IsStringEqual(status, LookupString(103294)))
            {
                return LookupString(103340);
            }
            // Any other status, including null, yields an empty label.
            return "";
        }

        /// <summary>
        /// Maps a TradesItem status to TradeStatus, with ALL_TRADES as the value for missing or
        /// unknown input.
        /// </summary>
        internal static TradeStatus ResolveTradesItemStatus(object item)
        {
            // IsBlankString treats null, empty and whitespace-only text alike, so each of those
            // returns ALL_TRADES before any comparison.
            if (item == null || IsBlankString(GetTradesItemStatus(item)))
            {
                return TradeStatus.ALL_TRADES;
            }

            // The status is read a second time; nothing changes it between the reads, so it equals
            // the value checked above and is not blank.
            object status = GetTradesItemStatus(item);
            // EqualsText calls Equals on the resource string, an exact ordinal comparison; unlike
            // NormalizeStatusText, no lowering is applied.
            if (EqualsText(LookupString(82842), status))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            if (EqualsText(LookupString(82882), status))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            // Order matters only for readability here, since each id is distinct; note 103214
            // gives WAIT_BUYER_PAY while 103162 gives WAIT_BUYER_CONFIRM_GOODS.
            if (EqualsText(LookupString(103214), status))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            if (EqualsText(LookupString(103162), status))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }
            if (EqualsText(LookupString(103246), status))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            if (EqualsText(LookupString(103294), status))
            {
                return TradeStatus.TRADE_REFUNDING;
            }
            return TradeStatus.ALL_TRADES;
        }

        /// <summary>
        /// Resolves a MatrixTradesV2 record by a fixed priority: overall status, then ship status,
        /// then pay status.
        /// </summary>
        internal static TradeStatus ResolveMatrixV2TradeStatus(object trade)
        {
            if (trade == null || IsBlankString(GetMatrixV2Status(trade)))
            {
                return TradeStatus.ALL_TRADES;
            }

            object status = GetMatrixV2Status(trade);
            if (EqualsText(LookupString(82842), status))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            if (EqualsText(LookupString(82882), status))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            // Id 103356 is a third overall status that already means waiting for payment, so pay
            // status is not consulted for it.
            if (EqualsText(LookupString(103356), status))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }

            // Shipping is tested before payment, so a trade whose pay status equals string 82942
            // but whose ship status equals string 83194 resolves to WAIT_BUYER_CONFIRM_GOODS, not
            // WAIT_SELLER_SEND_GOODS.
            object shipStatus = GetMatrixV2ShipStatus(trade);
            if (EqualsText(LookupString(83194), shipStatus) || EqualsText(LookupString(83244), shipStatus) || EqualsText(LookupString(83222), shipStatus))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }

            object payStatus = GetMatrixV2PayStatus(trade);
            // Pay status 82926 or 103386 means unpaid; a null pay status makes every EqualsText
            // here false.
            if (EqualsText(LookupString(82926), payStatus) || EqualsText(LookupString(103386), payStatus))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            // Pay ids 82942 and 82966 are treated as paid but not yet shipped.
            if (EqualsText(LookupString(82942), payStatus) || EqualsText(LookupString(82966), payStatus))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            // Reached when a non-blank status matches no rule, for example an unlisted overall
            // status with null ship and pay fields.
            return TradeStatus.ALL_TRADES;
        }

        /// <summary>
        /// Same ids and priority as ResolveMatrixV2TradeStatus, read from a MatrixTrades record;
        /// editing one resolver leaves the other three unchanged.
        /// </summary>
        internal static TradeStatus ResolveMatrixTradeStatus(object trade)
        {
            if (trade == null || IsBlankString(GetMatrixStatus(trade)))
            {
                return TradeStatus.ALL_TRADES;
            }

            object status = GetMatrixStatus(trade);
            if (EqualsText(LookupString(82842), status))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            if (EqualsText(LookupString(82882), status))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            if (EqualsText(LookupString(103356), status))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }

            object shipStatus = GetMatrixShipStatus(trade);
            if (EqualsText(LookupString(83194), shipStatus) || EqualsText(LookupString(83244), shipStatus) || EqualsText(LookupString(83222), shipStatus))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }

            object payStatus = GetMatrixPayStatus(trade);
            if (EqualsText(LookupString(82926), payStatus) || EqualsText(LookupString(103386), payStatus))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            if (EqualsText(LookupString(82942), payStatus) || EqualsText(LookupString(82966), payStatus))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            return TradeStatus.ALL_TRADES;
        }

        /// <summary>
        /// Same ids and priority as the Matrix resolvers, read from an FYTrade record.
        /// </summary>
        internal static TradeStatus ResolveFyTradeStatus(object trade)
        {
            if (trade == null || IsBlankString(GetFyStatus(trade)))
            {
                return TradeStatus.ALL_TRADES;
            }

            object status = GetFyStatus(trade);
            if (EqualsText(LookupString(82842), status))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            if (EqualsText(LookupString(82882), status))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            if (EqualsText(LookupString(103356), status))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }

            object shipStatus = GetFyShipStatus(trade);
            if (EqualsText(LookupString(83194), shipStatus) || EqualsText(LookupString(83244), shipStatus) || EqualsText(LookupString(83222), shipStatus))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }

            object payStatus = GetFyPayStatus(trade);
            if (EqualsText(LookupString(82926), payStatus) || EqualsText(LookupString(103386), payStatus))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            if (EqualsText(LookupString(82942), payStatus) || EqualsText(LookupString(82966), payStatus))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            return TradeStatus.ALL_TRADES;
        }

        /// <summary>
        /// Same ids and priority as the Matrix resolvers, read from an FXWTrade record.
        /// </summary>
        internal static TradeStatus ResolveFxwTradeStatus(object trade)
        {
            if (trade == null || IsBlankString(GetFxwStatus(trade)))
            {
                return TradeStatus.ALL_TRADES;
            }

            object status = GetFxwStatus(trade);
            if (EqualsText(LookupString(82842), status))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            if (EqualsText(LookupString(82882), status))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            if (EqualsText(LookupString(103356), status))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }

            object shipStatus = GetFxwShipStatus(trade);
            if (EqualsText(LookupString(83194), shipStatus) || EqualsText(LookupString(83244), shipStatus) || EqualsText(LookupString(83222), shipStatus))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }

            object payStatus = GetFxwPayStatus(trade);
            if (EqualsText(LookupString(82926), payStatus) || EqualsText(LookupString(103386), payStatus))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            if (EqualsText(LookupString(82942), payStatus) || EqualsText(LookupString(82966), payStatus))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            return TradeStatus.ALL_TRADES;
        }

        /// <summary>
        /// Step-status resolvers for three record types share ResolveStepText, so they differ only
        /// in which record type is cast and read.
        /// </summary>
        internal static StepTradeStatus ResolveMatrixStepStatus(object trade)
        {
            return ResolveStepText(GetMatrixStepTradeStatus(trade));
        }

        internal static StepTradeStatus ResolveEcshopStepStatus(object trade)
        {
            return ResolveStepText(GetEcshopStepTradeStatus(trade));
        }

        internal static StepTradeStatus ResolveFyStepStatus(object trade)
        {
            return ResolveStepText(GetFyStepTradeStatus(trade));
        }

        /// <summary>
        /// Maps step_trade_status text to one of three StepTradeStatus values; anything
        /// unrecognised counts as nothing paid.
        /// </summary>
        private static StepTradeStatus ResolveStepText(object stepStatus)
        {
            // A null step status is taken as neither front nor final payment made.
            if (stepStatus == null)
            {
                return StepTradeStatus.FRONT_NOPAID_FINAL_NOPAID;
            }
            if (IsStringEqual(stepStatus, LookupString(103408)))
            {
                return StepTradeStatus.FRONT_NOPAID_FINAL_NOPAID;
            }
            if (IsStringEqual(stepStatus, LookupString(103462)))
            {
                return StepTradeStatus.FRONT_PAID_FINAL_NOPAID;
            }
            if (IsStringEqual(stepStatus, LookupString(103512)))
            {
                return StepTradeStatus.FRONT_PAID_FINAL_PAID;
            }
            // The fallback equals the 103408 result, so an unknown text cannot be told apart from
            // an explicit unpaid status by the caller.
            return StepTradeStatus.FRONT_NOPAID_FINAL_NOPAID;
        }

        /// <summary>
        /// The cast requires a string; ToLower() without arguments applies the current culture's
        /// casing rules.
        /// </summary>
        internal static object ToLowerText(object text)
        {
            return ((string)text).ToLower();
        }

        /// <summary>
        /// Every status and label text in this class passes through here, keyed by id in
        /// Resources2.ResourceLookup.GetString2.
        /// </summary>
        internal static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// The string == operator compares ordinally and accepts null on either side; two nulls
        /// count as equal.
        /// </summary>
        internal static bool IsStringEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// Each accessor casts its argument to one record type, so passing another type throws
        /// InvalidCastException.
        /// </summary>
        internal static object GetMatrixV2Status(object trade)
        {
            return ((MatrixTradesV2)trade).status;
        }

        internal static object GetMatrixV2PayStatus(object trade)
        {
            return ((MatrixTradesV2)trade).pay_status;
        }

        internal static object GetMatrixV2ShipStatus(object trade)
        {
            return ((MatrixTradesV2)trade).ship_status;
        }

        /// <summary>
        /// Formats with the resource string as the pattern and two positional arguments.
        /// </summary>
        internal static string FormatLabel(object format, object first, object second)
        {
            return string.Format((string)format, first, second);
        }

        internal static object GetTradesItemStatus(object item)
        {
            return ((TradesItem)item).status;
        }

        /// <summary>
        /// Returns true for null, empty or whitespace-only text.
        /// </summary>
        internal static bool IsBlankString(object text)
        {
            return string.IsNullOrWhiteSpace((string)text);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison; a null second argument returns false.
        /// </summary>
        internal static bool EqualsText(object first, object second)
        {
            return ((string)first).Equals((string)second);
        }

        /// <summary>
        /// Accessors for MatrixTrades, used by ResolveMatrixTradeStatus and, for step status,
        /// ResolveMatrixStepStatus.
        /// </summary>
        internal static object GetMatrixStatus(object trade)
        {
            return ((MatrixTrades)trade).status;
        }

        internal static object GetMatrixShipStatus(object trade)
        {
            return ((MatrixTrades)trade).ship_status;
        }

        internal static object GetMatrixPayStatus(object trade)
        {
            return ((MatrixTrades)trade).pay_status;
        }

        /// <summary>
        /// Accessors for FYTrade, used by ResolveFyTradeStatus and ResolveFyStepStatus.
        /// </summary>
        internal static object GetFyStatus(object trade)
        {
            return ((FYTrade)trade).status;
        }

        internal static object GetFyShipStatus(object trade)
        {
            return ((FYTrade)trade).ship_status;
        }

        internal static object GetFyPayStatus(object trade)
        {
            return ((FYTrade)trade).pay_status;
        }

        /// <summary>
        /// Accessors for FXWTrade, used only by ResolveFxwTradeStatus.
        /// </summary>
        internal static object GetFxwStatus(object trade)
        {
            return ((FXWTrade)trade).status;
        }

        internal static object GetFxwShipStatus(object trade)
        {
            return ((FXWTrade)trade).ship_status;
        }

        internal static object GetFxwPayStatus(object trade)
        {
            return ((FXWTrade)trade).pay_status;
        }

        /// <summary>
        /// Step status readers for the three record types passed to ResolveStepText.
        /// </summary>
        internal static object GetMatrixStepTradeStatus(object trade)
        {
            return ((MatrixTrades)trade).step_trade_status;
        }

        internal static object GetEcshopStepTradeStatus(object trade)
        {
            return ((MatrixEcshopTrades)trade).step_trade_status;
        }

        internal static object GetFyStepTradeStatus(object trade)
        {
            return ((FYTrade)trade).step_trade_status;
        }
    }
}
