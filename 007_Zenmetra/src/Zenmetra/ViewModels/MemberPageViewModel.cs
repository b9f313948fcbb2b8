/*
 * Backs the customer management page. It loads the members of the group, rank, blacklist or VIP
 * node selected in the main window's left navigation, and lets the user narrow that list by name,
 * mobile, telephone or trade number. It also shows the selected member's trades, distinct delivery
 * addresses and SMS records. Loads run on background tasks that replace MemberList as a whole and
 * then set SMS and IM flags on the new rows. The main window's view model, reached through the
 * dispatcher, supplies the selected shop and navigation node. _memberType records which kind of
 * node was last loaded, so the blacklist and VIP actions know whether to add or revoke.
 */
using DevExpress.Xpf.Grid;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DevExpress.Data;
using Zenmetra.ViewModels.Models;
using Zenmetra.BLL;
using Zenmetra.Models;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.Views;
using Zenmetra.Helper;
using Zenmetra.ViewModels.NavigationEvents;
using App.Dashboard;
using App.ProcessLauncher;
using ConfigAccess;
using Dialogs;


namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 客户管理页面ViewModel
    /// </summary>
    public class MemberPageViewModel : ZenmetraViewModel, INavigationListener
    {
        #region ##### FIELDS #####

        /// <summary>
        /// Class-wide logger; used only to record failures while starting the customer query and
        /// data-binding tasks.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region 缓存对象文件
        /// <summary>
        /// These business-layer objects are static, so every instance of this page shares the same
        /// four objects.
        /// </summary>
        private static readonly Zenmetra.BLL.HisMember bllHisMember = new Zenmetra.BLL.HisMember();
        private static readonly Zenmetra.BLL.OrderHistory bllOrderHistory = new Zenmetra.BLL.OrderHistory();
        private static readonly Zenmetra.BLL.TradeHistory bllTradeHistory = new Zenmetra.BLL.TradeHistory();
        private static readonly Zenmetra.BLL.HisMemberSMS bllHisMemberSMS = new Zenmetra.BLL.HisMemberSMS();
        #endregion

        #region ##页面属性##
        /// <summary>
        /// Set by LoadGroupMembers for each recognised node type. JoinTheBlackList, JoinTheVIP and
        /// UpdateMemberTypeButtons read it. LoadMembersByType casts it to int and uses it as the
        /// MemberDelstate value it queries for.
        /// </summary>
        private MemberType _memberType = MemberType.Default;
        /// <summary>
        /// Cache for ViewMember; filled on first read and never reset.
        /// </summary>
        private TableView _viewMember;
        private ObservableCollection<HisMemberInfo> _memberList;
        private ObservableCollection<TradeHistoryInfo> _addressList;
        private ObservableCollection<TradeHistoryInfo> _tradeList;
        private ObservableCollection<HisMemberSendSMSInfo> _smsList;
        private HisMemberInfo _selectedMember;
        private string _blackListText;
        private string _VIPText;
        private Visibility _blackListVisibility = Visibility.Collapsed;
        private Visibility _VIPVisibility = Visibility.Collapsed;
        private string _filterContent;
        private ObservableCollection<string> _filterList;
        private int _filterListSelectedIndex;
        #endregion
        #endregion

        #region ##### PROPERTIES #####

        #region UI界面声明
        /// <summary>
        /// The view assigns this grid; the getter is private, so only this class reads it.
        /// ViewMember, LoadColumns, ProcessMemberInfo and SetMemberMemo all dereference it, so it
        /// must be set before any of them runs.
        /// </summary>
        public GridControl GridMember
        {
            private get;
            set;
        }

        public GridControl MemberReceiveDetail
        {
            private get;
            set;
        }

        public GridControl MemberTrderDetail
        {
            private get;
            set;
        }
        #endregion

        /// <summary>
        /// Resolved lazily from GridMember.View on first read and then cached. If GridMember is
        /// reassigned later, this still returns the first grid's view, and it is null when that
        /// view is not a TableView.
        /// </summary>
        public TableView ViewMember
        {
            get
            {
                if (_viewMember == null)
                {
                    _viewMember = GridMember.View as TableView;
                }
                return _viewMember;
            }
        }

        /// <summary>
        /// 客户col
        /// </summary>

        public ObservableCollection<HisMemberInfo> MemberList
        {
            get { return _memberList; }
            set
            {
                // Comparison is by reference, so the loaders below raise a change notification
                // each time they build a new collection. Assigning the same instance does nothing.
                if (_memberList == value)
                    return;
                _memberList = value;
                RaisePropertyChanged(() => MemberList);
            }
        }

        /// <summary>
        /// 收货信息
        /// </summary>
        public ObservableCollection<TradeHistoryInfo> AddressList
        {
            get { return _addressList; }
            set
            {
                if (_addressList == value)
                    return;
                _addressList = value;
                RaisePropertyChanged(() => AddressList);
            }
        }

        /// <summary>
        /// 交易记录
        /// </summary>
        public ObservableCollection<TradeHistoryInfo> TradeList
        {
            get { return _tradeList; }
            set
            {
                if (_tradeList == value)
                    return;
                _tradeList = value;
                RaisePropertyChanged(() => TradeList);
            }
        }

        /// <summary>
        /// 短信记录
        /// </summary>
        public ObservableCollection<HisMemberSendSMSInfo> SMSList
        {
            get { return _smsList; }
            set
            {
                if (_smsList == value)
                    return;
                _smsList = value;
                RaisePropertyChanged(() => SMSList);
            }
        }

        /// <summary>
        /// Changing the selection does not load details by itself; the view must invoke
        /// SelectedMembereChangedCommand, which runs BindTradeData.
        /// </summary>
        public HisMemberInfo SelectedMember
        {
            get { return this._selectedMember; }
            set
            {
                if (this._selectedMember == value)
                {
                    return;
                }
                this._selectedMember = value;
                RaisePropertyChanged(() => SelectedMember);
            }
        }

        public string BlackListText
        {
            get { return this._blackListText; }
            set
            {
                if (this._blackListText != value)
                {
                    this._blackListText = value;
                    RaisePropertyChanged(() => BlackListText);
                }
            }
        }

        public string VIPText
        {
            get { return this._VIPText; }
            set
            {
                if (this._VIPText != value)
                {
                    this._VIPText = value;
                    RaisePropertyChanged(() => VIPText);
                }
            }
        }

        public Visibility BlackListVisibility
        {
            get { return this._blackListVisibility; }
            set
            {
                if (this._blackListVisibility != value)
                {
                    this._blackListVisibility = value;
                    RaisePropertyChanged(() => BlackListVisibility);
                }
            }
        }

        public Visibility VIPVisibility
        {
            get { return this._VIPVisibility; }
            set
            {
                if (this._VIPVisibility != value)
                {
                    this._VIPVisibility = value;
                    RaisePropertyChanged(() => VIPVisibility);
                }
            }

        }

        public string FilterContent
        {
            get { return this._filterContent; }
            set
            {
                if (this._filterContent != value)
                {
                    this._filterContent = value;
                    RaisePropertyChanged(() => FilterContent);
                }
            }
        }

        public ObservableCollection<string> FilterList
        {
            get { return _filterList; }
            set
            {
                if (_filterList == value)
                    return;
                _filterList = value;
                RaisePropertyChanged(() => FilterList);
            }
        }

        /// <summary>
        /// Interpreted by GetMemberInfoByCondition: 0 matches MemberIdent, 1 the mobile, 3 trade
        /// numbers, and 2 or any other value the telephone. This follows the order of the entries
        /// built in InitFilterList.
        /// </summary>
        public int FilterListSelectedIndex
        {
            get { return _filterListSelectedIndex; }
            set {
                if (_filterListSelectedIndex != value)
                {
                    _filterListSelectedIndex = value;
                    RaisePropertyChanged(() => FilterListSelectedIndex);
                }
            }
        }
        #region 命令参数
        public DelegateCommand<MemberButtonId> ButtonMenuItemClickCommand { get; set; }

        /// <summary>
        /// 页面上的IM联系命令
        /// </summary>
        public DelegateCommand ContactIMClickCommand { get; set; }

        /// <summary>
        /// 列表选择命令
        /// </summary>
        public DelegateCommand SelectedMembereChangedCommand { get; set; }

        public DelegateCommand MemberEditCommand { get; set; }

        public DelegateCommand SetMemoCommand { get; set; }

        public DelegateCommand RefreshDataCommand { get; set; }

        public DelegateCommand JoinTheBlackListCommand { get; set; }

        public DelegateCommand JoinTheVIPCommand { get; set; }

        public DelegateCommand FilterButtonClickCommand { get; set; }
        #endregion

        #region 页面列设置
        /// <summary>
        /// These three helpers stay null until LoadColumns runs, so calling SaveColumns first
        /// throws.
        /// </summary>
        public ListColumnsHelper _memberColumns { get; set; }

        public ListColumnsHelper _receiveDetailColumns { get; set; }

        public ListColumnsHelper _tradeDetailColumns { get; set; }
        #endregion
        #endregion

        #region ##### METHODS #####

        /// <summary>
        /// Wires every command to its handler and starts with empty collections so bindings never
        /// see null lists. FilterList stays null until Init runs.
        /// </summary>
        public MemberPageViewModel()
        {
            ButtonMenuItemClickCommand = new DelegateCommand<MemberButtonId>(ButtonMenuItemClick);
            ContactIMClickCommand = new DelegateCommand(ContactIM);
            SelectedMembereChangedCommand = new DelegateCommand(BindTradeData);
            MemberEditCommand = new DelegateCommand(EditMember);
            SetMemoCommand = new DelegateCommand(SetMemberMemo);
            RefreshDataCommand = new DelegateCommand(RefreshData);
            JoinTheBlackListCommand = new DelegateCommand(JoinTheBlackList);
            JoinTheVIPCommand = new DelegateCommand(JoinTheVIP);
            FilterButtonClickCommand = new DelegateCommand(FilterMembers);
            MemberList = new ObservableCollection<HisMemberInfo>();
            AddressList = new ObservableCollection<TradeHistoryInfo>();
            TradeList = new ObservableCollection<TradeHistoryInfo>();
            SMSList = new ObservableCollection<HisMemberSendSMSInfo>();
        }

        /// <summary>
        /// 主窗口的数据上下文
        /// </summary>
        private static MainWindowViewModel GetMainWindowContext()
        {
            // Reads the main window's DataContext through the dispatcher, so background tasks in
            // this class can call it too. The cast throws if that context is not a
            // MainWindowViewModel.
            return (MainWindowViewModel)Application.Current.Dispatcher.Invoke(new Func<object>(() => Application.Current.MainWindow.DataContext));
        }

        /// <summary>
        /// 加载页面列设置
        /// </summary>
        public void LoadColumns()
        {
            // Each helper is keyed by its grid's Name; all three grid properties must already be
            // assigned.
            _receiveDetailColumns = new ListColumnsHelper(this.MemberReceiveDetail, this.MemberReceiveDetail.Name);
            _memberColumns = new ListColumnsHelper(this.GridMember, this.GridMember.Name);
            _tradeDetailColumns = new ListColumnsHelper(this.MemberTrderDetail, this.MemberTrderDetail.Name);
        }

        /// <summary>
        /// 保存页面列设置
        /// </summary>
        public void SaveColumns()
        {
            _memberColumns.SaveLayout();

            _receiveDetailColumns.SaveLayout();

            _tradeDetailColumns.SaveLayout();
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        public void Init()
        {
            // Config values are global: SENDTIMES and the rule settings are static and shared by
            // every user of SMSFrequencySettingInfo. Convert.ToInt32 throws on a non-numeric
            // value.
            string sendTimes = Convert.ToString(AppConfigHelper.ReadConfigValue("SendTimes"));
            if (!string.IsNullOrEmpty(sendTimes))
            {
                //最多N次
                SMSFrequencySettingInfo.SENDTIMES = Convert.ToInt32(sendTimes);
            }
            string isExcepOtherShopName = Convert.ToString(AppConfigHelper.ReadConfigValue("IsExcepOtherShopName"));
            if (!string.IsNullOrEmpty(isExcepOtherShopName))
            {
                // Expects exactly two '#'-separated numbers; any other count leaves the current
                // settings untouched. For example, "1#0" sets NotSendRule to (NotSendRuleType)1
                // and EXCEPOTHERSHOP to true, because any nonzero rule maps to 1 and only a zero
                // second part sets the flag.
                string[] tempSendTimes = isExcepOtherShopName.Split(new char[] { '#' });
                if (tempSendTimes != null && tempSendTimes.Length.Equals(2))
                {
                    int rule = Convert.ToInt32(tempSendTimes[0]);
                    SMSFrequencySettingInfo.NotSendRule = (NotSendRuleType)(rule.Equals(0) ? 0 : 1);
                    int excep = Convert.ToInt32(tempSendTimes[1]);
                    SMSFrequencySettingInfo.EXCEPOTHERSHOP = excep.Equals(0);
                }
            }
            InitFilterList();
        }

        private void InitFilterList()
        {
            // The position of each entry is what FilterListSelectedIndex selects, so reordering
            // these strings changes which field each choice searches.
            this.FilterList = new ObservableCollection<string>(new string[] { "按会员名称", "按手机", "按电话", "按订单编号" });
        }

        #region 按钮事件

        private void ButtonMenuItemClick(MemberButtonId buttonId)
        {
            // Every action here needs a selected shop; without a main window, shop binding or
            // selected shop, the click is ignored.
            if (Application.Current.MainWindow == null || GetMainWindowContext().ShopsBinding == null)
            {
                return;
            }
            LoginInfo loginInfo = GetMainWindowContext().ShopsBinding.ShoplistSelectedItem;
            if (loginInfo == null)
            {
                return;
            }
            switch (buttonId)
            {
                case MemberButtonId.AddCustomerGroup:
                    if (Application.Current.MainWindow == null || GetMainWindowContext().MemberTreeNodes == null)
                    {
                        return;
                    }
                    // Uses the first child of the second top-level member tree node as the parent
                    // for the new group; nothing opens if that node has no children.
                    PropertyNodeItem property = GetMainWindowContext().MemberTreeNodes[1];
                    if (property.Children.Count <= 0)
                    {
                        return;
                    }
                    property = property.Children[0];
                    var recorAddNewGroup = new Zenmetra.Views.AddNewGroup(property, loginInfo.ShopId, AddNewGroupType.Add);
                    recorAddNewGroup.Show();
                    break;
                case MemberButtonId.LevelManagement:
                    //会员等级管理
                    RankM rankWindow = new RankM(loginInfo);
                    rankWindow.Show();
                    break;
                case MemberButtonId.AnalyseBuyer:
                    AnalyseBuyer analyseBuyer = new AnalyseBuyer(loginInfo.ShopId);
                    analyseBuyer.Show();
                    break;
                case MemberButtonId.CustomerQuery:
                    this.CustomerQuery();
                    break;
            }
        }

        //客户查询
        private void CustomerQuery()
        {
            // Opens the same group-condition window as AddCustomerGroup, but in Search mode and
            // modally. Members are reloaded only when the dialog returns true.
            if (Application.Current.MainWindow == null || GetMainWindowContext().MemberTreeNodes == null)
            {
                return;
            }
            PropertyNodeItem property = GetMainWindowContext().MemberTreeNodes[1];
            if (property.Children.Count <= 0)
            {
                return;
            }
            property = property.Children[0];
            var recorAddNewGroup = new Zenmetra.Views.AddNewGroup(property, GetMainWindowContext().ShopsBinding.ShoplistSelectedItem.ShopId, AddNewGroupType.Search);
            var result = recorAddNewGroup.ShowDialog();
            if (!(result.HasValue && result.Value))
            {
                return;
            }
            MainWindowViewModel mainContext = GetMainWindowContext();
            LoginInfo loginInfo = mainContext.ShopsBinding.ShoplistSelectedItem;
            if (loginInfo == null || mainContext.SelectedMemberLeftNavItem == null || mainContext.SelectedMemberLeftNavItem.Tag == null)
            {
                return;
            }
            try
            {
                // The query runs on a background task with the wait message shown. The conditions
                // come from the dialog's view model after it has closed. SMS and IM flags are then
                // set on the new rows.
                Task task = new Task(() =>
                {
                    mainContext.SetWaitMessage("正在加载数据...");
                    this.MemberList = new ObservableCollection<HisMemberInfo>(bllHisMember.GetListByCondition(recorAddNewGroup.ViewModel.GroupConditionList, loginInfo.ShopId));
                    this.MarkSendSmsMembers();
                    mainContext.SetWaitMessage("");
                });
                task.Start();
            }
            catch (Exception ex)
            {
                logger.Error("客户查询出现问题", ex);
            }
        }

        /// <summary>
        /// 按条件筛选客户
        /// </summary>
        private void FilterMembers()
        {
            // Filtering is refused for the blacklist node: a message is shown and the text box is
            // cleared. An empty filter text does nothing.
            if (Application.Current.MainWindow == null)
            {
                return;
            }
            MainWindowViewModel mainContext = GetMainWindowContext();
            LoginInfo loginInfo = mainContext.ShopsBinding.ShoplistSelectedItem;
            if (loginInfo == null || mainContext.SelectedMemberLeftNavItem == null || mainContext.SelectedMemberLeftNavItem.Tag == null)
            {
                return;
            }
            if (mainContext.SelectedMemberLeftNavItem.Tag.Equals("black"))
            {
                MessageBoxHelper.ShowMessage("没有该组！", "", MessageBoxButton.OK, MessageBoxImage.Information);
                FilterContent = string.Empty;
                return;
            }
            List<HisMemberInfo> memberInfolist = null;
            if (string.IsNullOrEmpty(this.FilterContent))
            {
                return;
            }
            // Reloads the whole current group first, so each filter applies to the full group
            // rather than to the result of an earlier filter. The text box is cleared afterwards.
            Task task = new Task(() =>
            {
                mainContext.SetWaitMessage("正在查询数据...");
                this.LoadGroupMembers();
                memberInfolist = GetMemberInfoByCondition(FilterContent, FilterListSelectedIndex);
                this.MemberList = new ObservableCollection<HisMemberInfo>(memberInfolist);
                this.MarkSendSmsMembers();
                this.FilterContent = String.Empty;
                mainContext.SetWaitMessage("");
            });
            task.Start();
        }

        /// <summary>
        /// Index 3 searches the trade numbers in TradeList and maps matches back to rows in
        /// MemberList by MemberId. TradeList holds only the trades BindTradeData loaded for the
        /// currently selected member, so only that member's trades are searched. The other indexes
        /// test one field of each member. string.Contains is case-sensitive here.
        /// </summary>
        private List<HisMemberInfo> GetMemberInfoByCondition(string condition, int FilterListSelectedIndex)
        {
            var result = new List<HisMemberInfo>();
            if (FilterListSelectedIndex.Equals(3))
            {
                if (TradeList != null)
                {
                    var result2 = TradeList.Where(o =>
                    {
                        return o.TradeNo.Contains(condition);
                    });

                    if ((result2 != null) && (result2.Count() > 0))
                    {
                        foreach (var tempentity in result2)
                        {
                            result.AddRange(this.MemberList.Where(o =>
                            {
                                return o.MemberId.Equals(tempentity.MemberID);
                            }).ToList());
                        }
                    }
                }
            }
            else if (this.MemberList != null)
            {
                if (FilterListSelectedIndex.Equals(0))
                {
                    result.AddRange(this.MemberList.Where(o => { return o.MemberIdent.Contains(condition); }).ToList());
                }
                else if (FilterListSelectedIndex.Equals(1))
                {
                    result.AddRange(this.MemberList.Where(o => { return o.MemberMobile.Contains(condition); }).ToList());
                }
                else
                {
                    result.AddRange(this.MemberList.Where(o => { return o.MemberTelephone.Contains(condition); }).ToList());
                }
            }
            List<HisMemberInfo> listresult = new List<HisMemberInfo>();
            if ((result != null) && (result.Count > 0))
            {
                // The dictionary acts as a set of MemberIds already added. The first row for each
                // member is kept in its original order. For example, trades T1 and T2 of member 7
                // both add member 7, but the result holds it once.
                Dictionary<int, int> memidDict = new Dictionary<int, int>();
                foreach (var hismemberDAta in result)
                {
                    if (!memidDict.ContainsKey(hismemberDAta.MemberId))
                    {
                        listresult.Add(hismemberDAta);
                        memidDict.Add(hismemberDAta.MemberId, hismemberDAta.MemberId);
                    }
                }
            }
            return listresult;
        }
        #endregion

        #region GridControl 事件
        /// <summary>
        /// 按左侧选中的节点加载客户
        /// </summary>
        private void LoadGroupMembers()
        {
            // Which branch runs depends on the runtime type or value of the node's Tag; a Tag
            // matching none of them leaves MemberList and _memberType unchanged. The SMS and IM
            // flags are still reapplied afterwards.
            PropertyNodeItem property = GetMainWindowContext().SelectedMemberLeftNavItem;
            if (property.Tag is HisMemberSystemRankInfo)
            {
                this._memberType = MemberType.Default;
                HisMemberSystemRankInfo bussystem = property.Tag as HisMemberSystemRankInfo;
                Zenmetra.BLL.HisMemberSystemRank systemRank = new Zenmetra.BLL.HisMemberSystemRank();
                // Selects last purchases from RecencyFrom up to, but not including, tomorrow's
                // date, so any purchase made today counts; both dates drop the time of day.
                // Integral bounds are inclusive at both ends.
                string condition = string.Format("ShopId={0} and MemberLastBuyTime>='{1}' and MemberLastBuyTime<'{2}' and MemberIntegral>={3} and MemberIntegral<={4}",
                    bussystem.ShopId, bussystem.RecencyFrom.ToString("yyyy-MM-dd"), DateTime.Now.AddDays(1.0).ToString("yyyy-MM-dd"), bussystem.MonetaryMinValue, bussystem.MonetaryMaxValue);
                List<HisMemberSystemRankInfo> bussystemconlist = systemRank.GetModelList("ShopId=" + bussystem.ShopId);
                MemberList = new ObservableCollection<HisMemberInfo>(bllHisMember.GetModelList(condition, bussystemconlist));
            }
            if (property.Tag is HisMemberGroupInfo)
            {
                this._memberType = MemberType.Default;
                HisMemberGroupInfo groupInfo = property.Tag as HisMemberGroupInfo;
                List<GroupConditionInfo> conlist = null;
                Zenmetra.BLL.GroupCondition bllGroupCondition = new Zenmetra.BLL.GroupCondition();
                string filterSql = groupInfo.FilterSql;
                // "none" yields an empty list, while "" or "all" loads members matching the
                // group's stored conditions. Any other FilterSql leaves the previous MemberList in
                // place.
                if (filterSql.Equals("none"))
                {
                    MemberList = new ObservableCollection<HisMemberInfo>();
                }
                else
                {
                    conlist = bllGroupCondition.GetModelList("GroupID=" + groupInfo.GroupID);
                    if (filterSql != null && (filterSql == "" || filterSql == "all"))
                    {
                        MemberList = new ObservableCollection<HisMemberInfo>(bllHisMember.GetListByCondition(conlist, groupInfo.ShopID));
                    }
                }
            }
            // String tags mark the blacklist and VIP nodes; they set _memberType so that
            // LoadMembersByType queries the matching MemberDelstate value.
            if (property.Tag.Equals("black"))
            {
                this._memberType = MemberType.BlackList;
                LoadMembersByType();
            }
            if (property.Tag.Equals("vip"))
            {
                this._memberType = MemberType.VIP;
                LoadMembersByType();
            }
            this.MarkSendSmsMembers();
        }

        /// <summary>
        /// 按会员标记加载客户
        /// </summary>
        private void LoadMembersByType()
        {
            LoginInfo login = GetMainWindowContext().ShopsBinding.ShoplistSelectedItem;
            Zenmetra.BLL.HisMemberSystemRank bsll = new Zenmetra.BLL.HisMemberSystemRank();
            // The MemberDelstate filter is the integer value of _memberType. The shop's rank list
            // is passed along with the condition to GetModelList.
            string con = string.Format("ShopId='{0}' and MemberDelstate='{1}'", login.ShopId, (int)this._memberType);
            List<HisMemberSystemRankInfo> conlist = bsll.GetModelList("ShopId=" + login.ShopId);
            MemberList = new ObservableCollection<HisMemberInfo>(bllHisMember.GetModelList(con, conlist));
        }

        /// <summary>
        /// 联系旺旺
        /// </summary>
        private void ContactIM()
        {
            // Acts only on members whose MemberType ShopTypeInfo.IsTaoBao accepts, passing
            // MemberIdent to ShellLauncher.OpenUrl.
            if ((this.SelectedMember != null) && ShopTypeInfo.IsTaoBao(this.SelectedMember.MemberType))
            {
                ShellLauncher.OpenUrl(this.SelectedMember.MemberIdent);
            }
        }

        /// <summary>
        /// 标识发送短信
        /// </summary>
        private void MarkSendSmsMembers()
        {
            if (this.MemberList == null)
            {
                return;
            }
            // Only ever sets flags on, never off. A row counts as sendable when 1 <= SendTimes <=
            // SENDTIMES; with SENDTIMES = 3, a count of 2 sets IsSendSMS, while 0 or 4 leave it as
            // loaded.
            for (int i = 0; i < this.MemberList.Count; i++)
            {
                HisMemberInfo tempEntity = this.MemberList[i];
                if (ShopTypeInfo.IsTaoBao(tempEntity.MemberType))
                {
                    tempEntity.IMImage = "1";
                }
                //发送次数未超过上限的客户设置为可发送短信
                if (tempEntity.SendTimes > 0 && tempEntity.SendTimes <= SMSFrequencySettingInfo.SENDTIMES)
                {
                    tempEntity.IsSendSMS = true;
                }
            }
        }
        #endregion

        #region 列表右键菜单
        /// <summary>
        /// 添加到黑名单中
        /// </summary>
        private void JoinTheBlackList()
        {
            try
            {
                // Acts as a toggle based on the node being viewed: in the blacklist view it
                // reverts members to Default, otherwise it blacklists them. msg becomes the
                // progress window title and matches the PromptMessage texts.
                string msg = "加入黑名单";
                MemberType _newMemberType = MemberType.Default;
                if (this._memberType == MemberType.BlackList)
                {
                    _newMemberType = MemberType.Default;
                    msg = "撤销黑名单";
                }
                else
                {
                    _newMemberType = MemberType.BlackList;
                }
                ProcessMemberInfo(msg, _newMemberType);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 添加到VIP中
        /// </summary>
        private void JoinTheVIP()
        {
            try
            {
                // Same toggle for VIP: in the VIP view it reverts members to Default, otherwise it
                // marks them VIP.
                string msg = "加入VIP客户";
                MemberType _newMemberType = MemberType.Default;
                if (this._memberType == MemberType.VIP)
                {
                    _newMemberType = MemberType.Default;
                    msg = "撤销VIP客户";
                }
                else
                {
                    _newMemberType = MemberType.VIP;
                }
                ProcessMemberInfo(msg, _newMemberType);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 调整会受标记
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="memberType"></param>
        private void ProcessMemberInfo(string condition, MemberType memberType)
        {
            List<HisMemberInfo> tempList = new List<HisMemberInfo>();
            // The highlighted rows are copied on the calling thread before the background task
            // starts. The progress window is shown at once and closed by the task even when
            // nothing is selected.
            List<HisMemberInfo> list = new List<HisMemberInfo>(GridMember.Ext_GetSelectedHighlight<HisMemberInfo>());
            ProgressWindow waitWin = new ProgressWindow(condition);
            waitWin.Show();
            Task ta = new Task(() =>
            {
                foreach (var entity in list)
                {
                    entity.MemberDelstate = (int)memberType;
                    tempList.Add(entity);
                }
                if (tempList.Count > 0)
                {
                    // All changed rows are saved in one call. VIP rows stay in the list. Any other
                    // new state removes the rows from the current view on the UI thread, because
                    // they no longer belong to the blacklist or VIP node being shown.
                    bllHisMember.UpdateMemberDelstate(tempList);
                    if (memberType == MemberType.VIP)
                    {
                        foreach (var entity in tempList)
                        {
                            entity.MemberDelstate = (int)memberType;
                        }
                    }
                    else
                    {
                        foreach (var entity in tempList)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => this.MemberList.Remove(entity)));
                        }
                    }
                }
                waitWin.CloseWin();
            });

            ta.Start();
        }

        /// <summary>
        /// 编辑会员资栏
        /// </summary>
        private void EditMember()
        {
            // Opens a non-modal editor only when a member is selected.
            if (this.SelectedMember != null)
            {
                MemberEdit win = new MemberEdit(this.SelectedMember);
                win.Show();
            }
        }

        /// <summary>
        /// 客户备注
        /// </summary>
        private void SetMemberMemo()
        {
            // Works on every highlighted row rather than on SelectedMember, and opens nothing when
            // no row is highlighted.
            List<HisMemberInfo> selectMembers = new List<HisMemberInfo>(GridMember.Ext_GetSelectedHighlight<HisMemberInfo>());
            if (selectMembers != null && selectMembers.Count > 0)
            {
                SetMemo win = new SetMemo(selectMembers);
                win.Show();
            }
        }
        #endregion

        #region 交易、收货地址及短信列表数据
        /// <summary>
        /// Same as BindData: reloads the currently selected navigation node.
        /// </summary>
        private void RefreshData()
        {
            BindData();
        }

        /// <summary>
        /// 绑定用户数据
        /// </summary>
        public void BindData()
        {
            MainWindowViewModel mainContext = GetMainWindowContext();
            LoginInfo login = mainContext.ShopsBinding.ShoplistSelectedItem;
            // Without a selected shop or navigation node the list is cleared at once; otherwise
            // the load runs on a background task. The try only covers creating and starting that
            // task.
            if (login == null || mainContext.SelectedMemberLeftNavItem == null || mainContext.SelectedMemberLeftNavItem.Tag == null)
            {
                MemberList = new ObservableCollection<HisMemberInfo>();
                return;
            }
            try
            {
                Task task = new Task(LoadMemberData);
                task.Start();
            }
            catch (Exception ex)
            {
                logger.Error("绑定用户数据出现问题", ex);
            }
        }

        private void LoadMemberData()
        {
            // LoadGroupMembers must run before UpdateMemberTypeButtons, because it sets the
            // _memberType that the button update reads.
            GetMainWindowContext().SetWaitMessage("正在加载数据...");
            this.LoadGroupMembers();
            this.UpdateMemberTypeButtons();
            GetMainWindowContext().SetWaitMessage("");
        }

        // The buttons' texts: the same as the progress titles of JoinTheBlackList and JoinTheVIP.
        private static class PromptMessage
        {
            internal const string SETMEMBERBLACK = "加入黑名单";
            internal const string CANCEALMEMBERBLACK = "撤销黑名单";
            internal const string SETMEMBERVIP = "加入VIP客户";
            internal const string CANCEALMEMBERVIP = "撤销VIP客户";
        }

        /// <summary>
        /// 按会员标记设置黑名单、VIP按钮
        /// </summary>
        private void UpdateMemberTypeButtons()
        {
            // In the blacklist case VIPText is left as it was, and in the VIP case BlackListText
            // is left as it was; each button is collapsed in the other's view.
            MemberType _tempMemberType = this._memberType;
            switch (_tempMemberType)
            {
                case MemberType.Default:
                    BlackListText = PromptMessage.SETMEMBERBLACK;
                    VIPText = PromptMessage.SETMEMBERVIP;
                    BlackListVisibility = Visibility.Visible;
                    VIPVisibility = Visibility.Visible;
                    break;
                case MemberType.BlackList:
                    BlackListText = PromptMessage.CANCEALMEMBERBLACK;
                    BlackListVisibility = Visibility.Visible;
                    VIPVisibility = Visibility.Collapsed;
                    break;
                case MemberType.VIP:
                    VIPText = PromptMessage.CANCEALMEMBERVIP;
                    BlackListVisibility = Visibility.Collapsed;
                    VIPVisibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 绑定交易记录、短信记录、收货地址信息信息
        /// </summary>
        private void BindTradeData()
        {
            // All three lists are replaced first, so with no selection the details panes end up
            // empty rather than showing the previous member.
            AddressList = new ObservableCollection<TradeHistoryInfo>();
            TradeList = new ObservableCollection<TradeHistoryInfo>();
            SMSList = new ObservableCollection<HisMemberSendSMSInfo>();

            if (this.SelectedMember != null)
            {
                LoginInfo login = GetMainWindowContext().ShopsBinding.ShoplistSelectedItem;
                List<string> existList = new List<string>();
                List<TradeHistoryInfo> list = bllTradeHistory.GetModelList("shopid=" + this.SelectedMember.ShopId + " and memberid=" + this.SelectedMember.MemberId);
                if (list != null && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        TradeHistoryInfo info = list[i];

                        // The receiver fields, trimmed and joined without separators, form a key
                        // that keeps one AddressList entry per distinct address. For example,
                        // three trades with identical receiver details give one address but three
                        // trade rows.
                        string tradeText = string.Concat(new string[]{
                        info.ReceiverName.Trim() ,
                        info.ReceiverDistrict.Trim() ,
                        info.ReceiverState.Trim() ,
                        info.ReceiverCity.Trim() ,
                        info.ReceiverDistrict.Trim() ,
                        info.ReceiverAddress.Trim() ,
                        info.ReceiverZip.Trim() ,
                        info.ReceiverPhone.Trim() ,
                        info.BuyerEmail.Trim() ,
                        info.ReceiverMobile.Trim() });
                        if (!existList.Contains(tradeText))
                        {
                            existList.Add(tradeText);
                            AddressList.Add(info);
                        }

                        // Order lines are loaded with one query per trade. Every trade goes into
                        // TradeList, which also feeds the trade-number filter.
                        info.OrderList = bllOrderHistory.GetModelList("HisTradeId="+info.HisTradeId);

                        TradeList.Add(info);
                    }
                }
                // SMS records are looked up by the member and the selected shop's name.
                SMSList = new ObservableCollection<HisMemberSendSMSInfo>(bllHisMemberSMS.GetListByCondition(this.SelectedMember, login.ShopName));
            }
        }

        #endregion

        #region 为客户列表ITEM增加后台金额计算及日期转换角标

        /// <summary>
        /// The body is empty, so calling it has no effect; the attribute flags any remaining
        /// callers at compile time.
        /// </summary>
        [System.Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现")]
        public void ApplyViewRowStyle()
        {
        }
        #endregion

        #region 变了NAV than event
        /// <summary>
        /// Called when the left navigation selection changes; reloads the members of the new node.
        /// </summary>
        public void LeftNavItemChange()
        {
            BindData();
        }

        /// <summary>
        /// Does nothing, so switching shops does not reload this page by itself.
        /// </summary>
        public void ShopListChange()
        {
        }
        #endregion

        #endregion
    }
}
