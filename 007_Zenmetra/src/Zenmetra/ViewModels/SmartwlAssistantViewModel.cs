/*
 * Backs a window that runs a check over a list of selected trades and reports on it. The
 * constructor only stores the login and the trades and binds the commands, so Init has to run
 * before any command. Init builds the Token path that every IniAccess call uses as its settings
 * file, hooks up the background worker's events and reloads the three checkbox states. Running
 * SuperTrustCommand saves those states, checks the preconditions, switches to the result tab and
 * starts the worker. The progress handler then appends each status to the result list, and the
 * completion handler writes a summary built from the five counters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using System.Windows;
using log4net;
using Dialogs;
using App.ProcessLauncher;
using LoginSupport;
using Resources2;

namespace Zenmetra.ViewModels
{
    public class SmartwlAssistantViewModel : ZenmetraViewModel
    {
        private string WindowTitle = "速品助手 丨 权限:基础功能+超级信任助手";
        private bool IsEnabled = false;
        /// <summary>
        /// Empty until Init joins the shop key with a resource name into a path; every IniAccess
        /// read and write uses it as the settings file.
        /// </summary>
        private string Token = "";

        private BackgroundWorker bgWorker = null;

        Trade trade = new Trade();
        UserDlyForms udf = new UserDlyForms();
        Rules rule = new Rules();
        SmartwlTrades sw = new SmartwlTrades();

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Counts used only by bgWorker_RunWorkerCompleted to build its summary; each one prints
        /// only when it is above zero.
        /// </summary>
        private    int success ;
        private    int failed ;
        private    int nomatch;
        private    int city ;
        private    int aliCityVerify;
        


        /// <summary>
        /// Filled by SuperTrustCommandExecute right before the worker starts.
        /// </summary>
        private List<UserDlyFormsInfo> udfInfos = null;
        private string TBCode = "";

        public LoginInfo loginInfo;
        public List<TradeInfo> tradeInfos;
        public int tabControlSelectedIndex;

        /// <summary>
        /// SetLogisticsAssistantCommand and SmartwlLinkCommand are both bound to the same method,
        /// so both launch the same process.
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand SuperTrustCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand SetLogisticsAssistantCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand SmartwlLinkCommand { get; set; }

        public SmartwlAssistantViewModel(LoginInfo _loginInfo, List<TradeInfo> _tradeInfos)
        {
            Title = WindowTitle;
            loginInfo = _loginInfo;
            tradeInfos = _tradeInfos;
            SuperTrustCommand = new DevExpress.Mvvm.DelegateCommand(SuperTrustCommandExecute);
            SetLogisticsAssistantCommand = new DevExpress.Mvvm.DelegateCommand(setLogisticsAssistantCommand);
            SmartwlLinkCommand = new DevExpress.Mvvm.DelegateCommand(setLogisticsAssistantCommand);
        }
        #region  不放在函数中的后台线程BackgroundWorker
        /// <summary>
        /// 后台线程BackkgroundWorker
        /// </summary>
        private BackgroundWorker BgWorker
        {
            // Created lazily on first access, so Init and SuperTrustCommandExecute always get the
            // same worker instance.
            get { return bgWorker ?? (bgWorker = new BackgroundWorker()); }
            set { bgWorker = value; }
        }
        #endregion
        /// <summary>
        /// Each property setter below raises PropertyChanged only when the value really changes, so
        /// assigning the same value again sends no change notice to the view.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get
            {
                return this.tabControlSelectedIndex;
            }
            set
            {
                if (this.tabControlSelectedIndex != value)
                {
                    this.tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }
        private bool memoIsChecked;
        public bool MemoIsChecked
        {
            get
            {
                return this.memoIsChecked;
            }
            set
            {
                if (this.memoIsChecked != value)
                {
                    this.memoIsChecked = value;
                    this.RaisePropertyChanged("MemoIsChecked");
                }
            }
        }

      
        private bool logisticsAssistantIsChecked;
        public bool LogisticsAssistantIsChecked
        {
            get
            {
                return this.logisticsAssistantIsChecked;
            }
            set
            {
                if (this.logisticsAssistantIsChecked != value)
                {
                    this.logisticsAssistantIsChecked = value;
                    this.RaisePropertyChanged("LogisticsAssistantIsChecked"); 
                }
            }
        }
        private bool stateCityIsChecked;
        public bool StateCityIsChecked
        {
            get
            {
                return this.stateCityIsChecked;
            }
            set
            {
                if (this.stateCityIsChecked != value)
                {
                    this.stateCityIsChecked = value;
                    this.RaisePropertyChanged("StateCityIsChecked");
                }
            }
        }

        private int processValue;
        public int ProcessValue
        {
            get
            {
                return this.processValue;
            }
            set
            {
                if (this.processValue != value)
                {
                    this.processValue = value;
                    this.RaisePropertyChanged("ProcessValue"); 
                }
            }
        }

        private string executeStatus;
        public string ExecuteStatus
        {
            get
            {
                return this.executeStatus;
            }
            set
            {
                if (this.executeStatus != value)
                {
                    this.executeStatus = value;
                    this.RaisePropertyChanged("ExecuteStatus");
                }
            }
        }
        private Visibility superTrustResultVisibility;
        public Visibility SuperTrustResultVisibility
        {
            get
            {
                return this.superTrustResultVisibility;
            }
            set
            {
                if (this.superTrustResultVisibility != value)
                {
                    this.superTrustResultVisibility = value;
                    this.RaisePropertyChanged("SuperTrustResultVisibility");
                }
            }
        }

        private ObservableCollection<string> superTrustResultItems;
        /// <summary>
        /// Created lazily in the getter, so bgWorker_ProcessChange can call Add even if nothing
        /// ever assigned a collection.
        /// </summary>
        public ObservableCollection<string> SuperTrustResultItems
        {
            get
            {
                return superTrustResultItems ?? (superTrustResultItems = new ObservableCollection<string>());
            }
            set
            {
                if (superTrustResultItems != value)
                {
                    this.superTrustResultItems = value;
                    this.RaisePropertyChanged("SuperTrustResultItems");
                }
            }
        }
        /// <summary>
        /// Needs loginInfo to be set, since the shop key comes from it. Each call adds the three
        /// worker handlers again.
        /// </summary>
        public void Init()
        {
            Token = Path.Combine(ShopLoader.GetShopKey(loginInfo), ResourceLookup.GetString2(107834));
            this.Title = this.WindowTitle;
            TabControlSelectedIndex = 0;
            SuperTrustResultVisibility = Visibility.Collapsed;
            // Progress reports and cancellation must be enabled before RunWorkerAsync, or
            // ReportProgress and CancelAsync on this worker throw.
            this.BgWorker.WorkerReportsProgress = true;
            this.BgWorker.WorkerSupportsCancellation = true;
            this.BgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            this.BgWorker.ProgressChanged += new ProgressChangedEventHandler(bgWorker_ProcessChange);
            this.BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

            // A stored value of 1 means checked; a missing key falls back to 0, which leaves the
            // box unchecked.
            MemoIsChecked = IniAccess.GetInt(Token, "SmartwlAssistant", "MemoIsChecked", 0) == 1;
            LogisticsAssistantIsChecked = IniAccess.GetInt(Token, "SmartwlAssistant", "LogisticsAssistantIsChecked", 0) == 1;
            StateCityIsChecked = IniAccess.GetInt(Token, "SmartwlAssistant", "StateCityIsChecked", 0) == 1;
        }
        private void setLogisticsAssistantCommand()
        {
            ShellLauncher.TryStartProcess("设置物流助手");
        }
        /// <summary>
        /// The three checkbox states are written first, so they are saved even when one of the
        /// checks below ends the command early.
        /// </summary>
        private void SuperTrustCommandExecute()
        {
            // 备注校验
            IniAccess.WriteInt(Token, "SmartwlAssistant", "MemoIsChecked", MemoIsChecked ? 1 : 0);
            // 物流公司校验
            IniAccess.WriteInt(Token, "SmartwlAssistant", "LogisticsAssistantIsChecked", LogisticsAssistantIsChecked ? 1 : 0);
            // 省市地址校验
            IniAccess.WriteInt(Token, "SmartwlAssistant", "StateCityIsChecked", StateCityIsChecked ? 1 : 0);
            bool isNeedCheck = false;
            if (LogisticsAssistantIsChecked)
            {
                // The default date is 30 days back, so when no check date is stored the difference
                // is about 30 days and isNeedCheck comes out true.
                DateTime date = DateTime.Now.AddDays(-30);
                string sw_CheckDate = IniAccess.GetString(Token, "SmartwlAssistant", "CheckDate", "");  // 速品检测日期
                if (!string.IsNullOrEmpty(sw_CheckDate))
                {
                    // If the stored text does not parse, TryParse sets date to DateTime.MinValue,
                    // so the difference is huge and isNeedCheck is true. A date stored 5 days ago
                    // gives 5 > 3, so true; one stored 2 days ago gives false.
                    DateTime.TryParse(sw_CheckDate, out date);
                }
                var today = DateTime.Now;
                var ts = today.Subtract(date);
                isNeedCheck = (ts.TotalDays > 3.0);
            }
            // The checks run in order and stop at the first failure: online state, at least one
            // trade, at least one UserDlyForms entry, then a non-blank TBCode.
            if (!loginInfo.IsOnline)
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(245016));
                return;
            }
            if (tradeInfos == null || tradeInfos.Count <= 0)
            {
                MessageBoxHelper.ShowMessage("没有执行超级信任助手，没有选择宝贝。");
                return;
            }
            udfInfos = udf.GetList();
            if (udfInfos == null || udfInfos.Count <= 0)
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(245068));
                return;
            }
            TBCode = udf.GetTBCodes();
            if (string.IsNullOrWhiteSpace(TBCode))
            {
                MessageBoxHelper.ShowMessage("由于您从没有在物流助手设置过状态和城市，请设置好相关选项之后，再执行超级信任助手。");
                return;
            }
            // Tab 1 is the result page; Init resets the tab to 0.
            TabControlSelectedIndex = 1;
            SuperTrustResultVisibility = Visibility.Visible;
            // RunWorkerAsync throws InvalidOperationException if the worker is still busy from an
            // earlier run, so a click while it is busy starts nothing.
            if (!this.BgWorker.IsBusy)
            {
                this.BgWorker.RunWorkerAsync();
            }
        }
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e) {
        }

        /// <summary>
        /// Writes at Info level unless the form name contains "不需要修改", in which case it writes at
        /// Error level.
        /// </summary>
        private void updateUIinfo(TradeInfo info, string DlyFormName)
        {
            if (!DlyFormName.Contains("不需要修改"))
            {
                log.InfoFormat("updateUIinfo：{0},{1}", info.TradeNo, DlyFormName);
            }
            else
            {
                log.ErrorFormat("updateUIinfo：{0},{1}", info.TradeNo, DlyFormName);
            }
        }
        /// <summary>
        /// Returns true at the first row whose logi_name is empty, or whose names are all missing
        /// from the receiver address. Either way it sets info.DlyForm from that row's di_not_name.
        /// A null or empty row array returns false.
        /// </summary>
        private bool LogisticsOK(TradeInfo info, DataRow[] tb_udf)
        {
            bool is_ok = false;
            if (tb_udf == null || tb_udf.Length == 0)
            {
                return is_ok;
            }
            // A null address becomes empty, so no name can match and the first row that has names
            // is taken.
            string address = info.ReceiverAddress ?? "";
            bool matched = false;
            string logi_name;
            foreach (DataRow row in tb_udf)
            {
                // Each row is tested on its own, so an earlier row's match does not carry over.
                matched = false;
                logi_name = ((row["logi_name"] != DBNull.Value) ? row["logi_name"].ToString() : "");
                if (string.IsNullOrEmpty(logi_name))
                {
                    info.DlyForm = MySqlHelperUtil.GetString(row, "di_not_name");
                    is_ok = true;
                    break;
                }
                // Names may be separated by full-width or ASCII commas. For "北京，上海" with an
                // address that contains neither, the row is taken; if the address contains "上海",
                // the loop moves on to the next row.
                string[] array = logi_name.Split(new string[]
                {
                    "，", 
                    ","
                }, StringSplitOptions.RemoveEmptyEntries);
                // A value made only of commas, such as ",,", splits into nothing, so that row is
                // skipped instead of taken.
                if (array.Length <= 0)
                {
                    continue;
                }
                for (int i = 0; i < array.Length; i++)
                {
                    string text3 = array[i];
                    if (!string.IsNullOrWhiteSpace(text3) && address.Trim().Contains(text3.Trim()))
                    {
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    info.DlyForm = MySqlHelperUtil.GetString(row, "di_not_name");
                    is_ok = true;
                    break;
                }
            }
            return is_ok;
        }

        private void bgWorker_ProcessChange(object sender, ProgressChangedEventArgs e)
        {
            int percent = e.ProgressPercentage;
            // A report of 0 percent leaves the bar where it was, so a status-only report does not
            // reset the progress shown.
            if (percent != 0)
            {
                ProcessValue = percent;
            }
            //刷新状态
            ExecuteStatus = (e.UserState).ToString();
            // Every report is also kept in the result list, so the list shows the full history
            // while ExecuteStatus holds only the latest entry.
            SuperTrustResultItems.Add(ExecuteStatus);
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bar is set to 100 on completion whatever the worker did, including after a
            // cancellation or an error.
            ProcessValue = 100;
            var msg = new StringBuilder();
            // The total comes from tradeInfos, not from the counters. For example, 10 trades with
            // success 3 and all other counters at 0 give the total line plus one line for the 3.
            msg.Append("完成情况：（全部：").Append(tradeInfos.Count).Append("个\r\n");
            if (this.success > 0)
            {
                msg.Append("只需要修改物流公司的：").Append(this.success).Append("个\r\n");
            }
            if (this.failed > 0)
            {
                msg.Append("物流公司和发/收货城市与格式都不符的：").Append(this.failed).Append("个\r\n");
            }
            if (this.nomatch > 0)
            {
                msg.Append("物流公司和发/收货城市匹配的：").Append(this.nomatch).Append("个\r\n");
            }
            if (this.city > 0)
            {
                msg.Append("只有发/收货城市与格式不符的：").Append(this.city).Append("个\r\n");
            }
            if (this.aliCityVerify > 0)
            {
                msg.Append("需要淘宝验证城市的：").Append(this.aliCityVerify).Append("个\r\n");
            }
            // This summary replaces the last progress status in ExecuteStatus but is not added to
            // SuperTrustResultItems.
            ExecuteStatus = msg.ToString();
        }
    }
}
