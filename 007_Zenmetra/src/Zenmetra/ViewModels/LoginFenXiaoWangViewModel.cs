/*
 * Binds a shop account from the distribution cloud platform and turns it into a local shop record
 * plus a login. The constructor wires the window-bound command and checks for a cached account
 * node. The command reads a compressed token from config, asking the user to sign in if it is
 * missing. It then calls two remote services keyed by the token's eid and passport_uid and parses
 * a shop id out of the returned session string. It then either creates a shop (followed by the
 * ShopEdit dialog) or refreshes an existing one, storing the outcome in loginInfo. Failures
 * surface through FenXiaoWangInfo, message boxes and the log.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using System.Reflection;
using log4net;
using ApiGateway;
using Clock;
using ConfigAccess;
using Dialogs;
using LoginSupport;
using PddServices;
using Serialization;

namespace Zenmetra.ViewModels
{
    public class LoginFenXiaoWangViewModel : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public LoginFenXiaoWangViewModel()
        {
            // The command receives the dialog window itself so it can set its DialogResult and
            // close it once binding succeeds.
            BindFXWCommand = new DelegateCommand<Window>(Execute_BindFXWCloudCommand);
            Execute_BindFXWCommand();
        }

        /// <summary>
        /// Holds the login produced by the last successful bind; in the existing-shop branch it is
        /// updated in place when already set, not replaced.
        /// </summary>
        public LoginInfo loginInfo { get; set; }
        public DelegateCommand<Window> BindFXWCommand { get; set; }
        private string fenXiaoWangInfo;
        public string FenXiaoWangInfo
        {
            get
            {

                return fenXiaoWangInfo;
            }
            set
            {
                // Change notification is raised only when the value actually differs, so
                // re-assigning the same message does not refresh bindings.
                if (fenXiaoWangInfo != value)
                {
                    fenXiaoWangInfo = value;
                    RaisePropertyChanged("FenXiaoWangInfo");
                }
            }
        }
        private bool bindFXWIsEnabled;
        public bool BindFXWIsEnabled
        {
            get
            {

                return bindFXWIsEnabled;
            }
            set
            {
                if (bindFXWIsEnabled != value)
                {
                    bindFXWIsEnabled = value;
                    RaisePropertyChanged("BindFXWIsEnabled");
                }
            }
        }
        /// <summary>
        /// Runs once from the constructor and prompts the user when SyncSession has no cached
        /// account node.
        /// </summary>
        private void Execute_BindFXWCommand()
        {
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                BindFXWIsEnabled = false;
                MessageBoxHelper.ShowMessage("请先绑定淘宝账号！");
            }
            BindFXWIsEnabled = true;
        }
        private void Execute_BindFXWCloudCommand(Window win)
        {
            // The progress window is closed explicitly before every message, early return or child
            // dialog, and again in finally.
            ProgressWindow pw = new ProgressWindow("正在绑定分销王，请耐心等待...");
            try
            {
                pw.Show();
                string token = AppConfigHelper.ReadConfigValue("OmniToken");
                // With no stored token the user is sent to LoginCloud; only an explicit false
                // result aborts, and afterwards the token is read again from config.
                if (string.IsNullOrEmpty(token))
                {
                    pw.Close();
                    MessageBoxHelper.ShowMessage("您还没有登录分销王云平台，请登录。");
                    LoginCloud lc = new LoginCloud();
                    if (lc.ShowDialog() == false)
                    {
                        return;
                    }
                    token = AppConfigHelper.ReadConfigValue("OmniToken");
                }
                // The config value is compressed JSON, so it is unzipped before being deserialized
                // into OmniToken.
                OmniToken tokenInfo = JsonConvert.DeserializeObject<OmniToken>(UtilHelper.StringUnZip(token));
                if (tokenInfo != null && !string.IsNullOrEmpty(tokenInfo.access_token) && !string.IsNullOrEmpty(tokenInfo.data.eid))
                {
                    // An eid shorter than 10 characters is treated as an unfinished account
                    // binding; the message goes to FenXiaoWangInfo rather than a message box.
                    if (tokenInfo.data.eid.Length < 10)
                    {
                        pw.Close();
                        FenXiaoWangInfo = "淘宝账号未成功绑定，请重新登录。";
                        return;
                    }
                    // long.Parse throws on a non-numeric eid or passport_uid, which falls through
                    // to the catch block's generic failure message.
                    var openShopResult = ZenmetraApiService.GetOrderRange(long.Parse(tokenInfo.data.eid), long.Parse(tokenInfo.data.passport_uid));
                    if (!openShopResult.result)
                    {
                        pw.Close();
                        log.Error(string.Format("获取账户信息失败：{0}", openShopResult.msg));
                        FenXiaoWangInfo = "获取账户信息失败：" + openShopResult.msg;
                        return;
                    }

                    // The decoded payload is the session string used for the rest of the bind;
                    // without the "nick_id," marker no shop id can be extracted.
                    string sessionKey = PayloadDecoder.DeserializePayload<string>(openShopResult.data);
                    if (!sessionKey.Contains("nick_id,"))
                    {
                        pw.Close();
                        log.Error(string.Format("获取登录令牌失败：{0}", sessionKey));
                        FenXiaoWangInfo = "获取登录令牌失败";
                        return;
                    }

                    //分销王云服务的店铺Id是string类型
                    string shopId = "";
                    // The shop id is the text between "nick_id," and the next "refresh_time:". For
                    // "finish,nick_id,abc123refresh_time:…", sIndex is 7, the id starts at 15, and
                    // rIndex is 21, giving Substring(15, 6) = "abc123". If the string does not
                    // start with "finish," or either marker is missing, shopId stays empty.
                    if (sessionKey.StartsWith("finish,"))
                    {
                        int sIndex = sessionKey.IndexOf("nick_id,", StringComparison.Ordinal);
                        if (sIndex > 0)
                        {
                            int rIndex = sessionKey.IndexOf("refresh_time:", sIndex + 1, StringComparison.Ordinal);
                            if (rIndex > 0)
                            {
                                shopId = sessionKey.Substring(sIndex + "nick_id,".Length, rIndex - sIndex - "nick_id,".Length);
                            }
                        }
                    }
                    // Together with shopType this prefixed ident is the key used to find the local
                    // shop record.
                    string shopIdent = "fxw_" + shopId;

                    //获取账号下的店铺
                    var shopListResult = ApiGateway.ApiRequests2.SendBasicRequest(sessionKey, long.Parse(tokenInfo.data.passport_uid));
                    if (!shopListResult.result)
                    {
                        pw.Close();
                        log.Error(string.Format("获取店铺信息失败：{0}", shopListResult.msg));
                        FenXiaoWangInfo = "获取店铺信息失败：" + shopListResult.msg;
                        return;
                    }

                    FXWShopInfoResult shopInfos = PayloadDecoder.DeserializePayload<FXWShopInfoResult>(shopListResult.data);
                    string rName = shopInfos.Info.Payload.store_name;
                    string shopType = "新分销王";
                    ShopLoader.ResolveShopDirectory(shopType, shopId);
                    Shop ss = new Shop();
                    var shop = ss.GetBy(shopType, shopIdent);
                    pw.Close();
                    // A missing shop gets a fresh LoginInfo, while a soft-deleted one is rebuilt
                    // from its old record; both are added as a new row whose id becomes ShopId.
                    if (shop == null || shop.IsDeleted)
                    {
                        LoginInfo newInfo;
                        if (shop == null)
                        {
                            newInfo = new LoginInfo
                            {
                                ShopType = shopType,
                                ShopIdent = shopIdent
                            };
                        }
                        else
                        {
                            newInfo = new LoginInfo(shop);
                        }
                        ShopLoader.SetCurrentLogin(newInfo);
                        newInfo.SessionKey = "";
                        newInfo.SellerId = 0L;
                        newInfo.RefreshTime = DateTime.Now;
                        newInfo.ApiLicence = Security.EncryptDES("");
                        newInfo.SessionId = long.Parse(tokenInfo.data.passport_uid);
                        newInfo.ShopName = rName ?? "";
                        newInfo.ShopUrl = sessionKey;
                        int result = ss.Add(newInfo);
                        newInfo.ShopId = result;
                        this.loginInfo = newInfo;
                        ShopEdit shopEdit = new ShopEdit(ActionType.Initialize, newInfo);
                        shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        // When ShopEdit is accepted, the saved record is reloaded to build
                        // loginInfo, keeping only SessionKey from newInfo.
                        if (shopEdit.ShowDialog() == true)
                        {
                            var ss2 = ss.GetBy(newInfo.ShopType, newInfo.ShopIdent);
                            this.loginInfo = new LoginInfo(ss2);
                            this.loginInfo.SessionKey = newInfo.SessionKey;
                        }
                    }
                    else
                    {
                        // For an active shop, the credentials are refreshed and persisted with
                        // Update, then mirrored onto loginInfo with the session string in ShopUrl
                        // and IsOnline set.
                        shop.SellerId = 0L;
                        shop.SessionId = long.Parse(tokenInfo.data.passport_uid);
                        shop.RefreshTime = DateTime.Now;
                        shop.ApiLicence = Security.EncryptDES("");
                        ss.Update(shop);
                        if (this.loginInfo == null)
                        {
                            loginInfo = new LoginInfo(shop);
                        }
                        this.loginInfo.ShopName = rName ?? "";
                        this.loginInfo.ShopUrl = sessionKey;
                        this.loginInfo.ApiLicence = shop.ApiLicence;
                        this.loginInfo.RefreshTime = shop.RefreshTime;
                        this.loginInfo.SessionKey = "";
                        this.loginInfo.SessionId = long.Parse(tokenInfo.data.passport_uid);
                        this.loginInfo.IsOnline = true;
                    }
                    // DialogResult true reports success to whoever opened the window with
                    // ShowDialog. This happens even if ShopEdit was cancelled.
                    win.DialogResult = true;
                    win.Close();
                }
                else
                {
                    // Reached when the token lacks an access_token or an eid.
                    MessageBoxHelper.ShowMessage("获取登录令牌失败：");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including parse failures and missing payload fields, ends with
                // this generic message and a log entry containing the full exception.
                MessageBoxHelper.ShowMessage("绑定分销王账号失败");
                log.ErrorFormat("绑定分销王账号失败。{0}", ex);
            }
            finally
            {
                // Guarantees the progress window is closed on every exit path, including the early
                // returns above.
                pw.Close();
            }
        }
    }
}
