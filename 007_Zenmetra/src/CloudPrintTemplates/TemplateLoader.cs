/*
 * Loads cloud-print template lists from a remote API through ShopSyncService.SharedStore, using
 * the session of the shop returned by ShopLoader.GetLoginInfo(). GetCNMyTemplate fetches the
 * user's own templates and keeps only those whose carrier code matches a DlyCorpInfo record. For
 * each one it calls GetCustomTemplate to attach the custom-area keys and URL. GetStandardTemplates
 * fetches the standard template list, logs the shop in first if it is offline, and drops templates
 * whose name contains a fixed phrase. Every remote call is waited on synchronously via .Result,
 * and failures come back as null or an empty list rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.Models;
using Zenmetra.DAL;
using Zenmetra.Utility;
using Zenmetra.BLL;
using Zenmetra.Services;
using Newtonsoft.Json;
using LoginSupport;
using AppState;
using Clock;
using TradeSync4;

namespace CloudPrintTemplates
{
    internal class TemplateLoader
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One static DlyCorp instance, shared by every call, maps a carrier code from the API to a
        /// local carrier record.
        /// </summary>
        static Zenmetra.BLL.DlyCorp dlyCorp = new Zenmetra.BLL.DlyCorp();

        #region 获取我的云打印模板

        /// <summary>
        /// 获取我的云打印模板
        /// </summary>
        /// <returns></returns>
        internal static List<CNMyTemplate> GetCNMyTemplate(out string strMsg)
        {
            // Return contract: null when login info is missing or an exception occurs; an empty
            // list on an API error (with strMsg set) or on no data; otherwise the list with strMsg
            // empty.
            List<CNMyTemplate> lstCNMyTemplate = new List<CNMyTemplate>();
            try
            {
                // Checked first because the lines below dereference GetLoginInfo() several times.
                if (ShopLoader.GetLoginInfo() == null)
                {
                    strMsg = "未获取到淘宝授权信息！";
                    return null;
                }
                var req = new CainiaoCloudprintMystdtemplatesGetRequest();
                // This local named log hides the static logger inside the try block, which is why
                // the error branch below fetches its own logger.
                var log = new TopUseLogParams();
                log.UserID = ShopLoader.GetLoginInfo().SubTaobaoUserNick;
                log.UserIP = SyncSession.FetchResponseBody();
                log.Ati = TradeSyncService.GetSessionKey();

                // .Result blocks until the request finishes; a faulted task throws here and is
                // handled by the catch below.
                var result = ShopSyncService.SharedStore.ExecuteWithSession<CainiaoCloudprintMystdtemplatesGetResponse>(req, ShopLoader.GetLoginInfo().SessionKey, log).Result;
                if (!result.Success)
                {
                    log4net.ILog clslog = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                    clslog.ErrorFormat("获取“我的模板”：{0}|{1}", result.ErrorCode, result.ErrorMessage);
                    strMsg = string.Format("请求八股文出错：{0}", result.ErrorMessage);
                    return lstCNMyTemplate;
                }
                if (result.Datas == null)
                {
                    strMsg = "";
                    return lstCNMyTemplate;
                }
                strMsg = "";
                foreach (CainiaoCloudprintMystdtemplatesGetResponse.UserTemplateResultDomain model in result.Datas)
                {
                    //获取对应快递信息
                    DlyCorpInfo dlyInfo = dlyCorp.GetByTBCode(model.CpCode);
                    // Templates whose carrier code has no database record are skipped entirely, so
                    // they never reach the caller.
                    if (dlyInfo == null)
                    {
                        //数据库中未找到该快递Id对应的快递信息
                        continue;
                    }
                    //生成我的模板
                    for (int i = 0; i < model.UserStdTemplates.Count; i++)
                    {
                        CNMyTemplate newT = new CNMyTemplate();
                        newT.CpCode = model.CpCode;
                        // The suffix marks user templates apart from standard ones, e.g. a
                        // template named "A" is listed as "A(我的模板)".
                        newT.TemplateName = model.UserStdTemplates[i].UserStdTemplateName + "(我的模板)";
                        newT.TemplateUrl = model.UserStdTemplates[i].UserStdTemplateUrl;
                        newT.TemplateId = model.UserStdTemplates[i].UserStdTemplateId;
                        // This makes one extra request per template, so N user templates cost N+1
                        // calls. GetCustomTemplate returns null on failure, so CNCustomTemplate
                        // may be null.
                        newT.CNCustomTemplate = GetCustomTemplate(newT.TemplateId);
                        newT.CodeId = dlyInfo.CorpId;
                        newT.Company = dlyInfo.Name;
                        lstCNMyTemplate.Add(newT);
                    }
                }
            }
            catch (Exception ex)
            {
                // The static logger is in scope here, because the local log variable belongs only
                // to the try block.
                strMsg = ex.Message;
                log.ErrorFormat("GetCNMyTemplate Error:{0}", ex);
                return null;
            }
            return lstCNMyTemplate;
        }

        #endregion

        #region 获取自定义区模板

        /// <summary>
        /// 获取自定义区模板
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        internal static CNCustomTemplate GetCustomTemplate(long templateId)
        {
            try
            {
                // Stays null when the response has no data, so callers get null for both an error
                // and an empty result.
                CNCustomTemplate model = null;
                #region 调用接口
                var req = new CainiaoCloudprintCustomaresGetRequest();
                var logRequest = new TopUseLogParams();
                // There is no null check on the login info here. A missing login throws, and the
                // catch turns that into null.
                logRequest.UserID = ShopLoader.GetLoginInfo().SubTaobaoUserNick;
                logRequest.UserIP = SyncSession.FetchResponseBody();
                logRequest.Ati = TradeSyncService.GetSessionKey();
                req.TemplateId = templateId;
                var result = ShopSyncService.SharedStore.ExecuteWithSession<CainiaoCloudprintCustomaresGetResponse>(req, ShopLoader.GetLoginInfo().SessionKey, logRequest).Result;
                if (!result.Success)
                {
                    log.ErrorFormat("获取自定义区模板错误 - {0}|{1}", result.ErrorCode, result.ErrorMessage);
                    return null;
                }
                #endregion

                // Only the first returned entry is used; any further entries are ignored.
                if (result.Datas != null && result.Datas.Count > 0)
                {
                    model = new CNCustomTemplate();
                    // Keys is set to an empty list up front, so it is non-null even when the
                    // response carries no keys.
                    model.Keys = new List<string>();

                    if (result.Datas[0].Keys != null)
                    {
                        model.Keys.AddRange(result.Datas[0].Keys.Select(c => c.KeyName));
                    }
                    model.CustomAreaId = result.Datas[0].CustomAreaId;
                    model.CustomAreaUrl = result.Datas[0].CustomAreaUrl;
                }
                else
                {
                    log.ErrorFormat("获取自定义区模板：返回数据为空");
                }
                return model;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetMySelfTemplate Error:{0}", ex);
                return null;
            }
        }
        #endregion

        #region 获取淘宝标准八股文模板
        /// <summary>
        /// 获取淘宝标准八股文模板
        /// </summary>
        /// <returns></returns>
        internal static List<CNTemplate> GetStandardTemplates()
        {
            List<CNTemplate> lstCNTemplate = new List<CNTemplate>();

            try
            {

                // The log parameters read the login info before the null check below, so a missing
                // login throws and ends in the catch with a null result.
                var req = new CainiaoCloudprintStdtemplatesGetRequest();
                //必传的参数
                TopUseLogParams log = new TopUseLogParams()
                {
                    UserID = ShopLoader.GetLoginInfo().SubTaobaoUserNick,
                    UserIP = SyncSession.FetchResponseBody(),
                    Ati = TradeSyncService.GetSessionKey()
                };
                var loginInfo = ShopLoader.GetLoginInfo();
                if (loginInfo == null)
                {
                    return null;
                }
                string sessionKey = "";

                // An offline shop is logged in through TBShopReptile.LoginTaoBao first; if that
                // fails, the method returns null before making any template request.
                if (!loginInfo.IsOnline)
                {
                    if (!TBShopReptile.LoginTaoBao(ref loginInfo, out sessionKey, "sample_shop"))
                    {
                        return null;
                    }
                }
                var result = ShopSyncService.SharedStore.ExecuteWithSession<CainiaoCloudprintStdtemplatesGetResponse>(req, ShopLoader.GetLoginInfo().SessionKey, log).Result;
                var json = JsonConvert.SerializeObject(result.Datas);
                if (json == null)
                {
                    return null;
                }
                // On an API error, the code and message are passed to
                // ShopSyncService.ResolveEndpointUrl, and the method returns the still-empty list.
                if (!result.Success)
                {
                    ShopSyncService.ResolveEndpointUrl(result.ErrorCode, result.ErrorMessage, "", "");
                }
                else
                {
                    foreach (var item in result.Datas)
                    {
                        // Each carrier entry expands into one CNTemplate per standard template,
                        // all sharing the entry's CpCode.
                        foreach (var tempalte in item.StandardTemplates)
                        {
                            //去除芝麻信用模板
                            if (tempalte.StandardTemplateName.Contains("芝麻信用"))
                            {
                                // Templates whose names contain this phrase are excluded from the
                                // result by a substring match.
                                continue;
                            }
                            CNTemplate newT = new CNTemplate();
                            newT.CpCode = item.CpCode;
                            newT.TemplateName = tempalte.StandardTemplateName;
                            newT.TemplateUrl = tempalte.StandardTemplateUrl;
                            newT.TemplateId = tempalte.StandardTemplateId;
                            lstCNTemplate.Add(newT);
                        }
                    }
                }
                return lstCNTemplate;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed login lookup, yields null, which differs from
                // the empty list returned on an API error.
                log.ErrorFormat("GetMySelfTemplate Error:{0}", ex);
                return null;
            }
        }
        #endregion
    }
}
