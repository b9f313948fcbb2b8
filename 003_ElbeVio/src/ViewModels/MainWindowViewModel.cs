/*
 * Runs a three-step wizard that scores this machine's hardware and then rewrites the [mysqld]
 * section of a my.ini file to match that score. StepTo switches tabs and buttons, and entering
 * step two with option 1 starts a BackgroundWorker. The worker checks the account, CPU, memory and
 * disks in that order, passing each result as a (score, text, error) tuple through ReportProgress.
 * On the UI thread the progress handler turns each tuple into a result row and adds its weighted
 * part to HardScore. The completion handler picks the report text from HardScore, and the config
 * command later uses the same HardScore to choose buffer sizes.
 */
using System;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Text;
using System.Data;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.IO;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using System.Management;
using Newtonsoft.Json;
using Zenmetra.Common.Models;
using log4net;
using ElbeVio.Controller;
using Zenmetra.Utility;

namespace ElbeVio.ViewModels
{
    /// <summary>
    /// View model that owns every bound property and command of the wizard window, plus the one
    /// background worker that fills them during detection.
    /// </summary>
    class MainWindowViewModel : ElbeVioViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(MainWindowViewModel));
        /// <summary>
        /// The ini section that every read, write and delete in this class targets.
        /// </summary>
        private static string sectionName = "mysqld";
        /// <summary>
        /// Account id from the latest successful account step. It is static, so all instances share
        /// it. It is only assigned when the id is above 0 and is never reset, so once set it stays
        /// set for later runs and for any new view model.
        /// </summary>
        private static int AccountId = 0;
        /// <summary>
        /// Mobile number parsed from Item2 of the account tuple; it is stored next to AccountId and
        /// nothing in this class reads it back.
        /// </summary>
        private static long Mobile = 0L;

        /// <summary>
        /// Only the commands are created here. The worker's event handlers are attached in Init, so
        /// Init has to run once before any command can start detection.
        /// </summary>
        public MainWindowViewModel()
        {
            this.Tab1NextIsCommand = new DelegateCommand(this.Tab1NextIsCommandExecute);
            this.Tab2PreIsCommand = new DelegateCommand(this.Tab2PreIsCommandExecute);
            this.Tab2NextIsCommand = new DelegateCommand(this.Tab2NextIsCommandExecute);
            this.DetectCommand = new DelegateCommand(this.DetectCommandExecute);
            this.ChangeConfigInfoCommand = new DelegateCommand(this.ChangeConfigInfoCommandExecute);
            this.Tab3PreIsCommand = new DelegateCommand(this.Tab3PreIsCommandExecute);
        }

        #region 绑定属性
        /// <summary>
        /// Selected tab: 0, 1 or 2 for steps one to three, always set last in StepTo.
        /// </summary>
        private int tabControlSelectedIndex;
        public int TabControlSelectedIndex
        {
            get
            {
                return tabControlSelectedIndex;
            }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    this.tabControlSelectedIndex = value;
                    RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        /// <summary>
        /// After StepTo(1), (2) or (3) exactly one of Tab1, Tab2 and Tab3 is true; any other index
        /// turns all three off.
        /// </summary>
        private bool tab1;
        public bool Tab1
        {
            get
            {
                return tab1;
            }
            set
            {
                if (tab1 != value)
                {
                    this.tab1 = value;
                    RaisePropertyChanged("Tab1");
                }
            }
        }

        private bool tab1NextIsEnabled;
        public bool Tab1NextIsEnabled
        {
            get
            {
                return tab1NextIsEnabled;
            }
            set
            {
                if (tab1NextIsEnabled != value)
                {
                    this.tab1NextIsEnabled = value;
                    RaisePropertyChanged("Tab1NextIsEnabled");
                }
            }
        }

        private bool tab2;
        public bool Tab2
        {
            get
            {
                return tab2;
            }
            set
            {
                if (tab2 != value)
                {
                    this.tab2 = value;
                    RaisePropertyChanged("Tab2");
                }
            }
        }

        /// <summary>
        /// False while a detection run is in progress; StepTo(2) and the completion handler set it
        /// back to true.
        /// </summary>
        private bool detectIsEnabled;
        public bool DetectIsEnabled
        {
            get
            {
                return detectIsEnabled;
            }
            set
            {
                if (detectIsEnabled != value)
                {
                    this.detectIsEnabled = value;
                    RaisePropertyChanged("DetectIsEnabled");
                }
            }
        }

        /// <summary>
        /// Progress bar value, always 0 to 100 in steps of 20, set together with the matching
        /// ProcessPercentage2 text in the progress handler.
        /// </summary>
        private int processValue2;
        public int ProcessValue2
        {
            get
            {
                return processValue2;
            }
            set
            {
                if (processValue2 != value)
                {
                    this.processValue2 = value;
                    RaisePropertyChanged("ProcessValue2");
                }
            }
        }

        /// <summary>
        /// Percentage label shown beside the bar, e.g. "40%" when ProcessValue2 is 40.
        /// </summary>
        private string processPercentage2;
        public string ProcessPercentage2
        {
            get
            {
                return processPercentage2;
            }
            set
            {
                if (processPercentage2 != value)
                {
                    this.processPercentage2 = value;
                    RaisePropertyChanged("ProcessPercentage2");
                }
            }
        }

        /// <summary>
        /// Status line that names the detection step about to run, set in the same switch as the
        /// bar.
        /// </summary>
        private string processContent2;
        public string ProcessContent2
        {
            get
            {
                return processContent2;
            }
            set
            {
                if (processContent2 != value)
                {
                    this.processContent2 = value;
                    RaisePropertyChanged("ProcessContent2");
                }
            }
        }

        /// <summary>
        /// Rows of the result table. The getter creates the collection on first use, so the Clear
        /// and Add calls in this class never meet null.
        /// </summary>
        public ObservableCollection<DetectEnvironResult> detectResults;
        public ObservableCollection<DetectEnvironResult> DetectResults
        {
            get
            {
                return detectResults ?? (detectResults = new ObservableCollection<DetectEnvironResult>());
            }
            set
            {
                if (this.detectResults != value)
                {
                    this.detectResults = value;
                    RaisePropertyChanged("DetectResults");
                }
            }
        }

        /// <summary>
        /// Starts hidden, is hidden again whenever a run starts and is shown only by the completion
        /// handler.
        /// </summary>
        private Visibility finalScoreIsDisplay = Visibility.Hidden;
        public Visibility FinalScoreIsDisplay
        {
            get
            {
                return finalScoreIsDisplay;
            }
            set
            {
                if (finalScoreIsDisplay != value)
                {
                    this.finalScoreIsDisplay = value;
                    RaisePropertyChanged("FinalScoreIsDisplay");
                }
            }
        }

        /// <summary>
        /// Weighted total of the CPU, memory and disk scores. It is reset to 0 at each start,
        /// raised step by step in the progress handler, and read later by LoadDetectReport and the
        /// config command.
        /// </summary>
        private int hardScore = 0;
        public int HardScore
        {
            get { return hardScore; }
            set
            {
                if (hardScore != value)
                {
                    this.hardScore = value;
                    RaisePropertyChanged("HardScore");
                }
            }
        }

        /// <summary>
        /// Starts as "Red", the colour of the 0-50 band that a fresh score of 0 falls in.
        /// </summary>
        private string hardScoreForeground = "Red";
        public string HardScoreForeground
        {
            get { return hardScoreForeground; }
            set
            {
                if (hardScoreForeground != value)
                {
                    this.hardScoreForeground = value;
                    RaisePropertyChanged("HardScoreForeground");
                }
            }
        }

        private bool tab2PreIsEnabled;
        public bool Tab2PreIsEnabled
        {
            get
            {
                return tab2PreIsEnabled;
            }
            set
            {
                if (tab2PreIsEnabled != value)
                {
                    this.tab2PreIsEnabled = value;
                    RaisePropertyChanged("Tab2PreIsEnabled");
                }
            }
        }

        /// <summary>
        /// False on entering step two; only the final progress report (value 5) turns it on, so
        /// step three cannot be reached before a run has finished its last step.
        /// </summary>
        private bool tab2NextIsEnabled;
        public bool Tab2NextIsEnabled
        {
            get
            {
                return tab2NextIsEnabled;
            }
            set
            {
                if (tab2NextIsEnabled != value)
                {
                    this.tab2NextIsEnabled = value;
                    RaisePropertyChanged("Tab2NextIsEnabled");
                }
            }
        }


        private bool tab3;
        public bool Tab3
        {
            get
            {
                return tab3;
            }
            set
            {
                if (tab3 != value)
                {
                    this.tab3 = value;
                    RaisePropertyChanged("Tab3");
                }
            }
        }


        /// <summary>
        /// Main report sentence, chosen by LoadDetectReport from the score band.
        /// </summary>
        private string detectReportContent1Text;
        public string DetectReportContent1Text
        {
            get
            {
                return detectReportContent1Text;
            }
            set
            {
                if (detectReportContent1Text != value)
                {
                    this.detectReportContent1Text = value;
                    RaisePropertyChanged("DetectReportContent1Text");
                }
            }
        }

        /// <summary>
        /// Colour of the second report line; only the two lower bands set it, and the upper bands
        /// leave the previous value in place.
        /// </summary>
        private string detectReportContent2Foreground;
        public string DetectReportContent2Foreground
        {
            get
            {
                return detectReportContent2Foreground;
            }
            set
            {
                if (detectReportContent2Foreground != value)
                {
                    this.detectReportContent2Foreground = value;
                    RaisePropertyChanged("DetectReportContent2Foreground");
                }
            }
        }

        private string detectReportContent2Text;
        public string DetectReportContent2Text
        {
            get
            {
                return detectReportContent2Text;
            }
            set
            {
                if (detectReportContent2Text != value)
                {
                    this.detectReportContent2Text = value;
                    RaisePropertyChanged("DetectReportContent2Text");
                }
            }
        }

        /// <summary>
        /// Which profile the config command writes: 0 scales sizes with HardScore, any other value
        /// writes fixed sizes. StepTo(3) resets it to 0.
        /// </summary>
        private int changeConfigSelectedIndex = 0;
        public int ChangeConfigSelectedIndex
        {
            get
            {
                return changeConfigSelectedIndex;
            }
            set
            {
                if (changeConfigSelectedIndex != value)
                {
                    this.changeConfigSelectedIndex = value;
                    RaisePropertyChanged("ChangeConfigSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Status text of the config step; every outcome writes the same text that it shows in the
        /// message box.
        /// </summary>
        private string processContent3;
        public string ProcessContent3
        {
            get
            {
                return processContent3;
            }
            set
            {
                if (processContent3 != value)
                {
                    this.processContent3 = value;
                    RaisePropertyChanged("ProcessContent3");
                }
            }
        }
        #endregion

        #region 绑定命令
        /// <summary>
        /// The command properties below are set once in the constructor and each forwards to one of
        /// the Execute methods further down.
        /// </summary>
        private DelegateCommand tab1NextIsCommand;
        public DelegateCommand Tab1NextIsCommand
        {
            get { return tab1NextIsCommand; }
            set { tab1NextIsCommand = value; }
        }

        private DelegateCommand tab2PreIsCommand;
        public DelegateCommand Tab2PreIsCommand
        {
            get { return tab2PreIsCommand; }
            set { tab2PreIsCommand = value; }
        }

        private DelegateCommand tab2NextIsCommand;
        public DelegateCommand Tab2NextIsCommand
        {
            get { return tab2NextIsCommand; }
            set { tab2NextIsCommand = value; }
        }

        private DelegateCommand detectCommand;
        public DelegateCommand DetectCommand
        {
            get { return detectCommand; }
            set { detectCommand = value; }
        }

        private DelegateCommand changeConfigInfoCommand;
        public DelegateCommand ChangeConfigInfoCommand
        {
            get { return changeConfigInfoCommand; }
            set { changeConfigInfoCommand = value; }
        }

        private DelegateCommand tab3PreIsCommand;
        public DelegateCommand Tab3PreIsCommand
        {
            get { return tab3PreIsCommand; }
            set { tab3PreIsCommand = value; }
        }

        #endregion

        #region 执行逻辑

        /// <summary>
        /// The single worker used both by StepTo and by the Detect command; its handlers are
        /// attached in Init.
        /// </summary>
        BackgroundWorker BackgroundWorker1 = new BackgroundWorker();

        /// <summary>
        /// Sets up the worker and shows step one. Calling it twice would attach every handler a
        /// second time, and each event would then run its handler twice.
        /// </summary>
        public void Init()
        {
            //允许进度报告
            BackgroundWorker1.WorkerReportsProgress = true;
            //允许中断方式
            BackgroundWorker1.WorkerSupportsCancellation = true;

            //创建处理函数
            BackgroundWorker1.DoWork += new DoWorkEventHandler(BackgroundWorker1_DoWork);
            BackgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker1_ProgressChanged);
            BackgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker1_RunWorkerCompleted);

            // Shows step one only; the worker is not started here.
            StepTo(1);
        }


        /// <summary>
        /// Switches the wizard to step 1, 2 or 3. An index of 2 with an option of 1 also starts a
        /// detection run; every other combination only changes flags and the selected tab.
        /// </summary>
        private void StepTo(int index, int option = 0)
        {

            if (index == 1)
            {
                Tab1 = true;
                Tab2 = false;
                Tab3 = false;
                DetectIsEnabled = false;

                Tab1NextIsEnabled = true;
                Tab2PreIsEnabled = false;
                Tab2NextIsEnabled = false;
                TabControlSelectedIndex = 0;
            }
            else if (index == 2)
            {
                Tab1 = false;
                Tab2 = true;
                Tab3 = false;
                DetectIsEnabled = true;

                Tab1NextIsEnabled = false;
                Tab2PreIsEnabled = true;
                Tab2NextIsEnabled = false;
                TabControlSelectedIndex = 1;
            }
            else if (index == 3)
            {
                Tab1 = false;
                Tab2 = false;
                Tab3 = true;
                DetectIsEnabled = false;

                Tab1NextIsEnabled = false;
                Tab2PreIsEnabled = false;
                Tab2NextIsEnabled = false;

                // Step three always opens with the score-based profile selected.
                ChangeConfigSelectedIndex = 0;

                TabControlSelectedIndex = 2;
            }
            else
            {
                Tab1 = false;
                Tab2 = false;
                Tab3 = false;
                TabControlSelectedIndex = 0;
            }
            // Only the path from step one passes option 1. Returning from step three calls
            // StepTo(2) without it, so earlier results and HardScore are kept.
            if (index == 2 && option == 1)
            {
                if (BackgroundWorker1.IsBusy)
                {
                    // The earlier run is still going; its completion turns detection back on.
                    DetectIsEnabled = false;
                    return;
                }
                // The reset has to come before the start, because the progress handler adds to
                // HardScore and appends rows instead of replacing them.
                HardScore = 0;
                this.DetectResults.Clear();
                DetectIsEnabled = false;
                BackgroundWorker1.RunWorkerAsync();
                FinalScoreIsDisplay = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Every move forward from step one starts a new detection run.
        /// </summary>
        private void Tab1NextIsCommandExecute()
        {
            StepTo(2, 1);

        }

        private void Tab2PreIsCommandExecute()
        {
            StepTo(1);

        }

        /// <summary>
        /// Opens step three with all navigation buttons off; only Tab3PreIsCommand leads back from
        /// there.
        /// </summary>
        private void Tab2NextIsCommandExecute()
        {
            StepTo(3);

        }

        /// <summary>
        /// Runs the same reset and start as StepTo's option path, without the IsBusy check.
        /// </summary>
        private void DetectCommandExecute()
        {
            HardScore = 0;
            this.DetectResults.Clear();
            DetectIsEnabled = false;
            BackgroundWorker1.RunWorkerAsync();
            FinalScoreIsDisplay = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on a worker thread and performs the checks in a fixed order, reporting progress
        /// values 0 to 5. Each check returns a (score, description, error) tuple that is passed
        /// unchanged as UserState.
        /// </summary>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                #region 工作内容
                //报告进程进度
                BackgroundWorker1.ReportProgress(0, new Tuple<int, string, string>(0, "", ""));

                // For the account step, Item1 holds the account id rather than a score, and Item2
                // holds the mobile number.
                var result = GetBelrariaAccount();
                //报告进程进度
                BackgroundWorker1.ReportProgress(1, result);
                // Together with the 2100 ms pauses below, this spaces the steps about two seconds
                // apart, longer when AccountId is already set because each hardware check also
                // sleeps 1500 ms.
                Thread.Sleep(2500);

                //报告进程进度
                var cpuinfo = GetCPUInfo();
                BackgroundWorker1.ReportProgress(2, cpuinfo);
                Thread.Sleep(2100);

                var meminfo = GetMemoryInfo();
                //报告进程进度
                BackgroundWorker1.ReportProgress(3, meminfo);
                Thread.Sleep(2100);


                var diskinfo = GetDiskInfo();
                //报告进程进度
                BackgroundWorker1.ReportProgress(4, diskinfo);
                Thread.Sleep(2100);

                // Progress 5 sends the disk tuple again because the handler casts UserState for
                // every value above 0, and a null there would fail the Item1 reads.
                BackgroundWorker1.ReportProgress(5, diskinfo);

                #endregion
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed, so the worker still completes normally and
                // the completion handler reports whatever score had been gathered by then.
                Logger.InfoFormat("【DoWork】{0}", ex);
            }

        }

        /// <summary>
        /// 任务进度改变事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">包含事件相关数据的准备</param>
        private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, which for a WPF caller is the thread that called
            // RunWorkerAsync. While no account id is known, each update is delayed by 300 ms.
            if (AccountId <= 0) Thread.Sleep(300);

            int progressValue = e.ProgressPercentage;
            if (progressValue > 0)
            {
                // Progress values 1 to 5 all carry a Tuple<int, string, string>; value 0 never
                // reaches this cast.
                var detectResult = (Tuple<int, string, string>)e.UserState;

                DetectEnvironResult result = new DetectEnvironResult();
                result.Index = progressValue;
                result.Project = GetProcessNameById(progressValue);
                // Steps 1 to 4 each add one row. Step 5 adds a row only in the low-score case
                // below.
                if (progressValue < 5)
                {
                    if (progressValue == 1)
                    {
                        // The account row gets a fixed activated or not-activated label and a
                        // score of 100 or 0, and that score is not added to HardScore.
                        result.Name = detectResult.Item1 <= 0 ? "淘打未激活" : "淘打已激活";
                        result.Score = detectResult.Item1 <= 0 ? 0 : 100;
                    }
                    else
                    {
                        // A hardware row shows the description when its score is above 0 and the
                        // error text from Item3 otherwise, since each check returns 0 with a
                        // message when it fails.
                        result.Name = detectResult.Item1 <= 0 ? detectResult.Item3 : detectResult.Item2;
                        result.Score = detectResult.Item1 <= 0 ? 0 : detectResult.Item1;
                    }
                    DetectResults.Add(result);
                }


                // CPU counts 30%, memory 40% and disk 30%, each rounded with Convert.ToInt32. For
                // CPU 80, memory 68 and disk 90: 24 + 27 (27.2) + 27 = 78.
                switch (progressValue)
                {
                    case 1: if (detectResult.Item1 > 0)
                        {
                            AccountId = detectResult.Item1;
                            // long.Parse throws when the mobile text is not a plain number, and
                            // that exception would surface on the UI thread.
                            Mobile = long.Parse(detectResult.Item2);
                        }
                        break;
                    case 2: HardScore = HardScore + Convert.ToInt32(detectResult.Item1 * 0.3); break;
                    case 3: HardScore = HardScore + Convert.ToInt32(detectResult.Item1 * 0.4); break;
                    case 4: HardScore = HardScore + Convert.ToInt32(detectResult.Item1 * 0.3); break;
                    case 5: Tab2NextIsEnabled = true; break;
                }

                // Recoloured after every step, so the colour follows the running total: 0-50 Red,
                // 51-80 Green, above 80 Orange. The total of 78 above is Green.
                if (HardScore <= 50) HardScoreForeground = "Red";
                else if (HardScore <= 80) HardScoreForeground = "Green";
                else HardScoreForeground = "Orange";

                // At the last step the result object built above, labelled by
                // GetProcessNameById(5), is reused. It is added with an error text only when the
                // total is 20 or less, which is also logged as an error.
                if (progressValue == 5)
                {
                    if (HardScore <= 20)
                    {
                        result.Name = "检测错误，请联系技术支持！";
                        result.Score = HardScore;
                        DetectResults.Add(result);
                        Logger.ErrorFormat("【GetScoreInfo】{0}", HardScore);
                    }
                    else
                    {
                        if (AccountId > 0)
                        {
                            Thread.Sleep(1500);
                        }
                    }
                }
            }
            // The status text names the step that comes next, e.g. after the account report (1) it
            // says the CPU is being checked and the bar shows 20.
            switch (progressValue)
            {
                case 0:
                    ProcessContent2 = "正在加载帐号信息";
                    ProcessPercentage2 = "0%";
                    ProcessValue2 = 0;
                    break;
                case 1:
                    ProcessContent2 = "正在检测CPU信息";
                    ProcessPercentage2 = "20%";
                    ProcessValue2 = 20;
                    break;
                case 2:
                    ProcessContent2 = "正在检测内存信息";
                    ProcessPercentage2 = "40%";
                    ProcessValue2 = 40;
                    break;
                case 3:
                    ProcessContent2 = "正在检测硬盘信息";
                    ProcessPercentage2 = "60%";
                    ProcessValue2 = 60;
                    break;
                case 4:
                    ProcessContent2 = "正在计算";
                    ProcessPercentage2 = "80%";
                    ProcessValue2 = 80;
                    break;
                case 5:
                    ProcessContent2 = "检测完成";
                    ProcessPercentage2 = "100%";
                    ProcessValue2 = 100;
                    break;
            }
        }

        /// <summary>
        /// Maps a progress value of 1 to 5 to the project label of its result row; any other value
        /// gives an empty string.
        /// </summary>
        private string GetProcessNameById(int CurrentProcessId)
        {
            string value = "";
            switch (CurrentProcessId)
            {
                case 1:
                    value = "帐号";
                    break;
                case 2:
                    value = "CPU";
                    break;
                case 3:
                    value = "内存";
                    break;
                case 4:
                    value = "硬盘";
                    break;
                case 5:
                    value = "结果";
                    break;
            }
            return value;
        }


        /// <summary>
        /// 任务完成事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">包含事件相关数据的准备</param>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Also runs after DoWork swallowed an exception. It shows the score, allows detection
            // again and writes the report from the current HardScore.
            FinalScoreIsDisplay = Visibility.Visible;
            DetectIsEnabled = true;
            LoadDetectReport();
        }

        /// <summary>
        /// 获取淘打帐号信息
        /// </summary>
        /// <returns>返回 AccountId</returns>
        private Tuple<int, string, string> GetBelrariaAccount()
        {
            // The account is read as JSON from the key the main program keeps it under as it signs in
            // ("lastLogin", stored as "ClastLogin"). A null result means the product is not activated,
            // and Item1 is then 0.
            try
            {
                var account = JsonConvert.DeserializeObject<Account>(new AppConfig().GetByKey("ClastLogin")?.CValue ?? "");
                if (account != null)
                {
                    // Item1 is the account id; the error slot is left empty on success.
                    return new Tuple<int, string, string>(Convert.ToInt32(account.AccountId), account.Mobile, "");
                }

                // Item1 of 0 makes the progress handler label the row as not activated and leave
                // AccountId unchanged.
                return new Tuple<int, string, string>(0, "", "请先激活淘打！");
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【GetBelrariaAccount】{0}", ex);
                return new Tuple<int, string, string>(0, "", "查找帐号出错：" + ex.Message + "！");
            }
        }

        /// <summary>
        /// 获取CPU信息 
        /// </summary>
        /// <returns>返回Tuple<评分, cpu名字></returns>
        private Tuple<int, string, string> GetCPUInfo()
        {
            try
            {
                // Only the first management object is read; any further processors are ignored.
                ManagementObjectCollection cpuinfo = HardHelper.GetCPUInfo();
                ManagementBaseObject info = null;
                foreach (ManagementBaseObject item in cpuinfo)
                {
                    info = item;
                    break;
                }
                if (info == null) return new Tuple<int, string, string>(0, "", "没有找到cpu信息！");

                // Each Parse throws if a property is missing or not numeric, and the catch below
                // then turns that into a 0 score with the message.
                int cpusize = int.Parse(info.Properties["NumberOfCores"].Value.ToString());//cpu几核
                int threads = int.Parse(info.Properties["NumberOfLogicalProcessors"].Value.ToString());//cpu线程数
                string cpuname = info.Properties["Name"].Value.ToString();//cpu名字
                int Frequency = int.Parse(info.Properties["MaxClockSpeed"].Value.ToString()); //cpu主频

                // Logical processors times maximum clock speed in MHz, e.g. 8 threads at 3600
                // gives 28800.
                int cpusum = threads * Frequency;
                int score = 0;

                // The bands join up: 6000 scores 60, 10000 scores 70, 20000 scores 85 and 50000
                // scores 99, with integer division inside each band. 28800 gives 8800*14/30000 =
                // 4, plus 85, so 89. 4 threads at 2000 gives 8000, which scores 60 + 5 = 65.
                if (cpusum <= 6000)
                {
                    score = cpusum / 100;
                }
                else if (cpusum > 50000)
                {
                    score = 100;
                }
                else if (cpusum > 6000 && cpusum <= 10000)
                {
                    score = ((cpusum - 6000) * 10 / 4000) + 60;
                }
                else if (cpusum > 10000 && cpusum <= 20000)
                {
                    score = ((cpusum - 10000) * 15 / 10000) + 70;
                }
                else if (cpusum > 20000 && cpusum <= 50000)
                {
                    score = ((cpusum - 20000) * 14 / 30000) + 85;
                }

                // This pause and the matching ones in the memory and disk checks happen only once
                // an account id has been recorded.
                if (AccountId > 0)
                {
                    Thread.Sleep(1500);
                }
                Logger.InfoFormat("【GetCPUInfo】{0}，{1}，{2}，{3},{4}", new object[] { cpuname, threads, Frequency, cpusum, score });
                return new Tuple<int, string, string>(score, cpuname, "");
            }
            catch (Exception ex)
            {
                return new Tuple<int, string, string>(0, "", "获取CPU信息失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        /// <returns>返回Tuple<评分, 内存信息></returns>
        private Tuple<int, string, string> GetMemoryInfo()
        {
            try
            {
                // Reads TotalPhysicalMemory, in bytes, from the first object only.
                ManagementObjectCollection memoryinfo = HardHelper.GetPhysicalMemory();
                ManagementBaseObject info = null;
                foreach (ManagementBaseObject item in memoryinfo)
                {
                    info = item;
                    break;
                }
                if (info == null) return new Tuple<int, string, string>(0, "", "没有找到内存信息！");

                long capacity = long.Parse(info.Properties["TotalPhysicalMemory"].Value.ToString());
                int score = 0;

                // Works in whole GiB because of integer division. Up to 4 GiB each GiB gives 15
                // (3.9 GiB counts as 3, so 45; 4 GiB gives 60). Up to 24 GiB the score is (GiB -
                // 4) * 2 + 60, so 8 GiB gives 68 and 24 GiB gives 100. Above 24 GiB it is always
                // 100.
                if (capacity <= 4294967296)
                {
                    score = Convert.ToInt32((capacity / 1024 / 1024 / 1024) * 15);
                }
                else if (capacity > 25769803776)
                {
                    score = 100;
                }
                else
                {
                    score = Convert.ToInt32((((capacity / 1024 / 1024 / 1024) - 4) * 2) + 60);
                }

                // The readable size becomes the row description shown in the table.
                string capacityStr = string.Format("{0}", FileHelper.HumanReadableFilesize(capacity));

                if (AccountId > 0)
                {
                    Thread.Sleep(1500);
                }
                Logger.InfoFormat("【GetMemoryInfo】{0}，{1}，{2}", capacityStr, capacity, score);
                return new Tuple<int, string, string>(score, capacityStr, "");
            }
            catch (Exception ex)
            {
                return new Tuple<int, string, string>(0, "", "获取内存信息失败：" + ex.Message);
            }
        }


        /// <summary>
        /// Divides by 1024 until the value is below 1024 and then rounds to a whole number with
        /// Math.Round's to-even rule, e.g. 1536 gives 1.5 and then "2KB". The unit table stops at
        /// PB.
        /// </summary>
        private string HumanReadableFilesize(double size)
        {
            String[] units = new String[] { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size) + units[i];

        }

        /// <summary>
        /// 获取硬盘信息
        /// </summary>
        /// <returns>返回Tuple<评分, 硬盘信息></returns>
        private Tuple<int, string, string> GetDiskInfo()
        {
            try
            {
                //检查是否固态硬盘
                List<DriveInfo> diskinfo = HardHelper.GetDiskInfo();
                // A null or empty drive list ends the check with score 0 and an error message.
                if (diskinfo == null || diskinfo.Count <= 0) return new Tuple<int, string, string>(0, "", "没有找到硬盘信息！");
                string ssdChar = "";
                long SSDFreeCapacity = 0;
                foreach (var d in diskinfo)
                {
                    // Drive names such as "C:\" become the bare letter "C" for the seek-penalty
                    // check.
                    string dchar = d.Name.Replace(":\\", "");
                    bool isSolidStateDevice = SSDDiskHelper.isSSDBySeekPenalty(dchar);
                    if (isSolidStateDevice)
                    {
                        ssdChar = ssdChar + dchar + ",";
                        SSDFreeCapacity += d.AvailableFreeSpace;
                    }
                }
                // Removes the comma left after the last letter, e.g. "C,D," becomes "C,D".
                if (!string.IsNullOrWhiteSpace(ssdChar))
                    ssdChar = ssdChar.Substring(0, ssdChar.Length - 1);

                string content = string.IsNullOrWhiteSpace(ssdChar) ? "如果有固态硬盘，会更好" : string.Format("找到了固态硬盘，盘符是：{0}，可用容量：{1}", ssdChar, FileHelper.HumanReadableFilesize(SSDFreeCapacity));
                // Uses the total free space of all solid-state drives found; with none the total
                // is 0 and the score is 50.
                int score = GetDiskScore(SSDFreeCapacity);
                if (ssdChar.Length <= 0) ssdChar = "none";
                if (AccountId > 0)
                {
                    Thread.Sleep(1500);
                }
                Logger.InfoFormat("【GetDiskInfo】{0}，{1}，{2}", SSDFreeCapacity, score, content);
                return new Tuple<int, string, string>(score, content, "");
            }
            catch (Exception ex)
            {
                return new Tuple<int, string, string>(0, "", "获取硬盘信息失败：" + ex.Message);
            }

        }

        /// <summary>
        /// Free solid-state space in bytes is mapped to a score: 0 or less gives 50, below 2 GiB
        /// gives 70, below 20 GiB gives 80, below 100 GiB gives 90, below 200 GiB gives 95, and
        /// anything larger gives 100.
        /// </summary>
        private int GetDiskScore(long SSDFreeCapacity)
        {

            if (SSDFreeCapacity <= 0) return 50;
            if (SSDFreeCapacity < 2147483648) return 70;
            if (SSDFreeCapacity < 21474836480) return 80;
            if (SSDFreeCapacity < 107374182400) return 90;
            if (SSDFreeCapacity < 214748364800) return 95;
            return 100;

        }

        /// <summary>
        /// Picks the report from the final HardScore: 80 and up, 50-79, 30-49, below 30. The top
        /// two bands clear the second line, while the lower two fill it and colour it red.
        /// </summary>
        private void LoadDetectReport()
        {
            if (HardScore >= 80)
            {
                this.DetectReportContent1Text = "恭喜！您的电脑性能卓越，可以充分使用淘打，建议您使用最优配置优化至最佳的体验！";
                this.DetectReportContent2Text = "";
            }
            else if (HardScore >= 50)
            {
                this.DetectReportContent1Text = "恭喜！您的电脑性能良好，可以正常使用淘打，建议您使用最优配置优化至更佳的体验！";
                this.DetectReportContent2Text = "";
            }
            else if (HardScore >= 30)
            {
                this.DetectReportContent1Text = "您的电脑性能较差，可以使用淘打，建议您使用最优配置改善体验！";
                this.DetectReportContent2Text = "购置新硬件将使您的淘打速度提升5倍！";
                this.DetectReportContent2Foreground = "Red";
            }
            else
            {
                this.DetectReportContent1Text = "您的电脑性能不如意，勉强可以使用淘打，目前建议您选用最优配置进行优化！";
                this.DetectReportContent2Text = "请尽快购置新硬件提高较低分数的硬件！";
                this.DetectReportContent2Foreground = "Red";
            }
        }

        /// <summary>
        /// 通用配置项
        /// </summary>
        /// <param name="path">配置文件路径</param>
        private void SetCommonConfigInfo(string path)
        {

            if (!string.IsNullOrWhiteSpace(IniAccess.GetString(path, sectionName, "log-bin", "")))
                IniAccess.DelKey(path, sectionName, "log-bin");
            if (!string.IsNullOrWhiteSpace(IniAccess.GetString(path, sectionName, "binlog_format", "")))
                IniAccess.DelKey(path, sectionName, "binlog_format");
            // The default passed in equals the target value, so a missing key reads as already
            // correct and is not added. Only a key that is present with a different value gets
            // rewritten.
            string myisam_max_sort_file_size = IniAccess.GetString(path, sectionName, "myisam_max_sort_file_size", "2G");
            if (!myisam_max_sort_file_size.Equals("2G"))
                IniAccess.WriteString(path, sectionName, "myisam_max_sort_file_size", "2G");

            //#Redo日志大小的设置
            string innodb_log_buffer_size = IniAccess.GetString(path, sectionName, "innodb_log_buffer_size", "2M");
            if (!innodb_log_buffer_size.Equals("2M"))
                IniAccess.WriteString(path, sectionName, "innodb_log_buffer_size", "2M");

            string innodb_log_file_size = IniAccess.GetString(path, sectionName, "innodb_log_file_size", "4M");
            if (!innodb_log_file_size.Equals("4M"))
                IniAccess.WriteString(path, sectionName, "innodb_log_file_size", "4M");

            string tmp_table_size = IniAccess.GetString(path, sectionName, "tmp_table_size", "256M");
            if (!tmp_table_size.Equals("256M"))
                IniAccess.WriteString(path, sectionName, "tmp_table_size", "256M");
        }

        /// <summary>
        /// Finds the config file through the registry, applies the common settings and then writes
        /// three buffer sizes. Every failure is reported through ProcessContent3 and a message box,
        /// and nothing is thrown out of the command.
        /// </summary>
        private void ChangeConfigInfoCommandExecute()
        {
            try
            {
                // Registry.GetValue returns null when the key does not exist and the given "" when
                // only the value is missing; both cases stop here.
                object installLocation = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Zenmetra", "InstallLocation", "");
                if (installLocation == null || string.IsNullOrEmpty(installLocation.ToString()))
                {
                    ProcessContent3 = "没有找到淘打安装目录！";
                    UIHelper.ShowMessage("没有找到淘打安装目录！");
                    return;
                }
                string dataPath = installLocation != null && !string.IsNullOrEmpty(installLocation.ToString()) ?
                    System.IO.Path.Combine(installLocation.ToString(), "data") : SysConfig.DataRootPath;
                // The file is expected at <install location>\data\db\my.ini; if it is absent
                // nothing is written.
                string iniPath = System.IO.Path.Combine(dataPath, @"db\my.ini");
                if (!System.IO.File.Exists(iniPath))
                {
                    ProcessContent3 = "没有找到淘打配置文件！";
                    UIHelper.ShowMessage("没有找到淘打配置文件！");
                    return;
                }

                SetCommonConfigInfo(iniPath);


                // Profile 0 uses the HardScore of the last detection run, or 0 if none ran, which
                // selects the smallest sizes. A score of 78 gives key_buffer_size 1024M,
                // sort_buffer_size 16M and innodb_buffer_pool_size 1536M.
                if (ChangeConfigSelectedIndex == 0)
                {
                    if (HardScore <= 20)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "16M");
                    }
                    else if (HardScore <= 30)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "32M");
                    }
                    else if (HardScore <= 40)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "64M");
                    }
                    else if (HardScore <= 50)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "128M");
                    }
                    else if (HardScore <= 60)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "256M");
                    }
                    else if (HardScore <= 70)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "512M");
                    }
                    else if (HardScore <= 90)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "1024M");
                    }
                    else
                    {
                        IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "1536M");
                    }

                    // Same score bands as above: 20, 30, 40, 50, 60, 70, 90, then everything
                    // higher.
                    if (HardScore <= 20)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "256K");
                    }
                    else if (HardScore <= 30)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "512K");
                    }
                    else if (HardScore <= 40)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "1M");
                    }
                    else if (HardScore <= 50)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "2M");
                    }
                    else if (HardScore <= 60)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "4M");
                    }
                    else if (HardScore <= 70)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "8M");
                    }
                    else if (HardScore <= 90)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "16M");
                    }
                    else
                    {
                        IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "32M");
                    }

                    // Same bands again; at each step the buffer pool size is about double the key
                    // buffer size.
                    if (HardScore <= 20)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "32M");
                    }
                    else if (HardScore <= 30)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "64M");
                    }
                    else if (HardScore <= 40)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "128M");
                    }
                    else if (HardScore <= 50)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "256M");
                    }
                    else if (HardScore <= 60)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "512M");
                    }
                    else if (HardScore <= 70)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "1024M");
                    }
                    else if (HardScore <= 90)
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "1536M");
                    }
                    else
                    {
                        IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "2048M");
                    }
                }
                else
                {
                    // Any profile other than 0 writes fixed middle-sized values regardless of the
                    // score.
                    SetCommonConfigInfo(iniPath);

                    IniAccess.WriteString(iniPath, sectionName, "key_buffer_size", "64M");
                    IniAccess.WriteString(iniPath, sectionName, "sort_buffer_size", "1M");
                    IniAccess.WriteString(iniPath, sectionName, "innodb_buffer_pool_size", "64M");
                }
                // Reached only when every write above returned without throwing.
                ProcessContent3 = "修改成功，关闭淘打，重启电脑才能生效！";
                UIHelper.ShowMessage("修改成功，关闭淘打，重启电脑才能生效！");
            }
            catch (Exception ex)
            {
                // An exception from any registry, file or ini call ends the command here, and keys
                // written before the failure stay written.
                ProcessContent3 = "修改配置出错：" + ex.Message + "！";
                UIHelper.ShowMessage("修改配置出错：" + ex.Message + "！");
            }
        }


        /// <summary>
        /// Goes back to step two without option 1, so the previous results, score and report stay
        /// as they were.
        /// </summary>
        private void Tab3PreIsCommandExecute()
        {
            StepTo(2);

        }
        #endregion


    }

    /// <summary>
    /// One row of the detection table. Index is the progress step from 1 to 5, Project is the step
    /// label, Name is the description or error text and Score is that step's own score.
    /// </summary>
    public class DetectEnvironResult
    {
        public int Index { get; set; }
        public string Project { get; set; }
        public string Name { get; set; }
        public int Score { get; set; }
    }
}
