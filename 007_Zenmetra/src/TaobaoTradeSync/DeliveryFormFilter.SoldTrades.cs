/*
 * Pulls the shop's sold trades for one date window and status through the Top trade API and pushes
 * their full details onto tradeQueue. SyncSoldTrades first asks for a single trade to check the
 * session and learn the total count. It then walks the pages while HasNext is set, removes trades
 * in two listed statuses from the local cache, and sends the remaining tids in batches to
 * FetchTradeDetails, which loads, decrypts and returns the full trades. Login, tradeQueue with
 * pauseLock, cache, the page counters and failureCount are shared with the rest of the class, and
 * failures are reported through events.
 */
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmetra.Models;
using Top.Api.Request;
using Top.Api.Response;
using log4net;
using BindingBase;
using Clock;
using Gateway;
using Packages;
using PddServices;
using Resources2;
using ShopSessions;
using TradeDecryption;
using Trade = Top.Api.Domain.Trade;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : ShopSyncBase
    {
        /// <summary>
        /// Runs in two phases. A one-row probe sets isSuccess, and the paging loop runs only while
        /// isSuccess holds. Any early return in either phase ends the sync for this status after
        /// raising an event.
        /// </summary>
        private void SyncSoldTrades(string status)
        {
            var isSuccess = true;

            try
            {
                var request = new TradesSoldGetRequest();
                request.Fields = (string)GetResourceString41(207222);
                // The probe only needs TotalResults, so one row per page is enough.
                request.PageSize = 1;

                request.PageNo = 1;
                request.StartCreated = FromDate;
                request.EndCreated = ToDate;
                request.Type = GetCacheKey();
                request.Status = status;

                var useLogParams = new TopUseLogParams();
                SetLogUserId(useLogParams, Login.SubTaobaoUserNick);
                SetLogUserIp(useLogParams, ResolveDefaultValue());
                SetLogAti(useLogParams, GetSharedInstance());

                // There are at most two tries. The loop is left only by break on success, because
                // a second failure returns from the method.
                var attempt = 0;
                var response = new TradesSoldGetResponse();
                while (attempt < 2)
                {
                    response = ((TopGatewayClient)GetDefaultProvider()).ExecuteWithSession<TradesSoldGetResponse>(request, Login.SessionKey, useLogParams);

                    if (!response.IsError)
                    {
                        break;
                    }

                    var msg = BuildPageUrl(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                    // When the error text contains this resource string, the shop's app key and
                    // ShopIdent are reported to listeners. The retry still goes ahead.
                    if (msg.IndexOf((string)GetResourceString41(207256), StringComparison.Ordinal) >= 0)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Concat(new object[] { GetResourceString41(207270), GetAppKey(Login), GetResourceString41(207288), Login.ShopIdent })));
                    }

                    // When the error text contains this resource string, the session key is
                    // cleared. The retry and every later request then send an empty key.
                    if (msg.IndexOf((string)GetResourceString41(81142), StringComparison.Ordinal) >= 0)
                    {
                        Login.SessionKey = string.Empty;
                    }

                    if (attempt == 1)
                    {
                        var text = "";
                        // Only the first 32 characters of the key are put into the message. A key
                        // that was just cleared has length 0, so it takes the short branch.
                        if (Login.SessionKey.Length >= 32)
                        {
                            text = (string)GetResourceString41(88880) + msg + (string)GetResourceString41(207312) + Login.SessionKey.Substring(0, 32);
                        }
                        else
                        {
                            text = (string)GetResourceString41(88880) + msg;
                        }

                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, text));
                        return;
                    }

                    attempt++;
                }

                // TotalResults is added to pageCount only once per change of pageIndex, so a
                // repeated call for the same pageIndex does not count the same trades twice.
                if (currentPage != pageIndex)
                {
                    currentPage = pageIndex;
                    pageCount += response.TotalResults;
                }

                // With no matching trades, isSuccess stays false and the paging loop is skipped
                // entirely.
                if (response.TotalResults == 0L)
                {
                    isSuccess = false;
                }
            }
            catch (Exception e)
            {
                ((ILog)Logger).Error(string.Concat(GetResourceString41(207326), e.ToString()));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Concat(GetResourceString41(88894), GetExceptionMessage(e))));
                return;
            }

            // pageNo only advances after a successful response, and HasNext decides whether
            // another page follows.
            var pageNo = 1;
            var errorCount = 0;

            while (isSuccess)
            {
                try
                {
                    var request = new TradesSoldGetRequest();
                    request.Fields = (string)GetResourceString41(157254);
                    // The page size comes from lastSyncTicks, and the field list is different from
                    // the probe's.
                    request.PageSize = lastSyncTicks;

                    request.PageNo = pageNo;
                    request.StartCreated = FromDate;
                    request.EndCreated = ToDate;
                    request.Type = GetCacheKey();
                    request.Status = status;
                    // With UseHasNext set, the response reports HasNext instead of relying on page
                    // arithmetic, and HasNext ends the loop below.
                    request.UseHasNext = true;

                    var useLogParams = new TopUseLogParams();
                    SetLogUserId(useLogParams, Login.SubTaobaoUserNick);
                    SetLogUserIp(useLogParams, ResolveDefaultValue());
                    SetLogAti(useLogParams, GetSharedInstance());

                    TradesSoldGetResponse response =
                        ((TopGatewayClient)GetDefaultProvider()).ExecuteWithSession<TradesSoldGetResponse>(request, Login.SessionKey, useLogParams);

                    if (response.IsError)
                    {
                        var msg = BuildPageUrl(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                        if (msg.IndexOf((string)GetResourceString41(81142), StringComparison.Ordinal) >= 0)
                            Login.SessionKey = string.Empty;

                        ((ILog)Logger).Warn(string.Concat(new[] { (string)GetResourceString41(207402), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg }));
                        // An error response repeats the same pageNo after a pause, because pageNo
                        // only advances after a successful response. errorCount counts error
                        // responses as well as exceptions.
                        if (++errorCount > maxRetries)
                        {
                            InvokeTradeListHandler(new ShopLoginEventArgs(Login, (string)GetResourceString41(207554)));
                            errorCount = 0;
                            return;
                        }

                        Thread.Sleep(2000);
                        continue;
                    }

                    // A page with no trades, or a null first trade, still advances pageNo.
                    if (response.Trades != null && response.Trades.Count > 0 && response.Trades[0] != null)
                    {
                        // The result picks between two paths. False sends tids in batches through
                        // FetchTradeDetails. True fetches each trade on its own through
                        // FetchTradeWithRetry, with no status check and no cache deletion.
                        var haveNew = CheckJustSubscribed(Login);

                        if (!haveNew)
                        {
                            var orderedTrades = response.Trades;
                            var tempOrderId = new List<long>();
                            // The list is sorted in place by CompareValues2 before batching, so
                            // lastCreated is taken from the first kept trade in that order.
                            orderedTrades.Sort(CompareValues2);

                            var lastCreated = DateTime.MinValue;

                            List<Trade> sessionTrades = new List<Trade>();
                            var index = 0;
                            foreach (var trade in orderedTrades)
                            {
                                // index counts every trade, skipped ones included, and is never
                                // reset. For 120 kept trades, one batch of 50 tids goes out at
                                // index 50 and one of 70 at index 120.
                                index++;
                                var dbTrade = (TradeInfo)FindTradeByNo(cache, GetShopId(Login), trade.Tid.ToString());
                                // Trades in either of these statuses are counted in failureCount
                                // and are not fetched. A cached copy has its package item saved
                                // with an empty string when it has a merged id, and is then
                                // deleted from cache.
                                if (trade.Status == (string)GetResourceString41(82842) || trade.Status == (string)GetResourceString41(135370))
                                {
                                    failureCount++;
                                    if (dbTrade != null)
                                    {
                                        if (GetMergedId(dbTrade) > 0)
                                        {
                                            PackageCatalog.SavePackageItem(GetMergedId(dbTrade), GetLocalTradeId(dbTrade), GetTradeNo(dbTrade), "");
                                        }
                                        DeleteTrade(cache, GetLocalTradeId(dbTrade));
                                    }
                                    continue;
                                }

                                // DateTime.MinValue marks a batch that has no start time yet. A
                                // missing Created falls back to ConstInfo.MySqlMaxDate.
                                if (lastCreated.Date == DateTime.MinValue.Date)
                                {
                                    lastCreated = IsEmptyString(trade.Created) ? ConstInfo.MySqlMaxDate : ParseDateTime(trade.Created);
                                }

                                tempOrderId.Add(trade.Tid);
                                // A batch is sent at the 50th trade or at the last trade of the
                                // page. Tids are joined with a resource separator, and lastCreated
                                // is formatted with a resource format string.
                                if (index == 50 || index == orderedTrades.Count)
                                {
                                    sessionTrades = FetchTradeDetails(string.Join((string)GetResourceString41(20680), tempOrderId), lastCreated.ToString((string)GetResourceString41(20976)));

                                    if (sessionTrades != null)
                                    {
                                        foreach (Trade o in sessionTrades)
                                        {
                                            // pauseLock is signalled once for each enqueued trade.
                                            // A null result from FetchTradeDetails enqueues
                                            // nothing.
                                            tradeQueue.Enqueue(o);
                                            SignalWaitHandle(pauseLock);
                                        }
                                    }

                                    tempOrderId.Clear();
                                    lastCreated = DateTime.MinValue;
                                }
                            }

                            // Sends tids still pending after the loop. This happens when the last
                            // trade of the page was skipped for its status.
                            if (tempOrderId.Count > 0)
                            {
                                sessionTrades = FetchTradeDetails(string.Join((string)GetResourceString41(20680), tempOrderId.ToArray()), lastCreated.ToString((string)GetResourceString41(20976)));

                                if (sessionTrades != null)
                                {
                                    foreach (var o in sessionTrades)
                                    {
                                        tradeQueue.Enqueue(o);
                                        SignalWaitHandle(pauseLock);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Trades whose FetchTradeWithRetry result is null are dropped without
                            // any message.
                            foreach (var o in response.Trades)
                            {
                                var newTrade = FetchTradeWithRetry(o, 1);
                                if (newTrade != null)
                                {
                                    tradeQueue.Enqueue(newTrade);
                                    SignalWaitHandle(pauseLock);
                                }
                            }
                        }

                    }

                    pageNo++;
                    // The loop ends when the service reports no next page. An exception before
                    // this line leaves isSuccess unchanged, so the loop runs again.
                    isSuccess = response.HasNext;
                    var d = GetServerTime();
                    // Adds a pause between pages on 11 November (900 ms) and 12 December (400 ms),
                    // judged by server time rather than the local clock.
                    if (d.Month == 11 && d.Day == 11)
                    {
                        Thread.Sleep(900);
                    }
                    else
                    {
                        if (d.Month == 12 && d.Day == 12)
                        {
                            Thread.Sleep(400);
                        }
                    }
                }
                catch (Exception e)
                {
                    ((ILog)Logger).Error(string.Concat(GetResourceString41(207326), e.ToString()));
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format((string)GetResourceString41(207520), pageNo, GetExceptionMessage(e))));
                    // errorCount is never reset by a successful page. With maxRetries = 3, the
                    // fourth exception or error response in the whole run ends the sync, and the
                    // failed pageNo is retried after 2 s until then.
                    if (++errorCount > maxRetries)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, (string)GetResourceString41(207554)));
                        errorCount = 0;
                        return;
                    }

                    Thread.Sleep(2000);
                }

            }
        }


        
        /// <summary>
        /// Returns the decrypted full trades for a joined tid list, or null. Any error or failed
        /// trade response throws into the catch, and the catch retries the whole batch by calling
        /// itself with countNum + 1.
        /// </summary>
        private List<Trade> FetchTradeDetails(string tids, string timeBegin, int countNum = 1)
        {
            List<Trade> res;

            // This guard also ends the recursion. With maxRetries of 3, calls with countNum 1 and
            // 2 reach the service, and the call with countNum 3 returns null without a request.
            if (!string.IsNullOrEmpty(tids) && countNum < maxRetries)
            {
                Thread.Sleep(3);
                var resultTrades = new List<Trade>();
                try
                {
                    var batchFull = ZenmetraApiService.GetBatchFullInfo(SyncSession.Token, Login.Token, tids, timeBegin, Login.SubTaobaoUserNick);

                    // A failed batch is reported and thrown. If the message contains either
                    // resource string, the shop is also marked offline first.
                    if (!batchFull.result)
                    {
                        if (batchFull.msg.Contains(ResourceLookup.GetString2(260)) || batchFull.msg.Contains(ResourceLookup.GetString2(286)))
                        {
                            Login.IsOnline = false;
                            ((ILog)Logger).InfoFormat(ResourceLookup.GetString2(207578), "***", Login.ShopIdent);
                        }
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, batchFull.msg));
                        throw new Exception(batchFull.msg);
                    }

                    // Tids the service could not find are reported and logged only. The trades
                    // that were found are still returned.
                    if (batchFull.data.NoFindTids != null && batchFull.data.NoFindTids.Count > 0)
                    {
                        var msg = string.Format(ResourceLookup.GetString2(207768), string.Join(ResourceLookup.GetString2(20680), batchFull.data.NoFindTids.ToArray()));
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, msg));
                        ((ILog)Logger).Error(msg);
                    }

                    // Each try builds a new resultTrades list, so trades decrypted before a
                    // failing entry are discarded when the batch is retried.
                    foreach (TradeFullinfoGetResponse trade in batchFull.data.TradeFullinfoGetResponses)
                    {
                        if (!trade.IsError)
                        {
                            // Receiver data is decrypted with the current session key, and a null
                            // result is skipped.
                            var newTrade = ReceiverDataDecryptor.DecryptTradeReceiver(trade.Trade, Login.SessionKey);

                            if (newTrade != null)
                            {
                                resultTrades.Add(newTrade);
                            }
                        }
                        else
                        {
                            // A single error response fails the whole batch, which goes to the
                            // catch and is retried.
                            var msg = string.Format(ResourceLookup.GetString2(207824), BuildPageUrl(trade.ErrCode, trade.ErrMsg, trade.SubErrCode, trade.SubErrMsg));
                            throw new Exception(msg);
                        }

                    }

                    // BuildTradeLog runs on a background task with the same list that is returned
                    // to the caller.
                    Task.Factory.StartNew(() => BuildTradeLog(resultTrades));

                    res = resultTrades;
                }
                catch (Exception e)
                {
                    ((ILog)Logger).Error(ResourceLookup.GetString2(207882) + e);
                    // Inside this block countNum is below maxRetries because of the guard above.
                    // The give-up case is reached through the recursive call returning null.
                    if (countNum >= maxRetries)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(207968), tids, timeBegin)));
                        res = null;
                        return res;
                    }

                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(208006), tids, timeBegin, countNum)));

                    Thread.Sleep(1000);
                    // Waits one second, then tries the same tids and timeBegin again with the
                    // count raised by one.
                    res = FetchTradeDetails(tids, timeBegin, countNum + 1);
                }
            }
            else
            {
                // An empty tid list or a used-up retry count returns null, and callers then
                // enqueue nothing.
                res = null;
                return res;
            }

            return res;
        }
    }
}
