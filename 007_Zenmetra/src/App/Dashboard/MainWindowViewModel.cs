/*
 * Holds the state behind the main dashboard window: static shared objects, a static login queue,
 * per-instance flags, texts, caches and selections, and the properties and commands that the view
 * binds to. Each notifying property compares the incoming value with the stored one and calls
 * RaisePropertyChanged only when they differ, so assigning the same value again updates nothing in
 * the UI. The command properties only store and return their fields. None of the commands is
 * constructed here, so each must be assigned before the view reads it. Assigning LeftNavTree also
 * attaches a right-click handler to the tree it receives.
 */
using DevExpress.Mvvm;
using log4net;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        #region Fields
        /// <summary>
        /// A single logger, named after MainWindowViewModel, that every instance shares through
        /// this static field.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(MainWindowViewModel));

        /// <summary>
        /// The business-layer services that the type initializer creates. They are static, so
        /// every instance of this view model shares them.
        /// </summary>
        private static readonly object tradeService = new object();
        private static readonly object orderService = new object();
        private static readonly object NoticeService = new object();
        private static readonly object hisMemberService = new object();
        private static readonly object tradeHistoryService = new object();
        private static readonly object orderHistoryService = new object();
        private static readonly object appConfigService = new object();
        private static readonly object userDlyFormsService = new object();
        private static readonly object memberRankService = new object();

        /// <summary>
        /// ConcurrentQueue allows enqueue and dequeue from several threads without a lock. Being
        /// static, the queue is shared by all instances.
        /// </summary>
        private static ConcurrentQueue<LoginInfo> PendingLogins = new ConcurrentQueue<LoginInfo>();
        /// <summary>
        /// Static and not readonly, so it starts null, any instance may reassign it, and every
        /// instance sees the change.
        /// </summary>
        private static object backupTarget = null;

        private List<AppConfigInfo> appConfigs;

        private object tradeFilter = null;

        private List<NoticeBase> Notices = null;

        /// <summary>
        /// Starts true, so export is permitted until something sets it to false.
        /// </summary>
        private bool isExportAllowed = true;

        private object SystemTip = null;

        private MainLeftNavItem selectedLeftNavItem = null;

        private PropertyNodeItem SelectedNode;

        private Visibility isVisibility;

        private Visibility tradeFilterVisibility;

        /// <summary>
        /// Equals the starting value of SkinColor, so assigning "White" through that property
        /// before any other value raises no change notification.
        /// </summary>
        private string skinColor = "White";

        private MainWindowStyleId activeWindowStyle;

        private object SelectedNavItem;

        private object systemTipContent;

        private ObservableCollection<SkinItemViewModel> skins;

        private object totalTradeCountText;

        private int totalTradeCount;

        private object shopsBinding;

        private object leftNav;

        private ObservableCollection<PropertyNodeItem> memberTreeNodes;

        private object framePageView;

        private Visibility tradeMenuItemVisibility;

        private Visibility exportTradeMenuItemVisibility;

        private object deleteHighlightText;

        private object deleteCheckedText;

        private Visibility istvLeftNav;

        private Visibility istvMemberLeftNav;

        private Visibility addChildrenVisibility;

        private Visibility editMenuVisibility;

        private Visibility deleteItemVisibility;

        private Visibility checkTheConditionVisibility;

        private Visibility totalTradeVisibility;

        private object mainStyleWrap;

        private bool isAdvance;

        private object versionText;

        private object waitMsg;

        private object userProImageValue;

        private Visibility adVisibility;

        private long smsCount;

        private bool unSendSMSIsOpen;

        private bool smsCountIsOpen;

        private bool smsCountSerIsOpen;

        private bool noSMSCountIsOpen;

        private bool noSMSCountSevenDaysIsOpen;

        private object timeText;

        private object leftNavData;

        /// <summary>
        /// Created together with the instance, so lookups need no null check. The default string
        /// comparer makes keys case-sensitive, and calling Add with a key already present throws.
        /// </summary>
        private Dictionary<string, MainLeftNavViewModel> leftNavCache = new Dictionary<string, MainLeftNavViewModel>();

        /// <summary>
        /// A public field rather than a property, so no binding sees changes to it. Each style id
        /// maps to at most one Page, and assigning through the indexer replaces any earlier page.
        /// </summary>
        public Dictionary<MainWindowStyleId, Page> PageByStyle = new Dictionary<MainWindowStyleId, Page>();

        /// <summary>
        /// Remains null until the LeftNavTree setter runs, so code that reads it earlier must
        /// handle null.
        /// </summary>
        private TreeView leftNavTree = null;

        /// <summary>
        /// The shop type is the single-Taobao type until something assigns another value.
        /// </summary>
        private ShopType currentShopType = ShopType.SingleTaoBao;

        /// <summary>
        /// Each generic DelegateCommand below passes its CommandParameter, typed as its type
        /// argument, to its execute action. The non-generic ones take no parameter.
        /// </summary>
        private DelegateCommand<MenuId> menuItemClickCommand;

        private DelegateCommand<ButtonId> buttonMenuItemClickCommand;

        private DelegateCommand<string> textMenuItemClickCommand;

        private DelegateCommand addShopCommand;

        private DelegateCommand<MainLeftNavItem> leftNavItemClickCommand;

        private DelegateCommand<ToggleButton> mainWindowStyleButtonClickCommand;

        private DelegateCommand<MainWindowStyleId> mainWindowLeftButtonClickCommand;

        private DelegateCommand editTradeCommand;

        private DelegateCommand deleteHighlightTradeCommand;

        private DelegateCommand deleteCheckedTradeCommand;

        private DelegateCommand<GridViewMenuId> checkedTradeCommand;

        private DelegateCommand<MemberMenuID> memberLeftNavMenuCommand;

        private DelegateCommand systemTipCommand;

        private DelegateCommand<TradeFilterMenu> leftNavTradeFilterMenuCommand;

        private DelegateCommand reloadCommand;
        #endregion

        #region Properties

        public TreeView LeftNavTree
        {
            get
            {
                return this.leftNavTree;
            }
            set
            {
                // The field is stored before the handler is attached. A null value is stored and
                // then throws at the subscription below. Assigning a different tree subscribes
                // that tree while the earlier tree keeps its handler. Assigning the same tree
                // twice makes the handler run twice for each right click.
                this.leftNavTree = value;
                // A right click on a trade-filter group shows the filter's menu.
                value.PreviewMouseRightButtonDown += OnTreeViewMouseDown;
            }
        }

        public MainLeftNavItem SelectedLeftNavItem
        {
            get
            {
                return this.selectedLeftNavItem;
            }
            set
            {
                // Setting the current item again raises nothing. For MainLeftNavItem this uses the
                // type's own != operator, which is reference equality unless the type overloads
                // it.
                if (this.selectedLeftNavItem != value)
                {
                    this.selectedLeftNavItem = value;
                    // The string must match the property name exactly, or bound controls never
                    // refresh.
                    RaisePropertyChanged("SelectedLeftNavItem");
                }
            }
        }

        /// <summary>
        /// Exposes the SelectedNode field under a different name. The notification below uses the
        /// property name because that is the name the view binds to.
        /// </summary>
        public PropertyNodeItem SelectedMemberLeftNavItem
        {
            get
            {
                return this.SelectedNode;
            }
            set
            {
                if (this.SelectedNode != value)
                {
                    this.SelectedNode = value;
                    RaisePropertyChanged("SelectedMemberLeftNavItem");
                }
            }
        }

        public Visibility IsVisibility
        {
            get { return isVisibility; }
            set
            {
                // Visibility is an enum, so this is a value comparison: setting Collapsed twice in
                // a row raises at most one notification.
                if (isVisibility != value)
                {
                    isVisibility = value;
                    this.RaisePropertyChanged("IsVisibility");
                }
            }
        }

        public Visibility TradeFilterVisibility
        {
            get { return this.tradeFilterVisibility; }
            set
            {
                if (tradeFilterVisibility != value)
                {
                    tradeFilterVisibility = value;
                    this.RaisePropertyChanged("TradeFilterVisibility");
                }
            }
        }

        public string SkinColor
        {
            get { return skinColor; }
            set
            {
                // The string != operator compares contents, not references, so an equal string
                // built elsewhere counts as no change.
                if (skinColor != value)
                {
                    skinColor = value;
                    this.RaisePropertyChanged("SkinColor");
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, this one raises no change notification, so a binding does
        /// not see a new shop type. Because it is internal, only code in this assembly can read or
        /// set it.
        /// </summary>
        internal ShopType CurrentShopType
        {
            get { return currentShopType; }
            set { currentShopType = value; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Like the other command properties, this setter raises no notification, so a view that
        /// has already bound keeps the earlier command, or null, after a new command is assigned.
        /// </summary>
        public DelegateCommand<MenuId> MenuItemClickCommand
        {
            get { return menuItemClickCommand; }
            set { menuItemClickCommand = value; }
        }

        public DelegateCommand<ButtonId> ButtonMenuItemClickCommand
        {
            get { return buttonMenuItemClickCommand; }
            set { buttonMenuItemClickCommand = value; }
        }

        public DelegateCommand<string> TextMenuItemClickCommand
        {
            get { return textMenuItemClickCommand; }
            set { textMenuItemClickCommand = value; }
        }

        public DelegateCommand AddShopCommand
        {
            get { return addShopCommand; }
            set { addShopCommand = value; }
        }

        public DelegateCommand<MainLeftNavItem> LeftNavItemClickCommand
        {
            get { return leftNavItemClickCommand; }
            set { leftNavItemClickCommand = value; }
        }

        public DelegateCommand<ToggleButton> MainWindowStyleButtonClickCommand
        {
            get { return mainWindowStyleButtonClickCommand; }
            set { mainWindowStyleButtonClickCommand = value; }
        }

        public DelegateCommand<MainWindowStyleId> MainWindowLeftButtonClickCommand
        {
            get { return mainWindowLeftButtonClickCommand; }
            set { mainWindowLeftButtonClickCommand = value; }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        public DelegateCommand EditTradeCommand
        {
            get { return editTradeCommand; }
            set { editTradeCommand = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteHighlightTradeCommand
        {
            get { return deleteHighlightTradeCommand; }
            set { deleteHighlightTradeCommand = value; }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCheckedTradeCommand
        {
            get { return deleteCheckedTradeCommand; }
            set { deleteCheckedTradeCommand = value; }
        }

        /// <summary>
        /// 表格右键菜单
        /// </summary>
        public DelegateCommand<GridViewMenuId> CheckedTradeCommand
        {
            get { return checkedTradeCommand; }
            set { checkedTradeCommand = value; }
        }

        public DelegateCommand<MemberMenuID> MemberLeftNavMenuCommand
        {
            get { return memberLeftNavMenuCommand; }
            set { memberLeftNavMenuCommand = value; }
        }

        public DelegateCommand SystemTipCommand
        {
            get { return systemTipCommand; }
            set { systemTipCommand = value; }
        }

        public DelegateCommand<TradeFilterMenu> LeftNavTradeFilterMenuCommand
        {
            get { return leftNavTradeFilterMenuCommand; }
            set { leftNavTradeFilterMenuCommand = value; }
        }

        public DelegateCommand ReloadCommand
        {
            get { return reloadCommand; }
            set { reloadCommand = value; }
        }

        #endregion
    }
}
