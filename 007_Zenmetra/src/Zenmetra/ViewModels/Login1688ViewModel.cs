using System;
using System.Windows;
using DevExpress.Mvvm;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services._1688;
using Zenmetra.Utility;
using Zenmetra.Views;
using App.ProcessLauncher;
using Dialogs;
using LoginSupport;
using Persistence;
using Serialization;
using TradeSync4;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 1688 shop authorisation, in the steps of the other auth-link logins (LoginYouZanViewModel):
    /// the link comes from AliApiService.GetLoginUrl, carrying the state that GetTokens is then
    /// asked with; the seller session it returns adds or refreshes the shop.
    /// </summary>
    public class Login1688ViewModel : ZenmetraViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(Login1688ViewModel));
        private string _url;
        private string _openContent;
        private Visibility _bindingVisibility = Visibility.Collapsed;
        private Visibility _unBindingVisibility = Visibility.Visible;
        private bool _isEnabledOpen = true;

        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand BackAuthCodeCommand { get; set; }
        public DelegateCommand<Window> LoginCommand { get; set; }
        public DelegateCommand<Window> WindowCloseCommand { get; set; }
        public LoginInfo LoginInfo { get; set; }
        public string ShopType { get; set; }
        public string OpenContent { get { return _openContent; } set { if (_openContent != value) { _openContent = value; RaisePropertyChanged("OpenContent"); } } }
        public Visibility BindingVisibility { get { return _bindingVisibility; } set { if (_bindingVisibility != value) { _bindingVisibility = value; RaisePropertyChanged("BindingVisibility"); } } }
        public Visibility UnBindingVisibility { get { return _unBindingVisibility; } set { if (_unBindingVisibility != value) { _unBindingVisibility = value; RaisePropertyChanged("UnBindingVisibility"); } } }
        public bool IsEnabledOpen { get { return _isEnabledOpen; } set { if (_isEnabledOpen != value) { _isEnabledOpen = value; RaisePropertyChanged("IsEnabledOpen"); } } }

        public Login1688ViewModel(LoginInfo loginInfo, string shopType)
        {
            LoginInfo = loginInfo;
            ShopType = shopType;
            GetAuthCodeCommand = new DelegateCommand(GetAuthCode);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthCode);
            BackAuthCodeCommand = new DelegateCommand(BackAuthCode);
            LoginCommand = new DelegateCommand<Window>(Login);
            WindowCloseCommand = new DelegateCommand<Window>(CloseCommandExecute);
        }

        /// <summary>
        /// The state GetLoginUrl puts into the link, which GetTokens is asked with after the seller
        /// has authorised.
        /// </summary>
        private static string GetState()
        {
            return string.Format("{0}{1}", TradeSyncService.GetSessionKey().Substring(0, 16), StartupHelper.AssemblyVersion);
        }

        public void Init()
        {
            ApiResult<string> result = AliApiService.GetLoginUrl();
            if (!result.result || string.IsNullOrWhiteSpace(result.data))
            {
                MessageBoxHelper.ShowMessage(string.Format("登录出错:{0}", result.msg), "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            _url = PayloadDecoder.DeserializePayload<string>(result.data);
        }

        private void ShowBinding(bool binding)
        {
            BindingVisibility = binding ? Visibility.Visible : Visibility.Collapsed;
            UnBindingVisibility = binding ? Visibility.Collapsed : Visibility.Visible;
        }

        private void BackAuthCode()
        {
            ShowBinding(false);
        }

        private void GetAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录失败,地址错误", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (ShellLauncher.TryStartProcess(_url))
                ShowBinding(true);
        }

        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录失败,地址错误", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Clipboard.SetText(_url);
            ShowBinding(true);
        }

        private void Login(Window window)
        {
            ApiResult<string> result = AliApiService.GetTokens(GetState());
            if (!result.result || string.IsNullOrWhiteSpace(result.data))
            {
                OpenContent = "重新获取登录";
                _logger.Error(string.Concat("GetTokens error:", result.code, result.msg));
                MessageBoxHelper.ShowCaptionMessage(string.Concat(result.code, result.msg), "登录失败");
                return;
            }
            SellerSession session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
            if (session == null || string.IsNullOrWhiteSpace(session.SellerNick))
            {
                MessageBoxHelper.ShowCaptionMessage("获取卖家信息失败", "登录失败");
                return;
            }
            if (LoginInfo != null && session.SellerNick != LoginInfo.ShopIdent)
            {
                MessageBoxHelper.ShowMessage("授权店铺与当前店铺不一致", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            string shopType = LoginInfo == null ? ShopType : LoginInfo.ShopType;
            ShopLoader.ResolveShopDirectory(shopType, session.SellerNick);
            Shop shopBll = new Shop();
            ShopInfo shopInfo = shopBll.GetBy(shopType, session.SellerNick);
            if (shopInfo != null && !shopInfo.IsDeleted)
            {
                shopInfo.SellerId = session.UserId;
                shopInfo.SessionId = session.SessionId;
                shopInfo.RefreshTime = DateTime.Now;
                shopInfo.ApiLicence = Security.EncryptDES(session.AccessToken);
                shopBll.Update(shopInfo);
                if (LoginInfo == null)
                    LoginInfo = new LoginInfo(shopInfo);
                LoginInfo.ApiLicence = shopInfo.ApiLicence;
                LoginInfo.RefreshTime = shopInfo.RefreshTime;
                LoginInfo.SessionKey = session.AccessToken;
                LoginInfo.SessionId = session.SessionId;
                LoginInfo.SellerId = session.UserId;
            }
            else
            {
                LoginInfo loginInfo = shopInfo != null ? new LoginInfo(shopInfo) : new LoginInfo { ShopType = shopType, ShopIdent = session.SellerNick };
                ShopLoader.SetCurrentLogin(loginInfo);
                loginInfo.SessionKey = session.AccessToken;
                loginInfo.SellerId = session.UserId;
                loginInfo.RefreshTime = DateTime.Now;
                loginInfo.ApiLicence = Security.EncryptDES(session.AccessToken);
                loginInfo.SessionId = session.SessionId;
                loginInfo.ShopId = shopBll.Add(loginInfo);
                LoginInfo = loginInfo;
                ShopEdit shopEdit = new ShopEdit(ActionType.Initialize, loginInfo);
                shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (shopEdit.ShowDialog() == true)
                {
                    LoginInfo = new LoginInfo(shopBll.GetBy(loginInfo.ShopType, loginInfo.ShopIdent));
                    LoginInfo.SessionKey = loginInfo.SessionKey;
                }
            }
            window.DialogResult = true;
            window.Close();
        }
    }
}
