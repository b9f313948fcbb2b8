/*
 * Holds the bindable state of the trade list view model: popup open flags, check box states,
 * button visibilities and the edit-trade header. It also starts a trade-list refresh once a shop
 * and a left navigation item are both selected. Each property keeps its value in a backing field
 * declared in another part of the class. Each calls RaisePropertyChanged with its own name only
 * when the new value differs, so bound controls learn of real changes and repeated assignments
 * stay silent. CheckLoginInfo reads the main view model's selected shop and navigation item and
 * returns early if either is missing. Otherwise it hands a new RefreshTradeList task to StartTask
 * and logs any exception that reaches it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    /// <summary>
    /// 发货
    /// </summary>
    internal partial class TradeListViewModel
    {
        /// <summary>
        /// The setter compares Visibility enum values, so setting Collapsed when it is already
        /// Collapsed raises nothing. The same guard-then-notify pattern repeats in every property
        /// below, and the string passed to RaisePropertyChanged must match the property name
        /// exactly or bindings will not refresh.
        /// </summary>
        public Visibility DeliveryResendVisibility
        {
            get
            {
                return deliveryResendVisibility;
            }
            set
            {
                if (deliveryResendVisibility != value)
                {
                    deliveryResendVisibility = value;
                    RaisePropertyChanged("DeliveryResendVisibility");
                }
            }
        }

        public Visibility PrintVisibility
        {
            get
            {
                return printVisibility;
            }
            set
            {
                if (printVisibility != value)
                {
                    printVisibility = value;
                    RaisePropertyChanged("PrintVisibility");
                }
            }
        }

        public Visibility SmartwlAssistantVisibility
        {
            get
            {
                return smartwlAssistantVisibility;
            }
            set
            {
                if (smartwlAssistantVisibility != value)
                {
                    smartwlAssistantVisibility = value;
                    RaisePropertyChanged("SmartwlAssistantVisibility");
                }
            }
        }

        public Visibility LogisticDetectVisibility
        {
            get
            {
                return logisticDetectVisibility;
            }
            set
            {
                if (logisticDetectVisibility != value)
                {
                    logisticDetectVisibility = value;
                    RaisePropertyChanged("LogisticDetectVisibility");
                }
            }
        }

        public Visibility ThinkNoVisibility
        {
            get
            {
                return thinkNoVisibility;
            }
            set
            {
                if (thinkNoVisibility != value)
                {
                    thinkNoVisibility = value;
                    RaisePropertyChanged("ThinkNoVisibility");
                }
            }
        }

        /// <summary>
        /// These are the open flags of the filter popups. A binding that writes back the same
        /// state, such as false over false when a popup closes, triggers no notification.
        /// </summary>
        public bool AreaFilterIsOpen
        {
            get
            {
                return areaFilterIsOpen;
            }
            set
            {
                if (areaFilterIsOpen != value)
                {
                    areaFilterIsOpen = value;
                    RaisePropertyChanged("AreaFilterIsOpen");
                }
            }
        }

        public bool TradeFilterIsOpen
        {
            get
            {
                return tradeFilterIsOpen;
            }
            set
            {
                if (tradeFilterIsOpen != value)
                {
                    tradeFilterIsOpen = value;
                    RaisePropertyChanged("TradeFilterIsOpen");
                }
            }
        }

        public bool BuyTimesFilterIsOpen
        {
            get
            {
                return buyTimesFilterIsOpen;
            }
            set
            {
                if (buyTimesFilterIsOpen != value)
                {
                    buyTimesFilterIsOpen = value;
                    RaisePropertyChanged("BuyTimesFilterIsOpen");
                }
            }
        }

        public Visibility AllPaidTradeVisibility
        {
            get
            {
                return allPaidTradeVisibility;
            }
            set
            {
                if (allPaidTradeVisibility != value)
                {
                    allPaidTradeVisibility = value;
                    RaisePropertyChanged("AllPaidTradeVisibility");
                }
            }
        }

        /// <summary>
        /// The nullable bool lets a check box show a third state. The lifted != treats null and
        /// false as different, so a change from null to false notifies while null to null does not.
        /// </summary>
        public bool? AllPaidTradeChecked
        {
            get
            {
                return allPaidTradeChecked;
            }
            set
            {
                if (value != allPaidTradeChecked)
                {
                    allPaidTradeChecked = value;
                    RaisePropertyChanged("AllPaidTradeChecked");
                }
            }
        }
        /// <summary>
        /// The property reads and writes the field deletedCheckState, whose name differs from the
        /// property's. A rename of the property must keep the string "IsDeletedChecked" in step
        /// with it.
        /// </summary>
        public bool? IsDeletedChecked
        {
            get
            {
                return deletedCheckState;
            }
            set
            {
                if (value != deletedCheckState)
                {
                    deletedCheckState = value;
                    RaisePropertyChanged("IsDeletedChecked");
                }
            }
        }

        public Visibility CompletelyRemoveVisibility
        {
            get
            {
                return completelyRemoveVisibility;
            }
            set
            {
                if (completelyRemoveVisibility != value)
                {
                    completelyRemoveVisibility = value;
                    RaisePropertyChanged("CompletelyRemoveVisibility");
                }
            }
        }

        public Visibility BtnChooseDateVisibility
        {
            get
            {
                return btnChooseDateVisibility;
            }
            set
            {
                if (btnChooseDateVisibility != value)
                {
                    btnChooseDateVisibility = value;
                    RaisePropertyChanged("BtnChooseDateVisibility");
                }
            }
        }

        public bool ChooseDateIsOpen
        {
            get
            {
                return chooseDateIsOpen;
            }
            set
            {
                if (chooseDateIsOpen != value)
                {
                    chooseDateIsOpen = value;
                    RaisePropertyChanged("ChooseDateIsOpen");
                }
            }
        }

        /// <summary>
        /// There is no range check here, so any int, including -1 or a value past the end of the
        /// list, is stored and announced.
        /// </summary>
        public int ChooseDateSelectedIndex
        {
            get
            {
                return chooseDateSelectedIndex;
            }
            set
            {
                if (chooseDateSelectedIndex != value)
                {
                    chooseDateSelectedIndex = value;
                    RaisePropertyChanged("ChooseDateSelectedIndex");
                }
            }
        }

        public bool ClearDlyBillNoIsEnabled
        {
            get
            {
                return clearDlyBillNoIsEnabled;
            }
            set
            {
                if (clearDlyBillNoIsEnabled != value)
                {
                    clearDlyBillNoIsEnabled = value;
                    RaisePropertyChanged("ClearDlyBillNoIsEnabled");
                }
            }
        }

        public Visibility DropDlyBillNoVisibility
        {
            get
            {
                return dropDlyBillNoVisibility;
            }
            set
            {
                if (dropDlyBillNoVisibility != value)
                {
                    dropDlyBillNoVisibility = value;
                    RaisePropertyChanged("DropDlyBillNoVisibility");
                }
            }
        }

        public Visibility ImportDlyBillNoVisibility
        {
            get
            {
                return importDlyBillNoVisibility;
            }
            set
            {
                if (importDlyBillNoVisibility != value)
                {
                    importDlyBillNoVisibility = value;
                    RaisePropertyChanged("ImportDlyBillNoVisibility");
                }
            }
        }

        /// <summary>
        /// The backing field is cast to string both when read and when compared. String inequality
        /// compares content, so assigning an equal but separate string instance raises no change.
        /// </summary>
        public string EditTradeHeader
        {
            get
            {
                return (string)editTradeHeaderValue;
            }
            set
            {
                if ((string)editTradeHeaderValue != value)
                {
                    editTradeHeaderValue = value;
                    RaisePropertyChanged("EditTradeHeader");
                }
            }
        }


        /// <summary>
        /// Refreshes the trade list only when both a selected shop from the shops binding and a
        /// selected left navigation item exist. In every other case it returns without doing
        /// anything.
        /// </summary>
        internal void CheckLoginInfo()
        {
            // The shop lookup chains through the main view model's shops binding, and the result
            // is cast to LoginInfo before the null check on the next line.
            LoginInfo current = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            bool isLogin = current != null && GetSelectedLeftNavItem(GetMainViewModel()) != null;
            if (!isLogin)
            {
                return;
            }
            try
            {
                // The Task is built around RefreshTradeList without being started here and is
                // handed to StartTask.
                StartTask(new Task(RefreshTradeList));

            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the try are logged with the class's logger under the
                // label ArrangeIntialize and are not rethrown, so they never reach the caller of
                // CheckLoginInfo.
                LogError(logger, "ArrangeIntialize", ex);
            }
        }
    }
}
