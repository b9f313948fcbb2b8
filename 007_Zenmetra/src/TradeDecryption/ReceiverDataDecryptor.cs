/*
 * Decrypts the personal fields of order records from the Top.Api library (Trade, distribution
 * order and dealer order) and of the app's own TradeInfo model, writing each plaintext back into
 * the same object and returning it. Each Decrypt* method reads a field through a small typed
 * getter and skips it when blank, except the name and nick or ident fields of Trade and TradeInfo.
 * Otherwise it passes the value, a key string from GetFieldKey and the caller's session to
 * DecryptField, then stores the result through the matching setter. All calls share the one
 * SecurityClient built in the static constructor, so the first use of the type needs
 * AppState.ShopSyncService to already hold a gateway client and the string passed with it. Inputs
 * are typed as object and cast inside each helper, so an object of the wrong type fails there with
 * InvalidCastException.
 */
using Top.Api.Domain;
using Top.Api.Response;
using Top.Api.Security;
using Top.Api.Util;
using Zenmetra.Models;
namespace TradeDecryption
{
    internal partial class ReceiverDataDecryptor : TopUtils {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Shared by every DecryptField call and assigned once in the static constructor. It is
        /// typed object and not readonly, so DecryptField casts it each time, and any reassignment
        /// would change all later decryptions.
        /// </summary>
        internal static object SecurityClient;
        /// <summary>
        /// Decrypts a Trade in place. The type has an explicit static constructor, so the first
        /// call runs it even when trade is null, and a failure there surfaces from this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Top.Api.Domain.Trade DecryptTradeReceiver(object trade, object session) {
            if (trade == null)
                return null;
            // ReceiverName and BuyerNick have no blank check. A null or empty value goes straight
            // to Decrypt, and whatever the library returns for it is written back.
            SetTradeReceiverName(trade, DecryptField(SecurityClient, GetTradeReceiverName(trade), GetFieldKey(321016), session));
            SetTradeBuyerNick(trade, DecryptField(SecurityClient, GetTradeBuyerNick(trade), GetFieldKey(321016), session));
            // Mobile fields are the only ones that use key id 321032. Every other field uses
            // 321016. For example, a ReceiverMobile of "   " makes IsBlank true, so the field is
            // left untouched.
            if (!IsBlank(GetTradeReceiverMobile(trade)))
                SetTradeReceiverMobile(trade, DecryptField(SecurityClient, GetTradeReceiverMobile(trade), GetFieldKey(321032), session));
            if (!IsBlank(GetTradeReceiverPhone(trade)))
                SetTradeReceiverPhone(trade, DecryptField(SecurityClient, GetTradeReceiverPhone(trade), GetFieldKey(321016), session));
            if (!IsBlank(GetTradeReceiverAddress(trade)))
                SetTradeReceiverAddress(trade, DecryptField(SecurityClient, GetTradeReceiverAddress(trade), GetFieldKey(321016), session));
            if (!IsBlank(GetTradeBuyerEmail(trade)))
                SetTradeBuyerEmail(trade, DecryptField(SecurityClient, GetTradeBuyerEmail(trade), GetFieldKey(321016), session));
            // The returned object is the same instance that was passed in, now holding plaintext,
            // so callers holding the original reference see the change too.
            return (Top.Api.Domain.Trade)trade;
        }
        /// <summary>
        /// Decrypts a distribution order. Every field here, BuyerNick included, is guarded by
        /// IsBlank. All receiver fields live on the nested object from GetDpOrderReceiver, which is
        /// fetched again for each get and set, so the order's Receiver must be non-null. A null one
        /// throws NullReferenceException at the first name check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain DecryptDpOrderReceiver(object order, object session) {
            if (order == null)
                return null;
            if (!IsBlank(GetDoReceiverName(GetDpOrderReceiver(order))))
                SetDoReceiverName(GetDpOrderReceiver(order), DecryptField(SecurityClient, GetDoReceiverName(GetDpOrderReceiver(order)), GetFieldKey(321016), session));
            // BuyerNick sits on the order itself rather than on its receiver, so it uses the
            // order-level helpers.
            if (!IsBlank(GetDpOrderBuyerNick(order)))
                SetDpOrderBuyerNick(order, DecryptField(SecurityClient, GetDpOrderBuyerNick(order), GetFieldKey(321016), session));
            if (!IsBlank(GetDoReceiverMobile(GetDpOrderReceiver(order))))
                SetDoReceiverMobile(GetDpOrderReceiver(order), DecryptField(SecurityClient, GetDoReceiverMobile(GetDpOrderReceiver(order)), GetFieldKey(321032), session));
            if (!IsBlank(GetDoReceiverPhone(GetDpOrderReceiver(order))))
                SetDoReceiverPhone(GetDpOrderReceiver(order), DecryptField(SecurityClient, GetDoReceiverPhone(GetDpOrderReceiver(order)), GetFieldKey(321016), session));
            if (!IsBlank(GetDoReceiverAddress(GetDpOrderReceiver(order))))
                SetDoReceiverAddress(GetDpOrderReceiver(order), DecryptField(SecurityClient, GetDoReceiverAddress(GetDpOrderReceiver(order)), GetFieldKey(321016), session));
            return (Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)order;
        }
        /// <summary>
        /// Decrypts a dealer order's receiver. Unlike the other methods it touches no buyer field
        /// but adds CardId, and all five fields are guarded. As in DecryptDpOrderReceiver, a null
        /// Receiver throws NullReferenceException at the first check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Top.Api.Domain.DealerOrder DecryptDealerOrderReceiver(object order, object session) {
            if (order == null)
                return null;
            if (!IsBlank(GetReceiverName(GetDealerOrderReceiver(order))))
                SetReceiverName(GetDealerOrderReceiver(order), DecryptField(SecurityClient, GetReceiverName(GetDealerOrderReceiver(order)), GetFieldKey(321016), session));
            if (!IsBlank(GetReceiverMobile(GetDealerOrderReceiver(order))))
                SetReceiverMobile(GetDealerOrderReceiver(order), DecryptField(SecurityClient, GetReceiverMobile(GetDealerOrderReceiver(order)), GetFieldKey(321032), session));
            if (!IsBlank(GetReceiverPhone(GetDealerOrderReceiver(order))))
                SetReceiverPhone(GetDealerOrderReceiver(order), DecryptField(SecurityClient, GetReceiverPhone(GetDealerOrderReceiver(order)), GetFieldKey(321016), session));
            if (!IsBlank(GetReceiverAddress(GetDealerOrderReceiver(order))))
                SetReceiverAddress(GetDealerOrderReceiver(order), DecryptField(SecurityClient, GetReceiverAddress(GetDealerOrderReceiver(order)), GetFieldKey(321016), session));
            // CardId uses the same key id as name, phone and address. Only the mobile field uses
            // the other id.
            if (!IsBlank(GetReceiverCardId(GetDealerOrderReceiver(order))))
                SetReceiverCardId(GetDealerOrderReceiver(order), DecryptField(SecurityClient, GetReceiverCardId(GetDealerOrderReceiver(order)), GetFieldKey(321016), session));
            return (Top.Api.Domain.DealerOrder)order;
        }
        /// <summary>
        /// Mirrors DecryptTradeReceiver field for field on the app's TradeInfo model, with
        /// BuyerIdent in place of BuyerNick. Name and BuyerIdent are again decrypted without a
        /// blank check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Models.TradeInfo DecryptTradeInfoReceiver(object info, object session) {
            if (info == null)
                return null;
            SetInfoReceiverName(info, DecryptField(SecurityClient, GetInfoReceiverName(info), GetFieldKey(321016), session));
            SetInfoBuyerIdent(info, DecryptField(SecurityClient, GetInfoBuyerIdent(info), GetFieldKey(321016), session));
            if (!IsBlank(GetInfoReceiverMobile(info)))
                SetInfoReceiverMobile(info, DecryptField(SecurityClient, GetInfoReceiverMobile(info), GetFieldKey(321032), session));
            if (!IsBlank(GetInfoReceiverPhone(info)))
                SetInfoReceiverPhone(info, DecryptField(SecurityClient, GetInfoReceiverPhone(info), GetFieldKey(321016), session));
            if (!IsBlank(GetInfoReceiverAddress(info)))
                SetInfoReceiverAddress(info, DecryptField(SecurityClient, GetInfoReceiverAddress(info), GetFieldKey(321016), session));
            if (!IsBlank(GetInfoBuyerEmail(info)))
                SetInfoBuyerEmail(info, DecryptField(SecurityClient, GetInfoBuyerEmail(info), GetFieldKey(321016), session));
            return (Zenmetra.Models.TradeInfo)info;
        }
        /// <summary>
        /// Every member is static, so an instance carries no state of its own. Constructing one
        /// only runs the warm-up again, after the static constructor has already built the client.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ReceiverDataDecryptor() {
            // Warmup runs here and in the static constructor, so it can run more than once. Any
            // cost or side effect of repeating it depends on Startup.Initializer.
            InitializeRuntime();
            CallBaseConstructor(this);
        }
        /// <summary>
        /// Runs once per application domain, before the first static method call or field access.
        /// The order matters: the warm-up runs first, then the client is built from state that must
        /// already be set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ReceiverDataDecryptor() {
            InitializeRuntime();
            // Reads the settings cache, casts it to GatewayClient, takes its topClient field as
            // DefaultTopClient and pairs it with the string in ShopSyncService.retryState. If any
            // cast fails or a value is missing, the type throws TypeInitializationException, and
            // every later use of the class fails with the same exception.
            SecurityClient = new Top.Api.Security.SecurityClient((Top.Api.DefaultTopClient)((App.Gateway.GatewayClient)GetTopClient()).topClient, (string)AppState.ShopSyncService.retryState);
        }
        /// <summary>
        /// The Trade getters and setters each cast their argument to Trade. The Decrypt* methods
        /// pair them by name, one getter read with one setter write per field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeReceiverName(object c) {
            return ((Top.Api.Domain.Trade)c).ReceiverName;
        }
        /// <summary>
        /// Looks up the key-type string for a field by integer id in the resource table. Each field
        /// decryption repeats the lookup, since the result is not cached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFieldKey(int c) {
            return Resources2.ResourceLookup.GetString2(c);
        }
        /// <summary>
        /// Argument order is client, ciphertext, key-type string, session. Each one is cast here,
        /// so a non-string value for any of the last three throws InvalidCastException before
        /// Decrypt runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecryptField(object c, object d, object e, object g) {
            return ((Top.Api.Security.SecurityClient)c).Decrypt((string)d, (string)e, (string)g);
        }
        /// <summary>
        /// The (string) cast accepts null, so a null result from DecryptField is stored as a null
        /// ReceiverName rather than failing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeReceiverName(object c, object d) {
            ((Top.Api.Domain.Trade)c).ReceiverName = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeBuyerNick(object c) {
            return ((Top.Api.Domain.Trade)c).BuyerNick;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeBuyerNick(object c, object d) {
            ((Top.Api.Domain.Trade)c).BuyerNick = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeReceiverMobile(object c) {
            return ((Top.Api.Domain.Trade)c).ReceiverMobile;
        }
        /// <summary>
        /// Returns true for null, empty or whitespace-only strings, which is what lets the guarded
        /// fields skip decryption. A non-string argument throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsBlank(object c) {
            return string.IsNullOrWhiteSpace((string)c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeReceiverMobile(object c, object d) {
            ((Top.Api.Domain.Trade)c).ReceiverMobile = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeReceiverPhone(object c) {
            return ((Top.Api.Domain.Trade)c).ReceiverPhone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeReceiverPhone(object c, object d) {
            ((Top.Api.Domain.Trade)c).ReceiverPhone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeReceiverAddress(object c) {
            return ((Top.Api.Domain.Trade)c).ReceiverAddress;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeReceiverAddress(object c, object d) {
            ((Top.Api.Domain.Trade)c).ReceiverAddress = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeBuyerEmail(object c) {
            return ((Top.Api.Domain.Trade)c).BuyerEmail;
        }
        /// <summary>
        /// BuyerEmail is decrypted only in the Trade and TradeInfo methods. The order methods have
        /// no email field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTradeBuyerEmail(object c, object d) {
            ((Top.Api.Domain.Trade)c).BuyerEmail = (string)d;
        }
        /// <summary>
        /// Returns the nested receiver object, which is what the Do* helpers below operate on,
        /// rather than the order. Because the reference is shared, setting a field on it changes
        /// the order's receiver directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDpOrderReceiver(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)c).Receiver;
        }
        /// <summary>
        /// The Do* helpers cast to FenxiaoOrdersGetResponse.TopReceiverDoDomain. Passing an order,
        /// or a Top.Api.Domain.Receiver, throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDoReceiverName(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Name;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDoReceiverName(object c, object d) {
            ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Name = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDpOrderBuyerNick(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)c).BuyerNick;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDpOrderBuyerNick(object c, object d) {
            ((Top.Api.Response.FenxiaoOrdersGetResponse.TopDpOrderDoDomain)c).BuyerNick = (string)d;
        }
        /// <summary>
        /// The distribution receiver names its mobile field MobilePhone. This getter maps it onto
        /// the same mobile step that uses the separate key id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDoReceiverMobile(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).MobilePhone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDoReceiverMobile(object c, object d) {
            ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).MobilePhone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDoReceiverPhone(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Phone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDoReceiverPhone(object c, object d) {
            ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Phone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDoReceiverAddress(object c) {
            return ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Address;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDoReceiverAddress(object c, object d) {
            ((Top.Api.Response.FenxiaoOrdersGetResponse.TopReceiverDoDomain)c).Address = (string)d;
        }
        /// <summary>
        /// Returns the dealer order's Receiver, of type Top.Api.Domain.Receiver. It is distinct
        /// from the distribution-order receiver type, so the two helper sets are not
        /// interchangeable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDealerOrderReceiver(object c) {
            return ((Top.Api.Domain.DealerOrder)c).Receiver;
        }
        /// <summary>
        /// These Receiver helpers are used only by DecryptDealerOrderReceiver. Each casts to
        /// Top.Api.Domain.Receiver, so a null receiver passes the cast and fails on the member
        /// access.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReceiverName(object c) {
            return ((Top.Api.Domain.Receiver)c).Name;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReceiverName(object c, object d) {
            ((Top.Api.Domain.Receiver)c).Name = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReceiverMobile(object c) {
            return ((Top.Api.Domain.Receiver)c).MobilePhone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReceiverMobile(object c, object d) {
            ((Top.Api.Domain.Receiver)c).MobilePhone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReceiverPhone(object c) {
            return ((Top.Api.Domain.Receiver)c).Phone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReceiverPhone(object c, object d) {
            ((Top.Api.Domain.Receiver)c).Phone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReceiverAddress(object c) {
            return ((Top.Api.Domain.Receiver)c).Address;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReceiverAddress(object c, object d) {
            ((Top.Api.Domain.Receiver)c).Address = (string)d;
        }
        /// <summary>
        /// CardId exists only on this receiver type, so only the dealer-order path decrypts it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReceiverCardId(object c) {
            return ((Top.Api.Domain.Receiver)c).CardId;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetReceiverCardId(object c, object d) {
            ((Top.Api.Domain.Receiver)c).CardId = (string)d;
        }
        /// <summary>
        /// The TradeInfo helpers cast to Zenmetra.Models.TradeInfo and back
        /// DecryptTradeInfoReceiver alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoReceiverName(object c) {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoReceiverName(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).ReceiverName = (string)d;
        }
        /// <summary>
        /// BuyerIdent takes the place that BuyerNick has in Trade and is decrypted unconditionally,
        /// with the same key id as the name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoBuyerIdent(object c) {
            return ((Zenmetra.Models.TradeInfo)c).BuyerIdent;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoBuyerIdent(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).BuyerIdent = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoReceiverMobile(object c) {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverMobile;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoReceiverMobile(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).ReceiverMobile = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoReceiverPhone(object c) {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverPhone;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoReceiverPhone(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).ReceiverPhone = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoReceiverAddress(object c) {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverAddress;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoReceiverAddress(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).ReceiverAddress = (string)d;
        }
        /// <summary>
        /// The last TradeInfo pair. Together with the other TradeInfo helpers it covers the six
        /// fields that DecryptTradeInfoReceiver handles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInfoBuyerEmail(object c) {
            return ((Zenmetra.Models.TradeInfo)c).BuyerEmail;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetInfoBuyerEmail(object c, object d) {
            ((Zenmetra.Models.TradeInfo)c).BuyerEmail = (string)d;
        }
        /// <summary>
        /// Both constructors call this before anything else, so Startup.Initializer.Warmup has run
        /// before SecurityClient is built.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            Startup.Initializer.Warmup();
        }
        /// <summary>
        /// Returns the settings cache object as object. The static constructor then casts it to
        /// GatewayClient to reach the underlying DefaultTopClient.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTopClient() {
            return AppState.ShopSyncService.AppSettingsCache;
        }
    }
}
