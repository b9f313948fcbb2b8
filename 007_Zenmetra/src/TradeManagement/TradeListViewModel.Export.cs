/*
 * Exports checked trades from the trade grid and derives stored records from them. Three actions
 * start from the same list of checked rows in GridTrade. One writes buyer identifiers as text. One
 * writes a waybill workbook, after first filling each trade's logistics company from its
 * delivery-form template. One turns each distinct combination of region and template into a stored
 * rule. A fourth action hands the grid's current filter string to a dialog. The rule pass reuses
 * the shared columnLabels collection and clears it at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using Dialogs;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using ReportExport;

namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        // ==导出快递单到Excel表格
        private void ExportBuyerIds()
        {
            List<TradeInfo> addTradeInfo = this.GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);

            // Only rows checked in GridTrade count; an empty selection stops here with a prompt,
            // before any save dialog opens.
            if (addTradeInfo.Count == 0)
            {
                ShowMessageWithButtons("请勾选要导出的快递单再进行操作", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            string strFilePath = "";//文件保存路径   
            StringBuilder stringBuilder = new StringBuilder();
            // The dictionary works as a set keyed by buyer identifier, so each buyer is written
            // once, in first-seen order. Every entry is followed by a comma: two trades for buyer
            // X and one for Y give "X,Y,".
            Dictionary<string, string> exportedBuyers = new Dictionary<string, string>();

            foreach (var item in addTradeInfo)
            {
                bool y = exportedBuyers.ContainsKey(GetTradeBuyerIdent(item));
                if (y == false)
                {
                    stringBuilder.Append(GetTradeBuyerIdent(item));
                    stringBuilder.Append(",");
                    exportedBuyers.Add(GetTradeBuyerIdent(item), GetTradeBuyerIdent(item));
                }
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel Files (*.xls)|*.xls";
            saveFileDialog.FileName = (string)GetResourceText(248108);
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            strFilePath = saveFileDialog.FileName;
            FileInfo fileInfo = new FileInfo(strFilePath);
            // Any existing file at the chosen path is removed first, and then CreateText writes
            // the comma-joined identifiers to it as plain text.
            if (File.Exists(strFilePath))
                fileInfo.Delete();
            StreamWriter sw = fileInfo.CreateText();

            //开始写文件
            sw.Write(stringBuilder.ToString());
            // Closing the writer flushes the buffered text to disk and releases the file handle.
            sw.Close();
        }

        /// <summary>
        /// 导出勾选的快递单到Excel文件
        /// </summary>
        private void ExportCheckedWaybills()
        {
            List<TradeInfo> addTradeInfo = this.GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (addTradeInfo.Count == 0)
            {
                ShowMessageWithButtons("请勾选要导出的快递单再进行操作", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            foreach (var item in addTradeInfo)
            {
                // Trades are changed in place before export, so the DlyCorp column reflects each
                // trade's template wherever one resolves; trades whose template can't be resolved
                // keep their current values.
                ApplyDlyForm(item);
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = (string)GetResourceText(269882);
            saveFileDialog.FileName = (string)FormatWithArg(GetResourceText(269938), DateTime.Now.ToString((string)GetResourceText(20388)));
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }
            string strFilePath = saveFileDialog.FileName;//文件保存路径
            // The existing file is deleted here, and WriteTradeWorkbook also opens its stream with
            // FileMode.Create.
            if (File.Exists(strFilePath))
            {
                File.Delete(strFilePath);
            }
            WriteTradeWorkbook(addTradeInfo, strFilePath);
        }

        /// <summary>
        /// 按快递单模板设置订单的物流公司
        /// </summary>
        private void ApplyDlyForm(TradeInfo trade)
        {
            // A null template is turned into an empty string, so the single length check covers
            // both null and empty.
            string dlyForm = (string)(GetDlyForm(trade) ?? "");
            if (dlyForm.Length <= 0)
            {
                return;
            }
            // The template is looked up by name through userDlyFormsService; if no template
            // matches, the trade is left untouched.
            UserDlyFormsInfo userDlyForm = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, dlyForm);
            if (userDlyForm == null)
            {
                return;
            }
            // The company name and its code are set together, so a trade never gets one from the
            // template without the other.
            SetTradeDlyCorp(trade, GetUserDlyCorpName(userDlyForm));
            SetTradeDlyCorpCode(trade, GetUserDlyCorpTbCode(userDlyForm));
        }

        /// <summary>
        /// 导出信息到Excel文件
        /// </summary>
        /// <param name="list">数据源</param>
        /// <param name="FileName">文件名</param>
        public static void WriteTradeWorkbook(List<TradeInfo> list, object FileName)
        {
            // Layout: row 0 holds a title merged across columns 0–2, row 1 holds headers, and data
            // starts at row 2, so trade i goes on row i+2 (the first trade lands on the third
            // row).
            HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
            NPOI.HSSF.UserModel.HSSFSheet sheet = (NPOI.HSSF.UserModel.HSSFSheet)hssfWorkbook.CreateSheet("导出数据EXCEL");
            // NPOI column widths are measured in 1/256 of a character width, so 3930 is about 15
            // characters for each of the three columns.
            sheet.SetColumnWidth(0, 3930);
            sheet.SetColumnWidth(1, 3930);
            sheet.SetColumnWidth(2, 3930);

            NPOI.HSSF.UserModel.HSSFRow dataRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(0);

            NPOI.HSSF.UserModel.HSSFCell cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(0);
            cell.SetCellValue("全部导出信息");
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, 2));

            dataRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(1);
            cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(0);
            cell.SetCellValue("卖家昵称");
            cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(1);
            cell.SetCellValue("买家账号");
            cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(2);
            cell.SetCellValue("物流公司");
            NPOI.HSSF.UserModel.HSSFCellStyle style = (NPOI.HSSF.UserModel.HSSFCellStyle)hssfWorkbook.CreateCellStyle(); //创建格式  
            NPOI.HSSF.UserModel.HSSFFont font = (NPOI.HSSF.UserModel.HSSFFont)hssfWorkbook.CreateFont(); //创建字体  
            font.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold; //字体风格  
            style.SetFont(font); //将字体风格内容给格式  
            // dataRow still refers to header row 1 at this point, so the bold row style is
            // assigned to that row only and not to the title or data rows.
            dataRow.RowStyle = style;

            for (int i = 0; i < list.Count; i++)
            {
                dataRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(i + 2);
                TradeInfo tradeInfo = list[i];
                cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(0);
                // Null fields are written as empty strings; the three columns receive TradeNo,
                // DlyCorp and DlyBillNo in that order.
                cell.SetCellValue(tradeInfo.TradeNo==null?"": tradeInfo.TradeNo);
                cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(1);
                cell.SetCellValue(tradeInfo.DlyCorp == null ? "" : tradeInfo.DlyCorp);
                cell = (NPOI.HSSF.UserModel.HSSFCell)dataRow.CreateCell(2);
                cell.SetCellValue(tradeInfo.DlyBillNo == null ? "" : tradeInfo.DlyBillNo);
            }

            // FileMode.Create creates the file or truncates it, and the using block closes the
            // stream before the user is offered to open the file.
            using (FileStream excelFileStream = new FileStream((string)FileName, FileMode.Create, FileAccess.Write))
            {
                hssfWorkbook.Write(excelFileStream);
            }
            // This method is static, so it reports through MessageBoxHelper instead of the
            // instance helpers; the path is wrapped in quotes so spaces don't split it into
            // several arguments.
            if (MessageBoxResult.Yes == MessageBoxHelper.ShowMessage("Excle表创建成功，是否打开查看？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                try
                {
                    System.Diagnostics.Process.Start("EXPLORER.EXE", "" + "\"" + (string)FileName + "\"");
                }
                catch (Exception ex)
                {
                    // A failure to start explorer is shown as an error message instead of
                    // propagating to the caller.
                    MessageBoxHelper.ShowMessage(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 按收货地区和快递单模板生成物流规则
        /// </summary>
        private void ApplyTradeRules()
        {
            List<TradeInfo> addTradeInfo= this.GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);

            string txt2 = string.Empty;
            // columnLabels is a shared field; clearing it keeps combinations from an earlier run
            // from turning into rules again.
            columnLabels.Clear();

            foreach (var item in addTradeInfo)
            {
                // Trades with no receiver state or no template are skipped, while city and
                // district may be empty and still form a key.
                if (string.IsNullOrEmpty((string)GetReceiverState(item)) || string.IsNullOrEmpty((string)GetDlyForm(item)))
                {
                    continue;
                }

                string[] strArr = new string[7];
                strArr[0] = (string)GetReceiverState(item);
                strArr[1] = "&nbsp;";
                strArr[2] = (string)GetReceiverCity(item);
                strArr[3] = "&nbsp;";
                strArr[4] = (string)GetReceiverDistrict(item);
                strArr[5] = "&nbsp;";
                strArr[6] = (string)GetDlyForm(item);

                // Key layout is province, city, district and template joined by "&nbsp;", e.g.
                // "A&nbsp;B&nbsp;C&nbsp;F", so identical combinations collapse to one rule.
                txt2 = string.Concat(strArr);

                // Duplicate keys are ignored, so each combination yields at most one candidate
                // rule.
                if (!columnLabels.ContainsKey(txt2))
                {
                    columnLabels.Add(txt2, txt2);
                }
            }

            string[] xushuStr = null;
            RulesInfo newRulesInfo = null;
            int index = -1;
            ShowRules showRules;

            // When no trade qualified, nothing is inserted, and answering Yes only opens ShowRules
            // to view the existing rules.
            if (columnLabels.Count <= 0)
            {
                MessageBoxResult xx = ShowMessageWithButtons("暂无问题订单", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (xx == MessageBoxResult.Yes)
                {
                    showRules = new ShowRules();
                    showRules.ShowDialog();
                }
                return;
            }

            string[] strArr1;
            foreach (KeyValuePair<string, string> kv in columnLabels)
            {
                strArr1 = new string[1];
                strArr1[0] = "&nbsp;";
                
                // StringSplitOptions.None keeps empty parts so positions stay fixed: a null city
                // becomes empty in Concat, and "A&nbsp;&nbsp;C&nbsp;F" splits into
                // ["A","","C","F"].
                xushuStr = kv.Value.Split(strArr1, StringSplitOptions.None);

                newRulesInfo = new RulesInfo();
                // Only the province goes through TranslateRegionCode; city, area and template name
                // are stored as they were read from the trade.
                SetRulesProvinceName(newRulesInfo, TranslateRegionCode(xushuStr[0]));
                SetRulesCityName(newRulesInfo, xushuStr[1]);
                SetRulesAreaName(newRulesInfo, xushuStr[2]);
                SetRulesFormName(newRulesInfo, xushuStr[3]);

                // A rule is inserted only when Exsist finds no match, so running this again over
                // the same trades adds no duplicate rules.
                if (!((Rules)rulesService).Exsist(newRulesInfo, out index))
                {
                    InsertRule(rulesService, newRulesInfo);
                }
            }

            // The rules have already been inserted by the time this prompt appears; answering No
            // only skips opening ShowRules.
            MessageBoxResult yesorno = ShowMessageWithButtons("此快捷方式用于在发货前确认订单是否存在物流错误，如数量不对等\n 使用“发快递单外挂”--“自动确定匹配情况”--“确认匹配处理”功能可以处理这些问题", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            bool isOk = yesorno ==  MessageBoxResult.Yes;
            if (isOk == false) return;

            showRules = new ShowRules();
            showRules.ShowDialog();
        }
        
        /// <summary>
        /// 保存当前列表的筛选条件
        /// </summary>
        private void OpenFilterAddDialog()
        {
            string codeStr = "";

            // An empty filter string means the grid has no active filter, so nothing is saved and
            // the user is told.
            codeStr = (string)GetGridFilterString(GridTrade);
            if (string.IsNullOrEmpty(codeStr))
            {
                ShowMessageBox(GetResourceText(270336), "提示");
                return;
            }
            ListFilterInfo xsd = new ListFilterInfo();
            // The record carries the grid's filter string and list identifier 1 into the dialog
            // that handles saving it.
            SetListFilterString(xsd, codeStr);
            SetListIdent(xsd, 1);
            ListFilterAdd isence = new ListFilterAdd(xsd);
            // Show is non-modal, so this method returns while the ListFilterAdd dialog stays open.
            isence.Show();
        }
    }
}
