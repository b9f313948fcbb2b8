/*
 * Wraps a shop record for login and status display, and works out whether the shop is currently
 * online. The constructor copies every matching public property from a ShopInfo by reflection,
 * decrypts the licence into Token for some platforms and asks a remote service whether the shop
 * has an unexpired advanced subscription. Online status comes from platform-specific validators,
 * throttled by a per-instance timestamp and shared across instances through a static dictionary
 * keyed by ShopId. Setters raise PropertyChanged, sometimes under a different property name, so
 * bound views refresh.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Collections.Generic;
using DevExpress.Mvvm;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using log4net;
using Zenmetra.Utility;
using Zenmetra.Services.YouZan;
using AppState;
using AppConfigProvider;
using Zhe800Shops;
using ApiClientSupport;
using A1688ShopSession;
using SellerSessionSync;
using PddServices;
using Serialization;
using Clock;
using Resources2;

namespace Zenmetra.ViewModels
{
    [Serializable]
    public class LoginInfo : ShopInfo, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Marked non-serialized so subscribers are not written out with the shop; after
        /// deserialization the event is null, which the null-conditional invoke below allows for.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every LoginInfo with the same ShopId reads and writes one online result; a
        /// stored false makes the IsOnline getter return false until the setter stores true.
        /// </summary>
        private static ConcurrentDictionary<int, bool> isOnlineDic
           = new ConcurrentDictionary<int, bool>();

        private bool isAdvance;
        private bool isOnline = false;
        /// <summary>
        /// Time of the last full online check; MinValue makes the first read of IsOnline always run
        /// a validator.
        /// </summary>
        private DateTime lastSendTradesTime = DateTime.MinValue;
        private DateTime lastRefreshJustSubscribed = DateTime.MinValue;
        private bool isJustSubscribed;
        private string status;
        private int tradeCount;
        private int value;
        private string downloadStatus;
        private DateTime lastJdOrderDownload = DateTime.MinValue;
        private TBApiContext apiContext;
        private string sessionKey;
        private string customService;
        private long exprieTime;
        private string subAccount;
        private int newTradeCount;

        public LoginInfo()
        {
        }

        /// <summary>
        /// A property is copied only when this type has a writable property with the same name and
        /// exactly the same type; other properties keep their defaults. Because GetType is used,
        /// properties of a derived type are matched as well.
        /// </summary>
        public LoginInfo(ShopInfo shopInfo)
        {
            Type type = this.GetType();
            Type type1 = shopInfo.GetType();
            Dictionary<string, PropertyInfo> dic = new Dictionary<string, PropertyInfo>();
            PropertyInfo[] propertys = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
            for (int i = 0; i < propertys.Length; i++)
            {
                var d = propertys[i];
                dic.Add(d.Name, d);
            }
            PropertyInfo[] propertys1 = type1.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty);
            for (int j = 0; j < propertys1.Length; j++)
            {
                var shopProp = propertys1[j];
                if (dic.ContainsKey(shopProp.Name))
                {
                    var property = dic[shopProp.Name];
                    if (property.CanWrite && property.PropertyType == shopProp.PropertyType)
                    {
                        var shopValue = shopProp.GetValue(shopInfo, null);
                        property.SetValue(this, shopValue, null);
                    }
                }

            }

            // Token is filled only when ApiLicence is non-empty; otherwise it stays as copied from
            // shopInfo, or null.
            if ((this.IsTaoBao || this.IsZhe800 || this.IsTBFX) && !string.IsNullOrEmpty(this.ApiLicence))
            {
                this.Token = Security.DecryptDES(this.ApiLicence);
            }

            if (this.IsTaoBao || this.IsTBFX)
            {
                try
                {
                    // Any failure here, including a network exception, is only logged, so
                    // construction always finishes and IsAdvance keeps its copied or default
                    // value.
                    ApiResult<string> result = ZenmetraApiService.GetPromotionList(SyncSession.Token, this.Token);
                    if (result.result)
                    {
                        TaobaoUserVersion taobaoUserVersion = PayloadDecoder.DeserializePayload<TaobaoUserVersion>(result.data);
                        if (taobaoUserVersion != null && taobaoUserVersion.Version == 15)
                        {
                            // Both sides are timestamps, so the shop counts as advanced only while
                            // its expiry lies after the current local time. Once it is true,
                            // ShopSyncService.IsAdvance is set; this code never sets it back to
                            // false.
                            this.IsAdvance = taobaoUserVersion.ExpireTime > SyncSession.GetLocalNow().Ext_ToTimestamp();

                            if (this.IsAdvance)
                            {
                                ShopSyncService.IsAdvance = this.IsAdvance;
                            }

                            this.ExprieTime = taobaoUserVersion.ExpireTime;
                            this.CustomService = "";
                        }
                    }
                    else
                    {
                        log.ErrorFormat(ResourceLookup.GetString2(321954), result.code, result.msg);
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("授权验证时出现异常，主要原因是网络不佳，可忽视。错误信息：{0}", ex);
                }
            }

            // Reading IsOnline runs the full getter, so constructing a LoginInfo can call a
            // platform validator and write the shared cache.
            if (!this.IsOnline)
            {
                this.Status = ResourceLookup.GetString2(322014);
            }
            else
            {
                this.Status = ResourceLookup.GetString2(83588);
            }
        }

        /// <summary>
        /// 分销端子账号昵称
        /// </summary>
        public string SubTaobaoUserNick { get; set; }

        public bool IsAdvance
        {
            get { return isAdvance; }
            set
            {
                isAdvance = value;
                // The notification names TBOrderTypeVisibility rather than IsAdvance, so bindings
                // to that name re-read after the change.
                this.RaisePropertyChanged("TBOrderTypeVisibility");
            }
        }

        public string CustomService
        {
            get { return customService; }
            set
            {
                customService = value;
            }
        }

        public long ExprieTime
        {
            get { return exprieTime; }
            set
            {
                exprieTime = value;
            }
        }

        public string SubAccount
        {
            get { return subAccount; }
            set { subAccount = value; }
        }

        public int NewTradeCount
        {
            get { return newTradeCount; }
            set
            {
                newTradeCount = value;
            }
        }

        public bool IsOnline
        {
            get
            {
                // Customised shops are always offline; this return neither touches nor consults
                // the shared cache.
                if (IsCustomize)
                {
                    return false;
                }

                bool cached;
                // A stored false wins for every instance with this ShopId. The getter stores its
                // own result at the end, so after one failed check later reads return false here
                // without re-validating.
                if (isOnlineDic.ContainsKey(this.ShopId) && isOnlineDic.TryGetValue(this.ShopId, out cached) && !cached)
                {
                    return false;
                }

                // An empty session key clears the flag but does not return; the checks below still
                // run and may set it true again.
                if (string.IsNullOrEmpty(this.SessionKey))
                {
                    isOnline = false;
                }

                DateTime now = SyncSession.GetLocalNow();
                double totalMinutes = now.Subtract(lastSendTradesTime).TotalMinutes;
                // A true result is reused for ten minutes. Example: last check 4 minutes ago gives
                // 4, inside 0 to 10, so true comes back with no validator call. A negative span
                // from a clock set back forces a new check.
                if (isOnline && totalMinutes >= 0 && totalMinutes <= 10)
                {
                    return isOnline;
                }

                if (IsTaoBao || IsTBFX || IsJD || IsZhe800 || IsMGJ)
                {
                    // 604800 seconds is seven days: a RefreshTime older than that makes these
                    // platforms offline. This return skips updating lastSendTradesTime and the
                    // shared cache.
                    double totalSeconds = (SyncSession.GetLocalNow() - this.RefreshTime).TotalSeconds;
                    isOnline = totalSeconds <= 604800;
                    if (!isOnline)
                    {
                        return isOnline;
                    }
                }

                if (IsTaoBao || IsTBFX)
                {
                    isOnline = ShopSyncService.TryValidateLogin(this);
                }
                else if (IsJD)
                {
                    isOnline = JdAuthHelper.LoadAccessTokenInfo(this);
                }
                else if (IsZhe800)
                {
                    isOnline = Zhe800Gateway.TryRefreshSession(this);
                }
                else if (IsMGJ || IsMeilishuo || IsMogujie || IsWx || IsYouZan || IsAmazon || IsDD || IsFeiNiu
                    || IsGM || IsVancl || IsSN || IsQMFX || IsECShop || IsShopex485)
                {
                    // IsMGJ is also tested in the group above, so it never reaches this branch;
                    // only the remaining platforms in this group use AuthClient.
                    if (IsMGJ)
                    {
                        isOnline = MgjLogin.LoginFlow.ValidateSession(this);
                    }
                    else
                    {
                        isOnline = AuthClient.RefreshAuthorization(this);
                    }
                }
                else if (IsA1688)
                {
                    isOnline = ShopSyncHelper.TrySyncShop(this);
                }
                else if (IsPinDuoDuo)
                {
                    // These branches assign through the IsOnline setter, which writes the cache
                    // and may raise a change; the branches above set only the field and rely on
                    // the write below.
                    IsOnline = false;
                }
                else if (IsPDD)
                {
                    IsOnline = SellerSessionRefresher.TryRefreshSession(this);
                }
                else if (IsYZ)
                {
                    IsOnline = YZApi.SyncShop(this);
                }
                else if (IsXiaoDian)
                {
                    IsOnline = global::ShopLogin.LoginFlow.TrySyncShop(this);
                }
                else if (IsCaiNiao)
                {
                    IsOnline = CainiaoLogin.LoginFlow.ValidateShop(this);
                }

                // Recorded even when the result is false, but the ten-minute reuse only applies to
                // true results.
                lastSendTradesTime = SyncSession.GetLocalNow();
                // A shop matching none of the branches keeps its previous field value, and that
                // value is what gets stored here.
                isOnlineDic.AddOrUpdate(this.ShopId, isOnline, (key, oldValue) => isOnline);
                return isOnline;
            }
            set
            {
                // Stores the value in the shared cache for this ShopId. Storing true is what lets
                // the getter check again after a cached false. Only a change is raised: the getter
                // sets IsOnline itself, and the list re-reads the getter on each notification.
                bool changed = isOnline != value;
                isOnline = value;
                if (isOnlineDic.ContainsKey(this.ShopId))
                {
                    isOnlineDic.AddOrUpdate(this.ShopId, isOnline, (key, oldValue) => isOnline);
                }
                else
                {
                    isOnlineDic.TryAdd(this.ShopId, isOnline);
                }
                if (changed)
                {
                    this.RaisePropertyChanged("IsOnline");
                }
            }
        }

        public bool IsJustSubscribed
        {
            get
            {
                bool result = false;
                try
                {
                    // Only Taobao shops with both a Token and a ShopIdent can report true.
                    if (!IsTaoBao || string.IsNullOrWhiteSpace(this.Token) || string.IsNullOrWhiteSpace(this.ShopIdent))
                    {
                        return false;
                    }

                    // The remote query below runs only while the flag is already true; a false
                    // flag returns at once.
                    if (!isJustSubscribed)
                    {
                        return false;
                    }

                    DateTime now = SyncSession.GetLocalNow();
                    TimeSpan timeSpan = now.Subtract(lastRefreshJustSubscribed);
                    double totalMinutes = timeSpan.TotalMinutes;

                    // Re-queries at most every five minutes, or at once if the clock has moved
                    // back. The timestamp is updated even when the call reports failure, so a
                    // failed result is not retried for five minutes.
                    if (totalMinutes < 0 || totalMinutes > 5)
                    {
                        ApiResult<string> results = ZenmetraApiService.GetCouponList(SyncSession.Token, this.Token);

                        if (results.result)
                        {
                            isJustSubscribed = PayloadDecoder.DeserializePayload<Boolean>(results.data);

                            log.InfoFormat(@"检测当期店铺[{0}]是否为新订阅,结果{1}", this.ShopIdent, isJustSubscribed? "是": "否");
                        }

                        lastRefreshJustSubscribed = SyncSession.GetLocalNow();
                    }

                    result = isJustSubscribed;
                }catch(Exception e)
                {
                    log.ErrorFormat("检测是否是新订阅出现错误。错误信息{0}。", e);
                    result = false;
                }
                return result;
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }

        public int TradeCount
        {
            // A stored zero reads as 1000, so callers never see zero; the setter still compares
            // against the raw field.
            get { return tradeCount == 0 ? 1000 : tradeCount; }
            set
            {
                if (tradeCount != value)
                {
                    tradeCount = value;
                    this.RaisePropertyChanged("TBOrderTypeVisibility");
                }
            }
        }

        public int Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    // Raises DownloadStatus rather than Value, so views bound to DownloadStatus
                    // refresh when the progress value changes.
                    this.RaisePropertyChanged("DownloadStatus");
                }
            }
        }

        public string DownloadStatus
        {
            get { return downloadStatus; }
            set
            {
                if (downloadStatus != value)
                {
                    downloadStatus = value;
                    this.RaisePropertyChanged("DownloadStatus");
                }
            }
        }

        public string SessionKey
        {
            get { return sessionKey; }
            set
            {
                this.sessionKey = value;
                // Null or whitespace keys are stored but leave SessionKeyUpdateTime unchanged. The
                // time comes from DateTime.Now, not from SyncSession.GetLocalNow as the online
                // checks use.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    SessionKeyUpdateTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// 授权码更新时间
        /// </summary>
        public DateTime SessionKeyUpdateTime { get; private set; }

        public string Token { get; set; }

        public int AppKey { get; set; }

        public string AppSecret { get; set; }

        public long UpdateTime { get; set; }

        // 店铺类型的中文名称
        public string ShopTypeText { get { return ShopTypeInfo.ShopType2Cn(ShopType); } }

        // Platform tests for the shop types whose codes are among the hidden strings (not in the
        // repository): no ShopType matches them, as with ShopTypeInfo.IsTBFX.
        public bool IsTBFX { get { return ShopTypeInfo.IsTBFX(ShopType); } }
        /// <summary>
        /// These platform tests always return false, so any IsOnline branch guarded only by one of
        /// them is never taken.
        /// </summary>
        public bool IsPinDuoDuo { get { return false; } }
        public bool IsMeilishuo { get { return false; } }
        public bool IsMogujie { get { return false; } }
        public bool IsWx { get { return false; } }
        public bool IsYouZan { get { return false; } }
        public bool IsAmazon { get { return false; } }
        public bool IsDD { get { return false; } }
        public bool IsFeiNiu { get { return false; } }
        public bool IsGM { get { return false; } }
        public bool IsVancl { get { return false; } }
        public bool IsSN { get { return false; } }
        public bool IsQMFX { get { return false; } }
        public bool IsECShop { get { return false; } }
        public bool IsShopex485 { get { return false; } }
        public bool IsFenXiaoWang { get { return false; } }
        public bool IsJx { get { return false; } }
        public bool IsWHD { get { return false; } }
        public bool IsYouLiang { get { return false; } }

        public override string ToString()
        {
            // Falls back to ShopIdent when ShopName is null or empty; if both are empty the result
            // is ShopIdent's value.
            string result = string.IsNullOrEmpty(this.ShopName) ? this.ShopIdent : this.ShopName;
            if (this.IsTBFX)
            {
                result = string.Format(@"{0}", result);
            }
            return result;
        }

    }
}
