/*
 * Builds an NPOI HSSF (.xls) workbook of delivery bills. SetDeliveryBill groups a
 * DeliveryDataSet's bill and item rows per buyer into DeliveryOrder objects held in
 * m_printInfoList, folding each buyer's orders into one bill row with summed totals and labelled
 * seller and shop fields. The drawing methods (PrintHead, CreateBuyerInfo, CreateItemsTable,
 * CreateBillFooter) write onto m_Sheet and share m_RowIndex as a row cursor, so m_Sheet must be
 * set and m_RowIndex positioned before they are called. Cell styles are made once in the
 * constructor from m_book and reused on every cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;

using Zenmetra;
using Zenmetra.Models;
using DeliveryOrders;

namespace DeliveryBillExport
{
    class BillWorkbookBuilder
    {
        /// <summary>
        /// Workbook that owns every style, font and sheet made here; styles from one workbook
        /// cannot be put on cells of another.
        /// </summary>
        HSSFWorkbook m_book;
        Zenmetra.BLL.AppConfig appConfigBll = new Zenmetra.BLL.AppConfig();
        /// <summary>
        /// Map passed to the constructor and stored; nothing shown here reads it.
        /// </summary>
        Dictionary<string, List<TradeInfo>> m_mapStation;
        /// <summary>
        /// One DeliveryOrder per buyer, refilled by each call to SetDeliveryBill that gets past its
        /// empty-input check.
        /// </summary>
        List<DeliveryOrder> m_printInfoList = new List<DeliveryOrder>();
        HSSFCellStyle m_NumberStyle;
        /// <summary>
        /// Scratch cell, row and sheet shared by the drawing helpers; each helper overwrites m_Cell
        /// and m_Row as it goes.
        /// </summary>
        HSSFCell m_Cell;
        HSSFRow m_Row;
        HSSFSheet m_Sheet;
        HSSFCellStyle m_LineStyle;
        HSSFCellStyle m_BoldStyle;
        HSSFCellStyle m_TotalRowStyle;
        HSSFCellStyle m_TitleStyle;
        /// <summary>
        /// Row cursor shared by all drawing methods. Each method writes at it and advances it by
        /// the rows it adds, so calling them in turn stacks their blocks down the sheet.
        /// </summary>
        int m_RowIndex;

        /// <summary>
        /// The styles are built only after m_book exists, since each Get*Style call asks m_book to
        /// create the style.
        /// </summary>
        internal BillWorkbookBuilder(Dictionary<string, List<TradeInfo>> mapStation)
        {
            m_mapStation = mapStation;
            m_book = new HSSFWorkbook();
            m_NumberStyle = GetNumberStyle();
            m_LineStyle = GetLineStyle("L");
            m_BoldStyle = GetLineStyle("B");            
            m_TotalRowStyle = GetLineStyle("T");
            m_TitleStyle = GetTitleStyle();
        }

        /// <summary>
        /// Every label, column name and number format used here comes through this lookup by
        /// numeric id.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Groups the buyer rows of ds into one DeliveryOrder each. A null or empty ds returns
        /// before the Clear, so m_printInfoList keeps the orders from the previous call.
        /// </summary>
        private void SetDeliveryBill(DeliveryDataSet ds, ShopInfo shopInfo)
        {
            if (ds == null || ds.DeliveryBuyers.Rows.Count <= 0)
                return;

            m_printInfoList.Clear();
            DeliveryOrder printInfo = null;

            // Bill title and custom text come from shop-specific config, and fall back to resource
            // strings when the config value is null or empty.
            string billTitle = ConfigAccess.AppConfigHelper.GetConfigValueForShop(GetResourceString(74322), shopInfo);
            if (string.IsNullOrEmpty(billTitle))
                billTitle = GetResourceString(74352);
            string customText = ConfigAccess.AppConfigHelper.GetConfigValueForShop(GetResourceString(74362), shopInfo);
            if (string.IsNullOrEmpty(customText))
                customText = GetResourceString(74390);

            for (int nRow = 0; nRow < ds.DeliveryBuyers.Rows.Count; nRow++)
            {
                printInfo = new DeliveryOrder();
                string buyerId = ds.DeliveryBuyers[nRow].BuyerId;
                string buyerAdd = ds.DeliveryBuyers[nRow].ShipAddr;
                string buyerName = ds.DeliveryBuyers[nRow].ShipName;
                // The buyer id, name and key are split on a separator. With the separator written
                // here as #, BuyerId "b1#x" gives "b1", and ShipName "Ann#B#42" gives key "42"
                // (after the last #) and name "Ann" (before the first #). A BuyerId or ShipName
                // without the separator makes LastIndexOf or IndexOf return -1, and Substring(0,
                // -1) throws ArgumentOutOfRangeException.
                string separator = GetResourceString(74466);
                buyerId = buyerId.Substring(0, buyerId.LastIndexOf(separator));
                string buyerKey = buyerName.Substring(buyerName.LastIndexOf(separator) + 1);
                buyerName = buyerName.Substring(0, buyerName.IndexOf(separator));
                printInfo.BuyerId = buyerId;
                printInfo.BuyerAdd = buyerAdd;
                printInfo.BuyerName = buyerName;

                DeliveryDataSet billSet = new DeliveryDataSet();
                // buyerKey is matched against the BuyerId column of DeliveryBill, so every order
                // row for this buyer is found.
                DeliveryDataSet.DeliveryBillRow[] BillRows = (DeliveryDataSet.DeliveryBillRow[])ds.DeliveryBill.Select("BuyerId='" + buyerKey + "'");
                List<string> OrderNOs = new List<string>();
                string DeliveryNO = "";
                // The first matching row's DeliveryNO is copied onto every row of the group below,
                // so all of the buyer's orders share one delivery number.
                if (BillRows.Length > 0 && BillRows[0].DeliveryNO != "")
                    DeliveryNO = BillRows[0].DeliveryNO;

                int itemsCount = 0;
                decimal totalFreightFee = 0;
                decimal totalDiscount = 0;
                decimal totalPrice = 0;
                string sellerMemo = string.Empty;
                for (int j = 0; j < BillRows.Length; j++)
                {
                    DeliveryDataSet.DeliveryBillRow BillRow = BillRows[j];
                    BillRow.DeliveryNO = DeliveryNO;
                    billSet.DeliveryBill.ImportRow(BillRow);
                    OrderNOs.Add(BillRow.OrderNo);
                    totalFreightFee += BillRow.TotalFreightFee;
                    totalDiscount += BillRow.TotalDiscount;
                    totalPrice += BillRow.TotalPrice;
                    // Joins non-empty memos with two spaces: memos "a", "", "b" give "a  b". Empty
                    // memos add nothing, and a leading empty memo does not leave a leading gap.
                    sellerMemo += string.IsNullOrEmpty(sellerMemo) ? BillRow.SellerMemo : (string.IsNullOrEmpty(BillRow.SellerMemo) ? "" : "  " + BillRow.SellerMemo);

                    // Items are looked up per order and sorted by ItemSN; their BuyNum values add
                    // up to the buyer's ItemsCount.
                    DataRow[] ItemRows = ds.DeliveryItems.Select("OrderNo='" + BillRow.OrderNo + "'", "ItemSN");
                    for (int k = 0; k < ItemRows.Length; k++)
                    {
                        DeliveryDataSet.DeliveryItemsRow item = (DeliveryDataSet.DeliveryItemsRow)ItemRows[k];
                        billSet.DeliveryItems.ImportRow(item);
                        itemsCount += item.BuyNum;
                    }
                }

                // Only the first imported bill row gets the summed totals and the labels. For two
                // orders with TotalPrice 10 and 5, row 0 gets TotalPrice 15, while the second row
                // keeps its own values.
                if (billSet.DeliveryBill.Count > 0)
                {
                    DeliveryDataSet.DeliveryBillRow bill = billSet.DeliveryBill[0];
                    bill.OrderNos = GetResourceString(74616) + string.Join("  ", OrderNOs.ToArray());
                    bill.ItemsCount = itemsCount;
                    bill.TotalFreightFee = totalFreightFee;
                    bill.TotalDiscount = totalDiscount;
                    bill.TotalPrice = totalPrice;
                    bill.SellerMemo = GetResourceString(74630) + (string.IsNullOrEmpty(sellerMemo) ? "" : sellerMemo);
                    // PrintCode keeps the bare delivery number before DeliveryNO is overwritten
                    // with its labelled form.
                    bill.PrintCode = bill.DeliveryNO;
                    bill.DeliveryNO = GetResourceString(81094) + bill.DeliveryNO;
                    bill.BillTitle = billTitle;
                    bill.CustomText1 = customText;
                    // Shop name and URL are left empty when missing, while seller name, mobile and
                    // phone always keep their label, with an empty value.
                    bill.ShopName = string.IsNullOrEmpty(shopInfo.ShopName) ? "" : GetResourceString(74658) + shopInfo.ShopName;
                    bill.ShopUrl = string.IsNullOrEmpty(shopInfo.ShopUrl) ? "" : GetResourceString(74668) + shopInfo.ShopUrl;
                    bill.SellerName = GetResourceString(74682) + (string.IsNullOrEmpty(shopInfo.SenderName) ? "" : shopInfo.SenderName);
                    bill.SellerMobile = GetResourceString(74696) + (string.IsNullOrEmpty(shopInfo.SenderMobile) ? "" : shopInfo.SenderMobile);
                    bill.SellerPhone = GetResourceString(74706) + (string.IsNullOrEmpty(shopInfo.SenderPhone) ? "" : shopInfo.SenderPhone);
                    bill.SellerAdd = GetResourceString(74716) + string.Format(GetResourceString(74726), shopInfo.ShopState, shopInfo.ShopCity, shopInfo.ShopDistrict, shopInfo.ShopAddress);
                }

                // Renumbers items across all of the buyer's orders, so two orders with 2 and 1
                // items get ItemSN 1, 2, 3 in place of each order's own numbering.
                int ItemSN = 1;
                foreach (DeliveryDataSet.DeliveryItemsRow BillRow1 in billSet.DeliveryItems)
                {
                    BillRow1.ItemSN = ItemSN++;
                }

                printInfo.SetItemsTable(billSet.DeliveryItems);
                printInfo.SetBillTable(billSet.DeliveryBill);

                m_printInfoList.Add(printInfo);
            }
        }

        /// <summary>
        /// Writes the title at m_RowIndex but merges columns 0..lastColumn on rowIndex, so the
        /// merge only covers the title when the two are equal. m_RowIndex is not advanced, so the
        /// caller must move past the title row.
        /// </summary>
        private void PrintHead(int rowIndex, int lastColumn, string title)
        {
            m_Cell = (HSSFCell)((HSSFRow)m_Sheet.CreateRow(m_RowIndex)).CreateCell(0);
            m_Sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, lastColumn));
            m_Cell.SetCellValue(title);
            m_Cell.CellStyle = m_TitleStyle;
        }

        /// <summary>
        /// Same as the overload below, but keeps the cell's default style.
        /// </summary>
        private void CreateMergedCell(HSSFRow row, int column, int rowIndex, int firstColumn, int lastColumn, string value)
        {
            CreateMergedCell(row, column, rowIndex, firstColumn, lastColumn, value, null);
        }

        /// <summary>
        /// Puts the value in the cell at column and merges firstColumn..lastColumn on rowIndex.
        /// Column should equal firstColumn so that the value lands in the merge's top-left cell,
        /// which is the one that is shown.
        /// </summary>
        private void CreateMergedCell(HSSFRow row, int column, int rowIndex, int firstColumn, int lastColumn, string value, HSSFCellStyle style)
        {
            m_Cell = (HSSFCell)row.CreateCell(column);
            m_Sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, firstColumn, lastColumn));
            m_Cell.SetCellValue(value);
            if (style != null)
                m_Cell.CellStyle = style;
        }

        /// <summary>
        /// Writes five rows over columns 0..5 from the first bill row only: delivery number, buyer
        /// id and today's date; ship name and phone; address; seller memo; order numbers. An empty
        /// table makes table[0] throw.
        /// </summary>
        private void CreateBuyerInfo(DeliveryDataSet.DeliveryBillDataTable table)
        {
            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 1, table[0].DeliveryNO);
            CreateMergedCell(m_Row, 2, m_RowIndex, 2, 2, table[0].BuyerId);
            CreateMergedCell(m_Row, 3, m_RowIndex, 3, 5, GetResourceString(74780) + DateTime.Now.ToShortDateString());
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 1, table[0].ShipName);
            CreateMergedCell(m_Row, 2, m_RowIndex, 2, 5, table[0].BuyerTel);
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 5, table[0].ShipAddr);
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 5, table[0].SellerMemo);
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 5, table[0].OrderNos);
            m_RowIndex++;
        }

        /// <summary>
        /// Writes a header row, one row per item and a total row, all six columns wide, and
        /// advances m_RowIndex by the item count plus two.
        /// </summary>
        private void CreateItemsTable(DeliveryDataSet.DeliveryBillDataTable table, DeliveryDataSet.DeliveryItemsDataTable itemsTable)
        {
            string value;
            double number;
            HSSFCellStyle CellStyle = null;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            for (int nItem = 0; nItem < 6; nItem++)
            {
                m_Cell = (HSSFCell)m_Row.CreateCell(nItem);
                switch (nItem)
                {
                    case 0:
                        m_Cell.SetCellValue(GetResourceString(74794));
                        break;
                    case 1:
                        m_Cell.SetCellValue(GetResourceString(72452));
                        // Column widths are in 1/256 of a character: 3840 is 15 characters, and
                        // 65280 is 255, the largest width a column can take.
                        m_Sheet.SetColumnWidth(1, 3840);
                        break;
                    case 2:
                        m_Cell.SetCellValue(GetResourceString(74802));
                        m_Sheet.SetColumnWidth(2, 65280);
                        break;
                    case 3:
                        m_Cell.SetCellValue(GetResourceString(74280));
                        break;
                    case 4:
                        m_Cell.SetCellValue(GetResourceString(74814));
                        break;
                    case 5:
                        m_Cell.SetCellValue(GetResourceString(74822));
                        break;
                }
                m_Cell.CellStyle = m_LineStyle;
            }
            m_RowIndex++;

            int totalCount = 0;
            for (int nRow = 0; nRow < itemsTable.Rows.Count; nRow++)
            {
                m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
                DataRow itemRow = itemsTable.Rows[nRow];
                for (int nItem = 0; nItem < 6; nItem++)
                {
                    value = string.Empty;
                    m_Cell = (HSSFCell)m_Row.CreateCell(nItem);
                    switch (nItem)
                    {
                        case 0:
                            // Item columns are read by names that come from resources. Every value
                            // is stored as text through SetCellValue(string), so the numbers land
                            // in the sheet as strings.
                            value = itemRow[GetResourceString(30216)].ToString();
                            CellStyle = m_LineStyle;
                            break;
                        case 1:
                            value = itemRow[GetResourceString(30266)].ToString();
                            CellStyle = m_NumberStyle;
                            break;
                        case 2:
                            value = itemRow[GetResourceString(30288)].ToString() + itemRow[GetResourceString(30350)].ToString() + itemRow[GetResourceString(30474)].ToString();
                            CellStyle = m_NumberStyle;
                            break;
                        case 3:
                            value = itemRow[GetResourceString(30520)].ToString();
                            // The quantity text must parse as an Int32, or Convert.ToInt32 throws;
                            // the parsed values are summed for the total row.
                            totalCount += Convert.ToInt32(value);
                            CellStyle = m_TotalRowStyle;
                            break;
                        case 4:
                            value = itemRow[GetResourceString(30378)].ToString();
                            CellStyle = m_TotalRowStyle;
                            // Prices go decimal, then string, then double, and are reformatted
                            // with a resource format string. The parse and the earlier ToString
                            // both use the current culture, so they agree.
                            number = Convert.ToDouble(value);
                            value = number.ToString(GetResourceString(74830));
                            break;
                        case 5:
                            value = itemRow[GetResourceString(30450)].ToString();
                            CellStyle = m_TotalRowStyle;
                            number = Convert.ToDouble(value);
                            value = number.ToString(GetResourceString(74830));
                            break;
                    }
                    m_Cell.SetCellValue(value);
                    m_Cell.CellStyle = CellStyle;
                }
                m_RowIndex++;
            }

            // In the total row only columns 0, 3 and 5 get values. Columns 1, 2 and 4 are written
            // empty and keep the style left from the previous column, so columns 1 and 2 get the
            // line style and column 4 the total style.
            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            for (int nItem = 0; nItem < 6; nItem++)
            {
                value = string.Empty;
                m_Cell = (HSSFCell)m_Row.CreateCell(nItem);
                switch (nItem)
                {
                    case 0:
                        value = GetResourceString(74838);
                        CellStyle = m_LineStyle;
                        break;
                    case 3:
                        value = totalCount.ToString();
                        CellStyle = m_TotalRowStyle;
                        break;
                    case 5:
                        // The total price comes from the summed TotalPrice on the bill row, not
                        // from adding up column 5.
                        decimal totalPrice = table[0].TotalPrice;
                        value = totalPrice.ToString();
                        CellStyle = m_TotalRowStyle;
                        number = Convert.ToDouble(value);
                        value = number.ToString(GetResourceString(74830));
                        break;
                }
                m_Cell.SetCellValue(value);
                m_Cell.CellStyle = CellStyle;
            }
            m_RowIndex++;
        }

        /// <summary>
        /// Writes the summary line, seller, shop and carrier rows, an optional seller address row
        /// and the custom text and URL row, all from the first bill row.
        /// </summary>
        private void CreateBillFooter(DeliveryDataSet.DeliveryBillDataTable table, DeliveryDataSet.DeliveryItemsDataTable itemsTable)
        {
            string value = string.Empty;
            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            // The summary alternates labels and values: item count, then freight, discount and
            // total price, each formatted with the same resource format.
            object[] parts = new object[8];
            parts[0] = GetResourceString(74844);
            parts[1] = table[0].ItemsCount;
            parts[2] = GetResourceString(74858);
            parts[3] = Convert.ToDouble(table[0].TotalFreightFee).ToString(GetResourceString(74830));
            parts[4] = GetResourceString(74884);
            parts[5] = Convert.ToDouble(table[0].TotalDiscount).ToString(GetResourceString(74830));
            parts[6] = GetResourceString(74910);
            parts[7] = Convert.ToDouble(table[0].TotalPrice).ToString(GetResourceString(74830));
            value = string.Concat(parts);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 5, value, m_TotalRowStyle);
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 1, table[0].SellerName);
            CreateMergedCell(m_Row, 2, m_RowIndex, 2, 2, table[0].SellerId);
            CreateMergedCell(m_Row, 3, m_RowIndex, 3, 5, table[0].SellerMobile + "; " + table[0].SellerPhone);
            m_RowIndex++;

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 2, table[0].ShopName);
            // Carrier name and tracking number share one cell, joined by a fixed label.
            CreateMergedCell(m_Row, 3, m_RowIndex, 3, 5, table[0].DlyCompany + " 单号:" + table[0].DlyNum);
            m_RowIndex++;

            // The address row is left out entirely when SellerAdd is null or empty, so the footer
            // is four or five rows.
            if (!string.IsNullOrEmpty(table[0].SellerAdd))
            {
                m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
                CreateMergedCell(m_Row, 0, m_RowIndex, 0, 5, table[0].SellerAdd);
                m_RowIndex++;
            }

            m_Row = (HSSFRow)m_Sheet.CreateRow(m_RowIndex);
            CreateMergedCell(m_Row, 0, m_RowIndex, 0, 2, table[0].CustomText1);
            CreateMergedCell(m_Row, 3, m_RowIndex, 3, 5, table[0].ShopUrl);
            m_RowIndex++;
        }

        /// <summary>
        /// Sets print options on the current sheet (gridlines and page setup) and writes no rows,
        /// so m_RowIndex is unchanged.
        /// </summary>
        private void CreateSheetHeader()
        {           
            m_Sheet.IsPrintGridlines = true;
            ((HSSFPrintSetup)m_Sheet.PrintSetup).UsePage = true;
            ((HSSFPrintSetup)m_Sheet.PrintSetup).PaperSize = 9;
        }

        /// <summary>
        /// Attaches blank document and summary properties to the workbook and stamps the creation
        /// time with the current local time.
        /// </summary>
        private void CreateBook()
        {
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "";

            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.CreateDateTime = DateTime.Now; 
            si.Author = "";
            si.Subject = "";

            m_book.DocumentSummaryInformation = dsi;
            m_book.SummaryInformation = si;
        }

        /// <summary>
        /// Title style: the font height is in twentieths of a point, so 400 gives 20 pt, centred.
        /// </summary>
        private HSSFCellStyle GetTitleStyle()
        {
            HSSFCellStyle style = (HSSFCellStyle)m_book.CreateCellStyle();
            HSSFFont font = (HSSFFont)m_book.CreateFont();
            font.FontHeight = 400;
            style.SetFont(font);
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            return style;
        }

        /// <summary>
        /// Every code gives thin borders on all four sides and wrapped text. "L" centres, "B"
        /// aligns left and "T" aligns right; any other code keeps the default alignment. Each call
        /// creates a new style in m_book.
        /// </summary>
        private HSSFCellStyle GetLineStyle(string type)
        {
            HSSFCellStyle style = (HSSFCellStyle)m_book.CreateCellStyle();
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.WrapText = true;
            if (type.Equals("L"))
            {
                style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            }
            if (type.Equals("B"))
            {
                style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            }
            if (type.Equals("T"))
            {
                style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;              
            }
            return style;
        }

        /// <summary>
        /// Number cells get borders and wrapping with the default alignment, because an empty code
        /// matches none of the alignment branches.
        /// </summary>
        private HSSFCellStyle GetNumberStyle()
        {
            HSSFCellStyle style = this.GetLineStyle("");
            return style;
        }
    }
}
