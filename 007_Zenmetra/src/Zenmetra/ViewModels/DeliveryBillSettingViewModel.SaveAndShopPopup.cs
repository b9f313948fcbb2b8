/*
 * Saves the delivery-bill and shipping print settings for the shop selected in the shop list, and
 * handles closing the window and the shop-picker popup. TrySaveBillSettings copies view-model
 * fields into the shop's login properties and two settings objects. It then writes each settings
 * object, updating it if a record already exists and inserting it otherwise. CloseCommandExecute
 * copies a backup file over the shop's data file before the window closes. The popup handlers
 * toggle ShopPopupIsOpen and reload bindings through LoadShopBindings.
 */
using System;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Controls;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Returns true only when both the delivery-bill write and the shipping write return a
        /// non-negative result; both writes run even if the first one fails.
        /// </summary>
        private bool TrySaveBillSettings()
        {
            // The shop chosen in ShoplistBinding supplies the login that the property values and
            // both shop-id lookups below are tied to.
            LoginInfo login = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(this.ShoplistBinding);
            ApplyPropertyValue(GetStringResource(74322), this.InvoiceTitle, login);
            ApplyPropertyValue(GetStringResource(74362), this.Memo, login);
            // The zero-based combo index is stored one-based, so index 2 is saved as "3".
            ApplyPropertyValue(GetStringResource(275198), (this.MultiJointIndex + 1).ToString(), login);
            // Each of the four fields falls back to its own resource string when empty, so a blank
            // field is never stored as-is.
            ApplyPropertyValue(GetStringResource(275030), IsStringEmpty(this.First) ? GetStringResource(279402) : this.First, login);
            ApplyPropertyValue(GetStringResource(275058), IsStringEmpty(this.Second) ? GetStringResource(279412) : this.Second, login);
            ApplyPropertyValue(GetStringResource(275088), IsStringEmpty(this.Third) ? GetStringResource(279422) : this.Third, login);
            ApplyPropertyValue(GetStringResource(275116), IsStringEmpty(this.Four) ? GetStringResource(279432) : this.Four, login);

            // Yes/no flags in the bill settings are written as one of two resource strings rather
            // than as booleans; the same pair is reused for page number, barcode and order number
            // below.
            SetPrintStub(this.deliveryBillSettingInfo, this.IsPrintStub ? GetStringResource(23066) : GetStringResource(20746));
            // The paper type is the selected index plus one, so index 0 is saved as "1".
            SetPaperType(this.deliveryBillSettingInfo, IntToString(this.PageTypeSelectedIndex + 1));
            SetOrientation(this.deliveryBillSettingInfo, GetStringResource(280472));
            // Width and height are each a figure divided by 10 and passed through ConcatObjects;
            // for index 0, width comes from 210 and height from 297.
            switch (this.PageTypeSelectedIndex)
            {
                case 1:
                    SetPageWidth(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(210, 210m), 10m)));
                    SetPageHeight(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(149, 149m), 10m)));
                    break;
                case 2:
                    SetPageWidth(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(235, 235m), 10m)));
                    SetPageHeight(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(94, 94m), 10m)));
                    break;
                // Index 3 sets neither width nor height, so whatever deliveryBillSettingInfo
                // already holds is kept.
                case 3:
                    break;
                case 0:
                default:
                    SetPageWidth(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(210, 210m), 10m)));
                    SetPageHeight(this.deliveryBillSettingInfo, ConcatObjects(DivideDecimal(RoundAmount(297, 297m), 10m)));
                    break;
            }
            SetPrintPageNo(this.deliveryBillSettingInfo, GetStringResource(20746));
            // The barcode flag is on only when PrintNum is exactly 1; any other count writes the
            // "off" string.
            SetPrintBarcode(this.deliveryBillSettingInfo, this.PrintNum == 1 ? GetStringResource(23066) : GetStringResource(20746));
            SetOrderNo(this.deliveryBillSettingInfo, IsNamedItemChecked(this.TradeInfo, GetStringResource(30248)) ? GetStringResource(23066) : GetStringResource(20746));
            // ResolveInteger receives Position together with 2; the result is stored as text.
            SetDecimalPosition(this.deliveryBillSettingInfo, ConcatObjects(ResolveInteger(this.Position, 2)));
            // Indices other than 0 or 1 leave the existing bill-count value untouched; the
            // print-mode choice below follows the same rule.
            if (this.PerPageSelectIndex == 0)
            {
                SetBillCountPerPage(this.deliveryBillSettingInfo, GetStringResource(75402));
            }
            else if (this.PerPageSelectIndex == 1)
            {
                SetBillCountPerPage(this.deliveryBillSettingInfo, GetStringResource(280478));
            }
            if (this.PrintTypeSelectedIndex == 0)
            {
                SetPrintMode(this.deliveryBillSettingInfo, GetStringResource(279902));
            }
            else if (this.PrintTypeSelectedIndex == 1)
            {
                SetPrintMode(this.deliveryBillSettingInfo, GetStringResource(75882));
            }
            // The shop id is written into the bill settings before the existence check, so the
            // stored record carries the same id the lookup uses.
            SetBillSettingShopId(this.deliveryBillSettingInfo, ThreePlTradeViewModel.GetShopId(login));

            int flag;
            // A non-null load for this shop id selects update; otherwise a new record is inserted,
            // so saving twice does not insert a duplicate.
            if (LoadDeliveryBillSetting(this.deliveryBillSetting, ThreePlTradeViewModel.GetShopId(login)) != null)
            {
                flag = UpdateDeliveryBillSetting(this.deliveryBillSetting, this.deliveryBillSettingInfo);
            }
            else
            {
                flag = InsertDeliveryBillSetting(this.deliveryBillSetting, this.deliveryBillSettingInfo);
            }

            // The shipping settings object is created on first save and then reused, so later
            // saves overwrite the same instance.
            if (this.shippingSettingInfo == null)
            {
                this.shippingSettingInfo = new ShippingSettingInfo();
            }
            // Each shipping flag is true when the item with the given resource name is checked in
            // its group (TradeInfo, RecInfo, SendInfo, ProductInfo, ShopsInfo or OtherInfo).
            SetOrderNum(shippingSettingInfo, IsNamedItemChecked(this.TradeInfo, GetStringResource(142092)));
            SetSendTime(shippingSettingInfo, IsNamedItemChecked(this.TradeInfo, GetStringResource(73132)));
            SetCreateDate(shippingSettingInfo, IsNamedItemChecked(this.TradeInfo, GetStringResource(31164)));
            SetBuyerID(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(280490)));
            SetBuyerName(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(230170)));
            SetBuyerPhone(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(279442)));
            SetBuyerTelephone(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(279466)));
            SetBuyerAddress(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(279498)));
            SetBuyerMessage(shippingSettingInfo, IsNamedItemChecked(this.RecInfo, GetStringResource(279518)));
            SetSellerName(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(30936)));
            SetSellerID(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(76368)));
            SetSellerPhone(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(30988)));
            SetSellerTelephone(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(279546)));
            SetSellerAddress(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(31014)));
            SetSellerMessage(shippingSettingInfo, IsNamedItemChecked(this.SendInfo, GetStringResource(230140)));
            SetProductURL(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(30496)));
            SetMerchandiseIndex(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280508)));
            SetMerchandiseNum(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280544)));
            SetMerchandiseCount(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280576)));
            SetMerchandiseName(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(36230)));
            SetMerchandiseAtt(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(36264)));
            SetMerchandisePrice(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280612)));
            SetMerchandisePostPrice(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(279580)));
            SetMerchandiseAllPrice(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280648)));
            SetMerchandiseAllCount(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(279624)));
            SetMerchandiseAllPostPrice(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(279666)));
            SetMerchandiseAllDisCount(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(279716)));
            SetMerchandiseAllPostAndAllPrice(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(280690)));
            SetCodFee(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(31148)));
            SetInvoiceTitle(shippingSettingInfo, IsNamedItemChecked(this.ProductInfo, GetStringResource(19324)));
            SetShopName(shippingSettingInfo, IsNamedItemChecked(this.ShopsInfo, GetStringResource(30624)));
            SetShopURL(shippingSettingInfo, IsNamedItemChecked(this.ShopsInfo, GetStringResource(279838)));
            SetQRCode(shippingSettingInfo, IsNamedItemChecked(this.ShopsInfo, GetStringResource(279856)));
            SetPackageQRCode(shippingSettingInfo, IsNamedItemChecked(this.ShopsInfo, GetStringResource(279872)));
            // An empty size selection falls back to a resource string before it is parsed to an
            // integer; the content size below works the same way.
            SetTitleSize(shippingSettingInfo, ParseStringToInt(IsStringEmpty(this.TitleSizeSelectItem) ? GetStringResource(60720) : this.TitleSizeSelectItem));
            SetContentSize(shippingSettingInfo, ParseStringToInt(IsStringEmpty(this.ContentSizeSelectItem) ? GetStringResource(60728) : this.ContentSizeSelectItem));
            // Unlike the sizes, only a null font-style selection falls back; an empty string is
            // stored as-is.
            SetFontStyle(shippingSettingInfo, this.BuyerMsgTypeSelectItem ?? GetStringResource(29500));
            SetDlyCompany(shippingSettingInfo, IsNamedItemChecked(this.OtherInfo, GetStringResource(31108)));
            SetDlyNum(shippingSettingInfo, IsNamedItemChecked(this.OtherInfo, GetStringResource(31132)));
            SetMerchandiseDiscount(shippingSettingInfo, IsNamedItemChecked(this.OtherInfo, GetStringResource(279764)));
            SetMerchandisePic(shippingSettingInfo, IsNamedItemChecked(this.OtherInfo, GetStringResource(279806)));
            SetShopId(shippingSettingInfo, ThreePlTradeViewModel.GetShopId(login));

            int saveRes;
            // RecordExists decides between update and insert for the shipping settings, mirroring
            // the delivery-bill branch above.
            if (RecordExists(this.shippingSetting, shippingSettingInfo))
            {
                saveRes = UpdateShippingSetting(this.shippingSetting, shippingSettingInfo);
            }
            else
            {
                saveRes = InsertShippingSetting(this.shippingSetting, shippingSettingInfo);
            }
            return flag >= 0 && saveRes >= 0;
        }
        /// <summary>
        /// Before the base close runs, any backup of the shop's data file is copied over the
        /// current file and then deleted. With no shop selected this step is skipped.
        /// </summary>
        protected override void CloseCommandExecute(System.Windows.Window win)
        {
            LoginInfo login = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(this.ShoplistBinding);
            if (login != null)
            {
                string settingPath = global::ShopDataLoader.DataTableImporter.GetShopDataPath(login);
                // The backup path is the data path with a resource suffix appended.
                string backupPath = (string)JoinStrings(settingPath, GetStringResource(279920));
                try
                {
                    // The copy passes true, so it overwrites the data file. The backup is deleted
                    // only after the copy returns.
                    if (FileExists(backupPath))
                    {
                        CopyFile(backupPath, settingPath, true);
                        global::App.Reporting.ApiWrappers.DeleteFile(backupPath);
                    }
                }
                catch (Exception e)
                {
                    // A failed copy or delete is logged and does not stop the window from closing.
                    GoodsShortNameViewModel.LogError(logger, JoinStrings(GetStringResource(280752), e.ToString()));
                }
            }
            // Runs in every case, including no selected shop or a logged exception.
            base.CloseCommandExecute(win);
        }
