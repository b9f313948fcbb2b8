/*
 * Signs form requests, posts them to the remote API and deserializes the JSON reply. SendRequest
 * uses PostSigned, which adds client id, version, timestamp and format, signs with HmacSign and
 * posts. SendRequestV2 uses PostSignedV2, which adds client id and timestamp and signs with
 * Md5Sign. The caller's dictionary is modified in place and must not already hold any key that is
 * added.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Security.Cryptography;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using Top.Api.Util;
using Clock;
using Persistence;
using StringOperations;
using TradeSync4;

namespace SignedApi
{
    class SignedApiClient
    {
        /// <summary>
        /// A single WebUtils instance is shared by every request. It is held as object and cast
        /// back at each use.
        /// </summary>
        static object webUtils = new WebUtils();
        static readonly object logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Exceptions from signing, posting or parsing reach the caller unchanged, and
        /// ApiRequestService turns them into failed results.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> SendRequest(object path, Dictionary<string, string> parameters)
        {
            string response = PostSigned(path, parameters);
            ApiResult<string> result = JsonConvert.DeserializeObject<ApiResult<string>>(response);
            return result;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static string PostSigned(object path, Dictionary<string, string> parameters)
        {
            string timestamp = Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow()).ToString();
            parameters.Add("clientId", StartupHelper.AssemblyVersion.Build.ToString());
            parameters.Add("version", "v2");
            parameters.Add("timestamp", timestamp);
            parameters.Add("format", "json");
            // The signature covers every parameter added so far. The sign key is added only after
            // the signature is computed, so it is not part of the signed string.
            string sign = HmacSign(parameters, "YOUR_APP_SECRET");
            parameters.Add("sign", sign);
            var response = ((WebUtils)webUtils).DoPost("https://api.example/" + (string)path, parameters);
            if (sign.Contains("sign"))
            {
                ((ILog)logger).InfoFormat("传的参数：{0}", string.Join(",", parameters.Keys));
            }

            return response;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static ApiV2Result<string> SendRequestV2(object path, Dictionary<string, string> parameters)
        {
            string response = PostSignedV2(path, parameters);
            ApiV2Result<string> result = JsonConvert.DeserializeObject<ApiV2Result<string>>(response);
            return result;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static string PostSignedV2(object path, Dictionary<string, string> parameters)
        {
            parameters.Add("clientId", StartupHelper.AssemblyVersion.Build.ToString());
            parameters.Add("timestamp", Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow()).ToString());
            // The key for the MD5 signature is the TradeSyncService session key after
            // TextHelpers.ReverseString.
            parameters.Add("sign", Md5Sign(parameters, TextHelpers.ReverseString(TradeSyncService.GetSessionKey())));
            var response = ((WebUtils)webUtils).DoPost("https://api.example/v2/" + (string)path, parameters);
            return response;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static string Md5Sign(IDictionary<string, string> parameters, object secret)
        {
            // An ordinal sort gives a culture-independent key order. For example, keys b:2, a:1
            // and B:3 concatenate to B3a1b2, because uppercase letters sort before lowercase ones.
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder builder = new StringBuilder();
            foreach (var key in sorted.Keys)
            {
                builder.Append(key).Append(sorted[key]);
            }
            // Uses two MD5 rounds: it hashes the concatenated pairs and uppercases the result,
            // then appends the secret, hashes again and uppercases.
            string firstHash = Security.GetMD5String(builder.ToString()).ToUpper();
            string sign = Security.GetMD5String(firstHash + (string)secret).ToUpper();
            return sign;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static string BytesToHex(object bytes)
        {
            string hex = "";
            if (bytes == null)
            {
                return hex;
            }
            for (int index = 0; index < ((byte[])bytes).Length; index++)
            {
                hex = hex + ((byte[])bytes)[index].ToString("X2");
            }
            return hex;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static string HmacSign(IDictionary<string, string> parameters, object secret)
        {
            SortedDictionary<string, string> sorted = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder builder = new StringBuilder();
            foreach (var key in sorted.Keys)
            {
                builder.Append(key).Append(sorted[key]);
            }
            // BytesToHex emits uppercase, so the HMAC signature is lowercased here, unlike the
            // uppercase MD5 signature.
            var sign = HmacSha256Hex(builder.ToString(), secret).ToLower();
            return sign;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static string HmacSha256Hex(object data, object key)
        {
            // Replaces a null key with an empty string so that Encoding.GetBytes never receives
            // null.
            key = key ?? "";
            byte[] keyBytes = Encoding.UTF8.GetBytes((string)key);
            byte[] dataBytes = Encoding.UTF8.GetBytes((string)data);
            using (var hmac = new HMACSHA256(keyBytes))
            {
                byte[] hash = hmac.ComputeHash(dataBytes);
                return BytesToHex(hash);
            }
        }
    }
}
