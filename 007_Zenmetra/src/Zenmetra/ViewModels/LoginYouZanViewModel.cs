using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Threading;
using System.Windows;
using App.ProcessLauncher;
using Clock;
using Dialogs;
using LoginSupport;
using MachineCodeStore;
using PddServices;
using Persistence;
using Serialization;
using TradeSync4;

namespace Zenmetra.ViewModels
{
    public class LoginYouZanViewModel : ZenmetraViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string _url;
        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand BackAuthCodeCommand { get; set; }
        public DelegateCommand<Window> LoginCommand { get; set; }
        public DelegateCommand<Window> WindowCloseCommand { get; set; }

        public LoginInfo LoginInfo { get; set; }

        private string _openContent;
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                if (_openContent != value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        private Visibility _bindingVisibility = Visibility.Collapsed;
        public Visibility BindingVisibility
        {
            get { return _bindingVisibility; }
            set
            {
                if (_bindingVisibility != value)
                {
                    _bindingVisibility = value;
                    RaisePropertyChanged("BindingVisibility");
                }
            }
        }

        private Visibility _unBindingVisibility = Visibility.Collapsed;
        public Visibility UnBindingVisibility
        {
            get { return _unBindingVisibility; }
            set
            {
                if (_unBindingVisibility != value)
                {
                    _unBindingVisibility = value;
                    RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        private bool _isEnabledOpen;
        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if (_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        public string ShopType { get; set; }

        public string SellerNick { get; set; }

        private string SubUserNick { get; set; }

        private string ShopName;
        private ProgressWindow progressForm;

        public LoginYouZanViewModel(LoginInfo loginInfo, string shopType)
        {
            LoginInfo = loginInfo;
            ShopType = shopType;
            GetAuthCodeCommand = new DelegateCommand(GetAuthCode);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthCode);
            BackAuthCodeCommand = new DelegateCommand(BackAuthCode);
            LoginCommand = new DelegateCommand<Window>(Login);
            WindowCloseCommand = new DelegateCommand<Window>(CloseCommandExecute);
            IsEnabledOpen = true;
            BackAuthCode();
        }

        private void BackAuthCode()
        {
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;
            Title = UnBindingVisibility == Visibility.Visible ? "扫码登陆" : "授权淘宝登陆";
        }

        public void Init()
        {
            try
            {
                RegistryMachineCode.NewGuidString();
                ApiResult<string> result = ZenmetraApiService.GetLogisticsTrace(SyncSession.Token);
                if (!result.result)
                {
                    MessageBoxHelper.ShowMessage(string.Format("登录出错:{0}", result.msg), "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var taobaoLoginInfo = PayloadDecoder.DeserializePayload<TaobaoLoginInfo>(result.data);
                SyncSession.SetAppKey(Guid.NewGuid().ToString().ToLower());
                TopCallbackState callbackState = new TopCallbackState();
                callbackState.StateCode = SyncSession.GetAppKey();
                callbackState.AccountId = SyncSession.GetActiveAccount().AccountId;
                callbackState.UniquelyIdentified = string.Format("{0}{1}", TradeSyncService.GetSessionKey(), StartupHelper.AssemblyVersion);
                callbackState.AuthTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
                var toEncodingStr = Newtonsoft.Json.JsonConvert.SerializeObject(callbackState);
                var state = Convert.ToBase64String(Encoding.UTF8.GetBytes(toEncodingStr));
                try
                {
                    var decodedState = Newtonsoft.Json.JsonConvert.DeserializeObject<TopCallbackState>(Encoding.UTF8.GetString(Convert.FromBase64String(state)));
                    if (decodedState == null)
                    {
                        MessageBoxHelper.ShowMessage("连接服务器出错", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                catch (Exception e)
                {
                    MessageBoxHelper.ShowMessage("连接服务器出错", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    _logger.ErrorFormat("loginYouZanWindow_Loaded error:flag:{0}{1}{2}", toEncodingStr, state, e.Message);
                }
                _url = string.Format("{0}&state={1}", taobaoLoginInfo.LoginUrl, state);

                if (string.IsNullOrWhiteSpace(state))
                {
                    _logger.ErrorFormat("loginWindow_Loaded error:{0}", _url);
                    MessageBoxHelper.ShowMessage(string.Format("连接服务器出错{0}", _url), "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                GetAuthCodeCommand.Execute(null);
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("登录出错", ex);
            }
        }

        private void GetAuthCode()
        {
            string msg;
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录失败,地址错误", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (LoginInfo == null)
                msg = "请联系12300000000解绑。";
            else
                msg = string.Format("登录失败,复制{0}重试", LoginInfo.ShopName);
            MessageBoxHelper.ShowCaptionMessage(msg, "提示");

            if (!ShellLauncher.TryStartProcess(_url))
                return;
            BindingVisibility = Visibility.Visible;
            UnBindingVisibility = Visibility.Collapsed;
            Title = BindingVisibility == Visibility.Visible ? "授权淘宝登陆" : "扫码登陆";
        }

        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录失败,地址错误", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            for (var i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage("授权地址已复制", "提示");
                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    Title = BindingVisibility == Visibility.Visible ? "授权淘宝登陆" : "扫码登陆";

                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void Login(Window window)
        {
            if (SyncSession.GetAppKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage("请先获取授权链接", "提示");
                return;
            }
            IsEnabledOpen = false;
            progressForm = new ProgressWindow("正在获取信息...");

            progressForm.Show();
            ApiResult<string> result = ZenmetraApiService.GetItemImages(SyncSession.Token, SyncSession.GetAppKey());
            if (!result.result)
            {
                progressForm.Close();
                IsEnabledOpen = true;
                OpenContent = "重新获取登录";
                _logger.Error(string.Concat("GetSellerSession error:", result.code, result.msg));
                MessageBoxHelper.ShowCaptionMessage(string.Concat(result.code, result.msg), "登录失败");
                return;
            }
            var session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
            progressForm.Close();

            SellerNick = session.SellerNick;
            SubUserNick = session.SubTaobaoUserNick;
            if (LoginInfo != null && SellerNick != LoginInfo.ShopIdent)
            {
                MessageBoxHelper.ShowMessage("授权店铺与当前店铺不一致", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "重新获取登录";
                return;
            }
            try
            {
                AddLoginShop(window, session.Token, session.SessionId, session.ExpiresIn, session.UserId);
            }
            catch (Exception e)
            {
                _logger.InfoFormat("AddLoginShop error:{0}:{1}", SellerNick, e);
            }
        }

        private void AddLoginShop(Window window, string sessionKey, long sessionId, string expiresIn, long userId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SellerNick))
                {
                    MessageBoxHelper.ShowCaptionMessage("获取卖家信息失败", "登录失败");
                    return;
                }

                var shopType = LoginInfo == null ? ShopType : LoginInfo.ShopType;
                ShopLoader.ResolveShopDirectory(shopType, SellerNick);
                var shopBll = new Shop();
                ShopInfo shopInfo = shopBll.GetBy(shopType, SellerNick);

                if (shopInfo != null && !shopInfo.IsDeleted)
                {
                    shopInfo.SellerId = userId;
                    shopInfo.SellerIdV2 = userId;
                    shopInfo.SessionId = sessionId;
                    shopInfo.RefreshTime = DateTime.Now;
                    shopInfo.ApiLicence = Security.EncryptDES(sessionKey);
                    shopBll.Update(shopInfo);

                    if (LoginInfo == null)
                        LoginInfo = new LoginInfo(shopInfo);
                    LoginInfo.ApiLicence = shopInfo.ApiLicence;
                    LoginInfo.RefreshTime = shopInfo.RefreshTime;
                    LoginInfo.SessionKey = Security.AesEncryptHex(string.Format("{0}{1}", userId, SellerNick), sessionKey, SyncSession.Token);
                    LoginInfo.SessionId = sessionId;
                    LoginInfo.SellerId = userId;
                    LoginInfo.SellerIdV2 = userId;
                    LoginInfo.IsOnline = true;
                }
                else
                {
                    LoginInfo loginInfo;
                    if (shopInfo != null)
                    {
                        loginInfo = new LoginInfo(shopInfo);
                    }
                    else
                    {
                        loginInfo = new LoginInfo();
                        loginInfo.ShopType = this.ShopType;
                        loginInfo.ShopIdent = SellerNick;
                    }
                    ShopLoader.SetCurrentLogin(loginInfo);
                    loginInfo.ApiLicence = Security.EncryptDES(sessionKey);
                    loginInfo.SubTaobaoUserNick = SubUserNick;
                    loginInfo.ShopName = SubUserNick;
                    loginInfo.ExprieTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(DateTime.Parse(expiresIn));
                    loginInfo.SellerId = userId;
                    loginInfo.SellerIdV2 = userId;
                    loginInfo.SessionId = sessionId;
                    loginInfo.ShopId = shopBll.Add(loginInfo);
                    LoginInfo = loginInfo;

                    var shopEdit = new ShopEdit(ActionType.Initialize, loginInfo);
                    shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (shopEdit.ShowDialog() == true)
                    {
                        var savedShop = shopBll.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);
                        LoginInfo = new LoginInfo(savedShop);
                        LoginInfo.SessionKey = Security.AesEncryptHex(string.Format("{0}{1}", userId, SellerNick), sessionKey, SyncSession.Token);
                        LoginInfo.SellerId = userId;
                        LoginInfo.SellerIdV2 = userId;
                        LoginInfo.IsOnline = true;
                    }
                }

                window.DialogResult = true;
                window.Close();
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("AddLoginShop error:{0}", ex);
            }
        }
    }
}
