/*
 * Exposes the filter state of a trade list view model as bindable properties: region and
 * settlement-level check flags, an invert-selection flag, two string filter lists, a buy-times
 * flag, a use-times type index, several image combo box item collections and two selected string
 * values. Every setter follows one pattern: it compares the incoming value with its backing field,
 * and only if they differ does it store the value and raise a change notification. That
 * notification's name is never written as a literal; it is fetched by numeric key, either through
 * GetResourceText with RaisePropertyChangedByName or through Resources2.ResourceLookup.GetString2
 * with RaisePropertyChanged.
 */
using System.Collections.Generic;
using DevExpress.Mvvm;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System.Collections.ObjectModel;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using ReportExport;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        /// <summary>
        /// Backed by eastChinaChecked. Assigning the value it already holds returns without
        /// notifying, so a binding that writes the same value back cannot start a notification
        /// loop.
        /// </summary>
        public bool 华东IsChecked
        {
            get => eastChinaChecked;
            set
            {
                bool unchanged = eastChinaChecked == value;
                if (!unchanged)
                {
                    eastChinaChecked = value;
                    // The field is written before the notification is raised, so any listener that
                    // reads the property during the notification sees the new value.
                    RaisePropertyChangedByName(this, GetResourceText(245812));
                }
            }
        }
        public bool 华北IsChecked
        {
            get => northChinaChecked;
            set
            {
                bool unchanged = northChinaChecked == value;
                if (!unchanged)
                {
                    northChinaChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245838));
                }
            }
        }
        public bool 华中IsChecked
        {
            get => centralChinaChecked;
            set
            {
                bool unchanged = centralChinaChecked == value;
                if (!unchanged)
                {
                    centralChinaChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245864));
                }
            }
        }
        public bool 华南IsChecked
        {
            get => southChinaChecked;
            set
            {
                bool unchanged = southChinaChecked == value;
                if (!unchanged)
                {
                    southChinaChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245890));
                }
            }
        }
        public bool 东北IsChecked
        {
            get => northeastChecked;
            set
            {
                bool unchanged = northeastChecked == value;
                if (!unchanged)
                {
                    northeastChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245916));
                }
            }
        }
        public bool 西北IsChecked
        {
            get => northwestChecked;
            set
            {
                bool unchanged = northwestChecked == value;
                if (!unchanged)
                {
                    northwestChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245942));
                }
            }
        }
        public bool 西南IsChecked
        {
            get => southwestChecked;
            set
            {
                bool unchanged = southwestChecked == value;
                if (!unchanged)
                {
                    southwestChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245968));
                }
            }
        }
        /// <summary>
        /// Backed by hongKongMacauTaiwanChecked, with the same equality guard as the other region
        /// flags; setting true twice raises only one notification.
        /// </summary>
        public bool 港澳台IsChecked
        {
            get => hongKongMacauTaiwanChecked;
            set
            {
                bool unchanged = hongKongMacauTaiwanChecked == value;
                if (!unchanged)
                {
                    hongKongMacauTaiwanChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(245994));
                }
            }
        }
        /// <summary>
        /// This flag and the three that follow are backed by countyChecked, townshipChecked,
        /// villageChecked and townChecked, and use the same guarded store-then-notify setter as the
        /// region flags.
        /// </summary>
        public bool 县IsChecked
        {
            get => countyChecked;
            set
            {
                bool unchanged = countyChecked == value;
                if (!unchanged)
                {
                    countyChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(246022));
                }
            }
        }
        public bool 乡IsChecked
        {
            get => townshipChecked;
            set
            {
                bool unchanged = townshipChecked == value;
                if (!unchanged)
                {
                    townshipChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(246046));
                }
            }
        }
        public bool 村IsChecked
        {
            get => villageChecked;
            set
            {
                bool unchanged = villageChecked == value;
                if (!unchanged)
                {
                    villageChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(246070));
                }
            }
        }
        public bool 镇IsChecked
        {
            get => townChecked;
            set
            {
                bool unchanged = townChecked == value;
                if (!unchanged)
                {
                    townChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(246094));
                }
            }
        }
        /// <summary>
        /// Backed by invertSelectionChecked. Like every setter here, it stores and announces the
        /// flag and does nothing else, so applying the inversion is up to whatever reads this
        /// property.
        /// </summary>
        public bool 反选IsChecked
        {
            get => invertSelectionChecked;
            set
            {
                bool unchanged = invertSelectionChecked == value;
                if (!unchanged)
                {
                    invertSelectionChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(246118));
                }
            }
        }
        /// <summary>
        /// The getter never returns null: on first read, or after null was assigned, it creates an
        /// empty list, stores it in the field and returns it. Later reads return that same
        /// instance.
        /// </summary>
        public List<string> SelectedStateNameFilters
        {
            get => selectedStateNameFilterList ?? (selectedStateNameFilterList = new System.Collections.Generic.List<string>());
            set
            {
                // This is a reference comparison, so adding or removing entries in the current
                // list raises no notification. Only assigning a different list instance does. For
                // example, assigning the list that was just read is a no-op.
                bool unchanged = selectedStateNameFilterList == value;
                if (!unchanged)
                {
                    selectedStateNameFilterList = value;
                    // The notification name comes from Resources2.ResourceLookup.GetString2 and
                    // goes through RaisePropertyChanged, not through the GetResourceText and
                    // RaisePropertyChangedByName pair the bool flags use.
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(246144));
                }
            }
        }
        /// <summary>
        /// Same lazy creation and reference-equality rules as SelectedStateNameFilters, backed by
        /// selectedXianXiangCunFilterList.
        /// </summary>
        public List<string> SelectedXianXiangCunFilters
        {
            get => selectedXianXiangCunFilterList ?? (selectedXianXiangCunFilterList = new System.Collections.Generic.List<string>());
            set
            {
                bool unchanged = selectedXianXiangCunFilterList == value;
                if (!unchanged)
                {
                    selectedXianXiangCunFilterList = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(246196));
                }
            }
        }
        /// <summary>
        /// Backed by buyTimesFilterChecked, with the same guarded setter as the region flags.
        /// </summary>
        public bool BuyTimesFilterIsChecked
        {
            get => buyTimesFilterChecked;
            set
            {
                bool unchanged = buyTimesFilterChecked == value;
                if (!unchanged)
                {
                    buyTimesFilterChecked = value;
                    RaisePropertyChangedByName(this, GetResourceText(262850));
                }
            }
        }
        /// <summary>
        /// Any int is accepted as is; the setter has no range check, so for example -1 is stored
        /// and announced like any other index.
        /// </summary>
        public int UseTimesTypeSelectedIndex
        {
            get => useTimesTypeSelectedIndex;
            set
            {
                // Value comparison on the int: setting 2 while the index is already 2 raises
                // nothing.
                bool unchanged = useTimesTypeSelectedIndex == value;
                if (!unchanged)
                {
                    useTimesTypeSelectedIndex = value;
                    RaisePropertyChangedByName(this, GetResourceText(262900));
                }
            }
        }
        /// <summary>
        /// Unlike the two filter lists, this getter does not create a collection on demand, so it
        /// returns whatever colorItems holds, including null if nothing was assigned. Item changes
        /// inside the ObservableCollection do not pass through this setter; only replacing the
        /// whole collection instance notifies.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> ColorInfo
        {
            get => colorItems;
            set
            {
                // Reference comparison: assigning the same collection instance again is ignored
                // even if its contents have changed.
                bool unchanged = colorItems == value;
                if (!unchanged)
                {
                    colorItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(246254));
                }
            }
        }
        /// <summary>
        /// FlagInfo, DlyInfo, ShipInfo and ShipStatuInfo follow the ColorInfo pattern: no lazy
        /// creation, a reference-equality guard, and a notification named by a resource key through
        /// GetString2.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> FlagInfo
        {
            get => flagItems;
            set
            {
                bool unchanged = flagItems == value;
                if (!unchanged)
                {
                    flagItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(141404));
                }
            }
        }
        public ObservableCollection<ImageComboBoxItem> DlyInfo
        {
            get => dlyItems;
            set
            {
                bool unchanged = dlyItems == value;
                if (!unchanged)
                {
                    dlyItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(262956));
                }
            }
        }
        public ObservableCollection<ImageComboBoxItem> ShipInfo
        {
            get => shipItems;
            set
            {
                bool unchanged = shipItems == value;
                if (!unchanged)
                {
                    shipItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(262974));
                }
            }
        }
        public ObservableCollection<ImageComboBoxItem> ShipStatuInfo
        {
            get => shipStatuItems;
            set
            {
                bool unchanged = shipStatuItems == value;
                if (!unchanged)
                {
                    shipStatuItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(262994));
                }
            }
        }
        /// <summary>
        /// The getter casts the backing field to string on every read, so a stored value of another
        /// type would throw InvalidCastException there rather than when it was assigned.
        /// </summary>
        public string SelectedColor
        {
            get => (string)selectedColor;
            set
            {
                // Whether a change counts is decided entirely by StringNotEquals. Only when it
                // reports that the stored and incoming values differ is the value stored and the
                // notification raised.
                bool unchanged = !StringNotEquals(selectedColor, value);
                if (!unchanged)
                {
                    selectedColor = value;
                    RaisePropertyChangedByName(this, GetResourceText(246276));
                }
            }
        }
        /// <summary>
        /// Backed by selectedSellerFlagValue, with the same cast-on-read getter and StringNotEquals
        /// guard as SelectedColor.
        /// </summary>
        public string SelectedSellerFlag
        {
            get => (string)selectedSellerFlagValue;
            set
            {
                bool unchanged = !StringNotEquals(selectedSellerFlagValue, value);
                if (!unchanged)
                {
                    selectedSellerFlagValue = value;
                    RaisePropertyChangedByName(this, GetResourceText(246306));
                }
            }
        }
    }
}