#region viewmodel
        private void ToggleShopPopup()
        {
            // Flips the popup state, so one command both opens and closes the popup.
            this.ShopPopupIsOpen = !this.ShopPopupIsOpen;
        }
        /// <summary>
        /// Closes the popup and reloads bindings from the picker's current selection without
        /// checking it first.
        /// </summary>
        private void SelectShopChange(SelectShopControl c)
        {
            this.ShopPopupIsOpen = false;
            // The "as" cast yields null when the selection is not a LoginInfo, and that null is
            // passed on to LoadShopBindings.
            var shopInfo = GetSelectedShop(c) as LoginInfo;
            LoadShopBindings(shopInfo);
        }
        private void closeShopPopup()
        {
            this.ShopPopupIsOpen = false;

        }
        /// <summary>
        /// Unlike SelectShopChange, this only closes the popup and reloads when a shop is actually
        /// selected.
        /// </summary>
        private void ConfirmShopSelection(SelectShopControl c)
        {
            // The direct cast to ShopInfo throws if the selection is some other type; a null
            // selection passes through and takes the no-op branch.
            var selectedShop = (ShopInfo)GetSelectedShop(c);
            if (selectedShop != null)
            {
                this.ShopPopupIsOpen = false;
                // The selection is read a second time and cast to LoginInfo for the binding
                // reload.
                var shopInfo = GetSelectedShop(c) as LoginInfo;
                LoadShopBindings(shopInfo);
            }
        }
#endregion

    }
}
