/*
 * Holds the editable state behind a trade window: the trade being shown, the lists that feed its
 * combo boxes with their selected items, and flags that enable or show parts of the window.
 * Collection properties create an empty collection the first time they are read, so a binding
 * never gets null from them. Every setter first compares the new value with the stored one and
 * raises a property-change notification only when they differ. For object-typed backing fields
 * that comparison is by reference, so assigning a distinct but equal object still notifies. The
 * constructor stores the trade it is given and creates the Prev, Next and OK commands; the Save
 * and Reload commands are left for other code to assign.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Zenmetra.Models;
using DevExpress.Mvvm;
using System.Windows.Markup;
using DevExpress.Mvvm.DataAnnotations;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using System.Collections.ObjectModel;
using Zenmetra.Helper;
using Zenmetra.ViewModels;
using Zenmetra.Common;
using System.Web;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Command;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using System.Printing;
using System.Drawing.Printing;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Security.Cryptography;
namespace App.Orders
{
    partial class TradeFieldAccessors : ZenmetraViewModel
    {
        /// <summary>
        /// Static, so this one instance is shared by every TradeFieldAccessors and created once
        /// when the type initializes.
        /// </summary>
        static readonly Object logger = new Object();
        static readonly Object orderBusiness = new Object();
        static readonly Object orderBll = new Object();
        /// <summary>
        /// Static and not readonly, so assigning it through any one instance changes the value seen
        /// by all of them.
        /// </summary>
        static Object apiSession;
        bool filterOrderTaker = false;
        object orderTakerPrefix;
        object orderTakerSuffix;
        object selectedRegion;
        object tradeListViewModel;
        /// <summary>
        /// Each instance starts with its own empty dictionary.
        /// </summary>
        Dictionary<string, string> imageLookup = new Dictionary<string, string>();
        object changeNotifier;
        /// <summary>
        /// Starts null and is read only through GetCurrentTrade, which treats null as "no trade
        /// yet" and replaces it with a new one.
        /// </summary>
        object currentTrade = null;
        public object tag = null;
        /// <summary>
        /// Backs tradeEntity and is separate from currentTrade; the two refer to the same trade
        /// only if some code assigns both to one instance.
        /// </summary>
        object tradeEntityValue = null;
        bool logisticsInfoEnabled = false;
        object regionBinding;
        /// <summary>
        /// These collections start null and are created empty by their property getters on first
        /// read.
        /// </summary>
        ObservableCollection<ImageComboBoxItem> kdBillStatus = null;
        object kdBillStatusSelectedItem;
        ObservableCollection<ImageComboBoxItem> fhBillStatus = null;
        object fhBillStatusSelectedItem;
        ObservableCollection<CodeNameListItem> md = null;
        object mdSelectedItem;
        ObservableCollection<CodeNameListItem> dlyCompany = null;
        object dlyCompanySelectedItem;
        ObservableCollection<ImageComboBoxItem> fhStatus = null;
        ObservableCollection<ImageComboBoxItem> flags = null;
        object flagsSelectedItem;
        bool tradeDetailEnabled;
        bool orderDetailsEnabled;
        ObservableCollection<OrderInfo> orderList = null;
        /// <summary>
        /// Hidden rather than Collapsed, so WPF keeps the element's layout space while it is
        /// invisible.
        /// </summary>
        Visibility reloadVisibility = Visibility.Hidden;
        object precentValue;
        Visibility precentVisibilityValue = Visibility.Hidden;
        bool prevIsEnabled = false;
        bool nextIsEnabled = false;
        Visibility saveVisibility = Visibility.Hidden;
        /// <summary>
        /// Never returns null: if no trade is stored yet, it creates an empty TradeInfo, stores it,
        /// and returns it.
        /// </summary>
        public TradeInfo GetCurrentTrade()
        {
            object i =currentTrade;
            TradeInfo c;
            if (i == null) 
            {
                TradeInfo d;
                // The new trade is stored in the field as well as returned, so later calls return
                // this same instance instead of creating another.
                currentTrade = d = new TradeInfo();
                i = d;
            }
            c = (TradeInfo)i;
            return c;
        }

        /// <summary>
        /// Null is accepted; the next GetCurrentTrade call then replaces it with a fresh empty
        /// TradeInfo.
        /// </summary>
        public void SetCurrentTrade(TradeInfo c)
        {
            currentTrade = c;
        }

        /// <summary>
        /// A null trade is allowed, because GetCurrentTrade creates an empty one on demand. Only
        /// Prev, Next and OK get commands here, each bound to its Execute handler with the window
        /// as parameter.
        /// </summary>
        public TradeFieldAccessors(TradeInfo trade)
        {
            SetCurrentTrade(trade);
            PrevCommand = new DelegateCommand<Window>(PrevCommandExecute);
            NextCommand = new DelegateCommand<Window>(NextCommandExecute);
            OKCommand = new DelegateCommand<Window>(OKCommandExecute);
        }

        DelegateCommand<Window> prevCommand;
        DelegateCommand<Window> nextCommand;
        DelegateCommand<Window> saveCommand;
        DelegateCommand<Window> reloadCommand;
        DelegateCommand<Window> okCommand;
        public DelegateCommand<Window> PrevCommand
        {
            get { return prevCommand; }
            set { prevCommand = value; }
        }
        public DelegateCommand<Window> NextCommand
        {
            get { return nextCommand; }
            set { nextCommand = value; }
        }

        /// <summary>
        /// Overrides the base view model's SaveCommand. The constructor never assigns it, so it
        /// stays null until set from outside.
        /// </summary>
        public override DelegateCommand<Window> SaveCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }
        public DelegateCommand<Window> ReloadCommand
        {
            get { return reloadCommand; }
            set { reloadCommand = value; }
        }
        public DelegateCommand<Window> OKCommand
        {
            get { return okCommand; }
            set { okCommand = value; }
        }
        /// <summary>
        /// Static, so one filter is shared by all instances, and replacing it affects every window.
        /// </summary>
        static Predicate<OrderInfo> orderFilter;
        /// <summary>
        /// Unlike GetCurrentTrade, the getter creates a new TradeInfo if none is set but raises no
        /// notification for it.
        /// </summary>
        public TradeInfo tradeEntity
        {
            get
            {
                if (tradeEntityValue == null)
                {
                    this.tradeEntityValue = new TradeInfo();
                }
                return (TradeInfo)tradeEntityValue;
            }
            set
            {
                // A reference comparison, since the field is typed object: an equal but distinct
                // TradeInfo still counts as a change and notifies.
                bool eq =tradeEntityValue == value;
                if (!eq)
                {
                    tradeEntityValue =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282434));
                }
            }
        }
        public bool LogisticsInfoIsEnabled
        {
            get {return logisticsInfoEnabled;}
            set
            {
                bool eq =logisticsInfoEnabled ==(value);
                if (!eq)
                {
                    logisticsInfoEnabled =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282460));
                }
            }
        }
        /// <summary>
        /// Returns null until assigned. Unlike the collections, nothing is created on demand.
        /// </summary>
        public RegionBindingViewModel RegionBingding
        {
            get
            {
                return (RegionBindingViewModel)regionBinding;
            }
            set
            {
                if (regionBinding != value)
                {
                    regionBinding =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(228110));
                }
            }
        }
        public ObservableCollection<ImageComboBoxItem> KDBillStatus
        {
            get
            {
                // If the collection is set to null, this getter quietly creates a new empty one on
                // the next read, without raising another notification.
                return kdBillStatus ?? (kdBillStatus = new ObservableCollection<ImageComboBoxItem>());
            }
            set
            {
                if (kdBillStatus != value)
                {
                    kdBillStatus = value;
                    // The collection properties take their notification name from the resource
                    // lookup by numeric key, while the selected-item properties use
                    // ToDisplayValue.
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229396));
                }
            }
        }
        public ImageComboBoxItem KDBillStatusSelectedItem
        {
            get { return (ImageComboBoxItem)kdBillStatusSelectedItem; }
            set
            {
                // Reference comparison, so choosing a different item object with the same content
                // still raises a notification.
                if (kdBillStatusSelectedItem != value)
                {
                    kdBillStatusSelectedItem =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282508));
                }
            }
        }
        public ObservableCollection<ImageComboBoxItem> FHBillStatus
        {
            get
            {
                return fhBillStatus ?? (fhBillStatus = new ObservableCollection<ImageComboBoxItem>());
            }
            set
            {
                if (fhBillStatus != value)
                {
                    fhBillStatus = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229424));
                }
            }
        }
        public ImageComboBoxItem FHBillStatusSelectedItem
        {
            get { return (ImageComboBoxItem)fhBillStatusSelectedItem; }
            set
            {
                bool eq =fhBillStatusSelectedItem == value;
                if (!eq)
                {
                    fhBillStatusSelectedItem =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282560));
                }
            }
        }
        /// <summary>
        /// Same pattern as the other lists: created empty on first read, notify only when a
        /// different instance is assigned.
        /// </summary>
        public ObservableCollection<CodeNameListItem> MD
        {
            get
            {
                return md ?? (md = new ObservableCollection<CodeNameListItem>());
            }
            set
            {
                if (md != value)
                {
                    md = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229472));
                }
            }
        }
        public CodeNameListItem MDSelectedItem
        {
            get { return (CodeNameListItem)mdSelectedItem; }
            set
            {
                if (mdSelectedItem != value)
                {
                    mdSelectedItem =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(229480));
                }
            }
        }
        /// <summary>
        /// A null assignment notifies, and the next read then returns a new empty collection.
        /// </summary>
        public ObservableCollection<CodeNameListItem> DlyCompany
        {
            get
            {
                return dlyCompany ?? (dlyCompany = new ObservableCollection<CodeNameListItem>());
            }
            set
            {
                if (dlyCompany != value)
                {
                    dlyCompany = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(31108));
                }
            }
        }
        public CodeNameListItem DlyCompanySelectedItem
        {
            get { return (CodeNameListItem)dlyCompanySelectedItem; }
            set
            {
                if (dlyCompanySelectedItem != value)
                {
                    dlyCompanySelectedItem =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(229512));
                }
            }
        }
        /// <summary>
        /// Has no SelectedItem property in this class, unlike the other image lists.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> FHStatus
        {
            get
            {
                return fhStatus ?? (fhStatus = new ObservableCollection<ImageComboBoxItem>());
            }
            set
            {
                if (fhStatus != value)
                {
                    fhStatus = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229452));
                }
            }
        }
        /// <summary>
        /// Lazily created, with FlagsSelectedItem holding the current choice.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> Flags
        {
            get
            {
                return flags ?? (flags = new ObservableCollection<ImageComboBoxItem>());
            }
            set
            {
                if (flags != value)
                {
                    flags = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229382));
                }
            }
        }
        public ImageComboBoxItem FlagsSelectedItem
        {
            get { return (ImageComboBoxItem)flagsSelectedItem; }
            set
            {
                if (flagsSelectedItem != value)
                {
                    flagsSelectedItem =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282612));
                }
            }
        }
        /// <summary>
        /// A value comparison on bool, so setting the same value twice raises only one
        /// notification.
        /// </summary>
        public bool TradeDetailIsEnabled
        {
            get {return tradeDetailEnabled;}
            set
            {
                bool eq =tradeDetailEnabled ==(value);
                if (!eq)
                {
                    tradeDetailEnabled =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282650));
                }
            }
        }
        public bool OrderDetailsIsEnabled
        {
            get {return orderDetailsEnabled;}
            set
            {
                bool eq =orderDetailsEnabled ==(value);
                if (!eq)
                {
                    orderDetailsEnabled =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282694));
                }
            }
        }
        /// <summary>
        /// Not created lazily like the other collections: it returns null until assigned, so
        /// anything bound to it must handle null.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderList
        {
            get {return orderList;}
            set
            {
                bool eq =orderList ==(value);
                if (!eq)
                {
                    orderList =value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(162514));
                }
            }
        }
        /// <summary>
        /// Visibility is an enum, so this compares values, and repeating the current state does not
        /// notify.
        /// </summary>
        public Visibility ReloadVisibility
        {
            get { return reloadVisibility; }
            set
            {
                if (reloadVisibility !=(value))
                {
                    reloadVisibility =value;
                    RaisePropertyChangedByName(this, ToDisplayValue(229346));
                }
            }
        }
    }
}
