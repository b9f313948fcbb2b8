/*
 * Processes the bound orders one by one on a BackgroundWorker. For each order it calls
 * LogisticsQueryHelper, looks up the carrier by the returned code, finds a delivery form with the
 * same code, and on success writes the form and carrier name back to the order and saves it. Each
 * order produces one LogisticsTrade row, handed over through ReportProgress; the UI-thread
 * ProgressChanged handler appends it to Trades and refreshes the tally in StateMsg. The start
 * command launches the worker only when it is idle. The worker and both handlers share the two
 * counters, and IsEnabled is switched off during the loop and back on at completion.
 */
#region 命名空间

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DevExpress.Mvvm;
using LogisticsSync;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Window = System.Windows.Window;

#endregion

namespace ShipmentTracking
{
    /// <summary>
    ///     物流官方接口
    /// </summary>
    internal class ShipmentTrackingViewModel : ZenmetraViewModel
    {
        /// <summary>
        ///     日志
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType
            );

        /// <summary>
        ///     配置信息
        /// </summary>
        private readonly string _optionViewModel;

        /// <summary>
        ///     快递公司信息表
        /// </summary>
        private readonly global::Zenmetra.BLL.DlyCorp _sendCompany;

        /// <summary>
        ///     订单
        /// </summary>
        private readonly global::Zenmetra.BLL.Trade _trade;

        /// <summary>
        ///     用户发货单
        /// </summary>
        private readonly global::Zenmetra.BLL.UserDlyForms _userDlyForms;

        /// <summary>
        ///     当前窗体
        /// </summary>
        private readonly Window _window;

        /// <summary>
        ///     绑定的数据集
        /// </summary>
        private readonly List<TradeInfo> _items;

        /// <summary>
        ///     登录信息
        /// </summary>
        private readonly LoginInfo _loginInfo;

        /// <summary>
        ///     按钮提示
        /// </summary>
        private string _btnMsg;

        /// <summary>
        ///     错误数量
        /// </summary>
        private int _errorCount;

        /// <summary>
        ///     是否启用
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        ///     消息提示
        /// </summary>
        private string _message;

        /// <summary>
        ///     状态提示
        /// </summary>
        private string _stateMsg;

        /// <summary>
        ///     操作工作单
        /// </summary>
        private readonly BackgroundWorker _worker;

        /// <summary>
        ///     成功数量
        /// </summary>
        private int _succeedCount;

        /// <summary>
        ///     订单状态操作信息
        /// </summary>
        private ObservableCollection<LogisticsTrade> _trades;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ShipmentTrackingViewModel"/> class.
        /// </summary>
        /// <param name="items">绑定的数据集</param>
        /// <param name="loginInfo">登录信息</param>
        /// <param name="window">当前窗体</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ShipmentTrackingViewModel(List<TradeInfo> items, LoginInfo loginInfo, Window window)
        {
            // The business-layer objects are created once per view model and reused for every
            // order in every run.
            this._sendCompany = new global::Zenmetra.BLL.DlyCorp(); // 快递公司信息表
            this._optionViewModel = "IntelligentlogisticsViewModel.OptionViewModel.Value"; // 配置信息
            this._trade = new global::Zenmetra.BLL.Trade();
            this._userDlyForms = new global::Zenmetra.BLL.UserDlyForms(); // 用户发货单
            // The caller's list is kept by reference, so the worker changes the caller's own
            // TradeInfo objects. Adding to or removing from the list during a run would make the
            // worker's foreach throw.
            this._items = items; // 绑定的数据集
            this._loginInfo = loginInfo; // 登录信息
            this._window = window; // 当前窗体
            // Trades starts empty and is only ever appended to, so rows from earlier runs remain
            // after a new run starts.
            this.Trades = new ObservableCollection<LogisticsTrade>(); // 订单状态操作信息
            this.StartCommand = new DelegateCommand(this.Start); // 开始操作
            this.SetCommand = new DelegateCommand(this.OpenSettings); // 设置操作
            this.BtnMsg = "开 始"; // 按钮提示
            this.IsEnabled = true; // 是否启用

            // 操作工作单
            this._worker = new BackgroundWorker();
            // ReportProgress throws unless WorkerReportsProgress is true, and the loop reports
            // once per order, so this flag must stay set.
            this._worker.WorkerReportsProgress = true;
            this._worker.WorkerSupportsCancellation = true;
            // The handlers are attached once here, so repeated runs reuse the same subscriptions
            // instead of stacking new ones.
            this._worker.DoWork += this.WorkerDoWork;
            this._worker.ProgressChanged += this.WorkerProgressChanged;
            this._worker.RunWorkerCompleted += this.WorkerRunWorkerCompleted;
        }

