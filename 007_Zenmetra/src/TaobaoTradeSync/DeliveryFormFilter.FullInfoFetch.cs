/*
 * Decides whether a sync run may proceed on the 11 November and 12 December peak days, and fetches
 * one trade's full details from the Top gateway with retries. FetchTradeWithRetry first checks the
 * cached record for the shop and trade id. Trades in either of two statuses are removed from the
 * cache. Trades whose modified time matches the cache are skipped. Otherwise the gateway is
 * called, and any failure is logged, reported through the login callback and retried after a
 * one-second pause until maxRetries is reached.
 */
using System;
using System.Threading;
using BindingBase;
using Gateway;
using Packages;
using ShopSessions;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : ShopSyncBase
    {
        /// <summary>
        /// Off peak days every ratio passes. On a peak day the ratio must fall in an hourly window,
        /// e.g. at 10:00 a ratio of 0.3 passes against 0.49, but at 15:00 it fails against 0.29.
        /// </summary>
        private bool IsScheduledRun(double ratio)
        {
            DateTime now = GetCurrentTime();
            var isPeakDay = (now.Month == 11 && now.Day == 11) ||
                            (now.Month == 12 && now.Day == 12);
            if (!isPeakDay)
            {
                return true;
            }

            // Between midnight and 02:00 on a peak day nothing runs, whatever the ratio.
            if (now.Hour < 2)
            {
                return false;
            }

            double limit;
            if (now.Hour < 4)
                limit = 0.19;
            else if (now.Hour < 8)
                limit = 0.39;
            else if (now.Hour < 14)
                limit = 0.49;
            else if (now.Hour < 21)
                limit = 0.29;
            else
                limit = 0.39;

            return ratio >= 0d && ratio <= limit;
        }

        /// <summary>
        /// Returns the full trade, or null when the trade is skipped, removed or still failing
        /// after maxRetries attempts; invalidCount counts attempts starting at 1.
        /// </summary>
        private Trade FetchTradeWithRetry(Trade trade, int invalidCount = 1)
        {
            DateTime modified;
            DateTime lastUpdate;
            TopUseLogParams logPars;
            TradeFullinfoGetRequest req;
            TradeFullinfoGetResponse resp;
            string str;
            string message;
            Trade ret = null;
            try
            {
                // Guards the recursive retry as well as null input.
                if (null == trade || invalidCount >= maxRetries) return ret;
                var existInfo = (TradeInfo)FindTradeByNo(cache, GetShopId(Login), GetTradeId(trade).ToString());

                // For these two statuses the cached copy is dropped instead of refreshed, and
                // failureCount is increased.
                if (AreEqual(GetTradeStatus(trade), GetResourceString41(82842)) ||
                    AreEqual(GetTradeStatus(trade), GetResourceString41(135370)))
                {
                    failureCount++;
                    if (null != existInfo)
                    {
                        if (GetMergedId(existInfo) > 0L)
                        {
                            // A merged id above zero means the trade belongs to a merged package,
                            // so the package item is saved before the trade row is deleted.
                            PackageCatalog.SavePackageItem(GetMergedId(existInfo), GetLocalTradeId(existInfo), GetTradeNo(existInfo), "");
                        }
                        DeleteTrade(cache, GetLocalTradeId(existInfo));
                    }
                    return null;
                }

                if (null == existInfo)
                {
                    existInfo = new TradeInfo();
                    SetTradeShopType(existInfo, GetShopType(Login));
                    SetShopIdent(existInfo, GetShopIdent(Login));
                }
                else if (!IsForceUpdate)
                {
                    // An empty modified time becomes the MySQL maximum date, so it matches only a
                    // stored last-update of that same date.
                    modified = IsEmptyString(GetModifiedTime(trade))
                        ? ConstInfo.MySqlMaxDate
                        : ParseDateTime(GetModifiedTime(trade));
                    lastUpdate = GetLastUpdateTime(existInfo);
                    // With an unchanged modified time no remote call is made; a hidden cached
                    // trade is only made visible again.
                    if (lastUpdate.Equals(modified))
                    {
                        if (!CheckVisible(existInfo))
                        {
                            SetVisible(existInfo, true);
                            UpdateTrade(cache, existInfo);
                        }
                        return null;
                    }
                }

                logPars = new TopUseLogParams();
                SetLogUserId(logPars, GetSubTaobaoUserNick(Login));
                SetLogUserIp(logPars, ResolveDefaultValue());
                SetLogAti(logPars, GetSharedInstance());

                req = new TradeFullinfoGetRequest();
                SetRequestFields2(req, GetResourceString41(208070));

                req.Tid = trade.Tid;

                resp = ((TopGatewayClient)GetDefaultProvider()).ExecuteWithSession<TradeFullinfoGetResponse>(req, (string)GetSessionKey(Login), logPars);

                if (!IsResponseError(resp))
                {
                    // The fetched trade is passed with the session key through
                    // InvokeSharedOperation, and the result replaces the response's trade before
                    // it is returned.
                    SetFullTrade(resp, InvokeSharedOperation(GetFullTrade(resp), GetSessionKey(Login)));
                    ret = (Trade)GetFullTrade(resp);
                    return ret;
                }

                str = BuildPageUrl((string)GetErrorCode(resp), (string)GetErrorMessage(resp), (string)GetSubErrorCode(resp), (string)GetSubErrorMessage(resp));

                // When the combined error text contains this marker, the stored session key is
                // cleared.
                if (IndexOfText(str, GetResourceString41(81142), StringComparison.Ordinal) >= 0)
                {
                    SetSessionKey(Login, string.Empty);
                }

                message = (string)FormatOneArg(GetResourceString41(20818), str);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, message));
                message = (string)FormatOneArg(GetResourceString41(207824),
                    BuildPageUrl((string)GetErrorCode(resp), (string)GetErrorMessage(resp), (string)GetSubErrorCode(resp), (string)GetSubErrorMessage(resp)));
                // This throw lands in the catch below, so gateway errors go through the same retry
                // path as other exceptions.
                throw new Exception(message);
            }
            catch (Exception ee)
            {
                LogError(Logger, ConcatTwoStrings(GetResourceString41(209730), ee.ToString()));

                if (invalidCount < maxRetries)
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, (string)FormatTemplate(GetResourceString41(209860), GetTradeId(trade), invalidCount)));
                    Thread.Sleep(1000);
                    // The recursive call adds one stack frame per attempt, up to maxRetries.
                    ret = FetchTradeWithRetry(trade, invalidCount + 1);
                }
                else
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, (string)FormatTemplate(GetResourceString41(209820), GetTradeId(trade), GetExceptionMessage(ee))));
                    ret = null;
                }
            }

            return ret;
        }
    }
}
