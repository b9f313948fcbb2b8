/*
 * Runs the shop-binding login dialog. Init makes a random authorization code and stores it as the
 * sync session key. It then builds a request URL carrying that code and the active account id as
 * Base64-encoded JSON. GetAuthCode opens that URL in an outside process and CopyAuthCode puts it
 * on the clipboard, so Init has to run before either. Login then fetches session data for the
 * stored key and decodes the seller. DialogLogin updates an existing shop record or adds a new
 * one, then closes the caller's window with a true result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using log4net;
using System.Reflection;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Zenmetra.Views;
using App.ProcessLauncher;
using LoginSupport;
using Serialization;
using Dialogs;
using Clock;
using UserHelpers;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model behind the login window; the window passed to LoginCommand is the one closed on
    /// success.
    /// </summary>
    public class LoginZhe800ViewModel : ZenmetraViewModel
    {

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static and shared by all instances; Init places it where the host part of the request
        /// URL goes.
        /// </summary>
        private static string AppKey;
        private const string MessageCaption = "提示";
        /// <summary>
        /// Request URL built by Init and read by both GetAuthCode and CopyAuthCode.
        /// </summary>
        private string _url;
        private string openContent;
        /// <summary>
        /// 开启聊天对话是否可用
        /// </summary>
        private bool enabledOpen;

        /// <summary>
        /// 获取授权码命令
        /// </summary>
        private DelegateCommand getAuthCodeCommand;
        /// <summary>
        /// 复制授权码命令
        /// </summary>
        private DelegateCommand copyAuthCodeCommand;
        /// <summary>
        /// 登录命令
        /// </summary>
        private DelegateCommand<Window> loginCommand;


        /// <summary>
        /// 登录信息
        /// </summary>
        private LoginInfo loginInfo;

        /// <summary>
        /// 获取授权码命令
        /// </summary>
        public DelegateCommand GetAuthCodeCommand
        {
            get
            {
                return this.getAuthCodeCommand;
            }
            set
            {
                this.getAuthCodeCommand = value;
            }
        }


        /// <summary>
        /// 复制授权码命令
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand
        {
            get
            {
                return this.copyAuthCodeCommand;
            }
            set
            {
                this.copyAuthCodeCommand = value;
            }
        }
        /// <summary>
        /// 登录命令
        /// </summary>
        public DelegateCommand<Window> LoginCommand
        {
            get
            {
                return this.loginCommand;
            }
            set
            {
                this.loginCommand = value;
            }
        }
        
        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo LoginInfo
        {
            get
            {
                return this.loginInfo;
            }
            set
            {
                this.loginInfo = value;
            }
        }

        /// <summary>
        /// 当前店铺类型
        /// </summary>
        private string shopType;

        /// <summary>
        /// 当前店铺类型
        /// </summary>
        public string ShopType
        {
            get
            {
                return this.shopType;
            }
            set
            {
                this.shopType = value;
            }
        }

        /// <summary>
        /// 卖家nick
        /// </summary>
        private string sellerNick;



        /// <summary>
        /// 卖家nick
        /// </summary>
        public string SellerNick
        {
            get
            {
                return this.sellerNick;
            }
            set
            {
                this.sellerNick = value;
            }
        }

        /// <summary>
        /// 开启聊天提示文字
        /// </summary>
        public string OpenContent
        {
            get
            {
                return this.openContent;
            }

            set
            {
                // Notifies only on a real change, so setting the same text again causes no extra
                // binding update.
                if (this.openContent != value)
                {
                    this.openContent = value;
                    this.RaisePropertyChanged("OpenContent");
                }
            }
        }
        /// <summary>
        /// 开启聊天对话是否可用
        /// </summary>
        public bool IsEnabledOpen
        {
            get
            {
                return this.enabledOpen;
            }

            set
            {
                if (this.enabledOpen != value)
                {
                    this.enabledOpen = value;
                    this.RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }
  
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // The "N" format gives 32 hex digits with no hyphens or braces.
            string authorizeCode = Guid.NewGuid().ToString("N");
            // Stored as the session key so that Login can later query the server with this same
            // code.
            SyncSession.SetSessionKey(authorizeCode);
            var param = new CodeAccountPair<string, long>(authorizeCode, SyncSession.GetActiveAccount().AccountId);

            string json = JsonConvert.SerializeObject(param);
            // Base64 here is a reversible encoding of the JSON, not a hash or signature; anyone
            // can decode the pair from the URL.
            var sign = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
            _url = string.Format("http://{0}/api/Authorize/Requery?v={1}", AppKey, sign);
        }
        /// <summary>
        /// 获取授权码
        /// </summary>
        private void GetAuthCode()
        {
            // The notice is shown before the launch is tried, so it appears even if the process
            // fails to start.
            MessageBoxHelper.ShowCaptionMessage("正在获取授权信息，请稍后...", MessageCaption);
            // Only a successful launch disables the open action; the failure paths in Login turn
            // it back on.
            if (ShellLauncher.TryStartProcess(_url))
            {
                this.IsEnabledOpen = false;
                this.OpenContent = "获取授权";
            }
        }
        /// <summary>
        /// 复制授权码
        /// </summary>
        private void CopyAuthCode()
        {
            // An empty URL leaves the clipboard untouched and shows no message.
            if (_url.Length <= 0)
                return;
            // The clipboard can be held by another process, which makes SetText throw. The call is
            // retried up to 10 times, 100 ms apart, so it waits about one second at most. After
            // ten failures it stops without any message.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage("复制授权码成功", MessageCaption);
                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void Login(Window o)
        {
            // A null key means no authorization code has been made yet in this session.
            if (SyncSession.GetSessionKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage("当前请求绑定店铺.", MessageCaption);
                return;
            }
            // The server is asked for the session tied to the code that Init stored.
            var result = ApiRequestService.SendTextRequest(SyncSession.GetSessionKey());
            // On failure the open action is re-enabled with its label reset, and the server code
            // and message are logged and shown.
            if (!result.result)
            {
                IsEnabledOpen = true;
                OpenContent = "开启聊天权限";
                log.Error(string.Format("获取会话信息失败:{0},{1}", result.code, result.msg));
                MessageBoxHelper.ShowCaptionMessage(result.code + ":" + result.msg, "获取会话信息失败,请联系系统管理员");
                return;
            }
            // A successful reply with blank data is treated as a failure too, with the same reset
            // of the open action.
            if (string.IsNullOrWhiteSpace(result.data))
            {
                MessageBoxHelper.ShowMessage("获取会话信息失败,请联系系统管理员", MessageCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "开启聊天权限";
                return;
            }
            // Decodes the payload into the seller's nick, access token and session id, which are
            // used below.
            var user = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
            SellerNick = user.SellerNick;
            // Goes on only when there is no saved login or the seller is the same shop as the
            // saved one. A different nick is reported as a wrong code.
            if (this.LoginInfo == null || SellerNick == this.LoginInfo.ShopIdent)
            {
                DialogLogin(o, user.AccessToken, user.SessionId);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该账号输入的授权码错误，请检查后重试", MessageCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "开启聊天权限";
            }
        }

        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="o"></param>
        /// <param name="accessToken"></param>
        /// <param name="SessionId"></param>
        private void DialogLogin(Window o, string accessToken, long SessionId)
        {
            // An empty nick returns without closing the window.
            if (this.SellerNick.Length <= 0)
                return;
            // A saved login's shop type takes priority over the ShopType property.
            string shopType = this.LoginInfo == null ? this.ShopType : this.LoginInfo.ShopType;
            ShopLoader.ResolveShopDirectory(shopType, this.SellerNick);
            var shopService = new Shop();
            var shopInfo = shopService.GetBy(shopType, this.SellerNick);
            // An existing, non-deleted shop gets a new session id and refresh time, which are
            // written back before LoginInfo is updated.
            if (shopInfo != null && !shopInfo.IsDeleted)
            {
                if (this.LoginInfo == null)
                    this.LoginInfo = ShopLoader.LoadShopCollection()[shopInfo.ShopType, shopInfo.ShopIdent];
                shopInfo.SessionId = SessionId;
                shopInfo.RefreshTime = DateTime.Now;
                shopService.Update(shopInfo);
                if (this.LoginInfo != null)
                {
                    this.LoginInfo.ApiLicence = shopInfo.ApiLicence;
                    this.LoginInfo.RefreshTime = shopInfo.RefreshTime;
                }
                else
                {
                    this.LoginInfo = new LoginInfo(shopInfo);
                }
                this.LoginInfo.SessionKey = accessToken;
                this.LoginInfo.SessionId = SessionId;
            }
            else
            {
                // A missing or deleted shop is added as a new record. It is built from the deleted
                // record if one exists, otherwise from the shop type and nick alone, and Add
                // returns its id.
                LoginInfo info;
                if (shopInfo != null)
                {
                    info = new LoginInfo(shopInfo);
                }
                else
                {
                    info = new LoginInfo();
                    info.ShopType = shopType;
                    info.ShopIdent = this.SellerNick;
                }
                // Marked as the current login before the session values and id are set on the same
                // object.
                ShopLoader.SetCurrentLogin(info);
                info.SessionKey = accessToken;
                info.SessionId = SessionId;
                info.ShopId = shopService.Add(info);
                this.LoginInfo = info;
                // Opens the shop editor in Initialize mode, centered on screen, so the new shop
                // can be completed.
                ShopEdit window = new ShopEdit(ActionType.Initialize, info);
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? b = window.ShowDialog();
                // A null or false dialog result keeps the info built above as LoginInfo.
                if (b.GetValueOrDefault())//新增店铺OK
                {
                    // After a confirmed edit the record is reloaded from the store, and only the
                    // session key is carried over to it.
                    this.LoginInfo = new LoginInfo(shopService.GetBy(info.ShopType, info.ShopIdent));
                    this.LoginInfo.SessionKey = info.SessionKey;
                }
            }
            // Both branches end here, handing a true result back to whoever opened the window.
            o.DialogResult = true;
            o.Close();
        }

        /// <summary>
        /// Opens a fixed help page in an outside process; whether the launch worked is ignored.
        /// </summary>
        private void ViewGetSessionUrl()
        {
            ShellLauncher.TryStartProcess("http://203.0.113.25/wap/common/qnhelp.html");
        }
    }
}
