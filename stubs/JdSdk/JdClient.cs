// Stand-in for JD's open-platform SDK (JdSdk.dll), which no registry serves: the client, OAuth and the
// utilities the project calls. JD's servers can't be had here, so every call answers with an error
// response and the callers' error paths run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JdSdk
{
    public abstract class JdResponse
    {
        public string ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string ZhErrMsg { get; set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrCode) && ErrCode != "0"; } }
    }

    public interface IJdRequest<T> where T : JdResponse { }

    /// <summary>Answers every call with an error response: the JD platform is not reachable here.</summary>
    public class DefaultJdClient
    {
        public const string NotReachableCode = "jd-remote-unavailable";
        public const string NotReachableMsg = "The JD platform is not reachable here.";

        public DefaultJdClient(string serverUrl, string appKey, string appSecret) { }

        public void SetDisableTrace(bool disableTrace) { }

        public T Execute<T>(IJdRequest<T> request, string session) where T : JdResponse
        {
            T rsp = Activator.CreateInstance<T>();
            rsp.ErrCode = NotReachableCode;
            rsp.ErrMsg = rsp.ZhErrMsg = NotReachableMsg;
            return rsp;
        }
    }

    public class AccessToken
    {
        public DateTime CreateTime { get; set; }
        public long ExpiresIn { get; set; }
        public string Token { get; set; }
    }

    /// <summary>JD's OAuth server can't be had here: fetching a token fails.</summary>
    public class OAuth
    {
        public OAuth(string appKey, string appSecret, string callbackUrl) { AppKey = appKey; CallbackUrl = callbackUrl; }
        public string AppKey { get; set; }
        public string CallbackUrl { get; set; }
        public string AuthorizeUrl { get; set; }
        public string AccessTokenUrl { get; set; }

        public AccessToken GetAccessTokenByAuthorizationCode(string code)
        {
            throw new InvalidOperationException(DefaultJdClient.NotReachableMsg);
        }
    }

    public static class WebUtils
    {
        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Key) && !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