        /// <summary>
        /// Gets or sets the set command.
        /// </summary>
        /// <value>
        /// The set command.
        /// </value>
        public DelegateCommand SetCommand { get; set; }

        /// <summary>
        /// Sets the command.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenSettings()
        {
            // The dialog receives the same list instance and login object that the worker later
            // iterates.
            var settingsWindow = new Zenmetra.Views.Intelligentlogistics(
                this._items, 
                this._loginInfo
                ); //// 设置窗体
            // ShowDialog blocks until the settings window closes.
            settingsWindow.ShowDialog();
        }

        /// <summary>
        ///     响应开始按钮
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Start()
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is busy, so a
            // start pressed during a run is ignored.
            if (this._worker.IsBusy)
            {
                return;
            }

            // RunWorkerAsync returns at once and runs WorkerDoWork on a thread-pool thread.
            this._worker.RunWorkerAsync();
        }

        /// <summary>
        ///     操作工作单
        /// </summary>
        /// <param name="sender">响应对象</param>
        /// <param name="e">事件对象</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Both counters are reset at the start of each run; the progress and completion
            // handlers read them to build their messages.
            this._errorCount = 0; // 错误数量
            this._succeedCount = 0; // 成功数量

            // 循环操作
            foreach (TradeInfo item in this._items)
            {
                // 创建订单状态操作信息
                var logisticsTrade = new LogisticsTrade();
                // The row is created before the try, so the finally block can still report it when
                // an exception escapes; such a row goes out with whatever fields were set before
                // the throw.
                try
                {
                    // Set on every iteration; only the completion handler sets it back to true.
                    this.IsEnabled = false;

                    // 调用智能物流接口
                    string errorMsg = "";
                    
                    // errorMsg is filled through the out parameter. A non-blank errorMsg or
                    // response.IsError sends the order down the failure branch.
                    var response = LogisticsQueryHelper.QueryCainiaoLogistics(
                    this._loginInfo, 
                    item, 
                    out errorMsg
                    );

                    // This progress text is replaced later in the same iteration by the outcome
                    // message.
                    this.Message = "正在处理订单, " + item.TradeNo;

                    if (response.IsError || !string.IsNullOrWhiteSpace(errorMsg))
                    {
                        this.Message = response.ErrMsg;
                        // The status prefers the response's ErrMsg and falls back to errorMsg only
                        // when ErrMsg is blank; for example, ErrMsg "" with errorMsg "timeout"
                        // gives "不支持 : timeout".
                        logisticsTrade.Status = "不支持 : " + (string.IsNullOrWhiteSpace(response.ErrMsg) ? errorMsg : response.ErrMsg);
                        logisticsTrade.TradeNo = item.TradeNo;
                        logisticsTrade.Color = "Red";                        
                        this._errorCount++;

                        // This final failure message replaces the one set just above from ErrMsg
                        // alone.
                        this.Message = "订单 : " + item.TradeNo + " 不支持批量更改物流公司"
                                       + (string.IsNullOrWhiteSpace(response.ErrMsg) ? errorMsg : response.ErrMsg);
                    }
                    else
                    {
                        // 获取快递公司信息 
                        var dlyCorp = this._sendCompany.GetByTBCode(response.IntelliLogisticsResult.CpCode);
                        // The carrier and the delivery form are both resolved from the same CpCode
                        // returned by the query.
                        logisticsTrade.TradeNo = item.TradeNo;

                        // 获取发货单
                        var userDlyForm = this.GetUserDlyForm(response.IntelliLogisticsResult.CpCode);

                        // 找不到发货单记录失败
                        if (userDlyForm == null)
                        {
                            // When no delivery form matches the code, the order counts as a
                            // failure, the row is marked red, and the company is left empty.
                            logisticsTrade.DlyForm = userDlyForm == null ? "" : userDlyForm.FormName; // 发货单
                            logisticsTrade.Color = "Red"; // 失败
                            logisticsTrade.Company = ""; // 快递公司

                            // The carrier name comes from the lookup by CpCode; for example, a
                            // carrier named X gives "更改失败 : X, 平台不支持.".
                            var failMessage = "更改失败 : " + dlyCorp.Name + ", 平台不支持.";

                            logisticsTrade.Status = failMessage; // 物流状态
                            this.Message = failMessage;

                            this._errorCount++;
                        }
                        else
                        {
                            // 推单信息                    
                            logisticsTrade.DlyForm = userDlyForm.FormName; // 发货单
                            logisticsTrade.Color = "Green"; // 成功
                            logisticsTrade.Company = dlyCorp.Name; // 快递公司
                            logisticsTrade.Status = "更改成功"; // 更改成功

                            var successFormat = "更改成功, 订单:{0} 物流公司已经改为 {1} 。";

                            // The placeholders are filled in order: {0} takes the order number and
                            // {1} the carrier name just stored on the row.
                            this.Message = string.Format(
                                successFormat,
                                item.TradeNo,
                                logisticsTrade.Company);

                            // 更改订单信息
                            item.DlyForm = userDlyForm.FormName;
                            // The in-memory order changes before Update runs. If Update throws,
                            // the catch logs the error, the success counter is not incremented,
                            // and the object keeps the new values.
                            item.DlyCorp = dlyCorp.Name;
                            
                            // The order counts as a success only once Update returns without
                            // throwing.
                            this._trade.Update(item); // 数据库更新
                            this._succeedCount++;
                        }
                    }

                    // A half-second pause follows each order that finishes without an exception,
                    // so 20 such orders add at least 10 seconds to a run.
                    Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    // An exception increments neither counter; the loop then continues with the
                    // next order.
                    this.Message = ex.Message;
                    // The whole exception object is passed as the format argument, so the log line
                    // carries its full text rather than only the message.
                    Log.ErrorFormat("察看物流公司设置出错. 异常消息: {0}", ex);
                }
                finally
                {
                    // Progress percentage 0 is fixed; only the row matters. Because this call sits
                    // in finally, every order yields one row in Trades, including orders that
                    // threw.
                    this._worker.ReportProgress(0, logisticsTrade);
                }
            }
        }

        /// <summary>
        ///     用户发货单信息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private UserDlyFormsInfo GetUserDlyForm(string cpcode)
        {
            // The full delivery form list is read without cache on every call, so once for each
            // order that reaches the success path.
            List<UserDlyFormsInfo> userDlyForms = this._userDlyForms.GetListNoCache();

            // Returns the first form whose DlyCorpTBCode equals cpcode under string.Equals, which
            // is ordinal and case-sensitive, or null when no form matches.
            return userDlyForms.FirstOrDefault(r => r.DlyCorpTBCode.Equals(cpcode));
        }

        /// <summary>
        /// Handles the ProgressChanged event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The as cast gives null for any other UserState, and such reports are ignored.
            var logisticsTrade = e.UserState as LogisticsTrade;
            if (logisticsTrade != null)
            {
                this.Trades.Add(logisticsTrade);
                // The worker updates the counters before calling ReportProgress, so the tally
                // already includes the order whose row is being added.
                this.StateMsg = "成功个数: " + this._succeedCount + ", 失败总数: " + this._errorCount;
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after WorkerDoWork returns; the message reports only the
            // success count.
            this.IsEnabled = true;
            this.Message = "工作完成, 成功数量: " + this._succeedCount;
        }

        /// <summary>
        ///     消息提示
        /// </summary>
        public string Message
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._message;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // PropertyChanged is raised only when the value actually differs; strings are
                // compared by value.
                if (this._message != value)
                {
                    this._message = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }

        /// <summary>
        ///     状态提示
        /// </summary>
        public string StateMsg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._stateMsg;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this._stateMsg != value)
                {
                    this._stateMsg = value;
                    this.RaisePropertyChanged("StateMsg");
                }
            }
        }

        /// <summary>
        ///     按钮消息提示
        /// </summary>
        public string BtnMsg
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._btnMsg;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                if (this._btnMsg != value)
                {
                    this._btnMsg = value;
                    this.RaisePropertyChanged("BtnMsg");
                }
            }
        }

        /// <summary>
        ///     是否启用
        /// </summary>
        public bool IsEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._isEnabled;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Skipping an unchanged value means the repeated false assignments during a run
                // raise only one notification.
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        ///     开始命令
        /// </summary>
        public DelegateCommand StartCommand { get; set; }

        /// <summary>
        ///     状态栏绑定
        /// </summary>
        public ObservableCollection<LogisticsTrade> Trades
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._trades;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Compares by reference, so assigning a new collection raises Trades even when its
                // contents equal the old one.
                if (!ReferenceEquals(this._trades, value))
                {
                    this._trades = value;
                    this.RaisePropertyChanged("Trades");
                }
            }
        }
    }
}
