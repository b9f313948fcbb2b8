/*
 * Wraps three store-scoped endpoints of a signed web API: one sends a store's date range and
 * platform, one sends a store's platform, and one sends a SKU's id, name and code. Each method
 * pauses briefly and rejects a non-positive store id without any request. Otherwise it builds a
 * form dictionary with the session token and passes it to SignedApiClient.SendRequest. A thrown
 * exception becomes a failed ApiResult rather than propagating, and the three methods share only
 * the static logger.
 */
namespace Integration
{
    using Zenmetra.Common.Models;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Zenmetra.BLL;
    using Zenmetra.DAL;
    using Zenmetra.Utility;
    using DevExpress.Xpf.Grid;
    using log4net;
    using System.Threading;
    using System.Runtime.CompilerServices;
    using Clock;
    using SignedApi;

    internal class ApiClient
    {
        private static readonly ILog Log;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetInnermostMessage(object c)
        {
            Exception ex = c as Exception;
            // Walks at most four InnerException links; for a chain outer→a→b the loop stops at b
            // and its message is returned, while a deeper chain stops at the fourth inner
            // exception.
            for (int depth = 0; depth < 4 && ex.InnerException != null; depth++)
            {
                ex = ex.InnerException;
            }
            return ex.Message;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> QueryStatistics(Int64 c, DateTime d, DateTime e, int g)
        {
            // Every call blocks the calling thread for 30 ms before validating or sending, so
            // repeated calls are spaced out.
            Thread.Sleep(30);
            ApiResult<string> i = new ApiResult<string>();
            // A store id of zero or below returns a failed result immediately, so nothing is sent
            // and nothing is logged.
            if (c <= 0)
            {
                i.result = false;
                i.msg = "参数【baseOnDate】格式错误";
                return i;
            }
            
            try
            {
                // Both dates go through Ext_ToTimestamp and are sent as strings alongside the
                // token taken from SyncSession at call time.
                Dictionary<string, string> k = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "storeId", c.ToString() },
                    { "beginDate", d.Ext_ToTimestamp().ToString() },
                    { "endDate", e.Ext_ToTimestamp().ToString() },
                    { "platform", g.ToString() }
                };
                // The result returned by SendRequest replaces the locally built one, so its result
                // and msg are what the caller sees.
                i = SignedApiClient.SendRequest("/v5/sku/storeDetailDownload", k);
            }
            catch (AggregateException o) { i.result = false; i.msg = GetInnermostMessage(o); }
            catch (Exception p)
            {
                // Reached for any exception other than AggregateException, which is caught first
                // and only has its innermost message copied without logging; this branch also logs
                // the exception.
                i.result = false;
                i.msg = p.Message;
                ApiClient.Log.ErrorFormat(Resources2.ResourceLookup.GetString2(92498), p);
            }
            return i;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> QueryByKey(Int64 c, object d)
        {
            Thread.Sleep(30);
            ApiResult<string> e = new ApiResult<string>();
            if (c <= 0)
            {
                e.result = false;
                e.msg = "参数【baseOnDate】格式错误";
                return e;
            }
            
            try
            {
                // The cast of d to string runs inside the try, so a non-string argument ends up as
                // a failed, logged result instead of escaping.
                Dictionary<string, string> g = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "storeId", c.ToString() },
                    { "platform", (string)d }
                };
                e = SignedApiClient.SendRequest("/v5/sku/deleteStoreSyncRecord", g);
            }
            catch (AggregateException k) { e.result = false; e.msg = GetInnermostMessage(k); }
            catch (Exception n)
            {
                e.result = false;
                e.msg = n.Message;
                ApiClient.Log.ErrorFormat(Resources2.ResourceLookup.GetString2(92610), n);
            }
            return e;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> QueryRange(Int64 c, Int64 d, object e, object g)
        {
            Thread.Sleep(30);
            ApiResult<string> i = new ApiResult<string>();
            if (c <= 0)
            {
                i.result = false;
                i.msg = "参数【baseOnDate】格式错误";
                return i;
            }
            
            try
            {
                // As with platform in QueryByKey, skuName and skuCode are cast to string, and a
                // wrong type lands in the general catch below.
                Dictionary<string, string> k = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "storeId", c.ToString() },
                    { "skuId", d.ToString() },
                    { "skuName", (string)e },
                    { "skuCode", (string)g }
                };
                i = SignedApiClient.SendRequest("/v5/sku/updateSkuname", k);
            }
            catch (AggregateException o) { i.result = false; i.msg = GetInnermostMessage(o); }
            catch (Exception p)
            {
                i.result = false;
                i.msg = p.Message;
                ApiClient.Log.ErrorFormat(Resources2.ResourceLookup.GetString2(92610), p);
            }
            return i;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ApiClient()
        {
            // The static constructor assigns the logger before any method of the class runs, so
            // the catch blocks can always reach Log.
            ApiClient.Log = LogManager.GetLogger(typeof(ApiClient));
        }
    }
}
