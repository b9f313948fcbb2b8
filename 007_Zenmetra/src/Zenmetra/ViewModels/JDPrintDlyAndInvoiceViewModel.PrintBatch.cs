/*
 * Part of the view model for the window that prints delivery bills and invoices. This code
 * prepares a batch of trades for printing, gets waybill numbers through App.JdApi.JdApiGateway,
 * and drives a start/stop worker loop. PreparePrintList groups the selected trades by shop. It
 * then either lets a modal dialog pick the printable subset or opens one bill report per group on
 * the UI dispatcher, and leaves the result in printableTrades for the hander callback. The shared
 * WorkAvailable event and the IsStopped flag gate the worker loop, and RunSendKDLoop and
 * ChangeKDStatus change both together with the button text. BuildTradeQueue fills tradesByGroup,
 * which WindowClosing later reads to reset trades in the groups listed in indexedNames.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using System.Windows;
using Zenmetra.Utility;
using System.Threading;
using System.Windows.Controls;
using Zenmetra.Views;
using System.Collections.Concurrent;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using JdSdk;
using JdSdk.Response.delivery;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印快递面单和发票页面的ViewModel.
    /// </summary>
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 获取订单对应的快递面单号.
        /// </summary>
        /// <returns></returns>
        private string GetDzmdDlyBillNo(TradeInfo tradeInfo, LoginInfo loginInfo)
        {
            // An empty result means no error: the method returns an empty string both when it
            // skips the trade and when it assigns a number, and returns a message text only on
            // failure.
            string strSendKDCode = string.Empty;
            ResultInfo du = null;
            JdSdk.Domain.Delivery.OrderInfoJosService.GetResultInfoDTO guDTO = null;
            try
            {
                UserDlyFormsInfo userDlyFormsInfo = this.selectedForm;
                // Only a selected form whose GetFormMdType is 1 gets a number from the gateway;
                // with no selected form, or any other type, the trade is left alone and no error
                // is reported.
                if (userDlyFormsInfo == null || GetFormMdType(userDlyFormsInfo) != 1)
                {
                    return strSendKDCode;
                }
                // A trade that already carries a bill number is never given a new one. This status
                // test and the plain bill-number test below both end with an empty result, so the
                // existing bill number alone decides.
                if ((PrintDlyAndInvoiceViewModel.GetShipStatus(tradeInfo) == 1 || PrintDlyAndInvoiceViewModelV2.GetStateInt(tradeInfo) == 3 || PrintDlyAndInvoiceViewModelV2.GetStateInt(tradeInfo) == 5 || PrintDlyAndInvoiceViewModelV2.GetStateInt(tradeInfo) == 105)
                    && !ThreePlTradeViewModel.IsNullOrEmptyText(PrintDlyAndInvoiceViewModel.GetDlyBillNo(tradeInfo)))
                {
                    return strSendKDCode;
                }
                if (!ThreePlTradeViewModel.IsNullOrEmptyText(PrintDlyAndInvoiceViewModel.GetDlyBillNo(tradeInfo)))
                {
                    return strSendKDCode;
                }
                // Without a customer code the gateway is never called, and the resource text is
                // returned as the error.
                if (ThreePlTradeViewModel.IsNullOrEmptyText(GetCustomerCode(loginInfo)))
                {
                    return LoadResourceText(139126);
                }

                // The range check runs before a waybill number is requested, so no number is
                // requested for a trade whose check fails; its result du also supplies the routing
                // fields copied at the end.
                du = global::App.JdApi.JdApiGateway.CheckDeliveryRange(tradeInfo, loginInfo);
                if (du == null)
                {
                    return LoadResourceText(139156);
                }
                // Result code 100 is the only accepted outcome; any other code is logged and its
                // message is wrapped into the returned text.
                if (GetResultCode(du) != 100)
                {
                    logger.ErrorFormat(LoadResourceText(139174), GetResultCode(du), GetResultMessage(du));
                    return string.Format(LoadResourceText(139348), GetResultMessage(du));
                }

                // Called with 1 as its second argument. The response code must match resource text
                // 42498 before any id is read, and only the first id of the list is used.
                guDTO = global::App.JdApi.JdApiGateway.GetWaybillCode(loginInfo, 1);
                if (guDTO == null)
                {
                    return LoadResourceText(139374);
                }
                if (!TradeManagement.TradeListViewModel.TextEquals(GetDtoCode(guDTO), LoadResourceText(42498)))
                {
                    logger.ErrorFormat(LoadResourceText(139420), GetDtoCode(guDTO), GetDtoMessage(guDTO));
                    return string.Format(LoadResourceText(139614), GetDtoMessage(guDTO));
                }
                // A null or empty id list counts as failure instead of being indexed.
                if (guDTO.DeliveryIdList == null || CountStrings(guDTO.DeliveryIdList) == 0)
                {
                    return LoadResourceText(139650);
                }

                string dlyBillNo = guDTO.DeliveryIdList[0];
                // The bill number and routing fields are written only after every check has
                // passed, so an early return writes nothing to tradeInfo.
                PrintDlyAndInvoiceViewModel.SetDlyBillNo(tradeInfo, dlyBillNo);
                SetSiteId(tradeInfo, GetSiteId(du));
                SetSiteName(tradeInfo, GetSiteName(du));
                SetRoad(tradeInfo, GetRoad(du));
                SetSourceSortCenterId(tradeInfo, GetSourceSortCenterId(du));
                SetSourceSortCenterName(tradeInfo, GetSourceSortCenterName(du));
                SetOriginalCrossCode(tradeInfo, GetOriginalCrossCode(du));
                SetOriginalTabletrolleyCode(tradeInfo, GetOriginalTabletrolleyCode(du));
                SetTargetSortCenterId(tradeInfo, GetTargetSortCenterId(du));
                SetTargetSortCenterName(tradeInfo, GetTargetSortCenterName(du));
                SetDestinationCrossCode(tradeInfo, GetDestinationCrossCode(du));
                SetDestinationTabletrolleyCode(tradeInfo, GetDestinationTabletrolleyCode(du));
                SetAging(tradeInfo, GetAging(du));
                SetAgingName(tradeInfo, GetAgingName(du));
            }
            catch (Exception ex)
            {
                // Any exception, including one from the gateway calls, is logged and its message
                // becomes the return value, so callers see it like any other error text.
                logger.Error(LoadResourceText(139690) + CnPrintContext.GetExceptionMessage(ex));
                strSendKDCode = (string)CnPrintContext.GetExceptionMessage(ex);
            }
            return strSendKDCode;
        }


        #region ChangeKDStatus
        /// <summary>
        /// 切换获取快递面的状态.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="printCancel"></param>
        public void ChangeKDStatus(TradeInfo row, bool printCancel)
        {
            ThreadStart threadStart = null;
            // The worker carries the trade and this view model as its owner; it is used only when
            // printCancel is false.
            SendKDWorker worker = new SendKDWorker();
            worker.row = row;
            worker.Owner = this;
            if (printCancel)
            {
                // Cancelling puts the loop into its stopped state: IsStopped is set, WorkAvailable
                // is reset, fileIndex steps back by one and the button shows the resource 129442
                // text.
                IsStopped = true;
                PrintDlyAndInvoiceViewModel.ResetEvent(WorkAvailable);
                fileIndex--;
                SetSendKDText(LoadResourceText(129442));
                return;
            }
            try
            {
                threadStart = new ThreadStart(worker.ProcessTrade);
                // Dispatcher.Invoke runs ProcessTrade synchronously on the owner window's UI
                // thread, so this call returns only after the trade has been processed, and an
                // exception from ProcessTrade surfaces here.
                OwnerWindow.Dispatcher.Invoke(threadStart, new object[0]);
            }
            catch (Exception exception)
            {
                // The failure goes to SendErrorHandler together with the worker and the exception,
                // and HandleSendFailure also runs on the UI thread.
                SendErrorHandler errorHandler = new SendErrorHandler();
                errorHandler.Step = worker;
                errorHandler.Error2 = exception;
                ThreadStart callback = new ThreadStart(errorHandler.HandleSendFailure);
                OwnerWindow.Dispatcher.Invoke(callback, new object[0]);
            }
        }
        #endregion

        #region RunSendKDLoop
        /// <summary>
        /// 切换快递面单获取的开始/暂停状态.
        /// </summary>
        private void RunSendKDLoop()
        {
            // The button text acts as the toggle. Any text other than resource 129410 starts the
            // loop, and that text stops it. For example, after a cancel the text is 129442, so the
            // next call sets 129410, clears IsStopped and sets WorkAvailable.
            if (BtnCancelSendKDText != LoadResourceText(129410))
            {
                try
                {
                    SetSendKDText(LoadResourceText(129410));
                    IsStopped = false;
                    PrintDlyAndInvoiceViewModel.SetEvent(WorkAvailable);
                }
                catch
                {
                    // If starting fails, the text, flag and event all go back to the stopped
                    // state, so the three stay consistent.
                    SetSendKDText(LoadResourceText(129442));
                    IsStopped = true;
                    PrintDlyAndInvoiceViewModel.ResetEvent(WorkAvailable);
                }
            }
            else
            {
                SetSendKDText(LoadResourceText(129442));
                IsStopped = true;
                PrintDlyAndInvoiceViewModel.ResetEvent(WorkAvailable);
            }
        }
        #endregion

        /// <summary>
        /// 准备打印列表,成功后禁用购买按钮并通知打印窗口.
        /// </summary>
        /// <param name="win"></param>
        private void ProcessPrintBatch(Window win)
        {
            // SendFHEnabled is disabled and isBatchPrepared is set only when preparation
            // succeeded; isBatchPrepared is one of the two conditions CloseCommandExecute
            // requires.
            if (PreparePrintList(selectedTrades))
            {
                SendFHEnabled = false;
                isBatchPrepared = true;
                if (hander != null)
                {
                    // The second argument 1 marks the prepared-batch notification; WindowClosing
                    // passes 0 when it reports reset trades.
                    hander(printableTrades, 1);
                }
            }
        }

        /// <summary>
        /// 按分组准备待打印的订单,有可打印的订单时返回true.
        /// </summary>
        /// <param name="tradesInfoList"></param>
        private bool PreparePrintList(List<TradeInfo> tradesInfoList)
        {
            // isLoaded becomes true on the first call and stays true.
            bool flaGetSetting = isLoaded;
            if (!flaGetSetting)
                isLoaded = true;
            // A null grouping ends preparation with false.
            Dictionary<string, List<TradeInfo>> dicTradeInfos = DeliveryBills.DeliveryBillBuilder.GroupTradesByShop(tradesInfoList);
            if (dicTradeInfos == null)
            {
                return false;
            }

            // appConfigs is reloaded on every preparation and is later passed to
            // TradeMerger.MergeTrades in BuildTradeQueue.
            appConfigs = appConfig.GetModelList(null);
            List<DeliveryBillSettingInfo> deliveryInfoList = new Zenmetra.BLL.DeliveryBillSetting().GetList();
            if (DeliveryBills.DeliveryBillBuilder.HasMixedPageSizes(dicTradeInfos, deliveryInfoList))
            {
                // When the groups need different page sizes, the modal PrintRemaind dialog decides
                // which trades are printable. Its hasPrintList becomes printableTrades, and a null
                // or empty list falls through to false.
                PrintRemaind prremind = new PrintRemaind(dicTradeInfos, appConfigs, deliveryInfoList, false);
                prremind.ShowDialog();
                printableTrades = prremind.ViewModel.hasPrintList;
                if (printableTrades != null && printableTrades.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                //子线程更新界面.
                PrintContext printContext = new PrintContext();
                // One PrintContext, starting with an empty key and null tmp and shopInfo, is
                // shared by every group's step, so anything a step stores in it is visible to the
                // steps that follow.
                printContext.key = string.Empty;
                printContext.tmp = null;
                printContext.shopInfo = null;
                foreach (var tempKV in dicTradeInfos)
                {
                    BillReportStep step = new BillReportStep();
                    step.Group = printContext;
                    step.OwnerViewModel = this;
                    step.templist = tempKV;
                    ThreadStart callback = new ThreadStart(step.OpenBillReport);
                    // Each group's OpenBillReport runs synchronously on the main window's
                    // dispatcher, one group after another in the dictionary's enumeration order.
                    MainWindow.GetCurrentWindow().Dispatcher.Invoke(callback, new object[0]);
                }

                // In this branch every input trade is printable, and true is returned even when
                // the grouping is empty.
                printableTrades = tradesInfoList;
                return true;
            }
            return false;
        }

        #region CloseCommand
        /// <summary>
        /// 关闭订单及快递单打印窗口
        /// </summary>
        /// <param name="win"></param>
        protected override void CloseCommandExecute(Window win)
        {
            // Closing needs both isBatchPrepared and isBusy; otherwise one message is shown for each
            // missing condition, and both may appear.
            bool canClose = isBatchPrepared ? isBusy : false;
            if (canClose)
            {
                CloseWindow(win);
                return;
            }
            // When both conditions are missing, the isBusy message appears before the
            // isBatchPrepared one.
            if (!isBusy)
            {
                AddCNTemplateViewModel.ShowMessageBox(LoadResourceText(129650));
            }
            if (!isBatchPrepared)
            {
                AddCNTemplateViewModel.ShowMessageBox(LoadResourceText(129694));
            }
        }
        #endregion

        #region CancelSend
        private void CancelSend()
        {
            // Unlike a stop, which resets WorkAvailable, cancelling closes it and also sets
            // isCancelled.
            isCancelled = true;
            PrintDlyAndInvoiceViewModel.CloseWaitHandle(WorkAvailable);
        }
        #endregion

        #region BuildTradeQueue
        /// <summary>
        /// 将订单入队
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private ConcurrentQueue<Zenmetra.Models.TradeInfo> BuildTradeQueue(List<TradeInfo> stream, bool hasLogitics, int templates)
        {
            ConcurrentQueue<Zenmetra.Models.TradeInfo> concurrentQueue = new ConcurrentQueue<Zenmetra.Models.TradeInfo>();
            // MergeTrades also replaces the tradesByGroup field through its out parameter, which
            // WindowClosing reads later. The merged list is enqueued in the order it is returned,
            // and the ConcurrentQueue hands it out first-in, first-out.
            List<Zenmetra.Models.TradeInfo> ordersPrintgone = Filtering.TradeMerger.MergeTrades
            (stream, hasLogitics, templates, appConfigs, isBatchMode, out tradesByGroup);
            foreach (Zenmetra.Models.TradeInfo current in ordersPrintgone)
            {
                concurrentQueue.Enqueue(current);
            }
            return concurrentQueue;
        }
        #endregion

        #region WindowClosing
        /// <summary>
        /// 窗口关闭时,将未打印分组中的订单重置状态,
        /// 并通知关闭事件.
        /// </summary>
        /// <param name="win"></param>
        /// <param name="e"></param>
        public void WindowClosing(Window win, System.ComponentModel.CancelEventArgs e)
        {
            // Nothing is reset unless there are pending trades, indexedNames has entries, and
            // BuildTradeQueue has left a non-empty grouping.
            if (this.pendingTrades.Count > 0 && this.indexedNames.Count > 0 && this.tradesByGroup != null && this.tradesByGroup.Count > 0)
            {
                List<Zenmetra.Models.TradeInfo> tradeInfoList = new List<Zenmetra.Models.TradeInfo>();
                foreach (int key in this.indexedNames.Keys)
                {
                    // Keys in indexedNames with no group in tradesByGroup are skipped, so only
                    // trades of listed groups are collected.
                    if (this.tradesByGroup.ContainsKey(key))
                    {
                        tradeInfoList.AddRange(this.tradesByGroup[key]);
                    }
                }
                string isofclosewindow = "";
                foreach (TradeInfo tradeInfo in tradeInfoList)
                {
                    // Each collected trade gets an empty form value and bill status 1 before the
                    // list is passed on.
                    PrintDlyAndInvoiceViewModel.SetDlyForm(tradeInfo, isofclosewindow);
                    PrintDlyAndInvoiceViewModel.SetDlyBillStatus(tradeInfo, 1);
                }
                if (this.hander != null)
                {
                    // The reset trades are reported with 0 as the second argument; e is left
                    // untouched, so the close itself is never cancelled here.
                    this.hander(tradeInfoList, 0);
                }
            }
        }
        #endregion
    }
}
