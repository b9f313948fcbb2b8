/*
 * Runs toolbar commands against the trades checked in GridTrade: printing an electronic waybill, a
 * confirmed bulk removal on a background task, and a batch run behind a progress window. Each
 * action first reads the checked rows and stops with a message when none are checked. Bulk actions
 * ask for confirmation before any work starts. Background work goes to context objects
 * (ProcessScope, PrintJobContext) that hold the selection and the owning view model. A helper
 * builds an escaped query condition from a waybill number and matching trades, then asks bllTrade
 * whether it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Grid;
using MySql.Data.MySqlClient;
using Zenmetra.BLL;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class ThreePlTradeViewModel
    {
        #region 方法 reprint...
        /// <summary>
        /// 打印选中记录的电子面单
        /// </summary>
        private void PrintSelectedTrades()
        {
            try
            {
                // The checked rows are copied into a List so the first one can be read by index
                // below.
                List<TradeInfo> selectedItems = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>(false));
                //检验是否选中
                if (GetTradeCount(selectedItems) == 0)
                {
                    ShowInfoMessage(GetResourceString(165374));
                    return;
                }
                // Only the first checked trade picks the waybill form and is sent to the printer;
                // the other checked rows are not printed.
                TradeInfo itemInfo = selectedItems[0];
                string dlyFormName = (string)PrintDlyAndInvoiceViewModel.GetDlyForm(itemInfo);
                //没有运单模板时弹出选择框
                if (IsNullOrEmptyText(dlyFormName))
                {
                    // If the user cancels this dialog, dlyFormName stays empty and the later
                    // checks report that no template was found.
                    var waySkipDlgReprint = new SelDly(GetTradeCount(selectedItems), GetTradeCount(selectedItems), 0);
                    bool? showWinFlag = waySkipDlgReprint.ShowDialog();
                    if (showWinFlag == true)
                    {
                        dlyFormName = (string)GetSelectedNormalItem(GetSelDlyViewModel(waySkipDlgReprint));
                    }
                }
                //选择打印模板
                KDPrintTemplateFile kdPintTemplateFile = (KDPrintTemplateFile)GetBoundValue(PrintDlyAndInvoiceViewModel.GetDlyForm(itemInfo));
                // A form name with no bound template file ends the print with a message that names
                // the form.
                if (kdPintTemplateFile == null)
                {
                    ShowInfoMessage(FormatTextArray(GetResourceString(165398), dlyFormName));
                    return;
                }
                KDPrintTemplate printTemplate = (KDPrintTemplate)PrintDlyAndInvoiceViewModelV2.LoadPrintTemplate(PrintDlyAndInvoiceViewModel.GetTemplateFilename(kdPintTemplateFile));
                //读取用户运单模板
                UserDlyFormsInfo userDlyFormsInfo = (UserDlyFormsInfo)FindDlyFormByName(userDlyFormsBll, dlyFormName);
                // Printing goes ahead only when the user form reports mode 1 or 3; any other value
                // ends with a message.
                bool canPrint = GetFormMdType(userDlyFormsInfo) == 1 || GetFormMdType(userDlyFormsInfo) == 3;
                if (!canPrint)
                {
                    ShowInfoMessage(GetResourceString(165438));
                    return;
                }
                //执行打印
                PrintSocketController.Print(itemInfo, printTemplate, true, userDlyFormsInfo, false);
            }
            catch (Exception ex)
            {
                // Any failure while loading the template or printing is shown to the user and
                // logged, and is not rethrown.
                ShowInfoMessage(GetResourceString(165478));
                LogErrorFormat(logger, GetResourceString(165524), ex);
            }
        }
        #endregion


        #region 方法 ButtonMenuItemClick
        public void ButtonMenuItemClickCommandExecute(ButtonId id)
        {
            try
            {
                // Buttons not listed here fall through to the default branch and do nothing.
                switch (id)
                {
                    case ButtonId.NewCnPreview:
                        PrintSelectedTrades();
                        break;

                    case ButtonId.DeliveryPrinter:
                        DeliveryPrinter();
                        break;

                    case ButtonId.CompletelyRemove:
                        ProcessSelectedTrades();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors from the handlers are only logged here; no message box is shown.
                LogErrorFormat(logger, GetResourceString(165630), e);
            }
        }

        /// <summary>
        /// 处理选中的记录
        /// </summary>
        private void ProcessSelectedTrades()
        {
            SelectionState selection = new SelectionState();
            selection.owner = this;
            selection.tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            //检验是否选中
            if (selection.tradeList == null || GetTradeCount(selection.tradeList) <= 0)
            {
                string message = (string)GetResourceString(165898);
                ShowMessageBox(message, GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Cancelling the confirmation, which shows the selected count, leaves the data
            // unchanged.
            if (ShowMessageBox(FormatTextArray(GetResourceString(165708), GetTradeCount(selection.tradeList)), GetResourceString(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            ProcessScope scope = new ProcessScope();
            scope.ViewModel = selection;
            scope.processCount = GetTradeCount(selection.tradeList);
            // The wait message is shown only above 100 trades, so exactly 100 does not trigger it.
            if (scope.processCount > 100)
            {
                MainWindow.GetViewModel().SetWaitMessage((string)GetResourceString(165872));
            }
            // Deletion runs on a task from the shared factory, so this method returns before the
            // trades are removed.
            Action action = new Action(scope.DeleteSelectedTrades);
            GoodsShortNameViewModel.StartTask(GoodsShortNameViewModel.GetTaskFactory(), action);
        }

        /// <summary>
        /// 在等待窗口中执行选中记录
        /// </summary>
        private void RunWithProgressWindow()
        {
            PrintJobContext context = new PrintJobContext();
            context.ViewModel = this;
            context.selectedItems = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            //检验是否选中
            if (GetTradeCount(context.selectedItems) == 0)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(165928), GetResourceString(732));
                return;
            }
            context.msg = (string)FormatTextArray(GetResourceString(165976), GetTradeCount(context.selectedItems));
            if (ShowMessageBox(context.msg, GetResourceString(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            // These checks run after the user confirms; a single trade with missing login text or
            // trade number stops the whole batch.
            if (context.selectedItems.FirstOrDefault(IsMissingLoginText) != null)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(166062), GetResourceString(732));
                return;
            }
            if (context.selectedItems.FirstOrDefault(IsMissingTradeNo) != null)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(166096), GetResourceString(732));
                return;
            }
            // The message text is cleared so the background run starts with an empty message.
            context.msg = string.Empty;
            context.waitWin = new ProgressWindow((string)GetResourceString(166128));
            // The progress window is shown before the task starts, so it is already visible while
            // ExecuteTrades runs.
            PrintJobContext.ShowWindow(context.waitWin);
            Action action = new Action(context.ExecuteTrades);
            PrintDlyAndInvoiceViewModel.StartTask(new Task(action));
        }

        private void RefreshTrades2()
        {
            RefreshTrades();
        }
        #endregion

        #region 方法 ExistsDlyBill
        /// <summary>
        /// 检查运单号是否存在
        /// </summary>
        private bool ExistsDlyBill(List<TradeInfo> selectedTidList, string itemDlyBillNo)
        {
            BillNoFilter billNoFilter = new BillNoFilter();
            billNoFilter.itemDlyBillNo = itemDlyBillNo;
            // Only the selected trades whose waybill number matches the given one are gathered
            // into the trade list.
            IEnumerable<TradeInfo> binfo = selectedTidList.Where(billNoFilter.MatchesItemBillNo);
            string tids = binfo.Aggregate(string.Empty, FormatTradeMessage);
            // The waybill number is escaped for MySQL before it goes into the condition text; a
            // null number stays null, and string.Format writes it as an empty string.
            string escapedBillNo = billNoFilter.itemDlyBillNo == null ? null : MySqlHelper.EscapeString(billNoFilter.itemDlyBillNo);
            // Substring(1) drops the first character of the text built by FormatTradeMessage, and
            // it throws if that text is empty.
            string tmpWhereTid = string.Format(Resources2.ResourceLookup.GetString2(129466), escapedBillNo, tids.Substring(1));
            return bllTrade.ExistsDlyBillNo(tmpWhereTid);
        }
        #endregion

    }
}
