/*
 * Wraps three SignedApi.SignedApiClient.SendRequest calls so that failures come back as a failed
 * ApiResult<string>. Each sender fills a string dictionary that starts with the current
 * Clock.SyncSession.Token and targets its own endpoint name from Resources2.ResourceLookup. The
 * two long-taking senders add the long as text and a lowercased HashString result. Their hash
 * argument lookup differs from the one in RemoteApi's ApiCallService. GetErrorMessage unwraps
 * AggregateException failures, and other failures go to the log4net logger built in the static
 * constructor after Startup.Initializer.Warmup.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenmetra.Common.Models;
using log4net;

namespace UserHelpers
{
    internal partial class ApiRequestService
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Typed as object and cast to log4net.ILog where it is used; it is set once by the static
        /// constructor and shared by all static senders.
        /// </summary>
        private static readonly object logger;
        /// <summary>
        /// Returns the message of the deepest exception found within four InnerException steps. For
        /// an AggregateException wrapping one exception that has no inner, the second check
        /// succeeds and the wrapped message is returned. A chain five deep returns the fifth
        /// exception's message, and a chain seven deep also returns the fifth's.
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
            // The fourth inner exception still has an inner here, but no further steps are taken.
            d = (string)GetMessage(GetInnerException(GetInnerException(GetInnerException(GetInnerException(c)))));
            return d;
        }
        /// <summary>
        /// Sends the session token and the caller's text to this class's text endpoint. The same
        /// key lookups are used for both entries as in the other class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Common.Models.ApiResult<string> SendTextRequest(object c)
        {
            // Kept outside the try so the catch blocks can set result and msg. A successful call
            // replaces it with SendRequest's own result.
            Zenmetra.Common.Models.ApiResult<string> f = new Zenmetra.Common.Models.ApiResult<string>();
            System.Collections.Generic.Dictionary<string, string> d, b;
            try
            {
                System.Collections.Generic.Dictionary<string, string> g = new System.Collections.Generic.Dictionary<string, string>();
                g.Add(Resources2.ResourceLookup.GetString2(83598), Clock.SyncSession.Token);
                // A null argument casts to null and is stored as a null value, which Dictionary
                // allows. A non-string throws InvalidCastException and is handled by the general
                // catch.
                g.Add(Resources2.ResourceLookup.GetString2(83830), (string)c);
                b = g;
                // Both names point to the one dictionary built above.
                d = b;
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(189280), d);
            }
            catch (System.AggregateException m)
            {
                // AggregateException is caught before System.Exception, as C# requires. Its
                // message comes from the inner chain, and it is not logged.
                f.result = false;
                f.msg = GetErrorMessage(m);
            }
            catch (System.Exception m)
            {
                // Other failures keep their own message and are logged with ErrorFormat, which
                // writes the exception into the formatted text.
                f.result = false;
                f.msg = m.Message;
                ((log4net.ILog)logger).ErrorFormat(Resources2.ResourceLookup.GetString2(189330), m);
            }
            return f;
        }
        /// <summary>
        /// Computes the hash into q before creating the dictionary. A HashString failure therefore
        /// happens before the session token is read and before any entry is added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Common.Models.ApiResult<string> SendSignedRequest(long c, object d)
        {
            Zenmetra.Common.Models.ApiResult<string> f = new Zenmetra.Common.Models.ApiResult<string>();
            string q;
            System.Collections.Generic.Dictionary<string, string> g, b;
            try
            {
                // ToLower runs on the HashString result, so a null return would throw
                // NullReferenceException inside the try.
                q = StringOperations.TextHelpers.HashString(d, Resources2.ResourceLookup.GetString2(189414)).ToLower();
                System.Collections.Generic.Dictionary<string, string> i = new System.Collections.Generic.Dictionary<string, string>();
                i.Add(Resources2.ResourceLookup.GetString2(83598), Clock.SyncSession.Token);
                i.Add(Resources2.ResourceLookup.GetString2(84238), c.ToString());
                i.Add(Resources2.ResourceLookup.GetString2(99002), q);
                b = i;
                g = b;
                // The dictionary holds token, id text and hash, in that insertion order.
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(189482), g);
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
                ((log4net.ILog)logger).ErrorFormat(Resources2.ResourceLookup.GetString2(189542), m);
            }
            return f;
        }
        /// <summary>
        /// Sends the same three entries as SendSignedRequest, with the hash computed inline.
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
                i.Add(Resources2.ResourceLookup.GetString2(99002), StringOperations.TextHelpers.HashString(d, Resources2.ResourceLookup.GetString2(189414)).ToLower());
                b = i;
                g = b;
                f = SignedApi.SignedApiClient.SendRequest(Resources2.ResourceLookup.GetString2(189636), g);
            }
            catch (System.AggregateException m)
            {
                f.result = false;
                f.msg = GetErrorMessage(m);
            }
            catch (System.Exception m)
            {
                // Error(message, exception) is used here instead of ErrorFormat, so log4net
                // records the exception as an exception object with its stack trace rather than
                // formatting it into the message text.
                f.result = false;
                f.msg = m.Message;
                ((log4net.ILog)logger).Error(Resources2.ResourceLookup.GetString2(189696), m);
            }
            return f;
        }
        /// <summary>
        /// Warmup runs for every new instance as well as once in the static constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiRequestService()
        {
            EnsureInitialized();
            CallBaseConstructor(this);
        }
        /// <summary>
        /// Warmup is ordered before the logger is created. The method reported by the helper is
        /// declared in ApiRequestService, so the logger is named after this class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ApiRequestService()
        {
            EnsureInitialized();
            logger = GetLogger(GetDeclaringType(GetCurrentMethod()));
        }
        /// <summary>
        /// Returns null once the chain ends; GetErrorMessage uses that null to stop.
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
        /// Shared by both constructors.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            Startup.Initializer.Warmup();
        }
        /// <summary>
        /// NoInlining keeps this helper a real method, so the method it reports belongs to this
        /// class.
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
        /// LogManager.GetLogger returns an ILog, which is why the later casts of logger to ILog
        /// succeed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLogger(System.Type c)
        {
            return log4net.LogManager.GetLogger(c);
        }
    }
}
