/*
 * Turns the trade list's menu-button clicks into actions on the trades checked in GridTrade,
 * mostly printing, auditing, unmerging, importing tracking numbers and copying remarks.
 * ButtonMenuItemClickCommandExecute maps each ButtonId to a handler. Most handlers read the
 * checked rows with Ext_GetSelectedChecked, save each changed trade through UpdateTrade with
 * tradeService, and then call RefreshGridData once so the grid shows the saved values. User-facing
 * text comes from GetResourceText, and most handlers return early after a message or a declined
 * prompt, before anything is saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.Views;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler
    {
        #region ButtonClick

        /// <summary>
        /// Both ship-bill cases call the same PrintShipBill and differ only in the
        /// isHotPrintShipBill value that is stored first, so that assignment must stay ahead of the
        /// call.
        /// </summary>
        public void ButtonMenuItemClickCommandExecute(ButtonId obj)
        {
            switch (obj)
            {
                case ButtonId.PrintShipBill://直接打印物流面单
                    isHotPrintShipBill = false;
                    PrintShipBill();
                    break;
                case ButtonId.HotPrintShipBill://快捷打印物流面单
                    isHotPrintShipBill = true;
                    PrintShipBill();
                    break;
                case ButtonId.PreviewPrintShipBill:
                    PreviewPrintShipBill();
                    break;
                case ButtonId.FreePrint://打印
                    FreePrintCommand.Execute(null);
                    break;
                case ButtonId.MergedTrade:
                    break;
                case ButtonId.SplitTrade:
                    break;
                case ButtonId.SuspendedTrade:
                    break;
                case ButtonId.AllTrade:
                    break;
                case ButtonId.AllPaidTrade:
                    break;
                case ButtonId.SendWeitPaySms:
                    break;
                case ButtonId.SendDlySms:
                    break;
                case ButtonId.SendOtherSms:
                    break;
                case ButtonId.SMSLog:
                    break;
                case ButtonId.SMSRecharge:
                    break;
                case ButtonId.SMSTemplateCenter:
                    break;
                case ButtonId.PreviewdeliveryPrinter://预览发货单打印
                    PreviewdeliveryPrinter();
                    break;
                case ButtonId.CnPreviewdeliveryPrinter:
                    ShowCaiNiaoTemplate(CnWorkType.Preview);
                    break;
                case ButtonId.DeliveryPrinter://发货单打印
                    // IsDeliveryPrinted is reset to false before every DeliveryPrinter run started
                    // from this button.
                    IsDeliveryPrinted = false;
                    DeliveryPrinter();
                    break;
                case ButtonId.CnDeliveryPrinter:
                    ShowCaiNiaoTemplate(CnWorkType.Print);
                    break;
                case ButtonId.Unmerge:
                    UnmergeCheckedTrades(GridTrade);
                    break;
                case ButtonId.ProcessIssue:
                    break;
                case ButtonId.CreatePackage:
                    break;
                case ButtonId.SplitPackage://拆分大包
                    break;
                case ButtonId.MergePackage://合并大包
                    break;
                case ButtonId.IgnoreIssue:
                    break;
                case ButtonId.Printing://打印列表
                    Printing();
                    break;
                case ButtonId.ChooseDate://日期
                    ChooseDateIsOpen = true;
                    break;
                case ButtonId.CloseChooseDate://关闭日期
                    ChooseDateIsOpen = false;
                    break;
                case ButtonId.ConfirmChooseDate://确认日期
                    // After the login check the date popup is closed, and the selected index is
                    // stored as an integer in the config file under the two resource-text keys.
                    CheckLoginInfo();
                    ChooseDateIsOpen = false;
                    WriteIniInt(GetConfigFilePath(), GetResourceText(75336), GetResourceText(263842), ChooseDateSelectedIndex);
                    break;
                case ButtonId.NewCnPreview:
                    PrintSelectedTrades();
                    break;
                case ButtonId.AdvancedSearch://高级搜索
                    AdvancedSearch();
                    break;
                case ButtonId.HqSMS:
                    break;
                case ButtonId.ThreePL://三方物流订单
                    // A new ThreePlTrade window is created on each click and handed to ShowWindow.
                    var tw = new ThreePlTrade();
                    ShowWindow(tw);
                    break;
                case ButtonId.Audit://审核
                    AuditCheckedTrades();
                    break;
                case ButtonId.Unaudit://反审核
                    UnauditCheckedTrades();
                    break;
                case ButtonId.DroptDlyBillNo://弃用当前物流及跟踪号
                    var newDlyBillNo = new ImportTradeNo();
                    // The handler is attached to the new window's view model before the window is
                    // shown. Because each click creates a new ImportTradeNo, each window raises
                    // the event into OnImportDlyNoChanged through its own subscription.
                    newDlyBillNo.viewModel.ImportDlyNoChangeEvent += OnImportDlyNoChanged;
                    ShowWindow(newDlyBillNo);
                    break;
                case ButtonId.Invoice://发票
                    OpenInvoiceTrades();
                    break;
                case ButtonId.PickTable://拣货表
                    ShowPickTable();
                    break;
                case ButtonId.FlagMemoSave:
                    FlagMemoSave();
                    break;
                case ButtonId.Balance:
                    break;
                case ButtonId.ColumnSelecter:
                    // The column-selector window receives GridTrade itself, so its choices act on
                    // this grid.
                    ShowWindow(new SelectTradeSelecterTemplate(GridTrade));
                    break;
                case ButtonId.RefreshTradeCount:
                    RefreshTradeCount();
                    break;
                case ButtonId.ImportDlyBillNo:
                    ImportDlyBillNo();
                    break;
                case ButtonId.DeliveryResend:
                    DeliveryResend();
                    break;
                case ButtonId.PickDocument:
                    ShowPickDocument();
                    break;
                case ButtonId.CompletelyRemove:
                    CompletelyRemoveCheckedTrades();
                    break;
                case ButtonId.ExportShipBill:
                    ExportShipBill();
                    break;
                case ButtonId.AddDlyNoToMemo:
                    AddDlyNoToMemo();
                    break;
                case ButtonId.DelayRecTime:
                    SyncTaoBaoDeliveries();
                    break;
                case ButtonId.AddMsgNoToRemarks:
                    AddMsgNoToRemarks();
                    break;
                case ButtonId.PreviewPrintPickingBill:
                    break;
                case ButtonId.PrintPrintPickingBill:
                    break;
            }
        }

        /// <summary>
        /// Runs when the import window reports new tracking numbers. The checks run in a fixed
        /// order: checked trades first, then an empty number list, then too few numbers. For
        /// example, with 5 trades checked and 3 numbers, the third check stops the run. Fewer
        /// numbers than trades is refused, but more numbers than trades passes. Only a Yes to the
        /// count prompt opens TradeUpdateProcess.
        /// </summary>
        private void OnImportDlyNoChanged(object sender, ImpertTradeNoEventArgs e)
        {
            var queue = e.DlyNoModels;
            var tlist = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tlist == null || CountTrades(tlist) == 0)
            {
                ShowMessage(GetResourceText(263402));
                return;
            }
            if (queue == null || GetStringListCount(queue) == 0)
            {
                ShowMessage(GetResourceText(263428));
                return;
            }
            if (GetStringListCount(queue) < CountTrades(tlist))
            {
                ShowMessage(GetResourceText(263470));
                return;
            }

            // The prompt shows the number of checked trades, the same count that was compared with
            // the number list above.
            var question = (string)FormatWithArg(GetResourceText(263530), CountTrades(tlist));
            if (ShowMessageWithButtons(question, GetResourceText(134202), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            List<TradeInfo> resultchcos;
            // The trades refused their number come back through the out list. It is read only when
            // the dialog returns true, and a null or false result ends here.
            var f = new TradeUpdateProcess(tlist, queue, out resultchcos);
            var dres = f.ShowDialog();
            if (dres != true) return;

            // Checks are cleared only after the dialog returned true, so a cancelled update leaves
            // the selection in place.
            UncheckAllRows(GridTrade);
            // When no trade was refused, the method returns without the message.
            if (CountTrades(resultchcos) <= 0) return;

            foreach (var item in resultchcos)
            {
                // Each refused trade is found by its trade number in the grid column named by the
                // resource text and then highlighted. The highlights stay on screen after the
                // checks are cleared.
                var rowhandle = FindRowByTradeNo(GridTrade, GetResourceText(19062), GetTradeNo(item));
                HighlightRow(GridTrade, rowhandle);
            }
            ShowMessage(GetResourceText(263570));
        }

        /// <summary>
        /// Copies each checked trade's buyer remark into its seller remark. Exactly one shop must
        /// be selected: a missing shop and more than one selected shop each stop with a message
        /// before any trade is read.
        /// </summary>
        private void AddMsgNoToRemarks()
        {
            var loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (loginInfo == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }
            if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }

            // These counters feed the summary message. A trade with an empty buyer remark counts
            // as skipped, and each other trade counts as updated.
            int updated = 0;
            int skipped = 0;
            var trades = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (trades == null || CountTrades(trades) == 0)
            {
                ShowMessageBox(GetResourceText(264064), GetResourceText(732));
                return;
            }
            // Any answer other than OK returns before any trade is changed.
            if (ShowMessageWithButtons(FormatWithArg(GetResourceText(264120), CountTrades(trades)), GetResourceText(246902), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;

            foreach (var trade in trades)
            {
                if (IsNullOrEmptyString(GetBuyerRemark(trade)))
                {
                    skipped++;
                    continue;
                }
                // A null or empty seller remark becomes "" so that ExtractTextBetween always
                // receives a string.
                var sellerRemark = (string)(IsNullOrEmptyString(GetSellerRemark(trade)) ? "" : GetSellerRemark(trade));
                // The two replacements are chained. The second runs on the output of the first, so
                // text produced by the first replacement can be matched by the second.
                var buyerRemark = (string)ReplaceText(ReplaceText(GetBuyerRemark(trade), GetResourceText(264178), GetResourceText(158284)), GetResourceText(264184), GetResourceText(158290));
                // The new seller remark is built by ExtractTextBetween from the old seller remark,
                // the cleaned buyer remark and two resource-text markers, so the existing seller
                // remark is passed in rather than simply overwritten.
                SetSellerRemark(trade, ExtractTextBetween(sellerRemark, buyerRemark, (string)GetResourceText(264190), (string)GetResourceText(264184)));
                // Each trade is saved as soon as it is changed, so trades saved before a failure
                // stay saved.
                UpdateTrade(tradeService, trade);
                updated++;
            }

            // The grid is refreshed once after the loop, not once per trade.
            RefreshGridData(GridTrade);
            // The summary message is built from seven parts: resource text alternating with the
            // counters, joined by ConcatStrings.
            var parts = new string[7];
            parts[0] = (string)GetResourceText(264206);
            parts[1] = skipped.ToString();
            parts[2] = (string)GetResourceText(264214);
            parts[3] = updated.ToString();
            parts[4] = (string)GetResourceText(264240);
            parts[5] = updated.ToString();
            parts[6] = (string)GetResourceText(264252);
            ShowMessage(ConcatStrings(parts));
            // The usage statistic is recorded only after a confirmed run, including a run in which
            // every trade was skipped.
            TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.加买家留言到卖家备注);
        }

        /// <summary>
        /// 撤消合并单: the merged trades of the checked rows are undone (MergedTrade.Unmerge), both
        /// pages' Unmerge button.
        /// </summary>
        internal static void UnmergeCheckedTrades(DevExpress.Xpf.Grid.GridControl grid)
        {
            // Only checked trades with MergedId above zero take part. Their ids are reduced to
            // distinct values, so checked trades with MergedId 7, 7 and 9 send the array [7, 9].
            List<TradeInfo> trades = grid.Ext_GetSelectedChecked<TradeInfo>(false).FindAll(t => t.MergedId > 0);
            System.Tuple<bool, string> result = new Zenmetra.BLL.MergedTrade().Unmerge(trades.ConvertAll(t => t.MergedId).Distinct().ToArray());
            // On failure the message from Item2 is shown and no MergedId is changed.
            if (!result.Item1)
            {
                ShowMessage(result.Item2);
                return;
            }
            // On success the local trades get MergedId -1 so the refreshed grid no longer treats
            // them as merged. They are not saved through UpdateTrade here.
            trades.ForEach(t => t.MergedId = -1);
            RefreshGridData(grid);
        }

        // Rebuilt from its caller (审核): the checked trades not yet audited are marked audited and saved.
        private void AuditCheckedTrades() => SetCheckedAuditStatus(IsUnaudited, 1);

        // Rebuilt from its caller (反审核): the checked audited trades are marked unaudited and saved.
        private void UnauditCheckedTrades() => SetCheckedAuditStatus(IsAudited, 0);

        /// <summary>
        /// Applies one audit status to the checked trades that pass the filter, saving each trade
        /// separately and refreshing the grid once at the end. For example, with 4 trades checked
        /// and 1 of them already audited, the audit path passes the IsUnaudited filter for the
        /// other 3 only, so 3 trades are set to 1 and saved.
        /// </summary>
        private void SetCheckedAuditStatus(System.Func<object, bool> filter, byte status)
        {
            foreach (TradeInfo item in GridTrade.Ext_GetSelectedChecked<TradeInfo>(false))
            {
                if (!filter(item)) continue;
                SetAuditStatus(item, status);
                UpdateTrade(tradeService, item);
            }
            RefreshGridData(GridTrade);
        }

        #endregion
    }
}
