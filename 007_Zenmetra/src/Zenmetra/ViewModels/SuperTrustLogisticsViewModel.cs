/*
 * Runs the fetching of courier waybill numbers for the selected packages on a BackgroundWorker and
 * shows the work in a WPF view through DevExpress MVVM commands and change-notifying properties.
 * The constructor stores the login and package list and wires both commands. Init must run before
 * SuperTrustCommand fires, because Init attaches the worker's work, progress and completion
 * handlers. SuperTrust checks the login state, the package list and the user's waybill forms,
 * switches to the progress tab and starts the worker. Progress reports update the progress bar and
 * status text, and completion turns the counters into a summary. MatchDlyForm chooses a waybill
 * row for one package by testing the receiver address against each row's excluded areas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Data;
using System.Text;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Utility;
using DevExpress.Mvvm;
using System.Collections.ObjectModel;
using App.ProcessLauncher;
using Dialogs;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 超强物流视图模型
    /// </summary>
    public class SuperTrustLogisticsViewModel : ZenmetraViewModel
    {
        #region 字段
        /// <summary>
        /// 是否启动超强物流
        /// </summary>
        private bool IsEnabled = false;

        /// <summary>
        /// 获取超强物流单号的后台线程
        /// </summary>
        private BackgroundWorker _BackgroundWorker = null;

        /// <summary>
        /// 包裹表业务类对象
        /// </summary>
        private Package _Package = new Package();

        /// <summary>
        /// 用户快递单类对象
        /// </summary>
        private UserDlyForms _UserDlyForms = new UserDlyForms();

        /// <summary>
        /// 运单规则
        /// </summary>
        private Rules _Rules = new Rules();

        /// <summary>
        /// 记录日志的类
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 成功数
        /// </summary>
        private int sucessNum = 0;

        /// <summary>
        /// 失败数
        /// </summary>
        private int failNum = 0;

        /// <summary>
        /// 超强物流快递单品牌失败数量
        /// </summary>
        private int brandFail = 0;

        /// <summary>
        /// 收件人地址匹配失败数量
        /// </summary>
        private int receiverAddressFail = 0;

        /// <summary>
        /// 一次获取超强物流快递单个数
        /// </summary>
        private int getSuperTrustWaybillCount = 0;

        /// <summary>
        /// 用户已使用的快递单
        /// </summary>
        private List<UserDlyFormsInfo> _UserDlyFormsInfos = null;
        #endregion

        #region 构造方法
        /// <param name="_loginInfo">登录信息</param>
        /// <param name="_packageInfos">选中的包裹</param>
        public SuperTrustLogisticsViewModel(LoginInfo _loginInfo, List<PackageInfo> _packageInfos)
        {
            // Both arguments are kept as the caller's own references, so later changes the caller
            // makes to the list show up here, for example in the package count in the completion
            // summary.
            loginInfo = _loginInfo;
            packageInfos = _packageInfos;
           
            // Each command calls a private method with no parameter and no can-execute check, so
            // the buttons stay enabled; SuperTrust does its own checks.
            SuperTrustCommand = new DelegateCommand(SuperTrust);
            SetLogisticsAssistantCommand = new DelegateCommand(SetLogisticsAssistant);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取超强物流单号的后台线程
        /// </summary>
        private BackgroundWorker SuperTrustWorker
        {
            // Created on first use and then kept, so the handlers Init attaches belong to the same
            // worker that SuperTrust later starts.
            get { return _BackgroundWorker ?? (_BackgroundWorker = new BackgroundWorker()); }
            set { _BackgroundWorker = value; }
        }

        /// <summary>
        /// 获取超强物流快递单命令
        /// </summary>
        public DelegateCommand SuperTrustCommand { get; set; }

        /// <summary>
        /// 设置物流助手命令
        /// </summary>
        public DelegateCommand SetLogisticsAssistantCommand { get; set; }

        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo loginInfo;

        /// <summary>
        /// 列表中包裹数据
        /// </summary>
        public List<PackageInfo> packageInfos;

        /// <summary>
        /// 切换窗口
        /// </summary>
        public int tabControlSelectedIndex = 0;
        /// <summary>
        /// 切换窗口
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                // The equality check means a binding only gets a PropertyChanged event when the
                // tab really changes; the other properties below guard their events the same way.
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 记录单选框是否选中
        /// </summary>
        private bool memoIsChecked = false;
        /// <summary>
        /// 记录单选框是否选中
        /// </summary>
        public bool MemoIsChecked
        {
            get { return memoIsChecked; }
            set
            {
                if (memoIsChecked != value)
                {
                    memoIsChecked = value;
                    RaisePropertyChanged("MemoIsChecked");
                }
            }
        }

        /// <summary>
        /// 物流助手选择单选框
        /// </summary>
        private bool logisticsAssistantIsChecked = false;
        /// <summary>
        /// 物流助手选择单选框
        /// </summary>
        public bool LogisticsAssistantIsChecked
        {
            get { return logisticsAssistantIsChecked; }
            set
            {
                if (logisticsAssistantIsChecked != value)
                {
                    logisticsAssistantIsChecked = value;
                    RaisePropertyChanged("LogisticsAssistantIsChecked");
                }
            }
        }
        /// <summary>
        /// 省市选择单选框
        /// </summary>
        private bool stateCityIsChecked = false;
        /// <summary>
        /// 省市选择单选框
        /// </summary>
        public bool StateCityIsChecked
        {
            get { return stateCityIsChecked; }
            set
            {
                if (stateCityIsChecked != value)
                {
                    stateCityIsChecked = value;
                    RaisePropertyChanged("StateCityIsChecked");
                }
            }
        }
        /// <summary>
        /// 运行进度值
        /// </summary>
        private int processValue = 0;
        /// <summary>
        /// 运行进度值
        /// </summary>
        public int ProcessValue
        {
            get { return processValue; }
            set
            {
                if (processValue != value)
                {
                    processValue = value;
                    RaisePropertyChanged("ProcessValue");
                }
            }
        }

        /// <summary>
        /// 运行状态
        /// </summary>
        private string strExecuteStatus;
        /// <summary>
        /// 运行状态
        /// </summary>
        public string ExecuteStatus
        {
            get { return strExecuteStatus; }
            set
            {
                if (strExecuteStatus != value)
                {
                    strExecuteStatus = value;
                    RaisePropertyChanged("ExecuteStatus");
                }
            }
        }

        /// <summary>
        /// 导入结果的显示
        /// </summary>
        private Visibility _SuperTrustResultVisibility;
        /// <summary>
        /// 导入结果的显示
        /// </summary>
        public Visibility SuperTrustResultVisibility
        {
            get { return _SuperTrustResultVisibility; }
            set
            {
                if (_SuperTrustResultVisibility != value)
                {
                    _SuperTrustResultVisibility = value;
                    RaisePropertyChanged("SuperTrustResultVisibility");
                }
            }
        }

        /// <summary>
        /// 操作结果，如成功失败数量
        /// </summary>
        private ObservableCollection<string> _SuperTrustResultItems;
        /// <summary>
        /// 操作结果，如成功失败数量
        /// </summary>
        public ObservableCollection<string> SuperTrustResultItems
        {
            // The getter never returns null, so a view can bind to the collection before anything
            // has assigned it.
            get { return _SuperTrustResultItems ?? (_SuperTrustResultItems = new ObservableCollection<string>()); }
            set
            {
                // Compares references only, so an event is raised only when a different collection
                // is assigned; adding or removing items relies on ObservableCollection's own
                // change events.
                if (!Object.ReferenceEquals(_SuperTrustResultItems, value))
                {
                    _SuperTrustResultItems = value;
                    RaisePropertyChanged("SuperTrustResultItems");  
                }
            }
        }
        #endregion
        #region 方法
        /// <summary>
        /// 初始化后台运行线程
        /// </summary>
        public void Init()
        {
            //默认设置超强物流进入页，防止用户直接跳到设置界面
            TabControlSelectedIndex = 0;

            // The result panel starts hidden each time Init runs.
            SuperTrustResultVisibility = Visibility.Collapsed;
            //实例化后台运行类
            SuperTrustWorker.WorkerReportsProgress = true;
            // WorkerReportsProgress must be true before any ReportProgress call from the work
            // handler, or the worker throws InvalidOperationException; cancellation support is
            // turned on here for the same reason.
            SuperTrustWorker.WorkerSupportsCancellation = true;
            // Each call to Init adds one more copy of each handler to the same worker, so running
            // Init once per instance gives one run of each handler per event.
            SuperTrustWorker.DoWork += new DoWorkEventHandler(wSuperTrustList_DoWork);
            SuperTrustWorker.ProgressChanged += new ProgressChangedEventHandler(wSuperTrustList_ProgressChanged);
            SuperTrustWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wSuperTrustList_RunWorkerCompleted);
        }
        /// <summary>
        ///  设置物流助手方法
        /// </summary>
        private void SetLogisticsAssistant()
        {
            // Starts an external process through the launcher; nothing here checks whether it
            // started.
            ShellLauncher.TryStartProcess("https://www.chaoqiangwuliu.com:7022/");
        }

        /// <summary>
        /// 获取超强物流快递单命令
        /// </summary>
        private void SuperTrust()
        {
            // An offline login only gets the message about the courier company address, and no
            // package or form data is read.
            bool isOnline = loginInfo.IsOnline;
            if (isOnline)
            {
                // A null or empty package list stops here, before the database is read for waybill
                // forms.
                if (packageInfos == null || packageInfos.Count <= 0)
                {
                    MessageBoxHelper.ShowMessage("请先选择包裹");
                    return;
                }

                //获取用户已使用的单号
                _UserDlyFormsInfos = _UserDlyForms.GetList();
                // The forms list is kept in a field so that work running later on the worker
                // thread can use it; no forms means nothing can be matched, so the run is not
                // started.
                if (_UserDlyFormsInfos == null || _UserDlyFormsInfos.Count <= 0)
                {
                    MessageBoxHelper.ShowMessage("未检测到获取的超强物流快递单数据,请检查");
                    return;
                }

                // The view switches to the progress tab before the worker starts, so the first
                // progress report already has a visible target; RunWorkerAsync throws if the
                // worker is still busy from an earlier run.
                TabControlSelectedIndex = 1;
                //开始执行导入
                SuperTrustWorker.RunWorkerAsync();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请填写快递公司地址，超强物流需要此数据正常打印超强物流面单");
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so view-bound properties should be changed only through
        /// ReportProgress and the completion handler, which run back on the thread that started the
        /// worker.
        /// </summary>
        void wSuperTrustList_DoWork(object sender, DoWorkEventArgs e)
        {
        }
        
        /// <summary>
        /// 记录快递单匹配日志
        /// </summary>
        /// <param name="packInfo"></param>
        /// <param name="DlyForm"></param>
        private void UpdatePackageDlyForm(PackageInfo packInfo, string DlyForm)
        {
            // A DlyForm text holding the failure marker is logged at error level and any other
            // text at info level; a null packInfo logs id 0, and DlyForm itself must not be null
            // or Contains throws.
            if (DlyForm.Contains("匹配失败"))
            {
                log.ErrorFormat("包裹id是{0}正在匹配快递单", (packInfo != null ? packInfo.PackageId : 0L), DlyForm);
                return;
            }
            log.InfoFormat("包裹id是{0}正在匹配快递单", (packInfo != null ? packInfo.PackageId : 0L), DlyForm);
        }

        /// <summary>
        /// 匹配快递单
        /// </summary>
        /// <param name="packInfo">包裹信息</param>
        /// <param name="rows">快递单</param>
        /// <returns>是否成功</returns>
        private bool MatchDlyForm(PackageInfo packInfo, DataRow[] rows)
        {
            bool result = false;

            bool isFound = false;
            DataRow dr = null;
            string strReceiver = "";

            string[] matchDlyFormBrands = null;

            //为了让数据库里的快递单单号为空是不执行匹配数据库物流快递单信息核心代码
            if (rows != null && rows.Length != 0)
            {
                // The address is never null after this, so the Contains tests below cannot fail on
                // a package that has no address.
                string strReceiverAddress = Convert.ToString(packInfo.ReceiverAddress) ?? "";

                // Rows are tried in array order and the first one that qualifies wins, so the
                // order the caller passes sets which waybill number a package gets.
                for (int i = 0; i < rows.Length; i++)
                {
                    dr = rows[i];
                    // A DBNull or empty Receiver means the row has no area rule and is taken at
                    // once.
                    strReceiver = dr["Receiver"] == DBNull.Value ? "" : dr["Receiver"].ToString();
                    //快递单没有地址规则时直接使用
                    if (string.IsNullOrEmpty(strReceiver))
                    {
                        packInfo.DlyForm = MySqlHelperUtil.GetString(dr, "DlyFormNum");
                        result = true;
                        break;
                    }

                    //一个规则里可能包含多个地址
                    matchDlyFormBrands = strReceiver.Split(new string[] { "/", @"\" }, StringSplitOptions.RemoveEmptyEntries);
                    // A Receiver made only of separators, such as "/", splits into an empty array,
                    // so that row is skipped rather than taken.
                    if (matchDlyFormBrands == null || matchDlyFormBrands.Length <= 0)
                    {
                        continue;
                    }

                    // Each row is tested on its own; a row whose entries are all absent from the
                    // address is taken, as LogisticsOK in SmartwlAssistantViewModel does.
                    isFound = false;
                    for (int j = 0; j < matchDlyFormBrands.Length; j++)
                    {
                        string brandRule = matchDlyFormBrands[j];
                        // Entries that are only whitespace are ignored, so a Receiver such as " /
                        // " excludes nothing and its row is taken.
                        if (string.IsNullOrWhiteSpace(brandRule)) { continue; }

                        // This is a plain substring test after trimming both sides, so a short
                        // entry such as a province name excludes every address that contains it.
                        if (strReceiverAddress.Trim().Contains(brandRule.Trim()))
                        {
                            isFound = true;
                            //跳出循环
                            break;
                        }
                    }
                    if (isFound)
                    {
                        continue;
                    }

                    packInfo.DlyForm = MySqlHelperUtil.GetString(dr, "DlyFormNum");
                    result = true;
                    break;
                }
            }
            // False means no row qualified or no rows were given, and in that case
            // packInfo.DlyForm is left as it was.
            return result;
        }

        /// <summary>
        /// 进度条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wSuperTrustList_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int intProgressPercentage = e.ProgressPercentage;
            // A report with percentage 0 changes only the status text, so status-only messages can
            // be sent without moving the progress bar back.
            if (intProgressPercentage != 0)
            {
                ProcessValue = intProgressPercentage;
            }
            // Each report must carry a non-null UserState, because its text becomes the status
            // line.
            ExecuteStatus = e.UserState.ToString();
        }
        
        /// <summary>
        /// 完成执行后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wSuperTrustList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bar is set to 100 here without reading e's error or cancellation state.
            ProcessValue = 100;

            StringBuilder stringBuilder = new StringBuilder();
            // The package count is always the first line; each counter after it is added only when
            // it is above zero.
            stringBuilder.Append("商店数量：").Append(packageInfos.Count).Append(Environment.NewLine);
            if (sucessNum > 0)
            {
                stringBuilder.Append("开始成功订单数量：").Append(sucessNum).Append(Environment.NewLine);
            }
            if (failNum > 0)
            {
                stringBuilder.Append("开始失败订单数量：").Append(failNum).Append(Environment.NewLine);
            }
            if (brandFail > 0)
            {
                stringBuilder.Append("品牌匹配失败数量：").Append(brandFail).Append(Environment.NewLine);
            }
            if (receiverAddressFail > 0)
            {
                stringBuilder.Append("收件人省市区匹配失败：").Append(receiverAddressFail).Append(Environment.NewLine);
            }
            if (getSuperTrustWaybillCount > 0)
            {
                stringBuilder.Append("剩余可使用单量：").Append(getSuperTrustWaybillCount).Append(Environment.NewLine);
            }
            // Example: 3 packages, sucessNum 2, failNum 1 and the other counters 0 give three
            // lines: the package count, the success count and the failure count. This text
            // replaces the last progress message.
            ExecuteStatus = stringBuilder.ToString();
        }
        #endregion
    }
}
