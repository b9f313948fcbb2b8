/*
 * Backs a dialog for adding, editing or initializing a shop record. The caller sets the action
 * type, the customized flag and ShopInfo, then calls InitializeView. InitializeView fills the shop
 * type list, preselects the region and type, loads the stored blacklist text and checks whether a
 * waybill QR image exists on disk. SaveCommandExecute validates the input, adds or updates the
 * shop through Shop, writes the blacklist if its text changed, and exports a QR code. It then runs
 * UpdateMa if the image file is still missing, and closes the window with a true result. UpdateMa
 * can also be run from UpdateMaCommand: it requests a new code through a session call, downloads
 * the image into the shop directory and refreshes the visibility flags.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Top.Api.Request;
using System.IO;
using Zenmetra.Models;
using System.Threading;
using Top.Api.Response;
using Zenmetra.Utility;
using Zenmetra.Helper;
using Zenmetra.BLL;
using System.Windows;
using Zenmetra.Services;
using Zenmetra.ViewModels;
using RegionLookup;
using Persistence;
using Gateway;
using App.ProcessLauncher;
using AppState;
using ConfigAccess;
using LoginSupport;
using QrCodeExport;
using TradeSync4;
using Dialogs;
using Resources2;
using Clock;
namespace ShopEditing
{
    class ShopEditViewModel : ZenmetraViewModel
    {

        //写日志对象
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //保存时用来判断黑名单是否被修改
        private string _originalBlackBuyers;

        #region 客户代码显示或隐藏
        private Visibility _customerCodeVisibility;
        /// <summary>
        /// Change notification fires only when the value really differs, so assigning the same
        /// value again does not refresh bindings; every property below follows this pattern.
        /// </summary>
        public Visibility CustomerCodeVisibility
        {
            get
            {
                return _customerCodeVisibility;
            }
            set
            {
                if (_customerCodeVisibility!=value)
                {
                    _customerCodeVisibility = value;
                    this.RaisePropertyChanged("CustomerCodeVisibility");
                }
            }
        }
        #endregion
        #region 保存快递面单
        /// <summary>
        /// Bound in the constructor to UpdateMaCommandExecute, which runs UpdateMa on the calling
        /// thread.
        /// </summary>
        public virtual DelegateCommand UpdateMaCommand
        {get;set;}
       #endregion
        #region 手动接入地址
        /// <summary>
        /// Bound in the constructor to SetURL.
        /// </summary>
        public virtual DelegateCommand SetURLCommand
        {get;set;}
        #endregion
        //初始化

        public void InitializeView()
        {
            // Must run after the caller has set the action type, ShopInfo, ShopType and the
            // customized flag, since the branches below read them. Region states are loaded first
            // so the SelectState, SelectCity and SelectDistrict calls further down have a list to
            // choose from.
            RegionBingding.States = RegionResolver.GetDefaultRegions();
            ShopTypeList = new ObservableCollection<CodeNameListItem>();

            #region 初始化店铺类型
            // When adding, a customized type is offered only if the shop collection has no entry
            // under that type with an empty ident, so each such type can be added once. The
            // collection is loaded again on every loop pass.
            if (GetActionType() == ActionType.Add)
            {
                foreach (var shopType in ShopTypeInfo.AllCustomizedType)
                {
                    if (ShopLoader.LoadShopCollection()[shopType, ""] == null)
                    {
                        ShopTypeList.Add(new CodeNameListItem(shopType, ShopTypeInfo.ShopType2Cn(shopType)));
                    }
                }
            }
            else
            {
                // For edit or initialize, every customized type plus one extra resource-named type
                // is listed so that the stored type can be found for display, even though the
                // combo is disabled below.
                foreach (var shopType in ShopTypeInfo.AllCustomizedType)
                {
                    ShopTypeList.Add(new CodeNameListItem(shopType, ShopTypeInfo.ShopType2Cn(shopType)));
                }
                ShopTypeList.Add(new CodeNameListItem(ResourceLookup.GetString2(130740), ShopTypeInfo.ShopType2Cn(ResourceLookup.GetString2(130740))));
            }
            #endregion

            if (GetActionType() == ActionType.Edit || GetActionType() == ActionType.Initialize)
            {
                // A null ShopInfo shows a message and returns early. This skips the default type
                // selection, the blacklist load and the QR checks below.
                if (ShopInfo == null)
                {
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(295542));
                    return;
                }
                this.Title = GetActionType() == ActionType.Edit ? "修改店铺" : ResourceLookup.GetString2(295572);
                RegionBingding.SelectState(ShopInfo.ShopState);
                RegionBingding.SelectCity(ShopInfo.ShopCity);
                RegionBingding.SelectDistrict(ShopInfo.ShopDistrict);
                // An empty QR URL falls back to the shop URL; SaveCommandExecute later exports
                // whichever of the two is set.
                if (String.IsNullOrWhiteSpace(ShopInfo.QRCodeUrl))
                {
                    ShopInfo.QRCodeUrl = ShopInfo.ShopUrl;
                }
                #region 初始化选择的店铺类型
                // The match ignores case, so a stored type that differs from a list code only in
                // letter case still selects it. If nothing matches, the fallback after the
                // branches picks the first entry.
                foreach (var shopType in ShopTypeList)
                {
                    if (shopType.Code.Equals(ShopInfo.ShopType, StringComparison.OrdinalIgnoreCase))
                    { //初始化界面选择的店铺类型
                        SelectedShopType = shopType;
                        break;
                    }
                }
                #endregion
                // Taken from the stored record, so later GetIsCustomized calls reflect the edited
                // shop rather than the caller's flag. This decides the ident visibility below.
                SetIsCustomized(ShopInfo.IsCustomize);
                // The default prefix and suffix are filled only when blank, so values the user
                // already saved are kept.
                if (String.IsNullOrWhiteSpace(ShopInfo.OrderTakerPrefix))
                {
                    ShopInfo.OrderTakerPrefix = ResourceLookup.GetString2(216780);
                }
                if (String.IsNullOrWhiteSpace(ShopInfo.OrderTakerSuffix))
                {
                    ShopInfo.OrderTakerSuffix = ResourceLookup.GetString2(216786);
                }
                // The type cannot change on edit or initialize; it stays editable only when
                // adding.
                ShopTypeEnabled = false;
                ShopIdentVisbility = Visibility.Visible;
            }
            else if (GetActionType() == ActionType.Add)
            {
                this.Title = "添加店铺";
                ShopTypeEnabled = true;
                ShopIdentVisbility = Visibility.Visible;
                if (ShopInfo != null && !String.IsNullOrEmpty(ShopInfo.ShopType))
                {
                    foreach (var shopType in ShopTypeList)
                    {
                        // The flag does not change inside the loop, so the choice is fixed for the
                        // whole search. A non-customized shop matches ShopInfo.ShopType, and a
                        // customized one matches the ShopType property set by the caller.
                        if (!GetIsCustomized())
                        {
                            if (shopType.Code.Equals(ShopInfo.ShopType, StringComparison.OrdinalIgnoreCase))
                            {
                                SelectedShopType = shopType;
                                break;
                            }
                        }
                        else if (shopType.Code.Equals(ShopType, StringComparison.OrdinalIgnoreCase))
                        {
                            SelectedShopType = shopType;
                            break;
                        }
                    }
                }
            }

            // Falls back to the first listed type when no earlier step chose one.
            if (SelectedShopType == null)
            {
                SelectedShopType = ShopTypeList[0];
            }
            // Customized shops hide the ident field, overriding the Visible set in either branch
            // above.
            if (GetIsCustomized())
            {
                ShopIdentVisbility = Visibility.Collapsed;
            }
            if (ShopInfo != null)
            {
                // The blacklist text is read from a per-shop key made of the shop id followed by
                // StartupHelper.ConfigFileName; for example, id 12 gives "12" joined with that
                // name. Save writes to the same key, and the copy kept here lets it detect edits.
                _originalBlackBuyers = AppConfigHelper.GetConfigValueForShop(String.Concat(ShopInfo.ShopId, StartupHelper.ConfigFileName), ShopInfo);
                BlackBuyers = _originalBlackBuyers;
                // Enables the update command, then ShowQRCode sets both waybill visibility flags.
                UpdateMaIsEnabled = true;
                ShowQRCode();
            }
            // For the resource-named shop type, a blank name takes the ident so that save's
            // non-blank name check can pass.
            if (ShopInfo != null && ShopInfo.ShopType == ResourceLookup.GetString2(130740))
            {
                if (String.IsNullOrEmpty(ShopInfo.ShopName))
                {
                    ShopInfo.ShopName = ShopInfo.ShopIdent;
                }
            }
            // The customer code field is shown only for shops whose IsJD is true.
            if (ShopInfo != null && ShopInfo.IsJD)
            {
                CustomerCodeVisibility = Visibility.Visible;
            }
        }

        public ShopEditViewModel()
        {
            // A blank ShopInfo is created so that InitializeView and save have an object even if
            // the caller never assigns one; the caller may replace it.
            RegionBingding = new RegionBindingViewModel();
            ShopInfo = new ShopInfo();
            UpdateMaCommand = new DelegateCommand(UpdateMaCommandExecute);
            SetURLCommand = new DelegateCommand(SetURL);
        }

        #region 显示小马面单
        /// <summary>
        /// MaVisible follows IsTaoBao. Hidden is used rather than Collapsed, so the control keeps
        /// its layout space. PreMaVisibility follows whether the QR image exists in the directory
        /// resolved from shop type and ident. Called from InitializeView and after a successful
        /// download in UpdateMa.
        /// </summary>
        private void ShowQRCode()
        {
            if (!ShopInfo.IsTaoBao)
            {
                MaVisible = Visibility.Hidden;
            }
            else
            {
                MaVisible = Visibility.Visible;
            }
            var qrCodeFile = Path.Combine(ShopLoader.ResolveShopDirectory(ShopInfo.ShopType, ShopInfo.ShopIdent), ResourceLookup.GetString2(295634));
            if (!File.Exists(qrCodeFile))
            {
                PreMaVisibility = Visibility.Collapsed;
            }
            else
            {
                PreMaVisibility = Visibility.Visible;
            }
        }
        #endregion

        #region 更新小马快递面单
        private void UpdateMa()
        {
            try
            {

                // The command is disabled first. The finally block re-enables it on every exit
                // path, including the early returns and exceptions.
                UpdateMaIsEnabled = false;
                if (ShopInfo == null)
                {
                    return;
                }
                if (!ShopInfo.IsTaoBao)
                {
                    //目前存在快递面单更新的店铺类型只有淘宝
                    return;
                }
                // This is the same file path that ShowQRCode and SaveCommandExecute check.
                var qrCodeFile = Path.Combine(ShopLoader.ResolveShopDirectory(ShopInfo.ShopType, ShopInfo.ShopIdent), ResourceLookup.GetString2(295634));
                if (File.Exists(qrCodeFile))
                {
                    //删除QRCode文件重新下载,以免小马后台重新更新了QRCodeUrl
                    File.Delete(qrCodeFile);
                }
                // The session for the request comes from the stored login entry. A shop with no
                // entry stops here without any message.
                var loginInfo = ShopLoader.LoadShopCollection()[ShopInfo.ShopType, ShopInfo.ShopIdent];
                if (loginInfo == null)
                {
                    return;
                }
                // An offline entry needs a login first. The method stops without a download if the
                // login fails, or if it returns an account other than the shop's ident, so that a
                // session belonging to another account is not used.
                if (!loginInfo.IsOnline)
                {
                    //后台登陆
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(296056));
                    string loginIdent;
                    // loginInfo is passed by ref, so the login call can replace the entry whose
                    // SessionKey and SubTaobaoUserNick are used below.
                    if (!TBShopReptile.LoginTaoBao(ref loginInfo, out loginIdent, ResourceLookup.GetString2(92730)))
                    {
                        return;
                    }
                    if (loginInfo.ShopIdent != loginIdent)
                    {
                        return;
                    }
                }

                var reqMaCreate = new MaPackcodeCreateRequest();

                // The log parameters sent with the call carry the user nick, a value from
                // SyncSession and the key returned by TradeSyncService.
                TopUseLogParams logparams = new TopUseLogParams();
                logparams.UserID =loginInfo.SubTaobaoUserNick;
                logparams.UserIP = SyncSession.FetchResponseBody();
                logparams.Ati = (string)TradeSyncService.GetSessionKey();

                // The request is sent with the shop's own session key, not the one placed in the
                // log parameters.
                MaPackcodeCreateResponse response = ShopSyncService.SharedStore.ExecuteWithSession<MaPackcodeCreateResponse>(reqMaCreate, loginInfo.SessionKey, logparams);

                // On error the old image has already been deleted and nothing new is downloaded;
                // the error is shown and logged with all four error fields.
                if (response.IsError)
                {
                    MessageBoxHelper.ShowMessage(String.Concat("小马更新失败,将不更新电子面单", response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg));
                    logger.ErrorFormat("小马发生错误:[ErrorCode:{0}]-[response.ErrMsg:{1}]-[response.SubErrCode:{2}]-[response.SubErrMsg:{3}]", response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                }
                else
                {
                    // The WebClient is disposed by the using block. DownloadFile blocks the
                    // calling thread until the file is written or an exception is raised.
                    using(WebClient wc = new WebClient())
                    {
                        wc.DownloadFile(response.Qrcodeurl, qrCodeFile);
                    }
                   // The image now exists, so ShowQRCode sets PreMaVisibility back to Visible.
                   ShowQRCode();
                    MessageBoxHelper.ShowMessage("更新电子面单操作成功");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed download or file delete, ends here with a
                // message; the finally block still re-enables the command.
                logger.ErrorFormat("更新电子面单操作发生异常",ex);
                MessageBoxHelper.ShowMessage(String.Concat("小马更新失败,将不更新电子面单", ex));
            }
            finally
            {
                UpdateMaIsEnabled = true;
            }
        }
        #endregion
        #region 保存黑名单
        private void SaveBlackBuyers()
        {
           // Runs on the background thread started by save. Empty entries are dropped, so runs of
           // spaces yield no blank names; for example, "a  b" gives two entries, each registered
           // against the shop in turn.
           string[] blackList = BlackBuyers.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
           foreach (var blackBuyer in blackList)
            {
                StartupHelper.RegisterShopEntry(ShopInfo, blackBuyer);
            } 
        }
        #endregion
        public ShopInfo ShopInfo { get; set; }
        #region 新建还是修改
        /// <summary>
        /// Selects the Add, Edit or Initialize flow in both InitializeView and SaveCommandExecute,
        /// so it must be set before either one runs.
        /// </summary>
        ActionType _actionType;
        public ActionType GetActionType()
        { return _actionType; }
        public void SetActionType(ActionType value)
        { _actionType = value; }
        #endregion

        #region ShopType
        /// <summary>
        /// 店铺类型,用于显示已经保存设置的类型
        /// </summary>
        public string ShopType { get; set; }
        #endregion
        #region 是否自定义
        /// <summary>
        /// Set by the caller before InitializeView, then overwritten from ShopInfo.IsCustomize in
        /// edit or initialize mode.
        /// </summary>
        bool _isCustomized;
        public bool GetIsCustomized()
        { return _isCustomized; }
        public void SetIsCustomized(bool value)
        { _isCustomized = value; }
        #endregion
        #region BlackBuyers
        string _blackBuyers;
        public string BlackBuyers
        {
            get { return _blackBuyers; }
            set
            {
                if (_blackBuyers!=value)
                {
                    _blackBuyers = value;
                    this.RaisePropertyChanged("BlackBuyers");
                }
            }
        }
        #endregion
        #region ChinaRegion
        RegionBindingViewModel _regionBingding;
        /// <summary>
        /// Holds the state, city and district choices that save copies into ShopInfo.
        /// </summary>
        public RegionBindingViewModel RegionBingding
        {
            get { return _regionBingding; }
            set
            {
                if (_regionBingding != value)
                {
                    _regionBingding = value;
                    this.RaisePropertyChanged("ChinaRegion");
                }
            }
        }
        #endregion
        #region Combox数据源
        /// <summary>
        /// 店铺数据源
        /// </summary>
        ObservableCollection<CodeNameListItem> _shopTypeList;
        public ObservableCollection<CodeNameListItem> ShopTypeList
        {
            get
            {
                return _shopTypeList;
            }
            set
            {
                if (_shopTypeList != value)
                {
                    _shopTypeList = value;
                    base.RaisePropertyChanged(String.Concat('S', 't', 'h', 'i', 's', '.', 'S', 'h', 'o', 'p', 'T', 'y', 'p', 'e','L','i','s',
                        't'));
                }
            }
        }
        #endregion
        #region Combox选择的店铺
        /// <summary>
        /// Combox选择的店铺,用于初始化View
        /// </summary>
        CodeNameListItem _selectedShopType;
        /// <summary>
        /// Save in Add mode refuses to continue while this is null.
        /// </summary>
        public CodeNameListItem SelectedShopType
        {
            get
            { 
                return _selectedShopType; 
            }
            set
            {
                if(_selectedShopType!=value)
                {
                    _selectedShopType = value;
                    this.RaisePropertyChanged("SelectedShopType");
                }
                 
            }
        }
        #endregion
        #region 掌柜名称可修改
        bool _shopIdentReadOnly;
        public bool ShopIdentReadOnly {
            get
            {
                return _shopIdentReadOnly;
            }
            set
            {
                if (_shopIdentReadOnly != value)
                {
                    _shopIdentReadOnly = value;
                    RaisePropertyChanged(string.Concat('S', 'h', 'o', 'p', 'I', 'd', 'e', 'n', 't', 'R', 'e', 'a', 'd', 'O', 'n', 'l', 'y'));
                }
            }
        }
        #endregion
        #region  修改可否
        /// <summary>
        /// 修改可否
        /// </summary>
        bool _shopTypeEnabled;
        /// <summary>
        /// True only in Add mode; edit and initialize set it false.
        /// </summary>
        public bool ShopTypeEnabled {
            get
            {
                return _shopTypeEnabled;
            }
            set
            {
                if (_shopTypeEnabled != value)
                {
                    _shopTypeEnabled = value;
                    RaisePropertyChanged(string.Concat('S', 'h', 'o', 'p', 'T', 'y', 'p', 'e', 'E', 'n', 'a', 'b', 'l', 'e', 'd'));
                }
            }
        }
        #endregion
        #region 掌柜名称显示或隐藏
        Visibility _shopIdentVisbility;
        public Visibility ShopIdentVisbility
        {
            get
            {
                return _shopIdentVisbility;
            }
            set
            {
                if (_shopIdentVisbility != value)
                {
                    _shopIdentVisbility = value;
                    base.RaisePropertyChanged(string.Concat('S','h','o',
                        'p','I','d','e','n','t','V','i','s','b','i','l'
                        ,'i','t','y'));
                }
            }
        }
        #endregion
        #region 小马面单显示或隐藏
        Visibility _maVisible;
        public Visibility MaVisible
        {
            get
            {
                return _maVisible;
            }
            set
            {
                if (_maVisible != value)
                {
                    _maVisible = value;
                    base.RaisePropertyChanged(
                        String.Concat('M','a','V','i','s','i','b','l','e'));
                }
            }
        }
        #endregion
        #region 更新小马显示或隐藏
        Visibility _preMaVisibility;
        public Visibility PreMaVisibility
        {
            get
            {
                return _preMaVisibility;
            }
            set
            {
                if (_preMaVisibility != value)
                {
                    _preMaVisibility = value;
                    base.RaisePropertyChanged(string.Concat('P','r','e','M','a','V','i'
                        ,'s','i','b','i','l','i','t','y'));
                }
            }
        }

        #endregion

        #region 更新小马是否可用
        /// <summary>
        /// False while UpdateMa runs. InitializeView sets it true only when ShopInfo is non-null.
        /// </summary>
        bool _updateMaIsEnabled;
        public bool UpdateMaIsEnabled
        {
            get
            {
                return _updateMaIsEnabled;
            }
            set
            {
                if (_updateMaIsEnabled != value)
                {
                    _updateMaIsEnabled = value;
                    base.RaisePropertyChanged(string.Concat('U','p','d','a','t','e','M','a','I','s','E','n','a'
                        ,'b','l','e','d'));
                }
            }
        }
        #endregion
        /// <summary>
        /// 保存即将所有的动作在这里完成,不要等到OK确认的时候再提交到DB
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            // Every check comes before any write, and each failure shows a message and leaves the
            // dialog open. State and city must be chosen, Add needs a type, and every mode needs a
            // non-blank name. The district may be absent and is then stored as an empty string.
            if (RegionBingding.SelectedState == null || RegionBingding.SelectedCity == null)
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(295848),"订单选填系统",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                return;
            }
            if (GetActionType() == ActionType.Add)
            {
                if (SelectedShopType == null)
                {
                    MessageBoxHelper.ShowMessage("请选择一种店铺类型，或者自定义店铺", "订单选填系统", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                if (ShopInfo == null)
                {
                    ShopInfo = new ShopInfo();

                }
            }
            if (String.IsNullOrWhiteSpace(ShopInfo.ShopName))
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(295884), "订单选填系统", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The region names are copied into ShopInfo just before it is persisted, so cancelling
            // earlier leaves the record unchanged.
            ShopInfo.ShopState = RegionBingding.SelectedState.Name;
            ShopInfo.ShopCity = RegionBingding.SelectedCity.Name;
            ShopInfo.ShopDistrict = RegionBingding.SelectedDistrictName ?? "";

            // Add stores the new id back into ShopInfo, because the blacklist key below is built
            // from it. Edit and initialize update the existing record without checking a result.
            Shop shop = new Shop();
            if (GetActionType() == ActionType.Add)
            {
                int shopId = shop.Add(ShopInfo);
                // -1 means the add failed. The dialog stays open and no QR export or waybill
                // update runs, and the blacklist is not written.
                if (shopId == -1)
                {
                    MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(295906), "订单选填系统", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                ShopInfo.ShopId = shopId;
            }
            else
            {
                shop.Update(ShopInfo);
            }

            #region 黑名单保存
            // Only a changed blacklist text is written. The flags are reset, the whole text is
            // stored under the key InitializeView read, and a non-empty text is then registered
            // entry by entry on a background thread so the dialog does not wait.
            if (_originalBlackBuyers != BlackBuyers)
            {
                StartupHelper.ResetShopFlags(ShopInfo);
                //保存黑名单数据
                AppConfigHelper.SetConfigValue(String.Concat(ShopInfo.ShopId, StartupHelper.ConfigFileName), BlackBuyers, ShopInfo);
                if (BlackBuyers.Length > 0)
                {
                    Thread saveBlackBuyers = new Thread(SaveBlackBuyers);
                    // A background thread does not keep the process alive, so exiting the
                    // application can cut registration short.
                    saveBlackBuyers.IsBackground = true;
                    saveBlackBuyers.Start();
                }
            }
            #endregion

            // Export runs when either URL is set and prefers QRCodeUrl; for example, an empty
            // QRCodeUrl with a set ShopUrl exports ShopUrl. A failed export returns with the
            // dialog still open, although the shop and blacklist are already saved.
            if (!(String.IsNullOrEmpty(ShopInfo.QRCodeUrl) && String.IsNullOrEmpty(ShopInfo.ShopUrl)))
            {
                var qrCodeUrl = String.IsNullOrEmpty(ShopInfo.QRCodeUrl) ? ShopInfo.ShopUrl : ShopInfo.QRCodeUrl;
                if (!QrCodeExporter.TryExportQrCode(qrCodeUrl, ShopInfo))
                {
                    return;
                }
            }

            // The waybill image is fetched during save only when it is not yet on disk. UpdateMa
            // returns quietly for shops whose IsTaoBao is false, and its failures do not stop the
            // dialog from closing.
            var qrCodeFile = Path.Combine(ShopLoader.ResolveShopDirectory(ShopInfo.ShopType, ShopInfo.ShopIdent), ResourceLookup.GetString2(295634));
            if (!File.Exists(qrCodeFile))
            {
                UpdateMa();
            }
            // DialogResult is set before the base call closes the window, so the caller sees true.
            window.DialogResult = true;
            base.SaveCommandExecute(window);//call close
        }

        void UpdateMaCommandExecute()
        {
            UpdateMa();
        }

        #region 打开接入地址
        void SetURL()
        {
            // The resource-named target is handed to ShellLauncher, and its result is not checked.
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(295928));
        }
        #endregion
    }
}
