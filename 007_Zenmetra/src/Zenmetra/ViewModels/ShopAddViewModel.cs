/*
 * Backs a dialog for adding shops of several platforms and for managing a cloud-service login. The
 * constructor binds each command to a private handler. Most handlers close ViewWindow and hand off
 * to a platform login flow, while the matrix and Mgj handlers first refuse a second shop of the
 * same type. The constructor and the login handler read two config entries, an account JSON and a
 * compressed JSON expiry record, to set OverdueTime and to decide which of two buttons is visible;
 * every path keeps those two visibilities opposite. The cancel handler deletes the entries and
 * resets the layout, and okOpenUrl maps a command parameter through a lazily built table to a
 * link.
 */
namespace Zenmetra.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using Zenmetra.Models;
    using Zenmetra.Services;
    using Zenmetra.Utility;
    using log4net;
    using Zenmetra.Services.YouZan;
    using Zenmetra.ViewModels.Models;
    using Newtonsoft.Json;
    using Zenmetra.Views;

    /// <summary>
    /// ViewModelBase supplies RaisePropertyChanged, which the three bindable properties below call.
    /// </summary>
    public class ShopAddViewModel : DevExpress.Mvvm.ViewModelBase
    {
        /// <summary>
        /// 〈ZenmetraApi服务云启动按钮是否可见〉。
        /// </summary>
        private Visibility _yunQiButtonVisibility;

        /// <summary>
        /// 〈ZenmetraApi登录按钮是否可见〉。
        /// </summary>
        private Visibility _yunQiLoginButtonVisibility;

        /// <summary>
        /// 〈云平台过期时间〉。
        /// </summary>
        private string _overdueTime;

        /// <summary>
        /// 〈记录日志〉。
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps link keys to case numbers for okOpenUrl; it stays null until GetUrlTypes first runs
        /// and is then shared by every instance.
        /// </summary>
        private static Dictionary<string, int> _urlTypes;

        /// <summary>
        /// 添加京东店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopJdCommand { get; set; }

        /// <summary>
        /// 添加淘宝店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopTbCommand { get; set; }

        /// <summary>
        /// 添加淘宝见面店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopTbGxCommand { get; set; }

        /// <summary>
        /// 添加折800店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopZhe800Command { get; set; }

        /// <summary>
        /// 添加蘑菇街类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopMgjCommand { get; set; }

        /// <summary>
        /// 添加矩阵店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<string> AddMatrixShopCommand { get; set; }

        /// <summary>
        /// 添加1688店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShop1688Command { get; set; }

        /// <summary>
        /// 添加有赞店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopYzCommand { get; set; }

        /// <summary>
        /// 添加小店店铺类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopXiaoDianCommand { get; set; }

        /// <summary>
        /// 添加菜鸟类
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand AddShopCaiNiaoCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand<string> AddYLShopCommand { get; set; }

        /// <summary>
        /// 打开指定网页
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<string> OpenUrlCommand { get; set; }

        /// <summary>
        /// ZenmetraApi服务云取消命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand CancelYunQiCommand { get; set; }

        /// <summary>
        /// ZenmetraApi服务云登陆命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand LoginYunQiCommand { get; set; }

        /// <summary>
        /// The owner must assign this before any add command runs, because the handlers call Close
        /// on it directly and a null value would throw NullReferenceException.
        /// </summary>
        public Window ViewWindow { get; set; }

        /// <summary>
        /// This setter, the other visibility setter and OverdueTime raise PropertyChanged only when
        /// the value actually changes, so assigning the same value again leaves bindings untouched.
        /// </summary>
        public Visibility YunQiButtonVisibility
        {
            get
            {
                return this._yunQiButtonVisibility;
            }

            set
            {
                if (this._yunQiButtonVisibility != value)
                {
                    this._yunQiButtonVisibility = value;
                    this.RaisePropertyChanged("YunQiButtonVisibility");
                }
            }
        }

        public Visibility YunQiLoginButtonVisibility
        {
            get
            {
                return this._yunQiLoginButtonVisibility;
            }

            set
            {
                if (this._yunQiLoginButtonVisibility != value)
                {
                    this._yunQiLoginButtonVisibility = value;
                    this.RaisePropertyChanged("YunQiLoginButtonVisibility");
                }
            }
        }

        public string OverdueTime
        {
            get
            {
                return this._overdueTime;
            }

            set
            {
                if (this._overdueTime != value)
                {
                    this._overdueTime = value;
                    this.RaisePropertyChanged("OverdueTime");
                }
            }
        }

        /// <summary>
        /// All commands are created before any config is read, so they exist even when a later step
        /// throws into the catch.
        /// </summary>
        public ShopAddViewModel()
        {
            try
            {
                this.AddShopJdCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopJd));

                this.AddShopTbCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopTb));

                this.AddShopTbGxCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopTbGx));

                this.AddShopZhe800Command = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopZhe800));

                this.AddShopMgjCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopMgj));

                this.AddMatrixShopCommand = new DevExpress.Mvvm.DelegateCommand<string>(new Action<string>(this.okAddMatrixShop));

                this.AddShop1688Command = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShop1688));

                this.AddShopYzCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopYz));

                this.AddShopXiaoDianCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopXiaoDian));

                this.AddShopCaiNiaoCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okAddShopCaiNiao));

                this.CancelYunQiCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okCancelYunQi));

                this.AddYLShopCommand = new DevExpress.Mvvm.DelegateCommand<string>(new Action<string>(this.okAddYLShop));

                this.OpenUrlCommand = new DevExpress.Mvvm.DelegateCommand<string>(new Action<string>(this.okOpenUrl));

                this.LoginYunQiCommand = new DevExpress.Mvvm.DelegateCommand(new Action(this.okLoginYunQi));

                // The account key read here and the expiry key read below are both deleted by
                // okCancelYunQi, and okLoginYunQi reads the expiry key again, so the ids must stay
                // in step across these methods.
                string jsonZenmetraAccount = global::ConfigAccess.AppConfigHelper.ReadConfigValue(LookupText(197658));
                string jsonOverdue = global::ConfigAccess.AppConfigHelper.ReadConfigValue(LookupText(185474));
                MatrixBeOverdueModel matrixBeOverdueModel = null;
                AccountNode accountDetail;
                // The stored expiry text is decompressed with StringUnZip before deserialization;
                // when it decodes to null or has no data, OverdueTime keeps its initial null
                // instead of becoming empty.
                if (!string.IsNullOrWhiteSpace(jsonOverdue))
                {
                    jsonOverdue = jsonOverdue.Trim();
                    matrixBeOverdueModel = JsonConvert.DeserializeObject<MatrixBeOverdueModel>(UtilHelper.StringUnZip(jsonOverdue));

                    if (matrixBeOverdueModel != null && matrixBeOverdueModel.data != null)
                    {
                        // DateTime.Parse throws on a date it cannot read, which lands in the catch
                        // and shows the login button even when an account entry exists;
                        // okLoginYunQi uses TryParse at this step instead.
                        OverdueTime = string.Format("您已开通服务云服务，服务到期时间为{0}", DateTime.Parse(matrixBeOverdueModel.data.service_end_time));
                    }
                }
                else
                {
                    OverdueTime = "";
                }


                // A missing account entry means logged out, so the login button is shown and the
                // method ends. This check is IsNullOrEmpty, unlike IsNullOrWhiteSpace for the
                // expiry entry, so whitespace-only text goes on to deserialization.
                if (string.IsNullOrEmpty(jsonZenmetraAccount))
                {
                    YunQiLoginButtonVisibility = Visibility.Visible;
                    YunQiButtonVisibility = Visibility.Collapsed;
                    return;
                }

                accountDetail = JsonConvert.DeserializeObject<AccountNode>(jsonZenmetraAccount);
                // A JSON text of null deserializes to a null AccountNode and is treated like a
                // missing entry.
                YunQiButtonVisibility = accountDetail == null ? Visibility.Collapsed : Visibility.Visible;
                YunQiLoginButtonVisibility = accountDetail == null ? Visibility.Visible : Visibility.Collapsed;


            }
            catch (Exception ex)
            {
                // Any failure above, such as unreadable JSON or failed decompression, falls back
                // to the logged-out layout; OverdueTime keeps whatever was set before the failure.
                YunQiButtonVisibility = Visibility.Collapsed;
                YunQiLoginButtonVisibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Every config key, message and link in this class is fetched through this lookup by
        /// numeric id.
        /// </summary>
        private static string LookupText(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Builds the table only on the first call and returns the cached one afterwards. The
        /// collection initializer adds entries with Dictionary.Add, so two ids that resolve to the
        /// same text throw ArgumentException, and _urlTypes then stays null for the next call.
        /// </summary>
        private static Dictionary<string, int> GetUrlTypes()
        {
            if (_urlTypes == null)
            {
                // Twelve keys map to 0 through 11. The text of 130740 is also what okAddShopTbGx
                // passes, and 198966 is the shop type okAddShopMgj checks.
                _urlTypes = new Dictionary<string, int>(12)
                {
                    { LookupText(92730), 0 },
                    { LookupText(130740), 1 },
                    { LookupText(92722), 2 },
                    { LookupText(190180), 3 },
                    { LookupText(106276), 4 },
                    { LookupText(86934), 5 },
                    { LookupText(198966), 6 },
                    { LookupText(199036), 7 },
                    { LookupText(243736), 8 },
                    { LookupText(199172), 9 },
                    { LookupText(199098), 10 },
                    { LookupText(149688), 11 },
                };
            }

            return _urlTypes;
        }

        /// <summary>
        /// 打开添加京东店铺
        /// </summary>
        private void okAddShopJd()
        {
            // The dialog closes before the platform login starts; the Tb, TbGx, XiaoDian, Yz,
            // Zhe800, 1688 and CaiNiao handlers follow the same close-then-hand-off order.
            this.ViewWindow.Close();
            global::AppConfigProvider.JdAuthHelper.LoginJd();
        }

        /// <summary>
        /// Shows the cloud login dialog. Unless it was cancelled, switches to the logged-in layout
        /// and refreshes OverdueTime from the expiry entry.
        /// </summary>
        private void okLoginYunQi()
        {
            try
            {
                LoginCloud loginCloud = new LoginCloud();
                bool? resultFlag = loginCloud.ShowDialog();
                // Only an explicit false stops here; a null dialog result is handled like success.
                if (resultFlag == false)
                {
                    return;
                }

                YunQiButtonVisibility = Visibility.Visible;
                YunQiLoginButtonVisibility = Visibility.Collapsed;

                // Reads the expiry key 185474, the same compressed record the constructor decodes
                // into jsonOverdue.
                string jsonZenmetraAccount = global::ConfigAccess.AppConfigHelper.ReadConfigValue(LookupText(185474));
                MatrixBeOverdueModel matrixBeOverdueModel = null;
                if (!string.IsNullOrWhiteSpace(jsonZenmetraAccount))
                {
                    jsonZenmetraAccount = jsonZenmetraAccount.Trim();
                    matrixBeOverdueModel = JsonConvert.DeserializeObject<MatrixBeOverdueModel>(UtilHelper.StringUnZip(jsonZenmetraAccount));

                    // A date that does not parse leaves OverdueTime as it was.
                    DateTime serviceEndTime;
                    if (matrixBeOverdueModel != null && matrixBeOverdueModel.data != null
                        && DateTime.TryParse(matrixBeOverdueModel.data.service_end_time, out serviceEndTime))
                    {
                        OverdueTime = string.Format("您已开通服务云服务，服务到期时间为{0}", serviceEndTime);
                    }
                }
                else
                {
                    OverdueTime = "";
                }
            }
            catch(Exception ex)
            {
                // Writes the exception to the console and rethrows it to the command's caller,
                // whereas the constructor and okCancelYunQi absorb their failures.
                Console.WriteLine(ex);
                throw;
            }
        }

        private void okCancelYunQi()
        {
            try
            {
                // Any answer other than Yes cancels, including closing the box.
                bool isNot = global::Dialogs.MessageBoxHelper.ShowMessage(LookupText(243590), LookupText(243646), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes;
                if (isNot)
                {
                    return;
                }

                // The && chain deletes in order and stops at the first DeleteConfig that returns
                // false, leaving later entries in place; in that case no message appears and the
                // layout is unchanged.
                bool deleted = global::ConfigAccess.AppConfigHelper.DeleteConfig(LookupText(197658))
                    && global::ConfigAccess.AppConfigHelper.DeleteConfig(LookupText(107880))
                    && global::ConfigAccess.AppConfigHelper.DeleteConfig(LookupText(185474));
                if (!deleted)
                {
                    return;
                }

                global::Dialogs.MessageBoxHelper.ShowMessage(LookupText(243658));
                YunQiButtonVisibility = Visibility.Collapsed;
                YunQiLoginButtonVisibility = Visibility.Visible;
                OverdueTime = "";
            }
            catch (Exception ex)
            {
                // The exception is logged through the resource format string and not rethrown, so
                // the dialog keeps its previous layout.
                log.ErrorFormat(LookupText(243672), ex);
            }
        }

        private void okAddYLShop(string logType)
        {
            // The add dialog closes before LoginYL opens, so cancelling LoginYL does not return
            // the user to it.
            this.ViewWindow.Close();
            LoginYL msgYL;
            bool? clickresult;
            bool isNotYL;
            msgYL = new LoginYL();
            clickresult = msgYL.ShowDialog();

            // Only a result of exactly true counts; false and null both return without a message.
            isNotYL = !(clickresult.HasValue && clickresult.Value == true);
            if (isNotYL)
            {
                return;
            }

            global::Dialogs.MessageBoxHelper.ShowMessage(LookupText(243576));
        }

        private void okOpenUrl(string url)
        {
            string purl="";
            LoginCloud loginCloud;
            int type;
            bool? resultFlag;

            // A null url, or one missing from the table, skips the switch and reaches the launcher
            // with purl still empty. Key 11 is in the table but has no case, so it behaves the
            // same way.
            if (url != null && GetUrlTypes().TryGetValue(url, out type))
            {
                switch (type)
                {
                    // Example: a url whose text matches id 130740 maps to 1 and opens the same
                    // link as cases 0 and 3.
                    case 0:
                    case 1:
                    case 3:
                        purl = LookupText(243754);
                        break;
                    case 2:
                        purl = LookupText(243982);
                        break;
                    case 4:
                        purl = LookupText(244042);
                        break;
                    case 5:
                        purl = LookupText(244130);
                        break;
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // Cases 6 to 10 share a default link; when no account node is cached, that
                        // link opens unchanged.
                        purl = LookupText(244334);
                        if (global::Clock.SyncSession.LoadCachedAccountNode() != null)
                        {
                            // When already logged in, a message is shown and nothing is opened.
                            if (global::ApiClientSupport.AuthClient.IsLoggedIn())
                            {
                                global::Dialogs.MessageBoxHelper.ShowMessage(LookupText(244514));
                                return;
                            }

                            // When not logged in, a successful cloud login replaces the default
                            // link with the alternate one; a false or null result returns without
                            // opening anything.
                            loginCloud = new LoginCloud();
                            resultFlag = loginCloud.ShowDialog();
                            if (!(resultFlag.HasValue && resultFlag.Value))
                            {
                                return;
                            }

                            purl = LookupText(244444);
                        }

                        break;
                }
            }

            global::App.ProcessLauncher.ShellLauncher.TryStartProcess(purl);
        }

        /// <summary>
        /// 打开添加自有的淘宝店铺
        /// </summary>
        private void okAddShopTb()
        {
            this.ViewWindow.Close();
            TBShopReptile.LoginTaoBao();
        }

        /// <summary>
        /// 打开添加小店店铺
        /// </summary>
        private void okAddShopXiaoDian()
        {
            this.ViewWindow.Close();
            global::ShopLogin.LoginFlow.PromptLogin();
        }

        /// <summary>
        /// 打开添加有赞的店铺
        /// </summary>
        private void okAddShopYz()
        {
            this.ViewWindow.Close();
            YZApi.StartLogin();
        }

        /// <summary>
        /// 打开添加淘宝见面的店铺
        /// </summary>
        private void okAddShopTbGx()
        {
            this.ViewWindow.Close();

            TBShopReptile.LoginTaoBao(LookupText(130740));

        }

        /// <summary>
        /// 打开添加自有的蘑菇街店铺
        /// </summary>
        private void okAddShopMgj()
        {
            // Unlike the other add handlers, this one requires a cloud login and keeps the dialog
            // open until both checks pass. The login dialog stops the flow only on an explicit
            // false.
            bool isLogin = global::ApiClientSupport.AuthClient.IsLoggedIn();
            if (!isLogin)
            {
                LoginCloud loginCloud = new LoginCloud();
                if (loginCloud.ShowDialog() == false)
                {
                    return;
                }
            }

            // Only one shop of this type is allowed. Any existing entry shows a message that names
            // the type through ShopType2Cn and leaves the dialog open.
            List<LoginInfo> loginInfo = global::LoginSupport.ShopLoader.LoadShopCollection().GetList(LookupText(198966));
            if (loginInfo.Count > 0)
            {
                global::Dialogs.MessageBoxHelper.ShowMessage(string.Format(LookupText(244560), ShopTypeInfo.ShopType2Cn(LookupText(198966))));
                return;
            }

            this.ViewWindow.Close();
            global::MgjLogin.LoginFlow.PromptLogin();
        }

        /// <summary>
        /// 打开添加自有的折800店铺
        /// </summary>
        private void okAddShopZhe800()
        {
            this.ViewWindow.Close();
            global::Zhe800Shops.Zhe800Gateway.BindShop();
        }

        /// <summary>
        /// 打开添加自有的1688店铺
        /// </summary>
        private void okAddShop1688()
        {
            this.ViewWindow.Close();
            global::Zenmetra.ShopLogin.LoginFlow.TryLogin();
        }

        /// <summary>
        /// 打开添加自有的菜鸟物流绑定
        /// </summary>
        private void okAddShopCaiNiao()
        {
            this.ViewWindow.Close();
            global::CainiaoLogin.LoginFlow.PromptLogin();
        }

        /// <summary>
        /// 添加矩阵店铺
        /// </summary>
        private void okAddMatrixShop(string logType)
        {
            List<LoginInfo> loginInfo;
            bool isNot;

            // The type whose text matches id 97192 skips the existing-shop check and always goes
            // on to login. Any other type is refused when the loaded collection already holds a
            // shop of it. Example: two existing shops give Count 2, so isNot is false, the message
            // is shown and the window stays open. A null logType throws NullReferenceException
            // from Equals.
            isNot = logType.Equals(LookupText(97192));
            if (!isNot)
            {
                loginInfo = global::LoginSupport.ShopLoader.LoadShopCollection().GetList(logType);
                isNot = loginInfo.Count <= 0;
            }

            if (isNot == false)
            {
                string shopName = ShopTypeInfo.ShopType2Cn(logType);
                global::Dialogs.MessageBoxHelper.ShowMessage(string.Format("非常抱歉，在{0}已经存在了，只能添加一个，如需添加多个请购买ZenmetraApi王牌版本。", shopName));
                return;
            }

            // The dialog closes only after the check passes, and ShowLogin then receives the same
            // logType string.
            this.ViewWindow.Close();
            global::ApiClientSupport.AuthClient.ShowLogin(logType);
        }
    }
}
