/*
 * Holds the bindable state of a goods grid screen: separate buffers for Top Item, JdSdk Ware and
 * PddGoods records, the GoodsInfo collection shown in the grid, status texts, enable and
 * visibility flags, and the commands the view invokes. The constructor has to run first, since it
 * creates the buffers, fills the shop list and wires every command to a handler method of this
 * class. Each value property raises a change notification only when its setter gets a different
 * value, so the view refreshes after real changes and repeated assignments stay silent. The
 * command properties are plain fields behind get and set.
 */
using Top.Api.Domain;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using log4net;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 短名称商品代码
    /// </summary>
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {

        #region Member

        #region private member

        private string textSnapshot;

        private static readonly ILog logger;

        private int pageSize;

        private int currentPage;

        private long lastRefreshTicks;

        private bool pendingFlag;

        private int totalPages;

        private bool isBusy;

        /// <summary>
        /// 淘宝商品集合
        /// </summary>
        private List<Item> itemBuffer;

        /// <summary>
        /// 京东商品集合
        /// </summary>
        private List<JdSdk.Domain.Ware.Ware> cachedWares;

        /// <summary>
        /// 拼多多商品集合
        /// </summary>
        private List<PddGoods> PendingGoods;

        private string picUrlValue;

        private bool openFlag;

        private string saveStateText;

        private string menoFiltertext;

        private string updateTimeValue;

        private string labinforText;

        private ShoplistBindingViewModel shoplistValue;


        /// <summary>
        /// Backing field for GcFilterList; assign a new collection through the property, not here,
        /// or the grid binding is never told about it.
        /// </summary>
        private ObservableCollection<GoodsInfo> gcFilterItems;

        private bool downloadEnabledFlag;

        private bool listUpdateEnabledFlag;

        private Visibility labinforVisibility;

        private bool shoplistEnabledFlag;

        private bool orderCheckedFlag;

        /// <summary>
        /// Direct reference to a DevExpress grid control, exposed through GcFilter, kept alongside
        /// the bound data collections.
        /// </summary>
        private GridControl gcFilter;

        private string memoFiltering;

        private string memoFiltered;

        /// <summary>
        /// Business-layer goods object, created once in the constructor and kept for the life of
        /// this view model.
        /// </summary>
        private Zenmetra.BLL.Goods goodsBll;

        private bool busyFlag;

        #endregion

        /// <summary>
        /// Builds the state in a fixed order: the business object and empty per-platform buffers,
        /// then the grid collection and the shop list, then the command bindings, so the
        /// collections and commands the view binds to exist before it reads them.
        /// </summary>
        public GoodsShortNameViewModel()
        {
            goodsBll = new Zenmetra.BLL.Goods();
            itemBuffer = new List<Item>();
            cachedWares = new List<JdSdk.Domain.Ware.Ware>();
            PendingGoods = new List<PddGoods>();
            // Set through the property rather than the field, so a PropertyChanged for
            // GcFilterList is raised even during construction; the reference check passes because
            // the field is still null at this point.
            GcFilterList = new ObservableCollection<GoodsInfo>();
            // The shop list is materialized once here: the ObservableCollection constructor copies
            // the LoginInfo entries that pass IsEligibleItem, so shops added to the loaded
            // collection later do not show up until ShoplistBinding is replaced. If the loaded
            // List is null, Enumerable.Where throws ArgumentNullException and construction fails;
            // an empty List gives an empty shop list.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, IsEligibleItem)) };
            // No canExecute delegate is passed to any of these commands, so each one stays
            // executable at all times, whatever BtnDownloadIsEnabled or BtnListUpdateEnabled say;
            // the parameterless handlers use plain DelegateCommand.
            ShopChangedCommand = new DelegateCommand(InitializeView);
            DownLoadProudctCommand = new DelegateCommand(Initialize);
            // The handler receives the CheckBox control itself as the command parameter, so the
            // view must pass the control, not its IsChecked value.
            CheckAllCommand = new DelegateCommand<CheckBox>(ApplyCheckState);
            // Typed on GridViewMenuId, so the context menu item's CommandParameter has to be a
            // GridViewMenuId value for MenuItemClickCommandExecute to get it.
            MenuItemClickCommand = new DelegateCommand<GridViewMenuId>(MenuItemClickCommandExecute);
            ListUpdateCommand = new DelegateCommand(FilterGoodsByMemo);
            MemoFilteringChangeCommand = new DelegateCommand(ComposeFilteredMemo);
            ImportOutCommand = new DelegateCommand(ExportGoods);
            ImportInCommand = new DelegateCommand(ImportGoods);
            CloudSaveCommand = new DelegateCommand(LoadShortNames);
            CloudReductionCommand = new DelegateCommand(RefreshShortNames);
            // The string command parameter is handed to ShowPicPopup as it is.
            ShowPicUrlCommand = new DelegateCommand<string>(ShowPicPopup);
        }

        #region Command

        /// <summary>
        /// 店铺变更
        /// </summary>
        private DelegateCommand shopChangedCmd;

        /// <summary>
        /// 商品下载
        /// </summary>
        private DelegateCommand downLoadProudctCmd;

        /// <summary>
        /// 复选框全选
        /// </summary>
        private DelegateCommand<CheckBox> checkAllCmd;

        /// <summary>
        /// 右键菜单命令
        /// </summary>
        private DelegateCommand<GridViewMenuId> menuItemClickCmd;

        /// <summary>
        /// 列表更新
        /// </summary>
        private DelegateCommand listUpdateCmd;

        /// <summary>
        /// 搜索更改
        /// </summary>
        private DelegateCommand memoFilteringChangeCmd;

        /// <summary>
        /// 导出
        /// </summary>
        private DelegateCommand importOutCmd;

        /// <summary>
        /// 导入
        /// </summary>
        private DelegateCommand importInCmd;

        /// <summary>
        /// 保存商品
        /// </summary>
        private DelegateCommand cloudSaveCmd;

        /// <summary>
        /// 还原商品
        /// </summary>
        private DelegateCommand cloudReductionCmd;

        /// <summary>
        /// 显示图片链接
        /// </summary>
        private DelegateCommand<string> showPicUrlCmd;
        #endregion

        #region Model

        private LoginInfo login;

        /// <summary>
        /// Static, so a single filter delegate is shared by every instance of this view model.
        /// </summary>
        private static Func<LoginInfo, bool> loginFilter;
        #endregion

        #endregion

        #region Core

        #region Command

        /// <summary>
        /// Command properties only store and return their field; their setters raise no change
        /// notification, so a command replaced after the view has bound leaves the old instance
        /// bound. Assign commands in the constructor only.
        /// </summary>
        public DelegateCommand ShopChangedCommand
        {
            get
            {
                return shopChangedCmd;
            }
            set
            {
                shopChangedCmd = value;
            }
        }

        public DelegateCommand DownLoadProudctCommand
        {
            get
            {
                return downLoadProudctCmd;
            }
            set
            {
                downLoadProudctCmd = value;
            }
        }

        public DelegateCommand<CheckBox> CheckAllCommand
        {
            get
            {
                return checkAllCmd;
            }
            set
            {
                checkAllCmd = value;
            }
        }

        public DelegateCommand<GridViewMenuId> MenuItemClickCommand
        {
            get
            {
                return menuItemClickCmd;
            }
            set
            {
                menuItemClickCmd = value;
            }
        }

        public DelegateCommand ListUpdateCommand
        {
            get
            {
                return listUpdateCmd;
            }
            set
            {
                listUpdateCmd = value;
            }
        }

        public DelegateCommand MemoFilteringChangeCommand
        {
            get
            {
                return memoFilteringChangeCmd;
            }
            set
            {
                memoFilteringChangeCmd = value;
            }
        }

        public DelegateCommand ImportOutCommand
        {
            get
            {
                return importOutCmd;
            }
            set
            {
                importOutCmd = value;
            }
        }

        public DelegateCommand ImportInCommand
        {
            get
            {
                return importInCmd;
            }
            set
            {
                importInCmd = value;
            }
        }

        public DelegateCommand CloudSaveCommand
        {
            get
            {
                return cloudSaveCmd;
            }
            set
            {
                cloudSaveCmd = value;
            }
        }

        public DelegateCommand CloudReductionCommand
        {
            get
            {
                return cloudReductionCmd;
            }
            set
            {
                cloudReductionCmd = value;
            }
        }

        public DelegateCommand<string> ShowPicUrlCommand
        {
            get
            {
                return showPicUrlCmd;
            }
            set
            {
                showPicUrlCmd = value;
            }
        }

        /// <summary>
        /// 弹窗》图片链接
        /// </summary>
        public string PopPicUrl
        {
            get
            {
                return picUrlValue;
            }
            set
            {
                // IsStringNotEqual decides whether the new text counts as a change; when it
                // returns false the setter keeps the old value and raises nothing. The other
                // string properties use the same guard.
                if (!IsStringNotEqual(picUrlValue, value))
                {
                    return;
                }
                picUrlValue = value;
                // The name string must match the property name exactly, or the binding never sees
                // the change; every setter here passes its own name this way.
                NotifyPropertyChanged(this,"PopPicUrl");
            }
        }

        /// <summary>
        /// 是否展开Pop
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return openFlag;
            }
            set
            {
                // Bool and enum setters compare with ==, e.g. setting IsOpen to true while it is
                // already true returns here with no notification.
                if (openFlag == value)
                {
                    return;
                }
                openFlag = value;
                NotifyPropertyChanged(this,"IsOpen");
            }
        }

        /// <summary>
        /// 保存状态栏
        /// </summary>
        public string SaveState
        {
            get
            {
                return saveStateText;
            }
            set
            {
                if (!IsStringNotEqual(saveStateText, value))
                {
                    return;
                }
                saveStateText = value;
                NotifyPropertyChanged(this,"SaveState");
            }
        }

        public string MenoFiltertext
        {
            get
            {
                return menoFiltertext;
            }
            set
            {
                if (!IsStringNotEqual(menoFiltertext, value))
                {
                    return;
                }
                menoFiltertext = value;
                NotifyPropertyChanged(this,"MenoFiltertext");
            }
        }

        public string UpdateTimeText
        {
            get
            {
                return updateTimeValue;
            }
            set
            {
                if (!IsStringNotEqual(updateTimeValue, value))
                {
                    return;
                }
                updateTimeValue = value;
                NotifyPropertyChanged(this,"UpdateTimeText");
            }
        }

        public string LabinforBinding
        {
            get
            {
                return labinforText;
            }
            set
            {
                if (!IsStringNotEqual(labinforText, value))
                {
                    return;
                }
                labinforText = value;
                NotifyPropertyChanged(this,"LabinforBinding");
            }
        }

        /// <summary>
        /// 店铺标签
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return shoplistValue;
            }
            set
            {
                // Compared by reference: swapping in a different ShoplistBindingViewModel
                // notifies, while edits to the current one's ShopList never pass through this
                // setter.
                if (shoplistValue == value)
                {
                    return;
                }
                shoplistValue = value;
                NotifyPropertyChanged(this,"ShoplistBinding");
            }
        }

        /// <summary>
        /// 新的商品集合
        /// </summary>
        public ObservableCollection<GoodsInfo> GcFilterList
        {
            get
            {
                return gcFilterItems;
            }
            set
            {
                // Compared by reference; adding or removing GoodsInfo items in the same
                // ObservableCollection raises CollectionChanged on that collection instead and
                // never reaches this setter.
                if (gcFilterItems == value)
                {
                    return;
                }
                gcFilterItems = value;
                // This is the only property here that raises through RaisePropertyChanged instead
                // of NotifyPropertyChanged. The "GcFilterList" string still has to match the
                // property name for the grid binding to pick up a new collection.
                RaisePropertyChanged("GcFilterList");
            }
        }
        /// <summary>
        /// 获取商品状态栏
        /// </summary>
        public bool BtnDownloadIsEnabled
        {
            get
            {
                return downloadEnabledFlag;
            }
            set
            {
                if (downloadEnabledFlag == value)
                {
                    return;
                }
                downloadEnabledFlag = value;
                NotifyPropertyChanged(this,"BtnDownloadIsEnabled");
            }
        }

        /// <summary>
        /// 店铺上下架状态栏
        /// </summary>
        public bool BtnListUpdateEnabled
        {
            get
            {
                return listUpdateEnabledFlag;
            }
            set
            {
                if (listUpdateEnabledFlag == value)
                {
                    return;
                }
                listUpdateEnabledFlag = value;
                NotifyPropertyChanged(this,"BtnListUpdateEnabled");
            }
        }

        /// <summary>
        /// 批量属性“标签对象”选中StackPanel的可视化状态
        /// </summary>
        public Visibility LabinforIsVisible
        {
            get
            {
                return labinforVisibility;
            }
            set
            {
                if (labinforVisibility == value)
                {
                    return;
                }
                // Visibility is an enum, so the same == guard applies; Hidden and Collapsed are
                // distinct values, and switching between them raises a notification.
                labinforVisibility = value;
                NotifyPropertyChanged(this,"LabinforIsVisible");
            }
        }

        public bool DpShoplistIsEnabled
        {
            get
            {
                return shoplistEnabledFlag;
            }
            set
            {
                if (shoplistEnabledFlag == value)
                {
                    return;
                }
                shoplistEnabledFlag = value;
                NotifyPropertyChanged(this,"DpShoplistIsEnabled");
            }
        }

        /// <summary>
        /// 店铺商品数据同步更新复选框
        /// </summary>
        public bool ChkSynchUpdateOrderIsChecked
        {
            get
            {
                return orderCheckedFlag;
            }
            set
            {
                if (orderCheckedFlag == value)
                {
                    return;
                }
                orderCheckedFlag = value;
                NotifyPropertyChanged(this,"ChkSynchUpdateOrderIsChecked");
            }
        }

        /// <summary>
        /// 表格控件
        /// </summary>
        public GridControl GcFilter
        {
            get
            {
                return gcFilter;
            }
            set
            {
                // The grid control is compared by reference and a notification is raised only for
                // a different instance, as with the other object-valued properties.
                if (gcFilter == value)
                {
                    return;
                }
                gcFilter = value;
                NotifyPropertyChanged(this,"GcFilter");
            }
        }
        #endregion
        #endregion
    }
}
