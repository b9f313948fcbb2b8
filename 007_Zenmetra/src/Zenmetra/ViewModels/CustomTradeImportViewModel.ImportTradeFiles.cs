/*
 * Imports trades from two CSV exports: an order file with one row per trade, and an item file with
 * one row per line item that is linked to a trade by its trade number. A first pass over the order
 * file checks that every data row has a non-empty trade number and that no number repeats, and it
 * aborts on any problem before any trade is built. A second pass rewinds the same reader, builds a
 * TradeInfo for each row and scans the whole item file to attach matching OrderInfo rows. Each
 * finished trade is appended to TradeTList, while ProgressBarTMaximum, ProgressBarTValue and the
 * status text report progress. Every failure shows a message box, resets the import state to 0 and
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.Models;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Class CustomTradeImportViewModel.
    /// </summary>
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs the whole import synchronously. SetImportState(1) is set first, and each early
        /// return, the normal end and the outer catch set it back to 0.
        /// </summary>
        private void ImportTradeFiles()
        {
            // Shared by the error branches below so that the same text goes both to the message
            // box and to the status line.
            string message;
            try
            {
                SetImportState(1);
                SetStatusT(GetResourceText(232500));
                GoodsShortNameViewModel.SleepThread(1000);
                // The order file is opened read-only once. Both passes read it through this one
                // stream, which the using block disposes at the end.
                using (FileStream orderStream = new FileStream(OrderTFilePath, FileMode.Open, FileAccess.Read))
                {
                    // Counts the lines read, including the header. It drives the header skip, and
                    // lineIndex + 1 gives the 1-based file line used in error messages.
                    int lineIndex = 0;
                    // tradeNos keeps each distinct trade number in first-seen order, and its count
                    // later sets the progress maximum and the totals. duplicateTradeNos records
                    // each repeated number once. Both use List.Contains, so checking n rows costs
                    // O(n²) comparisons.
                    List<string> tradeNos = new List<string>();
                    List<string> duplicateTradeNos = new List<string>();

                    // These are zero-based field positions in a row from CsvParser.ParseCsv and must
                    // match the exported header layout. The first group indexes the order file.
                    int tradeNoColumn = 0;
                    int receiverNameColumn = 12;
                    int receiverAddressColumn = 20;
                    int buyerRemarkColumn = 26;
                    int receiverStateColumn = 17;
                    int receiverCityColumn = 18;
                    int receiverDistrictColumn = 19;
                    int receiverMobileColumn = 22;
                    int receiverZipColumn = 21;
                    int sellerRemarkColumn = 33;
                    int postFeeColumn = 10;
                    int payFeeTotalColumn = 9;
                    int sellerRecvRefundColumn = 8;
                    int createTimeColumn = 13;
                    int goodsTitleColumn = 19;
                    int buyerIdentColumn = 2;
                    int discountFeeColumn = 24;

                    // Field positions in an item-file row. itemTradeNoColumn is the link back to
                    // the order row's trade number.
                    int itemTradeNoColumn = 1;
                    int itemNameColumn = 7;
                    int itemCodeColumn = 6;
                    int itemDealCountColumn = 10;
                    int itemDealPriceColumn = 9;
                    int itemStockAttrColumn = 8;

                    // The reader uses the encoding returned by the helper. CloseReader closes it
                    // after the second pass, and the enclosing using disposes the underlying
                    // stream.
                    StreamReader reader = new StreamReader(orderStream, (Encoding)StringOperations.TextHelpers.GetDefaultEncoding());
                    // Starts the first pass from byte 0 of the order file.
                    GoodsShortNameViewModel.SeekStream(GetReaderBaseStream(reader), 0L, SeekOrigin.Begin);
                    string line = string.Empty;
                    try
                    {
                        while ((line = (string)ReadLineFromReader(reader)) != null)
                        {
                            // True only for the first line read, so the header row is skipped
                            // without being parsed.
                            if (lineIndex < 1)
                            {
                                lineIndex++;
                                continue;
                            }
                            // Only the first row CsvParser.ParseCsv returns is used. An empty result
                            // ends the whole import.
                            string[][] rows = CsvParsing.CsvParser.ParseCsv(line);
                            if (rows.Length == 0)
                            {
                                message = (string)FormatStringWithArray(GetResourceText(232526), new object[0]);
                                ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                SetStatusT(message);
                                SetImportState(0);
                                return;
                            }
                            string[] fields = rows[0];
                            if (StringEqualsValue(ToLowerString(fields[tradeNoColumn]), GetResourceText(181756)))
                            {
                                message = (string)FormatStringWithArray(GetResourceText(232546), new object[0]);
                                ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                SetStatusT(message);
                                SetImportState(0);
                            }
                            // The trade number is trimmed before it is checked and stored. A null
                            // or empty number on any data row stops the import, because trades
                            // cannot be matched without it.
                            string tradeNo = (string)StringOperations.TextHelpers.TrimString(fields[tradeNoColumn]);
                            if (GoodsShortNameViewModel.IsNullOrEmptyString(tradeNo))
                            {
                                ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), GetResourceText(232590), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                                SetStatusT(GetResourceText(232590));
                                SetImportState(0);
                                return;
                            }
                            // Worked example: the numbers A, B, A, A leave tradeNos as [A, B] and
                            // duplicateTradeNos as [A].
                            if (!tradeNos.Contains(tradeNo))
                            {
                                tradeNos.Add(tradeNo);
                            }
                            else if (!duplicateTradeNos.Contains(tradeNo))
                            {
                                duplicateTradeNos.Add(tradeNo);
                            }
                            lineIndex++;
                        }
                        // Any duplicate aborts the import before a single trade is built, so
                        // TradeTList is left untouched.
                        if (TradeManagement.TradeListViewModel.GetStringListCount(duplicateTradeNos) > 0)
                        {
                            message = string.Empty;
                            foreach (string duplicateTradeNo in duplicateTradeNos)
                            {
                                // Each number is appended with a trailing comma. The SubstringAt
                                // call then drops the last character, so A and B are shown as
                                // "A,B".
                                message = (string)GoodsShortNameViewModel.ConcatThreeStrings(message, duplicateTradeNo, ",");
                            }
                            ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), FormatStringWithArg(GetResourceText(232624), SubstringAt(message, 0, StringOperations.TextHelpers.GetStringLength(message) - 1)), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                            SetStatusT(GetResourceText(232662));
                            SetImportState(0);
                            return;
                        }
                        SetStatus(GetResourceText(232684));
                        GoodsShortNameViewModel.SleepThread(1000);
                    }
                    catch (Exception)
                    {
                        ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), FormatStringWithArg(GetResourceText(232706), lineIndex + 1), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                        SetStatusT(GetResourceText(232742));
                        SetImportState(0);
                        return;
                    }

                    // Because duplicates were rejected, this count equals the number of data rows,
                    // and the second pass adds 1 to ProgressBarTValue per row.
                    ProgressBarTMaximum = TradeManagement.TradeListViewModel.GetStringListCount(tradeNos);
                    TradeInfo trade = null;
                    OrderInfo order = null;
                    List<OrderInfo> orders = null;
                    SetStatusT(FormatStringWithArg(GetResourceText(232764), TradeManagement.TradeListViewModel.GetStringListCount(tradeNos)));
                    // tradeIndex is the 1-based number of the trade being built, shown against the
                    // total in the progress status.
                    lineIndex = 0;
                    int tradeIndex = 1;
                    // Rewinds the base stream so that the second pass reads the order file again
                    // from its header.
                    GoodsShortNameViewModel.SeekStream(GetReaderBaseStream(reader), 0L, SeekOrigin.Begin);
                    while ((line = (string)ReadLineFromReader(reader)) != null)
                    {
                        // Any failure while building this row's trade, including a number or date
                        // conversion that throws, is caught below and reported with the row's file
                        // line number.
                        try
                        {
                            if (lineIndex < 1)
                            {
                                lineIndex++;
                                continue;
                            }
                            string[][] rows = CsvParsing.CsvParser.ParseCsv(line);
                            if (rows.Length == 0)
                            {
                                message = (string)FormatStringWithArray(GetResourceText(232526), new object[0]);
                                ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                SetStatusT(message);
                                SetImportState(0);
                                return;
                            }
                            string[] fields = rows[0];
                            // A fresh trade and order list are created for each row, so no orders
                            // carry over from the previous trade.
                            trade = new TradeInfo();
                            orders = new List<OrderInfo>();
                            SetTradeNo(trade, StringOperations.TextHelpers.TrimString(fields[tradeNoColumn]));
                            // Imported trades get the fixed shop id -100. Source 1, the shop type
                            // text and a cleared error flag are set further down.
                            SetShopId(trade, -100);
                            SetBuyerIdent(trade, fields[buyerIdentColumn]);
                            // An empty numeric field becomes 0. A non-empty value that cannot be
                            // converted throws and ends the import through the row catch.
                            SetTradeDiscountFee(trade, GoodsShortNameViewModel.IsNullOrEmptyString(fields[discountFeeColumn]) ? 0d : ConvertStringToDouble(fields[discountFeeColumn]));
                            SetBuyerRemark(trade, fields[buyerRemarkColumn]);
                            SetReceiverName(trade, fields[receiverNameColumn]);
                            SetReceiverState(trade, fields[receiverStateColumn]);
                            SetReceiverCity(trade, fields[receiverCityColumn]);
                            SetReceiverDistrict(trade, fields[receiverDistrictColumn]);
                            SetReceiverAddress(trade, fields[receiverAddressColumn]);
                            SetTradePayFeeTotal(trade, GoodsShortNameViewModel.IsNullOrEmptyString(fields[payFeeTotalColumn]) ? 0d : ConvertStringToDouble(fields[payFeeTotalColumn]));
                            global::App.Orders.TradeFieldAccessors.SetTradeSellerRecvRefund(trade, GoodsShortNameViewModel.IsNullOrEmptyString(fields[sellerRecvRefundColumn]) ? 0d : ConvertStringToDouble(fields[sellerRecvRefundColumn]));
                            // When the creation time field is empty, the current time is used
                            // instead.
                            SetCreateTime(trade, GoodsShortNameViewModel.IsNullOrEmptyString(fields[createTimeColumn]) ? GetNow() : ConvertStringToDateTime(fields[createTimeColumn]));
                            // This title from the order row is replaced after the item scan by the
                            // item names joined together.
                            SetTradeGoodsTitle(trade, InvokeHelperWithFlag(fields[goodsTitleColumn], 255, true));
                            string mobile = fields[receiverMobileColumn];
                            if (!GoodsShortNameViewModel.IsNullOrEmptyString(mobile))
                            {
                                // The mobile number is stored only when present, with every
                                // occurrence of a resource text removed.
                                SetReceiverMobile(trade, SearchTradeForTradeNoViewModel.ReplaceText(mobile, GetResourceText(74514), ""));
                            }
                            SearchTradeForTradeNoViewModel.SetTradePostFee(trade, GoodsShortNameViewModel.IsNullOrEmptyString(fields[postFeeColumn]) ? 0d : ConvertStringToDouble(fields[postFeeColumn]));
                            SetTradeReceiverZip(trade, fields[receiverZipColumn]);
                            SetSellerRemark(trade, fields[sellerRemarkColumn]);
                            SetSource(trade, 1);
                            SetShopType(trade, GetResourceText(231684));
                            SetTradeErrorFlag(trade, false);
                            int goodsAmount = 0;
                            string goodsTitle = string.Empty;
                            // The item file is reopened and read from its first line for every
                            // trade. With N trades and M item lines, that means N × M line reads.
                            using (FileStream itemStream = new FileStream(ItemTFilePath, FileMode.Open, FileAccess.Read))
                            {
                                StreamReader itemReader = new StreamReader(itemStream, (Encoding)StringOperations.TextHelpers.GetDefaultEncoding());
                                GoodsShortNameViewModel.SeekStream(GetReaderBaseStream(itemReader), 0L, SeekOrigin.Begin);
                                string itemLine = string.Empty;
                                int itemLineIndex = 0;
                                while ((itemLine = (string)ReadLineFromReader(itemReader)) != null)
                                {
                                    try
                                    {
                                        // Skips the item file's header line, the same way the
                                        // order pass does.
                                        if (itemLineIndex < 1)
                                        {
                                            itemLineIndex++;
                                            continue;
                                        }
                                        string[][] itemRows = CsvParsing.CsvParser.ParseCsv(itemLine);
                                        if (itemRows.Length == 0)
                                        {
                                            message = (string)FormatStringWithArray(GetResourceText(232526), new object[0]);
                                            ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                            SetStatusT(message);
                                            SetImportState(0);
                                            return;
                                        }
                                        string[] itemFields = itemRows[0];
                                        // Only item rows whose trade number equals this trade's
                                        // trimmed number become orders. The item field itself is
                                        // compared without trimming.
                                        if (StringEqualsValue(ThreePlTradeViewModel.GetTradeNo(trade), itemFields[itemTradeNoColumn]))
                                        {
                                            order = new OrderInfo();
                                            global::App.Orders.TradeFieldAccessors.SetOrderItemName(order, InvokeHelperWithFlag(itemFields[itemNameColumn], 255, true));
                                            // Builds the goods title by appending a resource-text
                                            // separator followed by each item name, in item-file
                                            // order.
                                            goodsTitle = (string)GoodsShortNameViewModel.ConcatThreeStrings(goodsTitle, GetResourceText(20680), GetOrderItemName(order));
                                            global::App.Orders.TradeFieldAccessors.SetOrderOriginalName(order, GetOrderItemName(order));
                                            // The order number is the hash of the item name
                                            // followed by the stock attribute. Two item rows with
                                            // the same name and attribute therefore get the same
                                            // order number.
                                            string orderKey = (string)ConcatStrings(GetOrderItemName(order), itemFields[itemStockAttrColumn]);
                                            global::App.Orders.TradeFieldAccessors.SetOrderNo(order, GetMd5Hash(orderKey));
                                            global::App.Orders.TradeFieldAccessors.SetOrderItemCode(order, InvokeHelperWithFlag(itemFields[itemCodeColumn], 50, true));
                                            global::App.Orders.TradeFieldAccessors.SetOrderStockAttr(order, InvokeHelperWithFlag(itemFields[itemStockAttrColumn], 255, true));
                                            global::App.Orders.TradeFieldAccessors.SetOrderDealPrice(order, GoodsShortNameViewModel.IsNullOrEmptyString(itemFields[itemDealPriceColumn]) ? 0d : ConvertStringToDouble(itemFields[itemDealPriceColumn]));
                                            global::App.Orders.TradeFieldAccessors.SetOrderDealCount(order, GoodsShortNameViewModel.IsNullOrEmptyString(itemFields[itemDealCountColumn]) ? 0 : ConvertStringToInt(itemFields[itemDealCountColumn]));
                                            // Sums the item quantities into the trade's goods
                                            // amount. For example, deal counts 2 and 3 give 5, and
                                            // an empty count adds 0.
                                            goodsAmount += GetOrderDealCount(order);
                                            orders.Add(order);
                                        }
                                        itemLineIndex++;
                                    }
                                    catch (Exception ex)
                                    {
                                        // Reports the 1-based line number within the item file
                                        // together with the exception text, then abandons the
                                        // whole import.
                                        message = (string)FormatStringWithTwoArgs(GetResourceText(232792), itemLineIndex + 1, GetExceptionMessage(ex));
                                        ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        SetStatusT(message);
                                        SetImportState(0);
                                        return;
                                    }
                                }
                                // Closes the item reader before the using block disposes its
                                // stream. Trades already added to TradeTList stay there if a later
                                // row fails.
                                CloseReader(itemReader);
                            }
                            SetTradeGoodsAmount(trade, goodsAmount);
                            SetTradeGoodsTitle(trade, InvokeHelperWithFlag(goodsTitle, 255, true));
                            // A trade with no matching item rows keeps an empty order list and a
                            // goods amount of 0.
                            trade.Orders = orders;
                            ProgressBarTValue += 1;
                            SetStatusT(FormatStringWithTwoArgs(GetResourceText(232836), tradeIndex, TradeManagement.TradeListViewModel.GetStringListCount(tradeNos)));
                        }
                        catch (Exception ex)
                        {
                            message = (string)FormatStringWithTwoArgs(GetResourceText(232868), lineIndex + 1, GetExceptionMessage(ex));
                            ShowMessageBoxWithOwner(ShopLogin.LoginFlow.GetMainWindow(), message, GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            SetStatusT(message);
                            SetImportState(0);
                            return;
                        }
                        // These lines run only after the try block succeeds. The header's continue
                        // skips them, so no trade is added for the header and the counters stay as
                        // they were.
                        lineIndex++;
                        tradeIndex++;
                        TradeTList.Add(trade);
                    }
                    CloseReader(reader);
                    // Reports the distinct trade count twice, followed by the number of trades now
                    // in TradeTList, which may also include trades from earlier imports.
                    SetStatusT(FormatStringWithThreeArgs(GetResourceText(232908), TradeManagement.TradeListViewModel.GetStringListCount(tradeNos), TradeManagement.TradeListViewModel.GetStringListCount(tradeNos), GetTradeInfoCount(TradeTList)));
                    SetImportState(0);
                }
            }
            catch (Exception ex)
            {
                // Handles failures outside the per-line handlers, such as an input file that
                // cannot be opened. It uses the owner-less message box with the Hand icon.
                ShowMessageBox(GetExceptionMessage(ex), GetResourceText(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                SetImportState(0);
            }
        }
    }
}
