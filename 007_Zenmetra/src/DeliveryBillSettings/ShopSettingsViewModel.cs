/*
 * Edits delivery bill print settings one shop at a time. The two page margins and the auto-wrap
 * switch are kept as global configuration values, while the item-column flags, the memo flag
 * choice and the memo filter text are kept per shop. The constructor wires the commands and loads
 * the shop list once, and LoadFlags must then be called to fill the flag choices and pull the
 * stored values onto the screen. ApplyShopSettings copies a shop's stored values into the bound
 * properties, whether the shop comes from the main window, the shop list or the copy popup.
 * SaveCommandExecute writes per-shop values against ShoplistBinding's selected shop, so values
 * loaded from another shop in the popup are saved under that shop.
 */
using System;
using System.Collections.ObjectModel;
using App.Dashboard;
using ComboBoxSources;
using ConfigAccess;
using DevExpress.Mvvm;
using ObjectConversion;
using Zenmetra;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace DeliveryBillSettings {
    /// <summary>
    /// Saving and whether it is allowed come from the ZenmetraViewModel base, which this class
    /// customises through the two overrides at the end.
    /// </summary>
    internal class ShopSettingsViewModel:ZenmetraViewModel {
        /// <summary>
        /// Every command is created here before any data is loaded. The shop list is read once from
        /// LoginSupport.ShopLoader and is not refreshed while this view model lives.
        /// </summary>
        public ShopSettingsViewModel() {
            DlyTemplateMCommand = new DelegateCommand(OpenTemplateManager);
            CopyDlySettingCommand = new DelegateCommand(ToggleShopPopup);
            ShopChangedCommand = new DelegateCommand(ShopChanged);
            // This handler runs SelectShop and is stored through the setter into a plain field,
            // while SaveShopPopupCommand below runs SaveShopPopup instead.
            SetSaveShopPopupCommandValue(new DelegateCommand<SelectShopControl>(SelectShop));
            CloseShopPopupCommand = new DelegateCommand(CloseShopPopup);
            SaveShopPopupCommand = new DelegateCommand<SelectShopControl>(SaveShopPopup);
            FilterWordsCommand = new DelegateCommand(ToggleFilterWordsPopup);
            SaveFilterWordsCommand = new DelegateCommand(SaveFilterWords);
            CloseFilterWordsCommand = new DelegateCommand(CloseFilterWords);
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List) };
        }

    /// <summary>
    /// Must be called after construction, because until then FlagInfo is null and no stored setting
    /// has been read.
    /// </summary>
    public void LoadFlags() {
        FlagInfo = ItemSourceFactory.FlagItems();
        // The blank first item has the value 900, the same default ApplyShopSettings passes for
        // MemoUI, so a shop without a usable stored value shows the blank choice.
        FlagInfo.Insert(0, new ImageComboBoxItem("", 900, ""));
        // Runs after FlagInfo is filled, so the loaded SelectedFlag has an item to match.
        LoadShopSettings();
    }

        public DelegateCommand DlyTemplateMCommand { get; set; }

        public DelegateCommand CopyDlySettingCommand { get; set; }

        public DelegateCommand ShopChangedCommand { get; set; }
       
        public DelegateCommand<SelectShopControl> GetSaveShopPopupCommandValue() => saveShopPopupCommandValue; 
       

        public void SetSaveShopPopupCommandValue(DelegateCommand<SelectShopControl> c)
        {
            saveShopPopupCommandValue = c;
        }
        private DelegateCommand<SelectShopControl> saveShopPopupCommandValue;

        public DelegateCommand CloseShopPopupCommand { get; set; }

        public DelegateCommand<SelectShopControl> SaveShopPopupCommand { get; set; }

        public DelegateCommand FilterWordsCommand { get; set; }

        public DelegateCommand SaveFilterWordsCommand { get; set; }

        public DelegateCommand CloseFilterWordsCommand { get; set; }

        public ShoplistBindingViewModel ShoplistBinding { get => shoplistBinding as ShoplistBindingViewModel; set { if (shoplistBinding != value) { shoplistBinding = value; RaisePropertyChanged("ShoplistBinding"); } } }

        public ObservableCollection<ImageComboBoxItem> FlagInfo { get => flagInfo; set { if (flagInfo != value) { flagInfo = value; RaisePropertyChanged("FlagInfo"); } } }

        public int SelectedFlag { get => selectedFlag; set { if (selectedFlag != value) { selectedFlag = value; RaisePropertyChanged("SelectedFlag"); } } }

        public ShopInfo SelectedShop { get => selectedShop as ShopInfo; set { if (selectedShop != value) { selectedShop = value; RaisePropertyChanged("SelectedShop"); } } }
        /// <summary>
        /// The comparison casts the field to string, so null and empty text count as different
        /// values here.
        /// </summary>
        public string MemoFiltering { get => memoFiltering as string; set { if ((string)memoFiltering != value) { memoFiltering = value; RaisePropertyChanged("MemoFiltering"); } } }

        /// <summary>
        /// Both margins are global rather than per shop, and only LoadShopSettings reads them, so
        /// changing shops does not reload them.
        /// </summary>
        public double LRMargin { get => lrMargin; set { if (lrMargin != value) { lrMargin = value; RaisePropertyChanged("LRMargin"); } } }
        public double UDMargin { get => udMargin; set { if (udMargin != value) { udMargin = value; RaisePropertyChanged("UDMargin"); } } }

        public bool IsItemCode { get => isItemCode; set { if (isItemCode != value) { isItemCode = value; RaisePropertyChanged("IsItemCode"); } } }

        public bool IsGPBn { get => isGPBn; set { if (isGPBn != value) { isGPBn = value; RaisePropertyChanged("IsGPBn"); } } }
        public bool IsGPName { get => isGPName; set { if (isGPName != value) { isGPName = value; RaisePropertyChanged("IsGPName"); } } }
        public bool IsGPNums { get => isGPNums; set { if (isGPNums != value) { isGPNums = value; RaisePropertyChanged("IsGPNums"); } } }
        public bool IsGPProps { get => isGPProps; set { if (isGPProps != value) { isGPProps = value; RaisePropertyChanged("IsGPProps"); } } }
        public bool IsGPMemo { get => isGPMemo; set { if (isGPMemo != value) { isGPMemo = value; RaisePropertyChanged("IsGPMemo"); } } }

        public bool IsAutoNewline { get => isAutoNewline; set { if (isAutoNewline != value) { isAutoNewline = value; RaisePropertyChanged("IsAutoNewline"); } } }

        public bool IsMemoPrintNo { get => isMemoPrintNo; set { if (isMemoPrintNo != value) { isMemoPrintNo = value; RaisePropertyChanged("IsMemoPrintNo"); } } }


        public bool ShopPopupIsOpen { get => shopPopupIsOpen; set { if (shopPopupIsOpen != value) { shopPopupIsOpen = value; RaisePropertyChanged("ShopPopupIsOpen"); } } }

        public bool FilterWordsPopupIsOpen { get => filterWordsPopupIsOpen; set { if (filterWordsPopupIsOpen != value) { filterWordsPopupIsOpen = value; RaisePropertyChanged("FilterWordsPopupIsOpen"); } } }

        ObservableCollection<ImageComboBoxItem> flagInfo;

        int selectedFlag;

        object selectedShop;
        object shoplistBinding;
        object memoFiltering;

        double lrMargin;
        double udMargin;

        bool isItemCode;
        bool isGPBn;
        bool isGPName;
        bool isGPNums;
        bool isGPProps;
        bool isGPMemo;
        bool isAutoNewline;
        bool isMemoPrintNo;
        bool shopPopupIsOpen;
        bool filterWordsPopupIsOpen;

        void OpenTemplateManager() {
            // Each call opens a new, non-modal TemplateManage window with Show, so repeated clicks
            // can open several windows.
            new TemplateManage().Show();
        }

        void LoadShopSettings() {
            // The main window's selection is copied only when it is set; otherwise the binding
            // keeps its own item. ShoplistBinding must already be assigned here.
            if (MainWindow.GetMainViewModel().ShopsBinding.ShoplistSelectedItem != null)
            {
                ShoplistBinding.ShoplistSelectedItem = MainWindow.GetMainViewModel().ShopsBinding.ShoplistSelectedItem;
            }
            // An item that is not a LoginInfo gives null, and ApplyShopSettings then changes
            // nothing.
            LoginInfo loginInfo = ShoplistBinding.ShoplistSelectedItem as LoginInfo;
            string lrMarginText = AppConfigHelper.ReadConfigValue("LRMargin");
            if (lrMarginText != null && lrMarginText.Length > 0) {
                LRMargin = Convert.ToDouble(lrMarginText);
            }
            // The key is "UDMargins", the same key SaveCommandExecute writes, so the two must stay
            // in step.
            string udMarginText = AppConfigHelper.ReadConfigValue("UDMargins");
            if (udMarginText != null && udMarginText.Length > 0) {
                UDMargin = Convert.ToDouble(udMarginText);
            }
            ApplyShopSettings(loginInfo);
        }

