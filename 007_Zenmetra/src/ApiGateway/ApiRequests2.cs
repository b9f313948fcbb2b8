/*
 * Builds signed API calls for a token check, vendor settlement report queries and a vendor fee
 * setting, each a static method that packs the session token, the caller's token string, a numeric
 * id and call-specific values into a string dictionary. Each method passes that dictionary with an
 * endpoint path to SignedApiClient.SendRequest and returns the ApiResult<string> it gets back.
 * Exceptions are not rethrown but turned into result=false with a message. AggregateException
 * messages are taken from the deepest inner exception, up to four levels down. SyncSession.Token
 * is read when each call runs, so it must be set before any method here is used.
 */
using Clock;
using log4net;
using SignedApi;
using System;
using System.Collections.Generic;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
namespace ApiGateway
{
    internal class ApiRequests2
    {
        /// <summary>
        /// One logger shared by every method; only the general-exception paths write to it, while
        /// AggregateException paths return their message without logging.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(ApiRequests2));

        #region 工具
        /// <summary>
        /// 获取异常内部错误消息
        /// </summary>
        static string GetInnerErrorMsg(AggregateException aex)
        {
            // Walks the InnerException chain at most four levels and returns the deepest message
            // found: for aex → A → B, where B has no inner exception, the third branch returns B's
            // message, while a chain longer than four stops at the fourth inner exception.
            string msg = string.Empty;

            if (aex.InnerException == null)
            {
                msg = aex.Message;
            }
            else if (aex.InnerException.InnerException == null)
            {
                msg = aex.InnerException.Message;
            }
            else if (aex.InnerException.InnerException.InnerException == null)
            {
                msg = aex.InnerException.InnerException.Message;
            }
            else if (aex.InnerException.InnerException.InnerException.InnerException == null)
            {
                msg = aex.InnerException.InnerException.InnerException.Message;
            }
            else
            {
                msg = aex.InnerException.InnerException.InnerException.InnerException.Message;
            }

            return msg;
        }
        #endregion


        #region Token验证
        /// <summary>
        /// Sends TokenStr and Cid to Token/TokenCheck with the session token; TokenStr must be a
        /// string or null, because the cast sits inside the try and any other type ends in the
        /// general catch as a failed result.
        /// </summary>
        internal static ApiResult<string> SendBasicRequest(object TokenStr, long Cid)
        {
            // Created before the try so the catch blocks have an object to mark as failed; a
            // successful SendRequest replaces it entirely.
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"token",SyncSession.Token},
                    {"TokenStr",(string)TokenStr},
                    {"Cid",Cid.ToString()},
                };
                result = SignedApiClient.SendRequest("Token/TokenCheck", dic);
            }
            catch (AggregateException aex)
            {
                // AggregateException is caught before Exception because it derives from it, and C#
                // rejects a general catch placed ahead of a more specific one.
                result.result = false;
                result.msg = GetInnerErrorMsg(aex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.ErrorFormat("Token/TokenCheck: Zenmetra.ApiHelper.ApiResultHelper.TokenCheck Exception：{0}", ex);
            }

            return result;
        }
        #endregion

        #region 供应商报表
        /// <summary>
        /// 供应商结算报表查询
        /// </summary>
        internal static ApiResult<string> SendTimeRangeRequest(object TokenStr, long Cid, DateTime Sdate,DateTime Edate,int pageSize)
        {
            // Blocks the calling thread for 30 ms before building the request, as every method
            // below does.
            System.Threading.Thread.Sleep(30);
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // Both dates go through Ext_ToTimestamp and are sent as text; PageSize is passed
                // as given, with no range check here.
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"token",SyncSession.Token},
                    {"TokenStr",(string)TokenStr},
                    {"Cid",Cid.ToString()},
                    {"Sdate",Extensions.Ext_ToTimestamp(Sdate).ToString()},
                    {"Edate",Extensions.Ext_ToTimestamp(Edate).ToString()},
                    {"PageSize",pageSize.ToString()},
                };
                result = SignedApiClient.SendRequest("VendorBalanceStuff/VendorList", dic);
            }
            catch (AggregateException aex)
            {
                result.result = false;
                result.msg = GetInnerErrorMsg(aex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.ErrorFormat("VendorBalanceStuff/VendorList:1Exception：{0}", ex);
            }

            return result;
        }
        /// <summary>
        /// 供应商结算报表查询
        /// </summary>
        internal static ApiResult<string> SendKeyedRequest(object TokenStr, long Cid, object VendorIds)
        {
            // VendorIds is cast rather than joined, so the caller must supply all ids already
            // combined into one string.
            System.Threading.Thread.Sleep(30);
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"token",SyncSession.Token},
                    {"TokenStr",(string)TokenStr},
                    {"Cid",Cid.ToString()},       
                    {"VendorIds",(string)VendorIds},
                };
                result = SignedApiClient.SendRequest("VendorBalanceStuff/AllVendorList", dic);
            }
            catch (AggregateException aex)
            {
                result.result = false;
                result.msg = GetInnerErrorMsg(aex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.Error("VendorBalanceStuff/VendorList: Zenmetra.ApiHelper.ApiResultHelper.NomVendorBalance Exception：{0}", ex);
            }

            return result;
        }

        //得到供应商白名单
        internal static ApiResult<string> SendKeyedRequestWithLogging(object TokenStr, long Cid, object VendorIds)
        {
            // Same parameters, endpoint and failure handling as SendKeyedRequest above; only the
            // logged text differs.
            System.Threading.Thread.Sleep(30);
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"token",SyncSession.Token},
                    {"TokenStr",(string)TokenStr},
                    {"Cid",Cid.ToString()},       
                    {"VendorIds",(string)VendorIds},
                };
                result = SignedApiClient.SendRequest("VendorBalanceStuff/AllVendorList", dic);
            }
            catch (AggregateException aex)
            {
                result.result = false;
                result.msg = GetInnerErrorMsg(aex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.ErrorFormat("VendorBalanceStuff/VendorList: Zenmetra.ApiHelper.ApiResultHelper.VendorSetNoList Exception：{0}", ex);
            }

            return result;
        }
        #endregion

        #region 供应商费用设置
        /// <summary>
        /// 供应商费用设置
        /// </summary>
        internal static ApiResult<string> SendExtendedRequest(object TokenStr, long Cid, long VendorId, object IsCommonFee, object ReturnOrderFee)
        {
            System.Threading.Thread.Sleep(30);
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // IsCommonFee and ReturnOrderFee are cast straight to string, so a boxed bool or
                // number fails the cast and comes back as result=false carrying the cast error's
                // message.
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"token",SyncSession.Token},
                    {"TokenStr",(string)TokenStr},
                    {"Cid",Cid.ToString()},
                    {"VendorId",VendorId.ToString()},
                    {"IsCommonFee",(string)IsCommonFee},
                    {"ReturnOrderFee",(string)ReturnOrderFee},
                };
                result = SignedApiClient.SendRequest("VendorBalanceStuff/VendorSetFee", dic);
            }
            catch (AggregateException aex)
            {
                result.result = false;
                result.msg = GetInnerErrorMsg(aex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.Error("VendorBalanceStuff/VendorList: Zenmetra.ApiHelper.ApiResultHelper.VendorSetFee Exception：{0}", ex);
            }

            // Holds either the server's result or the failure set in a catch block, so callers
            // check result and msg instead of catching exceptions.
            return result;
        }
        #endregion
    }
}
