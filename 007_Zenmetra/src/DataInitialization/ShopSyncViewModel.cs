using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
using System.Data;
using MySql.Data.MySqlClient;
using System.Text.RegularExpressions;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Controller.PrintController;
using Zenmetra.Helper;
using Zenmetra.Views;
using System.ComponentModel;
using Microsoft.Win32;
namespace DataInitialization
{
    class ShopSyncViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static object registryProductPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE", "ProdName", "");
        static object dataRoot = (registryProductPath == null || String.IsNullOrEmpty(registryProductPath.ToString())) ? Zenmetra.Utility.SysConfig.DataRootPath : System.IO.Path.Combine(registryProductPath.ToString(), "CaiNiao");
        static object printDirectory = System.IO.Path.Combine(dataRoot.ToString(), "cngsprint");
        static object shopDal = new Zenmetra.DAL.Shop();
        readonly object worker;
        object tables;
        object dlyForms;
        object context;
        object _win;
        bool failed;
        object tableFiles;
        public object message;

        /// <summary>
        /// Made by the Init window: starts the start's work at once; on success it closes the window
        /// with a true result, on failure it shows the close button.
        /// </summary>
        internal ShopSyncViewModel(object win)
        {
            _win = win;
            tables = new ZenmetraTables();
            dlyForms = new Zenmetra.BLL.UserDlyForms();
            // The tables to check are the database's own; with no database OnDoWork reports it.
            tableFiles = string.IsNullOrEmpty(TestConnection()) ? ((ZenmetraTables)tables).GetBelrariaTables().ToArray() : new string[0];
            CloseVisibility = Visibility.Collapsed;
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += OnDoWork;
            backgroundWorker.ProgressChanged += OnProgressChanged;
            backgroundWorker.RunWorkerCompleted += OnWorkerCompleted;
            worker = backgroundWorker;
            backgroundWorker.RunWorkerAsync();
        }
        public System.Windows.Visibility CloseVisibility
        {
            get
            {
                return closeVisibility;
            }
            set
            {
                if (closeVisibility != value)
                {

                    closeVisibility = value;
                    RaisePropertyChanged("CloseVisibility");
                }
            }
        }
        System.Windows.Visibility closeVisibility;

