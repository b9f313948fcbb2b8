/*
 * Backs the dialog that creates or edits a saved label-printing trade filter, and keeps a running
 * score in Value that ChangeValue turns into a message and a colour. LoadFilter fills every option
 * list and puts a blank entry first, marked by a sentinel id: -1 for regions, carriers, bills and
 * shipping status, 900 for flags, and TRADE_FINISHED for order status. It then either applies
 * defaults or restores a saved filter and replays every change handler through RefreshAllValues.
 * Tracked options keep a per-option step field, so each adds to Value at most once and later
 * removes exactly what it added. The checkbox options add or subtract _checkStep on every call.
 * SaveCommandExecute serializes the chosen options to JSON, zips it into FilterSql, and either
 * adds a new group or updates the existing one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Zenmetra.Helper;
using Zenmetra.BLL;
using Zenmetra.Models;
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System.Windows.Controls;
using Zenmetra.Utility;
using System.ComponentModel;
using System.Windows;
using Dialogs;
using Lookups;
using RegionLookup;
using ComboBoxSources;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 新增批量打印面单页面的VM
    /// </summary>
    public class AddLabelTradeViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///	界面消息
        /// </summary>
        string msg = "";

        /// <summary>
        /// 是否为修改已有的过滤条件（否则新增）
        /// </summary>
        private bool _needNotDeal = false;

        /// <summary>
        /// 显示区域对象集合
        /// </summary>
        private PropertyNodeItem _RootNodeItem;

        /// <summary>
        /// 登录对象
        /// </summary>
        private LoginInfo _loginInfo;

        /// <summary>
        /// 查询过滤条件对象
        /// </summary>
        private TradeFilterInfo _tradeFilterInfo;

        /// <summary>
        /// 增加新分组的类型
        /// </summary>
        private AddNewGroupType _addGroupType;

        /// <summary>
        /// 查询过滤条件
        /// </summary>
        private TradeFilter _tradelFilter;

        /// <summary>
        /// 物流公司
        /// </summary>
        private Zenmetra.BLL.DlyCorp _dlyCorp = new Zenmetra.BLL.DlyCorp();

		private double readOnlyValue = 0;

        /// <summary>
        /// 默认速度增量
        /// </summary>
        private double _defaultStep;

        /// <summary>
        /// 复选项速度增量
        /// </summary>
        private double _checkStep;

        /// <summary>
        /// 较大的速度增量
        /// </summary>
        private double _largeStep;

        /// <summary>
        /// 额外的速度增量
        /// </summary>
        private double _extraStep;

        /// <summary>
        /// 省份已计入的速度
        /// </summary>
        private double _stateStep;

        /// <summary>
        /// 城市已计入的速度
        /// </summary>
        private double _cityStep;

        /// <summary>
        /// 区县已计入的速度
        /// </summary>
        private double _districtStep;

        /// <summary>
        /// 固定已计入的速度
        /// </summary>
        private double _fixedStep;

        /// <summary>
        /// Second选项已计入的速度
        /// </summary>
        private double _secondStep;

        /// <summary>
        /// 物流公司已计入的速度
        /// </summary>
        private double _dlyCorpStep;

        /// <summary>
        /// 标记已计入的速度
        /// </summary>
        private double _flagStep;

        /// <summary>
        /// 物流单已计入的速度
        /// </summary>
        private double _dlyBillStep;

        /// <summary>
        /// 铁路运单已计入的速度
        /// </summary>
        private double _shipBillStep;

        /// <summary>
        /// 发货状态已计入的速度
        /// </summary>
        private double _shipStatusStep;

        /// <summary>
        /// 订单状态已计入的速度
        /// </summary>
        private double _orderStatusStep;

        /// <summary>
        /// 货物属性已计入的速度
        /// </summary>
        private double _goodsAttrStep;

        /// <summary>
        /// Backing fields for the bound properties below. The int selections hold item codes or
        /// values, not list positions; LoadFilter gives their blank entries -1 or 900.
        /// </summary>
        private string msgForeground;
        private bool memo1Checked;
        private bool memo1ContentChecked;
        private string memo1Content;
        private bool memo2Checked;
        private bool memo2ContentChecked;
        private string memo2Content;
        /// <summary>
        /// Backing fields for the buyer remark, seller remark and invoice title checkboxes, exposed
        /// as BuyerRemarkChecked, SellerRemarkChecked and InvoiceTitleChecked.
        /// </summary>
        private bool 买家备注被选中;
        private bool buyerRemarkContentChecked;
        private string buyerRemarkContent;
        private bool 卖家备注被选中;
        private bool sellerRemarkContentCheckd;
        private string sellerRemarkContent;
        private bool 发票抬头被选中;
        private int selectedSecondIndex;
        private ObservableCollection<int> filterCreate;
        private int selectedFilterCreateItem;
        private bool _isPhone;
        /// <summary>
        /// Current region selections and the three cascading region lists. StateChanged and
        /// CityChanged replace the child lists, so a city or district reference is only valid while
        /// its parent stays selected.
        /// </summary>
        private RegionInfo statesSelectItem;
        private RegionInfo citySelectItem;
        private RegionInfo districtsSelectItem;
        private ObservableCollection<RegionInfo> _states;
        private ObservableCollection<RegionInfo> _citys;
        private ObservableCollection<RegionInfo> _districts;
        /// <summary>
        /// Backing value for Value, the running score that ChangeValue raises and lowers.
        /// </summary>
        private double curValue;
        private string _goodsAttr;
        private OrderStatusBindingViewModel orderStatusBinding;
        private int flagInfoSelectItem;
        private int dlyBillSelectItem;
        private int shipBillSelectItem;
        private ObservableCollection<ImageComboBoxItem> flagInfo;
        private DlyCorpInfo dlyCorpSelectItem;
        private ObservableCollection<DlyCorpInfo> dlyCorps;
        private ObservableCollection<ImageComboBoxItem> dlyBills;
        private ObservableCollection<ImageComboBoxItem> shipBills;
        private ObservableCollection<ImageComboBoxItem> shippingStatus;
        private int shippingStatusSelectItem;

        /// <summary>
        /// 省份修改命令
        /// </summary>
        public DelegateCommand StateChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 城市修改命令
        /// </summary>
        public DelegateCommand CityChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 区县修改命令
        /// </summary>
        public DelegateCommand DistrictChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Second选项修改命令
        /// </summary>
        public DelegateCommand SecondChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 买家备注选中命令
        /// </summary>
        public DelegateCommand<int> BuyerRemarkCheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 卖家备注选中命令
        /// </summary>
        public DelegateCommand<int> SellerRemarkCheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 备忘录1选中命令
        /// </summary>
        public DelegateCommand<int> Memo1CheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 备忘录2选中命令
        /// </summary>
        public DelegateCommand<int> Memo2CheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 发票抬头选中命令
        /// </summary>
        public DelegateCommand InvoiceTitleCheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员选中命令
        /// </summary>
        public DelegateCommand<OperaterLabel> OperaterChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 货物名称变化命令
        /// </summary>
        public DelegateCommand GoodsNameChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 过滤器创建变化命令
        /// </summary>
        public DelegateCommand FilterCreateChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 手机是否选中命令
        /// </summary>
        public DelegateCommand IsPhoneCheckedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 订单状态变化命令
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 文本框货物属性
        /// </summary>
        public TextBox TextBoxGoodsAttr { get; set; }

        /// <summary>
        /// Stores the filter, login and add-or-update flag, then hooks the goods-attribute text
        /// box. textBoxGoodsAttr must not be null, because its event is subscribed here without a
        /// check. All commands are created before LoadFilter runs. LoadFilter's InitRegions
        /// executes StateChangedCommand, and RefreshAllValues executes the others, so creating them
        /// later would leave those properties null when they are first used.
        /// </summary>
        public AddLabelTradeViewModel(TradeFilterInfo tradeFilterInfo, LoginInfo loginInfo, bool needNotDeal, TextBox textBoxGoodsAttr)
        {
            _tradeFilterInfo = tradeFilterInfo;
            _loginInfo = loginInfo;
            _needNotDeal = needNotDeal;
            _tradelFilter = new TradeFilter();
            TextBoxGoodsAttr = textBoxGoodsAttr;
            TextBoxGoodsAttr.SelectionChanged += TextBoxGoodsAttr_SelectionChanged;
            StateChangedCommand = new DelegateCommand(StateChanged);
            CityChangedCommand = new DelegateCommand(CityChanged);
            DistrictChangedCommand = new DelegateCommand(DistrictChanged);
            SecondChangedCommand = new DelegateCommand(SecondChanged);
            BuyerRemarkCheckedCommand = new DelegateCommand<int>(BuyerRemarkChanged);
            SellerRemarkCheckedCommand = new DelegateCommand<int>(SellerRemarkChanged);
            Memo1CheckedCommand = new DelegateCommand<int>(Memo1Changed);
            Memo2CheckedCommand = new DelegateCommand<int>(Memo2Changed);
            InvoiceTitleCheckedCommand = new DelegateCommand(InvoiceTitleChanged);
            OperaterChangedCommand = new DelegateCommand<OperaterLabel>(OperaterChanged);
            GoodsNameChangedCommand = new DelegateCommand(GoodsNameChanged);
            FilterCreateChangedCommand = new DelegateCommand(AddFixedValue);
            IsPhoneCheckedCommand = new DelegateCommand(IsPhoneChanged);
            OrderStatusChangedCommand = new DelegateCommand(OrderStatusChanged);
            // A saved filter is stored zipped in FilterSql, as SaveCommandExecute writes it; a new group has none.
            LoadFilter(string.IsNullOrEmpty(tradeFilterInfo.FilterSql) ? null : JsonConvert.DeserializeObject<LabelFitlerInfo>(UtilHelper.StringUnZip(tradeFilterInfo.FilterSql)));
        }

        #region 消息前景颜色
        /// <summary>
        ///	消息前景颜色
        /// </summary>
        public string MsgForeground
        {
            get { return msgForeground; }
            set
            {
                // Like every setter in this class, this one compares before assigning, so an
                // unchanged value raises no PropertyChanged. No setter calls ChangeValue, so Value
                // moves only through the command handlers.
                if (msgForeground != value)
                {
                    msgForeground = value;
                    RaisePropertyChanged("MsgForeground");
                }
            }
        }
        #endregion

        #region Memo1
        /// <summary>
        ///	备忘录1是否选中
        /// </summary>
        public bool Memo1Checked
        {
            get { return memo1Checked; }
            set
            {
                if (memo1Checked != value)
                {
                    memo1Checked = value;
                    RaisePropertyChanged("Memo1Checked");
                }
            }
        }
        #endregion

        #region Memo1Content
        /// <summary>
        ///	备忘录1复选框是否选中
        /// </summary>
        public bool Memo1ContentChecked
        {
            get { return memo1ContentChecked; }
            set
            {
                if (memo1ContentChecked != value)
                {
                    memo1ContentChecked = value;
                    RaisePropertyChanged("Memo1ContentChecked");
                }

            }
        }
        /// <summary>
        ///	备忘录1快捷输入
        /// </summary>
        public string Memo1Content
        {
            get { return memo1Content; }
            set
            {
                if (memo1Content != value)
                {
                    memo1Content = value;
                    RaisePropertyChanged("Memo1Content");
                }
            }
        }
        #endregion
        #region Memo2
        /// <summary>
        ///	备忘录2是否选中
        /// </summary>
        public bool Memo2Checked
        {
            get { return memo2Checked; }
            set
            {
                if (memo2Checked != value)
                {
                    memo2Checked = value;
                    RaisePropertyChanged("Memo2Checked");
                }
            }
        }
        /// <summary>
        ///	备忘录2复选框是否选中
        /// </summary>
        public bool Memo2ContentChecked
        {
            get { return memo2ContentChecked; }
            set
            {
                if (memo2ContentChecked != value)
                {
                    memo2ContentChecked = value;
                    RaisePropertyChanged("Memo2ContentChecked");
                }

            }
        }
        /// <summary>
        ///	备忘录2快捷输入
        /// </summary>
        public string Memo2Content
        {
            get { return memo2Content; }
            set
            {
                if (memo2Content != value)
                {
                    memo2Content = value;
                    RaisePropertyChanged("Memo2Content");
                }
            }
        }
        #endregion

        #region BuyerRemark
        /// <summary>
        /// 买家备注是否被选中
        /// </summary>
        public bool BuyerRemarkChecked
        {
            get { return 买家备注被选中; }
            set
            {

                // The field keeps its own name; only the BuyerRemarkChecked notification name
                // reaches bindings.
                if (买家备注被选中 != value)
                {
                    买家备注被选中 = value;
                    RaisePropertyChanged("BuyerRemarkChecked");
                }
            }
        }

        /// <summary>
        /// 买家备注复选框是否被选中
        /// </summary>
        public bool BuyerRemarkContentChecked
        {
            get { return buyerRemarkContentChecked; }
            set
            {
                if (buyerRemarkContentChecked != value)
                {
                    buyerRemarkContentChecked = value;
                    RaisePropertyChanged("BuyerRemarkContentChecked");
                }
            }
        }
        /// <summary>
        /// 买家备注
        /// </summary>
        public string BuyerRemarkContent
        {
            get { return buyerRemarkContent; }
            set
            {
                if (buyerRemarkContent != value)
                {
                    buyerRemarkContent = value;
                    RaisePropertyChanged("BuyerRemarkContent");
                }
            }
        }
        #endregion

        #region 卖家备注
        /// <summary>
        /// 卖家备注是否被选中
        /// </summary>
        public bool SellerRemarkChecked
        {
            get { return 卖家备注被选中; }
            set
            {
                if (卖家备注被选中 != value)
                {
                    卖家备注被选中 = value;
                    RaisePropertyChanged("SellerRemarkChecked");
                }
            }
        }

        /// <summary>
        /// 卖家备注复选款是否被选中
        /// </summary>
        public bool SellerRemarkContentChecked
        {
            get { return sellerRemarkContentCheckd; }
            set
            {
                if (sellerRemarkContentCheckd != value)
                {
                    sellerRemarkContentCheckd = value;
                    RaisePropertyChanged("SellerRemarkContentChecked");
                }
            }
        }
        /// <summary>
        /// 卖家备注
        /// </summary>
        public string SellerRemarkContent
        {
            get { return sellerRemarkContent; }
            set
            {
                if (sellerRemarkContent != value)
                {
                    sellerRemarkContent = value;
                    RaisePropertyChanged("SellerRemarkContent");
                }
            }
        }
        #endregion

        #region 发票抬头
        /// <summary>
        /// 发票抬头是否选中
        /// </summary>
        public bool InvoiceTitleChecked
        {
            get { return 发票抬头被选中; }
            set
            {
                if (发票抬头被选中 != value)
                {
                    发票抬头被选中 = value;
                    RaisePropertyChanged("InvoiceTitleChecked");
                }
            }
        }
        #endregion


        /// <summary>
        /// SecondChanged treats index 0 as the neutral choice, and any other index adds _extraStep
        /// once.
        /// </summary>
        public int SecondSelectedIndex
        {
            get
            {
                return selectedSecondIndex;
            }
            set
            {
                if (selectedSecondIndex != value)
                {
                    selectedSecondIndex = value;
                    RaisePropertyChanged("SecondSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 过滤器创建时间
        /// </summary>
        public ObservableCollection<int> FilterCreate
        {
            get
            {
                return filterCreate;
            }
            set
            {
                if (filterCreate != value)
                {
                    filterCreate = value;
                    RaisePropertyChanged("FilterCreate");
                }
            }
        }

        /// <summary>
        /// 过滤器创建所选中的Index
        /// </summary>
        public int FilterCreateSelectItem
        {
            // Holds a value taken from FilterCreate rather than a position. The new-filter default
            // assigns FilterCreate[0], the value 1, and a saved filter restores its stored number.
            get
            {
                return selectedFilterCreateItem;
            }
            set
            {
                if (selectedFilterCreateItem != value)
                {
                    selectedFilterCreateItem = value;
                    RaisePropertyChanged("FilterCreateSelectItem");
                }
            }
        }


        /// <summary>
        /// 是否是手机
        /// </summary>
        public bool IsPhone
        {
            get
            {
                return _isPhone;
            }
            set
            {
                if (_isPhone != value)
                {
                    _isPhone = value;
                    RaisePropertyChanged("IsPhone");
                }
            }
        }

        /// <summary>
        /// 省
        /// </summary>
        public RegionInfo StatesSelectItem
        {
            // Assigning this directly does not rebuild Citys or adjust Value. SelectState assigns
            // it and also executes StateChangedCommand to do both.
            get
            {
                return statesSelectItem;
            }
            set
            {
                if (statesSelectItem != value)
                {
                    statesSelectItem = value;
                    RaisePropertyChanged("StatesSelectItem");
                }
            }
        }
        /// <summary>
        /// 市
        /// </summary>
        public RegionInfo CitySelectItem
        {
            get
            {
                return citySelectItem;
            }
            set
            {
                if (citySelectItem != value)
                {
                    citySelectItem = value;
                    RaisePropertyChanged("CitySelectItem");
                }
            }
        }
        /// <summary>
        /// 区
        /// </summary>
        public RegionInfo DistrictsSelectItem
        {
            get
            {
                return districtsSelectItem;
            }
            set
            {
                if (districtsSelectItem != value)
                {
                    districtsSelectItem = value;
                    RaisePropertyChanged("DistrictsSelectItem");
                }
            }
        }
        /// <summary>
        /// 地区（省）
        /// </summary>
        public ObservableCollection<RegionInfo> States
        {
            // Index 0 is the blank province that InitRegions inserts with RegionId -1.
            // StateChanged treats it the same as no selection.
            get
            {
                return _states;
            }
            set
            {
                if (_states != value)
                {
                    _states = value;
                    RaisePropertyChanged("States");
                }
            }
        }
        /// <summary>
        /// 地区（市）
        /// </summary>
        public ObservableCollection<RegionInfo> Citys
        {
            get
            {
                return _citys;
            }
            set
            {
                if (_citys != value)
                {
                    _citys = value;
                    RaisePropertyChanged("Citys");
                }
            }
        }
        /// <summary>
        /// 地区（区）
        /// </summary>
        public ObservableCollection<RegionInfo> Districts
        {
            get
            {
                return _districts;
            }
            set
            {
                if (_districts != value)
                {
                    _districts = value;
                    RaisePropertyChanged("Districts");
                }
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public double Value
        {
            // The running score. Handlers change it only through ChangeValue, which also refreshes
            // Msg and MsgForeground from the new total.
            get
            {
                return curValue;
            }
            set
            {
                if (curValue != value)
                {
                    curValue = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// 获取或设置消息
        /// </summary>
        public string Msg
        {
            get { return msg; }
            set
            {
                if (msg != value)
                {
                    msg = value;
                    RaisePropertyChanged("Msg");
                }
            }
        }

        /// <summary>
        /// 获取或设置归类的货物属性
        /// </summary>
        public string GoodsAttr
        {
            get { return _goodsAttr; }
            set
            {
                if (_goodsAttr != value)
                {
                    _goodsAttr = value;
                    RaisePropertyChanged("GoodsAttr");
                }
            }
        }

        #region OrderStatus
        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return orderStatusBinding; }
            set
            {
                if (orderStatusBinding != value)
                {
                    orderStatusBinding = value;
                    RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }
        #endregion

        #region 标记
        /// <summary>
        /// 标记
        /// </summary>
        public int FlagInfoSelectItem
        {
            // Holds a flag code. 900 is the code of the blank entry InitFlagInfo inserts, and
            // OperaterChanged counts any other code as a chosen flag.
            get { return flagInfoSelectItem; }
            set
            {
                if (flagInfoSelectItem != value)
                {
                    flagInfoSelectItem = value;
                    RaisePropertyChanged("FlagInfoSelectItem");
                }
            }
        }
        #endregion

        #region 物流单
        /// <summary>
        /// 物流单
        /// </summary>
        public int DlyBillSelectItem
        {
            // -1 is the blank entry's code from InitBills; OperaterChanged counts any value above
            // -1 as chosen.
            get { return dlyBillSelectItem; }
            set
            {
                if (dlyBillSelectItem != value)
                {
                    dlyBillSelectItem = value;
                    RaisePropertyChanged("DlyBillSelectItem");
                }
            }
        }
        #endregion

        #region 铁路运单
        /// <summary>
        /// 铁路运单
        /// </summary>
        public int ShipBillSelectItem
        {
            get { return shipBillSelectItem; }
            set
            {
                if (shipBillSelectItem != value)
                {
                    shipBillSelectItem = value;
                    RaisePropertyChanged("ShipBillSelectItem");
                }
            }
        }
        #endregion

       
        #region 标记
        /// <summary>
        /// 标记
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> FlagInfo
        {
            get { return flagInfo; }
            set
            {
                if (flagInfo != value)
                {
                    flagInfo = value;
                    RaisePropertyChanged("FlagInfo");
                }
            }
        }
        #endregion

        #region 物流公司
        /// <summary>
        /// The blank carrier InitDlyCorp inserts has CorpId -1. OperaterChanged counts only a
        /// non-null item with CorpId 0 or more.
        /// </summary>
        public DlyCorpInfo DlyCorpSelectItem
        {
            get { return dlyCorpSelectItem; }
            set
            {
                if (dlyCorpSelectItem != value)
                {
                    dlyCorpSelectItem = value;
                    RaisePropertyChanged("DlyCorpSelectItem");
                }
            }
        }

        /// <summary>
        /// 物流公司
        /// </summary>
        public ObservableCollection<DlyCorpInfo> DlyCorps
        {
            get { return dlyCorps; }
            set
            {
                if (dlyCorps != value)
                {
                    dlyCorps = value;
                    RaisePropertyChanged("DlyCorps");
                }
            }
        }
        #endregion

        #region 物流单
        public ObservableCollection<ImageComboBoxItem> DlyBills
        {
            get { return dlyBills; }
            set
            {
                if (dlyBills != value)
                {
                    dlyBills = value;
                    RaisePropertyChanged("DlyBills");
                }
            }
        }
        #endregion

       
        #region 铁路运单
        public ObservableCollection<ImageComboBoxItem> ShipBills
        {
            get { return shipBills; }
            set
            {
                if (shipBills != value)
                {
                    shipBills = value;
                    RaisePropertyChanged("ShipBills");
                }
            }
        }
        #endregion

        #region 发货状态
        /// <summary>
        /// 发货状态
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> ShippingStatus
        {
            get { return shippingStatus; }
            set
            {
                if (shippingStatus != value)
                {
                    shippingStatus = value;
                    RaisePropertyChanged("ShippingStatus");
                }
            }
        }

        /// <summary>
        /// 发货状态
        /// </summary>
        public int ShippingStatusSelectItem
        {
            // -1 means the blank entry from InitShippingStatus; any higher code adds _defaultStep
            // once in OperaterChanged.
            get { return shippingStatusSelectItem; }
            set
            {
                if (shippingStatusSelectItem != value)
                {
                    shippingStatusSelectItem = value;
                    RaisePropertyChanged("ShippingStatusSelectItem");
                }
            }
        }
        #endregion

        #region 货物属性变化
        /// <summary>
        /// 货物属性文本框变化时调整速度
        /// </summary>
        /// <param name="sender">货物属性文本框</param>
        /// <param name="e">事件参数</param>
        private void TextBoxGoodsAttr_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // sender must be a TextBox. The subscription made in the constructor and the direct
            // call in RefreshAllValues both pass TextBoxGoodsAttr.
            TextBox textBox = (TextBox)sender;
            if (!string.IsNullOrEmpty(textBox.Text))
            {
                // SelectionChanged fires on every caret or selection move, so this guard keeps
                // non-empty text from adding _extraStep more than once.
                if (_goodsAttrStep <= 0)
                {
                    _goodsAttrStep = _extraStep;
                    ChangeValue(_goodsAttrStep, '+');
                }
            }
            else if (_goodsAttrStep > 0)
            {
                ChangeValue(_goodsAttrStep, '-');
                _goodsAttrStep = 0;
            }
        }
        #endregion

        #region 速度自动增加或递减
        /// <summary>
        /// 速度自动增加或递减
        /// </summary>
        /// <param name="act">增减的数值</param>
        /// <param name="value">操作类型'+'或'-'</param>
        private void ChangeValue(double act, char value)
        {
            string strValue = "";
            // '+' adds act, '-' subtracts it, and any other character leaves Value alone and only
            // recomputes the message from the current total.
            switch (value)
            {
                case '+':
                    Value += act;
                    break;

                case '-':
                    // Subtraction happens only while Value is positive; at zero or below, Value is
                    // set to 0 instead.
                    if (Value > 0)
                        Value -= act;
                    else
                        Value = 0;
                    break;

                // LoadFilter passes '?' with 0 here to refresh Msg and MsgForeground without
                // moving Value. This assignment is overwritten by the band checks that follow.
                default:
                    strValue = "";
                    break;
            }
            // The bands (1,2], (2,4], (4,6], (6,8] and above 8 do not overlap, so at most one of
            // these blocks applies. For example, Value 3.5 plus a step of 1 gives 4.5, which lands
            // in (4,6] with colour #E86B07. A total of exactly 2 stays in the first band.
            if (Value > 1 && Value <= 2)
            {
                strValue = "0.?";
                MsgForeground = "SeaGreen";
            }

            if (Value > 2 && Value <= 4)
            {
                strValue = "?";
                MsgForeground = "SeaGreen";
            }

            if (Value > 4 && Value <= 6)
            {
                strValue = "???";
                MsgForeground = "#E86B07";
            }

            if ((Value > 6) && (Value <= 8))
            {
                strValue = "???::?";
                MsgForeground = "#E86B07";
            }
            // Every total above 8 falls in this last band, shown in Red.
            if ((Value > 8))
            {
                strValue = "???::??";
                MsgForeground = "Red";
            }

            // Totals of 1 or less, including negatives, clear the message and reset the colour to
            // SeaGreen.
            if(Value <= 1)
            {
                strValue = "";
                MsgForeground = "SeaGreen";
            }
            // Msg is written last, so a binding sees the message only after MsgForeground has been
            // set for the same band.
            Msg = strValue;
        }
        #endregion

        /// <summary>
        /// 订单状态改变
        /// </summary>
        private void OrderStatusChanged()
        {
            // No selection, or the TRADE_FINISHED entry that LoadFilter inserts at index 0 as the
            // blank choice, counts as unset. Any other status adds _largeStep once, and returning
            // to unset removes it.
            if (!((OrderStatusBinding.SelectItem == null) || (OrderStatusBinding.SelectItem.Code.Equals("TRADE_FINISHED"))))
            {
                if (_orderStatusStep <= 0)
                {
                    _orderStatusStep = _largeStep;
                    ChangeValue(_orderStatusStep, '+');
                }
            }
            else
            {
                if (_orderStatusStep > 0)
                {
                    ChangeValue(_orderStatusStep, '-');
                    _orderStatusStep = 0;
                }
            }
        }

        #region 操作项变更时调整速度
        /// <summary>
        /// 操作项变更时调整速度
        /// </summary>
        /// <param name="operatorObj">变更的操作项</param>
        private void OperaterChanged(OperaterLabel operatorObj)
        {
            // Each case follows the same pattern. A chosen value stores _defaultStep in its own
            // field and adds it once. The blank value subtracts the stored step and zeroes the
            // field. Repeated calls with the same state therefore leave Value unchanged.
            switch (operatorObj)
            {
                // 物流公司
                case OperaterLabel.Dly:
                    // A null carrier and the blank carrier with CorpId -1 both take the removal
                    // branch.
                    if (DlyCorpSelectItem != null && DlyCorpSelectItem.CorpId >= 0)
                    {
                        if (_dlyCorpStep <= 0)
                        {
                            _dlyCorpStep = _defaultStep;
                            ChangeValue(_dlyCorpStep, '+');
                        }
                    }
                    else if (_dlyCorpStep > 0)
                    {
                        ChangeValue(_dlyCorpStep, '-');
                        _dlyCorpStep = 0;
                    }
                    break;

                // 物流单
                case OperaterLabel.DlyBill:
                    // The blank bill entry has code -1, so only real print-status codes count.
                    if (DlyBillSelectItem > -1)
                    {
                        if (_dlyBillStep <= 0)
                        {
                            _dlyBillStep = _defaultStep;
                            ChangeValue(_dlyBillStep, '+');
                        }
                    }
                    else if (_dlyBillStep > 0)
                    {
                        ChangeValue(_dlyBillStep, '-');
                        _dlyBillStep = 0;
                    }
                    break;

                // 铁路运单
                case OperaterLabel.ShipBill:
                    if (ShipBillSelectItem > -1)
                    {
                        if (_shipBillStep <= 0)
                        {
                            _shipBillStep = _defaultStep;
                            ChangeValue(_shipBillStep, '+');
                        }
                    }
                    else if (_shipBillStep > 0)
                    {
                        ChangeValue(_shipBillStep, '-');
                        _shipBillStep = 0;
                    }
                    break;

                // 标记
                case OperaterLabel.Flag:
                    // 900 is the blank flag code from InitFlagInfo, so every other flag counts as
                    // chosen.
                    if (FlagInfoSelectItem != 900)
                    {
                        if (_flagStep <= 0)
                        {
                            _flagStep = _defaultStep;
                            ChangeValue(_flagStep, '+');
                        }
                    }
                    else if (_flagStep > 0)
                    {
                        ChangeValue(_flagStep, '-');
                        _flagStep = 0;
                    }
                    break;

                // 发货状态
                case OperaterLabel.ShipStatus:
                    // Uses the same -1 blank code as the bill cases; the codes come from
                    // LookupOptions.ShippingStatus.
                    if (ShippingStatusSelectItem > -1)
                    {
                        if (_shipStatusStep <= 0)
                        {
                            _shipStatusStep = _defaultStep;
                            ChangeValue(_shipStatusStep, '+');
                        }
                    }
                    else if (_shipStatusStep > 0)
                    {
                        ChangeValue(_shipStatusStep, '-');
                        _shipStatusStep = 0;
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 货物名称变化
        /// </summary>
        private void GoodsNameChanged()
        {
        }

        /// <summary>
        ///	尚未计入时增加固定速度
        /// </summary>
        private void AddFixedValue()
        {
            // Only adds; nothing subtracts _fixedStep. Once the creation choice fires, its
            // _largeStep stays in Value for the life of this view model.
            if (_fixedStep <= 0)
            {
                _fixedStep = _largeStep;
                ChangeValue(_fixedStep, '+');
            }
        }

        /// <summary>
        ///	手机是否选中更改
        /// </summary>
        private void IsPhoneChanged()
        {
            // Not tracked, so each execution moves Value by _checkStep according to the current
            // IsPhone. The command must run exactly once per toggle, and RefreshAllValues runs it
            // only when IsPhone is true.
            if (!IsPhone)
            {
                ChangeValue(_checkStep, '-');
            }
            else
            {
                ChangeValue(_checkStep, '+');
            }
        }

        /// <summary>
        /// 选定某个省份
        /// </summary>
        /// <param name="state">传入的省份</param>
        public void SelectState(RegionInfo state)
        {
            // Assigns and then executes the command, so the city list is rebuilt and the step is
            // adjusted. Setting StatesSelectItem alone does neither.
            StatesSelectItem = state;
            StateChangedCommand.Execute(null);
        }
        /// <summary>
        /// 选定某个区
        /// </summary>
        /// <param name="district">传入的区</param>
        public void SelectDistrict(RegionInfo district)
        {
            // Executes DistrictChangedCommand after the assignment so the district step is added
            // or removed for the new selection.
            DistrictsSelectItem = district;
            DistrictChangedCommand.Execute(null);
        }
        /// <summary>
        /// 选定某个市
        /// </summary>
        /// <param name="city">传入的市</param>
        public void SelectCity(RegionInfo city)
        {
            // Executing CityChangedCommand rebuilds Districts for this city and resets the
            // district selection to the blank entry.
            CitySelectItem = city;
            CityChangedCommand.Execute(null);
        }

        #region 区县改变
        /// <summary>
        /// 区县改变
        /// </summary>
        private void DistrictChanged()
        {
            // The blank district inserted by CityChanged has RegionId -1, so it removes any
            // recorded step just like null.
            if (DistrictsSelectItem == null || DistrictsSelectItem.RegionId < 0)
            {
                if (_districtStep > 0)
                {
                    ChangeValue(_districtStep, '-');
                    _districtStep = 0;
                }
            }
            else
            {
                if (_districtStep <= 0)
                {
                    _districtStep = _defaultStep;
                    ChangeValue(_districtStep, '+');
                }
            }
        }
        #endregion

        #region 区域改变
        /// <summary>
        /// 城市改变
        /// </summary>
        private void CityChanged()
        {
            // With no real city, the district list is emptied and the city step is removed. The
            // blank district inserted below then removes the district step through SelectDistrict.
            if (CitySelectItem == null || CitySelectItem.RegionId < 0)
            {
                Districts = new ObservableCollection<RegionInfo>();
                DistrictsSelectItem = null;
                if (_cityStep > 0)
                {
                    ChangeValue(_cityStep, '-');
                    _cityStep = 0;
                }
            }
            else
            {
                // Districts are fetched by the city's RegionId, and the city step is added only if
                // it is not already counted.
                Districts = RegionResolver.GetChildRegions(CitySelectItem.RegionId);
                if (_cityStep <= 0)
                {
                    _cityStep = _defaultStep;
                    ChangeValue(_cityStep, '+');
                }
            }

            // A blank district with RegionId -1 is put first, parented to the current city, or -1
            // when none is selected. This gives the list a neutral first choice.
            RegionInfo district = new RegionInfo();
            district.Name = "";
            district.ParentId = CitySelectItem == null ? -1 : CitySelectItem.RegionId;
            district.RegionId = -1;
            district.Type = 0;
            district.ZipCode = "";
            // Selecting index 0 chooses the blank district, so changing the city always clears the
            // district choice and its step.
            Districts.Insert(0, district);
            if (Districts.Count > 0)
            {
                //设置地区为默认为第一项
                SelectDistrict(Districts[0]);
            }
        }
        #endregion

        #region 区域改变
        /// <summary>
        /// 省份改变
        /// </summary>
        private void StateChanged()
        {
            // Clearing the province empties both child lists and removes the province step. The
            // blank city selected below then cascades and removes the city and district steps too.
            if (StatesSelectItem == null || StatesSelectItem.RegionId < 0)
            {
                Citys = new ObservableCollection<RegionInfo>();
                CitySelectItem = null;
                Districts = new ObservableCollection<RegionInfo>();
                DistrictsSelectItem = null;
                if (_stateStep > 0)
                {
                    ChangeValue(_stateStep, '-');
                    _stateStep = 0;
                }
            }
            else
            {
                // Cities come from RegionResolver by the province's RegionId. The province step is
                // added once no matter how many times the province changes.
                Citys = RegionResolver.GetChildRegions(StatesSelectItem.RegionId);
                if (_stateStep <= 0)
                {
                    _stateStep = _defaultStep;
                    ChangeValue(_stateStep, '+');
                }
            }

            // A blank city with RegionId -1 is inserted at the front, parented to the current
            // province or -1.
            RegionInfo city = new RegionInfo();
            city.Name = "";
            city.ParentId = StatesSelectItem == null ? -1 : StatesSelectItem.RegionId;
            city.RegionId = -1;
            city.Type = 0;
            city.ZipCode = "";
            // Selecting the blank city runs CityChanged, which in turn selects the blank district.
            // Switching provinces therefore resets the whole chain below it. For example, province
            // 5 to province 7 keeps the province step and drops the city and district steps.
            Citys.Insert(0, city);
            if (Citys.Count > 0)
            {
                SelectCity(Citys[0]);
            }
        }
        #endregion

        #region 排序改变
        /// <summary>
        /// Second选项改变
        /// </summary>
        private void SecondChanged()
        {
            // Any non-zero index adds _extraStep once; index 0 removes it.
            if (SecondSelectedIndex != 0)
            {
                if (_secondStep <= 0)
                {
                    _secondStep = _extraStep;
                    ChangeValue(_secondStep, '+');
                }
            }
            else
            {
                if (_secondStep > 0)
                {
                    ChangeValue(_secondStep, '-');
                    _secondStep = 0;
                }
            }
        }
        #endregion

        #region 买家备注是否选中更改
        /// <summary>
        /// 买家备注是否选中更改
        /// </summary>
        private void BuyerRemarkChanged(int flag)
        {
            // Acts only when flag is 0; every other flag value leaves Value unchanged. The
            // adjustment is untracked and follows the current BuyerRemarkChecked, so each real
            // toggle must execute the command exactly once.
            if (flag == 0)
            {
                if (!BuyerRemarkChecked)
                {
                    ChangeValue(_checkStep, '-');
                }
                else
                {
                    ChangeValue(_checkStep, '+');

                }
            }
        }
        #endregion

        #region 备忘录1是否选中更改
        /// <summary>
        /// 备忘录1是否选中更改
        /// </summary>
        private void Memo1Changed(int flag)
        {
            // Same rule as the buyer remark handler: only flag 0 moves Value, by _checkStep, in
            // the direction given by Memo1Checked.
            if (flag == 0)
            {
                if (!Memo1Checked)
                {
                    ChangeValue(_checkStep, '-');
                }
                else
                {
                    ChangeValue(_checkStep, '+');

                }

            }
        }
        #endregion

        #region 备忘录2是否选中更改
        /// <summary>
        /// 备忘录2是否选中更改
        /// </summary>
        private void Memo2Changed(int flag)
        {
            // Only flag 0 counts; Memo2Checked picks add or subtract of _checkStep.
            if (flag == 0)
            {
                if (!Memo2Checked)
                {
                    ChangeValue(_checkStep, '-');
                }
                else
                {
                    ChangeValue(_checkStep, '+');

                }

            }
        }
        #endregion

        #region 发票抬头是否选中更改
        /// <summary>
        /// 发票抬头是否选中更改
        /// </summary>
        private void InvoiceTitleChanged()
        {
            // Takes no flag, so every execution moves Value by _checkStep according to
            // InvoiceTitleChecked.
            if (InvoiceTitleChecked)
            {
                ChangeValue(_checkStep, '+');
            }
            else
            {

                ChangeValue(_checkStep, '-');
            }
        }
        #endregion

        #region 卖家备注是否选中更改
        /// <summary>
        /// 卖家备注是否选中更改
        /// </summary>
        private void SellerRemarkChanged(int flag)
        {
            // Only flag 0 counts; SellerRemarkChecked picks add or subtract of _checkStep.
            if (flag == 0)
            {
                if (!SellerRemarkChecked)
                {
                    ChangeValue(_checkStep, '-');
                }
                else
                {
                    ChangeValue(_checkStep, '+');

                }

            }
        }
        #endregion

        #region 重新计算速度
        /// <summary>
        /// 依次触发各项变更命令，重新计算速度
        /// </summary>
        private void RefreshAllValues()
        {
            // Replays every handler after LoadFilter has set the properties directly, because the
            // property setters here only raise change notifications and never touch Value. Tracked
            // options are guarded and add their step at most once. The checkbox handlers run only
            // for checked boxes, each adding _checkStep.
            SecondChangedCommand.Execute(null);
            if (BuyerRemarkChecked)
                BuyerRemarkCheckedCommand.Execute(0);
            if (SellerRemarkChecked)
                SellerRemarkCheckedCommand.Execute(0);
            if (Memo1Checked)
                Memo1CheckedCommand.Execute(0);
            if (Memo2Checked)
                Memo2CheckedCommand.Execute(0);
            if (InvoiceTitleChecked)
                InvoiceTitleCheckedCommand.Execute(null);
            OperaterChangedCommand.Execute(OperaterLabel.Dly);
            OperaterChangedCommand.Execute(OperaterLabel.DlyBill);
            OperaterChangedCommand.Execute(OperaterLabel.Flag);
            OperaterChangedCommand.Execute(OperaterLabel.ShipBill);
            OperaterChangedCommand.Execute(OperaterLabel.ShipStatus);
            GoodsNameChangedCommand.Execute(null);
            // Runs without a condition, so every loaded filter includes _largeStep from
            // AddFixedValue once.
            FilterCreateChangedCommand.Execute(null);
            if (IsPhone)
                IsPhoneCheckedCommand.Execute(null);
            OrderStatusChangedCommand.Execute(null);
            // Called directly because it is an event handler rather than a command; a fresh
            // RoutedEventArgs stands in for the event data it ignores.
            TextBoxGoodsAttr_SelectionChanged(TextBoxGoodsAttr, new RoutedEventArgs());
        }
        #endregion

        #region 保存过滤条件
        /// <summary>
        /// 保存过滤条件
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {

                // Builds the saved form from the current selections. Regions and the carrier are
                // stored by name, and LoadFilter finds them again by name, so a renamed entry
                // cannot be restored.
                LabelFitlerInfo fitlerInfo = new LabelFitlerInfo();

                // A null DlyCorpSelectItem, or a null region or order-status selection further
                // down, throws here. The catch below turns that into a message and leaves the
                // dialog open.
                fitlerInfo.DlyCorp = DlyCorpSelectItem.Name;

                fitlerInfo.BuyerRemarkChecked = BuyerRemarkChecked;
                // Buyer remark text is kept only when its content checkbox is ticked; otherwise an
                // empty string is stored.
                if (BuyerRemarkContentChecked)
                    fitlerInfo.BuyerRemarkContent = BuyerRemarkContent;
                else
                    fitlerInfo.BuyerRemarkContent = string.Empty;
                fitlerInfo.BuyerRemarkContentChecked = BuyerRemarkContentChecked;

                fitlerInfo.City = CitySelectItem.Name;
                fitlerInfo.District = DistrictsSelectItem.Name;
                fitlerInfo.FilterCreate = FilterCreateSelectItem;
                fitlerInfo.DlyBill = DlyBillSelectItem;
                fitlerInfo.FlagInfo = FlagInfoSelectItem;
                fitlerInfo.InvoiceTitleChecked = InvoiceTitleChecked;
                fitlerInfo.IsPhone = IsPhone;

                fitlerInfo.Memo1Checked = Memo1Checked;
                fitlerInfo.Memo1Content = Memo1Content;
                fitlerInfo.Memo1ContentChecked = Memo1ContentChecked;
                fitlerInfo.Memo2Checked = Memo2Checked;
                fitlerInfo.Memo2Content = Memo2Content;
                fitlerInfo.Memo2ContentChecked = Memo2ContentChecked;

                fitlerInfo.Second = SecondSelectedIndex;

                fitlerInfo.SellerRemarkChecked = SellerRemarkChecked;
                // Seller remark and memo texts are stored as they are, whatever their content
                // checkbox says. LoadFilter restores them only when the matching checkbox was
                // saved as ticked.
                fitlerInfo.SellerRemarkContent = SellerRemarkContent;
                fitlerInfo.SellerRemarkContentChecked = SellerRemarkContentChecked;

                fitlerInfo.ShipBill = ShipBillSelectItem;
                fitlerInfo.ShipStatus = ShippingStatusSelectItem;
                fitlerInfo.State = StatesSelectItem.Name;
                // Stores the status code, not its display name. The blank choice saves
                // TRADE_FINISHED.
                fitlerInfo.Status = OrderStatusBinding.SelectItem.Code;
                fitlerInfo.Msg = GoodsAttr;
                // The current score is stored with the filter; LoadFilter does not read it back
                // but rebuilds Value by replaying the handlers.
                fitlerInfo.Value = Value;

                // Zipped JSON goes into FilterSql. The constructor reverses this with StringUnZip
                // and DeserializeObject, so the two formats must stay in step.
                _tradeFilterInfo.FilterSql = UtilHelper.StringZip(JsonConvert.SerializeObject(fitlerInfo));

                bool Confirm;
                // _needNotDeal false means a new group. Add's return value becomes the GroupId,
                // and only a value above 0 counts as success. True means the existing record is
                // updated, and Update's bool decides.
                if (!_needNotDeal)
                {
                    _tradeFilterInfo.GroupId = _tradelFilter.Add(_tradeFilterInfo);
                    Confirm = _tradeFilterInfo.GroupId > 0;
                }
                else
                {
                    Confirm = _tradelFilter.Update(_tradeFilterInfo);
                }

                if (!Confirm)
                {
                    MessageBoxHelper.ShowMessage("保存失败！");
                }
                else
                {
                    MessageBoxHelper.ShowMessage("保存成功！");
                    // The window closes only after a successful save, so on failure the user can
                    // retry with the same selections.
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                string message = String.Format("新增批量打印面单页面保存方法过滤器发生异常。异常信息：{0}", ex.Message);
                MessageBoxHelper.ShowMessage(message);
            }
        }

        #endregion

        #region 加载过滤条件
        /// <summary>
        /// 加载过滤条件
        /// </summary>
        /// <param name="labelFitlerInfo">保存的过滤条件，为空时使用默认值</param>
        private void LoadFilter(LabelFitlerInfo labelFitlerInfo)
        {
            // The creation choices are the fixed values 1 to 7, and the default picks the first of
            // them.
            FilterCreate = new ObservableCollection<int> { 1, 2, 3, 4, 5, 6, 7 };

            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // Inserts TRADE_FINISHED with an empty name at index 0 as the blank status.
            // OrderStatusChanged treats this code as unset, and the default branch selects it.
            OrderStatusBinding.OrderStatus.Insert(0, new CodeNameListItem("TRADE_FINISHED", ""));

            // Every list must be filled before anything is restored, because the lookups below
            // search these collections. InitRegions also runs the blank province through
            // StateChanged, so Citys and Districts exist.
            InitRegions();
            InitDlyCorp();
            InitFlagInfo();
            InitBills();
            InitShippingStatus();

            if (labelFitlerInfo != null)
            {
                FilterCreateSelectItem = labelFitlerInfo.FilterCreate;
                IsPhone = labelFitlerInfo.IsPhone;

                // First throws InvalidOperationException when no entry matches the saved name, and
                // this runs from the constructor with no catch.
                StatesSelectItem = States.First(r => r.Name.Equals(labelFitlerInfo.State));
                // Province, city and district must be restored in this order. Each Select call
                // rebuilds the next list and resets it to its blank entry, so the city and
                // district are looked up only after their parent's handler has run.
                SelectState(StatesSelectItem);
                CitySelectItem = Citys.First(r => r.Name.Equals(labelFitlerInfo.City));
                SelectCity(CitySelectItem);
                DistrictsSelectItem = Districts.First(r => r.Name.Equals(labelFitlerInfo.District));
                SelectDistrict(DistrictsSelectItem);

                // The property setters below only store values. Their effect on Value comes from
                // RefreshAllValues at the end.
                SecondSelectedIndex = labelFitlerInfo.Second;

                BuyerRemarkChecked = labelFitlerInfo.BuyerRemarkChecked;
                BuyerRemarkContentChecked = labelFitlerInfo.BuyerRemarkContentChecked;
                // Remark and memo texts are restored only when their content checkbox was saved as
                // ticked; otherwise the field keeps its current value.
                if (BuyerRemarkContentChecked)
                    BuyerRemarkContent = labelFitlerInfo.BuyerRemarkContent;

                SellerRemarkChecked = labelFitlerInfo.SellerRemarkChecked;
                SellerRemarkContentChecked = labelFitlerInfo.SellerRemarkContentChecked;
                if (SellerRemarkContentChecked)
                    SellerRemarkContent = labelFitlerInfo.SellerRemarkContent;

                Memo1Checked = labelFitlerInfo.Memo1Checked;
                Memo1ContentChecked = labelFitlerInfo.Memo1ContentChecked;
                if (Memo1ContentChecked)
                    Memo1Content = labelFitlerInfo.Memo1Content;

                Memo2Checked = labelFitlerInfo.Memo2Checked;
                Memo2ContentChecked = labelFitlerInfo.Memo2ContentChecked;
                if (Memo2ContentChecked)
                    Memo2Content = labelFitlerInfo.Memo2Content;

                InvoiceTitleChecked = labelFitlerInfo.InvoiceTitleChecked;

                // Carrier lookup is by name, so the blank carrier's empty name finds the inserted
                // entry with CorpId -1.
                DlyCorpSelectItem = DlyCorps.First(r => r.Name.Equals(labelFitlerInfo.DlyCorp));
                FlagInfoSelectItem = labelFitlerInfo.FlagInfo;
                DlyBillSelectItem = labelFitlerInfo.DlyBill;
                ShipBillSelectItem = labelFitlerInfo.ShipBill;
                ShippingStatusSelectItem = labelFitlerInfo.ShipStatus;

                // Matches by code. A filter saved with the blank status finds the TRADE_FINISHED
                // entry inserted above.
                OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus.First(r => r.Code.Equals(labelFitlerInfo.Status));

                GoodsAttr = labelFitlerInfo.Msg;

                // The '?' operation recomputes the message for the steps already added by the
                // region cascade before the remaining handlers are replayed.
                ChangeValue(0, '?');
                // Replays all handlers. The region steps are already recorded, so their guards
                // stop them from being counted twice.
                RefreshAllValues();
            }
            else
            {
                // A new filter starts on the blank entry of every list, using the sentinel codes
                // the handlers treat as unset, and Value stays at its initial total.
                FilterCreateSelectItem = FilterCreate[0];
                DlyCorpSelectItem = DlyCorps[0];
                FlagInfoSelectItem = 900;
                DlyBillSelectItem = -1;
                ShipBillSelectItem = -1;
                ShippingStatusSelectItem = -1;
                OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[0];
            }
        }

        /// <summary>
        /// 初始化物流公司
        /// </summary>
        private void InitDlyCorp()
        {
            // The blank carrier is given CorpId -1 so OperaterChanged does not count it. It is
            // inserted after the copy, so the result of GetAll itself is not changed.
            DlyCorpInfo all = new DlyCorpInfo();
            all.Name = "";
            all.CorpId = -1;
            DlyCorps = new ObservableCollection<DlyCorpInfo>(this._dlyCorp.GetAll());
            DlyCorps.Insert(0, all);
        }
        #endregion

        #region 初始化地区
        /// <summary>
        /// 初始化地区
        /// </summary>
        private void InitRegions()
        {
            RegionInfo region = new RegionInfo();
            region.Name = "";
            region.ParentId = -1;
            region.RegionId = -1;
            region.Type = 0;
            region.ZipCode = "";

            // The blank province with RegionId -1 goes first in the list of top-level regions.
            States = RegionResolver.GetDefaultRegions();
            States.Insert(0, region);
            StatesSelectItem = States[0];
            // Runs StateChanged on the blank province, which fills Citys and Districts with just
            // their blank entries, so the later lookups have lists to search.
            SelectState(region);
        }
        #endregion

        #region 标记
        /// <summary>
        /// 初始化标记
        /// </summary>
        private void InitFlagInfo()
        {
            FlagInfo = ItemSourceFactory.FlagItems();
            // Puts the blank flag with code 900 first; OperaterChanged treats that code as no
            // flag.
            FlagInfo.Insert(0, new ImageComboBoxItem("", 900, ""));
        }
        #endregion

        #region 物流单
        /// <summary>
        /// 物流单
        /// </summary>
        private void InitBills()
        {
            ObservableCollection<ImageComboBoxItem> basePrinterStatus;
            basePrinterStatus = LookupOptions.PrintStatus;
            // The print-status list is copied into two separate collections, so each can have its
            // own blank entry with code -1 without changing LookupOptions.PrintStatus.
            DlyBills = new ObservableCollection<ImageComboBoxItem>(basePrinterStatus);
            DlyBills.Insert(0, new ImageComboBoxItem("", -1, ""));

            ShipBills = new ObservableCollection<ImageComboBoxItem>(basePrinterStatus);
            ShipBills.Insert(0, new ImageComboBoxItem("", -1, ""));
        }
        #endregion

        #region 发货状态
        /// <summary>
        /// 发货状态
        /// </summary>
        private void InitShippingStatus()
        {
            ObservableCollection<ImageComboBoxItem> baseOrderStatus;
            baseOrderStatus = LookupOptions.ShippingStatus;
            // The shipping-status list is copied before the blank entry with code -1 is inserted,
            // leaving LookupOptions.ShippingStatus unchanged.
            ShippingStatus = new ObservableCollection<ImageComboBoxItem>(baseOrderStatus);
            ShippingStatus.Insert(0, new ImageComboBoxItem("", -1,""));
        }
        #endregion

        #region IDataErrorInfo Members
        public string Error
        {
            // IDataErrorInfo object-level error; this returns null, so there is never an
            // object-wide error text.
            get { return null; }
        }

        /// <summary>
        /// 验证录入的数据
        /// </summary>
        /// <param name="propertyName">检查的字段</param>
        /// <returns>错误信息</returns>
        public string this[string propertyName]
        {
            get
            { 
                // Every per-property lookup goes through ValidateProperty.
                return ValidateProperty(propertyName);
            }
        }

        /// <summary>
        /// 验证所有的项目是否符合条件
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Valid exactly when ValidateProperty returns null or empty. With the body shown
            // below, that holds for every name.
            return string.IsNullOrEmpty(ValidateProperty("PropertyName"));
        }

        /// <summary>
        /// 验证指定的字段
        /// </summary>
        /// <param name="columnName">检查的字段</param>
        /// <returns>错误信息</returns>
        private string ValidateProperty(string columnName)
        {
            // Returns null for every column name, so bindings see no validation errors.
            return null;
        }
        
        #endregion
    }
}
