/*
 * Handles ship-bill and memo actions on the trade grid: previewing and exporting delivery bills,
 * starting delivery printing, saving flags and memos to an online shop, and writing delivery bill
 * numbers into seller remarks. Each action works on the checked rows of GridTrade. Three of the
 * five actions first require exactly one selected shop in the main view model's shop binding.
 * Previews are grouped per shop and queued on the main window's dispatcher, exports run on a
 * background Task behind a progress window, and remark edits are saved through tradeService before
 * the grid is refreshed.
 */
using DevExpress.Xpf.Grid;
using Dialogs;
using DeliveryBills;
using Resources2;
using PrintTools;
using ServerSync;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ShopLogin;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using Zenmetra.ViewModels.TradeEditing;
using AppConfigProvider;
using ShopDeliveryBillExport;

namespace TradeManagement
{
    partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// Opens one bill preview per shop group. Every worker shares this single PrintContext, so
        /// its key, tmp and shopInfo are reset once, before any worker is queued.
        /// </summary>
        private void PreviewPrintShipBill()
        {
            PrintContext context = new PrintContext();
            context.Owner = this;
            // Returns without a message of its own when the trade-group check fails.
            if (!PrintCheckHelper.ValidateTradeGroups(1, null))
            {
                return;
            }
            List<TradeInfo> list = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>(false));
            // Groups the checked trades by a string key. For example, four trades from two shops
            // give two entries and so two previews.
            Dictionary<string, List<TradeInfo>> supperMaps = DeliveryBillBuilder.GroupTradesByShop(list);
            context.key = string.Empty;
            context.tmp = null;
            context.shopInfo = null;
            // A null map or a zero grouped count shows an information message and previews
            // nothing.
            if (supperMaps == null || PrintDlyAndInvoiceViewModel.GetGroupedTradeCount(supperMaps) <= 0)
            {
                ShowMessageWithButtons(GetResourceText(164106), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            else
            {
                // Reloads m_SettingsSelected from the config service before any preview is queued.
                m_SettingsSelected = appConfigService.GetModelList(null);
                foreach (var item in supperMaps)
                {
                    PreviewWorker worker = new PreviewWorker();
                    worker.State = context;
                    worker.templist = item;
                    // Each preview is passed to the main window's dispatcher with an empty
                    // argument array, and this loop does not wait for it.
                    App.Orders.TradeFieldAccessors.InvokeOnDispatcher(App.Orders.TradeFieldAccessors.GetDispatcher(GetMainWindow()), new ThreadStart(worker.OpenBillPreview), new object[0]);
                }

                TrackStatistic(StatisticEnums.预览发货单);

                return;
            }
        }

        /// <summary>
        /// Export needs exactly one shop. No selected shop and more than one login each get their
        /// own message and stop the export.
        /// </summary>
        private void ExportShipBill()
        {
            List<TradeInfo> list = null;
            if (GetSelectedShop(GetShopsBinding(GetMainViewModel())) == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732)); return;
            }
            else if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732)); return;
            }
            else
            {
                list = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>(false));
                SaveTradesToFile(list);
                return;
            }

        }

        /// <summary>
        /// An empty or null list only shows the nothing-selected message. Otherwise the user picks
        /// a file and the export runs in the background.
        /// </summary>
        private void SaveTradesToFile(List<TradeInfo> c)
        {
            if (c != null && c.Count > 0)
            {
                try
                {
                    ExportContext exportContext = new ExportContext();
                    // The default name is the current time, formatted with a resource pattern,
                    // plus a resource suffix. Exports in the same formatted time unit therefore
                    // propose the same name.
                    string name = DateTime.Now.ToString(ResourceLookup.GetString2(20388)) + ResourceLookup.GetString2(196898);
                    exportContext.SaveDialog = new Microsoft.Win32.SaveFileDialog();
                    exportContext.SaveDialog.Filter = ResourceLookup.GetString2(266876);
                    exportContext.SaveDialog.FileName = name;
                    // Grouping and building the exporter happen before the dialog opens, so they
                    // run even when the user cancels.
                    Dictionary<string, List<TradeInfo>> dict = DeliveryBillBuilder.GroupTradesByShop(c);
                    exportContext.helper = new DeliveryBillExporter(dict);
                    bool? result = exportContext.SaveDialog.ShowDialog();
                    // ShowDialog returns a nullable bool, and only an explicit true starts the
                    // export. Cancelling or closing the dialog does nothing.
                    if (result != null && result.Value == true)
                    {
                        ExportProgressState progressState = new ExportProgressState();
                        progressState.Export = exportContext;
                        progressState.waitWin = new ProgressWindow(ResourceLookup.GetString2(266920));
                        progressState.waitWin.Show();
                        // The progress window is shown on the calling thread before the task
                        // starts. It is stored with the export context in progressState, which the
                        // task receives.
                        Action action = new Action(progressState.RunExport);
                        new System.Threading.Tasks.Task(action).Start();
                    }


                }
                catch (Exception ex)
                {
                    // Catches failures from the dialog, the grouping or the exporter setup.
                    // Exceptions inside the started task are not caught here, because this code
                    // only starts it.
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(266954) + ex.Message, ResourceLookup.GetString2(129454), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // Recorded whether the user saved, cancelled or saw an error.
                ServerSyncJob.TrackStatistic(StatisticEnums.导出发货单);

            }
            else
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(164106), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Information);
            }


        }
        private void Printing()
        {
            // The flag is set before DeliveryPrinter is called.
            IsDeliveryPrinted = true;
            DeliveryPrinter();
            TrackStatistic(StatisticEnums.套打);
        }

        /// <summary>
        /// Saves flags and memos for the checked trades to the shop's platform. It needs one
        /// selected shop of a supported type, and a login that matches the shop. Any failed or
        /// mismatched login ends the method silently.
        /// </summary>
        private void FlagMemoSave()
        {
            Zenmetra.ViewModels.LoginInfo loginmodel = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (loginmodel == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }
            else if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }
            // The shop type name is reused in both the unsupported-platform message and the
            // no-trades message.
            string shopTypeName = (string)GetShopTypeName(GetShopType(loginmodel));
            if (IsShopTaoBao(loginmodel))
            {
                // Login runs only when the shop is not already online. loginmodel is passed by
                // ref, so the login call may replace it.
                if (!ThreePlTradeViewModel.IsLoginOnline(loginmodel))
                {
                    string result = "";
                    if (!Zenmetra.Services.TBShopReptile.LoginTaoBao(ref loginmodel, out result, (string)GetResourceText(92730)))
                    {
                        return;
                    }
                    // Stops when the identity returned by the login differs from the shop's own
                    // ident, for example after logging into a different account.
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginmodel), result))
                    {
                        return;
                    }
                }
            }
            else if (IsShopJD(loginmodel))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginmodel))
                {
                    // Item1 reports success and Item2 carries the identity used for the ident
                    // check.
                    Tuple<bool, string> loginResult = JdAuthHelper.LoginWithShop(ref loginmodel, (string)GetResourceText(92722));
                    if (!loginResult.Item1)
                    {
                        return;
                    }
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginmodel), loginResult.Item2))
                    {
                        return;
                    }
                }
            }
            else if (IsShop1688(loginmodel))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginmodel))
                {
                    string result = "";
                    if (!LoginFlow.RunLoginFlow(ref loginmodel, out result, (string)GetResourceText(82236)))
                    {
                        return;
                    }
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginmodel), result))
                    {
                        return;
                    }
                }
            }
            else
            {
                // Any platform other than the three above is rejected with a message naming its
                // type.
                ShowMessageBox(FormatWithArg(GetResourceText(266988), shopTypeName), GetResourceText(732));
                return;
            }
            List<TradeInfo> tradelist = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradelist == null || CountTrades(tradelist) == 0)
            {
                ShowMessageBox(FormatWithArg(GetResourceText(267018), shopTypeName), GetResourceText(732));
                return;
            }
            // The dialog gets the possibly updated loginmodel. The statistic is recorded after
            // ShowDialog returns.
            Zenmetra.FlagMemoSave mFlag = new Zenmetra.FlagMemoSave(loginmodel, tradelist);
            mFlag.ShowDialog();
            TrackStatistic(StatisticEnums.将旗标和备注保存到淘宝);
        }

        /// <summary>
        /// Writes each checked trade's delivery bill number into its seller remark and saves the
        /// trade. Trades without a bill number are skipped, and both counts are reported at the
        /// end.
        /// </summary>
        private void AddDlyNoToMemo()
        {
            Zenmetra.ViewModels.LoginInfo loginmodel = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (loginmodel == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }
            if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }

            int updatesum = 0, notupdatetotal = 0;
            List<TradeInfo> tradelist = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradelist == null || CountTrades(tradelist) == 0)
            {
                ShowMessageBox(GetResourceText(267080), GetResourceText(732));
                return;
            }
            // The confirmation shows the trade count, and any answer other than OK cancels before
            // anything changes.
            bool product = ShowMessageWithButtons(FormatWithArg(GetResourceText(267134), CountTrades(tradelist)), GetResourceText(246902), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            if (!product)
            {
                return;
            }
            foreach (TradeInfo item in tradelist)
            {
                if (!IsNullOrEmptyString(GetTradeDlyBillNo(item)))
                {
                    // A null or empty remark is treated as "" before it is combined with the bill
                    // number.
                    object sellerRemark = IsNullOrEmptyString(GetSellerRemark(item)) ? "" : GetSellerRemark(item);
                    // The new remark comes from ExtractTextBetween, using the old remark, the bill
                    // number and two resource strings.
                    SetSellerRemark(item, ExtractTextBetween((string)sellerRemark, GetTradeDlyBillNo(item), (string)GetResourceText(267198), (string)GetResourceText(264184)));
                    // Each trade is saved on its own, so an earlier save stays in place if a later
                    // one fails.
                    UpdateTrade(tradeService, item);
                    updatesum++;
                }
                else
                {
                    notupdatetotal++;
                }
            }
            RefreshGridData(GridTrade);
            // For example, five checked trades with three bill numbers give the parts: text, "2",
            // text, "3", text, "3", text. The updated count appears twice.
            string[] messageParts = new string[7];
            messageParts[0] = (string)GetResourceText(264206);
            messageParts[1] = notupdatetotal.ToString();
            messageParts[2] = (string)GetResourceText(267214);
            messageParts[3] = updatesum.ToString();
            messageParts[4] = (string)GetResourceText(264240);
            messageParts[5] = updatesum.ToString();
            messageParts[6] = (string)GetResourceText(267226);
            ShowMessage(ConcatStrings(messageParts));
            TrackStatistic(StatisticEnums.加快递单号到订单备注);
        }


    }
}
