/*
 * Sends four kinds of request through a signed REST gateway: token grant, paged sold-trade
 * listing, single trade detail and offline shipment. Each one is wrapped in an
 * ApiV2Result<string>. Every method builds its payload, AES-encrypts it with two parts of the
 * TradeSync4 session key and puts it in a "biz_content=…&from=…&timestamp=…" text. It then
 * encrypts that text with the reversed sync-session token and the token to form the sign, and
 * posts a parameter dictionary through SignedApiClient.SendRequestV2. The methods share only the
 * static logger, plus the session key and token, which are read again on each call. Exceptions
 * raised inside each try become result codes 1997 or 1999 instead of propagating.
 */
using log4net;
using System;
using System.Linq;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.Services.YL
{
    public static class YLApiService
    {
        static ILog log = LogManager.GetLogger(typeof(YLApiService));

        /// <summary>
        /// Follows at most four InnerException links and returns the message of the deepest
        /// exception reached. For example, an AggregateException wrapping an HTTP error that wraps
        /// a socket error yields the socket error's message. Chains nested deeper than four stop at
        /// the fourth inner exception.
        /// </summary>
        private static string GetError(Exception ex)
        {
            var inner = ex;
            for (int depth = 0; depth < 4 && inner.InnerException != null; depth++)
            {
                inner = inner.InnerException;
            }
            return inner.Message;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="key"></param>
        /// <param name="secrect"></param>
        /// <returns></returns>
        public static ApiV2Result<string> LoginYLV2(string key, string secrect)
        {
            ApiV2Result<string> result = new ApiV2Result<string>();
            try
            {
                var ylScrt = new ViewModels.YlSecrect
                {
                    ClientId = key,
                    ClientSecret = secrect
                };
                // The serialized client id and secret become the encrypted payload. The session
                // key's first 16 characters and its remainder are the two AES arguments, so
                // GetSessionKey must return at least 16 characters. Otherwise Substring throws and
                // the call ends with code 1999.
                string bizCotent = Security.AesEncryptHex(Newtonsoft.Json.JsonConvert.SerializeObject(ylScrt), TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                // The timestamp in the signed text comes from the sync session's clock rather than
                // DateTime.Now.
                string signText = string.Format("biz_content={0}&from={1}&timestamp={2}", bizCotent, TradeSync4.TradeSyncService.GetSessionKey(), Extensions.Ext_ToTimestamp(Clock.SyncSession.GetLocalNow()));
                // The sign is the signed text encrypted with the reversed session token and the
                // token itself, so the receiving side must hold the same token to verify it.
                string sign = Security.AesEncryptHex(signText, StringOperations.TextHelpers.ReverseString(Clock.SyncSession.Token), Clock.SyncSession.Token);
                var parameters = new System.Collections.Generic.Dictionary<string, string>();
                parameters.Add("method", "ylmf.token.grant");
                parameters.Add("v", "2.0");
                parameters.Add("format", "json");
                // The requested window covers the seven days before the current local time, with
                // both ends converted by Ext_ToTimestamp and sent as strings.
                parameters.Add("start_time", Extensions.Ext_ToTimestamp(DateTime.Now.AddDays(-7)).ToString());
                parameters.Add("end_time", Extensions.Ext_ToTimestamp(DateTime.Now).ToString());
                parameters.Add("msg_type", "GetTrade");
                parameters.Add("from", Clock.SyncSession.Token);
                parameters.Add("sign", sign);
                // On success the gateway's reply replaces the locally created result entirely.
                result = SignedApi.SignedApiClient.SendRequestV2("https://gw.api.ikala.cn/router/rest", parameters);
            }
            catch (AggregateException ex)
            {
                // Aggregate failures get code 1997 and the innermost message from GetError, and
                // unlike the branch below they are not logged.
                result.Res = 1997;
                result.Rsp = "response-fail";
                result.Data = GetError(ex);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a session key that is too short, gets code 1999
                // with its top-level message and is logged under the method name.
                result.Res = 1999;
                result.Rsp = "response-fail";
                result.Data = ex.Message;
                log.Error("YLApiService:LoginYLV2", ex);
            }
            return result;
        }

        /// <summary>
        /// 获取进销存,正序
        /// </summary>
        /// <param name="secrect"></param>
        /// <returns></returns>
        public static ApiV2Result<string> GetTrdesSoldGetV2(string secrect, string stDate, string edDate, int index, int count)
        {
            ApiV2Result<string> result = new ApiV2Result<string>();
            try
            {
                // The caller's secrect is ciphertext under the same session-key parts. Decrypting
                // it and re-encrypting it with AesEncryptHex produces the hex form placed in the
                // signed text. If decryption throws, the call ends with code 1999.
                var deBizContent = Security.AesDecrypt(secrect, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                var enBizContent = Security.AesEncryptHex(deBizContent, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                string signText = string.Format("biz_content={0}&from={1}&timestamp={2}", enBizContent, TradeSync4.TradeSyncService.GetSessionKey(), Extensions.Ext_ToTimestamp(Clock.SyncSession.GetLocalNow()));
                string sign = Security.AesEncryptHex(signText, StringOperations.TextHelpers.ReverseString(Clock.SyncSession.Token), Clock.SyncSession.Token);
                var parameters = new System.Collections.Generic.Dictionary<string, string>();
                // The paging values and the stDate and edDate strings are sent as given, unlike
                // LoginYLV2, which computes its own timestamps.
                parameters.Add("index", index.ToString());
                parameters.Add("count", count.ToString());
                parameters.Add("msg_type", "GetTrdesSold");
                parameters.Add("start_time", stDate);
                parameters.Add("end_time", edDate);
                parameters.Add("v", "2.0");
                parameters.Add("from", Clock.SyncSession.Token);
                parameters.Add("sign", sign);
                result = SignedApi.SignedApiClient.SendRequestV2("https://gw.api.ikala.cn/router/rest", parameters);
            }
            catch (AggregateException ex)
            {
                result.Res = 1997;
                result.Rsp = "response-fail";
                result.Data = GetError(ex);
            }
            catch (Exception ex)
            {
                result.Res = 1999;
                result.Rsp = "response-fail";
                result.Data = ex.Message;
                log.Error("YLApiService:GetTrdesSoldGetV2", ex);
            }
            return result;
        }

        /// <summary>
        /// 查询单笔交易详情
        /// </summary>
        /// <param name="secrect"></param>
        /// <returns></returns>
        public static ApiV2Result<string> GetTrdesFullInfoGetV2(string secrect, string tid)
        {
            ApiV2Result<string> result = new ApiV2Result<string>();
            try
            {
                // Uses the same decrypt and re-encrypt step as GetTrdesSoldGetV2; only the trade
                // id and message type differ in the request.
                var deBizContent = Security.AesDecrypt(secrect, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                var enBizContent = Security.AesEncryptHex(deBizContent, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                string signText = string.Format("biz_content={0}&from={1}&timestamp={2}", enBizContent, TradeSync4.TradeSyncService.GetSessionKey(), Extensions.Ext_ToTimestamp(Clock.SyncSession.GetLocalNow()));
                string sign = Security.AesEncryptHex(signText, StringOperations.TextHelpers.ReverseString(Clock.SyncSession.Token), Clock.SyncSession.Token);
                var parameters = new System.Collections.Generic.Dictionary<string, string>();
                parameters.Add("tid", tid);
                parameters.Add("msg_type", "GetTrdesFullInfo");
                parameters.Add("from", Clock.SyncSession.Token);
                parameters.Add("sign", sign);
                result = SignedApi.SignedApiClient.SendRequestV2("https://gw.api.ikala.cn/router/rest", parameters);
            }
            catch (AggregateException ex)
            {
                result.Res = 1997;
                result.Rsp = "response-fail";
                result.Data = GetError(ex);
            }
            catch (Exception ex)
            {
                result.Res = 1999;
                result.Rsp = "response-fail";
                result.Data = ex.Message;
                log.Error("YLApiService:GetTrdesFullInfoGetV2", ex);
            }
            return result;
        }

        /// <summary>
        /// 线下发货
        /// </summary>
        /// <param name="tradeInfo"></param>
        /// <returns></returns>
        public static ApiV2Result<string> LogisticsOfflineSendV2(TradeInfo tradeInfo, string secrect)
        {
            ApiV2Result<string> result = new ApiV2Result<string>();
            try
            {
                // A blank waybill number ends the call before any signing or network traffic. This
                // check and the carrier check below set only Rsp and Data, leaving Res at the
                // ApiV2Result default.
                if (string.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                {
                    log.ErrorFormat("单号为空：{0}", tradeInfo.TradeNo);
                    result.Rsp = "response-fail";
                    result.Data = "单号为空";
                    return result;
                }

                // The trade's carrier code is normalized and compared with case-sensitive string
                // equality against the cached carrier list, taking the first match. For example,
                // if normalization yields "SF", only a cache entry whose code is exactly "SF"
                // matches. A cache entry with a null code makes Equals throw, which ends as 1999.
                var logistics = global::Logistics.Carriers.CarrierCache.GetLogistics().FirstOrDefault(r => r.code.Equals(global::Logistics.Carriers.CarrierCache.NormalizeCarrierCode(tradeInfo.DlyCorpCode)));
                if (logistics == null)
                {
                    log.ErrorFormat("没找到物流公司：{0}", tradeInfo.TradeNo);
                    result.Rsp = "response-fail";
                    result.Data = "没找到物流公司";
                    return result;
                }

                // Same payload step as the query methods, done only after both checks pass, so
                // rejected trades never touch the session key.
                var deBizContent = Zenmetra.Utility.Security.AesDecrypt(secrect, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                var enBizContent = Zenmetra.Utility.Security.AesEncryptHex(deBizContent, TradeSync4.TradeSyncService.GetSessionKey().Substring(0, 16), TradeSync4.TradeSyncService.GetSessionKey().Substring(16));
                string signText = string.Format("biz_content={0}&from={1}&timestamp={2}", enBizContent, TradeSync4.TradeSyncService.GetSessionKey(), Extensions.Ext_ToTimestamp(Clock.SyncSession.GetLocalNow()));
                string sign = Zenmetra.Utility.Security.AesEncryptHex(signText, StringOperations.TextHelpers.ReverseString(Clock.SyncSession.Token), Clock.SyncSession.Token);

                var parameters = new System.Collections.Generic.Dictionary<string, string>();
                parameters.Add("tid", tradeInfo.TradeNo);
                // The display name comes from the trade, while the code comes from the matched
                // cache entry, so the two can differ in form.
                parameters.Add("logistics_name", tradeInfo.DlyCorp);
                parameters.Add("logistics_code", logistics.code);
                parameters.Add("logistics_no", tradeInfo.DlyBillNo);
                parameters.Add("msg_type", "LogisticsOfflineSend");
                parameters.Add("from", Clock.SyncSession.Token);
                parameters.Add("sign", sign);
                result = SignedApi.SignedApiClient.SendRequestV2("https://gw.api.ikala.cn/router/rest", parameters);
            }
            catch (AggregateException ex)
            {
                // As in the other methods, 1997 covers aggregate exceptions; a null tradeInfo
                // raises a plain exception on the first check and ends as 1999.
                result.Res = 1997;
                result.Rsp = "response-fail";
                result.Data = GetError(ex);
            }
            catch (Exception ex)
            {
                result.Res = 1999;
                result.Rsp = "response-fail";
                result.Data = ex.Message;
                log.Error("YLApiService:LogisticsOfflineSendV2", ex);
            }
            return result;
        }
    }
}
