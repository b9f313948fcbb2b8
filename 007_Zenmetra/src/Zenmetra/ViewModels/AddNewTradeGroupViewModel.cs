/*
 * A WPF view model for a dialog that creates a new trade filter group under an existing parent
 * group, scoped to the logged-in shop. The constructor wires commands, loads the shop's filter
 * tree into a flat, indented list, and builds the area checkbox list. Condition properties turn
 * the bound inputs into strings joined by the full-width "；". Their setters parse such strings
 * back into the inputs and lock those inputs. Saving checks the name, then either stores a title
 * group through the business layer or hands a leaf group to a label dialog, and finally closes the
 * window.
 */
using DevExpress.Mvvm;
using Dialogs;
using log4net;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo so bindings can ask for a per-property error; only the group name
    /// is checked, and the same check gates the save command.
    /// </summary>
    public class AddNewTradeGroupViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Public Properties


        string title;

        /// <summary>
        /// Parent group for the new entry: its GroupId becomes the new ParentId, its Level plus one
        /// becomes the new Level, and saving does nothing while it is null.
        /// </summary>
        TradeFilterInfo _tradeGroup;

        /// <summary>
        /// Supplies ShopId, which limits tree loading, the duplicate-name check and ownership of
        /// the new group.
        /// </summary>
        LoginInfo _loginInfo;

        /// <summary>
        /// Read only by validation: a blank name is an error only when this is AddNewGroupType.Add.
        /// </summary>
        AddNewGroupType _type;

        /// <summary>
        /// Business-layer object used for all filter-group reads and writes here: Get for the tree,
        /// Exists for duplicate names, and Add for new title groups.
        /// </summary>
        Zenmetra.BLL.TradeFilter _tb_TradeFilter;

        /// <summary>
        /// 条件字符串拆分结果
        /// </summary>
        string[] _conditionParts;

        /// <summary>
        /// 新建的筛选组
        /// </summary>
        TradeFilterInfo _newTradeGroup;

        /// <summary>
        /// Setup order matters: FilterLabels must exist before LoadFilterLabels clears and fills
        /// it. AreaInfo must be built by LoadAreas before SelectArea is read or written, because
        /// both enumerate it.
        /// </summary>
        public AddNewTradeGroupViewModel(TradeFilterInfo tradeGroup, LoginInfo loginInfo, AddNewGroupType type)
        {
            _tradeGroup = tradeGroup;
            _loginInfo = loginInfo;
            _type = type;
            _tb_TradeFilter = new Zenmetra.BLL.TradeFilter();
            // Each command only runs the private method named here; the Save command is bound
            // through the base class overrides further down.
            LastStepCommand = new DelegateCommand(ShowGroupTitle);
            IsGroupTitleCheckedCommand = new DelegateCommand(UpdateSaveBtnText);
            OpenPopupCommand = new DelegateCommand(OpenPopup);
            SaveAreaCommand = new DelegateCommand(SaveArea);
            CheckBGroupNameCommand = new DelegateCommand(UpdateGroupNameVisibility);
            FilterLabels = new ObservableCollection<PropertyNodeItem>();
            // A null parent passes 0, which selects the first tree entry rather than looking up a
            // group id.
            LoadFilterLabels(tradeGroup == null ? 0 : tradeGroup.GroupId);
            LoadAreas();
            // Called once here so the title-step layout and button text are set before the window
            // first shows.
            ShowGroupTitle();
            UpdateGroupNameVisibility();
        }

        public DelegateCommand LastStepCommand { get; set; }

        public DelegateCommand IsGroupTitleCheckedCommand { get; set; }

        public DelegateCommand OpenPopupCommand { get; set; }

        public DelegateCommand SaveAreaCommand { get; set; }

        public DelegateCommand CheckBGroupNameCommand { get; set; }

        /// <summary>
        /// 区域描述
        /// </summary>
        private System.Windows.Visibility _groupTitleVisibility;
        /// <summary>
        /// 区域描述
        /// </summary>
        public System.Windows.Visibility GroupTitleVisibility
        {
            get { return _groupTitleVisibility; }
            // Like every bindable property in this class, the setter raises PropertyChanged only
            // when the value actually changes, so setting the same value again fires no event.
            set { if (_groupTitleVisibility != value) { _groupTitleVisibility = value; RaisePropertyChanged("GroupTitleVisibility"); } }
        }

        /// <summary>
        /// 条件
        /// </summary>
        private System.Windows.Visibility _groupConditionVisibility;
        /// <summary>
        /// Hidden (Collapsed) by ShowGroupTitle while the description step is shown.
        /// </summary>
        public System.Windows.Visibility GroupConditionVisibility
        {
            get { return _groupConditionVisibility; }
            set { if (_groupConditionVisibility != value) { _groupConditionVisibility = value; RaisePropertyChanged("GroupConditionVisibility"); } }
        }


        private string _groupName;
        public string GroupName
        {
            get { return _groupName; }
            set { if (_groupName != value) { _groupName = value; RaisePropertyChanged("GroupName"); } }
        }

        /// <summary>
        /// 是否区域
        /// </summary>
        private bool _isGroupTitle;
        /// <summary>
        /// 是否区域
        /// </summary>
        public bool IsGroupTitle
        {
            get { return _isGroupTitle; }
            set { if (_isGroupTitle != value) { _isGroupTitle = value; RaisePropertyChanged("IsGroupTitle"); } }
        }

        private string _groupRemark;
        public string GroupRemark
        {
            get { return _groupRemark; }
            set { if (_groupRemark != value) { _groupRemark = value; RaisePropertyChanged("GroupRemark"); } }
        }

        /// <summary>
        /// Index into the comparison list: 0 gives "=", 1 "&lt;=", 2 "非=", 3 "&gt;=", and any other
        /// value "&gt;". The same mapping is used by BuyFrequency and GoodsNum.
        /// </summary>
        private int _orderNumCompareSelectedIndex;
        public int OrderNumCompareSelectedIndex
        {
            get { return _orderNumCompareSelectedIndex; }
            set { if (_orderNumCompareSelectedIndex != value) { _orderNumCompareSelectedIndex = value; RaisePropertyChanged("OrderNumCompareSelectedIndex"); } }
        }

        private int _orderNum;
        public int OrderNum
        {
            get { return _orderNum; }
            set { if (_orderNum != value) { _orderNum = value; RaisePropertyChanged("OrderNum"); } }
        }

        private PropertyNodeItem _filterLabelSelectedItem;
        public PropertyNodeItem FilterLabelSelectedItem
        {
            get { return _filterLabelSelectedItem; }
            set { if (_filterLabelSelectedItem != value) { _filterLabelSelectedItem = value; RaisePropertyChanged("FilterLabelSelectedItem"); } }
        }

        private ObservableCollection<PropertyNodeItem> _filterLabels;
        public ObservableCollection<PropertyNodeItem> FilterLabels
        {
            get { return _filterLabels; }
            set { if (_filterLabels != value) { _filterLabels = value; RaisePropertyChanged("FilterLabels"); } }
        }

        private double _minIntegral;
        public double MinIntegral
        {
            get { return _minIntegral; }
            set { if (_minIntegral != value) { _minIntegral = value; RaisePropertyChanged("MinIntegral"); } }
        }

        private double _maxIntegral;
        public double MaxIntegral
        {
            get { return _maxIntegral; }
            set { if (_maxIntegral != value) { _maxIntegral = value; RaisePropertyChanged("MaxIntegral"); } }
        }

        /// <summary>
        /// Stored in the condition string as the raw index number, not as a token.
        /// </summary>
        private int _buyFrequencyPeriodSelectedIndex;
        public int BuyFrequencyPeriodSelectedIndex
        {
            get { return _buyFrequencyPeriodSelectedIndex; }
            set { if (_buyFrequencyPeriodSelectedIndex != value) { _buyFrequencyPeriodSelectedIndex = value; RaisePropertyChanged("BuyFrequencyPeriodSelectedIndex"); } }
        }

        private int _buyFrequencyCompareSelectedIndex;
        public int BuyFrequencyCompareSelectedIndex
        {
            get { return _buyFrequencyCompareSelectedIndex; }
            set { if (_buyFrequencyCompareSelectedIndex != value) { _buyFrequencyCompareSelectedIndex = value; RaisePropertyChanged("BuyFrequencyCompareSelectedIndex"); } }
        }

        private int _buyFrequency;
        public int BuyFrequency
        {
            get { return _buyFrequency; }
            set { if (_buyFrequency != value) { _buyFrequency = value; RaisePropertyChanged("BuyFrequency"); } }
        }

        private int _goodsNumCompareSelectedIndex;
        public int GoodsNumCompareSelectedIndex
        {
            get { return _goodsNumCompareSelectedIndex; }
            set { if (_goodsNumCompareSelectedIndex != value) { _goodsNumCompareSelectedIndex = value; RaisePropertyChanged("GoodsNumCompareSelectedIndex"); } }
        }

        private int _goodsNum;
        public int GoodsNum
        {
            get { return _goodsNum; }
            set { if (_goodsNum != value) { _goodsNum = value; RaisePropertyChanged("GoodsNum"); } }
        }

        /// <summary>
        /// When this equals MaxLastBuytime (for example both still at the default),
        /// LastBuytimeCondition yields null.
        /// </summary>
        private DateTime _minLastBuytime;
        public DateTime MinLastBuytime
        {
            get { return _minLastBuytime; }
            set { if (_minLastBuytime != value) { _minLastBuytime = value; RaisePropertyChanged("MinLastBuytime"); } }
        }


        private DateTime _maxLastBuytime;
        public DateTime MaxLastBuytime
        {
            get { return _maxLastBuytime; }
            set { if (_maxLastBuytime != value) { _maxLastBuytime = value; RaisePropertyChanged("MaxLastBuytime"); } }
        }

        private string _area;
        public string Area
        {
            get { return _area; }
            set { if (_area != value) { _area = value; RaisePropertyChanged("Area"); } }
        }

        private System.Windows.Visibility _lastStepBtnVisibility;
        public System.Windows.Visibility LastStepBtnVisibility
        {
            get { return _lastStepBtnVisibility; }
            set { if (_lastStepBtnVisibility != value) { _lastStepBtnVisibility = value; RaisePropertyChanged("LastStepBtnVisibility"); } }
        }

        private string _saveBtnText;
        public string SaveBtnText
        {
            get { return _saveBtnText; }
            set { if (_saveBtnText != value) { _saveBtnText = value; RaisePropertyChanged("SaveBtnText"); } }
        }

        private System.Windows.Visibility _saveBtnVisibility;
        public System.Windows.Visibility SaveBtnVisibility
        {
            get { return _saveBtnVisibility; }
            set { if (_saveBtnVisibility != value) { _saveBtnVisibility = value; RaisePropertyChanged("SaveBtnVisibility"); } }
        }

        /// <summary>
        /// Checkbox rows for area selection; SelectArea reads and writes their IsChecked flags by
        /// matching Content.
        /// </summary>
        private ObservableCollection<CheckBoxData> _areaInfo;
        public ObservableCollection<CheckBoxData> AreaInfo
        {
            get { return _areaInfo; }
            set { if (_areaInfo != value) { _areaInfo = value; RaisePropertyChanged("AreaInfo"); } }
        }

        private System.Windows.Visibility _checkBGroupNameVisibility;
        public System.Windows.Visibility CheckBGroupNameVisibility
        {
            get { return _checkBGroupNameVisibility; }
            set { if (_checkBGroupNameVisibility != value) { _checkBGroupNameVisibility = value; RaisePropertyChanged("CheckBGroupNameVisibility"); } }
        }

        /// <summary>
        /// Drives GroupNameVisibility only when CheckBGroupNameCommand runs
        /// UpdateGroupNameVisibility, not on every change.
        /// </summary>
        private bool _isCheckBGroupName;
        public bool IsCheckBGroupName
        {
            get { return _isCheckBGroupName; }
            set { if (_isCheckBGroupName != value) { _isCheckBGroupName = value; RaisePropertyChanged("IsCheckBGroupName"); } }
        }

        private System.Windows.Visibility _groupNameVisibility;
        public System.Windows.Visibility GroupNameVisibility
        {
            get { return _groupNameVisibility; }
            set { if (_groupNameVisibility != value) { _groupNameVisibility = value; RaisePropertyChanged("GroupNameVisibility"); } }
        }

        /// <summary>
        /// Flipped by OpenPopup and forced to false by SaveArea.
        /// </summary>
        private bool _areaPopupIsOpen;
        public bool AreaPopupIsOpen
        {
            get { return _areaPopupIsOpen; }
            set { if (_areaPopupIsOpen != value) { _areaPopupIsOpen = value; RaisePropertyChanged("AreaPopupIsOpen"); } }
        }

        private string _orderNumForeground;
        public string OrderNumForeground
        {
            get { return _orderNumForeground; }
            set { if (_orderNumForeground != value) { _orderNumForeground = value; RaisePropertyChanged("OrderNumForeground"); } }
        }

        /// <summary>
        /// This and the other *IsEnabled flags are never set back to true in this class; once a
        /// condition setter runs, its inputs stay locked.
        /// </summary>
        private bool _orderNumIsEnabled;
        public bool OrderNumIsEnabled
        {
            get { return _orderNumIsEnabled; }
            set { if (_orderNumIsEnabled != value) { _orderNumIsEnabled = value; RaisePropertyChanged("OrderNumIsEnabled"); } }
        }
        private string _areaForeground;
        public string AreaForeground
        {
            get { return _areaForeground; }
            set { if (_areaForeground != value) { _areaForeground = value; RaisePropertyChanged("AreaForeground"); } }
        }

        private bool _areaIsEnabled;
        public bool AreaIsEnabled
        {
            get { return _areaIsEnabled; }
            set { if (_areaIsEnabled != value) { _areaIsEnabled = value; RaisePropertyChanged("AreaIsEnabled"); } }
        }
        private string _buyFrequencyForeground;
        public string BuyFrequencyForeground
        {
            get { return _buyFrequencyForeground; }
            set { if (_buyFrequencyForeground != value) { _buyFrequencyForeground = value; RaisePropertyChanged("BuyFrequencyForeground"); } }
        }

        private bool _buyFrequencyIsEnabled;
        public bool BuyFrequencyIsEnabled
        {
            get { return _buyFrequencyIsEnabled; }
            set { if (_buyFrequencyIsEnabled != value) { _buyFrequencyIsEnabled = value; RaisePropertyChanged("BuyFrequencyIsEnabled"); } }
        }
        private string _goodsNumForeground;
        public string GoodsNumForeground
        {
            get { return _goodsNumForeground; }
            set { if (_goodsNumForeground != value) { _goodsNumForeground = value; RaisePropertyChanged("GoodsNumForeground"); } }
        }

        private bool _goodsNumIsEnabled;
        public bool GoodsNumIsEnabled
        {
            get { return _goodsNumIsEnabled; }
            set { if (_goodsNumIsEnabled != value) { _goodsNumIsEnabled = value; RaisePropertyChanged("GoodsNumIsEnabled"); } }
        }
        private string _integralForeground;
        public string IntegralForeground
        {
            get { return _integralForeground; }
            set { if (_integralForeground != value) { _integralForeground = value; RaisePropertyChanged("IntegralForeground"); } }
        }

        private bool _integralIsEnabled;
        public bool IntegralIsEnabled
        {
            get { return _integralIsEnabled; }
            set { if (_integralIsEnabled != value) { _integralIsEnabled = value; RaisePropertyChanged("IntegralIsEnabled"); } }
        }
        private string _lastBuytimeForeground;
        public string LastBuytimeForeground
        {
            get { return _lastBuytimeForeground; }
            set { if (_lastBuytimeForeground != value) { _lastBuytimeForeground = value; RaisePropertyChanged("LastBuytimeForeground"); } }
        }

        private bool _lastBuytimeIsEnabled;
        public bool LastBuytimeIsEnabled
        {
            get { return _lastBuytimeIsEnabled; }
            set { if (_lastBuytimeIsEnabled != value) { _lastBuytimeIsEnabled = value; RaisePropertyChanged("LastBuytimeIsEnabled"); } }
        }

        #endregion

        #region Hide Properties

        /// <summary>
        /// Encodes the order-count filter as "op；count"; for example, index 3 with OrderNum 5 gives
        /// "&gt;=；5".
        /// </summary>
        public string OrderCondition
        {
            get
            {
                string result = null;

                // A count of zero or less means no filter, so the getter returns null.
                if (this.OrderNum > 0)
                {
                    result = string.Concat((OrderNumCompareSelectedIndex == 0 ? "=" :
                                            OrderNumCompareSelectedIndex == 1 ? "<=" :
                                            OrderNumCompareSelectedIndex == 2 ? "非=" :
                                            OrderNumCompareSelectedIndex == 3 ? ">=" : ">"), "；", OrderNum.ToString());
                }

                return result;
            }
            set
            {
                // Null leaves the inputs untouched and still editable.
                if (value == null)
                {
                    return;
                }

                // Loading a stored condition locks the inputs and sets the fixed foreground colour
                // string.
                this.OrderNumForeground = "#FF262626";

                this.OrderNumIsEnabled = false;

                // The split puts the comparison token in the first part and the number in the
                // second. An input with no "；" leaves one part, and indexing the second part then
                // throws.
                string[] str = value.Split(new string[] { "；" }, StringSplitOptions.None);

                if (str.Length == 1)
                {
                    this._conditionParts = str[0].Split(new string[] { "；" }, StringSplitOptions.None);
                }
                else
                {
                    this._conditionParts = str;
                }

                // Reverses the getter's mapping, and any token that is not recognised falls back
                // to index 4 (">"). For example, "<=；12" gives index 1 and OrderNum 12.
                this.OrderNumCompareSelectedIndex = ((this._conditionParts[0] == "=") ? 0 :
                                                     (this._conditionParts[0] == "<=") ? 1 :
                                                     (this._conditionParts[0] == "非=") ? 2 :
                                                     (this._conditionParts[0] == ">=") ? 3 : 4);

                // Convert.ToInt32 throws FormatException if the second part is not an integer.
                this.OrderNum = Convert.ToInt32(this._conditionParts[1]);
            }
        }

        /// <summary>
        /// Passes Area straight through; unlike the other conditions, there is no separator parsing
        /// here.
        /// </summary>
        public string AreaCondition
        {
            get
            {
                return this.Area;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Only a non-empty value locks the area input; null or empty returns before any
                // change.
                this.AreaForeground = "#FF262626";
                this.AreaIsEnabled = false;
                this.Area = value;
            }
        }

        /// <summary>
        /// Encodes "period；op；count"; for example, period index 2, compare index 1 and BuyFrequency
        /// 3 give "2；&lt;=；3".
        /// </summary>
        public string BuyFrequencyCondition
        {
            get
            {
                string result = null;

                // A frequency of zero or less means no filter, so the getter returns null.
                if (BuyFrequency > 0)
                {
                    result = string.Concat(new object[] {
                        BuyFrequencyPeriodSelectedIndex,
                        "；",
                        BuyFrequencyCompareSelectedIndex == 0 ? "=" :
                        BuyFrequencyCompareSelectedIndex == 1 ? "<=" :
                        BuyFrequencyCompareSelectedIndex == 2 ? "非=" :
                        BuyFrequencyCompareSelectedIndex == 3 ? ">=" : ">",
                        "；",
                        BuyFrequency.ToString() });
                }

                return result;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                this.BuyFrequencyForeground = "#FF262626";

                this.BuyFrequencyIsEnabled = false;

                // Overwrites the shared _conditionParts buffer; each condition setter reuses it,
                // so its contents only reflect the last setter that ran.
                this._conditionParts = value.Split(new string[] { "；" }, StringSplitOptions.None);

                // The first part must be an integer period index; fewer than three parts makes the
                // later indexing throw.
                this.BuyFrequencyPeriodSelectedIndex = Convert.ToInt32(this._conditionParts[0]);

                // Same token-to-index mapping as the getter, with unknown tokens becoming 4.
                this.BuyFrequencyCompareSelectedIndex = this._conditionParts[1].Equals("=") ? 0 : this._conditionParts[1].Equals("<=") ? 1 : this._conditionParts[1].Equals("非=") ? 2 : this._conditionParts[1].Equals(">=") ? 3 : 4;

                this.BuyFrequency = Convert.ToInt32(this._conditionParts[2]);
            }
        }

        /// <summary>
        /// Encodes "op；count" for the goods count, returning null when GoodsNum is zero or less.
        /// </summary>
        public string GoodsNumCondition
        {
            get
            {
                string result = null;

                if (this.GoodsNum > 0)
                {
                    result = string.Concat(
                        GoodsNumCompareSelectedIndex == 0 ? "=" :
                        GoodsNumCompareSelectedIndex == 1 ? "<=" :
                        GoodsNumCompareSelectedIndex == 2 ? "非=" :
                        GoodsNumCompareSelectedIndex == 3 ? ">=" : ">", "；", GoodsNum.ToString());
                }

                return result;
            }
            set
            {
                if (value == null)
                { return; }

                this.GoodsNumForeground = "#FF262626";

                this.GoodsNumIsEnabled = false;

                this._conditionParts = value.Split(new string[] { "；" }, StringSplitOptions.None);

                // For example, "非=；2" sets index 2 and GoodsNum 2.
                this.GoodsNumCompareSelectedIndex = this._conditionParts[0].Equals("=") ? 0 : this._conditionParts[0].Equals("<=") ? 1 : this._conditionParts[0].Equals("非=") ? 2 : this._conditionParts[0].Equals(">=") ? 3 : 4;

                this.GoodsNum = Convert.ToInt32(this._conditionParts[1]);
            }
        }

        /// <summary>
        /// Encodes "min；max" using default double formatting; for example, 0 and 100 give "0；100".
        /// </summary>
        public string IntegralCondition
        {
            get
            {
                string result = null;

                // Either bound being positive is enough, so a lower bound alone still produces a
                // string with max 0.
                bool condition = MinIntegral > 0 || MaxIntegral > 0;
                if (condition)
                {
                    result = MinIntegral.ToString() + "；" + MaxIntegral.ToString();
                }

                return result;
            }
            set
            {
                if (value == null)
                { return; }

                this.IntegralForeground = "#FF262626";

                this.IntegralIsEnabled = false;

                this._conditionParts = value.Split(new string[] { "；" }, StringSplitOptions.None);

                this.MinIntegral = Convert.ToDouble(this._conditionParts[0]);

                double testValue = double.Parse(this._conditionParts[1]);

                // A stored maximum equal to Double.MaxValue leaves MaxIntegral unchanged, so the
                // input shows its current value instead of that huge number.
                if (!(testValue.Equals(Double.MaxValue)))
                {
                    this.MaxIntegral = testValue;
                }
            }
        }

        /// <summary>
        /// Encodes "min；max；非=" using short dates; the trailing token is always "非=", whatever the
        /// dates.
        /// </summary>
        public string LastBuytimeCondition
        {
            get
            {
                string result = null;

                // Equal bounds, including both at DateTime's default, mean no date filter, so the
                // getter returns null.
                if (MinLastBuytime == MaxLastBuytime)
                {
                    return result;
                }

                DateTime date;
                string str;
                // DateTime.ToString always returns text, so in practice the else branch supplies
                // the date here and the else branch below is the one that runs.
                if (string.IsNullOrEmpty(MinLastBuytime.ToString()))
                {
                    date = DateTime.MinValue;
                    str = date.ToShortDateString();
                }
                else
                {
                    date = MinLastBuytime;
                    str = date.ToShortDateString();
                }

                // For example, bounds of 1 Jan and 31 Mar of one year give "<short date 1
                // Jan>；<short date 31 Mar>；非=", in the current culture's short-date format.
                if (!string.IsNullOrEmpty(MaxLastBuytime.ToString()))
                {
                    date = MaxLastBuytime;
                    result = str + "；" + date.ToShortDateString() + "；非=";
                }
                else
                {
                    // ConstInfo.MySqlMaxDate is the value the setter treats as "no upper bound"
                    // when reading a condition back.
                    date = ConstInfo.MySqlMaxDate;
                    result = str + "；" + date.ToShortDateString() + "；非=";
                }

                return result;
            }
            set
            {
                int num;
                if (value == null)
                { return; }

                this.LastBuytimeForeground = "#FF262626";

                LastBuytimeIsEnabled = false;

                // The second part decides the format: a relative period marked with "月" or "年", or
                // otherwise an absolute maximum date.
                this._conditionParts = value.Split(new string[] { "；" }, StringSplitOptions.None);

                string _maxLastBuytimeStrings = this._conditionParts[1];

                // Relative form: the single digit at index 2 is the count. For example, a part
                // whose third character is 3 sets the max to now minus 3 months and the min to
                // DateTime.MinValue.
                if (_maxLastBuytimeStrings.Contains("月"))
                {
                    // Only one digit is read, so counts of 10 or more lose their other digits. A
                    // part shorter than three characters throws.
                    num = Convert.ToInt32(_maxLastBuytimeStrings.Substring(2, 1));
                    this.MinLastBuytime = DateTime.MinValue;
                    this.MaxLastBuytime = DateTime.Now.AddMonths(-num);
                }
                else if (_maxLastBuytimeStrings.Contains("年"))
                {
                    num = Convert.ToInt32(_maxLastBuytimeStrings.Substring(2, 1));
                    this.MinLastBuytime = DateTime.MinValue;
                    this.MaxLastBuytime = DateTime.Now.AddYears(-num);
                }
                else
                {
                    // Absolute form: the first part is parsed with the current culture, the same
                    // way the getter wrote it.
                    DateTime date = DateTime.Parse(this._conditionParts[0]);

                    // A minimum equal to DateTime.MinValue, compared by short date, means "no
                    // lower bound", so MinLastBuytime is left as it is.
                    if (!(date.ToShortDateString().Equals(DateTime.MinValue.ToShortDateString())))
                    {
                        this.MinLastBuytime = date;
                    }

                    DateTime maxDate = DateTime.Parse(this._conditionParts[1]);

                    // A maximum equal to MySqlMaxDate means "no upper bound", so MaxLastBuytime is
                    // left as it is.
                    if (!(maxDate.ToShortDateString().Equals(Zenmetra.Models.ConstInfo.MySqlMaxDate.ToShortDateString())))
                    {
                        this.MaxLastBuytime = maxDate;
                    }
                }
            }
        }

        /// <summary>
        /// Joins the Content of every checked row with "；", in AreaInfo order; for example, checked
        /// "A" and "C" give "A；C".
        /// </summary>
        public string SelectArea
        {
            get
            {
                List<string> areaList = new List<string>();

                foreach (var item in AreaInfo.Where(s => s.IsChecked.Equals(true)).ToList())
                {
                    areaList.Add(item.Content);
                }

                string condition;
                if (areaList.Count > 0)
                {
                    String[] areaListArray = areaList.ToArray();

                    condition = String.Join("；", areaListArray);
                }
                else
                {
                    // No checked rows give an empty string, not null, so SaveArea then sets Area
                    // to empty.
                    condition = string.Empty;
                }


                return condition;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // The dictionary removes duplicate names and gives fast lookups; keys and values
                // are the same name.
                Dictionary<string, string> relationship = new Dictionary<string, string>();
                string[] AreaArray = value.Split(new string[] { "；" }, StringSplitOptions.None);

                for (int num = 0; num < AreaArray.Length; num++)
                {
                    if (!relationship.ContainsKey(AreaArray[num]))
                    {
                        relationship.Add(AreaArray[num], AreaArray[num]);
                    }
                }

                // An empty AreaInfo returns early; only AreaInfo being non-null is relied on here.
                if (AreaInfo.Count <= 0)
                {
                    return;
                }

                // Only sets boxes to checked and never clears any, so boxes that were already
                // checked stay checked after a new value is applied.
                foreach (var item in AreaInfo)
                {
                    if (relationship.ContainsKey(item.Content))
                    {
                        item.IsChecked = true;
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 保存按钮文字状态
        /// </summary>
        private void UpdateSaveBtnText()
        {
            // The text follows IsGroupTitle: a leaf group shows the save text, and a title group
            // shows the create text.
            if (!this.IsGroupTitle)
            {
                SaveBtnText = "保存";
            }
            else
            {
                SaveBtnText = "创建";
            }
        }

        /// <summary>
        /// 区域描述被选中状态
        /// </summary>
        private void ShowGroupTitle()
        {
            //保存按钮文字描述改为“保存”
            SaveBtnText = "保存";

            //下一步按钮隐藏显示
            this.LastStepBtnVisibility = System.Windows.Visibility.Hidden;

            //“区域描述”的标签显示
            this.GroupTitleVisibility = System.Windows.Visibility.Visible;

            //“条件”的标签隐藏
            this.GroupConditionVisibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 打开详细列表
        /// </summary>
        private void OpenPopup()
        {
            // Toggles, so the same command both opens and closes the popup.
            AreaPopupIsOpen = !AreaPopupIsOpen;
        }

        /// <summary>
        /// 添加详细列表到后面
        /// </summary>
        private void SaveArea()
        {
            // Copies the current checkbox choice into the bound Area text, then closes the popup.
            Area = SelectArea;

            AreaPopupIsOpen = false;
        }

        /// <summary>
        /// 根据是否检查组名设置组名提示的显示
        /// </summary>
        private void UpdateGroupNameVisibility()
        {
            //当IsCheckBGroupName不为true时，“组名不可用”的文字描述隐藏
            if (!IsCheckBGroupName)
            {
                // Collapsed, rather than Hidden, so the warning takes up no layout space when it
                // is off.
                GroupNameVisibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                GroupNameVisibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 递归添加下位标签
        /// </summary>
        /// <param name="filters"></param>
        /// <param name="parentItem"></param>
        private void AddChildLabels(List<TradeFilterInfo> filters, PropertyNodeItem parentItem)
        {
            // The Tag must be a TradeFilterInfo, because both this method and LoadFilterLabels
            // store one there.
            var parentFilter = (TradeFilterInfo)parentItem.Tag;

            // 将本店铺中父节点为当前节点的筛选选项添加到树，注意此处的递归方法
            foreach (var r in filters.Where(r => r.ParentId == parentFilter.GroupId && r.ShopId == this._loginInfo.ShopId))
            {
                //创建新的"节点项"
                PropertyNodeItem PropertyNodeItem = new PropertyNodeItem();

                //添加下位标签
                string indent = "";
                // Indents by four spaces per Level; for example, Level 2 gives eight leading
                // spaces, so the flat list looks like a tree.
                for (int i = 0; i < r.Level; i++)
                {
                    indent += "    ";
                }

                // Depth-first: each child and its whole subtree are added right after the parent,
                // before the next sibling. This expects ParentId links to form a tree, not a
                // cycle.
                PropertyNodeItem.DisplayName = indent + r.GroupName;
                PropertyNodeItem.Tag = r;
                PropertyNodeItem.Parent = parentItem;

                FilterLabels.Add(PropertyNodeItem);

                //递归计算，找出所有下一级的情况
                AddChildLabels(filters, PropertyNodeItem);
            }
        }

        /// <summary>
        /// 加载标签树
        /// </summary>
        /// <param name="groupId"></param>
        private void LoadFilterLabels(int groupId)
        {
            // Fetches every group for the shop using a filter string built from ShopId;
            // AddChildLabels then checks ShopId again for each child.
            List<TradeFilterInfo> filterList = this._tb_TradeFilter.Get(string.Format("ShopId={0}", _loginInfo.ShopId));

            // Clears first, so reloading replaces the list instead of adding to it.
            this.FilterLabels.Clear();

            // 添加没有父节点的筛选选项
            foreach (var filter in from TradeFilterInfo filter in filterList
                                   where filter.ParentId == 0
                                   select filter)
            {
                PropertyNodeItem rootItem = new PropertyNodeItem();
                rootItem.DisplayName = filter.GroupName;
                rootItem.Parent = null;
                rootItem.Tag = filter;
                FilterLabels.Add(rootItem);

                //递归添加子节点进去
                AddChildLabels(filterList, rootItem);
            }

            // With no group id, the first entry is selected when there is one; an empty list
            // leaves the selection unchanged.
            if (groupId == 0)
            {
                if (this.FilterLabels.Count > 0)
                {
                    FilterLabelSelectedItem = this.FilterLabels[0];
                }
                return;
            }

            // First throws InvalidOperationException if no entry in the list has this GroupId.
            FilterLabelSelectedItem = this.FilterLabels.First(s => ((TradeFilterInfo)s.Tag).GroupId == groupId);
        }

        /// <summary>
        /// The steps run in order: duplicate-name check, empty-name check, then leaf-parent check.
        /// Only after all three pass is a new group built.
        /// </summary>
        protected override void SaveCommandExecute(System.Windows.Window win)
        {
            if (this._tradeGroup == null)
            {
                return;
            }

            // Exists gets the parent id, the untrimmed name and the shop; a match shows a message
            // and stops the save.
            TradeFilterInfo tg = this._tradeGroup;

            //判断组名是否重复
            if (_tb_TradeFilter.Exists(tg.GroupId, this.GroupName, _loginInfo.ShopId))
            {
                MessageBoxHelper.ShowMessage("该组已经存在，请重新输入");
                return;
            }

            // Whitespace-only names are also refused here, matching the validation rule used for
            // the save button.
            if (string.IsNullOrEmpty(this.GroupName) || string.IsNullOrEmpty(this.GroupName.Trim()))
            {
                MessageBoxHelper.ShowCaptionMessage("必须填写组名", "淘大力提示");
                return;
            }

            // A leaf parent cannot take children, so saving stops with a message.
            if (tg.IsLeafNode)
            {
                MessageBoxHelper.ShowMessage("创建组内节点后，不可改变，并且不可拖动。");
                return;
            }

            // The new group is kept in a field; title groups get their GroupId from Add, and leaf
            // groups are passed on to the label dialog.
            this._newTradeGroup = new TradeFilterInfo();
            _newTradeGroup.GroupName = this.GroupName == null ? string.Empty : this.GroupName.Trim();
            _newTradeGroup.ParentId = tg.GroupId;
            _newTradeGroup.IsReadOnly = true;
            _newTradeGroup.ShopId = this._loginInfo.ShopId;
            // One level below the parent; for example, a parent at Level 1 gives a child at Level
            // 2, which AddChildLabels indents by eight spaces.
            _newTradeGroup.Level = tg.Level + 1;

            // Title groups are saved at once with an empty FilterSql. Leaf groups are not added
            // here; they go to AddLabelTrade, which opens modally.
            if (this.IsGroupTitle)
            {
                _newTradeGroup.FilterSql = string.Empty;
                _newTradeGroup.IsLeafNode = false;
                _newTradeGroup.Desc = this.GroupRemark ?? "";
                // Stores the id returned by Add on the new group object.
                _newTradeGroup.GroupId = _tb_TradeFilter.Add(_newTradeGroup);
            }
            else
            {
                _newTradeGroup.IsLeafNode = true;
                _newTradeGroup.Desc = this.GroupRemark ?? "";
                // The last argument is false; ShowDialog blocks until the label window closes, and
                // only then does this window close.
                AddLabelTrade labelWin = new AddLabelTrade(_newTradeGroup, _loginInfo, false);
                labelWin.ShowDialog();
            }

            // Reached only on the two success paths; every early return keeps the window open.
            win.Close();
        }

        /// <summary>
        /// 判断是否可以保存
        /// </summary>
        /// <param name="win"></param>
        /// <returns></returns>
        protected override bool CanSaveCommandExecute(System.Windows.Window win)
        {
            // Reuses the IDataErrorInfo check, so the button follows the same rule as the field's
            // error display.
            return IsValid();
        }

        /// <summary>
        /// 加载区域
        /// </summary>
        private void LoadAreas()
        {
            // Replaces the whole collection, so bindings receive one PropertyChanged for AreaInfo.
            AreaInfo = new ObservableCollection<CheckBoxData>();

            Zenmetra.BLL.Region _region = new Zenmetra.BLL.Region();
            // Loads regions with RegionId up to 1 through a filter string.
            List<RegionInfo> regions = _region.GetModelList("RegionId<=1");
            var areaLists = new string[3];
            areaLists[0] = "大区：";
            areaLists[1] = "省：";
            areaLists[2] = "市：";

            // 先添加固定项，并从区域列表中移除同名区域
            foreach (var content in areaLists)
            {
                // The three fixed header rows go first, and a region whose Name equals a header is
                // removed so it does not appear twice. When none matches, Remove gets null and
                // changes nothing.
                CheckBoxData checkBoxData = new CheckBoxData(content, false, content);
                regions.Remove(regions.FirstOrDefault(s => s.Name.Equals(content)));
                AreaInfo.Add(checkBoxData);
            }

            // The remaining regions follow, sorted by Name, each with its name as both label and
            // content.
            foreach (var item in regions.OrderBy(p => p.Name).Select(p => new CheckBoxData(p.Name, false, p.Name)))
            {
                AreaInfo.Add(item);
            }
        }

        #endregion

        #region Public Methods

        #region IDataErrorInfo 成员

        /// <summary>
        /// Always null: errors for the whole object are not reported, only errors per property.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public string this[string propertyName]
        {
            // Bindings call this for each validated property; unknown names return null.
            get { return GetValidationError(propertyName); }
        }

        #endregion

        /// <summary>
        /// Valid means only that GroupName has no error; the other inputs are never checked here.
        /// </summary>
        public bool IsValid()
        {
            return string.IsNullOrEmpty(this.GetValidationError("GroupName"));
        }

        #endregion

        #region Validation

        /// <summary>
        /// Only "GroupName" is handled; every other name falls through the switch and returns null.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            string result = null;

            switch (propertyName)
            {
                case "GroupName":
                    bool flag;
                    // The error applies only when adding. For any other type, a blank name passes,
                    // although SaveCommandExecute still refuses it.
                    if (string.IsNullOrWhiteSpace(this.GroupName) && this._type == AddNewGroupType.Add)
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }

                    if (flag)
                    {
                        result = "组名不能为空";
                    }

                    break;
            }

            return result;
        }

        #endregion
    }
}
