using System;
using System.ComponentModel;
using System.Diagnostics;
using log4net;
using Top.Api;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The fields and one-line wrappers that the other pieces of this class use.
    partial class DeliveryTBAdvanceViewModel
    {
        private static ILog log;
        private Stopwatch runStopwatch = new Stopwatch();

        private sealed class DoWorkClosure
        {
            public DoWorkEventArgs WorkArgs;
            public DeliveryTBAdvanceViewModel Owner;
        }

        private sealed partial class DeliveryTaskState
        {
            public DoWorkClosure Outer;
            public int index;
        }

        private sealed partial class ProgressClosure
        {
            public ProgressChangedEventArgs ProgressArgs;
            public DeliveryTBAdvanceViewModel ViewModel;
        }

        internal static object GetCurrentLogin() => AppState.ShopSyncService.SharedStore;
        internal static object GetIdentityProvider() => AppState.ShopSyncService.SharedStore;
        internal static object LookupObject(int id) => Resources2.ResourceLookup.GetString2(id);
        internal static bool AreTextsEqual(object c, object d) => (string)c == (string)d;
        internal static bool MatchesText(object c, object d) => ((string)c).Equals((string)d);
        internal static object FormatWithArgs(object format, object[] args) => string.Format((string)format, args);
        internal static object FormatWithArray(object format, object[] args) => string.Format((string)format, args);
        internal static object FormatTwoArgs(object format, object c, object d) => string.Format((string)format, c, d);
        internal static object FormatThreeArgs(object format, object c, object d, object e) => string.Format((string)format, c, d, e);
        internal static object FormatFourArgs(object format, object c, object d, object e, object f) => string.Format((string)format, new object[] { c, d, e, f });
        internal static object FormatTimeSpan(object c) => ((TimeSpan)c).ToString();
        internal static void LogInfoFormat(object logger, object format, object arg) => ((ILog)logger).InfoFormat((string)format, arg);
        internal static void LogErrorFormatWithException(object logger, object format, object arg) => ((ILog)logger).ErrorFormat((string)format, arg);
        internal static bool IsCancellationPending(object worker) => ((BackgroundWorker)worker).CancellationPending;
        internal static void SetCancelRequested(object args, bool value) => ((DoWorkEventArgs)args).Cancel = value;
        internal static long ParseToLong(object c) => long.Parse((string)c);
        internal static int ToInt32Value(object c) => Convert.ToInt32(c);
        internal static long ToUnixTimestamp(DateTime c) => (long)(c.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        internal static int GetShopInfoId(object c) => ((ShopInfo)c).ShopId;
        internal static bool IsOnlineTb(object c) => ((DlyCorpInfo)c).IsOnlineTB;
        internal static object GetDlyCorpTbCode(object c) => ((DlyCorpInfo)c).TBCode;
        internal static object GetDlyByName(object c, object name) => ((Zenmetra.BLL.UserDlyForms)c).GetDlyByName((string)name);
        internal static bool IsShippingSuccess(object c) => ((Top.Api.Domain.Shipping)c).IsSuccess;
        internal static object GetTradeFromResponse(object c) => ((Top.Api.Response.TradeGetResponse)c).Trade;
        internal static object GetTradeStatusValue(object c) => ((Top.Api.Domain.Trade)c).Status;
        internal static void SetDeliveryCorpCode(object c, object d) => ((TradeInfo)c).DlyCorpCode = (string)d;
        internal static object GetTradeBuyer(object c) => ((TradeInfo)c).BuyerIdent;
        internal static void WriteIniString(object file, object section, object key, object value) => Zenmetra.Utility.IniAccess.WriteString((string)file, (string)section, (string)key, (string)value);
        internal static string GetErrCode(object c) => ((TopResponse)c).ErrCode;
        internal static string GetErrMsg(object c) => ((TopResponse)c).ErrMsg;
        internal static string GetSubErrCode(object c) => ((TopResponse)c).SubErrCode;
        internal static string GetSubErrMsg(object c) => ((TopResponse)c).SubErrMsg;
        internal static string GetTopErrCode(object c) => ((TopResponse)c).ErrCode;
        internal static string GetTopErrMsg(object c) => ((TopResponse)c).ErrMsg;
        internal static string GetTopSubErrCode(object c) => ((TopResponse)c).SubErrCode;
        internal static string GetTopSubErrMsg(object c) => ((TopResponse)c).SubErrMsg;
        internal static Top.Api.Domain.Shipping GetDummyShipping(object c) => ((Top.Api.Response.LogisticsDummySendResponse)c).Shipping;
        internal static Top.Api.Domain.Shipping GetOfflineShipping(object c) => ((Top.Api.Response.LogisticsOfflineSendResponse)c).Shipping;
        internal static Top.Api.Domain.Shipping GetOnlineShipping(object c) => ((Top.Api.Response.LogisticsOnlineSendResponse)c).Shipping;
        internal static string GetShippingCreated(object c) => ((Top.Api.Domain.Shipping)c).Created;
        internal static long GetElapsedMilliseconds(object c) => ((Stopwatch)c).ElapsedMilliseconds;
        internal static void SetOfflineOutSid(object c, object d) => ((Top.Api.Request.LogisticsOfflineSendRequest)c).OutSid = (string)d;
        internal static void SetOfflineCompanyCode(object c, object d) => ((Top.Api.Request.LogisticsOfflineSendRequest)c).CompanyCode = (string)d;
        internal static string GetOfflineCompanyCode(object c) => ((Top.Api.Request.LogisticsOfflineSendRequest)c).CompanyCode;
        internal static void SetOutSid(object c, object d) => ((Top.Api.Request.LogisticsOnlineSendRequest)c).OutSid = (string)d;
        internal static void SetCompanyCode(object c, object d) => ((Top.Api.Request.LogisticsOnlineSendRequest)c).CompanyCode = (string)d;
        internal static string GetOutSid(object c) => ((Top.Api.Request.LogisticsOnlineSendRequest)c).OutSid;
        internal static string GetCompanyCode(object c) => ((Top.Api.Request.LogisticsOnlineSendRequest)c).CompanyCode;
        internal static int GetOrderCount(object c) => ((System.Collections.Generic.List<Top.Api.Domain.Order>)c).Count;
        internal static void SetIsSuccess(object c, bool d) => ((DeliveryAdvancelMessage)c).IsSuccess = d;
        internal static void SetDeliveryTradeNo(object c, object d) => ((DeliveryAdvancelMessage)c).TradeNo = (string)d;
        internal static void SetBuyerNick(object c, object d) => ((DeliveryAdvancelMessage)c).BuyerNick = (string)d;
        internal static string GetDeliveryTradeNo(object c) => ((DeliveryAdvancelMessage)c).TradeNo;
        internal static void SetDeliveryStatus(object c, object d) => ((DeliveryAdvancelMessage)c).DeliveryStatus = (string)d;
        internal static void SetFontForeground(object c, object d) => ((DeliveryAdvancelMessage)c).FontForeground = (string)d;
        internal static void SetMemo(object c, object d) => ((DeliveryAdvancelMessage)c).Memo = (string)d;
        internal static void SetDeliveryDlyName(object c, object d) => ((DeliveryAdvancelMessage)c).DlyName = (string)d;
        internal static int GetDlyCorpId(object c) => ((DlyCorpInfo)c).CorpId;
        internal static int GetUserDlyCorpId(object c) => ((UserDlyFormsInfo)c).DlyCorpId;
        internal static string GetDlyCorpName(object c) => ((DlyCorpInfo)c).Name;
        internal static long GetDlyCorpTbId(object c) => ((DlyCorpInfo)c).TbId;
        internal static string GetTradeDlyCorp(object c) => ((TradeInfo)c).DlyCorp;
        internal static void SetTradeDlyCorp(object c, object d) => ((TradeInfo)c).DlyCorp = (string)d;
        internal static void SetTradeDlyCorpCode(object c, object d) => ((TradeInfo)c).DlyCorpCode = (string)d;
        internal static string GetWuliuId(object c) => ((TradeInfo)c).WuliuId;
        internal static string GetBuyerEmail(object c) => ((TradeInfo)c).BuyerEmail;
        internal static object GetLogisticsId(object c) => ((TradeInfo)c).WuliuId;
        internal static void SetFenxiaoQueryFields(object c, object d) => ((Top.Api.Request.FenxiaoDealerRequisitionorderQueryRequest)c).Fields = (string)d;
        internal static void SetDealerOrderIds(object c, object d) => ((Top.Api.Request.FenxiaoDealerRequisitionorderQueryRequest)c).DealerOrderIds = (string)d;
        internal static string GetDealerOrderStatus(object c) => ((Top.Api.Domain.DealerOrder)c).OrderStatus;
        internal static void SetOrdersQueryFields(object c, object d) => ((Top.Api.Request.FenxiaoOrdersGetRequest)c).Fields = (string)d;
        internal static string GetDpOrderStatus(object c) => ((Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)c).Status;
        internal static void SetTradeGetFields(object c, object d) => ((Top.Api.Request.TradeGetRequest)c).Fields = (string)d;
        internal static object ReadAppConfigValue(object key) => ConfigAccess.AppConfigHelper.ReadConfigValue((string)key);
        internal static int GetVirtualDeliveryFlag(object c) => ((SetParamInfo)c).VirtualDelivery;
        internal static DateTime GetSyncedTime() => Clock.SyncSession.GetLocalNow();
        internal static DateTime GetServerNow() => Clock.SyncSession.GetLocalNow();
        internal static object GetServerClock() => Clock.SyncSession.FetchResponseBody();
        internal static object GetConfigValue() => TradeSync4.TradeSyncService.GetSessionKey();
        internal static bool IsDistributionShop(object c) => ((LoginInfo)c).IsTBFX;
        internal static bool IsShopTbfx(object c) => ((LoginInfo)c).IsTBFX;
        internal static long ComputeRouteValue(object state, object city, object district) => RegionLookup.RegionResolver.ResolveRegionId(state, city, district);
        internal static long ComputeTimestamp(object state, object city, object district) => RegionLookup.RegionResolver.ResolveRegionId(state, city, district);
        internal static void SaveSendRecord(object tid, object totalFee, DateTime sendTime, int sendRegion, int recRegion, object dlyCorp, Zenmetra.Common.Models.SellerType shopType, object shopIdent, int mdType, object dlyCode, object sendAddress, object recAddress)
            => SendRecordV2((string)tid, (string)totalFee, sendTime, sendRegion, recRegion, (string)dlyCorp, shopType, (string)shopIdent, mdType, (string)dlyCode, (string)sendAddress, (string)recAddress);
        internal static object GetStatusMapped(object status) => DealerOrderSync.DealerOrderSyncJob.GetStatusCode(status);
        internal static TradeStatus GetTradeStatus(object dealerOrder) => DealerOrderSync.DealerOrderSyncJob.MapTradeStatus(dealerOrder);
        internal static object GetMappedObject(object status) => FenxiaoOrderSync.FenxiaoOrderSyncTask.MapStateDescription(status);
        internal static TradeStatus GetMappedTradeStatus(object order) => FenxiaoOrderSync.FenxiaoOrderSyncTask.MapTradeStatus(order);
        internal static TradeStatus GetTradeStatusByKey(object trade) => ObjectUtils.StatusResolver.ResolveTradeStatus(trade);
        internal static void WriteTradeTrace(object trade, EnumsHelper.TradeTraceStatus status) => TradeTraceQueue.TradeSyncWorker.EnqueueTradeTrace(trade, status);
        internal static void DeleteBillNo(object c, object d) => ((Zenmetra.BLL.DzmdDlyBillNo)c).Delete((string)d);
    }
}
