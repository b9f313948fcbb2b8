/*
 * Lets the user send a logistics consign-resend request for a list of trades and reports each
 * outcome. Each trade either keeps its own company code or takes one company chosen from a list.
 * InitChoice must run after construction and before SaveCommandExecute: it supplies the login, the
 * trades and the settings and log paths, and it restores the saved choices. SaveCommandExecute
 * checks the choices, saves them and starts a background thread that runs ResendOrderProc. That
 * method checks each trade's remote status, company and bill number before calling ResendTrade.
 * Results build up in _deliveryResults, which LnkViewLink shows, while counters, status text, the
 * progress bar and a log file track the run.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using Zenmetra.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Zenmetra.Views;
using Zenmetra.Common.Models;
using Zenmetra.Helper;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 重新发货界面数据模型
    /// </summary>
    public class DeliveryResendViewModel : ZenmetraViewModel
    {
        #region 成员
        /// <summary>
        /// 配置文件路径
        /// </summary>
        private string ConfigPath;

        /// <summary>
        /// 日志文件路径
        /// </summary>
        private string FilePath;

        /// <summary>
        /// 电子面单BLL
        /// </summary>
        private static readonly BLL.DzmdDlyBillNo DzmdBLL = new BLL.DzmdDlyBillNo();

        /// <summary>
        /// 用户快递单BLL
        /// </summary>
        private static readonly BLL.UserDlyForms UserDlyFormsBLL = new BLL.UserDlyForms();

        /// <summary>
        /// 是否正在进行过程中
        /// </summary>
        public bool IsProcessing = false;
        /// <summary>
        /// 模式
        /// </summary>
        private bool IsCnFormSet = false;
        /// <summary>
        /// 成功数量
        /// </summary>
        private int _ExecCount = 0;

        /// <summary>
        /// 失败数量
        /// </summary>
        private int _ExecSubMaxCount = 0;

        /// <summary>
        /// 发货方式
        /// </summary>
        private DeliveryType _deliveryType;

        /// <summary>
        /// 物流公司字典
        /// </summary>
        private Dictionary<string, DlyCorpInfo> _dlyCorpDict;

        /// <summary>
        /// 发货结果
        /// </summary>
        private List<DeliveryResultInfo> _deliveryResults;

        /// <summary>
        /// 订单BLL
        /// </summary>
        private BLL.Trade _tradeBLL;

        /// <summary>
        /// Backing fields for the bindable properties below. Each setter raises a change notice
        /// only when the new value differs, so assigning the same value twice notifies once.
        /// </summary>
        private ObservableCollection<DlyCorpInfo> _dlyCorpList;
        private DlyCorpInfo _dlyCorpSelectedItem;
        private int _dlyCorpSelectedIndex;
        private int _dlyTypeSelectedIndex;
        private int _logiTypeSelectedIndex;
        private string _orderStatus;
        private string _counterStatus;
        private int _progressBarMaximum;
        private int _progressBarValue;
        private Visibility _progressVisibility;
        private Visibility _inputVisibility;
        private Visibility _dlyCorpVisibility;
        private bool _btnOKEnabled;
        private bool _dlyTypeEnabled;
        private bool _logiTypeEnabled;
        private bool _sendMessageEnabled;
        private bool _isSendMessage;

        #endregion

        #region 初始化
        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        /// 当前选择订单列表
        /// </summary>
        private List<TradeInfo> Trades { get; set; }

        #region 按钮命令

        /// <summary>
        /// Wires the commands, then builds the company list and an empty result list through Init.
        /// LoginInfo and Trades stay null until InitChoice is called.
        /// </summary>
        public DeliveryResendViewModel()
        {
            // The command runs the parameterless overload, which only shows or hides the company
            // picker. The int overload, which switches between the idle and running layouts, is
            // called directly.
            this.DlyTypeChangeCommand = new DelegateCommand(SetDlyTypeContral);
            this.LnkViewLogNewCommand = new DelegateCommand(LnkViewLink);
            this.LnkViewLogCommand = new DelegateCommand(OpenSavePath);
            this._dlyCorpDict = new Dictionary<string, DlyCorpInfo>();
            this._tradeBLL = new BLL.Trade();
            this.Init();
        }

        /// <summary>
        /// Executed when the delivery type changes, and once by InitChoice after the saved index is
        /// restored.
        /// </summary>
        public DelegateCommand DlyTypeChangeCommand { get; set; }

        public DelegateCommand LnkViewLogNewCommand { get; set; }
        public DelegateCommand LnkViewLogCommand { get; set; }
        #endregion

        #region 公共属性

        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // Starts a fresh result list, so the log window opened by LnkViewLink shows only
            // outcomes gathered after this call.
            this._deliveryResults = new List<DeliveryResultInfo>();
            this.ReBindTradeData();
            // 0 puts the window into its idle layout: input shown, progress hidden, all controls
            // enabled.
            this.SetDlyTypeContral(0);
        }
        /// <summary>
        /// 设置物流公司列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReBindTradeData()
        {
            // A new collection replaces any earlier one, and the setter raises the change notice
            // because the reference differs.
            this.DlyCorpList = new ObservableCollection<DlyCorpInfo>();
            // The blank first entry is the unselected item. Its empty TBCode is what
            // SaveCommandExecute rejects when the unified delivery type is used.
            DlyCorpInfo corp = new DlyCorpInfo();
            corp.Name = "";
            corp.TBCode = "";
            corp.PPCode = "";
            this.DlyCorpList.Add(corp);

            // Every company returned goes into the list. The dictionary keeps only the first
            // company for each TBCode, so GetDlyCorp resolves a repeated code to whichever came
            // first from GetAll.
            Zenmetra.BLL.DlyCorp DlyCorpManager = new Zenmetra.BLL.DlyCorp();
            foreach (var item in DlyCorpManager.GetAll())
            {
                this.DlyCorpList.Add(item);
                if (!this._dlyCorpDict.ContainsKey(item.TBCode))
                {
                    this._dlyCorpDict.Add(item.TBCode, item);
                }
            }
            // Selects the blank entry by default. The DlyCorpSelectedIndex restored later in
            // InitChoice is a separate property.
            this.DlyCorpSelectedItem = this.DlyCorpList[0];
            this.DlyCorpVisibility = Visibility.Hidden;
        }



        /// <summary>
        /// 物流公司集合
        /// </summary>
        public ObservableCollection<DlyCorpInfo> DlyCorpList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyCorpList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Compares references, so only a different collection instance raises the notice.
                // Adding items to the same instance does not pass through here.
                if (this._dlyCorpList != value)
                {
                    this._dlyCorpList = value;
                    RaisePropertyChanged("DlyCorpList");
                }
            }
        }

        /// <summary>
        /// 物流公司选中
        /// </summary>
        public DlyCorpInfo DlyCorpSelectedItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyCorpSelectedItem;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._dlyCorpSelectedItem != value)
                {
                    this._dlyCorpSelectedItem = value;
                    this.RaisePropertyChanged("DlyCorpSelectedItem");
                }
            }
        }
        /// <summary>
        /// 物流公司索引
        /// </summary>
        public int DlyCorpSelectedIndex
        {
            // This index is what InitChoice restores from the settings file and SaveCommandExecute
            // writes back. The checks use DlyCorpSelectedItem instead, and this class never
            // derives one from the other.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyCorpSelectedIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._dlyCorpSelectedIndex != value)
                {
                    this._dlyCorpSelectedIndex = value;
                    this.RaisePropertyChanged("DlyCorpSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 物流类型选中
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            // 0 keeps each trade's own company (DeliveryType.Original); 1 applies the chosen
            // company to every trade (DeliveryType.Unified). SetDlyTypeContral() and
            // SaveCommandExecute act on no other values.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyTypeSelectedIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._dlyTypeSelectedIndex != value)
                {
                    this._dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }
        /// <summary>
        /// 物流类型选中
        /// </summary>
        public int LogiTypeSelectedIndex
        {
            // 0 requires a company flagged IsOnlineTB and sets IsCnFormSet; 1 requires
            // IsOfflineTB. SaveCommandExecute checks these flags only for the unified delivery
            // type.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._logiTypeSelectedIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._logiTypeSelectedIndex != value)
                {
                    this._logiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 淘宝订单状态
        /// </summary>
        public string OrderStatus
        {
            // Written from the worker thread through SetOrderStatus with the message for the
            // current step. It holds only the latest message.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._orderStatus;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._orderStatus != value)
                {
                    this._orderStatus = value;
                    this.RaisePropertyChanged("OrderStatus");
                }
            }
        }

        /// <summary>
        /// 柜台订单状态
        /// </summary>
        public string CounterStatus
        {
            // Holds the formatted success, failure and total counts, rewritten after each trade is
            // handled.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._counterStatus;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._counterStatus != value)
                {
                    this._counterStatus = value;
                    this.RaisePropertyChanged("CounterStatus");
                }
            }
        }

        /// <summary>
        /// 进度条，最大值
        /// </summary>
        public int ProgressBarMaximum
        {
            // Set to the trade count when a run starts. Each trade then advances ProgressBarValue
            // by one against this maximum.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._progressBarMaximum;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._progressBarMaximum != value)
                {
                    this._progressBarMaximum = value;
                    this.RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }
        /// <summary>
        /// 进度条 当前值
        /// </summary>
        public int ProgressBarValue
        {
            // Only ever incremented here, on the UI thread, by one per trade through the
            // AdvanceProgress methods.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._progressBarValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._progressBarValue != value)
                {
                    this._progressBarValue = value;
                    this.RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        /// <summary>
        /// 进度条可见性
        /// </summary>
        public Visibility ProgressVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._progressVisibility;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._progressVisibility != value)
                {
                    this._progressVisibility = value;
                    this.RaisePropertyChanged("ProgressVisibility");
                }
            }
        }
        /// <summary>
        /// 输入文本框可见性
        /// </summary>
        public Visibility InputVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._inputVisibility;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._inputVisibility != value)
                {
                    this._inputVisibility = value;
                    this.RaisePropertyChanged("InputVisibility");
                }
            }
        }

        /// <summary>
        /// 选择物流可见性
        /// </summary>
        public Visibility DlyCorpVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyCorpVisibility;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._dlyCorpVisibility != value)
                {
                    this._dlyCorpVisibility = value;
                    this.RaisePropertyChanged("DlyCorpVisibility");
                }
            }
        }

        /// <summary>
        /// OK按钮启用
        /// </summary>
        public bool BtnOKEnabled
        {
            // False while a run is in progress, set by SetDlyTypeContral(1) and restored by
            // SetDlyTypeContral(0).
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._btnOKEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._btnOKEnabled != value)
                {
                    this._btnOKEnabled = value;
                    this.RaisePropertyChanged("BtnOKEnabled");
                }
            }
        }

        /// <summary>
        /// 物流类型启用
        /// </summary>
        public bool DlyTypeEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._dlyTypeEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._dlyTypeEnabled != value)
                {
                    this._dlyTypeEnabled = value;
                    this.RaisePropertyChanged("DlyTypeEnabled");
                }
            }
        }

        /// <summary>
        /// 物流类型启用
        /// </summary>
        public bool LogiTypeEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._logiTypeEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._logiTypeEnabled != value)
                {
                    this._logiTypeEnabled = value;
                    this.RaisePropertyChanged("LogiTypeEnabled");
                }
            }
        }
        /// <summary>
        /// 发送短信息启用
        /// </summary>
        public bool SendMessageEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._sendMessageEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._sendMessageEnabled != value)
                {
                    this._sendMessageEnabled = value;
                    this.RaisePropertyChanged("SendMessageEnabled");
                }
            }
        }

        /// <summary>
        /// 发送短消息
        /// </summary>
        public bool IsSendMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isSendMessage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._isSendMessage != value)
                {
                    this._isSendMessage = value;
                    this.RaisePropertyChanged("IsSendMessage");
                }
            }
        }
        #endregion
        #endregion
        #region 方法
        /// <summary>
        /// 初始化子窗口选项
        /// </summary>
        /// <param name="loginInfo">登录信息</param>
        /// <param name="trades">当前选择订单列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitChoice(LoginInfo loginInfo, List<TradeInfo> trades)
        {
            this.LoginInfo = loginInfo;
            this.Trades = trades;

            // ConfigPath and FilePath both sit under the path returned by GetShopKey for this
            // login, so each shop has its own saved choices and log.
            this.ConfigPath = Path.Combine(LoginSupport.ShopLoader.GetShopKey(this.LoginInfo), LookupString(107834));
            // The log file's path is set nowhere else; it is kept beside the settings file.
            this.FilePath = Path.Combine(LoginSupport.ShopLoader.GetShopKey(this.LoginInfo), "DeliveryResend.log");
            // Each saved choice falls back to 0 when absent, which selects the original delivery
            // type, the first logistics type and the blank company entry.
            this.DlyTypeSelectedIndex = IniAccess.GetInt(this.ConfigPath, "Logistics", "DlyType", 0);
            this.LogiTypeSelectedIndex = IniAccess.GetInt(this.ConfigPath, "Logistics", "LogiType", 0);
            this.DlyCorpSelectedIndex = IniAccess.GetInt(this.ConfigPath, "Logistics", "DlyCorpIndex", 0);
            // Runs SetDlyTypeContral() so the company picker's visibility matches the restored
            // delivery type.
            this.DlyTypeChangeCommand.Execute(null);
        }
        /// <summary>
        /// 设置物流公司输入框
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDlyTypeContral()
        {
            // Only indexes 0 and 1 change the picker; any other value leaves its visibility as it
            // was.
            this.LogiTypeEnabled = true;
            if (this.DlyTypeSelectedIndex == 0)
            {
                this.DlyCorpVisibility = Visibility.Hidden;
            }
            else if (this.DlyTypeSelectedIndex == 1)
            {
                this.DlyCorpVisibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 设置选择内容
        /// </summary>
        /// <param name="iSetType">设置类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDlyTypeContral(int iSetType)
        {
            // 0 is the idle layout and any other value is the running layout. The two branches set
            // the same six properties to opposite states.
            if (iSetType == 0)
            {
                // 发货完成
                this.InputVisibility = Visibility.Visible;
                this.ProgressVisibility = Visibility.Collapsed;
                this.BtnOKEnabled = true;
                this.DlyTypeEnabled = true;
                this.LogiTypeEnabled = true;
                this.SendMessageEnabled = true;
            }
            else
            {
                // 开始执行
                this.InputVisibility = Visibility.Collapsed;
                this.ProgressVisibility = Visibility.Visible;
                this.BtnOKEnabled = false;
                this.DlyTypeEnabled = false;
                this.LogiTypeEnabled = false;
                this.SendMessageEnabled = false;
            }
        }

        /// <summary>
        /// 日志显示
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LnkViewLink()
        {
            // Opens a new non-modal DeliveryLog window on _deliveryResults each time the link is
            // used.
            DeliveryLog deliverLog = new DeliveryLog(this._deliveryResults);
            deliverLog.Show();
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSavePath()
        {
            try
            {
                // Starts the process named by the looked-up string, with the log path as its
                // argument. Any exception from Process.Start is shown in an error box instead of
                // propagating.
                System.Diagnostics.Process.Start(LookupString(110652), this.FilePath);
            }
            catch (Exception err)
            {
                Dialogs.MessageBoxHelper.ShowMessage(err.Message, "出现异常", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 重新发货
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SaveCommandExecute(Window win)
        {
            // These stay empty for the original delivery type, since each trade then keeps its own
            // company code.
            string corpName = "";
            string corpTBCode = "";
            // If the index is neither 0 nor 1, _deliveryType keeps whatever value it already held.
            if (this.DlyTypeSelectedIndex == 0)
            {
                this._deliveryType = DeliveryType.Original;
            }
            else if (this.DlyTypeSelectedIndex == 1)
            {
                DlyCorpInfo corp = this.DlyCorpSelectedItem;
                corpName = corp.Name;
                corpTBCode = corp.TBCode;
                // Rejects the blank first entry built in ReBindTradeData, and any company whose
                // TBCode is empty.
                if (corpTBCode == "")
                {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage("选择的物流公司不正确,请重新选择", "提示");
                    return;
                }
                // The logistics type must match what the chosen company supports: 0 needs
                // IsOnlineTB and 1 needs IsOfflineTB. Each failed check returns before anything is
                // saved or started.
                if (this.LogiTypeSelectedIndex == 0 && !corp.IsOnlineTB)
                {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage(LookupString(235916), "提示");
                    return;
                }
                if (this.LogiTypeSelectedIndex == 1 && !corp.IsOfflineTB)
                {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage(LookupString(236022), "提示");
                    return;
                }
                this._deliveryType = DeliveryType.Unified;
            }
            // Set for both delivery types. For the original type the per-trade companies are not
            // checked here, so ResendOrderProc later skips any trade whose company lacks
            // IsOnlineTB while this is true.
            this.IsCnFormSet = this.LogiTypeSelectedIndex == 0;
            // Checked after the choices are validated but before the layout switch, so an offline
            // login leaves the window idle and the choices unsaved.
            if (!this.LoginInfo.IsOnline)
            {
                Dialogs.MessageBoxHelper.ShowMessage(LookupString(110840));
                return;
            }
            // Switches to the running layout before the trade count is known; the empty-list
            // branch below switches it back.
            this.SetDlyTypeContral(1);
            this.SetOrderStatus(LookupString(236136));
            // Overwrites the company code and name on each trade object in the list passed to
            // InitChoice. Those trades keep the chosen company even if their resend later fails.
            if (this._deliveryType == DeliveryType.Unified)
            {
                foreach (TradeInfo trade in this.Trades)
                {
                    trade.DlyCorpCode = corpTBCode;
                    trade.DlyCorp = corpName;
                }
            }
            // The same list stamped above goes to the worker. It must not be null, so InitChoice
            // must have run first.
            List<TradeInfo> trades = this.Trades;
            if (trades.Count != 0)
            {
                // The worker is a background thread, so SaveCommandExecute returns at once and the
                // process does not wait for the run to end when closing.
                System.Threading.ParameterizedThreadStart parameterizedThreadStart = new System.Threading.ParameterizedThreadStart(ResendOrderProc);
                Thread thread = new Thread(parameterizedThreadStart);
                thread.IsBackground = true;
                thread.Start(trades);
            }
            else
            {
                // Restores the idle layout set above, since no run will start.
                this.SetDlyTypeContral(0);
                Dialogs.MessageBoxHelper.ShowCaptionMessage(LookupString(108516), "提示");
            }
            // The choices are saved after the thread starts and also when the list is empty, but
            // not on any of the early returns above.
            IniAccess.WriteInt(this.ConfigPath, "Logistics", "DlyType", this.DlyTypeSelectedIndex);
            IniAccess.WriteInt(this.ConfigPath, "Logistics", "LogiType", this.LogiTypeSelectedIndex);
            IniAccess.WriteInt(this.ConfigPath, "Logistics", "DlyCorpIndex", this.DlyCorpSelectedIndex);
        }
        /// <summary>
        /// 重新发货过程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResendOrderProc(object obj)
        {
            // Runs on the worker thread. IsProcessing is a plain public field that reads true from
            // here until the loop finishes.
            this.IsProcessing = true;
            this._ExecCount = 0;
            this._ExecSubMaxCount = 0;
            List<TradeInfo> trades = obj as List<TradeInfo>;
            // Deleting the old log makes the file hold only this run. Any error while deleting is
            // ignored, and later lines are appended to whatever file remains.
            try
            {
                if (File.Exists(this.FilePath))
                {
                    File.Delete(this.FilePath);
                }
            }
            catch
            {
            }
            this.WriteLinkLog("重新发货开始");
            // Only the maximum is set here. Each trade below advances the bar once, whatever its
            // outcome.
            this.ReBindProgressBar(trades.Count);
            foreach (TradeInfo trade in trades)
            {
                bool isSucc = false;
                string stateDesc = "";
                // TradeNo must parse as a long, and the creation time is formatted with a
                // looked-up format string. A failed call or missing data leaves tbTrade null, and
                // the trade then continues without the status check.
                ApiResult<TradeFullinfoGetResponse> tradeResult = PddServices.ZenmetraApiService.GetTradeFullInfo(this.LoginInfo.Token, long.Parse(trade.TradeNo), trade.CreateTime.ToString(LookupString(20976)), this.LoginInfo.SubTaobaoUserNick);
                Top.Api.Domain.Trade tbTrade = null;
                if (tradeResult.result && tradeResult.data != null)
                {
                    tbTrade = tradeResult.data.Trade;
                }
                // Only a trade whose remote status equals one of the two looked-up values may be
                // resent. Any other known status marks it failed with ShipStatus 3 and ColorMark
                // 203, and the trade is skipped.
                if (tbTrade != null && tbTrade.Status != LookupString(103162) && tbTrade.Status != LookupString(106236))
                {
                    // 订单状态不允许重新发货
                    stateDesc = ObjectUtils.StatusResolver.GetTradeStatusKey(tbTrade, null);
                    trade.ColorMark = 203;
                    trade.ShipStatus = 3;
                    this.SetOrderStatus(LookupString(110992) + trade.TradeNo + LookupString(236202));
                    this.WriteLinkLog(LookupString(110992) + trade.TradeNo + LookupString(111002) + stateDesc + LookupString(236234));
                    DeliveryResultInfo model = new DeliveryResultInfo();
                    model.TradeNo = trade.TradeNo;
                    model.BuyerIdent = trade.BuyerIdent;
                    model.IsSucc = false;
                    model.StatusDesc = stateDesc;
                    model.Reason = LookupString(236338);
                    // true lets this status text replace the StatusDesc of an existing entry for
                    // the same trade.
                    this.AddDeliveryResult(model, true);
                    trade.State = tbTrade.Status;
                    trade.StateDesc = stateDesc;
                    this._ExecSubMaxCount++;
                    // The format receives successes, failures and the total. For example, after 2
                    // successes and 1 failure among 5 trades it gets 2, 1 and 5.
                    this.SetCounterStatus(string.Format(LookupString(108384), this._ExecCount, this._ExecSubMaxCount, trades.Count));
                    Action action = new Action(this.AdvanceProgressStatus);
                    // Dispatcher.Invoke blocks the worker until the UI thread has advanced the
                    // bar.
                    MainWindow.GetCurrentWindow().Dispatcher.Invoke(action, new object[0]);
                    continue;
                }

                // Uses the trade's own code. For the unified delivery type this is the code copied
                // onto each trade in SaveCommandExecute.
                DlyCorpInfo corp = this.GetDlyCorp(trade.DlyCorpCode);
                int mdType = 0;
                // An unknown or empty code counts as a failure. Unlike the other skip paths, this
                // one adds no entry to the delivery results, so the log window does not list the
                // trade.
                if (corp == null)
                {
                    // 没有找到物流公司
                    this.SetOrderStatus(LookupString(236440) + trade.DlyForm + LookupString(236450));
                    this.WriteLinkLog(LookupString(236440) + trade.DlyForm + LookupString(236450));
                    if (tbTrade != null)
                    {
                        stateDesc = ObjectUtils.StatusResolver.GetTradeStatusKey(tbTrade, null);
                        trade.State = tbTrade.Status;
                        trade.StateDesc = stateDesc;
                    }
                    this._ExecSubMaxCount++;
                    this.SetCounterStatus(string.Format(LookupString(108384), this._ExecCount, this._ExecSubMaxCount, trades.Count));
                    Action action2 = new Action(this.AdvanceProgressNoCorp);
                    MainWindow.GetCurrentWindow().Dispatcher.Invoke(action2, new object[0]);
                    continue;
                }

                // The bill number pattern check runs only when the company defines a pattern.
                if (!string.IsNullOrEmpty(corp.RegDlyNo))
                {
                    // The form's MdType is read from the user's saved forms first, then from the
                    // template helper. If neither finds the form, mdType stays 0.
                    UserDlyFormsInfo formInfo = UserDlyFormsBLL.GetUserKDFormInfo(trade.DlyForm);
                    if (formInfo == null)
                    {
                        formInfo = CNTemplateHelper.GetDlyFormsInfoToCNTemplate(trade.DlyForm);
                    }
                    if (formInfo != null)
                    {
                        mdType = formInfo.MdType;
                    }
                    // mdType 0 requires the bill number to match the company's pattern, ignoring
                    // case, while any other mdType skips the match. For example, a pattern of
                    // ^\d{12}$ accepts 123456789012 but rejects AB12.
                    if (mdType == 0 && !Regex.IsMatch(trade.DlyBillNo, corp.RegDlyNo, RegexOptions.IgnoreCase))
                    {
                        // 物流单号与物流公司单号规则不符
                        this.SetOrderStatus(LookupString(236544) + trade.TradeNo + LookupString(236554));
                        this.WriteLinkLog(LookupString(236544) + trade.TradeNo + LookupString(236554));
                        if (tbTrade != null)
                        {
                            stateDesc = ObjectUtils.StatusResolver.GetTradeStatusKey(tbTrade, null);
                            trade.State = tbTrade.Status;
                            trade.StateDesc = stateDesc;
                        }
                        DeliveryResultInfo model = new DeliveryResultInfo();
                        model.TradeNo = trade.TradeNo;
                        model.BuyerIdent = trade.BuyerIdent;
                        model.IsSucc = false;
                        model.StatusDesc = stateDesc;
                        model.Reason = LookupString(236592);
                        this.AddDeliveryResult(model, true);
                        this._ExecSubMaxCount++;
                        this.SetCounterStatus(string.Format(LookupString(108384), this._ExecCount, this._ExecSubMaxCount, trades.Count));
                        Action action3 = new Action(this.AdvanceProgressMismatch);
                        MainWindow.GetCurrentWindow().Dispatcher.Invoke(action3, new object[0]);
                        continue;
                    }
                }

                this.SetOrderStatus(string.Format(LookupString(236628), trade.TradeNo));
                // When IsCnFormSet is false every trade is sent. When it is true, only trades
                // whose company has IsOnlineTB are sent; the others get a reason entry and fall
                // through as failures with isSucc still false.
                if (!this.IsCnFormSet || corp.IsOnlineTB)
                {
                    isSucc = this.ResendTrade(trade);
                }
                else
                {
                    string reason = LookupString(236676) + trade.DlyCorp + LookupString(236690);
                    this.SetOrderStatus(reason);
                    this.WriteLinkLog(reason);
                    DeliveryResultInfo model = new DeliveryResultInfo();
                    model.TradeNo = trade.TradeNo;
                    model.BuyerIdent = trade.BuyerIdent;
                    model.IsSucc = false;
                    model.StatusDesc = stateDesc;
                    model.Reason = reason;
                    // false stops the status text from being replaced. The failure branch below
                    // then calls AddDeliveryResult again for this trade, appending its reason to
                    // this one. stateDesc is still empty on this path, so StatusDesc is not
                    // replaced there either.
                    this.AddDeliveryResult(model, false);
                }
                // The two 100 ms pauses add about 200 ms for each trade that reaches this point,
                // with the status message set in between.
                Thread.Sleep(100);
                this.SetOrderStatus(string.Format(LookupString(109242), trade.TradeNo));
                Thread.Sleep(100);
                // A success sets ShipStatus 1 and counts toward _ExecCount. A failure sets
                // ShipStatus 3 and ColorMark 203, the same marks as the status-check skip above.
                if (isSucc)
                {
                    trade.ShipStatus = 1;
                    this._ExecCount++;
                    this.SetOrderStatus(string.Format(LookupString(236712), trade.TradeNo));
                    // Only for mdType 1 is the bill number removed from the e-waybill store after
                    // a successful resend.
                    if (mdType == 1)
                    {
                        this.DeleteDzmdBillNo(trade);
                    }
                }
                else
                {
                    trade.ShipStatus = 3;
                    trade.ColorMark = 203;
                    this._ExecSubMaxCount++;
                    this.SetOrderStatus(string.Format(LookupString(236754), trade.TradeNo));
                    DeliveryResultInfo model = new DeliveryResultInfo();
                    model.TradeNo = trade.TradeNo;
                    model.BuyerIdent = trade.BuyerIdent;
                    model.IsSucc = isSucc;
                    model.StatusDesc = stateDesc;
                    model.Reason = LookupString(108282);
                    // If ResendTrade or the branch above already added an entry for this trade,
                    // AddDeliveryResult merges into it. The log window then shows one row per
                    // trade carrying both reasons.
                    this.AddDeliveryResult(model, true);
                }
                this.SetCounterStatus(string.Format(LookupString(108384), this._ExecCount, this._ExecSubMaxCount, trades.Count));
                Action action4 = new Action(this.AdvanceProgress);
                // The same blocking call as above, so the bar advances once for this trade.
                MainWindow.GetCurrentWindow().Dispatcher.Invoke(action4, new object[0]);
                // Only trades reaching this point are written back through the trade BLL. Trades
                // skipped earlier keep their in-memory changes, such as ShipStatus and State, but
                // these are not saved here.
                this._tradeBLL.Update(trade);
            }
            this.SetOrderStatus(LookupString(236796));
            this.WriteLinkLog(LookupString(111018));
            // Set back to false only when the loop runs to its end.
            this.IsProcessing = false;
        }

        #endregion

        #region 计算属性
        /// <summary>
        /// 重新绑定进度条
        /// </summary>
        /// <param name="count"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReBindProgressBar(int count)
        {
            this.ProgressBarMaximum = count;
        }

        /// <summary>
        /// 物流订单状态
        /// </summary>
        /// <param name="objMessage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetOrderStatus(object objMessage)
        {
            // Stores the argument's ToString(), so any object can be passed but null cannot.
            this.OrderStatus = objMessage.ToString();
        }

        /// <summary>
        /// 物流订单总状态
        /// </summary>
        /// <param name="data"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCounterStatus(object data)
        {
            CounterStatus = data.ToString();
        }
        #endregion
        /// <summary>
        /// 添加发货结果
        /// </summary>
        /// <param name="model">发货结果</param>
        /// <param name="action">是否更新状态描述</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDeliveryResult(DeliveryResultInfo model, bool action)
        {
            DeliveryResultInfo delivery = null;
            // A null model is ignored.
            if (model == null)
            {
                return;
            }
            // Entries are matched by TradeNo, so a trade has at most one entry. Example: a first
            // call with reason A adds the entry; a second call with reason B makes Reason A, then
            // the looked-up separator, then B.
            delivery = _deliveryResults.Find(o => o.TradeNo == model.TradeNo);
            if (delivery == null)
            {
                _deliveryResults.Add(model);
                return;
            }
            delivery.Reason = delivery.Reason + LookupString(1140) + model.Reason;
            // StatusDesc is replaced only when action is true and the new text is non-empty;
            // BuyerIdent is replaced only when the new one is non-empty.
            if (action && !string.IsNullOrEmpty(model.StatusDesc))
            {
                delivery.StatusDesc = model.StatusDesc;
            }
            // IsSucc always takes the latest value, so the last call for a trade decides its
            // success flag.
            delivery.IsSucc = model.IsSucc;
            if (!string.IsNullOrEmpty(model.BuyerIdent))
            {
                delivery.BuyerIdent = model.BuyerIdent;
            }
        }

        /// <summary>
        /// 获取快递公司
        /// </summary>
        /// <param name="dlyCorpCode">快递公司编码</param>
        /// <returns>快递公司</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DlyCorpInfo GetDlyCorp(string dlyCorpCode)
        {
            DlyCorpInfo corp = null;
            // Null or empty codes, and codes absent from the TBCode dictionary, both give null.
            if (!string.IsNullOrEmpty(dlyCorpCode) && this._dlyCorpDict.ContainsKey(dlyCorpCode))
            {
                corp = this._dlyCorpDict[dlyCorpCode];
            }
            else
            {
                corp = null;
            }
            return corp;
        }

        /// <summary>
        /// 删除电子面单单号
        /// </summary>
        /// <param name="trade"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteDzmdBillNo(TradeInfo trade)
        {
            // Removes the record keyed by the trade's bill number from the e-waybill store.
            DzmdBLL.Delete(trade.DlyBillNo);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="msg">日志信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLinkLog(string msg)
        {
            // Append mode creates the file when it is missing and writes at its end.
            // FileShare.ReadWrite lets other handles read or write the file while it is open here.
            Stream logFile = File.Open(this.FilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            try
            {
                StreamWriter writer = null;
                try
                {
                    writer = new StreamWriter(logFile);
                    // Each line is the current time, formatted with a looked-up format string,
                    // followed directly by the message with no separator.
                    writer.WriteLine(DateTime.Now.ToString(LookupString(20976)) + msg);
                    // Closing the writer flushes it and closes the stream as well. The later Close
                    // and Dispose calls on objects already closed have no further effect.
                    writer.Close();
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Dispose();
                    }
                }
                logFile.Close();
            }
            finally
            {
                if (logFile != null)
                {
                    logFile.Dispose();
                }
            }
        }

        /// <summary>
        /// 重新发货
        /// </summary>
        /// <param name="trade">订单</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ResendTrade(TradeInfo trade)
        {
            // Returns true only when the call reports no error and Shipping.IsSuccess is true;
            // every other path returns false.
            bool result = false;
            DeliveryResultInfo model = null;
            Top.Api.Domain.Shipping shipping = null;
            try
            {
                // Three specific company codes are replaced with looked-up codes before sending,
                // each check running on the value left by the one before. The trade object itself
                // is changed, so the replaced code is what ResendOrderProc later saves.
                if (trade.DlyCorpCode.Equals(LookupString(117640)))
                {
                    trade.DlyCorpCode = LookupString(29218);
                }
                if (trade.DlyCorpCode.Equals(LookupString(43430)))
                {
                    trade.DlyCorpCode = LookupString(236838);
                }
                if (trade.DlyCorpCode.Equals(LookupString(43550)))
                {
                    trade.DlyCorpCode = LookupString(236852);
                }
                // Sends the trade id, bill number and company code as a consign-resend request,
                // executed with the login's session key.
                LogisticsConsignResendRequest request = new LogisticsConsignResendRequest();
                request.Tid = Convert.ToInt64(trade.TradeNo);
                request.OutSid = trade.DlyBillNo;
                request.CompanyCode = trade.DlyCorpCode;
                TopUseLogParams logParams = new TopUseLogParams();
                logParams.UserID = this.LoginInfo.SubTaobaoUserNick;
                // Extra parameters for the call's usage log: the user nick, the value returned by
                // FetchResponseBody, and a session key from the trade sync service.
                logParams.UserIP = Clock.SyncSession.FetchResponseBody();
                logParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();
                LogisticsConsignResendResponse response = AppState.ShopSyncService.SharedStore.ExecuteWithSession<LogisticsConsignResendResponse>(request, this.LoginInfo.SessionKey, logParams);
                // An API error is logged and recorded with its error code, message, sub-code and
                // sub-message. The method then returns false without reading Shipping.
                if (response.IsError)
                {
                    string errMsg = string.Format(LookupString(236954), trade.TradeNo, string.Format(LookupString(20178), new object[] { response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg }));
                    this.WriteLinkLog(errMsg);
                    model = new DeliveryResultInfo();
                    model.TradeNo = trade.TradeNo;
                    model.BuyerIdent = trade.BuyerIdent;
                    model.IsSucc = false;
                    model.StatusDesc = null;
                    model.Reason = errMsg;
                    this.AddDeliveryResult(model, false);
                    return false;
                }
                shipping = response.Shipping;
                if (shipping.IsSuccess)
                {
                    this.WriteLinkLog(LookupString(111078) + trade.TradeNo + LookupString(236894));
                    // Uses shipping.Created when present, otherwise the local time. If
                    // DateTime.Parse cannot read the text, the catch below reports the trade as
                    // failed, even though the success line was already logged.
                    trade.ConsignTime = string.IsNullOrEmpty(shipping.Created) ? DateTime.Now : DateTime.Parse(shipping.Created);
                }
                else
                {
                    this.WriteLinkLog(LookupString(111078) + trade.TradeNo + LookupString(236924));
                }
                result = shipping.IsSuccess;
            }
            catch (Exception ex)
            {
                // Any exception in the block above, including one from the request itself, is
                // logged with its message and recorded as a failure, and false is returned.
                string strErrLog = LookupString(111078) + trade.TradeNo + LookupString(1140) + ex.Message + LookupString(236924);
                this.WriteLinkLog(strErrLog);
                model = new DeliveryResultInfo();
                model.TradeNo = trade.TradeNo;
                model.BuyerIdent = trade.BuyerIdent;
                model.IsSucc = false;
                model.StatusDesc = null;
                model.Reason = strErrLog;
                this.AddDeliveryResult(model, false);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The four Advance methods each add one to ProgressBarValue. Each is run on the UI thread
        /// from a different path in ResendOrderProc.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceProgressStatus()
        {
            this.ProgressBarValue += 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceProgressNoCorp()
        {
            this.ProgressBarValue += 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceProgressMismatch()
        {
            this.ProgressBarValue += 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceProgress()
        {
            this.ProgressBarValue += 1;
        }

        /// <summary>
        /// 获取资源字符串
        /// </summary>
        /// <param name="id">资源编号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string LookupString(int id)
        {
            // Returns the resource text for the id. Every message and format string in this class
            // comes through here, apart from the literals written inline.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
