/*
 * Records per-trade results of a shipping-order batch and shows the resulting delivery bills.
 * ProcessTrade registers each trade id once, with its group key, in indexedNames, and copies print
 * numbers from tradesByGroup. Once pendingTrades is empty, it stamps printedTrades, passes them to
 * the callback and, after the last file, ends the batch. HandleSendFailure stops the run and
 * reports the error. OpenBillReport turns one shop's trades into a bill report shown as a modal
 * dialog.
 */
using DevExpress.Mvvm.Native;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 京东一体面单打印viewModel
    /// </summary>
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 处理单笔下单结果
        /// </summary>
        private void ProcessTrade(TradeInfo row)
        {
            // Any failure is logged and rethrown, so the caller still sees it.
            try
            {
                //单号不存在
                if (!indexedNames.ContainsKey(row.TradeId))
                {
                    //发货过则不再发货
                    indexedNames.Add(row.TradeId, Filtering.TradeMerger.BuildGroupKey(row));
                    //添加下单时生成的打印编号 
                    if (tradesByGroup.ContainsKey(row.TradeId))
                    {
                        // Print numbers come from the group stored under this trade id, if there
                        // is one.
                        List<TradeInfo> list = tradesByGroup[row.TradeId];
                        trade.UpdatePrintNo(list);
                    }
                }
                // An empty pendingTrades queue means the batch is done. Clearing indexedNames lets
                // the next batch register the same trade ids again.
                if (pendingTrades.Count == 0)
                {
                    indexedNames.Clear();
                    string strStationFlag = formName;
                    foreach (var item in printedTrades)
                    {
                        item.DlyForm = strStationFlag;
                        // Every printed trade takes the carrier of the row that finished the
                        // batch; a null carrier becomes an empty string.
                        item.DlyCorp = row.DlyCorp ?? "";
                        item.DlyCorpCode = row.DlyCorpCode ?? "";
                        item.DlyBillStatus = 1;
                    }
                    if (hander != null)
                    {
                        // The callback gets the whole printed list at once, with 0 as its second
                        // argument.
                        hander(printedTrades, 0);
                    }
                    //本次批量执行完成
                    if (TradeInfos.Count == fileIndex + 1)
                    {
                        // This step runs only when fileIndex points at the last entry, e.g.
                        // fileIndex 2 with 3 TradeInfos.
                        isBusy = true;
                        // Garroren batches stay open with sending re-enabled; any other batch closes
                        // the window.
                        if (isGarroren)
                        {
                            CancelSendKDEnabled = false;
                            SendFHEnabled = true;
                            CloseEnabled = true;
                        }
                        else
                        {
                            OwnerWindow.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("下单失败", ex);
                throw;
            }
        }

        /// <summary>
        /// 下单失败时停止并提示
        /// </summary>
        private void HandleSendFailure(Exception e)
        {
            SetSendKDText(Resources2.ResourceLookup.GetString2(129442));
            // The run is marked stopped and WorkAvailable is reset before the error message is
            // shown.
            IsStopped = true;
            WorkAvailable.Reset();
            Dialogs.MessageBoxHelper.ShowMessage(OwnerWindow, e.Message);
        }

        /// <summary>
        /// 生成下单显示的面单
        /// </summary>
        private void OpenBillReport(KeyValuePair<string, List<TradeInfo>> templist)
        {
            try
            {
                string key = templist.Key; //siteId是店铺id
                // A non-numeric key throws here; the exception is logged and rethrown below.
                int shopId = Convert.ToInt32(key); //siteId是店铺id
                List<TradeInfo> tmp = templist.Value;
                ShopInfo shopInfo = LoginSupport.ShopLoader.LoadShopCollection().Get(shopId);

                DeliveryDataSet data = DeliveryBills.DeliveryBillBuilder.BuildDeliveryDataSet(tmp, shopInfo);
                var billReportView = new BillReportView(false, appConfigs, shopInfo);
                DeliveryBillSettingInfo setting;
                Zenmetra.BLL.DeliveryBillSetting ps = new Zenmetra.BLL.DeliveryBillSetting();
                setting = ps.GetModel(shopId);
                // If the shop has no saved settings, defaults are used, so reading PrintStub
                // cannot hit null. The stub prints only when PrintStub is exactly "Y".
                if (setting == null)
                {
                    setting = new DeliveryBillSettingInfo();
                }
                //京东没申请到单号也要能打印
                billReportView.ViewModel.SetUIData(data, true, setting.PrintStub == "Y");
                // ShowDialog blocks until the report window is closed.
                billReportView.ShowDialog();
            }
            catch (Exception ex)
            {
                logger.Error("京东打印面单", ex);
                throw;
            }
        }
    }
}
