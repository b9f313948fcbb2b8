/*
 * Sends the shipment notice for one trade to the trade platform through one of three gateway
 * calls. When a retry is pending it makes a dummy send; otherwise an offline send is used when
 * isSendDelivery is false and the trade type does not match a configured value, and an online send
 * in every other case. Each path checks the response for errors, reads the shipping result and
 * queues a report callback on the shared context when it succeeds. The offline and online paths
 * also stamp the consign time. The online path also saves a send record. Any exception is turned
 * into errMessage instead of propagating.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Gateway;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Shipping = Top.Api.Domain.Shipping;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Returns true only when the chosen gateway call returns a shipping result that
        /// IsShippingSuccess accepts; every early failure leaves a user-facing text in errMessage,
        /// except a failed dummy or shipping result, which only logs.
        /// </summary>
        private bool SendLogisticsWithFallback(TradeInfo tradeInfo,bool isSendDelivery,long logisticsTraceID,int zeroDelay, TopUseLogParams topUseLogParams,LoginInfo loginInfo, out string errMessage)
        {

            Stopwatch sw = null;

            Shipping shipping = null;

            // Stays false until a shipping result is checked, so the catch block reports failure
            // for any exception raised before that point.
            bool flag = false;
            long ret;

            // Bundles the trade and login so the report callback queued after a successful send
            // can run later with them.
            DeliveryContext context = new DeliveryContext();
            context.tradeInfo = tradeInfo;
            context.loginInfo = loginInfo;

            // Started before any validation or gateway call, so the elapsed time in the success
            // logs covers the whole send; it is only stopped on the offline and online success
            // paths.
            sw = new Stopwatch();
            TradeManagement.TradeListViewModel.StartStopwatch(sw);

            errMessage = "";

            // Carrier-code checks and remapping are skipped for a pending retry, because the dummy
            // send below does not use the carrier code.
            if (!hasPendingRetry)
            {
                // A blank carrier code fails here, before any gateway call is made.
                if (ThreePlTradeViewModel.IsBlankText(global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo)))
                {
                    errMessage = (string)GetResourceString(117592);
                    return false;
                }

                // Rewrites the carrier code on tradeInfo itself, so the caller's trade object
                // keeps the remapped value after this method returns.
                if (TradeStatusLookup.TradeStatusResolver.EqualsText(global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo), GetResourceString(117640)))
                {
                    SetDeliveryCorpCode(context.tradeInfo, GetResourceString(29218));
                }

                if (TradeStatusLookup.TradeStatusResolver.EqualsText(global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo), GetResourceString(43430)))
                {
                    SetDeliveryCorpCode(context.tradeInfo, GetResourceString(119492));
                }
            }

            try
            {
                // The dummy send needs only the trade number as Tid; no bill number or carrier
                // code is set.
                if (hasPendingRetry)
                {
                    LogisticsDummySendRequest s = new LogisticsDummySendRequest();

                    s.Tid = ObjectConversion.Conversions.ParseInt64(ThreePlTradeViewModel.GetTradeNo(context.tradeInfo));

                    LogisticsDummySendResponse t = ((TopGatewayClient)GetCurrentLogin()).ExecuteWithSession<LogisticsDummySendResponse>(s, (string)AppState.ShopSyncService.GetSessionKey(context.loginInfo), topUseLogParams);

                    // A platform-level error builds errMessage from the four error parts: error
                    // code, message, sub code and sub message.
                    if (TaobaoTradeSync.DeliveryFormFilter.IsResponseError(t))
                    {
                        errMessage = (string)FormatWithArray(GetResourceString(119644), new object[] { GetErrCode(t), GetErrMsg(t), GetSubErrCode(t), GetSubErrMsg(t) });
                        LogMessage((string)FormatTwoArgs(GetResourceString(119702), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), errMessage));
                        return false;
                    }

                    shipping = GetDummyShipping(t);

                    // A dummy result that is not successful is only logged, and the return below
                    // still yields false for it.
                    if (!IsShippingSuccess(shipping))
                    {
                        LogMessage((string)FormatString(GetResourceString(119590), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo)));
                    }
                    else
                    {
                        // The report is queued through BeginInvokeAction, so this method does not
                        // wait for it to run.
                        PrintDlyAndInvoiceViewModel.BeginInvokeAction(new Action(context.ReportTradeOnce), null, null);
                        LogMessage((string)FormatString(GetResourceString(119536), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo)));
                    }

                    return IsShippingSuccess(shipping);
                }

                // Offline send is chosen only when both conditions hold; isSendDelivery set to
                // true, or a trade type matching the configured text, sends the trade through the
                // online branch.
                if (!isSendDelivery && !MatchesText(global::App.Orders.TradeFieldAccessors.GetTradeType(context.tradeInfo), GetResourceString(119760)))
                {
                    LogisticsOfflineSendRequest d = new LogisticsOfflineSendRequest();

                    // Distribution shops send the trade's logistics id as Tid instead of the trade
                    // number.
                    if (!IsDistributionShop(context.loginInfo))
                    {
                        d.Tid = ObjectConversion.Conversions.ParseInt64(ThreePlTradeViewModel.GetTradeNo(context.tradeInfo));
                    }
                    else
                    {
                        // TryParse leaves ret at 0 when the text is empty or not numeric, for
                        // example "abc", and that case fails below before any call.
                        long.TryParse((string)GetLogisticsId(context.tradeInfo), out ret);

                        if (ret == 0L)
                        {
                            string logText = (string)FormatTwoArgs(GetResourceString(119822), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), GetLogisticsId(context.tradeInfo));
                            LogMessage(logText);
                            errMessage = (string)GetResourceString(120344);
                            return false;
                        }

                        d.Tid = ret;
                    }

                    SetOfflineOutSid(d, global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(context.tradeInfo));
                    // One carrier code is replaced by another only on the request; the trade keeps
                    // its own code.
                    SetOfflineCompanyCode(d, TradeStatusLookup.TradeStatusResolver.EqualsText(global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo), GetResourceString(43550)) ? GetResourceString(29250) : global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo));

                    LogisticsOfflineSendResponse c = ((TopGatewayClient)GetCurrentLogin()).ExecuteWithSession<LogisticsOfflineSendResponse>(d, (string)AppState.ShopSyncService.GetSessionKey(context.loginInfo), topUseLogParams);

                    if (TaobaoTradeSync.DeliveryFormFilter.IsResponseError(c))
                    {
                        string logText = "";
                        // When the sub error code contains the configured text, the log gets a
                        // fixed message instead of the error details, but errMessage still carries
                        // the full looked-up status text.
                        if (!TaobaoTradeSync.DeliveryFormFilter.ContainsText(GetSubErrCode(c), GetResourceString(120128)))
                        {
                            logText = (string)FormatTwoArgs(GetResourceString(120556), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), LookupStatusText(GetErrCode(c), GetErrMsg(c), GetSubErrCode(c), GetSubErrMsg(c)));
                        }
                        else
                        {
                            logText = (string)FormatTwoArgs(GetResourceString(120556), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), GetResourceString(120270));
                        }
                        LogMessage(logText);
                        errMessage = LookupStatusText(GetErrCode(c), GetErrMsg(c), GetSubErrCode(c), GetSubErrMsg(c));
                        return false;
                    }

                    // The response may pass the error check yet carry a shipping result that is
                    // not successful, which is logged and returned as false.
                    shipping = GetOfflineShipping(c);
                    flag = IsShippingSuccess(shipping);

                    if (!flag)
                    {
                        LogMessage((string)FormatString(GetResourceString(120498), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo)));
                        return flag;
                    }

                    // ReportTradeCounted is queued only after a confirmed shipment; the dummy and
                    // online paths queue different report actions.
                    PrintDlyAndInvoiceViewModel.BeginInvokeAction(new Action(context.ReportTradeCounted), null, null);
                    // The consign time comes from the shipping result's created time, or from the
                    // current time when that text is empty.
                    SearchTradeForTradeNoViewModel.SetConsignTime(context.tradeInfo, global::App.Dashboard.MainWindowViewModel.IsEmptyText(GetShippingCreated(shipping)) ? global::AppState.ShopSyncService.GetNow() : SearchTradeForTradeNoViewModel.ParseDateTime(GetShippingCreated(shipping)));
                    TradeManagement.TradeListViewModel.StopStopwatch(sw);
                    // The success log records trade number, bill number, elapsed milliseconds and
                    // the carrier code actually sent on the request.
                    LogMessage((string)FormatWithArray(GetResourceString(120388), new object[] { ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(context.tradeInfo), GetElapsedMilliseconds(sw), GetOfflineCompanyCode(d) }));
                    return flag;
                }
                else
                {
                    //调用淘宝的物流接口
                    LogisticsOnlineSendRequest y = new LogisticsOnlineSendRequest();

                    if (!IsDistributionShop(context.loginInfo))
                    {
                        y.Tid = ObjectConversion.Conversions.ParseInt64(ThreePlTradeViewModel.GetTradeNo(context.tradeInfo));
                    }
                    else
                    {
                        // Distribution shops take Tid from the logistics id here as in the offline
                        // branch.
                        long.TryParse((string)GetLogisticsId(context.tradeInfo), out ret);

                        if (ret == 0L)
                        {
                            errMessage = (string)FormatString(GetResourceString(119770), GetLogisticsId(context.tradeInfo));
                            LogMessage((string)FormatTwoArgs(GetResourceString(119822), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), GetLogisticsId(context.tradeInfo)));
                        }

                        y.Tid = ret;
                    }

                    SetOutSid(y, global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(context.tradeInfo));
                    SetCompanyCode(y, TradeStatusLookup.TradeStatusResolver.EqualsText(global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo), GetResourceString(43550)) ? GetResourceString(29250) : global::App.Trading.TradeGridViewModel.GetDeliveryCorpCode(context.tradeInfo));

                    // The same request summary is logged and also exposed through DeliveryState
                    // before the call, so it shows what is being sent while the call is running.
                    LogMessage((string)FormatThreeArgs(GetResourceString(119902), y.Tid, GetOutSid(y), GetCompanyCode(y)));
                    DeliveryState = (string)FormatThreeArgs(GetResourceString(119902), y.Tid, GetOutSid(y), GetCompanyCode(y));

                    LogisticsOnlineSendResponse b = ((TopGatewayClient)GetCurrentLogin()).ExecuteWithSession<LogisticsOnlineSendResponse>(y, (string)AppState.ShopSyncService.GetSessionKey(context.loginInfo), topUseLogParams);

                    if (TaobaoTradeSync.DeliveryFormFilter.IsResponseError(b))
                    {
                        string logText = "";
                        // The same sub-code test as the offline branch decides between detailed
                        // and fixed log text; errMessage always gets the looked-up status text.
                        if (!TaobaoTradeSync.DeliveryFormFilter.ContainsText(GetSubErrCode(b), GetResourceString(120128)))
                        {
                            logText = (string)FormatString(GetResourceString(120074), LookupStatusText(GetErrCode(b), GetErrMsg(b), GetSubErrCode(b), GetSubErrMsg(b)));
                        }
                        else
                        {
                            logText = (string)FormatTwoArgs(GetResourceString(120208), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), GetResourceString(120270));
                        }
                        LogMessage(logText);
                        errMessage = LookupStatusText(GetErrCode(b), GetErrMsg(b), GetSubErrCode(b), GetSubErrMsg(b));
                        return false;
                    }

                    // A shipping result that is not successful returns false without updating the
                    // consign time or saving a record.
                    shipping = GetOnlineShipping(b);
                    flag = IsShippingSuccess(shipping);

                    if (!flag)
                    {
                        LogMessage((string)FormatString(GetResourceString(120074), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo)));
                        return flag;
                    }

                    PrintDlyAndInvoiceViewModel.BeginInvokeAction(new Action(context.ReportTradeChecked), null, null);
                    SearchTradeForTradeNoViewModel.SetConsignTime(context.tradeInfo, global::App.Dashboard.MainWindowViewModel.IsEmptyText(GetShippingCreated(shipping)) ? global::AppState.ShopSyncService.GetNow() : SearchTradeForTradeNoViewModel.ParseDateTime(GetShippingCreated(shipping)));

                    // The route value is computed from the shop's state, city and district and
                    // narrowed to int with ToInt32Value for the send record.
                    long routeValue = ComputeRouteValue(TradeManagement.TradeListViewModel.GetShopState(context.loginInfo), TradeManagement.TradeListViewModel.GetShopCity(context.loginInfo), TradeManagement.TradeListViewModel.GetShopDistrict(context.loginInfo));

                    // The send record is saved only after the shipment succeeds; the pay fee is
                    // formatted with a resource format string, and zeroDelay is passed through
                    // unchanged.
                    SaveSendRecord(ThreePlTradeViewModel.GetTradeNo(context.tradeInfo),
                        global::App.Orders.TradeFieldAccessors.GetPayFeeTotal(context.tradeInfo).ToString((string)GetResourceString(74830)),
                        GetSyncedTime(),
                        ToInt32Value(routeValue),
                        ToInt32Value(TradeManagement.TradeListViewModel.GetRegionId(context.tradeInfo)),
                        GetTradeBuyer(context.tradeInfo),
                        SellerType.TB,
                        Services.YouZan.YZApi.GetShopIdent(context.loginInfo),
                        zeroDelay,
                        global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(context.tradeInfo),
                        LogisticsSync.LogisticsQueryHelper.GetShopAddress(context.loginInfo),
                        global::App.Trading.TradeGridViewModel.GetReceiverAddress(context.tradeInfo));

                    // Stopped after the record is saved, so the logged time includes that save.
                    TradeManagement.TradeListViewModel.StopStopwatch(sw);
                    LogMessage((string)FormatWithArray(GetResourceString(119968), new object[] { ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), global::App.Trading.TradeGridViewModel.GetDeliveryBillNo(context.tradeInfo), GetElapsedMilliseconds(sw), GetCompanyCode(y) }));
                    return flag;
                }
            }
            catch (Exception ex)
            {
                // Catches failures from any branch, including gateway calls and number parsing,
                // and logs the trade number with the exception message.
                string logText = (string)FormatTwoArgs(GetResourceString(120622), ThreePlTradeViewModel.GetTradeNo(context.tradeInfo), GoodsShortNameViewModel.GetExceptionMessage(ex));
                LogMessage(logText);
                errMessage = (string)FormatString(GetResourceString(115352), GoodsShortNameViewModel.GetExceptionMessage(ex));
                // Returns flag, so an exception raised after a shipment was confirmed still
                // returns true, with errMessage set.
                return flag;
            }

        }
    }
}
