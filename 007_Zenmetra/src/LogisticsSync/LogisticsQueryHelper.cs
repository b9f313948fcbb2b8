/*
 * Builds a logistics routing query from a shop login and a trade, sends it through the shared
 * gateway client under the login's session key, and returns the response. QueryCainiaoLogistics is
 * the entry point. It copies the shop's province, city, district and address into the From fields
 * and the receiver's into the To fields, turns the trade number into the order id, attaches the
 * parameter object to the request and executes it. Each accessor casts an object argument to its
 * concrete type and reads or writes one property. Any failure during the query is logged and
 * returned through the out parameter, and the method returns null.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
namespace LogisticsSync
{

internal partial class LogisticsQueryHelper
{
    // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
    private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Assigned in the static constructor, which runs before any static member is used, so the
        /// catch block can always log through it.
        /// </summary>
        private static readonly ILog Log;

                /// <summary>
                /// The same login object is cast to ShopInfo for the address and seller id and to
                /// LoginInfo for the session key, so it must be castable to both. A wrong argument
                /// type throws InvalidCastException, which the catch turns into a null result.
                /// </summary>
                internal static Top.Api.Response.CainiaoLogisticsIntelliGetResponse QueryCainiaoLogistics(object login, object trade, out string errorMessage)
        {
            Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain param = default(Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain);
            Top.Api.Response.CainiaoLogisticsIntelliGetResponse response = default(Top.Api.Response.CainiaoLogisticsIntelliGetResponse);
            try
            {
                Top.Api.Request.CainiaoLogisticsIntelliGetRequest request = new Top.Api.Request.CainiaoLogisticsIntelliGetRequest();
                param = new Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain();
                SetFromCity(param, GetShopCity(login));
                SetFromDetailAddress(param, GetShopAddress(login));
                SetFromDistrict(param, GetShopDistrict(login));
                SetFromProv(param, GetShopState(login));
                // The trade number string becomes the order id. For example, "12345" gives 12345.
                // A non-numeric or out-of-range string throws inside the try, so the query is
                // never sent.
                param.OrderId = new System.Nullable<Int64>(ParseOrderId(GetTradeNo(trade)));
                param.SellerId = new System.Nullable<Int64>(GetSellerId(login));
                SetToCity(param, GetReceiverCity(trade));
                SetToDetailAddress(param, GetReceiverAddress(trade));
                SetToDistrict(param, GetReceiverDistrict(trade));
                SetToProv(param, GetReceiverState(trade));
                // The request carries nothing until the filled parameter object is attached, so
                // this must come after every field is set.
                SetIntelliLogisticsParam(request, param);
                // The shared store is cast to the gateway client here, so an object of another
                // type fails inside the try rather than in GetApiClient.
                response = ((Gateway.TopGatewayClient)LogisticsQueryHelper.GetApiClient())
.ExecuteWithSession<Top.Api.Response.CainiaoLogisticsIntelliGetResponse>(request, (string)GetSessionKey(login), null);
                // An empty message marks success, while a failure gives a null response together
                // with a message.
                errorMessage = "";
                return response;
            }
            catch (Exception ex)
            {
                errorMessage = (string)GetExceptionMessage(ex);
                // The resource string with id 97202 is used as the format, and the exception is
                // passed as its single argument.
                LogError(Log, GetErrorMessage(97202), ex);
                return null;
            }
        }
        /// <summary>
        /// This attribute applies to the instance constructor below and keeps the JIT from inlining
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

public LogisticsQueryHelper()
        {
            // Warmup runs on every construction, before the empty base-constructor helper.
            InitializeDependencies();
CallBaseConstructor(this);
        }

                static LogisticsQueryHelper()
        {
            InitializeDependencies();
            // GetCurrentMethod runs inside GetCurrentMethodInfo, so it reflects that helper. The
            // helper is declared in this class, so the logger is named after LogisticsQueryHelper.
            Log = (ILog)GetLogger(GetDeclaringType(GetCurrentMethodInfo()));
        }

                internal static object GetShopCity(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopCity;
        }

                internal static void SetFromCity(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).FromCity = (string)value;
        }

                internal static object GetShopAddress(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopAddress;
        }

                internal static void SetFromDetailAddress(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).FromDetailAddress = (string)value;
        }

                internal static object GetShopDistrict(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopDistrict;
        }

                internal static void SetFromDistrict(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).FromDistrict = (string)value;
        }

                internal static object GetShopState(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopState;
        }

                internal static void SetFromProv(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).FromProv = (string)value;
        }

                internal static object GetTradeNo(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).TradeNo;
        }

                /// <summary>
                /// Convert.ToInt64 on a null string returns 0. Non-numeric text throws
                /// FormatException, and values beyond the Int64 range throw OverflowException.
                /// </summary>
                internal static Int64 ParseOrderId(object value)
        {
            return Convert.ToInt64((string)value);
        }

                internal static Int64 GetSellerId(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).SellerId;
        }

                internal static object GetReceiverCity(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverCity;
        }

                internal static void SetToCity(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).ToCity = (string)value;
        }

                internal static object GetReceiverAddress(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverAddress;
        }

                internal static void SetToDetailAddress(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).ToDetailAddress = (string)value;
        }

                internal static object GetReceiverDistrict(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverDistrict;
        }

                internal static void SetToDistrict(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).ToDistrict = (string)value;
        }

                internal static object GetReceiverState(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverState;
        }

                internal static void SetToProv(object domain, object value)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)domain).ToProv = (string)value;
        }

                internal static void SetIntelliLogisticsParam(object request, object param)
        {
            ((Top.Api.Request.CainiaoLogisticsIntelliGetRequest)request).IntelliLogisticsParam_ = (Top.Api.Request.CainiaoLogisticsIntelliGetRequest.IntelliLogisticsParamDomain)param;
        }

                internal static object GetApiClient()
        {
            // Returns the static shared store untyped, and callers cast it to the client type they
            // need.
            return AppState.ShopSyncService.SharedStore;
        }

                internal static object GetSessionKey(object login)
        {
            return ((Zenmetra.ViewModels.LoginInfo)login).SessionKey;
        }

                internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

                internal static object GetErrorMessage(Int32 id)
        {
            // The message is looked up by numeric id in the ResourceLookup table.
            return Resources2.ResourceLookup.GetString2(id);
        }

                internal static void LogError(object logger, object format, object arg)
        {
            ((ILog)logger).ErrorFormat((string)format, arg);
        }

                internal static void InitializeDependencies()
        {
            // Called from both the static constructor and each instance constructor, so Warmup can
            // run more than once per process.
            Startup.Initializer.Warmup();
        }

                internal static object GetCurrentMethodInfo()
        {
            return System.Reflection.MethodBase.GetCurrentMethod();
        }

                internal static Type GetDeclaringType(object member)
        {
            // For a method, DeclaringType is the class that declares it, here
            // LogisticsQueryHelper.
            return ((MemberInfo)member).DeclaringType;
        }

                internal static object GetLogger(Type type)
        {
            // log4net returns a logger named after the full name of the given type.
            return LogManager.GetLogger(type);
        }
}
}
