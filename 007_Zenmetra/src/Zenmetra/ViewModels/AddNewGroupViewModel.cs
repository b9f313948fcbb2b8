/*
 * Drives a WPF dialog that creates a member group under a tree node, either as a plain folder or
 * as a group defined by member conditions, and that can also show a stored group's conditions.
 * Simple bound properties hold the form fields. Paired condition properties turn those fields into
 * stored condition strings, and they parse stored strings back into the fields and disable each
 * control they fill. The caller constructs the view model and then must call Init, which loads the
 * area list and sets up the Lock or Search layout. SaveCommandExecute takes two clicks: while the
 * button shows the next-step text it only swaps panels, and after that it validates, merges the
 * order condition with the parent's, writes the group through HisMemberGroup and its conditions
 * through GroupCondition, and adds a tree node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Zenmetra.Models;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.ViewModels.Models;
using log4net;
using System.ComponentModel;
using DevExpress.Mvvm;
using Dialogs;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo so that WPF bindings can ask for per-property errors;
    /// GetValidationError checks only GroupName.
    /// </summary>
    public class AddNewGroupViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Used only by the catch block in SaveCommandExecute, which logs the exception message
        /// instead of rethrowing it.
        /// </summary>
        private static readonly log4net.ILog _log = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region 变量
        /// <summary>
        /// 店铺ID
        /// </summary>
        int _ShopID;
        /// <summary>
        /// 分组名
        /// </summary>
        string _GroupName;
        /// <summary>
        /// The tree node the dialog was opened from. Its Tag is read as a HisMemberGroupInfo that
        /// supplies the parent GroupID, ShopID and FilterSql, and new group nodes are appended to
        /// its Children. When it is null, a saved group's parent comes from the shop's group that
        /// SaveCommandExecute looks up, and no tree node is added.
        /// </summary>
        PropertyNodeItem _EditTag;
        /// <summary>
        /// 添加/编辑标示
        /// </summary>
        AddNewGroupType AddType;
        /// <summary>
        /// 当前添加/编辑的组
        /// </summary>
        private HisMemberGroupInfo _Model;
        /// <summary>
        /// 查看模式下的组条件本地对象，因为要到保存时才添加或者移除数据库
        /// </summary>
        List<GroupConditionInfo> _GroupConditionList;
        /// <summary>
        /// Group store: SaveCommandExecute uses it for Exists, Add and GetModel.
        /// </summary>
        HisMemberGroup bll;
        /// <summary>
        /// Condition store: LoadGroup and GetParentOrderCondition read with GetModelList, and
        /// SaveCommandExecute replaces rows with Delete followed by Add.
        /// </summary>
        GroupCondition bllGC;

        /// <summary>
        /// Visibility of the first-step panel. OnLastStepExecute and the first save click set it
        /// opposite to _GroupConditionVisibility.
        /// </summary>
        private System.Windows.Visibility _GroupTitleVisibility;

        /// <summary>
        /// Visibility of the condition panel. It is collapsed at construction and shown by the
        /// first save click or by Init in Lock and Search modes.
        /// </summary>
        private System.Windows.Visibility _GroupConditionVisibility;

        /// <summary>
        /// Free-text remark. SaveCommandExecute trims it and stores an empty string when it is
        /// null.
        /// </summary>
        private string _GroupRemark;

        /// <summary>
        /// 是否自定义会员组
        /// </summary>
        private bool _IsGroupTitle;

        /// <summary>
        /// 统计时间类型下拉位置
        /// </summary>
        private int _OrderNumSelectedIndex;
        /// <summary>
        /// 统计时间数量
        /// </summary>
        private int _OrderNum;

        /// <summary>
        /// Lower integral bound. A value of zero or less counts as unset when IntegralCondition is
        /// built.
        /// </summary>
        private double _MinIntegral;

        /// <summary>
        /// Upper integral bound. It stays unchanged when a stored value holds double.MaxValue as
        /// its maximum.
        /// </summary>
        double _MaxIntegral;

        /// <summary>
        /// Index of the purchase-frequency period. At save time 0 selects the one-week field, 1
        /// selects the one-month field, and any other value selects the three-month field.
        /// </summary>
        private int _BuyFrequencyPeriodSelectedIndex;

        /// <summary>
        /// Compare index for purchase frequency: 0 to 3 map to "&gt;", "&lt;", "&gt;=", "&lt;=",
        /// and any other value maps to "=".
        /// </summary>
        int _BuyFrequencyCompareSelectedIndex;

        /// <summary>
        /// Purchase count. Zero or less means no frequency condition is produced.
        /// </summary>
        int _BuyFrequency;

        /// <summary>
        /// Compare index for the goods count, mapped to an operator the same way as the other
        /// compare indexes.
        /// </summary>
        int _GoodsNumCompareSelectedIndex;
        /// <summary>
        /// Goods count. Zero or less makes GoodsNumCondition return null.
        /// </summary>
        int _GoodsNum;

        /// <summary>
        /// Lower bound for the last purchase time. Both bounds start at default(DateTime), so if
        /// neither is touched they are equal and no time condition is produced.
        /// </summary>
        private DateTime _MinLastBuytime;

        /// <summary>
        /// Upper bound for the last purchase time. When it equals the lower bound,
        /// LastBuytimeCondition returns null.
        /// </summary>
        private DateTime _MaxLastBuytime;

        /// <summary>
        /// Text of the chosen areas, '|'-joined. SaveAreaCommandExecute fills it from the check
        /// boxes, and AreaCondition reads and writes it directly.
        /// </summary>
        private string _Area;

        /// <summary>
        /// The button text also holds the wizard step. SaveCommandExecute compares it with the
        /// next-step text to decide whether to switch panels or to save.
        /// </summary>
        private string _SaveBtnText;

        /// <summary>
        /// Visibility of the back button. OnLastStepExecute sets it to Hidden and the first save
        /// click sets it to Visible.
        /// </summary>
        private Visibility _LastStepBtnVisibility;

        /// <summary>
        /// Visibility of the save button. Only Lock mode collapses it.
        /// </summary>
        private Visibility _SaveBtnVisibility;

        /// <summary>
        /// Area check boxes built by LoadAreaInfo. SelectArea reads their checked state and ticks
        /// matching entries when it is set.
        /// </summary>
        private ObservableCollection<CheckBoxData> _AreaInfo;

        /// <summary>
        /// Visibility of the check box that asks for a new group name. Only Init's Search branch
        /// shows it.
        /// </summary>
        private Visibility _CheckBGroupNameVisibility;

        /// <summary>
        /// When true, a Search dialog also creates a named group: it turns on the name-required
        /// check, the duplicate-name check, the group insert and the replacement of condition rows.
        /// </summary>
        private bool _IsCheckBGroupName;

        /// <summary>
        /// Visibility of the name input. CheckBGroupNameCommandExecute derives it from
        /// IsCheckBGroupName.
        /// </summary>
        private Visibility _GroupNameVisibility;

        /// <summary>
        /// Open state of the area popup. OpenPopupCommandExecute toggles it and
        /// SaveAreaCommandExecute closes it.
        /// </summary>
        private bool _AreaPopupIsOpen;
        /// <summary>
        /// Each foreground and IsEnabled pair below is changed only by the matching condition
        /// setter when it fills a control from a stored value: the setter writes a fixed color
        /// string and disables the control.
        /// </summary>
        private string _OrderNumForeground;
        private bool _OrderNumIsEnabled;
        private string _AreaForeground;
        private bool _AreaIsEnabled;
        private string _BuyFrequencyForeground;
        private bool _BuyFrequencyIsEnabled;
        private string _GoodsNumForeground;
        private bool _GoodsNumIsEnabled;
        private string _IntegralForeground;
        private bool _IntegralIsEnabled;
        private string _LastBuytimeForeground;
        private bool _LastBuytimeIsEnabled;
        /// <summary>
        /// 条件解析时的临时分割结果
        /// </summary>
        private string[] _ConditionParts;

        #endregion

        #region 属性
        /// <summary>
        /// 当前添加/编辑的组
        /// </summary>
        public HisMemberGroupInfo Model { get; set; }
        /// <summary>
        /// 查看模式下的组条件本地对象，因为要到保存时才添加或者移除数据库
        /// </summary>
        public List<GroupConditionInfo> GroupConditionList { get; private set; }

        #endregion

        #region 命令
        /// <summary>
        /// Returns from the condition panel to the first-step panel through OnLastStepExecute.
        /// </summary>
        public DelegateCommand LastStepCommand { get; set; }

        /// <summary>
        /// Bound to the folder check box. It swaps the save button text so that a folder skips the
        /// condition step.
        /// </summary>
        public DelegateCommand IsGroupTitleCheckedCommand { get; set; }

        /// <summary>
        /// Toggles the area popup.
        /// </summary>
        public DelegateCommand OpenPopupCommand { get; set; }
        /// <summary>
        /// Copies the checked areas into Area and closes the popup.
        /// </summary>
        public DelegateCommand SaveAreaCommand { get; set; }
        /// <summary>
        /// Shows or hides the name input to match IsCheckBGroupName.
        /// </summary>
        public DelegateCommand CheckBGroupNameCommand { get; set; }
        #endregion

        #region Foreground
        /// <summary>
        /// Like every property below, the setter raises PropertyChanged only when the new value
        /// differs from the stored one, so assigning the same value again does not notify the view.
        /// </summary>
        public Visibility GroupTitleVisibility
        {
            get
            {
                return _GroupTitleVisibility;
            }
            set
            {
                if (_GroupTitleVisibility != value)
                {
                    _GroupTitleVisibility = value;
                    RaisePropertyChanged("GroupTitleVisibility");
                }
            }
        }

        /// <summary>
        /// 编辑分组的一些控件
        /// </summary>
        public Visibility GroupConditionVisibility
        {
            get
            {
                return _GroupConditionVisibility;
            }
            set
            {
                if (_GroupConditionVisibility != value)
                {
                    _GroupConditionVisibility = value;
                    RaisePropertyChanged("GroupConditionVisibility");
                }
            }
        }

        /// <summary>
        /// In Add mode this value is required (see GetValidationError). SaveCommandExecute stores
        /// it trimmed, and it is the name used for the duplicate check and for reading the new
        /// group back.
        /// </summary>
        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                if (_GroupName != value)
                {
                    _GroupName = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        /// <summary>
        /// When true, SaveCommandExecute saves a folder group with FilterSql "folder" and no
        /// conditions, and returns before any condition is built.
        /// </summary>
        public bool IsGroupTitle
        {
            get { return _IsGroupTitle; }
            set
            {
                if (_IsGroupTitle != value)
                {
                    _IsGroupTitle = value;
                    RaisePropertyChanged("IsGroupTitle");
                }
            }
        }

        public string GroupRemark
        {
            get { return _GroupRemark; }
            set
            {
                if (_GroupRemark != value)
                {
                    _GroupRemark = value;
                    RaisePropertyChanged("GroupRemark");
                }
            }
        }

        /// <summary>
        /// Backed by _OrderNumSelectedIndex. Values 0 to 3 pick "&gt;", "&lt;", "&gt;=", "&lt;=",
        /// and any other value picks "=" in OrderCondition.
        /// </summary>
        public int OrderNumCompareSelectedIndex
        {
            get { return _OrderNumSelectedIndex; }
            set
            {
                if (_OrderNumSelectedIndex != value)
                {
                    _OrderNumSelectedIndex = value;
                    RaisePropertyChanged("OrderNumCompareSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Order count. Zero or less makes OrderCondition return null, which also skips the merge
        /// with the parent's condition.
        /// </summary>
        public int OrderNum
        {
            get { return _OrderNum; }
            set
            {
                if (_OrderNum != value)
                {
                    _OrderNum = value;
                    RaisePropertyChanged("OrderNum");
                }
            }
        }

        public double MinIntegral
        {
            get { return _MinIntegral; }
            set
            {
                if (_MinIntegral != value)
                {
                    _MinIntegral = value;
                    RaisePropertyChanged("MinIntegral");
                }
            }
        }

        public double MaxIntegral
        {
            get { return _MaxIntegral; }
            set
            {
                if (_MaxIntegral != value)
                {
                    _MaxIntegral = value;
                    RaisePropertyChanged("MaxIntegral");
                }
            }
        }

        /// <summary>
        /// Stored as the leading number in BuyFrequencyCondition, for example 2 in "2|&gt;|4".
        /// </summary>
        public int BuyFrequencyPeriodSelectedIndex
        {
            get { return _BuyFrequencyPeriodSelectedIndex; }
            set
            {
                if (_BuyFrequencyPeriodSelectedIndex != value)
                {
                    _BuyFrequencyPeriodSelectedIndex = value;
                    RaisePropertyChanged("BuyFrequencyPeriodSelectedIndex");
                }
            }
        }

        public int BuyFrequencyCompareSelectedIndex
        {
            get { return _BuyFrequencyCompareSelectedIndex; }
            set
            {
                if (_BuyFrequencyCompareSelectedIndex != value)
                {
                    _BuyFrequencyCompareSelectedIndex = value;
                    RaisePropertyChanged("BuyFrequencyCompareSelectedIndex");
                }
            }
        }

        public int BuyFrequency
        {
            get { return _BuyFrequency; }
            set
            {
                if (_BuyFrequency != value)
                {
                    _BuyFrequency = value;
                    RaisePropertyChanged("BuyFrequency");
                }
            }
        }

        public int GoodsNumCompareSelectedIndex
        {
            get { return _GoodsNumCompareSelectedIndex; }
            set
            {
                if (_GoodsNumCompareSelectedIndex != value)
                {
                    _GoodsNumCompareSelectedIndex = value;
                    RaisePropertyChanged("GoodsNumCompareSelectedIndex");
                }
            }
        }

        public int GoodsNum
        {
            get { return _GoodsNum; }
            set
            {
                if (_GoodsNum != value)
                {
                    _GoodsNum = value;
                    RaisePropertyChanged("GoodsNum");
                }
            }
        }

        public DateTime MinLastBuytime
        {
            get { return _MinLastBuytime; }
            set
            {
                if (_MinLastBuytime != value)
                {
                    _MinLastBuytime = value;
                    RaisePropertyChanged("MinLastBuytime");
                }
            }
        }

        public DateTime MaxLastBuytime
        {
            get { return _MaxLastBuytime; }
            set
            {
                if (_MaxLastBuytime != value)
                {
                    _MaxLastBuytime = value;
                    RaisePropertyChanged("MaxLastBuytime");
                }
            }
        }

        /// <summary>
        /// Setting this alone does not change the check boxes in AreaInfo; only the SelectArea
        /// setter ticks them.
        /// </summary>
        public string Area
        {
            get { return _Area; }
            set
            {
                if (_Area != value)
                {
                    _Area = value;
                    RaisePropertyChanged("Area");
                }
            }
        }

        public System.Windows.Visibility LastStepBtnVisibility
        {
            get { return _LastStepBtnVisibility; }
            set
            {
                if (_LastStepBtnVisibility != value)
                {
                    _LastStepBtnVisibility = value;
                    RaisePropertyChanged("LastStepBtnVisibility");
                }
            }
        }

        /// <summary>
        /// SaveCommandExecute and OnLastStepExecute compare and assign this text literally, so
        /// changing the label text changes the step logic.
        /// </summary>
        public string SaveBtnText
        {
            get { return _SaveBtnText; }
            set
            {
                if (_SaveBtnText != value)
                {
                    _SaveBtnText = value;
                    RaisePropertyChanged("SaveBtnText");
                }
            }
        }

        public System.Windows.Visibility SaveBtnVisibility
        {
            get { return _SaveBtnVisibility; }
            set
            {
                if (_SaveBtnVisibility != value)
                {
                    _SaveBtnVisibility = value;
                    RaisePropertyChanged("SaveBtnVisibility");
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises a change notification; ticking an item changes
        /// only that CheckBoxData.
        /// </summary>
        public ObservableCollection<CheckBoxData> AreaInfo
        {
            get { return _AreaInfo; }
            set
            {
                if (_AreaInfo != value)
                {
                    _AreaInfo = value;
                    RaisePropertyChanged("AreaInfo");
                }
            }
        }

        public Visibility CheckBGroupNameVisibility
        {
            get
            {
                return _CheckBGroupNameVisibility;
            }
            set
            {
                if (_CheckBGroupNameVisibility != value)
                {
                    _CheckBGroupNameVisibility = value;
                    RaisePropertyChanged("CheckBGroupNameVisibility");
                }
            }
        }

        /// <summary>
        /// Set by the check box in Search mode; CheckBGroupNameCommandExecute must run afterwards
        /// for GroupNameVisibility to follow it.
        /// </summary>
        public bool IsCheckBGroupName
        {
            get
            {
                return _IsCheckBGroupName;
            }

            set
            {
                if (_IsCheckBGroupName != value)
                {
                    _IsCheckBGroupName = value;
                    RaisePropertyChanged("IsCheckBGroupName");
                }
            }
        }

        public Visibility GroupNameVisibility
        {
            get
            {
                return _GroupNameVisibility;
            }
            set
            {
                if (_GroupNameVisibility != value)
                {
                    _GroupNameVisibility = value;
                    RaisePropertyChanged("GroupNameVisibility");
                }
            }
        }

        /// <summary>
        /// Two-way popup state. OpenPopupCommandExecute flips the backing field directly, so it
        /// reads the current value before raising the change.
        /// </summary>
        public bool AreaPopupIsOpen
        {
            get
            {
                return _AreaPopupIsOpen;
            }

            set
            {
                if (_AreaPopupIsOpen != value)
                {
                    _AreaPopupIsOpen = value;
                    RaisePropertyChanged("AreaPopupIsOpen");
                }
            }
        }
        #endregion

        #region Condition
        public string OrderNumForeground
        {
            get
            {
                return _OrderNumForeground;
            }

            set
            {
                if (_OrderNumForeground != value)
                {
                    _OrderNumForeground = value;
                    RaisePropertyChanged("OrderNumForeground");
                }
            }
        }

        public bool OrderNumIsEnabled
        {
            get
            {
                return _OrderNumIsEnabled;
            }

            set
            {
                if (_OrderNumIsEnabled != value)
                {
                    _OrderNumIsEnabled = value;
                    RaisePropertyChanged("OrderNumIsEnabled");
                }
            }
        }

        public string AreaForeground
        {
            get
            {
                return _AreaForeground;
            }

            set
            {
                if (_AreaForeground != value)
                {
                    _AreaForeground = value;
                    RaisePropertyChanged("AreaForeground");
                }
            }
        }

        public bool AreaIsEnabled
        {
            get
            {
                return _AreaIsEnabled;
            }

            set
            {
                if (_AreaIsEnabled != value)
                {
                    _AreaIsEnabled = value;
                    RaisePropertyChanged("AreaIsEnabled");
                }
            }
        }

        public string BuyFrequencyForeground
        {
            get
            {
                return _BuyFrequencyForeground;
            }

            set
            {
                if (_BuyFrequencyForeground != value)
                {
                    _BuyFrequencyForeground = value;
                    RaisePropertyChanged("BuyFrequencyForeground");
                }
            }
        }

        public bool BuyFrequencyIsEnabled
        {
            get
            {
                return _BuyFrequencyIsEnabled;
            }

            set
            {
                if (_BuyFrequencyIsEnabled != value)
                {
                    _BuyFrequencyIsEnabled = value;
                    RaisePropertyChanged("BuyFrequencyIsEnabled");
                }
            }
        }

        public string GoodsNumForeground
        {
            get
            {
                return _GoodsNumForeground;
            }

            set
            {
                if (_GoodsNumForeground != value)
                {
                    _GoodsNumForeground = value;
                    RaisePropertyChanged("GoodsNumForeground");
                }
            }
        }

        public bool GoodsNumIsEnabled
        {
            get
            {
                return _GoodsNumIsEnabled;
            }

            set
            {
                if (_GoodsNumIsEnabled != value)
                {
                    _GoodsNumIsEnabled = value;
                    RaisePropertyChanged("GoodsNumIsEnabled");
                }
            }
        }

        public string IntegralForeground
        {
            get
            {
                return _IntegralForeground;
            }

            set
            {
                if (_IntegralForeground != value)
                {
                    _IntegralForeground = value;
                    RaisePropertyChanged("IntegralForeground");
                }
            }
        }

        public bool IntegralIsEnabled
        {
            get
            {
                return _IntegralIsEnabled;
            }

            set
            {
                if (_IntegralIsEnabled != value)
                {
                    _IntegralIsEnabled = value;
                    RaisePropertyChanged("IntegralIsEnabled");
                }
            }
        }

        public string LastBuytimeForeground
        {
            get
            {
                return _LastBuytimeForeground;
            }

            set
            {
                if (_LastBuytimeForeground != value)
                {
                    _LastBuytimeForeground = value;
                    RaisePropertyChanged("LastBuytimeForeground");
                }
            }
        }

        public bool LastBuytimeIsEnabled
        {
            get
            {
                return _LastBuytimeIsEnabled;
            }

            set
            {
                if (_LastBuytimeIsEnabled != value)
                {
                    _LastBuytimeIsEnabled = value;
                    RaisePropertyChanged("LastBuytimeIsEnabled");
                }
            }
        }

        /// <summary>
        /// The format is "op|count". For example, index 2 with count 5 gives "&gt;=|5". A
        /// count of zero or less yields null, which means no order condition is stored. Any index
        /// above 3 maps to "=".
        /// </summary>
        public string OrderCondition
        {
            get
            {
                string result = null;
                if (OrderNum > 0)
                {
                    // Index 0 with count 3, for example, gives ">|3". The count is written with
                    // the current culture's integer formatting.
                    result = (OrderNumCompareSelectedIndex == 0 ? ">" : OrderNumCompareSelectedIndex == 1 ? "<" : OrderNumCompareSelectedIndex == 2 ? ">=" : OrderNumCompareSelectedIndex == 3 ? "<=" : "=") + "|" + OrderNum.ToString();
                }
                else
                {
                    // A null result makes SaveCommandExecute skip both the parent merge and the
                    // MemberOrderNum row.
                    result = null;
                }
                return result;
            }
            // Accepts either a plain "op|count" value or a merged "parent$own" value. Null is
            // ignored, leaving the control enabled and the fields as they are.
            set
            {
                //解析
                if (value != null)
                {
                    // Marks the order control as filled from storage by changing its color and
                    // disabling it.
                    OrderNumForeground = "#0c0c0c";
                    OrderNumIsEnabled = false;
                    // With a '$' present, the segment after the first '$' is used, so ">|2$>=|5"
                    // is parsed as ">=|5" and gives compare index 2 and count 5.
                    string[] tmparry = value.Split(new string[] { "$" }, StringSplitOptions.None);
                    if (tmparry.Length == 1)
                    {
                        _ConditionParts = tmparry[0].Split(new string[] { "|" }, StringSplitOptions.None);
                    }
                    else
                    {
                        _ConditionParts = tmparry[1].Split(new string[] { "|" }, StringSplitOptions.None);
                    }
                    // Maps the operator text back to the compare index. Any text other than the
                    // four listed operators becomes 4, which the getter turns back into "=".
                    OrderNumCompareSelectedIndex = Convert.ToInt32
                    (
                        _ConditionParts[0].Equals(">") ? "0" : _ConditionParts[0].Equals("<") ? "1" : _ConditionParts[0].Equals(">=") ? "2" : _ConditionParts[0].Equals("<=") ? "3" : "4"
                    );
                    // The chosen segment must contain a '|' followed by an integer; otherwise
                    // indexing or Convert.ToInt32 throws out of the setter.
                    OrderNum = Convert.ToInt32(_ConditionParts[1]);
                }
            }
        }

        /// <summary>
        /// The value is the Area string itself, which holds the '|'-joined names from
        /// SelectArea. The setter ignores null or empty values so that an absent condition leaves
        /// the control editable.
        /// </summary>
        public string AreaCondition
        {
            get
            {
                return Area;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    AreaForeground = "#0c0c0c";
                    AreaIsEnabled = false;
                    // Only the Area text is set here, so the popup's check boxes do not show the
                    // loaded areas.
                    Area = value;
                }
            }
        }

        /// <summary>
        /// The format is "period|op|count". For example, period 1, "&lt;" and 3 give
        /// "1|&lt;|3". At save time the period index also picks the stored field: 0 gives
        /// MemberBuyFrequencyOneWeek, 1 gives MemberBuyFrequencyOneMonth, and anything else gives
        /// MemberBuyFrequencyThreeMonth.
        /// </summary>
        public string BuyFrequencyCondition
        {
            get
            {
                string result = null;
                if (BuyFrequency > 0)
                {
                    // Period 0, compare 2 and count 4, for example, give "0|>=|4". The period
                    // index is written as a number, not as a field name.
                    result = string.Concat(new object[5] { BuyFrequencyPeriodSelectedIndex, "|", BuyFrequencyCompareSelectedIndex == 0 ? ">" : BuyFrequencyCompareSelectedIndex == 1 ? "<" : BuyFrequencyCompareSelectedIndex == 2 ? ">=" : BuyFrequencyCompareSelectedIndex == 3 ? "<=" : "=", "|", BuyFrequency.ToString() });
                }
                else
                {
                    // A null result means SaveCommandExecute adds no frequency row.
                    result = null;
                }
                return result;
            }
            set
            {
                // A null value leaves the frequency control enabled and its fields unchanged.
                if (value == null)
                {
                    return;
                }
                BuyFrequencyForeground = "#0c0c0c";
                BuyFrequencyIsEnabled = false;
                //格式：周期&比较符&次数
                string[] tmparr = value.Split(new string[] { "|" }, StringSplitOptions.None);

                // The first segment must be an integer; it is used directly as the period index
                // without checking its range.
                BuyFrequencyPeriodSelectedIndex = Convert.ToInt32(tmparr[0]);
                // As in the other parsers, an unknown operator maps to index 4.
                BuyFrequencyCompareSelectedIndex = Convert.ToInt32
                (
                    tmparr[1].Equals(">") ? "0" : tmparr[1].Equals("<") ? "1" : tmparr[1].Equals(">=") ? "2" : tmparr[1].Equals("<=") ? "3" : "4"
                );
                // A value with fewer than three '|'-separated parts throws here or earlier, out of
                // the setter.
                BuyFrequency = Convert.ToInt32(tmparr[2]);
            }
        }

        /// <summary>
        /// Unlike the other conditions, this one joins operator and count with '&amp;', for example
        /// "&gt;&amp;2" for compare 0 and count 2.
        /// </summary>
        public string GoodsNumCondition
        {
            get
            {
                string result = null;
                if (GoodsNum > 0)
                {
                    result = (GoodsNumCompareSelectedIndex == 0 ? ">" : GoodsNumCompareSelectedIndex == 1 ? "<" : GoodsNumCompareSelectedIndex == 2 ? ">=" : GoodsNumCompareSelectedIndex == 3 ? "<=" : "=") + "&" + GoodsNum.ToString();
                }
                else
                {
                    result = null;
                }
                return result;
            }
            set
            {
                // A null value leaves the goods-count control enabled.
                if (value == null)
                {
                    return;
                }
                GoodsNumForeground = "#0c0c0c";
                GoodsNumIsEnabled = false;
                // Splits on '&' to match the getter's format; the second part must be an integer.
                _ConditionParts = value.Split(new string[] { "&" }, StringSplitOptions.None);
                GoodsNumCompareSelectedIndex = Convert.ToInt32
                (
                    _ConditionParts[0].Equals(">") ? "0" : _ConditionParts[0].Equals("<") ? "1" : _ConditionParts[0].Equals(">=") ? "2" : _ConditionParts[0].Equals("<=") ? "3" : "4"
                );
                GoodsNum = Convert.ToInt32(_ConditionParts[1]);
            }
        }

        /// <summary>
        /// The format is "min|max". It is emitted when either bound is above zero, so min 100
        /// with max 0 gives "100|0". When both bounds are zero or less, no condition is stored.
        /// </summary>
        public string IntegralCondition
        {
            get
            {
                string result = null;
                // Each bound counts as unset when it is zero or less; the condition exists when at
                // least one bound is set.
                bool noMaxIntegral = MaxIntegral <= 0;
                bool noMinIntegral = MinIntegral <= 0;
                if (!noMaxIntegral || !noMinIntegral)
                {
                    // Both bounds are written with the current culture's double formatting, so the
                    // setter must parse with the same culture.
                    result = MinIntegral.ToString() + "|" + MaxIntegral.ToString();
                }
                else
                {
                    result = null;
                }
                return result;
            }
            // Null leaves the integral control enabled. Otherwise the value must contain a '|'
            // with a number on each side.
            set
            {
                //解析
                if (value != null)
                {
                    IntegralForeground = "#0c0c0c";
                    IntegralIsEnabled = false;
                    _ConditionParts = value.Split(new string[] { "|" }, StringSplitOptions.None);
                    // The minimum is always assigned, including 0 from a value such as "0|500".
                    MinIntegral = Convert.ToDouble(_ConditionParts[0]);
                    double maxIntegral = double.Parse(_ConditionParts[1]);
                    //最大值不限时不赋值
                    if (!maxIntegral.Equals(double.MaxValue))
                    {
                        // For "100|500" this sets MaxIntegral to 500; for "100|" followed by
                        // double.MaxValue the current maximum is kept.
                        MaxIntegral = maxIntegral;
                    }
                }
            }
        }

        public string LastBuytimeCondition
        {
            get
            {
                string result = null;
                DateTime minTime, maxTime;
                // Equal bounds mean no condition, which covers the state where neither date has
                // been touched.
                if (MinLastBuytime == MaxLastBuytime)
                {
                    result = null;
                }
                else
                {
                    minTime = string.IsNullOrEmpty(MinLastBuytime.ToString()) ? DateTime.MinValue : MinLastBuytime;
                    maxTime = string.IsNullOrEmpty(MaxLastBuytime.ToString()) ? ConstInfo.MySqlMaxDate : MaxLastBuytime;
                    // The output format is "min|max" in the current culture's short date form. It
                    // is stored as-is in the "MemberLastBuyTime" condition.
                    result = minTime.ToShortDateString() + "|" + maxTime.ToShortDateString();
                }
                return result;
            }
            // Accepts the '|'-separated form the getter builds. Only the second part decides the
            // mode. If it contains M or Y (as in "M-3"), the single character at index 2 is
            // read as a month or year count, so only one digit is supported. The upper bound then
            // becomes now minus that span and the lower bound becomes DateTime.MinValue.
            set
            {
                // timeLength holds the single-digit month or year count read in the relative
                // branches.
                string dateStr = null;
                int timeLength = 0;
                DateTime minTime, maxTime;

                //尝试解析
                if (value == null)
                {
                    // A null value leaves the time control enabled and the dates unchanged.
                    return;
                }
                // Marks the time control as loaded from storage by changing its color and
                // disabling it.
                LastBuytimeForeground = "#0c0c0c";
                LastBuytimeIsEnabled = false;
                // The value must contain at least one '|', because the second part is read
                // unconditionally.
                _ConditionParts = value.Split(new string[] { "|" }, StringSplitOptions.None);
                dateStr = _ConditionParts[1];

                if (dateStr.Contains("M"))
                {
                    timeLength = Convert.ToInt32(dateStr.Substring(2, 1));//取出数字
                    MinLastBuytime = DateTime.MinValue;
                    // With a count of 3 the upper bound becomes three months before the current
                    // moment, and the lower bound is reset to DateTime.MinValue.
                    MaxLastBuytime = DateTime.Now.AddMonths(-timeLength);
                }
                else if (dateStr.Contains("Y"))
                {
                    timeLength = Convert.ToInt32(dateStr.Substring(2, 1));//取出数字
                    MinLastBuytime = DateTime.MinValue;
                    // Same as the month branch, but the count is subtracted in years.
                    MaxLastBuytime = DateTime.Now.AddYears(-timeLength);
                }
                else
                {
                    //日期范围
                    minTime = DateTime.Parse(_ConditionParts[0]);
                    // Lower bounds equal to DateTime.MinValue, the placeholder for "no lower
                    // limit", are compared by short date text and left unassigned.
                    if (minTime.ToShortDateString() != DateTime.MinValue.ToShortDateString())
                    {
                        MinLastBuytime = minTime;
                    }
                    // The second part must parse as a date in the current culture, or
                    // DateTime.Parse throws out of the setter.
                    maxTime = DateTime.Parse(_ConditionParts[1]);
                    // An upper bound equal to ConstInfo.MySqlMaxDate, the placeholder for "no
                    // upper limit", is left unassigned.
                    if (maxTime.ToShortDateString() != ConstInfo.MySqlMaxDate.ToShortDateString())
                    {
                        MaxLastBuytime = maxTime;
                    }
                }
            }
        }

        #endregion
        #region Calculate
        /// <summary>
        /// 区域
        /// </summary>
        public string SelectArea
        {
            // Joins the checked names with '|'. For example, checking A and B gives "A|B". If
            // nothing is checked, the result is an empty string. AreaInfo must already be loaded,
            // because a null list throws.
            get
            {
                string result = string.Empty;
                //从AreaInfo获取已经选择的区域信息
                //然后组合成相应地格式
                List<string> areaList;
                List<CheckBoxData> areaInfoList;
                areaList = new List<string>();
                //获取到所有选中的区域
                areaInfoList = AreaInfo.Where(c => c.IsChecked.Equals(true)).ToList();
                foreach (var item in areaInfoList)
                {
                    // Content is the text shown on the box; LoadAreaInfo sets it to the region
                    // name.
                    areaList.Add(item.Content);
                }

                if (areaList.Count <= 0)
                {
                    return result;
                }
                //条件组装
                result = string.Join("|", areaList.ToArray());

                return result;
            }
            // Ticks each AreaInfo entry whose Content appears in the '|'-separated value. Entries
            // not named stay as they are (nothing is unchecked), names with no matching entry are
            // ignored, and null or empty does nothing.
            set
            {
                //解析Value，然后将AreaInfo中的匹配项打钩
                Dictionary<string, string> dirRegion = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(value))
                {
                    string[] arrr = value.Split(new string[] { "|" }, StringSplitOptions.None);
                    for (int i = 0; i < arrr.Length; i++)
                    {
                        if (!dirRegion.ContainsKey(arrr[i]))
                        {
                            dirRegion.Add(arrr[i], arrr[i]);
                        }
                    }
                    // AreaInfo must not be null here; Init loads it before any mode setup.
                    if (AreaInfo.Count > 0)
                    {
                        foreach (var d in AreaInfo)
                        {
                            if (dirRegion.ContainsKey(d.Content))
                            {
                                d.IsChecked = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// editTag may be null, which means the new group has no tree node to attach to. addType
        /// selects between adding, Lock and Search behavior in Init and SaveCommandExecute.
        /// </summary>
        public AddNewGroupViewModel(PropertyNodeItem editTag, int shopId, AddNewGroupType addType)
        {
            _EditTag = editTag;
            _ShopID = shopId;
            AddType = addType;
            // Working group record filled by SaveCommandExecute. The public Model is assigned only
            // after a save reads the group back.
            _Model = new HisMemberGroupInfo();
            // Conditions built during save. In Search mode a copy of them is handed back through
            // GroupConditionList.
            _GroupConditionList = new List<GroupConditionInfo>();
            bll = new HisMemberGroup();
            bllGC = new GroupCondition();
            LastStepCommand = new DelegateCommand(OnLastStepExecute);
            IsGroupTitleCheckedCommand = new DelegateCommand(OnIsGroupTitleChecked);
            OpenPopupCommand = new DelegateCommand(OpenPopupCommandExecute);
            SaveAreaCommand = new DelegateCommand(SaveAreaCommandExecute);
            CheckBGroupNameCommand = new DelegateCommand(CheckBGroupNameCommandExecute);
            // Starts the dialog on the first-step panel with the next-step button text.
            OnLastStepExecute();
            // Syncs the name input with IsCheckBGroupName, which is false at this point, so the
            // input starts collapsed.
            CheckBGroupNameCommandExecute();
        }
        /// <summary>
        /// Must be called after construction. Until it runs AreaInfo is null, and the SelectArea
        /// getter would throw.
        /// </summary>
        public void Init()
        {
            // Loads AreaInfo before the mode branches so that the area popup has data in every
            // mode.
            LoadAreaInfo();
            #region 控制标题

            // Only Lock and Search change the layout; any other type keeps the first-step layout
            // set by the constructor.
            switch (AddType)
            {
                case AddNewGroupType.Lock:
                    //编辑
                    Title = "编辑";
                    GroupTitleVisibility = Visibility.Collapsed;
                    GroupConditionVisibility = Visibility.Visible;
                    LastStepBtnVisibility = Visibility.Collapsed;
                    // Lock mode hides the save button, so its conditions can only be viewed.
                    SaveBtnVisibility = Visibility.Collapsed;
                    //解析条件表达式，条件以只读方式展示
                    LoadGroup();
                    break;

                case AddNewGroupType.Search:
                    //组查看
                    Title = "查看组";
                    GroupTitleVisibility = Visibility.Collapsed;
                    GroupConditionVisibility = Visibility.Visible;
                    LastStepBtnVisibility = Visibility.Collapsed;
                    CheckBGroupNameVisibility = Visibility.Visible;
                    // This text differs from the next-step text, so the first save click in Search
                    // mode goes straight to validation and saving.
                    SaveBtnText = "确定";
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Reads every condition row of the group behind _EditTag and routes each stored value to
        /// the matching condition setter. It returns without changes when there is no tree node or
        /// no condition row.
        /// </summary>
        private void LoadGroup()
        {
            //加载条件数据
            List<GroupConditionInfo> cList;
            string val;
            Dictionary<string, int> fieldKey;
            int resKey;

            if (_EditTag == null)
            {
                return;
            }
            // The node's Tag must be a HisMemberGroupInfo. The filter text is built by appending
            // its GroupID to "groupid=".
            cList = bllGC.GetModelList("groupid=" + (_EditTag.Tag as HisMemberGroupInfo).GroupID);

            if (cList == null || cList.Count <= 0)
            {
                return;
            }
            // Maps stored field names to switch cases; rows with a null or unknown field name are
            // skipped.
            fieldKey = new Dictionary<string, int>(7);
            // "MemberState" is the field name SaveCommandExecute uses for the area condition, so
            // it routes to AreaCondition.
            fieldKey.Add("MemberState", 0);
            fieldKey.Add("MemberOrderNum", 1);
            fieldKey.Add("MemberIntegral", 2);
            fieldKey.Add("MemberLastBuyTime", 3);
            fieldKey.Add("MemberBuyFrequencyOneWeek", 4);
            fieldKey.Add("MemberBuyFrequencyOneMonth", 5);
            fieldKey.Add("MemberBuyFrequencyThreeMonth", 6);

            // When several rows route to the same setter, the later row overwrites the fields set
            // by the earlier one.
            foreach (GroupConditionInfo c in cList)
            {
                val = c.Filed;
                if (val != null && fieldKey.TryGetValue(val, out resKey))
                {
                    switch (resKey)
                    {
                        case 0:
                            //区域
                            AreaCondition = c.Val;
                            break;
                        case 1:
                            //订单次数
                            OrderCondition = c.Val;
                            break;
                        case 2:
                            //积分
                            IntegralCondition = c.Val;
                            break;
                        case 3:
                            //最后购买时间
                            LastBuytimeCondition = c.Val;
                            break;
                        case 4:
                        case 5:
                        // All three frequency fields share one parser, because the period index is
                        // also stored inside the value.
                        case 6:
                            //购买频次
                            BuyFrequencyCondition = c.Val;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the first step. It restores the next-step text even when the folder box is
        /// checked, so the next save click moves to the condition panel again.
        /// </summary>
        private void OnLastStepExecute()
        {
            GroupConditionVisibility = Visibility.Collapsed;
            // Hidden keeps the button's layout space, so the button row does not shift between
            // steps.
            LastStepBtnVisibility = Visibility.Hidden;
            GroupTitleVisibility = Visibility.Visible;
            SaveBtnText = "下一步";
        }

        /// <summary>
        /// With the folder box checked, the button shows the save text and the first click saves at
        /// once; unchecked, it shows the next-step text.
        /// </summary>
        private void OnIsGroupTitleChecked()
        {
            if (IsGroupTitle)
            {
                SaveBtnText = "保存";
            }
            else
            {
                SaveBtnText = "下一步";
            }
        }

        private void OpenPopupCommandExecute()
        {
            // Reads the backing field and assigns through the property so that the view is
            // notified of the flipped state.
            AreaPopupIsOpen = !_AreaPopupIsOpen;
        }

        private void SaveAreaCommandExecute()
        {
            // Copies the checked areas into Area; the popup state alone does not change the stored
            // condition.
            Area = SelectArea;
            AreaPopupIsOpen = false;
        }

        /// <summary>
        /// Shows the name input only while IsCheckBGroupName is true.
        /// </summary>
        private void CheckBGroupNameCommandExecute()
        {
            if (IsCheckBGroupName)
            {
                GroupNameVisibility = Visibility.Visible;
            }
            else
            {
                GroupNameVisibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(System.Windows.Window win)
        {
            // Handles both wizard steps and every saving path; each exit before the try block
            // leaves the dialog open.
            HisMemberGroupInfo shopGroup;
            string parentOrder, op;
            string[] parentArr, orderArr, tmparr;
            int parentNum, orderNum;
            bool conflict;
            PropertyNodeItem node;
            GroupConditionInfo condition;

            // First click: switch to the condition panel and change the button to the save text,
            // so the next click saves.
            if (SaveBtnText == "下一步")
            {
                //第一步，切换到条件设置界面
                SaveBtnText = "保存";
                LastStepBtnVisibility = Visibility.Visible;
                GroupTitleVisibility = Visibility.Collapsed;
                GroupConditionVisibility = Visibility.Visible;
                return;
            }
            //名称填写验证
            if (IsCheckBGroupName && string.IsNullOrEmpty(GroupName))
            {
                MessageBoxHelper.ShowMessage("请输入分组名称。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Looks up the group with parent id -1 for this shop; when there is no tree node, its
            // GroupID becomes the new group's parent, or -1 when none is found.
            shopGroup = new HisMemberGroup().GetModel(-1, _ShopID);
            _Model.GroupName = GroupName == null ? string.Empty : GroupName.Trim();
            _Model.GroupRemark = GroupRemark == null ? string.Empty : GroupRemark.Trim();
            _Model.IsReadonly = false;
            _Model.ShopID = _ShopID;
            if (_EditTag != null && _EditTag.Tag is HisMemberGroupInfo)
            {
                // The new group takes the parent's FilterSql, except that a parent stored as
                // "folder" gives an empty FilterSql.
                _Model.FilterSql = (_EditTag.Tag as HisMemberGroupInfo).FilterSql.Equals("folder") ? string.Empty : (_EditTag.Tag as HisMemberGroupInfo).FilterSql;
            }
            else
            {
                _Model.FilterSql = string.Empty;
            }
            if (_EditTag == null)
            {
                _Model.ParentID = shopGroup == null ? -1 : shopGroup.GroupID;
            }
            else
            {
                // With a tree node present, the parent's ShopID and GroupID replace the shop id
                // passed to the constructor.
                _Model.ShopID = (_EditTag.Tag as HisMemberGroupInfo).ShopID;
                _Model.ParentID = (_EditTag.Tag as HisMemberGroupInfo).GroupID;
            }

            //订单次数条件与上级分组的条件合并
            if (!string.IsNullOrEmpty(OrderCondition))
            {
                // The parent's order condition is read back as only the part after its first '$',
                // or the whole value when there is none. That value is then split on '|' and its
                // second part is read as the parent's count.
                parentOrder = GetParentOrderCondition(_Model.ParentID);
                if (!string.IsNullOrEmpty(parentOrder))
                {
                    parentArr = parentOrder.Split(new string[] { "|" }, StringSplitOptions.None);
                    parentNum = Convert.ToInt32(parentArr[1]);
                    orderArr = OrderCondition.Split(new string[] { "|" }, StringSplitOptions.None);
                    orderNum = Convert.ToInt32(orderArr[1]);
                    // Conflicts are checked only when both conditions use the same operator. With
                    // different operators the two are merged without a check.
                    if (parentArr[0] == orderArr[0])
                    {
                        conflict = false;
                        op = orderArr[0];
                        if (op == "<")
                        {
                            conflict = orderNum < parentNum;
                        }
                        else if (op == ">")
                        {
                            // For ">", a parent ">|5" with own ">|3" or ">|5" is a conflict, while
                            // own ">|7" passes.
                            conflict = orderNum <= parentNum;
                        }
                        else if (op == "=")
                        {
                            conflict = orderNum > parentNum;
                        }
                        else if (op == "<=")
                        {
                            conflict = orderNum >= parentNum;
                        }
                        else if (op == ">=")
                        {
                            // Two ">=" conditions always count as a conflict, whatever the counts.
                            conflict = true;
                        }
                        if (conflict)
                        {
                            MessageBoxHelper.ShowMessage("订单次数条件与上级分组条件冲突，请重新设置。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                    }
                    // Assigning runs the OrderCondition setter, which parses the part after '$'
                    // back into OrderNumCompareSelectedIndex and OrderNum and disables the order
                    // control; the getter then builds its string from those fields.
                    OrderCondition = parentOrder + "$" + OrderCondition;
                }
            }

            //分组名可能重复，不给通过
            if ((AddType == AddNewGroupType.Add || IsCheckBGroupName) && bll.Exists(_Model.ParentID, _Model.GroupName))
            {
                MessageBoxHelper.ShowMessage("分组名称已存在，请重新指定分组名称。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                // A folder group is saved with no conditions. It is read back by parent and name
                // to obtain the GroupID the store assigned.
                if (IsGroupTitle)
                {
                    #region 添加自定义分组
                    // "folder" marks a group with no conditions. LoadGroup's callers and the icon
                    // choice below read this marker.
                    _Model.FilterSql = "folder";
                    bll.Add(_Model);
                    // Reads the row back by parent and name to get the GroupID the store assigned.
                    Model = bll.GetModel(_Model.ParentID, _Model.GroupName);
                    if (_EditTag != null)
                    {
                        node = new PropertyNodeItem();
                        node.DisplayName = Model.GroupName;
                        node.Tag = Model;
                        node.Parent = _EditTag;
                        // Chooses the folder or group icon from the FilterSql that was read back.
                        if (Model.FilterSql.Equals("folder"))
                        {
                            node.Icon = "Images/folder.png";
                        }
                        else
                        {
                            node.Icon = "Images/group.png";
                        }
                        _EditTag.Children.Add(node);
                    }
                    // Closes with a true DialogResult so that the caller can refresh its view.
                    win.DialogResult = true;
                    win.Close();
                    return;
                    #endregion
                }

                // Add mode, or Search with a new name, inserts the group and reads it back.
                // Otherwise _Model is used as it stands, so the conditions carry its GroupID
                // without any insert.
                if (AddType == AddNewGroupType.Add || IsCheckBGroupName)
                {
                    bll.Add(_Model);
                    Model = bll.GetModel(_Model.ParentID, _Model.GroupName);
                }
                else
                {
                    Model = _Model;
                }

                #region 添加条件
                condition = null;
                tmparr = null;
                if (!string.IsNullOrEmpty(AreaCondition))
                {
                    condition = new GroupConditionInfo();
                    condition.GroupID = Model.GroupID;
                    // Areas are stored under "MemberState", the name LoadGroup maps back to
                    // AreaCondition.
                    condition.Filed = "MemberState";
                    condition.Val = AreaCondition;
                    _GroupConditionList.Add(condition);
                }
                if (!string.IsNullOrEmpty(BuyFrequencyCondition))
                {
                    condition = new GroupConditionInfo();
                    condition.GroupID = Model.GroupID;
                    tmparr = BuyFrequencyCondition.Split(new string[] { "|" }, StringSplitOptions.None);
                    // The leading period index of the value selects which frequency field the row
                    // is stored under.
                    if (tmparr[0].Equals("0"))
                    {
                        condition.Filed = "MemberBuyFrequencyOneWeek";
                    }
                    else if (tmparr[0].Equals("1"))
                    {
                        condition.Filed = "MemberBuyFrequencyOneMonth";
                    }
                    else
                    {
                        condition.Filed = "MemberBuyFrequencyThreeMonth";
                    }

                    condition.Val = BuyFrequencyCondition;
                    _GroupConditionList.Add(condition);
                }
                if (!string.IsNullOrEmpty(IntegralCondition))
                {
                    condition = new GroupConditionInfo();
                    condition.GroupID = Model.GroupID;
                    condition.Filed = "MemberIntegral";
                    condition.Val = IntegralCondition;
                    _GroupConditionList.Add(condition);
                }
                if (!string.IsNullOrEmpty(LastBuytimeCondition))
                {
                    condition = new GroupConditionInfo();
                    condition.GroupID = Model.GroupID;
                    condition.Filed = "MemberLastBuyTime";
                    condition.Val = LastBuytimeCondition;
                    _GroupConditionList.Add(condition);
                }
                if (!string.IsNullOrEmpty(OrderCondition))
                {
                    condition = new GroupConditionInfo();
                    condition.GroupID = Model.GroupID;
                    condition.Filed = "MemberOrderNum";
                    condition.Val = OrderCondition;
                    _GroupConditionList.Add(condition);
                }

                #endregion

                // Nothing is written when no condition was built. In Add mode the group row itself
                // has already been inserted by this point.
                if (_GroupConditionList == null || _GroupConditionList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage("独立会员不能建立分组,最少要添加一条查询条件。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                if (AddType == AddNewGroupType.Add || IsCheckBGroupName)
                {
                    //先删除原有条件，再逐条插入
                    bllGC.Delete(Model.GroupID);
                    foreach (GroupConditionInfo item in _GroupConditionList)
                    {
                        bllGC.Add(item);
                    }
                    #region 添加到分组树
                    if (_EditTag != null)
                    {
                        node = new PropertyNodeItem();
                        node.DisplayName = Model.GroupName;
                        node.Tag = Model;
                        node.Parent = _EditTag;
                        // A non-folder group gets the group icon, unless it inherited "folder" as
                        // its FilterSql.
                        if (Model.FilterSql.Equals("folder"))
                        {
                            node.Icon = "Images/folder.png";
                        }
                        else
                        {
                            node.Icon = "Images/group.png";
                        }
                        _EditTag.Children.Add(node);
                    }
                    #endregion
                }

                if (AddType == AddNewGroupType.Search)
                {
                    // Search mode hands a copy of the built conditions to the caller and reports
                    // success through DialogResult.
                    GroupConditionList = new List<GroupConditionInfo>(_GroupConditionList);
                    win.DialogResult = true;
                }

                // Other modes close without setting DialogResult.
                win.Close();
            }
            catch (Exception ex)
            {
                // Any store failure is logged and swallowed; the dialog stays open, and rows
                // written before the failure remain.
                _log.Error("添加或编辑会员分组" + ex.Message);
            }
        }

        protected override bool CanSaveCommandExecute(System.Windows.Window win)
        {
            // Keeps the save command disabled while GroupName is invalid, which happens only in
            // Add mode.
            return IsValid();
        }

        /// <summary>
        /// 获取上级分组的订单次数条件
        /// </summary>
        private string GetParentOrderCondition(int parentID)
        {
            // Returns the value of the parent's first "MemberOrderNum" condition. If that value has a
            // '$', only the part after the first '$' is returned, so ">|2$>|5" gives ">|5". Returns
            // an empty string when the parent has no conditions or none of them is "MemberOrderNum".
            List<GroupConditionInfo> condList = bllGC.GetModelList("groupid=" + parentID);
            // Stays empty unless a "MemberOrderNum" row is found.
            string result = string.Empty;
            string[] tmparr;
            if ((condList == null) || (condList.Count <= 0))
                return result;

            foreach (GroupConditionInfo item in condList)
            {
                if (!item.Filed.Equals("MemberOrderNum"))
                {
                    continue;
                }
                tmparr = item.Val.Split(new string[] { "$" }, StringSplitOptions.None);
                if (tmparr.Length > 1)
                {
                    result = tmparr[1];
                }
                else
                {
                    result = tmparr[0];
                }
                break;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds AreaInfo from scratch: three fixed names come first in the listed order,
        /// followed by the remaining valid regions sorted by name, all unchecked.
        /// </summary>
        private void LoadAreaInfo()
        {
            Region regionBll;
            List<RegionInfo> rList;
            string[] tmparry;

            AreaInfo = new ObservableCollection<CheckBoxData>();
            regionBll = new Region();
            // Only regions stored with isvalid=1 are listed.
            rList = regionBll.GetModelList("isvalid=1");

            //常用区域放在最前面
            tmparry = new string[3];
            tmparry[0] = "西城区";
            tmparry[1] = "上城区";
            tmparry[2] = "北京市区";

            foreach (string name in tmparry)
            {
                // Each box uses the name both as its content and as its value.
                CheckBoxData data = new CheckBoxData(name, false, name);
                // Removes the fixed name from the fetched list so it is not listed twice. If the
                // name is missing, FirstOrDefault gives null, Remove does nothing, and the fixed
                // name is still added.
                rList.Remove(rList.FirstOrDefault(o => o.Name.Equals(name)));
                AreaInfo.Add(data);
            }
            // Sorts with the default string comparison of the current culture.
            foreach (CheckBoxData item in from o in rList
                                          orderby o.Name ascending
                                          select new CheckBoxData(o.Name, false, o.Name))
            {
                AreaInfo.Add(item);
            }
        }

        #region IDataErrorInfo 成员
        public string Error
        {
            // Returns null, meaning there is never an object-level error, only per-property
            // errors.
            get { return null; }
        }

        public string this[string propertyName]
        {
            // WPF calls this for each bound property; every name other than GroupName yields null.
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Used by CanSaveCommandExecute; only the GroupName rule is checked.
        /// </summary>
        public bool IsValid()
        {
            string error = GetValidationError("GroupName");
            return string.IsNullOrEmpty(error);
        }

        string GetValidationError(string propertyName)
        {
            string error = null;
            // The name is required only when adding. Lock and Search never report an error here.
            bool isAdd = AddType == AddNewGroupType.Add;

            switch (propertyName)
            {
                case "GroupName":
                    // An empty name, or one made only of whitespace, is rejected, so "  " counts
                    // as missing.
                    if (isAdd && string.IsNullOrWhiteSpace(GroupName))
                    {
                        error = "请输入分组名称";
                    }
                    break;
                default:
                    break;
            }

            return error;
        }
        #endregion

    }
}
