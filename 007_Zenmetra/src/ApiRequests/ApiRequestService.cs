/*
 * Wraps three user endpoints of a signed remote API. Each method packs its arguments into a fresh
 * string dictionary, passes it with an endpoint path to SignedApiClient.SendRequest, and returns
 * the deserialized ApiResult. No exception escapes these methods: a throw becomes an ApiResult
 * with result false and a message, and GetInnermostMessage pulls that message out of an
 * AggregateException chain.
 */
using System;
using System.Collections.Generic;
using log4net;
using Newtonsoft.Json;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using System.Runtime.CompilerServices;
using SignedApi;
using StringOperations;

namespace ApiRequests
{
    class ApiRequestService
    {
        static readonly object logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Follows InnerException links at most four levels deep and returns the Message of the
        /// deepest exception it reaches. For example, an AggregateException wrapping an
        /// HttpRequestException whose inner is a WebException with no inner returns the
        /// WebException's message. The argument must be a non-null Exception, or the cast or the
        /// first property access throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static string GetInnermostMessage(object exception)
        {
            Exception error = (Exception)exception;
            if (error.InnerException == null)
            {
                return error.Message;
            }
            if (error.InnerException.InnerException == null)
            {
                return error.InnerException.Message;
            }
            if (error.InnerException.InnerException.InnerException == null)
            {
                return error.InnerException.InnerException.Message;
            }
            if (error.InnerException.InnerException.InnerException.InnerException == null)
            {
                return error.InnerException.InnerException.InnerException.Message;
            }
            return error.InnerException.InnerException.InnerException.InnerException.Message;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> RequestApiV1(object mobile, object token)
        {
            // The result is created before the try, so the catch blocks have an object to mark as
            // failed when the send throws before assigning it.
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> parameters, values;
                values = new Dictionary<string, string>();
                // Both arguments must be strings or null; any other type throws
                // InvalidCastException here, and the general catch reports that as a failed
                // result.
                values.Add("token", (string)token);
                values.Add("mobile", (string)mobile);
                parameters = values;
                result = SignedApiClient.SendRequest("user/sendsms", parameters);
            }
            catch (AggregateException aggregateError)
            {
                // An AggregateException usually carries the useful text in its inner exceptions,
                // so the innermost message is reported; this branch does not log.
                result.result = false;
                result.msg = GetInnermostMessage(aggregateError);
            }
            catch (Exception error)
            {
                result.result = false;
                result.msg = error.Message;
                ((ILog)logger).Error("userSendSMS：" + error);
            }
            return result;
        }

        /// <summary>
        /// Same flow as RequestApiV1, but it targets user/verifypsd, sends the numeric user id as
        /// text, and sends the password only as a lowercase MD5 hex digest.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> RequestTimedApi(Int64 userId, object token, object password)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> parameters, values;
                values = new Dictionary<string, string>();
                values.Add("token", (string)token);
                values.Add("userid", userId.ToString());
                values.Add("password", TextHelpers.HashString(password, "MD5").ToLower());
                parameters = values;
                result = SignedApiClient.SendRequest("user/verifypsd", parameters);
            }
            catch (AggregateException aggregateError)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateError);
            }
            catch (Exception error)
            {
                result.result = false;
                result.msg = error.Message;
                ((ILog)logger).Error("userSendSMS：" + error);
            }
            return result;
        }
        /// <summary>
        /// Matches RequestTimedApi apart from the user/verifypaypsd endpoint, so a change to the
        /// parameters or error handling applies to both.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static ApiResult<string> RequestTimedApiV2(Int64 userId, object token, object password)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                Dictionary<string, string> parameters, values;
                // Each call needs a new dictionary because SignedApiClient adds its signing keys
                // with Add, which would throw on a dictionary that already holds them.
                values = new Dictionary<string, string>();
                values.Add("token", (string)token);
                values.Add("userid", userId.ToString());
                values.Add("password", TextHelpers.HashString(password, "MD5").ToLower());
                parameters = values;
                result = SignedApiClient.SendRequest("user/verifypaypsd", parameters);
            }
            catch (AggregateException aggregateError)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateError);
            }
            catch (Exception error)
            {
                result.result = false;
                result.msg = error.Message;
                ((ILog)logger).Error("userSendSMS：" + error);
            }
            return result;
        }
    }
}
