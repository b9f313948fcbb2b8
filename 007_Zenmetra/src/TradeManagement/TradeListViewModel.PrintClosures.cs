/*
 * Prints, previews or exports delivery bills for groups of trades keyed by a shop id string.
 * BatchPrintContext either sends each merged trade to the hot receipt printer or shows a modal
 * bill report. In both cases it passes the group to UpdateTradesAfterPrint with 1. PreviewWorker
 * opens a non-modal preview of one group and changes no status. Each worker fills its state
 * object's key, trade list and shop before using them. ExportProgressState writes the export file,
 * shows a message in the progress window, pauses, then closes that window.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using App.Printing;
using ShopDeliveryBillExport;
using DeliveryBills;
using Dialogs;
using Filtering;
using LoginSupport;
using Receipts.Printing;
using Resources2;

#endregion

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener
    {
        /// <summary>
        /// Per-group data, filled in by PrintGroupBills before any printing starts.
        /// </summary>
        private sealed class PrintBatchState
        {
            public string key;
            public List<TradeInfo> tmp;
            public ShopInfo shopInfo;
        }

        private sealed class BatchPrintContext
        {
            public PrintBatchState State;
            public KeyValuePair<string, List<TradeInfo>> templist;
            public TradeListViewModel ViewModel;

            public void PrintGroupBills()
            {
                State.key = templist.Key;
                // The key must be numeric text: Convert.ToInt32 throws FormatException on other
                // text.
                var shopId = Convert.ToInt32(State.key);
                // Sorting by PrintNo puts both the hot print list and the bill dataset in
                // print-number order.
                State.tmp = templist.Value.OrderBy(t => t.PrintNo).ToList();
                State.shopInfo = ShopLoader.LoadShopCollection().Get(shopId);

                Dictionary<int, List<TradeInfo>> groups;
                // Only the returned list drives hot printing, with one PrintTrade call per tuple.
                List<Tuple<string, TradeInfo>> printlist = TradeMerger.GroupTradesByMd5(State.tmp, out groups);

                if (ViewModel.isHotPrintShipBill)
                {
                    //打印
                    foreach (var item in printlist)
                    {
                        // The settings are loaded again and a new printer is built for every entry
                        // in the list.
                        HotPrintSetting hotSetting = HotPrintSettingStore.Load();
                        ReceiptPrinter printer = new ReceiptPrinter(hotSetting, 0, 0);
                        // The callback sets ShipBillStatus to 1 on the reported trade, whatever
                        // the ended flag says.
                        printer.PrintEndNotice = (trade, ended) => trade.ShipBillStatus = 1;
                        printer.PrintTrade(item.Item2);
                    }
                    // The whole sorted group is updated after the loop, and the return skips the
                    // bill report path.
                    ViewModel.UpdateTradesAfterPrint(State.tmp, 1);
                    return;
                }

                //发票
                var costDataset = DeliveryBillBuilder.BuildDeliveryDataSet(State.tmp, State.shopInfo);
                // If no dataset can be built, a message is shown and no trade status changes.
                if (costDataset == null)
                {
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(339264));
                    return;
                }

                var billReport = new BillReportView(false, ViewModel.m_SettingsSelected, State.shopInfo);
                DeliveryBillSettingInfo setting = new Zenmetra.BLL.DeliveryBillSetting().GetModel(shopId);
                // A missing setting is replaced by a default instance so PrintStub can still be
                // read; the stub prints only when PrintStub is exactly "T".
                if (setting == null)
                    setting = new DeliveryBillSettingInfo();

                billReport.ViewModel.SetUIData(costDataset, true, setting.PrintStub == "T");

                // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or
                // null) leaves the trades unchanged.
                if (billReport.ShowDialog().GetValueOrDefault())
                {
                    ViewModel.UpdateTradesAfterPrint(State.tmp, 1);
                }
            }
        }

        private sealed class PrintContext
        {
            public string key;
            public List<TradeInfo> tmp;
            public ShopInfo shopInfo;
            public TradeListViewModel Owner;
        }

        private sealed class PreviewWorker
        {
            public PrintContext State;
            public KeyValuePair<string, List<TradeInfo>> templist;

            /// <summary>
            /// Unlike PrintGroupBills, this keeps the list's given order, passes true for preview
            /// mode and false to SetUIData, and updates no trade.
            /// </summary>
            public void OpenBillPreview()
            {
                State.key = templist.Key;
                var shopId = Convert.ToInt32(State.key);
                State.tmp = templist.Value;
                State.shopInfo = ShopLoader.LoadShopCollection().Get(shopId);

                //发票
                var costDataset = DeliveryBillBuilder.BuildDeliveryDataSet(State.tmp, State.shopInfo);
                if (costDataset == null)
                {
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(339290));
                    return;
                }

                var billReport = new BillReportView(true, State.Owner.m_SettingsSelected, State.shopInfo);
                DeliveryBillSettingInfo setting = new Zenmetra.BLL.DeliveryBillSetting().GetModel(shopId);
                if (setting == null)
                    setting = new DeliveryBillSettingInfo();

                billReport.ViewModel.SetUIData(costDataset, false, setting.PrintStub == "T");
                // Show is non-modal and returns at once, so nothing here waits for the preview to
                // close.
                billReport.Show();
            }
        }

        private sealed class ExportContext
        {
            public SaveFileDialog SaveDialog;
            public DeliveryBillExporter helper;
        }

        private sealed partial class ExportProgressState
        {
            public ExportContext Export;
            public ProgressWindow waitWin;

            /// <summary>
            /// The order matters: the file is written first, the finish message is shown, the 1000
            /// pause leaves it visible, and only then does the window close.
            /// </summary>
            public void RunExport()
            {
                ExportToFile(Export.helper, GetFileName(Export.SaveDialog));
                SetProgressMessage(waitWin.ViewModel, SellerSessionSync.SellerSessionRefresher.LoadMessageText(339318));
                Pause(1000);
                CloseProgressWindow(waitWin);
            }

            /// <summary>
            /// Returns the path chosen in the save dialog, which is the export target.
            /// </summary>
            internal static string GetFileName(FileDialog dialog)
            {
                return dialog.FileName;
            }
        }
    }
}
