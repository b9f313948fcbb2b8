// Stand-in for Taobao's TOP SDK (TopSdk.dll), which no registry serves: the client, the request plumbing
// and the utilities the project calls. The TOP platform's server can't be had here, so every client call
// answers with an error response and the callers' error paths run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Top.Api.Util;

namespace Top.Api
{
    public abstract class TopResponse
    {
        [JsonProperty("code")] public string ErrCode { get; set; }
        [JsonProperty("msg")] public string ErrMsg { get; set; }
        [JsonProperty("sub_code")] public string SubErrCode { get; set; }
        [JsonProperty("sub_msg")] public string SubErrMsg { get; set; }
        [JsonIgnore] public string Body { get; set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrCode) || !string.IsNullOrEmpty(SubErrCode); } }
    }

    public interface ITopRequest<T> where T : TopResponse
    {
        IDictionary<string, string> GetParameters();
    }

    public interface ITopClient
    {
        T Execute<T>(ITopRequest<T> request, string session, DateTime timestamp) where T : TopResponse;
    }

    /// <summary>Answers every call with an error response: the TOP platform is not reachable here.</summary>
    public class DefaultTopClient : ITopClient
    {
        public const string NotReachableCode = "isp.top-remote-unavailable";
        public const string NotReachableMsg = "The TOP platform is not reachable here.";

        public DefaultTopClient(string serverUrl, string appKey, string appSecret, string format) { }

        public void SetDisableTrace(bool disableTrace) { }

        public T Execute<T>(ITopRequest<T> request, string session, DateTime timestamp) where T : TopResponse
        {
            T rsp = Activator.CreateInstance<T>();
            rsp.ErrCode = NotReachableCode;
            rsp.ErrMsg = NotReachableMsg;
            return rsp;
        }
    }

    public class ClusterTopClient : DefaultTopClient
    {
        public ClusterTopClient(string serverUrl, string appKey, string appSecret, string format) : base(serverUrl, appKey, appSecret, format) { }
    }
}

namespace Top.Api.Request
{
    /// <summary>Parameters of a request: its set properties, named in snake case; objects go as JSON.</summary>
    public abstract class BaseTopRequest<T> : ITopRequest<T> where T : TopResponse
    {
        public IDictionary<string, string> GetParameters()
        {
            var d = new TopDictionary();
            foreach (var p in GetType().GetProperties())
            {
                object v = p.GetValue(this, null);
                if (v == null) continue;
                string name = string.Concat(p.Name.TrimEnd('_').Select((c, i) => i > 0 && char.IsUpper(c) ? "_" + char.ToLowerInvariant(c) : char.ToLowerInvariant(c).ToString()));
                d.Add(name, v is string || v is DateTime || v.GetType().IsPrimitive ? v : JsonConvert.SerializeObject(v));
            }
            return d;
        }
    }
}

namespace Top.Api.Util
{
    public class TopDictionary : Dictionary<string, string>
    {
        public void Add(string key, object value)
        {
            string s = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value is bool ? value.ToString().ToLowerInvariant() : value?.ToString();
            if (!string.IsNullOrEmpty(s)) base[key] = s;
        }
    }

    /// <summary>Plain HTTP helper: form posts and gets, UTF-8.</summary>
    public class WebUtils
    {
        public string DoPost(string url, IDictionary<string, string> parameters)
        {
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded;charset=utf-8";
                return wc.UploadString(url, BuildQuery(parameters) ?? "");
            }
        }

        public string DoGet(string url, IDictionary<string, string> parameters)
        {
            string q = BuildQuery(parameters);
            if (!string.IsNullOrEmpty(q)) url += (url.Contains("?") ? "&" : "?") + q;
            using (var wc = new WebClient { Encoding = Encoding.UTF8 }) return wc.DownloadString(url);
        }

        public static string BuildQuery(IDictionary<string, string> parameters)
        {
            if (parameters == null) return null;
            return string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Key) && !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>Base of the project's own helpers; the members it had are not called.</summary>
    public class TopUtils
    {
    }
}

namespace Top.Api.Parser
{
    /// <summary>Reads a TOP JSON answer ({"x_response":{...}} or {"error_response":{...}}) with Newtonsoft.Json.</summary>
    public class TopJsonParser<T> where T : TopResponse
    {
        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        public T Parse(string body)
        {
            JToken root = JToken.Parse(body);
            var o = root as JObject;
            if (o != null && o.Count == 1 && o.Properties().First().Name.EndsWith("_response")) root = o.Properties().First().Value;
            T rsp = Unwrap(root).ToObject<T>(Serializer);
            rsp.Body = body;
            return rsp;
        }

        // TOP wraps lists in an object of one array member ("orders":{"order":[...]}): keep the array.
        static JToken Unwrap(JToken t)
        {
            var o = t as JObject;
            if (o != null)
            {
                if (o.Count == 1 && o.Properties().First().Value is JArray) return Unwrap(o.Properties().First().Value);
                foreach (var p in o.Properties().ToList()) p.Value = Unwrap(p.Value);
            }
            else if (t is JArray)
            {
                var a = (JArray)t;
                for (int i = 0; i < a.Count; i++) a[i] = Unwrap(a[i]);
            }
            return t;
        }
    }
}

namespace Top.Api.Security
{
    /// <summary>Decrypting needs the platform's secrets, which can't be had here: every call fails.</summary>
    public class SecurityClient
    {
        public SecurityClient(DefaultTopClient client, string randomNum) { }

        public string Decrypt(string data, string type, string session)
        {
            throw new InvalidOperationException(DefaultTopClient.NotReachableMsg);
        }
    }
}
