/*
 * Holds the trade grid's bindable state: the selected trade, the order and operation-log
 * collections, and the filter panel's address text, deletion prompts, checked filter items, area
 * list and per-region and per-settlement-level check flags. Each setter writes a backing field and
 * raises PropertyChanged with the property's name only when the new value differs. Bound views
 * therefore refresh once per real change, and repeated assignments of the same value stay silent.
 * Two collection getters create an empty instance on first read, so they never return null. The
 * other properties return whatever was last assigned, which may be null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using System.Windows.Threading;
using Zenmetra.Models;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.DataAnnotations;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using DevExpress.Xpf.Editors;

namespace App.Trading
{
    internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {
        /// <summary>
        /// 选中的交易对象
        /// </summary>
        public TradeInfo SelectedTrade
        {
            get
            {
                return (TradeInfo)this.selectedTradeValue;
            }
            set
            {
                if (this.selectedTradeValue != value)
                {
                    selectedTradeValue = value;
                    // The name is passed as a string literal, so renaming this property without
                    // changing the string leaves bindings to it stale; the same holds for every
                    // setter in this file.
                    RaisePropertyChanged("SelectedTrade");
                }
            }
        }
        /// <summary>
        /// 交易对象
        /// </summary>
        public ObservableCollection<OrderInfo> OrderList
        {
            get
            {
                return this.orderItems;
            }
            set
            {
                // Collections are compared by reference, so assigning a new collection with the
                // same items still raises OrderList. Adding or removing items in the current
                // collection raises nothing here and depends on ObservableCollection's own change
                // events.
                if (this.orderItems != value)
                {
                    this.orderItems = value;
                    RaisePropertyChanged("OrderList");
                }
            }
        }

        public ObservableCollection<OpLogInfo> OpLogList
        {
            get
            {
                return this.opLogItems;
            }
            set
            {
                // Same reference rule as OrderList: only swapping in a different collection
                // instance notifies the view through OpLogList.
                if (this.opLogItems != value)
                {
                    this.opLogItems = value;
                    RaisePropertyChanged("OpLogList");
                }
            }
        }

        //---------筛选框内容-----------

        /// <summary>
        /// 收货地址
        /// </summary>
        public string ReceiverAddress
        {
            get
            {
                return (string)this.receiverAddress;
            }
            set
            {
                // The cast makes this a value comparison of strings, so assigning equal text held
                // in a different instance raises nothing; null and the empty string still count as
                // different values.
                if ((string)this.receiverAddress != value)
                {
                    this.receiverAddress = value;
                    RaisePropertyChanged("ReceiverAddress");
                }
            }
        }

        /// <summary>
        /// 删除已选的提示文字
        /// </summary>
        public string DeleteHighlightText
        {
            get
            {
                return (string)this.deleteHighlightText;
            }
            set
            {
                // DeleteHighlightText and DeleteCheckedText share a summary but use separate
                // fields and raise separate names, so setting one never notifies bindings on the
                // other.
                if ((string)this.deleteHighlightText != value)
                {
                    this.deleteHighlightText = value;
                    RaisePropertyChanged("DeleteHighlightText");
                }
            }
        }
        /// <summary>
        /// 删除已选的提示文字
        /// </summary>
        public string DeleteCheckedText
        {
            get
            {
                return (string)this.deleteCheckedText;
            }
            set
            {
                if ((string)this.deleteCheckedText != value)
                {
                    this.deleteCheckedText = value;
                    RaisePropertyChanged("DeleteCheckedText");
                }
            }
        }

        /// <summary>
        /// 显示选中的批字
        /// </summary>
        public ObservableCollection<ValueTextItem> CheckedFilterList
        {
            get
            {
                // Creates an empty collection on the first read without raising CheckedFilterList,
                // since the caller already gets the new instance. If the setter is given null, the
                // next read builds a fresh empty collection, so this getter never returns null.
                return this.checkedFilterList ?? (this.checkedFilterList = new ObservableCollection<ValueTextItem>());
            }
            set
            {
                if (this.checkedFilterList != value)
                {
                    this.checkedFilterList = value;
                    RaisePropertyChanged("CheckedFilterList");
                }
            }
        }
        /// <summary>
        /// 选中的ValueTextItems
        /// </summary>
        public List<object> SelectedCheckedFilters
        {
            get
            {
                // Same lazy creation as CheckedFilterList. A List raises no change events, so
                // items added to or removed from it stay invisible to bindings until a different
                // list is assigned through the setter.
                return this.selectedCheckedFilters ?? (this.selectedCheckedFilters = new List<object>());
            }
            set
            {
                if (this.selectedCheckedFilters != value)
                {
                    this.selectedCheckedFilters = value;
                    RaisePropertyChanged("SelectedCheckedFilters");
                }
            }
        }

        public ObservableCollection<CheckBoxData> AreaInfo
        {
            get
            {
                // Unlike CheckedFilterList, this getter creates nothing and returns null until a
                // collection is assigned.
                return this.areaInfo;
            }
            set
            {
                if (this.areaInfo != value)
                {
                    this.areaInfo = value;
                    RaisePropertyChanged("AreaInfo");
                }
            }
        }

        /// <summary>
        /// 按地区选中
        /// </summary>
        public bool AreaFilterIsChecked
        {
            get
            {
                return this.areaFilterChecked;
            }
            set
            {
                // This setter only stores and notifies; nothing here changes or notifies the
                // individual region flags below.
                if (this.areaFilterChecked != value)
                {
                    this.areaFilterChecked = value;
                    RaisePropertyChanged("AreaFilterIsChecked");
                }
            }
        }

        /// <summary>
        /// Each region flag uses the same field, change check and literal-name pattern. The literal
        /// must match the identifier exactly, including its Chinese prefix, or bound check boxes
        /// won't refresh. Nothing in these setters links one flag to another or to
        /// AreaFilterIsChecked.
        /// </summary>
        public bool 江浙沪IsChecked { get { return this.jiangZheHuChecked; } set { if (this.jiangZheHuChecked != value) { this.jiangZheHuChecked = value; RaisePropertyChanged("江浙沪IsChecked"); } } }
        public bool 华东IsChecked { get { return this.eastChinaChecked; } set { if (this.eastChinaChecked != value) { this.eastChinaChecked = value; RaisePropertyChanged("华东IsChecked"); } } }
        public bool 华北IsChecked { get { return this.northChinaChecked; } set { if (this.northChinaChecked != value) { this.northChinaChecked = value; RaisePropertyChanged("华北IsChecked"); } } }
        public bool 华中IsChecked { get { return this.centralChinaChecked; } set { if (this.centralChinaChecked != value) { this.centralChinaChecked = value; RaisePropertyChanged("华中IsChecked"); } } }
        public bool 华南IsChecked { get { return this.southChinaChecked; } set { if (this.southChinaChecked != value) { this.southChinaChecked = value; RaisePropertyChanged("华南IsChecked"); } } }
        public bool 东北IsChecked { get { return this.northeastChinaChecked; } set { if (this.northeastChinaChecked != value) { this.northeastChinaChecked = value; RaisePropertyChanged("东北IsChecked"); } } }
        public bool 西北IsChecked { get { return this.northwestChinaChecked; } set { if (this.northwestChinaChecked != value) { this.northwestChinaChecked = value; RaisePropertyChanged("西北IsChecked"); } } }
        public bool 西南IsChecked { get { return this.southwestChinaChecked; } set { if (this.southwestChinaChecked != value) { this.southwestChinaChecked = value; RaisePropertyChanged("西南IsChecked"); } } }
        public bool 港澳台IsChecked { get { return this.hongKongMacauTaiwanChecked; } set { if (this.hongKongMacauTaiwanChecked != value) { this.hongKongMacauTaiwanChecked = value; RaisePropertyChanged("港澳台IsChecked"); } } }
        /// <summary>
        /// The 县, 乡, 村 and 镇 flags follow the same pattern with their own fields. In these setters
        /// they are independent of each other and of the region flags above.
        /// </summary>
        public bool 县IsChecked { get { return this.countyChecked; } set { if (this.countyChecked != value) { this.countyChecked = value; RaisePropertyChanged("县IsChecked"); } } }
        public bool 乡IsChecked { get { return this.townshipChecked; } set { if (this.townshipChecked != value) { this.townshipChecked = value; RaisePropertyChanged("乡IsChecked"); } } }
        public bool 村IsChecked { get { return this.villageChecked; } set { if (this.villageChecked != value) { this.villageChecked = value; RaisePropertyChanged("村IsChecked"); } } }
        public bool 镇IsChecked { get { return this.townChecked; } set { if (this.townChecked != value) { this.townChecked = value; RaisePropertyChanged("镇IsChecked"); } } }

    }
}
