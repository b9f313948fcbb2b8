/*
 * Builds an NPOI HSSF workbook with one print-ready sheet, writes data tables onto it one after
 * another, and saves the whole workbook to disk after each table. The constructor sets the
 * document properties, page setup and footer. WriteDataTable then appends a merged heading row, a
 * header row whose titles and widths come from GetColumnKey and GetColumnTitle, the data rows and
 * a merged caption row. The row cursor n is instance state, so successive calls on one exporter
 * stack tables down the same sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using System.IO;
using NPOI.HSSF.Util;

namespace SpreadsheetExport
{
    /// <summary>
    /// Holds one workbook and one sheet for its whole life; the row, cell and style fields are
    /// scratch slots that WriteDataTable overwrites as it goes.
    /// </summary>
    internal class WorkbookExporter
    {
        HSSFWorkbook hssfworkbook = null;
        DocumentSummaryInformation dsi = null;
        SummaryInformation si = null;
        HSSFRow row = null;
        HSSFCell cell = null;
        /// <summary>
        /// Index of the next sheet row to create. It only grows and is never reset between tables,
        /// which is what lets later tables start below earlier ones.
        /// </summary>
        int n = 0;
        HSSFCellStyle style = null;
        HSSFSheet sheet = null;

        /// <summary>
        /// Shared by all instances and filled on the first GetColumnKey call.
        /// </summary>
        private static Dictionary<string, int> columnKeys;

        /// <summary>
        /// Creating the exporter fixes the single sheet and its print settings; every table written
        /// later lands on this sheet.
        /// </summary>
        internal WorkbookExporter()
        {
            hssfworkbook = new HSSFWorkbook();
            {
                ////create a entry of DocumentSummaryInformation
                dsi = PropertySetFactory.CreateDocumentSummaryInformation();
                dsi.Company = LookupString(74020);

                ////create a entry of SummaryInformation
                si = PropertySetFactory.CreateSummaryInformation();
                si.CreateDateTime = DateTime.Now;
                si.Author = LookupString(74036);
                si.Subject = LookupString(74044);

                hssfworkbook.DocumentSummaryInformation = dsi;
                hssfworkbook.SummaryInformation = si;
            }

            sheet = (HSSFSheet)hssfworkbook.CreateSheet(LookupString(74066));
            // Print setup covers gridlines, a landscape page with the set paper size, and the
            // margins passed to SetMargin.
            sheet.IsPrintGridlines = true;
            var pt = sheet.PrintSetup;
            pt.UsePage = true;
            pt.Landscape = true;
            pt.PaperSize = 9;
            sheet.SetMargin(NPOI.SS.UserModel.MarginType.LeftMargin, .3937007874015748D);
            sheet.SetMargin(NPOI.SS.UserModel.MarginType.RightMargin, .3937007874015748D);
            sheet.SetMargin(NPOI.SS.UserModel.MarginType.TopMargin, .5905511811023623D);
            sheet.SetMargin(NPOI.SS.UserModel.MarginType.BottomMargin, .5905511811023623D);

            var f = sheet.Footer;
            f.Center = LookupString(74076);
            f.Right = LookupString(74150);
        }

        /// <summary>
        /// All user-visible text, including sheet name, footer and column names, passes through
        /// this by numeric id.
        /// </summary>
        private static string LookupString(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Maps a column name to a fixed key from 0 to 9, or to -1 for null or unmatched names;
        /// both callers treat -1 as no special title or width. If two of the looked-up names were
        /// equal, the dictionary initializer would throw on the duplicate key.
        /// </summary>
        private static int GetColumnKey(string columnName)
        {
            if (columnKeys == null)
            {
                Dictionary<string, int> dic = new Dictionary<string, int>(10)
                {
                    {LookupString(36176),0},{LookupString(36190),1},{LookupString(36198),2},{LookupString(36230),3},{LookupString(38230),4},
                    {LookupString(36264),5},{LookupString(38250),6},{LookupString(38264),7},{LookupString(36296),8},{LookupString(30662),9}
                };
                columnKeys = dic;
            }

            int key;
            if (columnName == null || !columnKeys.TryGetValue(columnName, out key))
                return -1;
            return key;
        }

        /// <summary>
        /// Returns the resource title for a known key and an empty string for -1, so an
        /// unrecognised column gets a blank header cell rather than its own name.
        /// </summary>
        private string GetColumnTitle(string value)
        {
            string title = string.Empty;

            switch (GetColumnKey(value))
            {
                case 0:
                    title = LookupString(74236);
                    break;
                case 1:
                    title = LookupString(72452);
                    break;
                case 2:
                    title = LookupString(72470);
                    break;
                case 3:
                    title = LookupString(74244);
                    break;
                case 4:
                    title = LookupString(74256);
                    break;
                case 5:
                    title = LookupString(74268);
                    break;
                case 6:
                    title = LookupString(74280);
                    break;
                case 7:
                    title = LookupString(74288);
                    break;
                case 8:
                    title = LookupString(74298);
                    break;
                case 9:
                    title = LookupString(74310);
                    break;
            }

            return title;
        }

        /// <summary>
        /// Appends one table starting at row n: heading, header, one row per DataRow, caption, then
        /// a spare row. For a table with 3 columns and 2 rows starting at n = 0, rows 0 to 4 are
        /// used and n ends at 6, leaving row 5 blank.
        /// </summary>
        internal void WriteDataTable(DataTable dataTable, string caption, string savePath)
        {
            int dataColumnCount = 0;

            row = (HSSFRow)sheet.CreateRow(n);
            cell = (HSSFCell)row.CreateCell(0);
            cell.SetCellValue(LookupString(74066));
            style = GetHeadingStyle();
            cell.CellStyle = style;

            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(n, n, 0, dataTable.Columns.Count - 1));
            n++;

            row = (HSSFRow)sheet.CreateRow(n);
            style = GetStandardHeadTextStyle(LookupString(17220));
            foreach (DataColumn dc in dataTable.Columns)
            {
                cell = (HSSFCell)row.CreateCell(dc.Ordinal);
                cell.SetCellValue(string.IsNullOrEmpty(dc.ColumnName) ? "" : GetColumnTitle(dc.ColumnName));

                // Widths are set by column position. Keys 1 and 2 get 3930, and keys 3, 5, 8 and 9
                // get twice that, 7860, in NPOI's 1/256-character units; other columns keep the
                // sheet default.
                switch (GetColumnKey(dc.ColumnName))
                {
                    case 1:
                    case 2:
                        sheet.SetColumnWidth(dataColumnCount, 3930);
                        break;
                    case 3:
                    case 5:
                    case 8:
                    case 9:
                        sheet.SetColumnWidth(dataColumnCount, 7860);
                        break;
                }

                cell.CellStyle = style;
                dataColumnCount++;
            }
            n++;

            // One style object serves every data cell of this table.
            style = GetStandardStyle();
            for (int r = 0; r < dataTable.Rows.Count; r++)
            {
                row = (HSSFRow)sheet.CreateRow(n);

                for (int c = 0; c < dataTable.Columns.Count; c++)
                {
                    cell = (HSSFCell)row.CreateCell(c);
                    // Values are written as text through ToString, so numbers and dates lose their
                    // cell type.
                    cell.SetCellValue(dataTable.Rows[r][c].ToString());

                    cell.CellStyle = style;
                }
                n++;
            }

            row = (HSSFRow)sheet.CreateRow(n);
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(n, n, 0, dataTable.Columns.Count - 1));
            cell = (HSSFCell)row.CreateCell(0);
            cell.SetCellValue(caption);
            cell.CellStyle = GetStandardStyle();

            // Advancing two rows leaves one empty row between this table and the next.
            n += 2;

            using (MemoryStream ms = new MemoryStream())
            {
                // FileMode.Create truncates any existing file, so each call rewrites the whole
                // workbook, including every table appended so far on this exporter.
                using (FileStream file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    hssfworkbook.Write(file);
                }
            }
        }

        /// <summary>
        /// Writes each table in list order with the caption at the same index. captions needs at
        /// least as many entries as dataTables, or indexing throws ArgumentOutOfRangeException.
        /// </summary>
        internal void WriteAllTables(List<DataTable> dataTables, List<string> captions, string savePath)
        {
            // This local n only indexes captions and hides the field n, which still drives the row
            // positions.
            int n = 0;
            foreach (DataTable dataTable in dataTables)
            {
                WriteDataTable(dataTable, captions[n], savePath);
                n++;
            }
        }

        /// <summary>
        /// FontHeight counts twentieths of a point, so 400 gives 20-point text, centred across the
        /// merged heading row.
        /// </summary>
        private HSSFCellStyle GetHeadingStyle()
        {
            HSSFCellStyle cellStyle = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            HSSFFont font = (HSSFFont)hssfworkbook.CreateFont();
            font.FontHeight = 400;
            cellStyle.SetFont(font);

            return cellStyle;
        }

        private HSSFCellStyle GetStandardStyle()
        {
            return GetStandardHeadTextStyle("");
        }

        /// <summary>
        /// Every cell gets thin borders on all four sides and wrapped text. Centring is added only
        /// when k equals the text for id 17220, which the header row passes; data and caption cells
        /// come through GetStandardStyle instead.
        /// </summary>
        private HSSFCellStyle GetStandardHeadTextStyle(string k)
        {
            HSSFCellStyle cellStyle = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
            cellStyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            cellStyle.WrapText = true;

            if (k.Equals(LookupString(17220)))
                cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            return cellStyle;
        }
    }
}
