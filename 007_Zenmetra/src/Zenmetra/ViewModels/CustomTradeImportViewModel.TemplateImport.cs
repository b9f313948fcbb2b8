/*
 * Imports trades into Owner.TradeList from an .xls worksheet, read with NPOI's HSSF classes, or
 * from a CSV file, using the column mapping the user chose in the combo boxes held in cols.
 * ImportTrades reads the file twice. The first pass finds the title row, builds a title-to-index
 * table, lets MapColumns fill an ImportColumns, and uses RegisterTradeKey to detect repeated rows,
 * aborting with a message if it finds any. The second pass turns data rows into TradeInfo objects
 * with OrderInfo lists, merging consecutive rows that share a trade number. Both passes depend on
 * the fields isCsv, sheetName, titleRowIndex, templateName and from, and on Owner for status,
 * progress and the import state, which is set to 1 at the start and back to 0 before the method
 * returns.
 */
using DevExpress.Mvvm;
using NPOI.HSSF.UserModel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        private sealed partial class TemplateImportContext
        {
            /// <summary>
            /// MapColumns switches on the position of a name in this array. A combo whose column
            /// name sits at index k fills the k-th case, so entry 0 feeds TradeNo and entry 24
            /// feeds StateDesc. The 25 entries must stay in the same order as the switch cases,
            /// because inserting one in the middle would shift every later field. A combo name that
            /// is not found here is ignored.
            /// </summary>
            private static readonly string[] ColumnKeys = new string[]
            {
                (string)BoxValue(19062), (string)BoxValue(18960), (string)BoxValue(19298), (string)BoxValue(18716),
                (string)BoxValue(18744), (string)BoxValue(18774), (string)BoxValue(18802), (string)BoxValue(18838),
                (string)BoxValue(18934), (string)BoxValue(18902), (string)BoxValue(18872), (string)BoxValue(19130),
                (string)BoxValue(19258), (string)BoxValue(19180), (string)BoxValue(19272), (string)BoxValue(20142),
                (string)BoxValue(20012), (string)BoxValue(20076), (string)BoxValue(20054), (string)BoxValue(233812),
                (string)BoxValue(20032), (string)BoxValue(20116), (string)BoxValue(70268), (string)BoxValue(20828),
                (string)BoxValue(233904)
            };

            /// <summary>
            /// The Excel branch of the second pass looks templateName up here and picks an
            /// address-splitting rule by its index, 0 to 6. A name that is not in the array takes
            /// the default rule, which stores the address unsplit. Order matters for the same
            /// reason as in ColumnKeys. The CSV branch compares templateName against its own set of
            /// values for address splitting, and only the first entry here is among them.
            /// </summary>
            private static readonly string[] TemplateKeys = new string[]
            {
                (string)BoxValue(234112), (string)BoxValue(338122), (string)BoxValue(234252), (string)BoxValue(234296),
                (string)BoxValue(234340), (string)BoxValue(234066), (string)BoxValue(234046)
            };

            /// <summary>
            /// Holds the zero-based cell index of each importable field in the current file, where
            /// -1 means the field is unmapped or the chosen title is missing from the file. Most
            /// consumers test for &gt;= 0 before reading a field. The CSV passes, however, index
            /// values[TradeNo] and values[GoodsTitle] directly, so both of those must be mapped for
            /// a CSV import to get past its first data row.
            /// </summary>
            private sealed class ImportColumns
            {
                /// <summary>
                /// Rows with an empty trade number, or with the same number as the row above, are
                /// merged into the trade that number opened.
                /// </summary>
                public int TradeNo = -1;
                public int BuyerIdent = -1;
                public int BuyerRemark = -1;
                public int ReceiverName = -1;
                public int ReceiverState = -1;
                public int ReceiverCity = -1;
                public int ReceiverDistrict = -1;
                public int Address = -1;
                public int ReceiverZip = -1;
                public int Mobile = -1;
                public int Phone = -1;
                public int SellerRemark = -1;
                public int CodId = -1;
                public int PostFee = -1;
                public int PayFeeTotal = -1;
                public int SellerRecvRefund = -1;
                /// <summary>
                /// Feeds the order item name and the MD5 order number, and on continuation rows it
                /// is appended to the trade's goods title.
                /// </summary>
                public int GoodsTitle = -1;
                public int SellCode = -1;
                public int DealCount = -1;
                public int DealPrice = -1;
                public int Sku = -1;
                public int DiscountFee = -1;
                public int CreateTime = -1;
                public int PayTime = -1;
                public int StateDesc = -1;
            }

            /// <summary>
            /// For each combo in cols, finds the position of its column name in ColumnKeys and
            /// looks up the file title the user selected. It then stores that title's cell index in
            /// the matching ImportColumns field. If the name is not in ColumnKeys, or the selected
            /// title is absent from titleIndexes, the field stays at -1. When two combos target the
            /// same field, the later one in cols wins. It is called once, in the first pass, right
            /// after the title row has filled titleIndexes.
            /// </summary>
            private void MapColumns(Dictionary<string, int> titleIndexes, ImportColumns columns)
            {
                foreach (ComBoxEditData col in cols)
                {
                    // Array.IndexOf returns -1 for a name missing from ColumnKeys, and the next
                    // test skips it.
                    int columnKey = Array.IndexOf(ColumnKeys, (string)GetColumnName(col));
                    if (columnKey < 0)
                        continue;

                    string selectItem = (string)GetComboSelectItem(col);
                    // The ContainsKey guard lets a selected title that the file lacks leave the
                    // field unmapped, instead of the dictionary indexer throwing
                    // KeyNotFoundException.
                    if (!titleIndexes.ContainsKey(selectItem))
                        continue;

                    int index = titleIndexes[selectItem];
                    // Cases match ColumnKeys positions one to one. For example, a combo named
                    // ColumnKeys[16] whose selected title sits in cell 3 sets GoodsTitle to 3.
                    switch (columnKey)
                    {
                        case 0: columns.TradeNo = index; break;
                        case 1: columns.BuyerIdent = index; break;
                        case 2: columns.BuyerRemark = index; break;
                        case 3: columns.ReceiverName = index; break;
                        case 4: columns.ReceiverState = index; break;
                        case 5: columns.ReceiverCity = index; break;
                        case 6: columns.ReceiverDistrict = index; break;
                        case 7: columns.Address = index; break;
                        case 8: columns.ReceiverZip = index; break;
                        case 9: columns.Mobile = index; break;
                        case 10: columns.Phone = index; break;
                        case 11: columns.SellerRemark = index; break;
                        case 12: columns.CodId = index; break;
                        case 13: columns.PostFee = index; break;
                        case 14: columns.PayFeeTotal = index; break;
                        case 15: columns.SellerRecvRefund = index; break;
                        case 16: columns.GoodsTitle = index; break;
                        case 17: columns.SellCode = index; break;
                        case 18: columns.DealCount = index; break;
                        case 19: columns.DealPrice = index; break;
                        case 20: columns.Sku = index; break;
                        case 21: columns.DiscountFee = index; break;
                        case 22: columns.CreateTime = index; break;
                        case 23: columns.PayTime = index; break;
                        case 24: columns.StateDesc = index; break;
                    }
                }
            }

            /// <summary>
            /// Builds a composite key from trade number, goods title, sell code and sku, joined
            /// with the BoxValue(143360) separator, and records it in tradeKeys. A key seen before
            /// goes into repeatedKeys instead. Two rows of one trade that differ in title or sku
            /// give two distinct keys and are allowed, while an exact repeat is flagged. A key that
            /// occurs three times still appears once in each set, so repeatedKeys lists each
            /// duplicated key once.
            /// </summary>
            private static void RegisterTradeKey(HashSet<string> tradeKeys, HashSet<string> repeatedKeys, string tradeNo, string goodsTitle, string sellCode, string sku)
            {
                string key = (string)ConcatStrings(new string[]
                {
                    tradeNo, (string)BoxValue(143360), goodsTitle, (string)BoxValue(143360), sellCode, (string)BoxValue(143360), sku
                });

                if (!tradeKeys.Contains(key))
                {
                    tradeKeys.Add(key);
                }
                else
                {
                    if (!repeatedKeys.Contains(key))
                        repeatedKeys.Add(key);
                }
            }

            /// <summary>
            /// Writes Item1, Item2 and Item3 of a split address into state, city and district.
            /// Item4, the remainder, is not written here, because callers differ on whether the
            /// stored address is Item4 or the original text.
            /// </summary>
            private void SetAddressParts(TradeInfo trade, Tuple<string, string, string, string> parts)
            {
                SetReceiverState(trade, parts.Item1);
                SetReceiverCity(trade, parts.Item2);
                SetReceiverDistrict(trade, parts.Item3);
            }

            /// <summary>
            /// Runs the whole import synchronously: a validation pass, then a build pass, then a
            /// flush of the last trade. Each failure shows a message box owned by the main window,
            /// updates the status and resets the import state. Trades already added to
            /// Owner.TradeList before a failure are left there.
            /// </summary>
            public void ImportTrades()
            {
                try
                {
                    // Marks the import as running. Every return path below first sets it back to
                    // 0.
                    Owner.UpdateImportState(1);
                    Owner.SetStatus(BoxValue(232500));
                    // Blocks the calling thread for one second after the status update.
                    TaobaoTradeSync.DeliveryFormFilter.SleepMilliseconds(1000);

                    // The stream is opened once, read by both passes, and disposed in the finally
                    // below, which also runs on the early returns inside the try.
                    FileStream stream = new FileStream(Owner.FilePath, FileMode.Open, FileAccess.Read);
                    try
                    {
                        // rowIndex is 1-based in this pass. Rows where it is below titleRowIndex
                        // are skipped, and the row where the two are equal is the title row. For
                        // titleRowIndex 3, rows 1 and 2 are skipped and row 3 supplies the titles.
                        int rowIndex = 1;
                        // Collects one composite key per registered data row. Its count becomes
                        // the progress maximum and the total in status messages, so a trade spread
                        // over three distinct lines counts as three.
                        HashSet<string> tradeKeys = new HashSet<string>();
                        HashSet<string> repeatedKeys = new HashSet<string>();
                        // Maps each header title to its cell index, keeping only the first
                        // occurrence of a repeated title. For example, titles A, B, A give A→0 and
                        // B→1.
                        Dictionary<string, int> titleIndexes = new Dictionary<string, int>();
                        ImportColumns columns = new ImportColumns();

                        // Declared here because the second pass reuses whichever of sheet or
                        // reader the first pass opened.
                        HSSFSheet sheet = null;
                        StreamReader reader = null;
                        IEnumerator rows;
                        string line;

                        // This try covers only the validation pass. Any exception inside it ends
                        // the import with a message that includes rowIndex.
                        try
                        {
                            if (!isCsv)
                            {
                                // The whole workbook is loaded from the stream and the sheet is
                                // chosen by the sheetName field. The sheet stays in memory for the
                                // second pass.
                                HSSFWorkbook workbook = new HSSFWorkbook(stream);
                                sheet = (HSSFSheet)GetWorkbookSheet(workbook, GetSheetIndexByName(workbook, sheetName));
                                rows = (IEnumerator)EnumerateSheetRows(sheet);

                                while (AppState.ShopSyncService.MoveNextItem(rows))
                                {
                                    if (rowIndex < titleRowIndex)
                                    {
                                        rowIndex++;
                                        continue;
                                    }

                                    HSSFRow row = (HSSFRow)global::App.Reporting.ApiWrappers.GetEnumeratorCurrent(rows);

                                    if (rowIndex == titleRowIndex)
                                    {
                                        // GetLastCellNum bounds the loop over the title row, and
                                        // each cell's content becomes a key in titleIndexes.
                                        int cellCount = GetLastCellNum(row);
                                        for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
                                        {
                                            string title = (string)GetCellObject(row, cellIndex);
                                            if (!titleIndexes.ContainsKey(title))
                                                titleIndexes.Add(title, cellIndex);
                                        }
                                        rowIndex++;

                                        // Mapping happens once, as soon as titles are known, so
                                        // every later row in both passes uses the same
                                        // ImportColumns.
                                        MapColumns(titleIndexes, columns);
                                    }
                                    else
                                    {
                                        string tradeNo = (string)GetCellObject(row, columns.TradeNo);
                                        string goodsTitle = (string)GetCellObject(row, columns.GoodsTitle);
                                        string sellCode = (string)GetCellObject(row, columns.SellCode);
                                        string sku = (string)GetCellObject(row, columns.Sku);

                                        // A row without a trade number but with a goods title
                                        // continues the trade above and is not registered. A row
                                        // with neither is treated as invalid and stops the import,
                                        // with a message naming the sheet row number from
                                        // GetRowNumber.
                                        if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(tradeNo))
                                        {
                                            if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(goodsTitle))
                                            {
                                                ShowMessageBoxWithOwner(LoadMainWindowData(), PrintDlyAndInvoiceViewModel.FormatText(BoxValue(338078), GetRowNumber(row)), BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                                                Owner.SetStatus(PrintDlyAndInvoiceViewModel.FormatText(BoxValue(338078), GetRowNumber(row)));
                                                Owner.UpdateImportState(0);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // Only rows with a trade number contribute a key, and
                                            // only those rows advance rowIndex.
                                            RegisterTradeKey(tradeKeys, repeatedKeys, tradeNo, goodsTitle, sellCode, sku);
                                            rowIndex++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // CSV text is decoded with the encoding from GetDefaultEncoding,
                                // and the base stream is rewound to its start before reading.
                                reader = new StreamReader(stream, (Encoding)StringOperations.TextHelpers.GetDefaultEncoding());
                                GoodsShortNameViewModel.SeekStream(GoodsShortNameViewModel.GetBaseStream(reader), 0L, SeekOrigin.Begin);

                                // Each physical line is read and parsed on its own, so every CSV
                                // record must fit on one line.
                                while ((line = (string)ReadLineText(reader)) != null)
                                {
                                    if (rowIndex < titleRowIndex)
                                    {
                                        rowIndex++;
                                        continue;
                                    }

                                    // Only lines[0] of the parse result is used below. An empty
                                    // result aborts the import with the BoxValue(232526) message.
                                    string[][] lines = CsvParsing.CsvParser.ParseCsv(line);
                                    if (lines.Length == 0)
                                    {
                                        string message = (string)FormatWithArgs(BoxValue(232526), new object[0]);
                                        ShowMessageBoxWithOwner(LoadMainWindowData(), message, BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        Owner.SetStatus(message);
                                        Owner.UpdateImportState(0);
                                        return;
                                    }

                                    if (rowIndex == titleRowIndex)
                                    {
                                        // The CSV title row fills titleIndexes the same way as the
                                        // Excel branch, with the first occurrence winning.
                                        string[] titleCols = lines[0];
                                        int titleLen = titleCols.Length;
                                        for (int titleIndex = 0; titleIndex < titleLen; titleIndex++)
                                        {
                                            string titleCol = titleCols[titleIndex];
                                            if (!titleIndexes.ContainsKey(titleCol))
                                                titleIndexes.Add(titleCol, titleIndex);
                                        }
                                        rowIndex++;

                                        MapColumns(titleIndexes, columns);
                                    }
                                    else
                                    {
                                        string[] values = lines[0];
                                        // TradeNo and GoodsTitle are indexed without a mapping
                                        // check. Sku and SellCode default to empty strings, so the
                                        // duplicate key can still be built when they are unmapped.
                                        string tradeNo = values[columns.TradeNo];
                                        string goodsTitle = values[columns.GoodsTitle];

                                        string sku = string.Empty;
                                        if (columns.Sku >= 0)
                                            sku = values[columns.Sku];

                                        string sellCode = string.Empty;
                                        if (columns.SellCode >= 0)
                                            sellCode = values[columns.SellCode];

                                        // Same rule as the Excel branch, except that the abort
                                        // message has no row number.
                                        if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(tradeNo))
                                        {
                                            if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(goodsTitle))
                                            {
                                                ShowMessageBoxWithOwner(LoadMainWindowData(), BoxValue(232590), BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                                                Owner.SetStatus(BoxValue(232590));
                                                Owner.UpdateImportState(0);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            RegisterTradeKey(tradeKeys, repeatedKeys, tradeNo, goodsTitle, sellCode, sku);
                                            rowIndex++;
                                        }
                                    }
                                }
                            }

                            // Any exact repeat aborts the import before a single trade is built,
                            // so the file must be corrected and imported again.
                            if (GetSetCount(repeatedKeys) > 0)
                            {
                                string repeated = string.Empty;
                                // Builds the list shown to the user from the text before the first
                                // '|' of each repeated key, each followed by BoxValue(20680). The
                                // SubstringAt call then drops the last character of the list.
                                // HashSet enumeration has no defined order, so the list can differ
                                // from file order.
                                foreach (string item in repeatedKeys)
                                {
                                    repeated = (string)GoodsShortNameViewModel.ConcatThreeStrings(repeated, ((object[])StringOperations.TextHelpers.SplitByChars(item, new char[] { '|' }))[0], BoxValue(20680));
                                }

                                ShowMessageBoxWithOwner(LoadMainWindowData(), PrintDlyAndInvoiceViewModel.FormatText(BoxValue(232624), SubstringAt(repeated, 0, StringOperations.TextHelpers.GetStringLength(repeated) - 1)), BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                                Owner.SetStatus(BoxValue(232662));
                                Owner.UpdateImportState(0);
                                return;
                            }

                            // Reaching this point means the file passed validation. The status
                            // changes, and the thread pauses another second before trades are
                            // built.
                            Owner.SetStatus(BoxValue(232684));
                            TaobaoTradeSync.DeliveryFormFilter.SleepMilliseconds(1000);
                        }
                        catch (Exception)
                        {
                            // Here rowIndex counts the skipped rows, the title row and the
                            // registered rows. Continuation rows without a trade number do not
                            // advance it.
                            ShowMessageBoxWithOwner(LoadMainWindowData(), PrintDlyAndInvoiceViewModel.FormatText(BoxValue(232706), rowIndex), BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Question);
                            Owner.SetStatus(BoxValue(232742));
                            Owner.UpdateImportState(0);
                            return;
                        }

                        // The bar runs up to the number of keys. The second pass adds one per
                        // processed data row and one more when it flushes the last trade.
                        Owner.ProgressBarMaximum = GetSetCount(tradeKeys);

                        // trade is the trade being filled, orders holds its lines, and lastTradeNo
                        // is the number that opened it. A trade reaches Owner.TradeList only when
                        // a new trade number appears or after the loop ends.
                        TradeInfo trade = null;
                        List<OrderInfo> orders = null;
                        string lastTradeNo = string.Empty;

                        Owner.SetStatus(PrintDlyAndInvoiceViewModel.FormatText(BoxValue(232764), GetSetCount(tradeKeys)));
                        // This pass counts from 0, so skipping while rowIndex < titleRowIndex
                        // skips titleRowIndex rows, and those include the title row itself. With
                        // titleRowIndex 3, rows 1 to 3 are skipped and row 4 is the first data
                        // row. After that rowIndex never advances again, so no later row is
                        // skipped.
                        rowIndex = 0;
                        // tradeIndex advances on every skipped and every processed row, so it is
                        // the 1-based position of the current row among those read. With
                        // titleRowIndex 3, the first data row has tradeIndex 4, and progress and
                        // error messages report this number.
                        int tradeIndex = 1;

                        if (!isCsv)
                        {
                            // Enumerates the in-memory sheet again from its first row; the file is
                            // not read a second time.
                            rows = (IEnumerator)EnumerateSheetRows(sheet);
                            while (AppState.ShopSyncService.MoveNextItem(rows))
                            {
                                // Each row has its own try, so the error message names the
                                // tradeIndex of the failing row. Trades flushed earlier remain in
                                // Owner.TradeList, and the trade being built is discarded.
                                try
                                {
                                    if (rowIndex < titleRowIndex)
                                    {
                                        rowIndex++;
                                        tradeIndex++;
                                        continue;
                                    }

                                    HSSFRow row = (HSSFRow)global::App.Reporting.ApiWrappers.GetEnumeratorCurrent(rows);
                                    string tradeNo = (string)GetCellObject(row, columns.TradeNo);

                                    // NotEqualStrings returning false means this row repeats the
                                    // previous trade number. Such rows, and rows with an empty
                                    // trade number, extend the current trade. Their goods title is
                                    // appended to the trade's title with BoxValue(20680) between,
                                    // passed through GetValueWithFlag with 255, and the row still
                                    // gets an OrderInfo below. For example, rows T1/A, T1/B, T2/C
                                    // give trade T1 with title A, separator, B and two orders,
                                    // followed by trade T2.
                                    if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(tradeNo) || !NotEqualStrings(tradeNo, lastTradeNo))
                                    {
                                        if (columns.GoodsTitle >= 0)
                                            SearchTradeForTradeNoViewModel.SetGoodsTitle(trade, GetValueWithFlag(GoodsShortNameViewModel.ConcatThreeStrings(TaobaoTradeSync.DeliveryFormFilter.GetGoodsTitle(trade), BoxValue(20680), GetCellObject(row, columns.GoodsTitle)), 255, true));
                                    }
                                    else
                                    {
                                        // A new trade number opens a new trade, and the previous
                                        // trade is flushed first.
                                        lastTradeNo = tradeNo;

                                        if (trade != null)
                                        {
                                            trade.Orders = orders;

                                            // A trade whose number is already in Owner.TradeList,
                                            // from an earlier import or an earlier block of the
                                            // same number, is dropped together with its orders. In
                                            // rows T1, T2, T1, the second T1 block is discarded
                                            // and the first one is kept.
                                            var ttf = Owner.TradeList.FirstOrDefault(p => p.TradeNo == trade.TradeNo);
                                            if (ttf == null)
                                                Owner.TradeList.Add(trade);
                                        }

                                        trade = new TradeInfo();
                                        orders = new List<OrderInfo>();

                                        SetTradeNo(trade, tradeNo);
                                        // Every imported trade gets shop id -100, and further down
                                        // source 1 and the shop type from the from field.
                                        SetShopId(trade, -100);

                                        // Optional fields are set only when mapped; unmapped
                                        // fields keep TradeInfo's defaults.
                                        if (columns.BuyerIdent >= 0)
                                            SetBuyerIdent(trade, GetCellObject(row, columns.BuyerIdent));

                                        if (columns.BuyerRemark >= 0)
                                            SetBuyerRemark(trade, GetCellObject(row, columns.BuyerRemark));

                                        if (columns.ReceiverName >= 0)
                                            SetReceiverName(trade, GetCellObject(row, columns.ReceiverName));

                                        if (columns.ReceiverState >= 0)
                                            SetReceiverState(trade, GetCellObject(row, columns.ReceiverState));

                                        if (columns.ReceiverCity >= 0)
                                            SetReceiverCity(trade, GetCellObject(row, columns.ReceiverCity));

                                        if (columns.ReceiverDistrict >= 0)
                                            SetReceiverDistrict(trade, GetCellObject(row, columns.ReceiverDistrict));

                                        // The template decides how the address is split into
                                        // state, city, district and remainder. Except in the
                                        // default case, these parts overwrite any state, city and
                                        // district already set from their own columns above.
                                        if (columns.Address >= 0)
                                        {
                                            string address = (string)GetCellObject(row, columns.Address);
                                            Tuple<string, string, string, string> parts;

                                            // The index in TemplateKeys picks the rule. Case 0
                                            // splits on '.', and cases 1 to 3 split on a space;
                                            // all four store Item4 as the address. Cases 4 to 6
                                            // keep the full address text and take state, city and
                                            // district from a cleaned copy.
                                            switch (Array.IndexOf(TemplateKeys, templateName))
                                            {
                                                case 0:
                                                    parts = Owner.SplitAddressParts(address, '.');
                                                    SetAddressParts(trade, parts);
                                                    SetReceiverAddress(trade, parts.Item4);
                                                    break;
                                                case 1:
                                                case 2:
                                                case 3:
                                                    parts = Owner.SplitAddressParts(address, ' ');
                                                    SetAddressParts(trade, parts);
                                                    SetReceiverAddress(trade, parts.Item4);
                                                    break;
                                                // This case splits the ReceiverState cell, not the
                                                // address, after replacing mobileRegex matches in it
                                                // with BoxValue(1140).
                                                case 4:
                                                    string state = (string)GetCellObject(row, columns.ReceiverState);
                                                    parts = Owner.SplitAddressParts((string)ReplaceByRegex(Owner.mobileRegex, state, BoxValue(1140)), ' ');
                                                    SetAddressParts(trade, parts);
                                                    SetReceiverAddress(trade, address);
                                                    break;
                                                case 5:
                                                    // Cases 5 and 6 replace matches of mobileRegex or
                                                    // phoneRegex in a copy of the address before
                                                    // splitting. The stored address is still the
                                                    // original text, matches included.
                                                    parts = Owner.SplitAddressParts((string)ReplaceByRegex(Owner.mobileRegex, address, BoxValue(1140)), ' ');
                                                    SetAddressParts(trade, parts);
                                                    SetReceiverAddress(trade, address);
                                                    break;
                                                case 6:
                                                    parts = Owner.SplitAddressParts((string)ReplaceByRegex(Owner.phoneRegex, address, BoxValue(1140)), ' ');
                                                    SetAddressParts(trade, parts);
                                                    SetReceiverAddress(trade, address);
                                                    break;
                                                // Any other template, including a name absent from
                                                // TemplateKeys, stores the address as read.
                                                default:
                                                    SetReceiverAddress(trade, address);
                                                    break;
                                            }
                                        }

                                        if (columns.ReceiverZip >= 0)
                                            SearchTradeForTradeNoViewModel.SetReceiverZip(trade, GetCellObject(row, columns.ReceiverZip));

                                        if (columns.Mobile >= 0)
                                            SetReceiverMobile(trade, GetCellObject(row, columns.Mobile));

                                        if (columns.Phone >= 0)
                                            SetReceiverPhone(trade, GetCellObject(row, columns.Phone));

                                        if (columns.SellerRemark >= 0)
                                            SetSellerRemark(trade, GetCellObject(row, columns.SellerRemark));

                                        if (columns.CodId >= 0)
                                            SetCodId(trade, GetCellObject(row, columns.CodId));

                                        // Money cells are read through GetPriceValue and dates
                                        // through GetDateValue, each by the mapped cell index.
                                        if (columns.PostFee >= 0)
                                            TaobaoTradeSync.DeliveryFormFilter.SetPostFee(trade, GetPriceValue(row, columns.PostFee));

                                        if (columns.PayFeeTotal >= 0)
                                            SearchTradeForTradeNoViewModel.SetPayFeeTotal(trade, GetPriceValue(row, columns.PayFeeTotal));

                                        if (columns.SellerRecvRefund >= 0)
                                            SearchTradeForTradeNoViewModel.SetSellerRecvRefund(trade, GetPriceValue(row, columns.SellerRecvRefund));

                                        if (columns.DiscountFee >= 0)
                                            TaobaoTradeSync.DeliveryFormFilter.SetDiscountFee(trade, GetPriceValue(row, columns.DiscountFee));

                                        if (columns.GoodsTitle >= 0)
                                            SearchTradeForTradeNoViewModel.SetGoodsTitle(trade, GetValueWithFlag(GetCellObject(row, columns.GoodsTitle), 255, true));

                                        SetSource(trade, 1);
                                        SetShopType(trade, from);
                                        SetTradeErrorFlag(trade, false);

                                        // Without a CreateTime column, the trade's creation time
                                        // is the current time. PayTime has no fallback and stays
                                        // unset when unmapped.
                                        if (columns.CreateTime >= 0)
                                            SetCreateTime(trade, GetDateValue(row, columns.CreateTime));
                                        else
                                            SetCreateTime(trade, GoodsShortNameViewModel.GetCurrentTime());

                                        if (columns.PayTime >= 0)
                                            SetPayTime(trade, GetDateValue(row, columns.PayTime));

                                        if (columns.StateDesc >= 0)
                                            SetStateDesc(trade, GetCellObject(row, columns.StateDesc));
                                    }

                                    // In the Excel branch, every processed row, whether it opens a
                                    // trade or continues one, contributes exactly one order line.
                                    OrderInfo order = new OrderInfo();

                                    if (columns.GoodsTitle >= 0)
                                    {
                                        // Item name and original name start out equal. The order
                                        // number is the ComputeMd5Hash of the item name, joined
                                        // with the sku when a Sku column exists, so the same title
                                        // and sku pair gets the same order number even in
                                        // different trades.
                                        OrderFulfillment.TradeSyncViewModel.SetItemName(order, GetValueWithFlag(GetCellObject(row, columns.GoodsTitle), 255, true));
                                        OrderFulfillment.TradeSyncViewModel.SetOriginalName(order, GetItemName(order));

                                        string orderKey = GetItemName(order);
                                        if (columns.Sku >= 0)
                                            orderKey = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatTwoStrings(GetItemName(order), GetCellObject(row, columns.Sku));
                                        global::App.Orders.TradeFieldAccessors.SetOrderNo(order, ComputeMd5Hash(orderKey));
                                    }

                                    // Sell code goes through GetValueWithFlag with 50, while item
                                    // names and stock attributes use 255.
                                    if (columns.SellCode >= 0)
                                        OrderFulfillment.TradeSyncViewModel.SetSellCode(order, GetValueWithFlag(GetCellObject(row, columns.SellCode), 50, true));

                                    if (columns.Sku >= 0)
                                        OrderFulfillment.TradeSyncViewModel.SetStockAttr(order, GetValueWithFlag(GetCellObject(row, columns.Sku), 255, true));

                                    if (columns.DealPrice >= 0)
                                        OrderFulfillment.TradeSyncViewModel.SetDealPrice(order, GetPriceValue(row, columns.DealPrice));

                                    if (columns.DealCount >= 0)
                                        OrderFulfillment.TradeSyncViewModel.SetDealCount(order, GetIntValue(row, columns.DealCount));

                                    // The trade's goods amount is the running sum of DealCount
                                    // over its orders. For example, lines with counts 2 and 3
                                    // leave it at 5.
                                    TaobaoTradeSync.DeliveryFormFilter.SetGoodsAmount(trade, global::App.Orders.TradeFieldAccessors.GetGoodsAmount(trade) + GetDealCount(order));
                                    orders.Add(order);

                                    // One progress step per data row, so a trade of three lines
                                    // advances the bar by three.
                                    Owner.ProgressBarValue += 1;
                                    Owner.SetStatus(FormatThreeArgs(BoxValue(232836), tradeIndex, GetSetCount(tradeKeys)));
                                    tradeIndex++;
                                }
                                catch (Exception ex)
                                {
                                    // A failing row ends the whole import at that row, reporting
                                    // its tradeIndex and the exception message.
                                    string message = (string)FormatThreeArgs(BoxValue(232868), tradeIndex, GetExceptionMessage(ex));
                                    ShowMessageBoxWithOwner(LoadMainWindowData(), message, BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    Owner.SetStatus(message);
                                    Owner.UpdateImportState(0);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Rewinds the base stream so this pass reads again from the first
                            // line.
                            GoodsShortNameViewModel.SeekStream(GoodsShortNameViewModel.GetBaseStream(reader), 0L, SeekOrigin.Begin);

                            while ((line = (string)ReadLineText(reader)) != null)
                            {
                                try
                                {
                                    if (rowIndex < titleRowIndex)
                                    {
                                        rowIndex++;
                                        tradeIndex++;
                                        continue;
                                    }

                                    // Uses the same one-record-per-line rule and empty-result
                                    // abort as the first pass.
                                    string[][] lines = CsvParsing.CsvParser.ParseCsv(line);
                                    if (lines.Length == 0)
                                    {
                                        string message = (string)FormatWithArgs(BoxValue(232526), new object[0]);
                                        ShowMessageBoxWithOwner(LoadMainWindowData(), message, BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        Owner.SetStatus(message);
                                        Owner.UpdateImportState(0);
                                        return;
                                    }

                                    string[] values = lines[0];
                                    string tradeNo = values[columns.TradeNo];

                                    // Grouping compares the raw trade number, before the TrimChars
                                    // call below.
                                    if (TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(tradeNo) || !NotEqualStrings(tradeNo, lastTradeNo))
                                    {
                                        if (columns.GoodsTitle >= 0)
                                            SearchTradeForTradeNoViewModel.SetGoodsTitle(trade, GetValueWithFlag(GoodsShortNameViewModel.ConcatThreeStrings(TaobaoTradeSync.DeliveryFormFilter.GetGoodsTitle(trade), BoxValue(20680), values[columns.GoodsTitle]), 255, true));
                                    }
                                    else
                                    {
                                        lastTradeNo = tradeNo;

                                        if (trade != null)
                                        {
                                            trade.Orders = orders;

                                            var ttf = Owner.TradeList.FirstOrDefault(p => p.TradeNo == trade.TradeNo);
                                            if (ttf == null)
                                                Owner.TradeList.Add(trade);
                                        }

                                        trade = new TradeInfo();
                                        orders = new List<OrderInfo>();

                                        // The stored trade number goes through TrimChars with a
                                        // single quote. lastTradeNo keeps the untrimmed text,
                                        // while the TradeList duplicate check uses the stored
                                        // form.
                                        SetTradeNo(trade, TrimChars(tradeNo, new char[] { '\'' }));
                                        SetShopId(trade, -100);

                                        if (columns.BuyerIdent >= 0)
                                            SetBuyerIdent(trade, values[columns.BuyerIdent]);

                                        if (columns.BuyerRemark >= 0)
                                            SetBuyerRemark(trade, values[columns.BuyerRemark]);

                                        if (columns.ReceiverName >= 0)
                                            SetReceiverName(trade, values[columns.ReceiverName]);

                                        if (columns.ReceiverState >= 0)
                                            SetReceiverState(trade, values[columns.ReceiverState]);

                                        if (columns.ReceiverCity >= 0)
                                            SetReceiverCity(trade, values[columns.ReceiverCity]);

                                        if (columns.ReceiverDistrict >= 0)
                                            SetReceiverDistrict(trade, values[columns.ReceiverDistrict]);

                                        if (columns.Address >= 0)
                                        {
                                            string address = values[columns.Address];
                                            Tuple<string, string, string, string> parts;

                                            // The CSV branch matches templateName by value rather
                                            // than through TemplateKeys. A null name or an
                                            // unmatched name keeps the address as read.
                                            if (templateName == null)
                                            {
                                                SetReceiverAddress(trade, address);
                                            }
                                            else if (DeliveryBillSettingViewModel.AreStringsEqual(templateName, BoxValue(234112)))
                                            {
                                                // Splits on '.' and stores Item4, like case 0 of the
                                                // Excel branch.
                                                parts = Owner.SplitAddressParts(address, '.');
                                                SetAddressParts(trade, parts);
                                                SetReceiverAddress(trade, parts.Item4);
                                            }
                                            else if (DeliveryBillSettingViewModel.AreStringsEqual(templateName, BoxValue(234134)) || DeliveryBillSettingViewModel.AreStringsEqual(templateName, BoxValue(234162)))
                                            {
                                                // These two templates split on a space and store
                                                // Item4.
                                                parts = Owner.SplitAddressParts(address, ' ');
                                                SetAddressParts(trade, parts);
                                                SetReceiverAddress(trade, parts.Item4);
                                            }
                                            else if (DeliveryBillSettingViewModel.AreStringsEqual(templateName, BoxValue(234320)))
                                            {
                                                // This template replaces mobileRegex matches in the
                                                // address before splitting, then stores Item4 of the
                                                // cleaned split rather than the original text.
                                                address = (string)ReplaceByRegex(Owner.mobileRegex, address, BoxValue(1140));
                                                parts = Owner.SplitAddressParts(address, ' ');
                                                SetAddressParts(trade, parts);
                                                SetReceiverAddress(trade, parts.Item4);
                                            }
                                            else
                                            {
                                                SetReceiverAddress(trade, address);
                                            }
                                        }

                                        if (columns.ReceiverZip >= 0)
                                            SearchTradeForTradeNoViewModel.SetReceiverZip(trade, values[columns.ReceiverZip]);

                                        if (columns.Mobile >= 0)
                                        {
                                            // An empty cell leaves the field unset. Otherwise,
                                            // BoxValue(74514) is replaced with an empty string
                                            // before the value is stored, and the phone column
                                            // below follows the same rule.
                                            string mobile = values[columns.Mobile];
                                            if (!TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(mobile))
                                                SetReceiverMobile(trade, SearchTradeForTradeNoViewModel.ReplaceText(mobile, BoxValue(74514), ""));
                                        }

                                        if (columns.Phone >= 0)
                                        {
                                            string phone = values[columns.Phone];
                                            if (!TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(phone))
                                                SetReceiverPhone(trade, SearchTradeForTradeNoViewModel.ReplaceText(phone, BoxValue(74514), ""));
                                        }

                                        if (columns.SellerRemark >= 0)
                                            SetSellerRemark(trade, values[columns.SellerRemark]);

                                        if (columns.CodId >= 0)
                                            SetCodId(trade, values[columns.CodId]);

                                        // Empty money cells become 0 instead of being passed to
                                        // ParseDouble. The next three fees follow the same rule.
                                        if (columns.PostFee >= 0)
                                            TaobaoTradeSync.DeliveryFormFilter.SetPostFee(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.PostFee]) ? 0d : SearchTradeForTradeNoViewModel.ParseDouble(values[columns.PostFee]));

                                        if (columns.PayFeeTotal >= 0)
                                            SearchTradeForTradeNoViewModel.SetPayFeeTotal(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.PayFeeTotal]) ? 0d : SearchTradeForTradeNoViewModel.ParseDouble(values[columns.PayFeeTotal]));

                                        if (columns.SellerRecvRefund >= 0)
                                            SearchTradeForTradeNoViewModel.SetSellerRecvRefund(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.SellerRecvRefund]) ? 0d : SearchTradeForTradeNoViewModel.ParseDouble(values[columns.SellerRecvRefund]));

                                        if (columns.DiscountFee >= 0)
                                            TaobaoTradeSync.DeliveryFormFilter.SetDiscountFee(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.DiscountFee]) ? 0d : SearchTradeForTradeNoViewModel.ParseDouble(values[columns.DiscountFee]));

                                        if (columns.GoodsTitle >= 0)
                                            SearchTradeForTradeNoViewModel.SetGoodsTitle(trade, GetValueWithFlag(values[columns.GoodsTitle], 255, true));

                                        SetSource(trade, 1);
                                        SetShopType(trade, from);
                                        SetTradeErrorFlag(trade, false);

                                        // An empty date cell stores ConstInfo.MySqlMaxDate rather
                                        // than being parsed. A missing CreateTime column falls
                                        // back to the current time, while a missing PayTime column
                                        // leaves pay time unset.
                                        if (columns.CreateTime >= 0)
                                            SetCreateTime(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.CreateTime]) ? ConstInfo.MySqlMaxDate : SearchTradeForTradeNoViewModel.ParseDateTime(values[columns.CreateTime]));
                                        else
                                            SetCreateTime(trade, GoodsShortNameViewModel.GetCurrentTime());

                                        if (columns.PayTime >= 0)
                                            SetPayTime(trade, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.PayTime]) ? ConstInfo.MySqlMaxDate : SearchTradeForTradeNoViewModel.ParseDateTime(values[columns.PayTime]));
                                    }

                                    // Order lines depend on the template. Under BoxValue(234184),
                                    // one cell can hold several items separated by '|', and title,
                                    // sku, sell code, price and count are paired by position. For
                                    // example, titles A|B with counts 1|2 give two orders with
                                    // counts 1 and 2, which adds 3 to the goods amount. A list
                                    // shorter than titles leaves later orders without that field,
                                    // and only orders with a sku entry get an order number.
                                    if (DeliveryBillSettingViewModel.StringEquals(templateName, BoxValue(234184)))
                                    {
                                        string[] titles = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.GoodsTitle], new char[] { '|' });

                                        string[] skus = null;
                                        if (columns.Sku >= 0)
                                            skus = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.Sku], new char[] { '|' });

                                        string[] sellCodes = null;
                                        if (columns.SellCode >= 0)
                                            sellCodes = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.SellCode], new char[] { '|' });

                                        string[] prices = null;
                                        if (columns.DealPrice >= 0)
                                            prices = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.DealPrice], new char[] { '|' });

                                        string[] counts = null;
                                        if (columns.DealCount >= 0)
                                            counts = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.DealCount], new char[] { '|' });

                                        for (int itemIndex = 0; itemIndex < titles.Length; itemIndex++)
                                        {
                                            OrderInfo order = new OrderInfo();
                                            OrderFulfillment.TradeSyncViewModel.SetItemName(order, GetValueWithFlag(titles[itemIndex], 255, true));
                                            OrderFulfillment.TradeSyncViewModel.SetOriginalName(order, GetItemName(order));

                                            if (skus != null && skus.Length > itemIndex)
                                            {
                                                string orderKey = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatTwoStrings(GetItemName(order), skus[itemIndex]);
                                                global::App.Orders.TradeFieldAccessors.SetOrderNo(order, ComputeMd5Hash(orderKey));
                                                OrderFulfillment.TradeSyncViewModel.SetStockAttr(order, GetValueWithFlag(skus[itemIndex], 255, true));
                                            }

                                            if (sellCodes != null && sellCodes.Length > itemIndex)
                                                OrderFulfillment.TradeSyncViewModel.SetSellCode(order, GetValueWithFlag(sellCodes[itemIndex], 50, true));

                                            if (prices != null && prices.Length > itemIndex)
                                                OrderFulfillment.TradeSyncViewModel.SetDealPrice(order, SearchTradeForTradeNoViewModel.ParseDouble(prices[itemIndex]));

                                            if (counts != null && counts.Length > itemIndex)
                                                OrderFulfillment.TradeSyncViewModel.SetDealCount(order, ParseInt32(counts[itemIndex]));

                                            TaobaoTradeSync.DeliveryFormFilter.SetGoodsAmount(trade, global::App.Orders.TradeFieldAccessors.GetGoodsAmount(trade) + GetDealCount(order));
                                            orders.Add(order);
                                        }
                                    }
                                    else if (DeliveryBillSettingViewModel.StringEquals(templateName, BoxValue(234320)))
                                    {
                                        // Under BoxValue(234320), the sku text supplies the rest.
                                        // The sell code is the capture of regex BoxValue(338150)
                                        // in the sku, the count is the capture of BoxValue(338190)
                                        // searched right to left, and the price is set to 0.
                                        string[] skus = null;
                                        string[] titles = null;

                                        if (columns.GoodsTitle > 0)
                                            titles = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.GoodsTitle], new char[] { '|' });

                                        if (columns.Sku > 0)
                                            skus = (string[])StringOperations.TextHelpers.SplitByChars(values[columns.Sku], new char[] { '|' });

                                        if (titles != null)
                                        {
                                            for (int itemIndex = 0; itemIndex < titles.Length; itemIndex++)
                                            {
                                                OrderInfo order = new OrderInfo();
                                                OrderFulfillment.TradeSyncViewModel.SetItemName(order, GetValueWithFlag(titles[itemIndex], 255, true));
                                                OrderFulfillment.TradeSyncViewModel.SetOriginalName(order, GetItemName(order));

                                                // A title without a matching sku entry is skipped
                                                // entirely, so no order is added for it.
                                                if (skus == null || skus.Length <= itemIndex)
                                                    continue;

                                                string orderKey = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatTwoStrings(GetItemName(order), skus[itemIndex]);
                                                global::App.Orders.TradeFieldAccessors.SetOrderNo(order, ComputeMd5Hash(orderKey));

                                                string sku = skus[itemIndex];
                                                OrderFulfillment.TradeSyncViewModel.SetStockAttr(order, GetValueWithFlag(sku, 255, true));
                                                OrderFulfillment.TradeSyncViewModel.SetSellCode(order, StringOperations.TextHelpers.GetCaptureValue(MatchRegex(sku, BoxValue(338150))));

                                                string count = (string)StringOperations.TextHelpers.GetCaptureValue(MatchRegexWithOptions(sku, BoxValue(338190), RegexOptions.RightToLeft));
                                                OrderFulfillment.TradeSyncViewModel.SetDealCount(order, PrintDlyAndInvoiceViewModel.ParseInt(count));

                                                TaobaoTradeSync.DeliveryFormFilter.SetGoodsAmount(trade, global::App.Orders.TradeFieldAccessors.GetGoodsAmount(trade) + GetDealCount(order));
                                                OrderFulfillment.TradeSyncViewModel.SetDealPrice(order, 0d);
                                                orders.Add(order);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other template gives one order per CSV line, as in
                                        // the Excel branch, and empty price or count cells become
                                        // 0. This branch does not add to the trade's goods amount.
                                        OrderInfo order = new OrderInfo();

                                        if (columns.GoodsTitle >= 0)
                                        {
                                            OrderFulfillment.TradeSyncViewModel.SetItemName(order, GetValueWithFlag(values[columns.GoodsTitle], 255, true));
                                            OrderFulfillment.TradeSyncViewModel.SetOriginalName(order, GetItemName(order));

                                            string orderKey = GetItemName(order);
                                            if (columns.Sku >= 0)
                                                orderKey = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatTwoStrings(GetItemName(order), values[columns.Sku]);
                                            global::App.Orders.TradeFieldAccessors.SetOrderNo(order, ComputeMd5Hash(orderKey));
                                        }

                                        if (columns.SellCode >= 0)
                                            OrderFulfillment.TradeSyncViewModel.SetSellCode(order, GetValueWithFlag(values[columns.SellCode], 50, true));

                                        if (columns.Sku >= 0)
                                            OrderFulfillment.TradeSyncViewModel.SetStockAttr(order, GetValueWithFlag(values[columns.Sku], 255, true));

                                        if (columns.DealPrice >= 0)
                                            OrderFulfillment.TradeSyncViewModel.SetDealPrice(order, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.DealPrice]) ? 0d : SearchTradeForTradeNoViewModel.ParseDouble(values[columns.DealPrice]));

                                        if (columns.DealCount >= 0)
                                            OrderFulfillment.TradeSyncViewModel.SetDealCount(order, TaobaoTradeSync.DeliveryFormFilter.IsEmptyString(values[columns.DealCount]) ? 0 : ParseInt32(values[columns.DealCount]));

                                        orders.Add(order);
                                    }

                                    Owner.ProgressBarValue += 1;
                                    Owner.SetStatus(FormatThreeArgs(BoxValue(232836), tradeIndex, GetSetCount(tradeKeys)));
                                    tradeIndex++;
                                }
                                catch (Exception ex)
                                {
                                    string message = (string)FormatThreeArgs(BoxValue(232868), tradeIndex, GetExceptionMessage(ex));
                                    ShowMessageBoxWithOwner(LoadMainWindowData(), message, BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    Owner.SetStatus(message);
                                    Owner.UpdateImportState(0);
                                    return;
                                }
                            }
                            // The reader is closed only after a complete pass. Early returns rely
                            // on the finally below to dispose the stream.
                            CloseReader(reader);
                        }

                        // Flushes the last trade, which no later trade number could flush, under
                        // the same skip-if-present rule. It also takes one more progress step.
                        if (trade != null)
                        {
                            trade.Orders = orders;

                            var ttf = Owner.TradeList.FirstOrDefault(p => p.TradeNo == trade.TradeNo);
                            if (ttf == null)
                                Owner.TradeList.Add(trade);

                            Owner.ProgressBarValue += 1;
                            // The final status is given the key count twice and the number of
                            // trades now in Owner.TradeList.
                            Owner.SetStatus(FormatFourArgs(BoxValue(232908), GetSetCount(tradeKeys), GetSetCount(tradeKeys), GetTradeInfoCount(Owner.TradeList)));
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns from both
                        // passes.
                        if (stream != null)
                            PrintDlyAndInvoiceViewModel.DisposeObject(stream);
                    }

                    // On normal completion the import state goes back to 0, like every other exit
                    // path.
                    Owner.UpdateImportState(0);
                }
                catch (Exception ex)
                {
                    // Catches failures outside the inner handlers, such as FileStream failing to
                    // open Owner.FilePath, and shows only the exception message with a Hand icon.
                    ShowMessageBoxWithOwner(LoadMainWindowData(), GetExceptionMessage(ex), BoxValue(110746), MessageBoxButton.OK, MessageBoxImage.Hand);
                    Owner.UpdateImportState(0);
                }
            }
        }
    }
}
