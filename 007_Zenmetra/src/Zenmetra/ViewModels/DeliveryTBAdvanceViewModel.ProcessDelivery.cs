/*
 * Takes trades off the owner's pending queue on a background worker, sends delivery for each
 * through the Top gateway, and reports one DeliveryAdvancelMessage per trade as progress. For each
 * trade, ProcessDelivery resolves the shop's LoginInfo and, unless hasPendingRetry is set, checks
 * the delivery form and carrier. It then queries the remote order status, and a trade whose status
 * matches one of the listed values is marked and skipped instead of sent. The rest go through
 * SendLogisticsWithFallback; successes are recorded, counted in pendingCount and added to
 * cachedTrades. Every trade that enters the try block, whether sent, skipped or failed, is counted
 * in index and reported in the finally block, and the loop stops when the queue is empty or
 * cancellation is requested.
 */
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Grid;
using log4net;
using Newtonsoft.Json;
using Zenmetra.DAL;
using Zenmetra.Models;
using static Zenmetra.ViewModels.EnumsHelper;
using System;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interactivity;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using System.Diagnostics;
using Top.Api.Response;
using Top.Api.Domain;
using Gateway;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {
        private sealed partial class DeliveryTaskState
        {
            /// <summary>
            /// Runs on the owner's background worker, and the argument o is only written to the
            /// log. Each pass of the loop handles one dequeued trade. The state for that trade
            /// lives in the locals declared below, which are reset at the start of each pass.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ProcessDelivery(object o)
            {
                // These per-trade locals are reused across passes. zFirst holds the send result
                // and is read again in the finally block.
                Stopwatch xxxStopwatch = null;
                DeliveryAdvancelMessage zDAM = null;
                bool zFirst = false;
                Zenmetra.Models.TradeInfo zt = null;
                LoginInfo li = null;
                Zenmetra.Utility.TopUseLogParams topLog = null;

                LogInfoFormat(DeliveryTBAdvanceViewModel.log, LookupObject(332150), o);
                // The queue count is read again on every pass, so the loop ends only once a read
                // finds the queue empty.
                while (PrintDlyAndInvoiceViewModelV2.GetQueueCount(this.Outer.Owner.pendingTrades) > 0)
                {
                    // A fresh stopwatch times each pass. It is stopped in the finally block, which
                    // a return on cancellation or a continue after a failed dequeue never reaches.
                    xxxStopwatch = new Stopwatch();
                    TradeManagement.TradeListViewModel.StartStopwatch(xxxStopwatch);
                    GoodsShortNameViewModel.SleepThread(50);
                    // Cancellation is checked before each dequeue, so a trade that has already
                    // been taken is finished before the request is seen. Returning here also skips
                    // the run-stopwatch stop and the baselineSeconds update at the end of the
                    // method.
                    if (IsCancellationPending(this.Outer.Owner.GetBackgroundWorker()))
                    {
                        this.Outer.Owner.LogMessage((string)LookupObject(111958));
                        SetCancelRequested(this.Outer.WorkArgs, true);
                        return;
                    }
                    // Each trade gets a new message that starts as not successful. The finally
                    // block later overwrites IsSuccess with zFirst.
                    zDAM = new DeliveryAdvancelMessage();
                    SetIsSuccess(zDAM, false);
                    // Reset so that a success from the previous trade cannot carry into this
                    // trade's finally block.
                    zFirst = false;
                    // A failed TryDequeue happens outside the try, so it skips the pass without
                    // incrementing index or reporting progress.
                    if (!this.Outer.Owner.pendingTrades.TryDequeue(out zt))
                    {
                        continue;
                    }
                    // The login is looked up by the trade's shop id, and the shop collection is
                    // reloaded on every pass. The login supplies the session key, the log identity
                    // and the shop address used below.
                    li = (LoginInfo)TradeManagement.TradeListViewModel.GetLoginInfo(TradeManagement.TradeListViewModel.LoadShopCollection(), TradeManagement.TradeListViewModel.GetTradeShopId(zt));
                    // These log parameters go with every gateway request and every
                    // SendLogisticsWithFallback call for this trade. The user IP field is filled
                    // from GetServerClock() and the Ati field from GetConfigValue().
                    topLog = new Zenmetra.Utility.TopUseLogParams();
                    TaobaoTradeSync.DeliveryFormFilter.SetLogUserId(topLog, global::App.Orders.TradeFieldAccessors.GetSubUserNick(li));
                    TaobaoTradeSync.DeliveryFormFilter.SetLogUserIp(topLog, GetServerClock());
                    TaobaoTradeSync.DeliveryFormFilter.SetLogAti(topLog, GetConfigValue());
                    LogInfoFormat(DeliveryTBAdvanceViewModel.log, LookupObject(332172), ThreePlTradeViewModel.GetTradeNo(zt));
                    // Trade number and buyer are copied to the message before the try, so failure
                    // reports include them too. A null buyer becomes an empty string.
                    SetDeliveryTradeNo(zDAM, ThreePlTradeViewModel.GetTradeNo(zt));
                    SetBuyerNick(zDAM, global::App.Orders.TradeFieldAccessors.GetBuyerIdent(zt) ?? "");
                    try
                    {
                        // DeliveryState shows the current trade while it is handled and is updated
                        // again just before sending.
                        this.Outer.Owner.DeliveryState = (string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(111980), GetDeliveryTradeNo(zDAM));
                        Zenmetra.Models.UserDlyFormsInfo uf = null;
                        // A login whose shop id differs from the trade's shop id fails the trade.
                        // Like every continue inside the try, this still runs the finally block,
                        // so index grows and progress is reported for the failure.
                        if (TradeManagement.TradeListViewModel.GetTradeShopId(zt) != GetShopInfoId(li))
                        {
                            SetDeliveryStatus(zDAM, LookupObject(112006));
                            SetFontForeground(zDAM, LookupObject(29408));
                            SetMemo(zDAM, LookupObject(112014));
                            this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112038), ThreePlTradeViewModel.GetTradeNo(zt)));
                            continue;
                        }
                        Zenmetra.Models.DlyCorpInfo dlyInfo = null;
                        // Form and carrier checks run only on a first attempt. When
                        // hasPendingRetry is set, uf and dlyInfo stay null, v and l stay 0, and
                        // sending goes straight to the retry call.
                        if (!this.Outer.Owner.hasPendingRetry)
                        {
                            // The checks run in this order: form named, form found, carrier of
                            // that form present in corpInfoList, carrier name set, carrier
                            // consistent with the trade, and bill number set. The first check that
                            // fails sets the failure status and memo, logs, and moves on to the
                            // next trade.
                            if (ThreePlTradeViewModel.IsBlankText(PrintDlyAndInvoiceViewModel.GetDlyForm(zt)))
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(107940));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112122), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                            // The form is looked up by name through userFormsService; a null
                            // result fails the trade just below.
                            uf = (Zenmetra.Models.UserDlyFormsInfo)GetDlyByName(DeliveryTBAdvanceViewModel.userFormsService, PrintDlyAndInvoiceViewModel.GetDlyForm(zt));
                            if (uf == null)
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(107960));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112152), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                            // A linear search takes the first carrier in corpInfoList whose id
                            // equals the form's carrier id; any later duplicates are ignored.
                            foreach (Zenmetra.Models.DlyCorpInfo item in this.Outer.Owner.corpInfoList)
                            {
                                if (GetDlyCorpId(item) == GetUserDlyCorpId(uf))
                                {
                                    dlyInfo = item;
                                    break;
                                }
                            }
                            if (dlyInfo == null)
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(112182));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112204), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                            if (ThreePlTradeViewModel.IsBlankText(GetDlyCorpName(dlyInfo)))
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(112244));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112266), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                            // A trade with no carrier takes the form's carrier name. A trade with
                            // a different carrier name is rejected rather than overwritten.
                            if (ThreePlTradeViewModel.IsBlankText(GetTradeDlyCorp(zt)))
                            {
                                SetTradeDlyCorp(zt, GetDlyCorpName(dlyInfo));
                            }
                            else if (!DeliveryBillSettingViewModel.StringEquals(GetTradeDlyCorp(zt), GetDlyCorpName(dlyInfo)))
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(109214));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112298), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                            // Carrier code and name are written only after the consistency check,
                            // so a rejected trade keeps its own carrier fields.
                            SetTradeDlyCorpCode(zt, GetDlyCorpTbCode(dlyInfo));
                            SetDeliveryDlyName(zDAM, GetDlyCorpName(dlyInfo));
                            if (ThreePlTradeViewModel.IsBlankText(PrintDlyAndInvoiceViewModel.GetDlyBillNo(zt)))
                            {
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(108000));
                                this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(112336), ThreePlTradeViewModel.GetTradeNo(zt)));
                                continue;
                            }
                        }

                        // This stays empty on the non-Tbfx path, so the state description written
                        // there is the empty string.
                        string dealerName = "";

                        // Before sending, the remote order status is queried: Tbfx shops use the
                        // Fenxiao APIs and other shops use TradeGetRequest. A status in one of the
                        // listed groups marks the trade and skips it without sending.
                        if (IsShopTbfx(li))
                        {
                            string orderStatus = null;
                            // The trade type picks the query. A match uses a dealer requisition
                            // order query keyed by GetWuliuId; otherwise a purchase order query is
                            // made, keyed by the parsed GetBuyerEmail value.
                            if (DeliveryBillSettingViewModel.StringEquals(LookupObject(134552), global::App.Orders.TradeFieldAccessors.GetTradeType(zt)))
                            {
                                Top.Api.Request.FenxiaoDealerRequisitionorderQueryRequest dRequst = new Top.Api.Request.FenxiaoDealerRequisitionorderQueryRequest();
                                SetFenxiaoQueryFields(dRequst, LookupObject(84654));
                                SetDealerOrderIds(dRequst, GetWuliuId(zt));
                                // Each gateway call carries the shop's session key and topLog.
                                var respDe = ((TopGatewayClient)GetIdentityProvider()).ExecuteWithSession<Top.Api.Response.FenxiaoDealerRequisitionorderQueryResponse>(dRequst, (string)AppState.ShopSyncService.GetSessionKey(li), topLog);
                                // On an error response only the error codes are logged and
                                // orderStatus stays null. The status checks below therefore do not
                                // match, and the trade goes on to sending.
                                if (SearchTradeForTradeNoViewModel.IsTopResponseError(respDe))
                                {
                                    LogErrorFormat(DeliveryTBAdvanceViewModel.log, LookupObject(137866), new object[] { GetTopErrCode(respDe), GetTopErrMsg(respDe), GetTopSubErrCode(respDe), GetTopSubErrMsg(respDe) });
                                }
                                else
                                {
                                    // Only the first returned dealer order is read. Its status
                                    // supplies orderStatus, the mapped dealerName and the trade's
                                    // integer state.
                                    orderStatus = GetDealerOrderStatus(respDe.DealerOrders[0]);
                                    dealerName = (string)GetStatusMapped(orderStatus);
                                    TaobaoTradeSync.DeliveryFormFilter.SetStateInt(zt, (int)GetTradeStatus(respDe.DealerOrders[0]));
                                }
                                if (!global::App.Dashboard.MainWindowViewModel.IsEmptyText(orderStatus))
                                {
                                    bool zValied = false;
                                    // Either of the first two values sets shipping status 4. The
                                    // single value checked next sets status 3 and color mark 203.
                                    // Both cases set zValied, which skips sending.
                                    if (AreTextsEqual(orderStatus, LookupObject(134712)) || AreTextsEqual(orderStatus, LookupObject(82882)))
                                    {
                                        zValied = true;
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 4);
                                        // The progress arguments are index, pendingCount, index +
                                        // 1 - pendingCount, the trade list size, the trade number
                                        // and the status. For example, index 4 with pendingCount 3
                                        // passes 2 as the third value.
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(127322), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), orderStatus }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(112936));
                                    }
                                    else if (AreTextsEqual(orderStatus, LookupObject(82842)))
                                    {
                                        zValied = true;
                                        TradeManagement.TradeListViewModel.SetColorMark(zt, 203);
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(112948), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), orderStatus }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(128510));
                                    }
                                    // A matched status is stored on the trade together with its
                                    // mapped description before the trade is skipped. An unmatched
                                    // status falls through to sending.
                                    if (zValied)
                                    {
                                        SearchTradeForTradeNoViewModel.SetTradeState(zt, orderStatus);
                                        SearchTradeForTradeNoViewModel.SetTradeStateDesc(zt, dealerName);
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // The purchase order id is the value returned by GetBuyerEmail,
                                // parsed to a long.
                                long tidLong = ParseToLong(GetBuyerEmail(zt));
                                Top.Api.Request.FenxiaoOrdersGetRequest orderRequst = new Top.Api.Request.FenxiaoOrdersGetRequest();
                                SetOrdersQueryFields(orderRequst, LookupObject(134764));
                                orderRequst.PurchaseOrderId = tidLong;
                                var orderResponse = ((TopGatewayClient)GetIdentityProvider()).ExecuteWithSession<Top.Api.Response.FenxiaoOrdersGetResponse>(orderRequst, (string)AppState.ShopSyncService.GetSessionKey(li), topLog);
                                // Handled the same way as the dealer query: an error leaves
                                // orderStatus null, and the trade goes on to sending.
                                if (SearchTradeForTradeNoViewModel.IsTopResponseError(orderResponse))
                                {
                                    GoodsShortNameViewModel.LogError(DeliveryTBAdvanceViewModel.log, TaobaoTradeSync.DeliveryFormFilter.ConcatStrings(new string[] { (string)LookupObject(138040), GetTopErrCode(orderResponse), GetTopErrMsg(orderResponse), GetTopSubErrCode(orderResponse), GetTopSubErrMsg(orderResponse) }));
                                }
                                else
                                {
                                    // Only the first purchase order in the response is read.
                                    orderStatus = GetDpOrderStatus(orderResponse.PurchaseOrders[0]);
                                    dealerName = (string)GetMappedObject(orderStatus);
                                    TaobaoTradeSync.DeliveryFormFilter.SetStateInt(zt, (int)GetMappedTradeStatus(orderResponse.PurchaseOrders[0]));
                                }
                                if (!global::App.Dashboard.MainWindowViewModel.IsEmptyText(orderStatus))
                                {
                                    bool zValied = false;
                                    // Five status values lead to shipping status 4 here, against
                                    // two on the dealer path. The single value below again gives
                                    // status 3 and color mark 203.
                                    if (AreTextsEqual(orderStatus, LookupObject(103162)) || AreTextsEqual(orderStatus, LookupObject(134898)) || AreTextsEqual(orderStatus, LookupObject(134968)) || AreTextsEqual(orderStatus, LookupObject(82882)) || AreTextsEqual(orderStatus, LookupObject(135024)))
                                    {
                                        zValied = true;
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 4);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(127322), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), orderStatus }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(112936));
                                    }
                                    else if (AreTextsEqual(orderStatus, LookupObject(82842)))
                                    {
                                        zValied = true;
                                        TradeManagement.TradeListViewModel.SetColorMark(zt, 203);
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(112948), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), orderStatus }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(128510));
                                    }
                                    if (zValied)
                                    {
                                        SearchTradeForTradeNoViewModel.SetTradeState(zt, orderStatus);
                                        SearchTradeForTradeNoViewModel.SetTradeStateDesc(zt, dealerName);
                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-Tbfx shops query the trade itself, using the trade number parsed
                            // to a long as Tid.
                            var traceReq = new Top.Api.Request.TradeGetRequest();
                            SetTradeGetFields(traceReq, LookupObject(135086));
                            traceReq.Tid = DocumentFormatting.ValueFormatter.ParseLong(ThreePlTradeViewModel.GetTradeNo(zt));
                            var traceResp = ((TopGatewayClient)GetIdentityProvider()).ExecuteWithSession<Top.Api.Response.TradeGetResponse>(traceReq, (string)AppState.ShopSyncService.GetSessionKey(li), topLog);
                            Top.Api.Domain.Trade traceOrder = null;
                            // traceOrder is set only when the response has no error and carries a
                            // trade. Otherwise the error codes are logged, and the trade fails
                            // below without sending.
                            if (!SearchTradeForTradeNoViewModel.IsTopResponseError(traceResp) && GetTradeFromResponse(traceResp) != null)
                            {
                                traceOrder = (Top.Api.Domain.Trade)GetTradeFromResponse(traceResp);
                            }
                            else
                            {
                                LogErrorFormat(DeliveryTBAdvanceViewModel.log, LookupObject(138190), new object[] { ThreePlTradeViewModel.GetTradeNo(zt), GetTopErrCode(traceResp), GetTopErrMsg(traceResp), GetTopSubErrCode(traceResp), GetTopSubErrMsg(traceResp) });
                            }
                            if (traceOrder != null)
                            {
                                bool zValied = false;
                                string traceStatus = (string)GetTradeStatusValue(traceOrder);
                                // Three status groups are checked: the first sets shipping status
                                // 4, the second status 3 with color mark 203, and the third status
                                // 3 with no color mark. A null status skips all three but not the
                                // order-note check.
                                if (traceStatus != null)
                                {
                                    if (AreTextsEqual(traceStatus, LookupObject(82882)) || AreTextsEqual(traceStatus, LookupObject(106236)) || AreTextsEqual(traceStatus, LookupObject(103162)))
                                    {
                                        zValied = true;
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 4);
                                        this.Outer.Owner.LogMessage((string)FormatThreeArgs(LookupObject(112814), index, ThreePlTradeViewModel.GetTradeNo(zt), GetTradeStatusValue(traceOrder)));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(112936));
                                    }
                                    else if (AreTextsEqual(traceStatus, LookupObject(135370)) || AreTextsEqual(traceStatus, LookupObject(82842)))
                                    {
                                        zValied = true;
                                        TradeManagement.TradeListViewModel.SetColorMark(zt, 203);
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(112948), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), GetTradeStatusValue(traceOrder) }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(128510));
                                    }
                                    else if (AreTextsEqual(traceStatus, LookupObject(103214)))
                                    {
                                        zValied = true;
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(113096), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), GetTradeStatusValue(traceOrder) }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(113222));
                                    }
                                }
                                // With RefundIsChecked off, an order note from BuildOrderNote
                                // equal to the looked-up value also skips the trade. This check
                                // runs after the status checks, so when both match it overwrites
                                // their memo and shipping status.
                                if (!this.Outer.Owner.RefundIsChecked)
                                {
                                    string orderNote = this.Outer.Owner.BuildOrderNote(traceOrder);
                                    if (orderNote != null && AreTextsEqual(orderNote, LookupObject(120670)))
                                    {
                                        zValied = true;
                                        TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                                        this.Outer.Owner.LogMessage((string)FormatWithArgs(LookupObject(135418), new object[] { index, DeliveryTBAdvanceViewModel.pendingCount, index + 1 - DeliveryTBAdvanceViewModel.pendingCount, PrintDlyAndInvoiceViewModel.GetTradeListCount(this.Outer.Owner.tradeList), ThreePlTradeViewModel.GetTradeNo(zt), GetTradeStatusValue(traceOrder) }));
                                        SetDeliveryStatus(zDAM, LookupObject(112006));
                                        SetFontForeground(zDAM, LookupObject(29408));
                                        SetMemo(zDAM, LookupObject(135542));
                                    }
                                }
                                // dealerName is still empty here, so the state description is
                                // cleared, and the integer state comes from GetTradeStatusByKey.
                                if (zValied)
                                {
                                    SearchTradeForTradeNoViewModel.SetTradeState(zt, GetTradeStatusValue(traceOrder));
                                    SearchTradeForTradeNoViewModel.SetTradeStateDesc(zt, dealerName);
                                    TaobaoTradeSync.DeliveryFormFilter.SetStateInt(zt, (int)GetTradeStatusByKey(traceOrder));
                                    continue;
                                }
                            }
                            else
                            {
                                // Reached when the trade could not be fetched, and the trade is
                                // failed without sending. Unlike the validation failures, no
                                // message is sent to the owner's log here.
                                LogErrorFormatWithException(DeliveryTBAdvanceViewModel.log, LookupObject(138314), ThreePlTradeViewModel.GetTradeNo(zt));
                                SetDeliveryStatus(zDAM, LookupObject(112006));
                                SetFontForeground(zDAM, LookupObject(29408));
                                SetMemo(zDAM, LookupObject(114686));
                                continue;
                            }
                        }
                        // v and l are the form type and carrier Tb id passed to every send call;
                        // they remain 0 in retry mode.
                        int v = 0;
                        long l = 0;
                        if (!this.Outer.Owner.hasPendingRetry)
                        {
                            v = PrintDlyAndInvoiceViewModel.GetMdType(uf);
                            l = GetDlyCorpTbId(dlyInfo);
                            this.Outer.Owner.DeliveryState = (string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(135696), GetDeliveryTradeNo(zDAM));
                            // The trade trace is set to Delivering before any send attempt, and
                            // only on a first attempt.
                            WriteTradeTrace(zt, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus.Delivering);
                        }
                        string remark = "";
                        // Retry mode sends once with the flag false. Otherwise, when isInitialized
                        // is set, the carrier must be online, a send with true is tried first, and
                        // a send with false follows if that fails and RetryIsChecked is on. When
                        // isInitialized is not set, a single send with false is made. remark holds
                        // the text from the last call made.
                        if (this.Outer.Owner.hasPendingRetry)
                        {
                            zFirst = this.Outer.Owner.SendLogisticsWithFallback(zt, false, l, v, topLog, li, out remark);
                        }
                        else
                        {
                            if (DeliveryTBAdvanceViewModel.isInitialized)
                            {
                                // A carrier for which IsOnlineTb returns false is failed here,
                                // before any send.
                                if (!IsOnlineTb(dlyInfo))
                                {
                                    SetDeliveryStatus(zDAM, LookupObject(112006));
                                    SetFontForeground(zDAM, LookupObject(29408));
                                    SetMemo(zDAM, LookupObject(135732));
                                    this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(135758), GetDeliveryTradeNo(zDAM)));
                                    continue;
                                }
                                if (this.Outer.Owner.SendLogisticsWithFallback(zt, true, l, v, topLog, li, out remark))
                                {
                                    zFirst = true;
                                }
                                if (!zFirst && this.Outer.Owner.RetryIsChecked)
                                {
                                    zFirst = this.Outer.Owner.SendLogisticsWithFallback(zt, false, l, v, topLog, li, out remark);
                                }
                            }
                            else
                            {
                                zFirst = this.Outer.Owner.SendLogisticsWithFallback(zt, false, l, v, topLog, li, out remark);
                            }
                        }
                        // A short pause follows the send, before its result is applied.
                        GoodsShortNameViewModel.SleepThread(30);
                        // On success the trade gets shipping status 1, the looked-up state and
                        // description, and integer state 3. pendingCount is incremented, and the
                        // progress messages of later trades read that value.
                        if (zFirst)
                        {
                            SetIsSuccess(zDAM, true);
                            TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 1);
                            SearchTradeForTradeNoViewModel.SetTradeState(zt, LookupObject(103162));
                            SearchTradeForTradeNoViewModel.SetTradeStateDesc(zt, LookupObject(127862));
                            TaobaoTradeSync.DeliveryFormFilter.SetStateInt(zt, 3);
                            DeliveryTBAdvanceViewModel.pendingCount++;
                            // The send record is saved only on a first attempt, and its duration
                            // is logged. The region value passed is computed from the shop's
                            // state, city and district.
                            if (!this.Outer.Owner.hasPendingRetry)
                            {
                                Stopwatch recordStopwatch = new Stopwatch();
                                TradeManagement.TradeListViewModel.StartStopwatch(recordStopwatch);
                                long regionStamp = ComputeTimestamp(TradeManagement.TradeListViewModel.GetShopState(li), TradeManagement.TradeListViewModel.GetShopCity(li), TradeManagement.TradeListViewModel.GetShopDistrict(li));
                                // The seller type is passed as its default value, and the pay fee
                                // is formatted with a looked-up format string.
                                SaveSendRecord(ThreePlTradeViewModel.GetTradeNo(zt), global::App.Orders.TradeFieldAccessors.GetPayFeeTotal(zt).ToString((string)LookupObject(74830)), GetServerNow(), global::App.Dashboard.MainWindowViewModel.ToInt(regionStamp), global::App.Dashboard.MainWindowViewModel.ToInt(TradeManagement.TradeListViewModel.GetRegionId(zt)), GetTradeDlyCorp(zt), default(Zenmetra.Common.Models.SellerType), Services.YouZan.YZApi.GetShopIdent(li), v, PrintDlyAndInvoiceViewModel.GetDlyBillNo(zt), LogisticsSync.LogisticsQueryHelper.GetShopAddress(li), global::App.Trading.TradeGridViewModel.GetReceiverAddress(zt));
                                TradeManagement.TradeListViewModel.StopStopwatch(recordStopwatch);
                                LogInfoFormat(DeliveryTBAdvanceViewModel.log, LookupObject(332194), GetElapsedMilliseconds(recordStopwatch));
                            }
                            // Only trades that were sent successfully are added to cachedTrades.
                            DeliveryTBAdvanceViewModel.cachedTrades.Add(zt);
                        }
                        else
                        {
                            // A failed send gets shipping status 3 and color mark 203, followed by
                            // a 100 ms pause.
                            TaobaoTradeSync.DeliveryFormFilter.SetShipStatus(zt, 3);
                            TradeManagement.TradeListViewModel.SetColorMark(zt, 203);
                            GoodsShortNameViewModel.SleepThread(100);
                        }
                        // The trade is persisted after both success and failure, but not for
                        // trades skipped by a continue above.
                        TaobaoTradeSync.DeliveryFormFilter.UpdateTrade(DeliveryTBAdvanceViewModel.tradeService, zt);
                        // The display fields are set last. Success clears the memo, and failure
                        // shows the remark from the last send call.
                        if (zFirst)
                        {
                            SetDeliveryStatus(zDAM, LookupObject(114824));
                            SetFontForeground(zDAM, LookupObject(114832));
                            SetMemo(zDAM, "");
                        }
                        else
                        {
                            SetDeliveryStatus(zDAM, LookupObject(112006));
                            SetFontForeground(zDAM, LookupObject(29408));
                            SetMemo(zDAM, remark);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the steps above fails the message with the exception
                        // text and logs it, and the loop then moves on to the next trade.
                        SetDeliveryStatus(zDAM, LookupObject(112006));
                        SetFontForeground(zDAM, LookupObject(29408));
                        SetMemo(zDAM, GoodsShortNameViewModel.GetExceptionMessage(ex));
                        this.Outer.Owner.LogMessage((string)PrintDlyAndInvoiceViewModel.FormatText(LookupObject(128712), ex));
                    }
                    finally
                    {
                        // This runs for every trade that entered the try, including those skipped
                        // by continue. IsSuccess follows zFirst, so it reflects the send result
                        // even when a later step threw, and the progress report carries the new
                        // index with the message.
                        index++;
                        SetIsSuccess(zDAM, zFirst);
                        SearchTradeForTradeNoViewModel.ReportWorkerProgress(this.Outer.Owner.GetBackgroundWorker(), index, zDAM);
                        TradeManagement.TradeListViewModel.StopStopwatch(xxxStopwatch);
                    }
                }
                // Reached only when the queue is found empty. The owner's run stopwatch is
                // stopped, and the value from GetElapsedMilliseconds is stored in baselineSeconds.
                TradeManagement.TradeListViewModel.StopStopwatch(this.Outer.Owner.runStopwatch);
                this.Outer.Owner.baselineSeconds = GetElapsedMilliseconds(this.Outer.Owner.runStopwatch);
            }
        }
    }
}
