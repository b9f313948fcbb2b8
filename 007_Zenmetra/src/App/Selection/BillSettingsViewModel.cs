/*
 * Holds the editable state of a delivery bill layout screen: page size and margins, title and
 * content font sizes, line and first-page flags, popup visibility, three checkbox collections, two
 * designer controls and a grid. It also exposes commands that route user actions to handler
 * methods. The constructor must run before anything binds, because it is where the setting and
 * shop are stored, the screen DPI is read and every command is created. Each property setter
 * compares the new value with its backing field and raises a change notification only when they
 * differ, so assigning an equal value again is silent. Handlers invoked by the commands share the
 * same fields that the properties expose.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Stores setting and shop without any null check, so a null argument is accepted and kept
        /// as is.
        /// </summary>
        public BillSettingsViewModel(Zenmetra.Models.DeliveryBillSettingInfo setting, Zenmetra.Models.ShopInfo shop)
        {
            billSetting = setting;
            currentShop = shop;
            // Each view model gets its own ShippingSetting instance, held in
            // shippingSettingService.
            shippingSettingService = new Zenmetra.BLL.ShippingSetting();
            // The DPI is read once here and cached in printScale as a float, so printScale
            // reflects the DPI at the moment the view model was built.
            printScale = MetricsHost.DeviceCapsReader.GetScreenDpi();
            // A DevExpress DelegateCommand built from only an execute delegate reports CanExecute
            // as true, so these commands are always enabled. The string parameter comes from the
            // binding's CommandParameter and reaches the handler unchanged.
            OpenPopupCommand = new DelegateCommand<string>(BrowseForLabelImage);
            ShowGridCommand = new DelegateCommand(ApplyGridVisibility);
            SaveItemsCommand = new DelegateCommand<string>(ProcessSelection);
            CloseItemsCommand = new DelegateCommand<string>(ClosePopups);
            // The CheckEdit control itself is the command parameter, so UpdateProductFlags
            // receives the UI element rather than a data item.
            ProductItemCheckedCommand = new DelegateCommand<CheckEdit>(UpdateProductFlags);
            // popupCommand has no property setter, so it is assigned through SetPopupCommand, and
            // GetPopupCommand hands the same instance to callers.
            SetPopupCommand(new DelegateCommand<string>(HandlePopupAction));
        }

        public DelegateCommand<string> OpenPopupCommand
        {
            // NoInlining stops the JIT from inlining this accessor and has no effect on what is
            // returned or stored. The same holds for every accessor below.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return openPopupCommand;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                openPopupCommand = value;
            }
        }

        public DelegateCommand ShowGridCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return showGridCommand;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                showGridCommand = value;
            }
        }

        public DelegateCommand<string> SaveItemsCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return saveItemsCommand;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                saveItemsCommand = value;
            }
        }

        public DelegateCommand<string> CloseItemsCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return closeItemsCommand;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                closeItemsCommand = value;
            }
        }

        public DelegateCommand<CheckEdit> ProductItemCheckedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return productItemCheckedCommand;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                productItemCheckedCommand = value;
            }
        }

        /// <summary>
        /// Returns whatever SetPopupCommand last stored, which the constructor points at
        /// HandlePopupAction. Until that final constructor step runs, it returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public DelegateCommand<string> GetPopupCommand()
        {
            return popupCommand;
        }

        /// <summary>
        /// Replaces the command without raising a change notification, so a binding that already
        /// read GetPopupCommand keeps the old instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetPopupCommand(DelegateCommand<string> command)
        {
            popupCommand = command;
        }

        /// <summary>
        /// XmlUrl is kept in xmlUrl, while TitleSize uses titleSizeText. The two fields
        /// are separate, so setting one never notifies the other.
        /// </summary>
        public string XmlUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The cast needs xmlUrl to hold a string or null. The setter below only
                // stores strings, and any other write to the field must do the same, or this
                // getter throws InvalidCastException.
                return (string)xmlUrl;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The field is replaced and a notification raised only when StringNotEquals
                // returns true for the stored value and the new one. Otherwise the set does
                // nothing.
                if (StringNotEquals(xmlUrl, value))
                {
                    xmlUrl = value;
                    // The property name is fetched by numeric key on every change rather than held
                    // as a literal. The key must yield the name that bindings listen on, or they
                    // will not refresh.
                    RaisePropertyChangedByName(this, LookupString(275350));
                }
            }
        }

        public ObservableCollection<CheckBoxData> RecInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return recInfoItems;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Because ObservableCollection does not overload !=, this is a reference check.
                // Assigning a new collection with the same items notifies. Adding or removing
                // items in the current collection never passes through this setter and is reported
                // only by the collection's own CollectionChanged.
                if (recInfoItems != value)
                {
                    recInfoItems = value;
                    // These three collection properties notify through RaisePropertyChanged, with
                    // a name from Resources2.ResourceLookup.GetString2. The other properties use
                    // RaisePropertyChangedByName with LookupString instead.
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(275366));
                }
            }
        }

        public ObservableCollection<CheckBoxData> SendInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return sendInfoItems;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (sendInfoItems != value)
                {
                    sendInfoItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(275384));
                }
            }
        }

        public ObservableCollection<CheckBoxData> ProductInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return productInfoItems;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (productInfoItems != value)
                {
                    productInfoItems = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(275404));
                }
            }
        }

        public DesignerControl DesignerHeader
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // designerHeaderControl is typed object, so the getter casts. A null field yields
                // null, while a field holding any type other than DesignerControl throws
                // InvalidCastException.
                return (DesignerControl)designerHeaderControl;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // This compares an object field with a DesignerControl, so it is a reference
                // check. Setting the same control instance twice raises one notification.
                if (designerHeaderControl != value)
                {
                    designerHeaderControl = value;
                    RaisePropertyChangedByName(this, LookupString(275430));
                }
            }
        }

        public DesignerControl DesignerFooter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (DesignerControl)designerFooterControl;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (designerFooterControl != value)
                {
                    designerFooterControl = value;
                    RaisePropertyChangedByName(this, LookupString(275462));
                }
            }
        }

        public GridControl GcContent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // gcContent is typed object, so the getter casts it back to GridControl. A null
                // field returns null rather than throwing.
                return (GridControl)gcContent;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (gcContent != value)
                {
                    gcContent = value;
                    RaisePropertyChangedByName(this, LookupString(275494));
                }
            }
        }

        public double Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return widthValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Doubles compare by value, so 0.0 and -0.0 count as equal and raise no
                // notification. NaN never equals itself, so assigning NaN notifies on every set,
                // even when the field already holds NaN.
                if (widthValue != value)
                {
                    widthValue = value;
                    RaisePropertyChangedByName(this, LookupString(61798));
                }
            }
        }

        public double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return heightValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (heightValue != value)
                {
                    heightValue = value;
                    RaisePropertyChangedByName(this, LookupString(29146));
                }
            }
        }

        public double LRMargin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return lrMarginValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (lrMarginValue != value)
                {
                    lrMarginValue = value;
                    RaisePropertyChangedByName(this, LookupString(275516));
                }
            }
        }

        public double UDMargin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return udMarginValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (udMarginValue != value)
                {
                    udMarginValue = value;
                    RaisePropertyChangedByName(this, LookupString(275536));
                }
            }
        }

        public string TitleSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // titleSizeText is written only by this setter with strings. A direct write of
                // another type to the field would make this cast throw.
                return (string)titleSizeText;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A notification is raised only when StringNotEquals returns true for
                // titleSizeText and the incoming value.
                if (StringNotEquals(titleSizeText, value))
                {
                    titleSizeText = value;
                    RaisePropertyChangedByName(this, LookupString(275556));
                }
            }
        }

        public bool IsTitleLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isTitleLine;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A bool flag notifies only when it actually flips. For example, setting
                // IsTitleLine to true twice from false raises one notification.
                if (isTitleLine != value)
                {
                    isTitleLine = value;
                    RaisePropertyChangedByName(this, LookupString(275578));
                }
            }
        }

        public string ContentFontSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same rule as TitleSize: contentFontSizeText must hold only strings or null.
                return (string)contentFontSizeText;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (StringNotEquals(contentFontSizeText, value))
                {
                    contentFontSizeText = value;
                    // contentFontSizeText is assigned only after the comparison above, so a
                    // rejected equal value leaves both the field and bindings untouched.
                    RaisePropertyChangedByName(this, LookupString(275604));
                }
            }
        }

        public bool IsContentLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isContentLine;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (isContentLine != value)
                {
                    isContentLine = value;
                    RaisePropertyChangedByName(this, LookupString(275638));
                }
            }
        }

        public bool IsPageOne
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isPageOne;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (isPageOne != value)
                {
                    isPageOne = value;
                    RaisePropertyChangedByName(this, LookupString(275668));
                }
            }
        }

        public bool HeaderPopupIsOpen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return headerPopupIsOpen;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (headerPopupIsOpen != value)
                {
                    headerPopupIsOpen = value;
                    // Code that opens or closes the header popup must go through this setter.
                    // Writing headerPopupIsOpen directly raises no notification, and bindings keep
                    // showing the old state.
                    RaisePropertyChangedByName(this, LookupString(275690));
                }
            }
        }

        private object pageState;
        /// <summary>
        /// Screen DPI captured by the constructor from MetricsHost.DeviceCapsReader.GetScreenDpi.
        /// </summary>
        private float printScale;
        private static readonly object cachedResource;
        /// <summary>
        /// These fields are typed object although the constructor receives DeliveryBillSettingInfo
        /// and ShopInfo. Any code reading them needs a cast back to those types.
        /// </summary>
        private object billSetting;
        private object currentShop;
        private object shopDataPath;
        /// <summary>
        /// Holds the ShippingSetting instance created in the constructor, typed as object.
        /// </summary>
        private object shippingSettingService;
        private object xmlUrl;
        /// <summary>
        /// Backing lists for RecInfo, SendInfo and ProductInfo. The constructor does not assign
        /// them, so they are null and bindings see no items until a setter runs.
        /// </summary>
        private ObservableCollection<CheckBoxData> recInfoItems, sendInfoItems, productInfoItems;
        /// <summary>
        /// Typed object and cast on read by DesignerHeader and DesignerFooter. A direct write of
        /// anything other than a DesignerControl or null makes those getters throw
        /// InvalidCastException.
        /// </summary>
        private object designerHeaderControl, designerFooterControl;
        private object gcContent;
        private double widthValue, heightValue, lrMarginValue, udMarginValue;
        private object titleSizeText;
        private bool isTitleLine;
        private object contentFontSizeText;
        /// <summary>
        /// All of these start false. For the flags that have a property, a direct write to the
        /// field skips the change notification that the property's setter would raise.
        /// </summary>
        private bool isContentLine, isPageOne, headerPopupIsOpen, contentPopupOpen, footerPopupOpen, isShowGrid;
        private DelegateCommand<string> openPopupCommand;
        private DelegateCommand showGridCommand;
        private DelegateCommand<string> saveItemsCommand;
        private DelegateCommand<string> closeItemsCommand;
        private DelegateCommand<CheckEdit> productItemCheckedCommand;
        private DelegateCommand<string> popupCommand;
        private string footerCaption;
        /// <summary>
        /// Static predicate fields over PrintItem, shared by every instance of the view model. They
        /// hold null until something assigns them.
        /// </summary>
        private static Func<PrintItem, bool> anyLabelFilter;
        private static Func<PrintItem, bool> checkedItemFilter;
    }
}
