/*
 * Folds lists of TradeInfo records into combined print records. Trades that share a key are merged
 * into a property-by-property copy of the first trade with that key. The key is the receiver group
 * key, the print number or the trade number, depending on the method and its flags. Later trades
 * in a group add their money fields and quantities, have their titles and remarks joined with " /
 * ", and, in some modes, have their trade numbers joined with "&" and their item rows appended to
 * a text description. Each merge method also fills a map from the first trade's TradeId to every
 * source trade merged under it, so a combined record can be traced back to its inputs. When print
 * numbers are requested they are assigned before any key is computed, because the print-number
 * keying reads PrintNo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using ConfigAccess;
using DeliveryBills;

namespace Filtering
{
    /// <summary>
    /// Stateless apart from the shared Order instance. The public methods can be called
    /// independently, but the merge methods that key by PrintNo rely on PrintNo already being set,
    /// either by the caller or by their own print-number step.
    /// </summary>
    internal class TradeMerger
    {
        /// <summary>
        /// One shared instance serves every method. Item rows are looked up either by a "TradeId="
        /// filter string or by the trade id directly.
        /// </summary>
        private static Order BLL = new Order();

        /// <summary>
        /// 合并打印订单
        /// </summary>
        /// <param name="TradeInfoList"></param>
        /// <param name="printSameBlockOrder"></param>
        /// <param name="combineComboOrderType">
        /// 合并方式：0-按 店铺+买家+收件人+收件地址 合并并生成商品描述
        /// </param>
        /// <param name="printConfigList"></param>
        /// <param name="isAliGXFX"></param>
        /// <returns></returns>
        public static List<TradeInfo> MergeTrades(List<TradeInfo> TradeInfoList, bool printSameBlockOrder, int combineComboOrderType,
            List<AppConfigInfo> printConfigList, bool isAliGXFX)
        {
            // The merge map is built and then discarded; callers that need to trace merged trades
            // use the overload that exposes it.
            Dictionary<int, List<TradeInfo>> dicOrders;
            // Delegates the whole merge, so both overloads share one grouping and description
            // behaviour.
            return MergeTrades(TradeInfoList, printSameBlockOrder, combineComboOrderType, printConfigList, isAliGXFX, out dicOrders);
        }

        /// <summary>
        /// Returns one merged TradeInfo per distinct key, and through dicOrders maps each merged
        /// record's TradeId to the source trades folded into it. The source trade objects are only
        /// read; the merged records are fresh copies. Item rows are queried once per trade that
        /// needs a description, so a large input list with content columns enabled issues one query
        /// per trade.
        /// </summary>
        public static List<TradeInfo> MergeTrades(List<TradeInfo> TradeInfoList, bool printSameBlockOrder, int combineComboOrderType,
            List<AppConfigInfo> printConfigList, bool isAliGXFX, out Dictionary<int, List<TradeInfo>> dicOrders)
        {
            // isAliGXFX is passed as the regenerate flag. When it is true, every trade gets a new
            // number even if it already has one. When it is false, only trades without a PrintNo
            // are numbered.
            if (printSameBlockOrder) AssignGroupedPrintNos(TradeInfoList, isAliGXFX);

            // Read once per call. The value "3" makes each item segment after the first start with
            // "<br>", which puts them on separate lines in HTML output. Any other value, including
            // a missing one, concatenates the segments directly.
            bool combineByBuyerFlag = AppConfigHelper.ReadConfigValue("JdComboOrderMerge") == "3" ? true : false;

            // Filled only at the end, from the merged records.
            List<TradeInfo> result = new List<TradeInfo>();

            // Records which keys have been seen, mapped to the first trade number under each. Only
            // its membership test is used to tell a new group from a repeat.
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            // Key to the merged record that accumulates every trade with that key; the first
            // trade's copy is stored here once its description is built.
            Dictionary<string, TradeInfo> dicMergePrintOrders = new Dictionary<string, TradeInfo>();
            // Keyed by the TradeId of the first trade in each group, not by the group key. This is
            // why repeats look up the merged record's TradeId before appending.
            dicOrders = new Dictionary<int, List<TradeInfo>>();

            // These flags are recomputed for every trade from its ShopId, so trades from different
            // shops in one group can contribute description segments with different columns.
            bool hasShopName = false;
            bool hasProductName = false;
            bool hasProductAttribute = false;
            bool hasDealCount = false;
            bool hasBuyerRemark = false;
            bool hasItemCode = false;
            // Also refreshed per trade, and used to strip unwanted text from item attributes.
            string[] productAttributeExcludes = null;
            // Reassigned before each use and never carried from one trade to the next in a
            // meaningful way.
            List<OrderInfo> orders = null;

            // Processed in input order: the first trade seen for a key becomes the base record,
            // and its non-summed fields (receiver, TradeId, shop and so on) are the ones printed.
            foreach (TradeInfo info in TradeInfoList)
            {
                // Decides which trades are merged together.
                string key;
                // Grouping by receiver is used only when numbers were not just assigned by
                // receiver and the descriptive merge mode is selected. Otherwise PrintNo is the
                // key, and any trades that carry the same print number merge. For example, with
                // printSameBlockOrder true, AssignGroupedPrintNos gives trades of one receiver the
                // same number, so keying by PrintNo groups them the same way. A null PrintNo makes
                // ContainsKey throw ArgumentNullException.
                if (!printSameBlockOrder && combineComboOrderType == 0)
                {
                    // Shop type, shop ident, buyer, receiver name and the address parts,
                    // concatenated with no separators.
                    key = BuildGroupKey(info);
                }
                else
                {
                    // With printSameBlockOrder false, this is whatever print number the trade
                    // already carries.
                    key = info.PrintNo;
                }

                // 是否有内容列内容
                hasShopName = AppConfigHelper.HasConfigFlag(printConfigList, "shopName", info.ShopId);
                // Each flag asks whether the print configuration for this shop turns on a given
                // content column.
                hasProductName = AppConfigHelper.HasConfigFlag(printConfigList, "productName", info.ShopId);
                hasProductAttribute = AppConfigHelper.HasConfigFlag(printConfigList, "productAttribute", info.ShopId);
                hasDealCount = AppConfigHelper.HasConfigFlag(printConfigList, "orderQuantity", info.ShopId);
                hasBuyerRemark = AppConfigHelper.HasConfigFlag(printConfigList, "buyerOfferMessage", info.ShopId);

                // Values configured under the same productAttribute entry; each non-empty one is
                // removed from item attribute text below.
                productAttributeExcludes = AppConfigHelper.GetConfigValues(printConfigList, "productAttribute", info.ShopId);

                // A fifth column flag whose configuration name comes from a resource lookup. It is
                // not part of the condition that loads item rows, so item codes are written only
                // when one of the other flags already triggers loading.
                hasItemCode = AppConfigHelper.HasConfigFlag(printConfigList, Resources2.ResourceLookup.GetString2(23248), info.ShopId);

                // A key not yet seen starts a new group; a repeat goes to the else branch and is
                // folded into the existing merged record.
                if (!keyValue.ContainsKey(key))  // 若没有重复已打印单，则将订单添加到已打印单队列
                {
                    // Works on a shallow copy: property values are assigned across, so
                    // reference-type values such as lists are shared with the source trade, while
                    // string and numeric fields can be changed without touching it.
                    TradeInfo mergedTrade = CloneTradeInfo(info);

                    // Marks the key as seen before any description work, so later trades with this
                    // key take the merge branch.
                    keyValue.Add(key, info.TradeNo);

                    // The source trade is stored, not the copy, so dicOrders holds the original
                    // inputs.
                    List<TradeInfo> tradeList = new List<TradeInfo>();
                    tradeList.Add(info);
                    // Two groups whose first trades have the same TradeId make Add throw
                    // ArgumentException.
                    dicOrders.Add(info.TradeId, tradeList);

                    // Appends the quantity to the title, e.g. GoodsTitle "Shirt" with GoodsAmount
                    // 2 becomes "Shirt(2)". Later trades extend this with " / Title(n)".
                    mergedTrade.GoodsTitle = string.Format("{0}({1})", mergedTrade.GoodsTitle, mergedTrade.GoodsAmount);

                    // Mode 0 builds a per-item text description; other modes leave OrderGoodsDesc
                    // as copied from the trade.
                    if (combineComboOrderType == 0)
                    {
                        // Cleared because the copy carries the source's value, and the segments
                        // below are appended to it.
                        mergedTrade.OrderGoodsDesc = "";

                        // Item rows are loaded only when at least one content column is on, which
                        // saves the query otherwise. If the rows are never loaded, the description
                        // stays empty.
                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // Fetches item rows with a filter string, e.g. TradeId 57 gives
                            // "TradeId=57".
                            orders = BLL.GetModelList(string.Format("TradeId={0}", mergedTrade.TradeId));
                            // A null or empty result leaves the description empty and also skips
                            // the buyer remark below.
                            if (orders != null && orders.Count > 0)
                            {
                                // Each item row yields one bracketed segment, with fields in the
                                // order shop code, item code, name, attributes, count.
                                foreach (var o in orders)
                                {
                                    // The Length check keeps "<br>" from appearing before the very
                                    // first segment.
                                    if (combineByBuyerFlag && mergedTrade.OrderGoodsDesc.Length > 0) mergedTrade.OrderGoodsDesc += "<br>";

                                    mergedTrade.OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        // An empty SellCode adds nothing, not even a separator.
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    if (hasItemCode)
                                    {
                                        // Same rule as SellCode: an empty ItemCode contributes
                                        // nothing.
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(o.ItemCode) ? "" : o.ItemCode + "|";
                                    }
                                    if (hasProductName)
                                    {
                                        // Added unconditionally, so a null ItemName still leaves a
                                        // lone "|".
                                        mergedTrade.OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        // Start from the raw attribute text, then strip the
                                        // configured exclusions from it.
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            // Each non-empty exclusion is removed everywhere it
                                            // occurs. For example, "Color:Red;Size:L" with the
                                            // exclusion "Color:" becomes "Red;Size:L".
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    // An empty entry is skipped, because Replace rejects
                                                    // an empty old value.
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        // If stripping leaves nothing, the attribute column is
                                        // omitted for this item rather than written as an empty
                                        // field.
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        // The count is followed by the unit character 个 and the
                                        // separator.
                                        mergedTrade.OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    mergedTrade.OrderGoodsDesc = mergedTrade.OrderGoodsDesc.TrimEnd('-') + "]";
                                    // TrimEnd removes only trailing hyphens, so the "|" separators
                                    // stay. For example, "[ABC|Shirt|2个|" becomes
                                    // "[ABC|Shirt|2个|]". A resource string is then appended after
                                    // every segment.
                                    mergedTrade.OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }

                                // The first trade's buyer remark is written once, after all of its
                                // item segments, and only when item rows were found.
                                if (hasBuyerRemark)
                                {
                                    // A null remark adds nothing.
                                    mergedTrade.OrderGoodsDesc += mergedTrade.BuyerRemark ?? "";
                                }
                            }
                        }
                    }
                    // Stored only after the description is complete; repeats then append to this
                    // same object.
                    dicMergePrintOrders.Add(key, mergedTrade);
                }
                else
                {
                    // The merged record's TradeId is the first trade's, which is the key used when
                    // the group's list was created.
                    dicOrders[dicMergePrintOrders[key].TradeId].Add(info);

                    // Extends the combined title, e.g. "Shirt(2)" followed by a trade "Hat" of 1
                    // gives "Shirt(2) / Hat(1)".
                    dicMergePrintOrders[key].GoodsTitle += string.Format(" / {0}({1})", info.GoodsTitle, info.GoodsAmount);    // 商品小计
                    // Total quantity across the group.
                    dicMergePrintOrders[key].GoodsAmount += info.GoodsAmount;                                                   // 商品数量

                    // Remarks are joined with " / ", and empty ones are skipped. If the first
                    // trade's remark was empty, the joined text starts with " / ".
                    dicMergePrintOrders[key].SellerRemark += string.IsNullOrEmpty(info.SellerRemark) ? "" : " / " + info.SellerRemark;
                    dicMergePrintOrders[key].BuyerRemark += string.IsNullOrEmpty(info.BuyerRemark) ? "" : " / " + info.BuyerRemark;

                    // From here on, each money field is the plain sum over all trades in the
                    // group.
                    dicMergePrintOrders[key].PayFeePoint += info.PayFeePoint;

                    dicMergePrintOrders[key].PostFee += info.PostFee;
                    dicMergePrintOrders[key].DiscountFee += info.DiscountFee;

                    dicMergePrintOrders[key].TotalCash += info.TotalCash;                                       // 订单总金额
                    dicMergePrintOrders[key].SellerRecvRefund += info.SellerRecvRefund;
                    dicMergePrintOrders[key].PayFeeTotal += info.PayFeeTotal;                                   // 实收金额                
                    dicMergePrintOrders[key].PayFeeTicket += info.PayFeeTicket;
                    dicMergePrintOrders[key].GoodsMoney += info.GoodsMoney;                                     // 商品总额
                    dicMergePrintOrders[key].BuyerRecvRefund += info.BuyerRecvRefund;                           // 应付金额

                    // Trade numbers are concatenated only in mode 0; in other modes the first
                    // trade's number stands for the group.
                    if (combineComboOrderType == 0)
                    {
                        // For example, "T1" merged with "T2" gives "T1&T2".
                        dicMergePrintOrders[key].TradeNo += "&" + info.TradeNo;
                        // Uses the flags computed for this incoming trade's shop, which may differ
                        // from those of the first trade.
                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // Loads this trade's own item rows, so the description covers every
                            // trade in the group.
                            orders = BLL.GetModelList(string.Format("TradeId={0}", info.TradeId));
                            if (orders != null && orders.Count > 0)
                            {
                                foreach (var o in orders)
                                {
                                    // The Length check also sees earlier trades' segments, so with
                                    // the flag on, this trade's first item starts on a new line.
                                    if (combineByBuyerFlag && dicMergePrintOrders[key].OrderGoodsDesc.Length > 0) dicMergePrintOrders[key].OrderGoodsDesc += "<br>";

                                    dicMergePrintOrders[key].OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    // No item-code column is written for merged-in trades.
                                    if (hasProductName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        // Same exclusion stripping as for the first trade; empty
                                        // results are omitted.
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    // For merged-in trades, the buyer remark is written inside
                                    // every item segment, before the count, rather than once after
                                    // the items.
                                    if (hasBuyerRemark)
                                    {
                                        // Empty remarks are skipped.
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(info.BuyerRemark) ? "" : info.BuyerRemark + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    dicMergePrintOrders[key].OrderGoodsDesc = dicMergePrintOrders[key].OrderGoodsDesc.TrimEnd('-') + "]";
                                    // Each segment ends the same way as the first trade's:
                                    // trailing hyphens trimmed, closing bracket, then the resource
                                    // string.
                                    dicMergePrintOrders[key].OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }
                            }
                        }
                    }
                }
            }

            // Result order follows the dictionary's key enumeration, one entry per distinct key.
            foreach (var k in dicMergePrintOrders.Keys)
            {
                result.Add(dicMergePrintOrders[k]);
            }

            // An empty input returns an empty list and leaves dicOrders empty.
            return result;
        }

        /// <summary>
        /// Same grouping and description rules as MergeTrades, but without the item-code column.
        /// The caller supplies dicOrders and receives additions to it, so it can collect groups
        /// across several calls. A TradeId already present in the caller's map makes Add throw
        /// ArgumentException.
        /// </summary>
        public static List<TradeInfo> MergeGroupedTrades(List<TradeInfo> TradeInfoList, bool printSameBlockOrder, int combineComboOrderType,
            List<AppConfigInfo> printConfigList, bool isAliGXFX, Dictionary<int, List<TradeInfo>> dicOrders)
        {
            // As in MergeTrades, isAliGXFX is passed as the regenerate flag for grouped numbering.
            if (printSameBlockOrder) AssignGroupedPrintNos(TradeInfoList, isAliGXFX);

            // "3" adds "<br>" between item segments.
            bool combineByBuyerFlag = AppConfigHelper.ReadConfigValue("JdComboOrderMerge") == "3" ? true : false;

            List<TradeInfo> result = new List<TradeInfo>();

            // Seen-key set for this call only; duplicates across separate calls are not detected
            // here, only through dicOrders.Add.
            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            Dictionary<string, TradeInfo> dicMergePrintOrders = new Dictionary<string, TradeInfo>();

            bool hasShopName = false;
            bool hasProductName = false;
            bool hasProductAttribute = false;
            bool hasDealCount = false;
            bool hasBuyerRemark = false;
            string[] productAttributeExcludes = null;
            List<OrderInfo> orders = null;

            foreach (TradeInfo info in TradeInfoList)
            {
                string key;
                // Receiver key in mode 0 when numbers were not just assigned; otherwise the
                // existing or newly assigned PrintNo.
                if (!printSameBlockOrder && combineComboOrderType == 0)
                {
                    key = BuildGroupKey(info);
                }
                else
                {
                    key = info.PrintNo;
                }

                // Content-column flags per shop; there is no item-code flag in this variant.
                hasShopName = AppConfigHelper.HasConfigFlag(printConfigList, "shopName", info.ShopId);
                hasProductName = AppConfigHelper.HasConfigFlag(printConfigList, "productName", info.ShopId);
                hasProductAttribute = AppConfigHelper.HasConfigFlag(printConfigList, "productAttribute", info.ShopId);
                hasDealCount = AppConfigHelper.HasConfigFlag(printConfigList, "orderQuantity", info.ShopId);
                hasBuyerRemark = AppConfigHelper.HasConfigFlag(printConfigList, "buyerOfferMessage", info.ShopId);

                // Attribute exclusions for this shop.
                productAttributeExcludes = AppConfigHelper.GetConfigValues(printConfigList, "productAttribute", info.ShopId);

                // First trade for this key becomes the base record.
                if (!keyValue.ContainsKey(key))  // 若没有重复已打印单，则将订单添加到已打印单队列
                {
                    // A shallow copy, so the source trade's strings and numbers are untouched.
                    TradeInfo mergedTrade = CloneTradeInfo(info);

                    keyValue.Add(key, info.TradeNo);

                    List<TradeInfo> tradeList = new List<TradeInfo>();
                    tradeList.Add(info);
                    // Writes into the caller's map.
                    dicOrders.Add(info.TradeId, tradeList);

                    // For example, "Shirt" with quantity 2 becomes "Shirt(2)".
                    mergedTrade.GoodsTitle = string.Format("{0}({1})", mergedTrade.GoodsTitle, mergedTrade.GoodsAmount);

                    if (combineComboOrderType == 0)
                    {
                        // Cleared before the segments are appended.
                        mergedTrade.OrderGoodsDesc = "";

                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // One query per first trade, only when a content column is on.
                            orders = BLL.GetModelList(string.Format("TradeId={0}", mergedTrade.TradeId));
                            if (orders != null && orders.Count > 0)
                            {
                                foreach (var o in orders)
                                {
                                    // "<br>" only between segments, never before the first.
                                    if (combineByBuyerFlag && mergedTrade.OrderGoodsDesc.Length > 0) mergedTrade.OrderGoodsDesc += "<br>";

                                    mergedTrade.OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    if (hasProductName)
                                    {
                                        mergedTrade.OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            // Each non-empty exclusion is removed from the
                                            // attribute text.
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        // Attributes emptied by stripping are omitted.
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        mergedTrade.OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    mergedTrade.OrderGoodsDesc = mergedTrade.OrderGoodsDesc.TrimEnd('-') + "]";
                                    // Closes the segment and appends the resource string.
                                    mergedTrade.OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }

                                if (hasBuyerRemark)
                                {
                                    // The first trade's remark is written once, after its items.
                                    mergedTrade.OrderGoodsDesc += mergedTrade.BuyerRemark ?? "";
                                }
                            }
                        }
                    }
                    // Stored after the description is built.
                    dicMergePrintOrders.Add(key, mergedTrade);
                }
                else
                {
                    // Appends the source trade to the first trade's list in the caller's map.
                    dicOrders[dicMergePrintOrders[key].TradeId].Add(info);

                    // Title and quantity accumulate as in MergeTrades.
                    dicMergePrintOrders[key].GoodsTitle += string.Format(" / {0}({1})", info.GoodsTitle, info.GoodsAmount);    // 商品小计
                    dicMergePrintOrders[key].GoodsAmount += info.GoodsAmount;                                                   // 商品数量

                    dicMergePrintOrders[key].SellerRemark += string.IsNullOrEmpty(info.SellerRemark) ? "" : " / " + info.SellerRemark;
                    dicMergePrintOrders[key].BuyerRemark += string.IsNullOrEmpty(info.BuyerRemark) ? "" : " / " + info.BuyerRemark;

                    // Money fields are summed across the group.
                    dicMergePrintOrders[key].PayFeePoint += info.PayFeePoint;

                    dicMergePrintOrders[key].PostFee += info.PostFee;
                    dicMergePrintOrders[key].DiscountFee += info.DiscountFee;

                    dicMergePrintOrders[key].TotalCash += info.TotalCash;                                       // 订单总金额
                    dicMergePrintOrders[key].SellerRecvRefund += info.SellerRecvRefund;
                    dicMergePrintOrders[key].PayFeeTotal += info.PayFeeTotal;                                   // 实收金额                
                    dicMergePrintOrders[key].PayFeeTicket += info.PayFeeTicket;
                    dicMergePrintOrders[key].GoodsMoney += info.GoodsMoney;                                     // 商品总额
                    dicMergePrintOrders[key].BuyerRecvRefund += info.BuyerRecvRefund;                           // 应付金额

                    if (combineComboOrderType == 0)
                    {
                        // Trade numbers are joined with "&" only in mode 0.
                        dicMergePrintOrders[key].TradeNo += "&" + info.TradeNo;
                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // This trade's own item rows are added to the shared description.
                            orders = BLL.GetModelList(string.Format("TradeId={0}", info.TradeId));
                            if (orders != null && orders.Count > 0)
                            {
                                foreach (var o in orders)
                                {
                                    // With the flag on, a new line separates this trade's items
                                    // from earlier ones.
                                    if (combineByBuyerFlag && dicMergePrintOrders[key].OrderGoodsDesc.Length > 0) dicMergePrintOrders[key].OrderGoodsDesc += "<br>";

                                    dicMergePrintOrders[key].OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    if (hasProductName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    if (hasBuyerRemark)
                                    {
                                        // The incoming trade's buyer remark is repeated inside
                                        // each of its item segments.
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(info.BuyerRemark) ? "" : info.BuyerRemark + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    dicMergePrintOrders[key].OrderGoodsDesc = dicMergePrintOrders[key].OrderGoodsDesc.TrimEnd('-') + "]";
                                    dicMergePrintOrders[key].OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }
                            }
                        }
                    }
                }
            }

            // One merged record per distinct key.
            foreach (var k in dicMergePrintOrders.Keys)
            {
                result.Add(dicMergePrintOrders[k]);
            }

            return result;
        }

        /// <summary>
        /// Merges only trades with the same TradeNo, so distinct orders never combine, whatever
        /// printSameBlockOrder or combineComboOrderType say. Each trade gets its own print number
        /// instead of a shared one. Repeated TradeNo values in the input are folded together with
        /// the same summing and description rules as the other merge methods.
        /// </summary>
        public static List<TradeInfo> MergeTradesPerTrade(List<TradeInfo> TradeInfoList, bool printSameBlockOrder, int combineComboOrderType,
            List<AppConfigInfo> printConfigList, bool isAliGXFX, Dictionary<int, List<TradeInfo>> dicOrders)
        {
            // Individual numbering: with isAliGXFX true every trade is renumbered, otherwise only
            // trades lacking a PrintNo are numbered.
            if (printSameBlockOrder) AssignPrintNos(TradeInfoList, isAliGXFX);

            bool combineByBuyerFlag = AppConfigHelper.ReadConfigValue("JdComboOrderMerge") == "3" ? true : false;

            List<TradeInfo> result = new List<TradeInfo>();

            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            Dictionary<string, TradeInfo> dicMergePrintOrders = new Dictionary<string, TradeInfo>();

            bool hasShopName = false;
            bool hasProductName = false;
            bool hasProductAttribute = false;
            bool hasDealCount = false;
            bool hasBuyerRemark = false;
            string[] productAttributeExcludes = null;
            List<OrderInfo> orders = null;

            foreach (TradeInfo info in TradeInfoList)
            {
                // The key ignores receiver and print number. For example, two inputs both with
                // TradeNo "T1" merge, and in mode 0 the merged TradeNo becomes "T1&T1".
                string key = info.TradeNo;

                hasShopName = AppConfigHelper.HasConfigFlag(printConfigList, "shopName", info.ShopId);
                hasProductName = AppConfigHelper.HasConfigFlag(printConfigList, "productName", info.ShopId);
                hasProductAttribute = AppConfigHelper.HasConfigFlag(printConfigList, "productAttribute", info.ShopId);
                hasDealCount = AppConfigHelper.HasConfigFlag(printConfigList, "orderQuantity", info.ShopId);
                hasBuyerRemark = AppConfigHelper.HasConfigFlag(printConfigList, "buyerOfferMessage", info.ShopId);

                // Exclusions are read per trade because they depend on the shop.
                productAttributeExcludes = AppConfigHelper.GetConfigValues(printConfigList, "productAttribute", info.ShopId);

                // The first occurrence of a trade number becomes the base record.
                if (!keyValue.ContainsKey(key))  // 若没有重复已打印单，则将订单添加到已打印单队列
                {
                    TradeInfo mergedTrade = CloneTradeInfo(info);

                    keyValue.Add(key, info.TradeNo);

                    List<TradeInfo> tradeList = new List<TradeInfo>();
                    tradeList.Add(info);
                    // Adds to the caller's map; a TradeId already present there makes Add throw
                    // ArgumentException.
                    dicOrders.Add(info.TradeId, tradeList);

                    // For example, "Shirt" with quantity 2 becomes "Shirt(2)".
                    mergedTrade.GoodsTitle = string.Format("{0}({1})", mergedTrade.GoodsTitle, mergedTrade.GoodsAmount);

                    if (combineComboOrderType == 0)
                    {
                        mergedTrade.OrderGoodsDesc = "";

                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // Item rows for the description are loaded only when a content column
                            // is on.
                            orders = BLL.GetModelList(string.Format("TradeId={0}", mergedTrade.TradeId));
                            if (orders != null && orders.Count > 0)
                            {
                                foreach (var o in orders)
                                {
                                    if (combineByBuyerFlag && mergedTrade.OrderGoodsDesc.Length > 0) mergedTrade.OrderGoodsDesc += "<br>";

                                    mergedTrade.OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    if (hasProductName)
                                    {
                                        mergedTrade.OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        mergedTrade.OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        mergedTrade.OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    mergedTrade.OrderGoodsDesc = mergedTrade.OrderGoodsDesc.TrimEnd('-') + "]";
                                    // Closes the segment and appends the resource string.
                                    mergedTrade.OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }

                                if (hasBuyerRemark)
                                {
                                    // The remark is written once, after all of this trade's items.
                                    mergedTrade.OrderGoodsDesc += mergedTrade.BuyerRemark ?? "";
                                }
                            }
                        }
                    }
                    // Stored after the description is complete.
                    dicMergePrintOrders.Add(key, mergedTrade);
                }
                else
                {
                    // A repeat trade number joins the list of the first trade carrying it.
                    dicOrders[dicMergePrintOrders[key].TradeId].Add(info);

                    dicMergePrintOrders[key].GoodsTitle += string.Format(" / {0}({1})", info.GoodsTitle, info.GoodsAmount);    // 商品小计
                    dicMergePrintOrders[key].GoodsAmount += info.GoodsAmount;                                                   // 商品数量

                    dicMergePrintOrders[key].SellerRemark += string.IsNullOrEmpty(info.SellerRemark) ? "" : " / " + info.SellerRemark;
                    dicMergePrintOrders[key].BuyerRemark += string.IsNullOrEmpty(info.BuyerRemark) ? "" : " / " + info.BuyerRemark;

                    dicMergePrintOrders[key].PayFeePoint += info.PayFeePoint;

                    dicMergePrintOrders[key].PostFee += info.PostFee;
                    dicMergePrintOrders[key].DiscountFee += info.DiscountFee;

                    dicMergePrintOrders[key].TotalCash += info.TotalCash;                                       // 订单总金额
                    dicMergePrintOrders[key].SellerRecvRefund += info.SellerRecvRefund;
                    dicMergePrintOrders[key].PayFeeTotal += info.PayFeeTotal;                                   // 实收金额                
                    dicMergePrintOrders[key].PayFeeTicket += info.PayFeeTicket;
                    dicMergePrintOrders[key].GoodsMoney += info.GoodsMoney;                                     // 商品总额
                    dicMergePrintOrders[key].BuyerRecvRefund += info.BuyerRecvRefund;                           // 应付金额

                    if (combineComboOrderType == 0)
                    {
                        // Joins the repeated trade numbers with "&".
                        dicMergePrintOrders[key].TradeNo += "&" + info.TradeNo;
                        if (hasShopName || hasProductName || hasProductAttribute || hasDealCount || hasBuyerRemark)
                        {
                            // Each repeat contributes its own item rows.
                            orders = BLL.GetModelList(string.Format("TradeId={0}", info.TradeId));
                            if (orders != null && orders.Count > 0)
                            {
                                foreach (var o in orders)
                                {
                                    if (combineByBuyerFlag && dicMergePrintOrders[key].OrderGoodsDesc.Length > 0) dicMergePrintOrders[key].OrderGoodsDesc += "<br>";

                                    dicMergePrintOrders[key].OrderGoodsDesc += "[";

                                    if (hasShopName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(o.SellCode) ? "" : o.SellCode + "|";
                                    }
                                    if (hasProductName)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.ItemName + "|";
                                    }
                                    if (hasProductAttribute)
                                    {
                                        string s = o.StockAttr;
                                        if (string.IsNullOrEmpty(o.StockAttr))
                                        {
                                            s = "";
                                        }
                                        else
                                        {
                                            if (productAttributeExcludes.Length > 0)
                                            {
                                                foreach (string exc in productAttributeExcludes)
                                                {
                                                    if (!string.IsNullOrEmpty(exc))
                                                    {
                                                        s = s.Replace(exc, "");
                                                    }
                                                }
                                            }
                                        }
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(s) ? "" : s + "|";
                                    }
                                    if (hasBuyerRemark)
                                    {
                                        // The repeat's buyer remark appears in each of its item
                                        // segments.
                                        dicMergePrintOrders[key].OrderGoodsDesc += string.IsNullOrEmpty(info.BuyerRemark) ? "" : info.BuyerRemark + "|";
                                    }
                                    if (hasDealCount)
                                    {
                                        dicMergePrintOrders[key].OrderGoodsDesc += o.DealCount + "个|";
                                    }

                                    // 去掉结尾的"-"
                                    dicMergePrintOrders[key].OrderGoodsDesc = dicMergePrintOrders[key].OrderGoodsDesc.TrimEnd('-') + "]";
                                    dicMergePrintOrders[key].OrderGoodsDesc += Resources2.ResourceLookup.GetString2(23354);
                                }
                            }
                        }
                    }
                }
            }

            // Collects one merged record per trade number.
            foreach (var k in dicMergePrintOrders.Keys)
            {
                result.Add(dicMergePrintOrders[k]);
            }

            return result;
        }

        /// <summary>
        /// Groups trades by receiver and returns each group as a (hash key, merged record) pair in
        /// first-seen order. Unlike the merge methods, it writes no text descriptions: it gathers
        /// the raw item rows of every trade in a group into the merged record's Orders list. It
        /// also sums COD fees, which the other methods leave as copied. dicOrders is created here
        /// and maps each first trade's TradeId to the source trades in its group.
        /// </summary>
        public static List<Tuple<string, TradeInfo>> GroupTradesByMd5(List<TradeInfo> TradeInfoList, out Dictionary<int, List<TradeInfo>> dicOrders)
        {
            // The tuple is added when a group first appears, so its order is the input order of
            // first occurrences. Later trades mutate the same TradeInfo object through
            // dicMergePrintOrders.
            List<Tuple<string, TradeInfo>> result = new List<Tuple<string, TradeInfo>>();

            Dictionary<string, string> keyValue = new Dictionary<string, string>();
            Dictionary<string, TradeInfo> dicMergePrintOrders = new Dictionary<string, TradeInfo>();
            // Always a new map, so nothing from earlier calls carries over.
            dicOrders = new Dictionary<int, List<TradeInfo>>();

            foreach (TradeInfo info in TradeInfoList)
            {
                // The receiver group key passed through Security.GetMD5String, giving a fixed-form
                // key string that is also returned to the caller.
                string key = Security.GetMD5String(BuildGroupKey(info));
                if (!keyValue.ContainsKey(key))  // 若没有重复已打印单，则将订单添加到已打印单队列
                {
                    TradeInfo mergedTrade = CloneTradeInfo(info);

                    keyValue.Add(key, info.TradeNo);
                    // Uses the overload that takes the trade id directly. Assigning here replaces
                    // the Orders reference copied from the source, and later item rows are
                    // appended to this list.
                    mergedTrade.Orders = BLL.GetModelList(info.TradeId);
                    dicMergePrintOrders.Add(key, mergedTrade);
                    // The same object stays in the dictionary, so later merges show up in the
                    // returned tuple.
                    result.Add(Tuple.Create(key, mergedTrade));


                    List<TradeInfo> tradeList = new List<TradeInfo>();
                    tradeList.Add(info);
                    // A second group whose first trade has the same TradeId makes Add throw
                    // ArgumentException.
                    dicOrders.Add(info.TradeId, tradeList);
                }
                else
                {
                    // The source trade is appended to its group's list.
                    dicOrders[dicMergePrintOrders[key].TradeId].Add(info);

                    // Keeps the first non-empty invoice title found in the group; later titles
                    // never overwrite it.
                    if (string.IsNullOrEmpty(dicMergePrintOrders[key].InvoiceTitle))
                    {
                        dicMergePrintOrders[key].InvoiceTitle = info.InvoiceTitle;
                    }

                    // GoodsTitle is not touched in this method; only quantities, remarks and money
                    // fields accumulate.
                    dicMergePrintOrders[key].GoodsAmount += info.GoodsAmount;                                                   // 商品数量                          
                    dicMergePrintOrders[key].SellerRemark += string.IsNullOrEmpty(info.SellerRemark) ? "" : " / " + info.SellerRemark;
                    dicMergePrintOrders[key].BuyerRemark += string.IsNullOrEmpty(info.BuyerRemark) ? "" : " / " + info.BuyerRemark;
                    dicMergePrintOrders[key].PayFeePoint += info.PayFeePoint;
                    dicMergePrintOrders[key].PostFee += info.PostFee;
                    // COD fee is summed only in this method.
                    dicMergePrintOrders[key].CodFee += info.CodFee;
                    dicMergePrintOrders[key].DiscountFee += info.DiscountFee;
                    dicMergePrintOrders[key].TotalCash += info.TotalCash;                                       // 订单总金额
                    dicMergePrintOrders[key].SellerRecvRefund += info.SellerRecvRefund;
                    dicMergePrintOrders[key].PayFeeTotal += info.PayFeeTotal;                                   // 实收金额                
                    dicMergePrintOrders[key].PayFeeTicket += info.PayFeeTicket;
                    dicMergePrintOrders[key].GoodsMoney += info.GoodsMoney;                                     // 商品总额
                    dicMergePrintOrders[key].BuyerRecvRefund += info.BuyerRecvRefund;                           // 应付金额
                    // Trade numbers are always joined here, e.g. "T1&T2", with no mode check.
                    dicMergePrintOrders[key].TradeNo += "&" + info.TradeNo;

                    var tInfo = dicMergePrintOrders[key];
                    // Every item row of the merged-in trade is appended to the first trade's
                    // Orders list, so the list ends up holding the rows of the whole group.
                    var orderList = BLL.GetModelList(info.TradeId);
                    foreach (var o in orderList)
                    {
                        tInfo.Orders.Add(o);
                    }
                }
            }
            // Each tuple's TradeInfo reflects all trades merged into it.
            return result;
        }

        /// <summary>
        /// 为需要的订单生成打印编号
        /// </summary>
        public static void AssignPrintNos(List<TradeInfo> TradeInfoList, bool regenerate)
        {
            // Holds the most recently issued number; it is not reused between trades.
            string printNo = string.Empty;

            foreach (TradeInfo info in TradeInfoList)
            {
                // With regenerate false, existing numbers are kept and only blank ones are filled.
                // With regenerate true, every trade is renumbered.
                if (regenerate || string.IsNullOrEmpty(info.PrintNo))
                {
                    // One call per trade that needs a number, so each such trade gets the value
                    // from its own call.
                    printNo = DeliveryBillBuilder.ReadLastPrintStamp(true);
                    // Writes into the caller's trade objects; the list itself is not replaced.
                    info.PrintNo = printNo;
                }
            }
        }

        /// <summary>
        /// 为同一收件人的订单生成相同的打印编号
        /// </summary>
        public static void AssignGroupedPrintNos(List<TradeInfo> TradeInfoList, bool regenerate)
        {
            // Trades numbered in this call, grouped by receiver key.
            Dictionary<string, List<TradeInfo>> groups = new Dictionary<string, List<TradeInfo>>();
            // Receiver key to the number issued for that group, so later trades of the same
            // receiver reuse it.
            Dictionary<string, string> printNos = new Dictionary<string, string>();
            string printNo = string.Empty;

            foreach (TradeInfo info in TradeInfoList)
            {
                // Trades that keep an existing PrintNo are skipped and not recorded, so a later
                // blank trade of the same receiver gets a new number rather than the kept one. For
                // example, A(kept "P1") followed by B(blank) of the same receiver gives B a fresh
                // number.
                if (regenerate || string.IsNullOrEmpty(info.PrintNo))
                {
                    // The receiver key: shop type, shop ident, buyer, name and address
                    // concatenated.
                    string key = BuildGroupKey(info);

                    // A receiver already seen in this call reuses its number.
                    if (groups.ContainsKey(key))
                    {
                        // Copies the group's number to this trade.
                        info.PrintNo = printNos[key];
                        groups[key].Add(info);
                    }
                    else
                    {
                        // The first trade of a receiver triggers one number request; every later
                        // trade of that receiver shares it.
                        printNo = DeliveryBillBuilder.ReadLastPrintStamp(true);
                        info.PrintNo = printNo;
                        // Remembered so later trades of the same receiver can reuse it.
                        printNos.Add(key, printNo);

                        List<TradeInfo> tradeList = new List<TradeInfo>();
                        tradeList.Add(info);
                        groups.Add(key, tradeList);
                    }
                }
            }
        }

        /// <summary>
        /// Compares a local trade with an API trade object on buyer and six receiver fields. Both
        /// arguments are cast directly, so arguments of any other type throw InvalidCastException.
        /// </summary>
        public static bool IsSameReceiver(object tradeInfo, object trade)
        {
            TradeInfo model = (TradeInfo)tradeInfo;
            Top.Api.Domain.Trade apiTrade = (Top.Api.Domain.Trade)trade;

            // Exact, case-sensitive string equality on every field; two nulls count as equal,
            // while null and "" do not.
            return model.BuyerIdent == apiTrade.BuyerNick
                && model.ReceiverName == apiTrade.ReceiverName
                && model.ReceiverState == apiTrade.ReceiverState
                && model.ReceiverCity == apiTrade.ReceiverCity
                && model.ReceiverDistrict == apiTrade.ReceiverDistrict
                && model.ReceiverAddress == apiTrade.ReceiverAddress
                && model.ReceiverMobile == apiTrade.ReceiverMobile;
        }

        /// <summary>
        /// Same receiver comparison against a distribution order response object.
        /// </summary>
        public static bool IsSameFenxiaoReceiver(object tradeInfo, object fenxiaoOrder)
        {
            TradeInfo model = (TradeInfo)tradeInfo;
            // A direct cast; any other type throws InvalidCastException.
            Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain order = (Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)fenxiaoOrder;

            // Falls back to DistributorUsername when BuyerNick is null or empty.
            string buyer = string.IsNullOrEmpty(order.BuyerNick) ? order.DistributorUsername : order.BuyerNick;

            // Reads through order.Receiver, so a null Receiver throws NullReferenceException. All
            // comparisons are exact string equality.
            return model.BuyerIdent == buyer
                && model.ReceiverName == order.Receiver.Name
                && model.ReceiverState == order.Receiver.State
                && model.ReceiverCity == order.Receiver.City
                && model.ReceiverDistrict == order.Receiver.District
                && model.ReceiverAddress == order.Receiver.Address
                && model.ReceiverMobile == order.Receiver.MobilePhone;
        }

        /// <summary>
        /// Builds the receiver grouping key used by the merge and numbering methods.
        /// </summary>
        public static string BuildGroupKey(object trade)
        {
            // The argument must be a TradeInfo; other types throw InvalidCastException.
            TradeInfo model = (TradeInfo)trade;
            StringBuilder buyerNameBuilder = new StringBuilder();

            // Null parts become empty, and nothing separates the parts. For example, "A", "s1",
            // "bob", "Li" and an address of "ZJ", "HZ", "XH", "Road 1" give "As1bobLiZJHZXHRoad
            // 1".
            buyerNameBuilder.Append(model.ShopType ?? "");
            buyerNameBuilder.Append(model.ShopIdent ?? "");
            buyerNameBuilder.Append(model.BuyerIdent ?? "");
            buyerNameBuilder.Append(model.ReceiverName ?? "");
            // The address with an empty separator, so its four parts also run together.
            buyerNameBuilder.Append(BuildFullAddress(model, ""));

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// The package counterpart of BuildGroupKey. It starts with the numeric ShopId text instead
        /// of shop type and ident, and has no separators.
        /// </summary>
        public static string BuildPackageKey(object package)
        {
            PackageInfo model = (PackageInfo)package;
            StringBuilder buyerNameBuilder = new StringBuilder();

            // ShopId is formatted with ToString, e.g. 12 becomes "12".
            buyerNameBuilder.Append(model.ShopId.ToString());
            buyerNameBuilder.Append(model.BuyerIdent ?? "");
            buyerNameBuilder.Append(model.ReceiverName ?? "");
            // The package address with an empty separator.
            buyerNameBuilder.Append(BuildPackageAddress(model, ""));

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// Returns the receiver mobile, or "" when it is null.
        /// </summary>
        public static string GetTradeMobileText(object trade)
        {
            TradeInfo model = (TradeInfo)trade;
            StringBuilder buyerNameBuilder = new StringBuilder();

            buyerNameBuilder.Append(model.ReceiverMobile ?? "");

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// Returns the package's receiver mobile, or "" when it is null.
        /// </summary>
        public static string GetPackageMobileText(object package)
        {
            PackageInfo model = (PackageInfo)package;
            StringBuilder buyerNameBuilder = new StringBuilder();

            buyerNameBuilder.Append(model.ReceiverMobile ?? "");

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// Joins state, city, district and street address with the given separator. obj must be a
        /// string or null, and null means no separator; any other type throws InvalidCastException.
        /// </summary>
        public static string BuildFullAddress(object trade, object obj)
        {
            TradeInfo model = (TradeInfo)trade;
            // Null becomes "", so the parts are concatenated directly.
            string separator = (string)(obj ?? "");
            StringBuilder buyerNameBuilder = new StringBuilder();

            // Separators are written even around empty parts. For example, with "-" and a null
            // city, "ZJ", "XH", "Road 1" give "ZJ--XH-Road 1".
            buyerNameBuilder.Append(model.ReceiverState ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverCity ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverDistrict ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverAddress ?? "");

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// The same address join for a PackageInfo, with the same separator and null rules.
        /// </summary>
        public static string BuildPackageAddress(object package, object obj)
        {
            PackageInfo model = (PackageInfo)package;
            // Null means no separator; a non-string throws InvalidCastException.
            string separator = (string)(obj ?? "");
            StringBuilder buyerNameBuilder = new StringBuilder();

            // Empty parts still get their separators, as in BuildFullAddress.
            buyerNameBuilder.Append(model.ReceiverState ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverCity ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverDistrict ?? "");
            buyerNameBuilder.Append(separator);
            buyerNameBuilder.Append(model.ReceiverAddress ?? "");

            return buyerNameBuilder.ToString();
        }

        /// <summary>
        /// Builds a new TradeInfo by copying, through reflection, every public TradeInfo property
        /// from t's same-named property. The copy is shallow: reference values are assigned, not
        /// duplicated.
        /// </summary>
        public static TradeInfo CloneTradeInfo(object t)
        {
            TradeInfo result = new TradeInfo();

            // The list comes from TradeInfo, so only TradeInfo's public properties are considered,
            // even if t is a richer type.
            PropertyInfo[] properties = result.GetType().GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                // Looked up by name on t's runtime type. If t has no property of that name the
                // lookup returns null and the next line throws NullReferenceException.
                PropertyInfo writer = t.GetType().GetProperty(properties[i].Name);

                // Skipped when that property on t has no setter; such properties keep their
                // default value in the copy.
                if (!writer.CanWrite) continue;

                // Reads the value from t and writes it into the new object. Lists and other
                // reference values end up shared between the source and the copy.
                properties[i].SetValue(result, t.GetType().GetProperty(properties[i].Name).GetValue(t, null), null);
            }

            // The fresh copy, which callers then mutate as the merged record.
            return result;
        }
    }
}