void ApplyShopSettings(ShopInfo c) {
            // With no shop, the values already on screen stay as they are.
            if (c == null)
            {
                return;
            }
            // Only the exact text "1" turns a flag on; a missing or other value reads as false.
            IsGPBn = AppConfigHelper.GetConfigValueForShop("IsGPBn", c) == "1";
            IsGPName = AppConfigHelper.GetConfigValueForShop("IsGPName", c) == "1";
            // IsGPProps is stored under the shorter key "IsGPPro", both here and in the save.
            IsGPProps = AppConfigHelper.GetConfigValueForShop("IsGPPro", c) == "1";
            IsGPNums = AppConfigHelper.GetConfigValueForShop("IsGPNums", c) == "1";
            IsGPMemo = AppConfigHelper.GetConfigValueForShop("IsGPMemo", c) == "1";
            // Auto-wrap is read from the global setting, not the shop's, so it gets the same value
            // whichever shop is applied.
            IsAutoNewline = AppConfigHelper.ReadConfigValue("IsAutoWrap") == "1";
            IsItemCode = AppConfigHelper.GetConfigValueForShop("IsGPItemCode", c) == "1";
            IsMemoPrintNo = AppConfigHelper.GetConfigValueForShop("IsMemoPrintNo", c) == "1";
            // For example, MemoUI stored as "3" selects flag 3. The default passed here, 900,
            // matches the blank item that LoadFlags inserts first.
            SelectedFlag = Conversions.ToInt32OrDefault(AppConfigHelper.GetConfigValueForShop("MemoUI", c), 900);
            // If this gives null, the save later writes it as empty text.
            MemoFiltering = AppConfigHelper.GetConfigValueForShop("MemoFiltering", c);
        }

        void ToggleShopPopup() {
            // This is bound to CopyDlySettingCommand. The popup lets another shop's stored values
            // be loaded onto the screen so they can be saved for the current shop.
            ShopPopupIsOpen = !ShopPopupIsOpen;
        }

        void SelectShop(SelectShopControl c) {
            var shopInfo = c.SelectedShop;
            // The popup closes even when no shop was chosen, unlike SaveShopPopup, which stays
            // open in that case.
            ShopPopupIsOpen = false;
            ApplyShopSettings(shopInfo);
        }

        void CloseShopPopup() {
            ShopPopupIsOpen = false;
        }

        void SaveShopPopup(SelectShopControl c) {
            var shopInfo = c.SelectedShop;
            if (shopInfo != null)
            {
                ShopPopupIsOpen = false;
                ApplyShopSettings(shopInfo);
            }
        }

        void ShopChanged() {
            // Reapplies the stored values for the newly selected list item, but the margins are
            // not reread.
            LoginInfo loginInfo = ShoplistBinding.ShoplistSelectedItem as LoginInfo;
            ApplyShopSettings(loginInfo);
        }

        void ToggleFilterWordsPopup() {
            FilterWordsPopupIsOpen = !FilterWordsPopupIsOpen;
        }

        /// <summary>
        /// Only closes the popup; the filter text is written to configuration only by
        /// SaveCommandExecute.
        /// </summary>
        void SaveFilterWords() {
            FilterWordsPopupIsOpen = false;
        }

        void CloseFilterWords() {
            FilterWordsPopupIsOpen = false;
        }

        protected override void SaveCommandExecute(System.Windows.Window c) {
            // Per-shop values are written against the shop currently selected in ShoplistBinding.
            LoginInfo posSetRow = ShoplistBinding.ShoplistSelectedItem as LoginInfo;
            // Margins are stored as single-precision text, so digits beyond float precision are
            // lost on the next load.
            AppConfigHelper.SaveConfig("LRMargin", Conversions.ToSingleOrDefault(LRMargin, 0f).ToString());
            AppConfigHelper.SaveConfig("UDMargins", Conversions.ToSingleOrDefault(UDMargin, 0f).ToString());
            // Each flag is saved as "1" or "0", the exact text ApplyShopSettings tests for, so a
            // flag saved as true reads back as true.
            AppConfigHelper.SetConfigValue("IsGPBn", IsGPBn?"1":"0", posSetRow);
            AppConfigHelper.SetConfigValue("IsGPName", IsGPName?"1":"0", posSetRow);
            AppConfigHelper.SetConfigValue("IsGPPro", IsGPProps?"1":"0", posSetRow);
            AppConfigHelper.SetConfigValue("IsGPNums", IsGPNums?"1":"0", posSetRow);
            AppConfigHelper.SetConfigValue("IsGPMemo", IsGPMemo ? "1" : "0", posSetRow);
            // Auto-wrap goes through SaveConfig, the global store, which matches the global read
            // in ApplyShopSettings.
            AppConfigHelper.SaveConfig("IsAutoWrap", IsAutoNewline? "1": "0");
            AppConfigHelper.SetConfigValue("IsGPItemCode", IsItemCode?"1":"0", posSetRow);
            AppConfigHelper.SetConfigValue("IsMemoPrintNo", IsMemoPrintNo ? "1" : "0", posSetRow);
            // The flag value is stored as its number in text so the next load can select the same
            // item. For the blank item this stores "900".
            AppConfigHelper.SetConfigValue("MemoUI", SelectedFlag.ToString(), posSetRow);
            // Null filter text is written as empty text rather than passed on as null.
            AppConfigHelper.SetConfigValue("MemoFiltering",MemoFiltering?? "", posSetRow);
            // The window closes only after every value is written.
            c.Close();
        }

        /// <summary>
        /// Save is available only while a valid shop list binding exists.
        /// </summary>
        protected override bool CanSaveCommandExecute(System.Windows.Window c) {
            return ShoplistBinding != null && ShoplistBinding.IsValid();
        }

    }
}
