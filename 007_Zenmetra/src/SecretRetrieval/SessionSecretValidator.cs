/*
 * Asks the platform gateway for a secret using the caller's session key, then reports whether the
 * response's combined error fields contain a marker text taken from the resource table.
 */
using System;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.ViewModels;
using AppState;
using App.Gateway;
using Resources2;

namespace SecretRetrieval
{
    /// <summary>
    /// 阿里接口调用类
    /// </summary>
    internal static class SessionSecretValidator
    {
        /// <summary>
        /// 用当前会话向淘宝平台请求密钥
        /// 返回错误信息中是否含有指定内容
        /// </summary>
        /// <returns></returns>
        internal static bool ValidateSessionKey(object loginInfo)
        {
            TopSecretGetRequest request = new TopSecretGetRequest();
            request.RandomNum = (string)ShopSyncService.retryState;
            request.SecretVersion = 0;

            // The casts throw unless loginInfo is a LoginInfo and the shared settings cache is a
            // GatewayClient.
            TopSecretGetResponse response = ((GatewayClient)ShopSyncService.AppSettingsCache).ExecuteWithSession<TopSecretGetResponse>(request, ((LoginInfo)loginInfo).SessionKey, null);

            // Top-level and sub-level error codes and messages go into one string so that a single
            // search covers all four.
            string errorMessages = string.Format((string)ResourceLookup.GetString2(81108), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
            // The search is ordinal and case-sensitive.
            return errorMessages.IndexOf((string)ResourceLookup.GetString2(81142), StringComparison.Ordinal) >= 0;
        }
    }
}
