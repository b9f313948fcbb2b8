/*
 * Main-window view model that wires up its commands, the shop list and the trade-filter branch of
 * the left navigation. The constructor creates the shop binding and the trade-filter store and
 * registers the command delegates. It then listens for shop changes and forwards each newly
 * selected shop to whatever page the frame is showing. RefreshTradeFilters reloads the filters for
 * the selected shop and rebuilds one left-nav entry from them, and the trade-filter menu handlers
 * call it after their dialogs or deletes so the tree stays current. Each property setter raises
 * change notification only when the value differs.
 */
using DevExpress.Mvvm;
using Resources2;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// The order matters: ShopsBinding must exist before the subscription at the end, and
        /// tradeFilter must exist before any command that reaches RefreshTradeFilters can run.
        /// </summary>
        public MainWindowViewModel()
        {
            ShopsBinding = new ShoplistBindingViewModel();
            tradeFilter = new TradeFilter();
            RegisterCommands();
            // The handler is attached to the instance created here, and the ShopsBinding setter
            // does not resubscribe, so a later replacement binding would not trigger
            // OnShopChanged.
            ShopsBinding.PropertyChanged += OnShopChanged;
        }

        // A shop chosen in the combo is told to the page shown, as a left-nav choice is.
        private void OnShopChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the selected shop counts; other binding changes, or having no page
            // loaded, end the handler.
            if (e.PropertyName != "ShoplistSelectedItem" || FramePageView == null)
                return;

            object dataContext = GetDataContext(FramePageView);
            // Only a page whose data context implements INavigationListener is told about the
            // switch; other pages keep their current data.
            if (dataContext is Zenmetra.ViewModels.NavigationEvents.INavigationListener)
                ((Zenmetra.ViewModels.NavigationEvents.INavigationListener)dataContext).ShopListChange();
        }

        /// <summary>
        /// Each command only forwards its typed parameter to a handler in this class; ReloadCommand
        /// takes no parameter and runs RunPushMerchantIgnoreList.
        /// </summary>
        private void RegisterCommands()
        {
            MainWindowLeftButtonClickCommand = new DelegateCommand<MainWindowStyleId>(OpenStyleDialog);
            MenuItemClickCommand = new DelegateCommand<MenuId>(HandleMenuCommand);
            TextMenuItemClickCommand = new DelegateCommand<string>(ApplySkin);
            SystemTipCommand = new DelegateCommand(OpenSystemTipLink);
            LeftNavTradeFilterMenuCommand = new DelegateCommand<TradeFilterMenu>(OnTradeFilterMenuClick);
            LeftNavItemClickCommand = new DelegateCommand<MainLeftNavItem>(SelectNavItem);
            MainWindowStyleButtonClickCommand = new DelegateCommand<ToggleButton>(SelectMenuButton);
            AddShopCommand = new DelegateCommand(AddShop);
            MemberLeftNavMenuCommand = new DelegateCommand<MemberMenuID>(HandleMemberMenu);
            EditTradeCommand = new DelegateCommand(EditTradeOnPage);
            DeleteHighlightTradeCommand = new DelegateCommand(DeleteHighlightTradeOnPage);
            DeleteCheckedTradeCommand = new DelegateCommand(DeleteCheckedTradeOnPage);
            CheckedTradeCommand = new DelegateCommand<GridViewMenuId>(ApplyGridViewMenu);
            ButtonMenuItemClickCommand = new DelegateCommand<ButtonId>(DispatchButton);
            ReloadCommand = new DelegateCommand(RunPushMerchantIgnoreList);
        }

        public void RefreshTradeFilters()
        {
            // The lookup key is a resource text formatted with the id of the shop currently
            // selected in ShopsBinding, so the filters returned follow that selection.
            var list = ((TradeFilter)tradeFilter).Get((string)FormatText(GetText(143452), GetShopId(GetSelectedShoplistItem(GetShopsBinding(GetMainWindowViewModel())))));
            // A null or empty result leaves the existing navigation entry as it was.
            if (list == null || CountFilters(list) <= 0)
                return;

            // First throws if no entry satisfies HasNoParent, even though the list is non-empty.
            TradeFilterInfo tradeFilterInfo = list.First(HasNoParent);
            // The parentless filter becomes a nav item with the fixed id 500, its group name as
            // caption and the filter itself as tag, which the menu handlers read back through
            // GetNavTag.
            MainLeftNavItem navItem = new MainLeftNavItem();
            SetNavCaption(navItem, GetFilterGroupName(tradeFilterInfo));
            SetNavShowIcon(navItem, true);
            SetNavTag(navItem, tradeFilterInfo);
            SetNavItemId(navItem, 500);
            SetNavDescription(navItem, GetFilterDescription(tradeFilterInfo));
            // BuildNavTree receives the whole list together with this root item.
            BuildNavTree(list, navItem);
            // The item replaces the last NavList entry instead of being added, so the trade-filter
            // group must sit in the final slot; with five entries, index 4 is overwritten on each
            // refresh.
            LeftNav.NavList[CountNavItems(LeftNav.NavList) - 1] = navItem;
        }

        private void OnTradeFilterMenuClick(TradeFilterMenu menu)
        {
            // Without a tree or a selected item, no menu action runs.
            if (LeftNavTree == null || SelectedNavItem == null)
                return;

            switch (menu)
            {
                case TradeFilterMenu.AddChildrenItem:
                    {
                        TradeFilterInfo parentFilter = GetNavTag(SelectedNavItem) as TradeFilterInfo;
                        // The as-cast returns quietly when the selected item's tag is not a trade
                        // filter.
                        if (parentFilter == null)
                            return;
                        // The dialog is modal, so the refresh below runs only after it closes and
                        // then shows any group it added.
                        new AddNewTradeGroup(parentFilter, (LoginInfo)GetSelectedShoplistItem(GetShopsBinding(GetMainWindowViewModel())), AddNewGroupType.Lock).ShowDialog();
                        RefreshTradeFilters();
                        break;
                    }
                case TradeFilterMenu.DeleteItem:
                    {
                        TradeFilterInfo filter = (TradeFilterInfo)GetNavTag(SelectedNavItem);
                        // A filter at level 0 or with parent id 0 is a root group; the user gets a
                        // message and nothing is deleted.
                        if (GetFilterLevel(filter) == 0 || GetFilterParentId(filter) == 0)
                        {
                            ShowMessage(GetText(254670));
                            return;
                        }
                        // Deletion goes ahead only when the user answers Yes; any other answer
                        // returns without changes.
                        if (ShowMessageWithOptions(GetText(254690), GetText(134202), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                            return;
                        // The group is removed by its group id and the tree is then rebuilt from
                        // the store.
                        DeleteTradeFilter(tradeFilter, GetFilterGroupId(filter));
                        RefreshTradeFilters();
                        break;
                    }
                case TradeFilterMenu.CheckTheCondition:
                    {
                        TradeFilterInfo filter = (TradeFilterInfo)GetNavTag(SelectedNavItem);
                        // Conditions can be checked only on a leaf filter; a filter with children
                        // gets a message instead of the dialog.
                        if (IsFilterLeaf(filter))
                            new AddLabelTrade(filter, (LoginInfo)GetSelectedShoplistItem(GetShopsBinding(GetMainWindowViewModel())), true).ShowDialog();
                        else
                            ShowMessage(GetText(254652));
                        break;
                    }
            }
        }

        /// <summary>
        /// Climbs visual parents until it reaches an object whose runtime type is exactly T, so
        /// subclasses of T do not match; if no match is found, the climb ends at the root and the
        /// result is null.
        /// </summary>
        private static DependencyObject FindVisualParent<T>(object child)
        {
            while (child != null && child.GetType() != typeof(T))
            {
                child = VisualTreeHelper.GetParent((DependencyObject)child);
            }

            return (DependencyObject)child;
        }

        /// <summary>
        /// A new collection is built and assigned as a whole on every call, so bindings receive a
        /// new list rather than incremental changes.
        /// </summary>
        public void LoadShops()
        {
            ObservableCollection<LoginInfo> collection = new ObservableCollection<LoginInfo>();
            var loginShop = ((LoginInfoCollection)GetLoginInfoCollection()).List;
            // Entries rejected by IsNotCustomizedShop are dropped, and the rest are ordered by
            // GetShopSortOrder before display.
            foreach (var item in loginShop.Where(IsNotCustomizedShop).OrderBy(GetShopSortOrder).ToList())
            {
                collection.Add(item);
                // IsAdvance becomes true if any listed shop is an advance login, and this method
                // never sets it back to false.
                if (IsAdvanceLogin(item))
                    IsAdvance = true;
            }
            ShopsBinding.ShopList = collection;
        }

        public string SystemTipContent
        {
            get
            {
                return (string)systemTipContent;
            }
            set
            {
                // IsDifferentText decides whether the value changed; the property name passed to
                // the notification comes from resource text.
                if (IsDifferentText(systemTipContent, value))
                {
                    systemTipContent = value;
                    RaisePropertyChangedByName(this, GetText(254792));
                }
            }
        }

        public ObservableCollection<SkinItemViewModel> Skins
        {
            get
            {
                return skins;
            }
            set
            {
                if (skins != value)
                {
                    skins = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(254828));
                }
            }
        }

        public string TotalTradeCountText
        {
            get
            {
                return (string)totalTradeCountText;
            }
            set
            {
                if (IsDifferentText(totalTradeCountText, value))
                {
                    totalTradeCountText = value;
                    RaisePropertyChangedByName(this, GetText(254842));
                }
            }
        }

        /// <summary>
        /// The count and TotalTradeCountText are separate properties, so setting one does not
        /// update the other.
        /// </summary>
        public int TotalTradeCount
        {
            get
            {
                return totalTradeCount;
            }
            set
            {
                if (totalTradeCount != value)
                {
                    totalTradeCount = value;
                    RaisePropertyChangedByName(this, GetText(254884));
                }
            }
        }

        public ShoplistBindingViewModel ShopsBinding
        {
            get
            {
                return (ShoplistBindingViewModel)shopsBinding;
            }
            set
            {
                if (shopsBinding != value)
                {
                    shopsBinding = value;
                    RaisePropertyChangedByName(this, GetText(162874));
                }
            }
        }

        public MainLeftNavViewModel LeftNav
        {
            get
            {
                return (MainLeftNavViewModel)leftNav;
            }
            set
            {
                if (leftNav != value)
                {
                    leftNav = value;
                    RaisePropertyChangedByName(this, GetText(254918));
                }
            }
        }

        public ObservableCollection<PropertyNodeItem> MemberTreeNodes
        {
            get
            {
                return memberTreeNodes;
            }
            set
            {
                if (memberTreeNodes != value)
                {
                    memberTreeNodes = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(254936));
                }
            }
        }

        /// <summary>
        /// OnShopChanged reads this page, so changing it also changes which view model receives
        /// later shop switches.
        /// </summary>
        public Page FramePageView
        {
            get
            {
                return (Page)framePageView;
            }
            set
            {
                if (framePageView != value)
                {
                    framePageView = value;
                    RaisePropertyChangedByName(this, GetText(254970));
                }
            }
        }

        /// <summary>
        /// Like the other setters, assigning the current value again raises no notification.
        /// </summary>
        public Visibility EditMenuVisibility
        {
            get
            {
                return editMenuVisibility;
            }
            set
            {
                if (editMenuVisibility != value)
                {
                    editMenuVisibility = value;
                    RaisePropertyChangedByName(this, GetText(255000));
                }
            }
        }
    }
}
