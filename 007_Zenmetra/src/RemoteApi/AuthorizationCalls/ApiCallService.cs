/*
 * Sends three kinds of requests through SignedApi.SignedApiClient.SendRequest and turns failures
 * into an ApiResult<string> for the caller. Each sender builds a string dictionary that starts
 * with the current Clock.SyncSession.Token, adds its own fields, and posts it to an endpoint name
 * looked up in Resources2.ResourceLookup. The two long-taking senders also send that long as text
 * and the lowercased HashString result of their second argument. Failures wrapped in
 * AggregateException are reduced to one inner message by GetErrorMessage. Other exceptions are
 * logged through the log4net logger that the static constructor creates after
 * Startup.Initializer.Warmup runs.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenmetra.Common.Models;
using log4net;

namespace RemoteApi.AuthorizationCalls
{
    internal partial class ApiCallService
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Held as object and cast to log4net.ILog at each use; it is assigned once in the static
        /// constructor, so the static senders can log without an instance.
        /// </summary>
        private static readonly object logger;
        /// <summary>
        /// Walks the InnerException chain at most four steps and returns the Message of the deepest
        /// exception it reaches. For A wrapping B wrapping C, the third check finds C has no inner
        /// and returns C's message. For a chain of six, A through F, the last line returns E's
        /// message without looking further. The callers pass a caught, non-null exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetErrorMessage(object c)
        {
            string d;
            bool e;
            e = GetInnerException(c) == null;
            if (e)
            {
                d = (string)GetMessage(c);
                return d;
            }
            e = GetInnerException(GetInnerException(c)) == null;
            if (e)
            {
                d = (string)GetMessage(GetInnerException(c));
                return d;
            }
            e = GetInnerException(GetInnerException(GetInnerException(c))) == null;
            if (e)
            {
                d = (string)GetMessage(GetInnerException(GetInnerException(c)));
                return d;
            }
            e = GetInnerException(GetInnerException(GetInnerException(GetInnerException(c)))) == null;
            if (e)
            {
                d = (string)GetMessage(GetInnerException(GetInnerException(GetInnerException(c))));
                return d;
            }
            // Reached when the fourth inner exception has an inner of its own; its message is
            // returned however deep the chain goes.
            d = (string)GetMessage(GetInnerException(GetInnerException(GetInnerException(GetInnerException(c)))));
            return d;
        }
        /// <summary>
        /// Posts the session token plus the caller's text. A non-string argument makes the cast
        /// throw InvalidCastException inside the try, which the general catch logs and returns as a
        /// failed result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Common.Models.ApiResult<string> SendTextRequest(object c)
        {
            // Created before the try so both catch blocks have an object to mark failed; on
            // success it is replaced by the object SendRequest returns.
            Zenmetra.Common.Models.ApiResult<string> f = new Zenmetra.Common.Models.ApiResult<string>();
            System.Collections.Generic.Dictionary<string, string> d, b;
            try
            {
                System.Collections.Generic.Dictionary<string, string> g = new System.Collections.Generic.Dictionary<string, string>();
                // The token is read on every call rather than cached, so each request carries the
                // session token current at that moment.
                g.Add(Resources2.ResourceLookup.GetString2(83598), Clock.SyncSession.Token);
                g.Add(Resources2.ResourceLookup.GetString2(83830), (string)c);
                // b and d end up referring to the same dictionary instance; assignment copies only
                // the reference.
                b = g;
                d = b;
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(188768), d);
            }
            catch (System.AggregateException m)
            {
                // This catch must come before the System.Exception catch, since C# rejects a
                // specific catch after a general one. The inner chain is searched because the
                // AggregateException's own message is generic. This path sets the message but does
                // not log.
                f.result = false;
                f.msg = GetErrorMessage(m);
            }
            catch (System.Exception m)
            {
                // Any other failure, such as the string cast or a duplicate key passed to
                // Dictionary.Add, keeps the exception's own message and is logged with
                // ErrorFormat, which formats the exception into the log text.
                f.result = false;
                f.msg = m.Message;
                ((log4net.ILog)logger).ErrorFormat(Resources2.ResourceLookup.GetString2(188820), m);
            }
            // Callers get either the SendRequest result or a failed result carrying the error
            // text.
            return f;
        }
        /// <summary>
        /// Sends the token, c as decimal text, and the lowercased HashString result of d. Within
        /// this method d is only passed to HashString, so its raw value is not placed in the
        /// dictionary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Common.Models.ApiResult<string> SendSignedRequest(long c, object d)
        {
            Zenmetra.Common.Models.ApiResult<string> f = new Zenmetra.Common.Models.ApiResult<string>();
            System.Collections.Generic.Dictionary<string, string> g, b;
            try
            {
                System.Collections.Generic.Dictionary<string, string> i = new System.Collections.Generic.Dictionary<string, string>();
                i.Add(Resources2.ResourceLookup.GetString2(83598), Clock.SyncSession.Token);
                i.Add(Resources2.ResourceLookup.GetString2(84238), c.ToString());
                // HashString runs as an argument of the third Add, after the token and id entries
                // are in. If it throws, the partly filled dictionary is dropped and the general
                // catch reports the error.
                i.Add(Resources2.ResourceLookup.GetString2(99002), StringOperations.TextHelpers.HashString(d, Resources2.ResourceLookup.GetString2(188906)).ToLower());
                b = i;
                g = b;
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(188974), g);
            }
            catch (System.AggregateException m)
            {
                f.result = false;
                f.msg = GetErrorMessage(m);
            }
            catch (System.Exception m)
            {
                f.result = false;
                f.msg = m.Message;
                ((log4net.ILog)logger).ErrorFormat(Resources2.ResourceLookup.GetString2(189036), m);
            }
            return f;
        }
        /// <summary>
        /// Builds the same three entries as SendSignedRequest, using the same hash argument. Only
        /// the endpoint name and the log format string lookups differ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Common.Models.ApiResult<string> SendSignedBatchRequest(long c, object d)
        {
            Zenmetra.Common.Models.ApiResult<string> f = new Zenmetra.Common.Models.ApiResult<string>();
            System.Collections.Generic.Dictionary<string, string> g, b;
            try
            {
                System.Collections.Generic.Dictionary<string, string> i = new System.Collections.Generic.Dictionary<string, string>();
                i.Add(Resources2.ResourceLookup.GetString2(83598), Clock.SyncSession.Token);
                i.Add(Resources2.ResourceLookup.GetString2(84238), c.ToString());
                i.Add(Resources2.ResourceLookup.GetString2(99002), StringOperations.TextHelpers.HashString(d, Resources2.ResourceLookup.GetString2(188906)).ToLower());
                b = i;
                g = b;
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(189132), g);
            }
            catch (System.AggregateException m)
            {
                f.result = false;
                f.msg = GetErrorMessage(m);
            }
            catch (System.Exception m)
            {
                f.result = false;
                f.msg = m.Message;
                ((log4net.ILog)logger).ErrorFormat(Resources2.ResourceLookup.GetString2(189194), m);
            }
            return f;
        }
        /// <summary>
        /// Each new instance calls Warmup again before the empty base-constructor helper runs. The
        /// senders are static and need no instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiCallService()
        {
            EnsureInitialized();
            CallBaseConstructor(this);
        }
        /// <summary>
        /// Runs once, before the class is first used. Warmup is ordered before GetLogger.
        /// GetCurrentMethod reports that helper rather than this constructor, but both are declared
        /// in ApiCallService, so the logger is named after this class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ApiCallService()
        {
            EnsureInitialized();
            logger = GetLogger(GetDeclaringType(GetCurrentMethod()));
        }
        /// <summary>
        /// Casts to Exception, so an argument that is not an Exception throws InvalidCastException.
        /// It returns null at the end of the chain, which GetErrorMessage tests for.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInnerException(object c)
        {
            return ((System.Exception)c).InnerException;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMessage(object c)
        {
            return ((System.Exception)c).Message;
        }
        /// <summary>
        /// Returns a constant and reads no state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEnabled()
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }
        /// <summary>
        /// Called by both the static and the instance constructors, so Warmup runs before any
        /// member is used and again for each new instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            Startup.Initializer.Warmup();
        }
        /// <summary>
        /// Marked NoInlining, so MethodBase.GetCurrentMethod reports this helper itself, whose
        /// declaring type is still this class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentMethod()
        {
            return System.Reflection.MethodBase.GetCurrentMethod();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetDeclaringType(object c)
        {
            return ((System.Reflection.MemberInfo)c).DeclaringType;
        }
        /// <summary>
        /// The returned ILog is stored as object in the logger field and cast back to ILog where it
        /// is used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLogger(System.Type c)
        {
            return log4net.LogManager.GetLogger(c);
        }
    }
}