        public int TestingItemsCount
        {
            get
            {
                return testingItemsCount;
            }
            set
            {
                if (testingItemsCount != value)
                {
                    testingItemsCount = value;
                    RaisePropertyChanged("TestingItemsCount");
                }
            }
        }
        int testingItemsCount;
        public double Value
        {
            get
            {
                return progressValue;
            }
            set
            {
                if (progressValue != value)
                {
                    progressValue = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        double progressValue;
        public string Msg
        {
            get
            {
                return (string)message;
            }
            set
            {
                if ((string)message != value)
                {
                    message = value;
                    RaisePropertyChanged("Msg");
                }
            }
        }

        private string TestConnection()
        {
            try
            {
                using (MySqlConnection mySqlConnection = new MySqlConnection(Zenmetra.DAL.DbAccess.BelrariaConnString))
                {
                    mySqlConnection.Open();
                }

                return "";
            }
            catch
            {
                return "连接数据库失败";
            }
        }

        private void OnWorkerCompleted(object c, RunWorkerCompletedEventArgs d)
        {
            if (failed)
            {
                CloseVisibility = Visibility.Visible;
                return;
            }
            ((Window)_win).DialogResult = true;
        }


        private void OnProgressChanged(object c, ProgressChangedEventArgs d)
        {
            Value = d.ProgressPercentage;
        }
        private static string ReadStoredValue(string c)
        {
            return (string)ConfigAccess.AppConfigHelper.ReadConfigValue(c);
        }
        private static void SetSessionValue(string c, string d)
        {
            ConfigAccess.AppConfigHelper.SaveConfig(c, d);
        }
        private static bool IsEmptyText(string c)
        {
            return string.IsNullOrEmpty(c);
        }
        private static string ComputeMd5(string c)
        {
            return Zenmetra.Utility.Security.GetMD5String(c);
        }
        private static string GetMachineKey()
        {
            return (string)TradeSync4.TradeSyncService.GetSessionKey();
        }
        private static string GetResourceString(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        private void OnDoWork(object c, DoWorkEventArgs d)
        {
            log.Info("Load db update sql");
            Msg = "开始初始化数据...";
            Task.Factory.StartNew(new Action(AnimateMessage));
            try
            {
                double v = 0;
                string msg = "";
                log.InfoFormat(GetResourceString(144366), Persistence.StartupHelper.AssemblyVersion);
                AccountSession.AccountSessionManager.ScheduleTokenRefresh();

                int p1 = 37;
                double p2 = 100d / 285;
                string templatesDir = Path.Combine(dataRoot.ToString(), "Templates");
                string addressDir = Path.Combine(dataRoot.ToString(), "Address");
                if (!Directory.Exists(templatesDir)) { Directory.CreateDirectory(templatesDir); }
                if (!Directory.Exists(addressDir)) { Directory.CreateDirectory(addressDir); }

                msg = TestConnection();
                if (!string.IsNullOrEmpty(msg))
                {
                    Msg = String.Format("连接数据库时出现异常,提示信息：{0}", msg);
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                Thread.Sleep(160);
                foreach (var tfile in (string[])tableFiles)
                {
                    msg = ((ZenmetraTables)tables).ConnectionTable(tfile);
                    if (Regex.IsMatch(msg, "数据库表信息更新成功") || Regex.IsMatch(msg, "数据库表已存在") || Regex.IsMatch(msg, "数据库表已创建"))
                    {
                        msg = (string)App.DataSeeding.DataSeeder.ImportDataFile(tfile);
                    }
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Msg = String.Format("连接数据库时出现异常,提示信息：{0}", msg);
                        failed = true;
                        return;
                    }
                    v += p2;
                    ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                    Thread.Sleep(p1);
                }
                msg = (string)App.DataSeeding.DataSeeder.EnsureDefaultDlyCorp();
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);

                msg = (string)App.DataSeeding.DataSeeder.SeedDlyCorpRecords();
                if (!string.IsNullOrEmpty(msg))
                {
                    Msg = String.Format("连接数据库时出现异常,提示信息：{0}", msg);
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);

                #region 检查表字段
                #region 字典
                foreach (var table in DataColumns.ColumnRegistry.ColumnsByTable.Keys)
                {
                    List<InitColumn> columns = DataColumns.ColumnRegistry.ColumnsByTable[table];
                    List<string> fileds = ((ZenmetraTables)tables).GetTableFileds(table, out msg);
                    if (fileds == null)
                    {
                        continue;
                    }

                    columns.ForEach(r =>
                    {
                        if (!fileds.Contains(r.FieldName.Trim()))
                        {
                            msg = ((ZenmetraTables)tables).CreateTableField(table, r);
                        }
                    });
                    v += p2;
                    ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                    Thread.Sleep(p1);
                }
                #endregion
                #endregion

                var shop = Newtonsoft.Json.JsonConvert.DeserializeObject<Zenmetra.Common.Models.Account>(ReadStoredValue("lastLogin"));
                if (shop == null)
                {
                    if (Zenmetra.Utility.IniAccess.GetString(Zenmetra.Utility.SysConfig.FXConfigFile, "ws", "w", "") != "a")
                    {
                        var id = GetMachineKey();
                        var p = ComputeMd5(id).ToUpper();
                        p = ComputeMd5((string)StringOperations.TextHelpers.Combine(id, p)).ToLower();
                        var rb = PddServices.ZenmetraApiService.GetProductById(p);
                        if (!rb.result)
                        {
                            Msg = string.Format("连接数据库时出现异常,提示信息：{0}", rb.msg);
                            failed = true;
                            return;
                        }
                        shop = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.Account>(rb.data);
                        var str = shop.AccountId + shop.Mobile;
                        str = ComputeMd5(str).ToLower();
                        str = Zenmetra.Utility.Security.Decrypt(shop.Pwd, str.Substring(0, 8), str.Substring(8, 8));
                        shop.Pwd = Zenmetra.Utility.Security.EncryptDES(str, GetResourceString(144538));
                        var rdMsg = Newtonsoft.Json.JsonConvert.SerializeObject(shop);
                        SetSessionValue("lastLogin", rdMsg);
                    }
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                var user = Newtonsoft.Json.JsonConvert.DeserializeObject<Zenmetra.Common.Models.Account>(ReadStoredValue("KeepRecord"));
                if (user != null)
                {
                    user.Pwd = "";
                }
                log.InfoFormat(GetResourceString(144598), Zenmetra.Utility.Security.EncryptDES(GetMachineKey()));
                msg = (string)AccountSession.AccountSessionManager.RefreshAccessToken();
                if (!string.IsNullOrEmpty(msg))
                {
                    Msg = String.Format("连接数据库时出现异常,提示信息：{0}", msg);
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                if (string.IsNullOrWhiteSpace(Clock.SyncSession.Token))
                {
                    log.ErrorFormat(GetResourceString(144628), Clock.SyncSession.WindowStart);
                }
                else
                {
                    log.ErrorFormat("{0}_{1}", "********", Clock.SyncSession.WindowStart);
                }

                List<Zenmetra.ViewModels.LoginInfo> keepRec = new List<Zenmetra.ViewModels.LoginInfo>();
                try
                {
                    var lc = (Zenmetra.ViewModels.LoginInfoCollection)LoginSupport.ShopLoader.LoadShopCollection();
                    if (lc != null && lc.Count > 0)
                    {
                        List<Zenmetra.ViewModels.LoginInfo> accs = lc.GetList("access");
                        if (accs != null && accs.Count > 0)
                        {
                            keepRec.AddRange(accs);
                        }
                        List<Zenmetra.ViewModels.LoginInfo> others = lc.GetList("other");
                        if (others != null && others.Count > 0)
                        {
                            keepRec.AddRange(others);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    log.ErrorFormat("taobao ex", ex);
                    Msg = string.Format("初始化数据异常:{0}", ex.Message);
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                p1 = 6000 / (3 + keepRec.Count * 3);
                p2 = 80d / (3 + keepRec.Count * 3);
                if (p1 < 0)
                {
                    p1 = 500;
                }
                var apiResult = PddServices.ZenmetraApiService.GetAccountStatus();
                if (!apiResult.result)
                {

                    Msg = String.Concat(GetResourceString(144956), apiResult.msg);
                    failed = true;
                    return;
                }
                string hardware_id = Serialization.PayloadDecoder.DeserializePayload<string>(apiResult.data);
                string token = Zenmetra.Utility.Security.Decrypt(hardware_id,
                    ((Zenmetra.Common.Models.Account)Clock.SyncSession.GetActiveAccount()).AccountId.ToString().PadLeft(8, '0'),
                    Clock.SyncSession.Token.Substring(4, 8));
                AppState.ShopSyncService.legacyHandle = token;
                var apiResult2 = PddServices.ZenmetraApiService.GetAccountBalance();
                if (!apiResult2.result)
                {
                    Msg = String.Concat(GetResourceString(144984), apiResult2.msg);
                    failed = true;
                    return;
                }

                string response = Serialization.PayloadDecoder.DeserializePayload<string>(apiResult2.data);
                string timestamp = Zenmetra.Utility.Security.Decrypt(response,
                    Clock.SyncSession.Token.Substring(6, 8),
                    ((Zenmetra.Common.Models.Account)Clock.SyncSession.GetActiveAccount()).AccountId.ToString().PadLeft(8, '0'));
                AppState.ShopSyncService.retryState = timestamp;

                string testData = (string)Clock.SyncSession.FetchResponseBody();
                if (string.IsNullOrWhiteSpace(testData))
                {
                    Msg = "授权失败";
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                msg = (string)AccountSession.AccountSessionManager.InitializeServices();
                if (!string.IsNullOrEmpty(msg))
                {
                    Msg = msg;
                    failed = true;
                    return;
                }
                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);

                v += p2;
                ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                Thread.Sleep(p1);
                #region 店铺会话
                if (keepRec.Count > 0)
                {
                    foreach (var kr in keepRec)
                    {
                        TradeTraceQueue.TradeSyncWorker.SendTradeUserAdd(kr.ShopIdent, kr.SessionKey);
                        if ((Clock.SyncSession.GetLocalNow() - kr.RefreshTime).Days > 20)
                        {
                            kr.IsDeleted = true;
                            ((Zenmetra.DAL.Shop)shopDal).Update(kr);
                            LoginSupport.ShopLoader.PopulateShops();
                            continue;
                        }
                        try
                        {
                            var re = PddServices.ZenmetraApiService.UpdateItemPrice(Clock.SyncSession.Token, kr.Token, kr.SessionId);
                            if (re.result)
                            {
                                var at = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.AccessTokenInfo>(re.data);
                                kr.SellerId = at.UserId;
                                kr.SessionKey = at.AccessToken;
                                kr.SessionId = at.SessionId;
                                kr.IsOnline = true;
                                kr.SubTaobaoUserNick = at.SubTaobaoUserNick;
                                if (kr.SellerIdV2 == 0)
                                {
                                    kr.SellerIdV2 = at.SellerId;
                                    ((Zenmetra.DAL.Shop)shopDal).Update(kr);
                                }
                            }
                            else if (re.msg.Equals(GetResourceString(145034)))
                            {
                                kr.IsDeleted = true;
                                ((Zenmetra.DAL.Shop)shopDal).Update(kr);
                            }
                            else
                            {
                                Msg = string.Format("授权失败,{0},原因：{1}", kr.ShopIdent, re.code + re.msg);
                                failed = true;
                                return;
                            }
                            v += p2;
                            ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                            Thread.Sleep(p1);
                        }
                        catch (System.Exception ex)
                        {
                            log.ErrorFormat("刷新accesstoken异常", ex);
                            Msg = string.Format("初始化数据异常:{0}", ex.Message);
                            failed = true;
                            return;
                        }
                        try
                        {
                            var rs = PddServices.ZenmetraApiService.GetAfterSaleList(Clock.SyncSession.Token, kr.Token);
                            if (!rs.result)
                            {
                                Msg = string.Format("授权失败,{0},原因：{1}", kr.ShopIdent, rs.code + rs.msg);
                                failed = true;
                                return;
                            }
                            var ac = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.TaobaoKey>(rs.data);
                            ac.AppSecret = Zenmetra.Utility.Security.Decrypt(ac.AppSecret,
                                Clock.SyncSession.Token.Substring(0, 8),
                                Clock.SyncSession.Token.Substring(8, 8));
                            kr.AppKey = ac.AppKey;
                            kr.AppSecret = ac.AppSecret;
                            kr.UpdateTime = ac.UpdateTime;
                            v += p2;
                            ((BackgroundWorker)worker).ReportProgress((int)v, p2);
                            Thread.Sleep(p1);
                        }
                        catch (System.Exception ex)
                        {
                            log.ErrorFormat("活动账户", ex);
                            Msg = string.Format("初始化数据异常:{0}", ex.Message);
                            failed = true;
                            return;
                        }
                        if (!kr.IsDeleted)
                        {
                            ((Zenmetra.ViewModels.LoginInfoCollection)LoginSupport.ShopLoader.LoadShopCollection()).PushOne(kr);
                        }
                    }
                }
                #endregion

                var lastLoginKey = ReadStoredValue("lastLoginKey");
                if (IsEmptyText(lastLoginKey) || lastLoginKey.Equals("a"))
                {
                    SetSessionValue("lastLoginKey", "");
                    var rdPlus = ((Zenmetra.BLL.UserDlyForms)dlyForms).GetListNoCache().Where(r => r.MdType == 1);
                    foreach (var rp in rdPlus)
                    {
                        msg = (string)PrintTemplates.TemplateService.GenerateFormFiles(rp);
                        if (!IsEmptyText(msg))
                        {
                            return;
                        }
                    }
                    foreach (var ctm in Zenmetra.Controller.PrintController.CNTemplateController.CNMyTemplate)
                    {
                        msg = (string)PrintTemplates.TemplateService.TryBuildTemplateForm(ctm);
                        if (!IsEmptyText(msg))
                        {
                            return;
                        }
                    }
                    foreach (var ct in Zenmetra.Helper.CNTemplateHelper.GetCustomerTemplates())
                    {
                        msg = (string)PrintTemplates.TemplateService.TryBuildCustomerForm(ct);
                        if (!IsEmptyText(msg))
                        {
                            return;
                        }
                    }

                    SetSessionValue("lastLoginKey", "");
                }

                SetSessionValue("lastLoginKey", "");
                if (!Zenmetra.Helper.CNActiveHelper.IsInstallNewCaiNiao)
                {
                    ((System.Windows.Threading.DispatcherObject)_win).Dispatcher.Invoke(new Action(InstallCainiao), new object[0]);
                }
                ShopSync.SellerSyncWorker.StartWorker();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ex", ex);
                Msg = string.Format("连接数据库时出现异常,提示信息：{0}", ex.Message);
                failed = true;
            }
        }

        private void AnimateMessage()
        {
            while (!failed)
            {
                Msg = String.Concat(Msg, ".");
                Thread.Sleep(500);
                Msg = String.Concat(Msg, ".");
                Thread.Sleep(500);
                Msg = String.Concat(Msg, ".");
                Thread.Sleep(500);
                Msg = Msg.TrimEnd(new char[] { '.' });
                Thread.Sleep(500);
            }
        }

        static void InstallCainiao()
        {
            Dialogs.MessageBoxHelper.ShowMessage("安装菜鸟需要以管理员身份打开软件，将重启后安装");
            var n = new Zenmetra.Views.DownLoadNewCainiao();
            n.ShowDialog();
        }
    }
}
