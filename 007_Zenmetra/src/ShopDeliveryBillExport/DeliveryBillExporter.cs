/*
 * Builds an Excel 97-2003 (HSSF) workbook of delivery bills from trade lists grouped by shop, with
 * one sheet for each shop. ExportToFile walks the shop dictionary and builds a typed delivery data
 * set for each shop. BuildDeliveryOrders then merges that set's bills for each buyer into
 * DeliveryOrder objects, putting aggregated totals and shop and sender text on the first bill row.
 * Each order is laid out as a block of title, header, item-table and footer rows. The writers
 * share the current sheet, the row and cell scratch fields and the rowIndex cursor, and each
 * writer moves the cursor past the rows it fills. Cell styles are created once in the constructor
 * and reused, and the workbook is written to the target path after each shop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using DeliveryOrders;

namespace ShopDeliveryBillExport
{
    /// <summary>
    /// The writer methods mutate shared instance fields (sheet, currentRow, currentCell, rowIndex),
    /// so two exports running at once on one instance would interleave their rows. Construct it
    /// with the trades, then call ExportToFile.
    /// </summary>
    internal class DeliveryBillExporter
    {
        /// <summary>
        /// Holds a Zenmetra.BLL.AppConfig typed as object; it is cast back where it is used.
        /// </summary>
        private readonly object appConfig;

        /// <summary>
        /// Keys are shop IDs as text, and ExportToFile parses each with Convert.ToInt32, so they
        /// must be integral numbers. Each value holds the trades that go onto that shop's sheet.
        /// </summary>
        private readonly Dictionary<string, List<Zenmetra.Models.TradeInfo>> tradesByShop;

        /// <summary>
        /// Rebuilt for each shop: it is cleared, filled by BuildDeliveryOrders with one entry per
        /// buyer row, and read by ExportToFile straight afterwards.
        /// </summary>
        private readonly List<DeliveryOrder> deliveryOrders;

        /// <summary>
        /// The one HSSFWorkbook that owns every sheet, style and font. It must exist before any
        /// style is made, because CreateCellStyle and CreateFont cast this field.
        /// </summary>
        private object workbook;

        /// <summary>
        /// Document summary property set attached to the workbook by SetDocumentInfo.
        /// </summary>
        private object documentSummary;

        /// <summary>
        /// Summary information property set (creation time, author, subject) attached by
        /// SetDocumentInfo.
        /// </summary>
        private object summaryInfo;

        /// <summary>
        /// Scratch reference to the row being filled. Each writer overwrites it, so it carries no
        /// meaning between calls.
        /// </summary>
        private object currentRow;

        /// <summary>
        /// Scratch reference to the cell being filled. It is overwritten on every cell write.
        /// </summary>
        private object currentCell;

        /// <summary>
        /// Thin-bordered, wrapping style with no explicit alignment, used for the text columns of
        /// item rows.
        /// </summary>
        private object defaultStyle;

        /// <summary>
        /// Bordered, centred style used for the item-table header and the first cell of the totals
        /// row.
        /// </summary>
        private object centerStyle;

        /// <summary>
        /// Bordered style aligned left.
        /// </summary>
        private object leftStyle;

        /// <summary>
        /// Bordered, right-aligned style used for numeric item cells, the totals and the footer
        /// summary line.
        /// </summary>
        private object rightStyle;

        /// <summary>
        /// Centred style with a large font, used only by WriteTitleRow.
        /// </summary>
        private object titleStyle;

        /// <summary>
        /// Sheet of the shop being exported. It is replaced at the start of each shop iteration,
        /// and every writer targets it.
        /// </summary>
        private object sheet;

        /// <summary>
        /// Zero-based index of the next free row on the current sheet. It is reset to 0 for each
        /// sheet, and each writer advances it by the number of rows it creates.
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// Warmup runs before any other work. The fields are reset to defaults and then assigned.
        /// The styles are created only after the workbook exists, because style creation goes
        /// through it. The three bordered styles are passed the same resource keys that
        /// CreateBorderedStyle compares against, which is how each one gets its alignment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DeliveryBillExporter(Dictionary<string, List<Zenmetra.Models.TradeInfo>> trades)
        {
            Startup.Initializer.Warmup();
            this.appConfig = new Zenmetra.BLL.AppConfig();
            this.tradesByShop = null;
            this.deliveryOrders = new List<DeliveryOrder>();
            this.workbook = null;
            this.documentSummary = null;
            this.summaryInfo = null;
            this.currentRow = null;
            this.currentCell = null;
            this.defaultStyle = null;
            this.centerStyle = null;
            this.leftStyle = null;
            this.rightStyle = null;
            this.titleStyle = null;
            this.sheet = null;
            this.rowIndex = 0;
            // Stores the caller's dictionary reference itself, so changes the caller makes before
            // ExportToFile are seen by the export.
            this.tradesByShop = trades;
            this.workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            // The five styles are shared by all cells of all sheets, so the workbook's style count
            // does not grow with the amount of data.
            this.defaultStyle = this.CreateDefaultStyle();
            this.centerStyle = this.CreateBorderedStyle(Resources2.ResourceLookup.GetString2(17220));
            this.leftStyle = this.CreateBorderedStyle(Resources2.ResourceLookup.GetString2(17208));
            this.rightStyle = this.CreateBorderedStyle(Resources2.ResourceLookup.GetString2(17236));
            this.titleStyle = this.CreateTitleStyle();
        }

        /// <summary>
        /// Turns the buyer rows of a data set into DeliveryOrder entries. For each buyer it selects
        /// the matching bills, copies them and their items into a private data set, and stamps one
        /// shared delivery number on them. It then writes the summed counts and amounts and the
        /// shop and sender text into the first copied bill, numbers the items from 1, and hands
        /// both tables to the order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildDeliveryOrders(Zenmetra.DeliveryDataSet source, Zenmetra.Models.ShopInfo shop)
        {
            // Returns without touching deliveryOrders when there is no data set or no buyer rows.
            // ExportToFile has already cleared the list, so that shop's sheet stays empty.
            if (source == null || GetRowCount(GetRows(GetDeliveryBuyers(source))) <= 0)
            {
                return;
            }

            ((Zenmetra.BLL.AppConfig)this.appConfig).GetModelList(null);

            // Cleared here as well, so a direct call never mixes orders from an earlier shop into
            // this one.
            ClearBuyerGroups(this.deliveryOrders);

            // Shop-level bill title from the shop's configuration. The resource default replaces
            // it when the value is null or empty; text of only whitespace is kept as it is.
            string billTitle = (string)GetShopProperty(GetResourceText(74322), shop);

            if (IsNullOrBlank(billTitle))
            {
                billTitle = (string)GetResourceText(74352);
            }

            // Custom footer text, with the same fallback rule as the title.
            string customText = (string)GetShopProperty(GetResourceText(74362), shop);

            if (IsNullOrBlank(customText))
            {
                customText = (string)GetResourceText(74390);
            }

            // The buyer count is read again on each pass. The buyer table is not changed inside
            // the loop, so the count stays fixed.
            for (int buyerIndex = 0; buyerIndex < GetRowCount(GetRows(GetDeliveryBuyers(source))); buyerIndex++)
            {
                DeliveryOrder order = new DeliveryOrder();

                string buyerKey = (string)GetBuyerId(GetBuyerAt(GetDeliveryBuyers(source), buyerIndex));

                string shipAddress = (string)GetBuyerShipAddress(GetBuyerAt(GetDeliveryBuyers(source), buyerIndex));

                string shipName = (string)GetBuyerShipName(GetBuyerAt(GetDeliveryBuyers(source), buyerIndex));

                // The order number is the text starting one character after the last match of the
                // separator resource. If the separator is one character s, ID "AsB" gives orderNo
                // "B" and buyerKey "A". The ID must contain the separator: without it orderNo
                // becomes the whole ID and the next line passes length -1 to Substring, which
                // throws.
                string orderNo = (string)SubstringFrom(buyerKey, FindLastIndexOfText(buyerKey, GetResourceText(74466)) + 1);

                buyerKey = (string)SubstringRange(buyerKey, 0, FindLastIndexOfText(buyerKey, GetResourceText(74466)));

                // The group key is the tail of the ship name after its last separator. When that
                // tail is empty or contains the marker resource text, the default group resource
                // is used instead, which sends the bill lookup below to the order-number branch.
                string groupKey = (string)SubstringFrom(shipName, FindLastIndexOfText(shipName, GetResourceText(74466)) + 1);

                if (IsNullOrBlank(groupKey) || ContainsText(groupKey, GetResourceText(74472)))
                {
                    groupKey = (string)GetResourceText(19572);
                }

                // Uses the first separator, not the last, so ship name "NsGsH" becomes "N" while
                // the group key above was "H". The ship name must contain the separator, or the
                // length here is -1.
                shipName = (string)SubstringRange(shipName, 0, IndexOfText(shipName, GetResourceText(74466)));

                SetBuyerId(order, buyerKey);

                SetBuyerAddress(order, shipAddress);

                SetBuyerName(order, shipName);

                // A fresh data set for each buyer holds copies of only this buyer's bills and
                // items. Those copied tables become the order's own tables.
                Zenmetra.DeliveryDataSet buyerData = new Zenmetra.DeliveryDataSet();

                Zenmetra.DeliveryDataSet.DeliveryBillRow[] billRows;

                // With a real group key, every bill carrying that key is merged into one order.
                // Otherwise only the bills for this buyer's own order number are selected, using
                // the same filter prefix as the item query further down.
                if (!TextEquals(groupKey, GetResourceText(19572)))
                {
                    billRows = (Zenmetra.DeliveryDataSet.DeliveryBillRow[])SelectRows(GetDeliveryBills(source), JoinThreeText(GetResourceText(74520), groupKey, GetResourceText(74514)));
                }
                else
                {
                    billRows = (Zenmetra.DeliveryDataSet.DeliveryBillRow[])SelectRows(GetDeliveryBills(source), JoinThreeText(GetResourceText(74492), orderNo, GetResourceText(74514)));
                }

                List<string> orderNos = new List<string>();

                // The first selected bill's delivery number, when it is not empty, is stamped onto
                // every selected bill, so the merged bills share one number.
                string deliveryNo = "";

                if (billRows.Length > 0 && IsNotEqualText(GetDeliveryNo(billRows[0]), ""))
                {
                    deliveryNo = (string)GetDeliveryNo(billRows[0]);
                }

                int itemsCount = 0;

                decimal freightFee = 0, discount = 0, totalPrice = 0;

                string sellerMemo = string.Empty;

                for (int billIndex = 0; billIndex < billRows.Length; billIndex++)
                {
                    Zenmetra.DeliveryDataSet.DeliveryBillRow billRow = billRows[billIndex];

                    // Written on the source row before it is copied, so the source data set's bill
                    // rows change as well.
                    SetDeliveryNo(billRow, deliveryNo);

                    // ImportRow copies the row's values into buyerData's bill table. The amounts
                    // are summed from the source row just after.
                    ImportBillRow(GetDeliveryBills(buyerData), billRow);

                    orderNos.Add((string)GetOrderNo(billRow));

                    // Freight, discount and price are summed as decimals across all merged bills.
                    // Bills of 10.5 and 4.5 give 15.0.
                    freightFee = AddAmounts(freightFee, GetTotalFreightFee(billRow));

                    discount = AddAmounts(discount, GetTotalDiscount(billRow));

                    totalPrice = AddAmounts(totalPrice, GetTotalPrice(billRow));

                    // The first non-empty memo is taken as it is, and each later non-empty memo is
                    // appended after the separator resource. Memos "a", "" and "b" end as "a",
                    // separator, "b"; memos "" and "x" end as "x".
                    sellerMemo = (string)JoinText(sellerMemo, IsNullOrBlank(sellerMemo) ? GetSellerMemo(billRow) : IsNullOrBlank(GetSellerMemo(billRow)) ? "" : JoinText(GetResourceText(74548), GetSellerMemo(billRow)));

                    // Items of this bill, filtered by its order number and ordered by the sort
                    // resource. They are copied to buyerData bill by bill, which sets the order
                    // later used for serial numbers.
                    DataRow[] itemRows = (DataRow[])SelectSortedRows(GetDeliveryItems(source), JoinThreeText(GetResourceText(74492), GetOrderNo(billRow), GetResourceText(74514)), GetResourceText(74554));

                    for (int itemIndex = 0; itemIndex < itemRows.Length; itemIndex++)
                    {
                        Zenmetra.DeliveryDataSet.DeliveryItemsRow itemRow = (Zenmetra.DeliveryDataSet.DeliveryItemsRow)itemRows[itemIndex];

                        ImportBillRow(GetDeliveryItems(buyerData), itemRow);

                        // Counts units (BuyNum), not item rows: two items with BuyNum 2 and 3 give
                        // 5.
                        itemsCount += GetBuyNum(itemRow);
                    }
                }

                // When no bill matched, this block is skipped and the order has an empty bill
                // table. ExportToFile reads row 0 of each order's bill table, so it needs at least
                // one bill per order.
                if (GetBillCount(GetDeliveryBills(buyerData)) > 0)
                {
                    object firstBill = GetBillAt(GetDeliveryBills(buyerData), 0);

                    // OrderNos becomes the prefix resource followed by every order number joined
                    // with the separator. Orders A and B give prefix, "A", separator, "B".
                    SetOrderNos(firstBill, JoinText(GetResourceText(74616), JoinStrings(GetResourceText(74548), ToStringArray(orderNos))));

                    // The merged totals overwrite the first bill's own values. The other copied
                    // bills keep theirs, and the writers read only row 0.
                    SetItemsCount(firstBill, itemsCount);

                    SetTotalFreightFee(firstBill, freightFee);

                    SetTotalDiscount(firstBill, discount);

                    SetTotalPrice(firstBill, totalPrice);

                    // The memo is prefixed with its label even when empty, so the header line
                    // always shows the label.
                    SetSellerMemo(firstBill, JoinText(GetResourceText(74630), IsNullOrBlank(sellerMemo) ? "" : sellerMemo));

                    // PrintCode must take the raw delivery number before the next line prefixes
                    // DeliveryNo. In the other order PrintCode would carry the prefix.
                    SetPrintCode(firstBill, GetDeliveryNo(firstBill));

                    SetDeliveryNo(firstBill, JoinText(GetResourceText(74644), GetDeliveryNo(firstBill)));

                    SetBillTitle(firstBill, billTitle);

                    SetCustomText1(firstBill, customText);

                    // The shop name and URL stay empty when the shop has none, so the footer cells
                    // stay blank instead of showing a lone label.
                    SetBillShopName(firstBill, IsNullOrBlank(GetShopName(shop)) ? "" : JoinText(GetResourceText(74658), GetShopName(shop)));

                    SetBillShopUrl(firstBill, IsNullOrBlank(GetShopUrl(shop)) ? "" : JoinText(GetResourceText(74668), GetShopUrl(shop)));

                    // Seller name, mobile and phone get their label even when the shop value is
                    // null or empty.
                    SetSellerName(firstBill, JoinText(GetResourceText(74682), IsNullOrBlank(GetSenderName(shop)) ? "" : GetSenderName(shop)));

                    SetSellerMobile(firstBill, JoinText(GetResourceText(74696), IsNullOrBlank(GetSenderMobile(shop)) ? "" : GetSenderMobile(shop)));

                    SetSellerPhone(firstBill, JoinText(GetResourceText(74706), IsNullOrBlank(GetSenderPhone(shop)) ? "" : GetSenderPhone(shop)));

                    // Seller address is the label plus the format resource filled with state,
                    // city, district and street address, in that argument order.
                    SetSellerAddress(firstBill, JoinText(GetResourceText(74716), FormatText(GetResourceText(74726), new object[] { GetShopState(shop), GetShopCity(shop), GetShopDistrict(shop), GetShopAddress(shop) })));
                }

                // Items are numbered 1, 2, 3 in the order they were imported: bill by bill, and
                // within a bill in the sort order used above.
                int itemSerial = 1;

                System.Collections.IEnumerator items = (System.Collections.IEnumerator)GetItemEnumerator(GetDeliveryItems(buyerData));

                // try/finally disposes the enumerator when it is disposable, the same cleanup a
                // foreach loop performs.
                try
                {
                    while (MoveNextItem(items))
                    {
                        Zenmetra.DeliveryDataSet.DeliveryItemsRow item = (Zenmetra.DeliveryDataSet.DeliveryItemsRow)GetCurrentItem(items);

                        SetItemSerial(item, itemSerial++);
                    }
                }
                finally
                {
                    System.IDisposable disposable = items as System.IDisposable;

                    if (disposable != null)
                    {
                        DisposeResource(disposable);
                    }
                }

                // The order receives buyerData's item and bill tables, which now carry the serials
                // and merged totals.
                AddItemsToBuyer(order, GetDeliveryItems(buyerData));

                AddBillsToBuyer(order, GetDeliveryBills(buyerData));

                this.deliveryOrders.Add(order);
            }
        }

        /// <summary>
        /// Writes one sheet for each dictionary entry and saves the workbook to filePath. For each
        /// shop it looks up the shop record, creates and sets up a sheet, builds the data set and
        /// the merged orders, then writes each order as a block and rewrites the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExportToFile(string filePath)
        {
            // Document metadata is attached once per call, before any sheet is created.
            this.SetDocumentInfo();

            foreach (KeyValuePair<string, List<Zenmetra.Models.TradeInfo>> entry in this.tradesByShop)
            {
                string shopKey = entry.Key;

                // Convert.ToInt32 throws FormatException for a key that is not integral text.
                int shopId = ParseShopId(shopKey);

                // The shop collection is loaded again for each entry, and the shop is found by its
                // numeric ID.
                Zenmetra.Models.ShopInfo shop = (Zenmetra.Models.ShopInfo)GetShopInfo(GetLoginInfos(), shopId);

                // Sheet name comes from the header format resource filled with the shop's type and
                // ident.
                this.sheet = CreateSheet(this.workbook, FormatHeaderText(GetResourceText(74754), GetShopType(shop), GetShopIdent(shop)));

                // Each new sheet starts at row 0. Print settings are per sheet, so they are
                // applied to every new sheet.
                this.rowIndex = 0;

                this.SetupSheetPrint();

                Zenmetra.DeliveryDataSet dataSet = DeliveryBills.DeliveryBillBuilder.BuildDeliveryDataSet(entry.Value, shop);

                // Cleared before building so orders from the previous shop never reach this sheet.
                ClearBuyerGroups(this.deliveryOrders);

                this.BuildDeliveryOrders(dataSet, shop);

                // Block height per order: a title (1), header (5), item table (header, items,
                // totals) and footer (4, or 5 with a seller address), then 2 gap rows. An order
                // with a title, 3 items and an address uses 1+5+5+5+2 = 18 rows.
                for (int orderIndex = 0; orderIndex < GetBuyerGroupCount(this.deliveryOrders); orderIndex++)
                {
                    // The title is read from the first bill row. The block is skipped, and no row
                    // is used, when the title is empty.
                    if (!IsNullOrBlank(GetBillTitle(GetBillAt(GetBillTable(this.deliveryOrders[orderIndex]), 0))))
                    {
                        // Last column 5 makes the title span columns 0–5, the same width as the
                        // item table.
                        this.WriteTitleRow(this.rowIndex, 5, (string)GetBillTitle(GetBillAt(GetBillTable(this.deliveryOrders[orderIndex]), 0)));

                        this.rowIndex++;
                    }

                    this.WriteBillHeader((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)GetBillTable(this.deliveryOrders[orderIndex]));

                    this.WriteItemsTable((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)GetBillTable(this.deliveryOrders[orderIndex]), (Zenmetra.DeliveryDataSet.DeliveryItemsDataTable)GetItemTable(this.deliveryOrders[orderIndex]));

                    this.WriteBillFooter((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)GetBillTable(this.deliveryOrders[orderIndex]), (Zenmetra.DeliveryDataSet.DeliveryItemsDataTable)GetItemTable(this.deliveryOrders[orderIndex]));

                    // Moving past two unused rows leaves two blank rows between order blocks.
                    this.rowIndex += 2;
                }

                // FileMode.Create truncates and rewrites the file after each shop, so after the
                // last shop it holds every sheet. An empty dictionary writes no file.
                using (System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    WriteWorkbook(this.workbook, stream);
                }
            }
        }

        /// <summary>
        /// The text goes into the row at rowIndex while the merge uses titleRow. ExportToFile
        /// passes rowIndex for both, so they coincide. The cursor is not advanced here; the caller
        /// does that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteTitleRow(int titleRow, int lastColumn, string title)
        {
            this.currentCell = CreateCell(CreateRow(this.sheet, this.rowIndex), 0);

            // CellRangeAddress takes the first row, last row, first column and last column, in that order.
            AddMergedRegion(this.sheet, new NPOI.SS.Util.CellRangeAddress(titleRow, titleRow, 0, lastColumn));

            SetCellText(this.currentCell, title);

            SetCellStyle(this.currentCell, this.titleStyle);
        }

        /// <summary>
        /// Style-less variant: passes null, so the cell keeps the workbook's default style.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMergedCell(NPOI.HSSF.UserModel.HSSFRow row, int column, int regionRow, int firstColumn, int lastColumn, string text)
        {
            this.WriteMergedCell(row, column, regionRow, firstColumn, lastColumn, text, null);
        }

        /// <summary>
        /// Creates the cell at column, merges row regionRow across firstColumn..lastColumn, and
        /// writes the text. Callers pass column equal to firstColumn so the text sits in the
        /// region's top-left cell, the one a merged region shows. Spans of one column, such as
        /// 2..2, are passed too. The style is applied only when one is given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMergedCell(NPOI.HSSF.UserModel.HSSFRow row, int column, int regionRow, int firstColumn, int lastColumn, string text, NPOI.HSSF.UserModel.HSSFCellStyle style)
        {
            this.currentCell = CreateCell(row, column);

            AddMergedRegion(this.sheet, new NPOI.SS.Util.CellRangeAddress(regionRow, regionRow, firstColumn, lastColumn));

            SetCellText(this.currentCell, text);

            if (style != null)
            {
                SetCellStyle(this.currentCell, style);
            }
        }

        /// <summary>
        /// Writes five rows from the first bill row and moves rowIndex forward by five. Row 1:
        /// delivery number (columns 0–1), buyer ID (2), date line (3–5). Row 2: ship name (0–1),
        /// buyer phone (2–5). Rows 3–5 span all six columns: ship address, seller memo and order
        /// numbers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteBillHeader(Zenmetra.DeliveryDataSet.DeliveryBillDataTable bills)
        {
            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 1, (string)GetDeliveryNo(GetBillAt(bills, 0)));

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 2, this.rowIndex, 2, 2, (string)GetBillBuyerId(GetBillAt(bills, 0)));

            // The date is the day of export from DateTime.Now in the current culture's short
            // format, not a bill field.
            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 3, this.rowIndex, 3, 5, (string)JoinText(GetResourceText(74780), GetNow().ToShortDateString()));

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 1, (string)GetBillShipName(GetBillAt(bills, 0)));

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 2, this.rowIndex, 2, 5, (string)GetBuyerTel(GetBillAt(bills, 0)));

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 5, (string)GetBillShipAddress(GetBillAt(bills, 0)));

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 5, (string)GetSellerMemo(GetBillAt(bills, 0)));

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 5, (string)GetOrderNos(GetBillAt(bills, 0)));

            this.rowIndex++;
        }

        /// <summary>
        /// Writes a header row, one row per item and a totals row, so it uses item count + 2 rows.
        /// Quantities are summed while the rows are written, but the totals row's price comes from
        /// the merged bill, not from the item column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteItemsTable(Zenmetra.DeliveryDataSet.DeliveryBillDataTable bills, Zenmetra.DeliveryDataSet.DeliveryItemsDataTable items)
        {
            // Declared outside the loops, so a column with no switch case keeps the style set for
            // the previous column.
            NPOI.HSSF.UserModel.HSSFCellStyle style = null;

            string text;

            int quantityTotal;

            double amount;

            decimal totalPrice;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            // Header row: six column captions from resources, all centred.
            for (int column = 0; column < 6; column++)
            {
                this.currentCell = CreateCell(this.currentRow, column);

                switch (column)
                {
                    case 0:
                        SetCellText(this.currentCell, GetResourceText(74794));
                        break;
                    case 1:
                        SetCellText(this.currentCell, GetResourceText(72452));
                        // Column widths are in 1/256 of a character: 3840 is 15 characters. They
                        // are set on the sheet, so each later order on the same sheet sets the
                        // same values again.
                        SetColumnWidth(this.sheet, 1, 3840);
                        break;
                    case 2:
                        SetCellText(this.currentCell, GetResourceText(74802));
                        // 255 * 256 is a width of 255 characters, the largest column width the
                        // HSSF format accepts.
                        SetColumnWidth(this.sheet, 2, 255 * 256);
                        break;
                    case 3:
                        SetCellText(this.currentCell, GetResourceText(74280));
                        break;
                    case 4:
                        SetCellText(this.currentCell, GetResourceText(74814));
                        break;
                    case 5:
                        SetCellText(this.currentCell, GetResourceText(74822));
                        break;
                }

                SetCellStyle(this.currentCell, this.centerStyle);
            }

            this.rowIndex++;

            text = string.Empty;

            quantityTotal = 0;

            // One sheet row per item row, in table order.
            for (int rowNumber = 0; rowNumber < GetRowCount(GetRows(items)); rowNumber++)
            {
                this.currentRow = CreateRow(this.sheet, this.rowIndex);

                for (int column = 0; column < 6; column++)
                {
                    // Cleared for each cell so no value leaks into the next column.
                    text = string.Empty;

                    this.currentCell = CreateCell(this.currentRow, column);

                    switch (column)
                    {
                        case 0:
                            text = GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30216)).ToString();
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.centerStyle;
                            break;
                        case 1:
                            text = GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30266)).ToString();
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.defaultStyle;
                            break;
                        case 2:
                            // Three item fields joined with no separator between them. The third
                            // is read through the typed indexer at the same index, which addresses
                            // the same row as Rows[rowNumber].
                            text = (string)JoinThreeText(GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30288)).ToString(), GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30350)).ToString(), GetRowValue(GetItemAt(items, rowNumber), GetResourceText(30474)).ToString());
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.defaultStyle;
                            break;
                        case 3:
                            text = GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30520)).ToString();
                            // Quantity text is parsed with Convert.ToInt32 and added up:
                            // quantities 2 and 3 give 5 in the totals row. Text that is not
                            // integral throws.
                            quantityTotal += ParseShopId(GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30520)).ToString());
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle;
                            break;
                        case 4:
                            text = GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30378)).ToString();
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle;
                            amount = ParseDouble(text);
                            text = amount.ToString((string)GetResourceText(74830));
                            break;
                        case 5:
                            text = GetRowValue(GetRowAt(GetRows(items), rowNumber), GetResourceText(30450)).ToString();
                            style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle;
                            amount = ParseDouble(text);
                            text = amount.ToString((string)GetResourceText(74830));
                            break;
                    }

                    SetCellText(this.currentCell, text);

                    SetCellStyle(this.currentCell, style);
                }

                this.rowIndex++;
            }

            // Totals row: a label under column 0, the summed quantity under column 3 and the bill
            // total under column 5.
            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            for (int column = 0; column < 6; column++)
            {
                text = string.Empty;

                this.currentCell = CreateCell(this.currentRow, column);

                // Columns 1, 2 and 4 hit no case. They get empty text and the carried-over style:
                // centerStyle from column 0 for columns 1 and 2, rightStyle from column 3 for
                // column 4.
                switch (column)
                {
                    case 0:
                        text = (string)GetResourceText(74838);
                        style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.centerStyle;
                        break;
                    case 3:
                        text = quantityTotal.ToString();
                        style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle;
                        break;
                    case 5:
                        // Taken from the merged first bill that BuildDeliveryOrders summed. The
                        // decimal goes through a string and a double only so it can use the shared
                        // format.
                        totalPrice = GetTotalPrice(GetBillAt(bills, 0));
                        text = totalPrice.ToString();
                        style = (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle;
                        amount = ParseDouble(text);
                        text = amount.ToString((string)GetResourceText(74830));
                        break;
                }

                SetCellText(this.currentCell, text);

                SetCellStyle(this.currentCell, style);
            }

            this.rowIndex++;
        }

        /// <summary>
        /// Writes the summary line and the seller, shop, carrier and custom rows from the first
        /// bill row. It uses four rows, or five when a seller address is present, and moves
        /// rowIndex by the same number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteBillFooter(Zenmetra.DeliveryDataSet.DeliveryBillDataTable bills, Zenmetra.DeliveryDataSet.DeliveryItemsDataTable items)
        {
            string summary = string.Empty;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            // Eight parts alternating label and value: items count, freight, discount and total
            // price.
            object[] parts = new object[8];

            parts[0] = GetResourceText(74844);

            parts[1] = GetItemsCount(GetBillAt(bills, 0));

            parts[2] = GetResourceText(74858);

            // The amounts are converted from decimal to double so the numeric format resource can
            // be applied.
            parts[3] = ToDouble(GetTotalFreightFee(GetBillAt(bills, 0))).ToString((string)GetResourceText(74830));

            parts[4] = GetResourceText(74884);

            parts[5] = ToDouble(GetTotalDiscount(GetBillAt(bills, 0))).ToString((string)GetResourceText(74830));

            parts[6] = GetResourceText(74910);

            parts[7] = ToDouble(GetTotalPrice(GetBillAt(bills, 0))).ToString((string)GetResourceText(74830));

            // string.Concat over an object array calls ToString on each part, and null parts add
            // nothing.
            summary = (string)ConcatObjects(parts);

            // The whole summary sits right-aligned in one merged cell across columns 0–5.
            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 5, summary, (NPOI.HSSF.UserModel.HSSFCellStyle)this.rightStyle);

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 1, (string)GetSellerName(GetBillAt(bills, 0)));

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 2, this.rowIndex, 2, 2, (string)GetSellerId(GetBillAt(bills, 0)));

            // Mobile and phone are joined with a separator resource. Both were prefixed in
            // BuildDeliveryOrders, so both labels show even when the values are empty.
            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 3, this.rowIndex, 3, 5, (string)JoinThreeText(GetSellerMobile(GetBillAt(bills, 0)), GetResourceText(74936), GetSellerPhone(GetBillAt(bills, 0))));

            this.rowIndex++;

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 2, (string)GetBillShopName(GetBillAt(bills, 0)));

            // Carrier company and tracking number, joined with a separator resource. These fields
            // come from the data-set builder and are not set in this class.
            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 3, this.rowIndex, 3, 5, (string)JoinThreeText(GetDlyCompany(GetBillAt(bills, 0)), GetResourceText(23354), GetDlyNum(GetBillAt(bills, 0))));

            this.rowIndex++;

            // The seller address row is written only when the text is not null or empty, which is
            // why the footer uses four or five rows.
            if (!IsNullOrBlank(GetSellerAddress(GetBillAt(bills, 0))))
            {
                this.currentRow = CreateRow(this.sheet, this.rowIndex);

                this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 5, (string)GetSellerAddress(GetBillAt(bills, 0)));

                this.rowIndex++;
            }

            this.currentRow = CreateRow(this.sheet, this.rowIndex);

            // Custom text spans columns 0–2 and the shop URL spans columns 3–5.
            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 0, this.rowIndex, 0, 2, (string)GetCustomText1(GetBillAt(bills, 0)));

            this.WriteMergedCell((NPOI.HSSF.UserModel.HSSFRow)this.currentRow, 3, this.rowIndex, 3, 5, (string)GetBillShopUrl(GetBillAt(bills, 0)));

            this.rowIndex++;
        }

        /// <summary>
        /// Creates both HPSF property sets and attaches them to the workbook. Company and author
        /// use the same resource text, and the creation time is the moment of export.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDocumentInfo()
        {
            this.documentSummary = CreateDocumentSummary();

            SetCompany(this.documentSummary, GetResourceText(74944));

            this.summaryInfo = CreateSummaryInfo();

            ((NPOI.HPSF.SummaryInformation)this.summaryInfo).CreateDateTime = GetNow();

            SetAuthor(this.summaryInfo, GetResourceText(74944));

            SetSubject(this.summaryInfo, GetResourceText(74958));

            SetDocumentSummary(this.workbook, this.documentSummary);

            SetSummaryInfo(this.workbook, this.summaryInfo);
        }

        /// <summary>
        /// Turns on printed gridlines, enables the page setting in the print setup, and sets paper
        /// size code 9 for the current sheet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetupSheetPrint()
        {
            SetPrintGridlines(this.sheet, true);

            SetUsePage(GetPrintSetup(this.sheet), true);

            SetPaperSize(GetPrintSetup(this.sheet), 9);
        }

        /// <summary>
        /// A centred style with a new font of height 400. The unit is twentieths of a point, so the
        /// font is 20 pt. The font is added to the workbook on each call; here that happens once,
        /// from the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NPOI.HSSF.UserModel.HSSFCellStyle CreateTitleStyle()
        {
            NPOI.HSSF.UserModel.HSSFCellStyle style = (NPOI.HSSF.UserModel.HSSFCellStyle)CreateCellStyle(this.workbook);

            SetAlignment(style, NPOI.SS.UserModel.HorizontalAlignment.Center);

            NPOI.HSSF.UserModel.HSSFFont font = (NPOI.HSSF.UserModel.HSSFFont)CreateFont(this.workbook);

            SetFontHeight(font, 400);

            SetFont(style, font);

            return style;
        }

        /// <summary>
        /// Thin borders on all four sides and wrapped text. The alignment is chosen by comparing
        /// the argument with the three resource keys the constructor uses. Any other value,
        /// including "", leaves the workbook's default alignment. The argument must not be null,
        /// since TextEquals calls Equals on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NPOI.HSSF.UserModel.HSSFCellStyle CreateBorderedStyle(string alignment)
        {
            NPOI.HSSF.UserModel.HSSFCellStyle style = (NPOI.HSSF.UserModel.HSSFCellStyle)CreateCellStyle(this.workbook);

            SetBorderBottom(style, NPOI.SS.UserModel.BorderStyle.Thin);

            SetBorderLeft(style, NPOI.SS.UserModel.BorderStyle.Thin);

            SetBorderRight(style, NPOI.SS.UserModel.BorderStyle.Thin);

            SetBorderTop(style, NPOI.SS.UserModel.BorderStyle.Thin);

            SetWrapText(style, true);

            if (TextEquals(alignment, GetResourceText(17220)))
            {
                SetAlignment(style, NPOI.SS.UserModel.HorizontalAlignment.Center);
            }

            if (TextEquals(alignment, GetResourceText(17208)))
            {
                SetAlignment(style, NPOI.SS.UserModel.HorizontalAlignment.Left);
            }

            if (TextEquals(alignment, GetResourceText(17236)))
            {
                SetAlignment(style, NPOI.SS.UserModel.HorizontalAlignment.Right);
            }

            return style;
        }

        /// <summary>
        /// Passing "" matches none of the alignment keys, so the result is a bordered, wrapping
        /// style with default alignment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NPOI.HSSF.UserModel.HSSFCellStyle CreateDefaultStyle()
        {
            NPOI.HSSF.UserModel.HSSFCellStyle c = this.CreateBorderedStyle("");

            return c;
        }

        /// <summary>
        /// These static accessors take and return object and cast inside, so a wrong runtime type
        /// shows up as an InvalidCastException at the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDeliveryBuyers(object c)
        {
            return ((Zenmetra.DeliveryDataSet)c).DeliveryBuyers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRows(object c)
        {
            return ((DataTable)c).Rows;
        }

        /// <summary>
        /// DataRowCollection derives from InternalDataCollectionBase, so this counts the Rows of
        /// any table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetRowCount(object c)
        {
            return ((System.Data.InternalDataCollectionBase)c).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearBuyerGroups(object c)
        {
            ((List<DeliveryOrder>)c).Clear();
        }

        /// <summary>
        /// Looks up resource text by integer key. Labels, filters, formats and separators in this
        /// class all come from here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceText(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }

        /// <summary>
        /// Reads a shop-specific configuration value by key. BuildDeliveryOrders supplies defaults
        /// when it is null or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopProperty(object c, object d)
        {
            return ConfigAccess.AppConfigHelper.GetConfigValueForShop((string)c, (Zenmetra.Models.ShopInfo)d);
        }

        /// <summary>
        /// Only null and "" count as blank; whitespace-only text is treated as present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrBlank(object c)
        {
            return string.IsNullOrEmpty((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBuyerAt(object c, int index)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBuyersDataTable)c)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBuyerId(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBuyersRow)c).BuyerId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBuyerShipAddress(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBuyersRow)c).ShipAddr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBuyerShipName(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBuyersRow)c).ShipName;
        }

        /// <summary>
        /// String.LastIndexOf(string) compares by culture and returns -1 when there is no match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindLastIndexOfText(object c, object d)
        {
            return ((string)c).LastIndexOf((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object c, int d)
        {
            return ((string)c).Substring(d);
        }

        /// <summary>
        /// The third argument is a length, not an end index. BuildDeliveryOrders starts at 0, so
        /// the length equals the separator's position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringRange(object c, int d, int e)
        {
            return ((string)c).Substring(d, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ContainsText(object c, object d)
        {
            return ((string)c).Contains((string)d);
        }

        /// <summary>
        /// Culture-sensitive String.IndexOf(string), returning the first match or -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object c, object d)
        {
            return ((string)c).IndexOf((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBuyerId(object c, object d)
        {
            ((DeliveryOrder)c).BuyerId = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBuyerAddress(object c, object d)
        {
            ((DeliveryOrder)c).BuyerAdd = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBuyerName(object c, object d)
        {
            ((DeliveryOrder)c).BuyerName = (string)d;
        }

        /// <summary>
        /// Ordinal instance Equals, so the first argument must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TextEquals(object c, object d)
        {
            return ((string)c).Equals((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDeliveryBills(object c)
        {
            return ((Zenmetra.DeliveryDataSet)c).DeliveryBill;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinThreeText(object c, object d, object e)
        {
            return string.Concat((string)c, (string)d, (string)e);
        }

        /// <summary>
        /// DataTable.Select with a filter expression built from resource text and a key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SelectRows(object c, object d)
        {
            return ((System.Data.DataTable)c).Select((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDeliveryNo(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).DeliveryNO;
        }

        /// <summary>
        /// The string inequality operator compares values ordinally and accepts nulls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNotEqualText(object c, object d)
        {
            return (string)c != (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeliveryNo(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).DeliveryNO = (string)d;
        }

        /// <summary>
        /// DataTable.ImportRow copies a row's values and state into another table. It is used for
        /// both bill and item rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ImportBillRow(object c, object d)
        {
            ((System.Data.DataTable)c).ImportRow((System.Data.DataRow)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOrderNo(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).OrderNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static decimal GetTotalFreightFee(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalFreightFee;
        }

        /// <summary>
        /// Decimal addition is always overflow-checked and throws OverflowException past the
        /// decimal range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static decimal AddAmounts(decimal c, decimal d)
        {
            return c + d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static decimal GetTotalDiscount(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalDiscount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static decimal GetTotalPrice(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalPrice;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerMemo(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerMemo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinText(object c, object d)
        {
            return string.Concat((string)c, (string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDeliveryItems(object c)
        {
            return ((Zenmetra.DeliveryDataSet)c).DeliveryItems;
        }

        /// <summary>
        /// DataTable.Select with both a filter and a sort expression.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SelectSortedRows(object c, object d, object e)
        {
            return ((System.Data.DataTable)c).Select((string)d, (string)e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBuyNum(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryItemsRow)c).BuyNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBillCount(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)c).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillAt(object c, int index)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)c)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToStringArray(object c)
        {
            return ((List<string>)c).ToArray();
        }

        /// <summary>
        /// string.Join over the collected order numbers; an empty list gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JoinStrings(object c, object d)
        {
            return string.Join((string)c, (string[])d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOrderNos(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).OrderNos = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemsCount(object c, int value)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ItemsCount = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTotalFreightFee(object c, decimal value)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalFreightFee = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTotalDiscount(object c, decimal value)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalDiscount = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTotalPrice(object c, decimal value)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).TotalPrice = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSellerMemo(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerMemo = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPrintCode(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).PrintCode = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBillTitle(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).BillTitle = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCustomText1(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).CustomText1 = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopName(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBillShopName(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShopName = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopUrl(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopUrl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBillShopUrl(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShopUrl = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSenderName(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).SenderName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSellerName(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerName = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSenderMobile(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).SenderMobile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSellerMobile(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerMobile = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSenderPhone(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).SenderPhone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSellerPhone(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerPhone = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopState(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopCity(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopCity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopDistrict(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopDistrict;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopAddress(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopAddress;
        }

        /// <summary>
        /// string.Format with an argument array. A placeholder index beyond the four seller-address
        /// values throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object c, object d)
        {
            return string.Format((string)c, (object[])d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSellerAddress(object c, object d)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerAdd = (string)d;
        }

        /// <summary>
        /// Enumerates the rows of the typed items table for serial numbering.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemEnumerator(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryItemsDataTable)c).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentItem(object c)
        {
            return ((System.Collections.IEnumerator)c).Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemSerial(object c, int value)
        {
            ((Zenmetra.DeliveryDataSet.DeliveryItemsRow)c).ItemSN = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextItem(object c)
        {
            return ((System.Collections.IEnumerator)c).MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeResource(object c)
        {
            ((System.IDisposable)c).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddItemsToBuyer(object c, object d)
        {
            ((DeliveryOrder)c).SetItemsTable((Zenmetra.DeliveryDataSet.DeliveryItemsDataTable)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddBillsToBuyer(object c, object d)
        {
            ((DeliveryOrder)c).SetBillTable((Zenmetra.DeliveryDataSet.DeliveryBillDataTable)d);
        }

        /// <summary>
        /// Convert.ToInt32(string) gives 0 for null and throws FormatException for text that is not
        /// integral. It parses both shop keys and item quantities.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseShopId(object c)
        {
            return System.Convert.ToInt32((string)c);
        }

        /// <summary>
        /// Loads the shop collection anew on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLoginInfos()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopInfo(object c, int shopId)
        {
            return ((Zenmetra.ViewModels.LoginInfoCollection)c).Get(shopId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopType(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopIdent(object c)
        {
            return ((Zenmetra.Models.ShopInfo)c).ShopIdent;
        }

        /// <summary>
        /// Formats the sheet-name resource with two arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatHeaderText(object c, object d, object e)
        {
            return string.Format((string)c, d, e);
        }

        /// <summary>
        /// Adds a new sheet to the workbook under the given name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateSheet(object c, object d)
        {
            return ((NPOI.HSSF.UserModel.HSSFWorkbook)c).CreateSheet((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillTable(object c)
        {
            return ((DeliveryOrder)c).GetBillTable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillTitle(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).BillTitle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemTable(object c)
        {
            return ((DeliveryOrder)c).GetItemsTable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBuyerGroupCount(object c)
        {
            return ((List<DeliveryOrder>)c).Count;
        }

        /// <summary>
        /// Serializes the whole workbook into the stream. The caller's using block closes the
        /// stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteWorkbook(object c, object d)
        {
            ((NPOI.POIDocument)c).Write((System.IO.Stream)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateRow(object c, int d)
        {
            return ((NPOI.HSSF.UserModel.HSSFSheet)c).CreateRow(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCell(object c, int d)
        {
            return ((NPOI.HSSF.UserModel.HSSFRow)c).CreateCell(d);
        }

        /// <summary>
        /// Returns the merged region's index; the callers ignore it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddMergedRegion(object c, object d)
        {
            return ((NPOI.HSSF.UserModel.HSSFSheet)c).AddMergedRegion((NPOI.SS.Util.CellRangeAddress)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCellText(object c, object d)
        {
            ((NPOI.HSSF.UserModel.HSSFCell)c).SetCellValue((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCellStyle(object c, object d)
        {
            ((NPOI.HSSF.UserModel.HSSFCell)c).CellStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillBuyerId(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).BuyerId;
        }

        /// <summary>
        /// Local time, used for the header date line and the document creation time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            return System.DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillShipName(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShipName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBuyerTel(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).BuyerTel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillShipAddress(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShipAddr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOrderNos(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).OrderNos;
        }

        /// <summary>
        /// Width is given in 1/256 of a character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetColumnWidth(object c, int d, int e)
        {
            ((NPOI.HSSF.UserModel.HSSFSheet)c).SetColumnWidth(d, e);
        }

        /// <summary>
        /// Positional row access, used by WriteItemsTable together with column-name lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRowAt(object c, int d)
        {
            return ((System.Data.DataRowCollection)c)[d];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRowValue(object c, object d)
        {
            return ((System.Data.DataRow)c)[(string)d];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemAt(object c, int index)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryItemsDataTable)c)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double ParseDouble(object c)
        {
            return System.Convert.ToDouble((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemsCount(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ItemsCount;
        }

        /// <summary>
        /// Converting from decimal can round values past double precision. The result is used only
        /// for display formatting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double ToDouble(decimal c)
        {
            return System.Convert.ToDouble(c);
        }

        /// <summary>
        /// Concatenates the footer parts, treating null parts as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object c)
        {
            return string.Concat((object[])c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerName(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerId(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerMobile(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerMobile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerPhone(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerPhone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillShopName(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShopName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyCompany(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).DlyCompany;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyNum(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).DlyNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerAddress(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).SellerAdd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCustomText1(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).CustomText1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBillShopUrl(object c)
        {
            return ((Zenmetra.DeliveryDataSet.DeliveryBillRow)c).ShopUrl;
        }

        /// <summary>
        /// Creates an empty document summary property set for SetDocumentInfo to fill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDocumentSummary()
        {
            return NPOI.HPSF.PropertySetFactory.CreateDocumentSummaryInformation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCompany(object c, object d)
        {
            ((NPOI.HPSF.DocumentSummaryInformation)c).Company = (string)d;
        }

        /// <summary>
        /// Creates an empty summary information property set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateSummaryInfo()
        {
            return NPOI.HPSF.PropertySetFactory.CreateSummaryInformation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAuthor(object c, object d)
        {
            ((NPOI.HPSF.SummaryInformation)c).Author = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSubject(object c, object d)
        {
            ((NPOI.HPSF.SummaryInformation)c).Subject = (string)d;
        }

        /// <summary>
        /// Attaches the document summary set; it is saved when the workbook is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDocumentSummary(object c, object d)
        {
            ((NPOI.POIDocument)c).DocumentSummaryInformation = (NPOI.HPSF.DocumentSummaryInformation)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSummaryInfo(object c, object d)
        {
            ((NPOI.POIDocument)c).SummaryInformation = (NPOI.HPSF.SummaryInformation)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPrintGridlines(object c, bool d)
        {
            ((NPOI.HSSF.UserModel.HSSFSheet)c).IsPrintGridlines = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrintSetup(object c)
        {
            return ((NPOI.HSSF.UserModel.HSSFSheet)c).PrintSetup;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUsePage(object c, bool d)
        {
            ((NPOI.HSSF.UserModel.HSSFPrintSetup)c).UsePage = d;
        }

        /// <summary>
        /// The paper size is passed as a short code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPaperSize(object c, short d)
        {
            ((NPOI.HSSF.UserModel.HSSFPrintSetup)c).PaperSize = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCellStyle(object c)
        {
            return ((NPOI.HSSF.UserModel.HSSFWorkbook)c).CreateCellStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAlignment(object c, NPOI.SS.UserModel.HorizontalAlignment d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).Alignment = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateFont(object c)
        {
            return ((NPOI.HSSF.UserModel.HSSFWorkbook)c).CreateFont();
        }

        /// <summary>
        /// FontHeight is in twentieths of a point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFontHeight(object c, short d)
        {
            ((NPOI.HSSF.UserModel.HSSFFont)c).FontHeight = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFont(object c, object d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).SetFont((NPOI.HSSF.UserModel.HSSFFont)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderBottom(object c, NPOI.SS.UserModel.BorderStyle d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).BorderBottom = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderLeft(object c, NPOI.SS.UserModel.BorderStyle d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).BorderLeft = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderRight(object c, NPOI.SS.UserModel.BorderStyle d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).BorderRight = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderTop(object c, NPOI.SS.UserModel.BorderStyle d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).BorderTop = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWrapText(object c, bool d)
        {
            ((NPOI.HSSF.UserModel.HSSFCellStyle)c).WrapText = d;
        }
    }
}
