/*
 * Static helpers that let callers work with delivery-bill print settings, a settings service, a
 * shop selector, a shop-list view model and logging through plain object references. Each helper
 * casts its object arguments to one concrete type and then sets a single property or forwards a
 * single call. Nothing is checked first: an argument of another type throws InvalidCastException.
 * A null setting passes the cast and then throws NullReferenceException when its member is used.
 * The helpers share no state, so they can be called in any order.
 */
using System;
using DevExpress.Mvvm;
using Zenmetra.Models;
using Zenmetra;
using Zenmetra.ViewModels;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Each bool setter copies the flag unchanged onto the ShippingSettingInfo of the
        /// same-named property and returns nothing, so the caller keeps its own reference to see
        /// the change.
        /// </summary>
        internal static void SetMerchandiseCount(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseCount = value;
        }

        internal static void SetMerchandiseName(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseName = value;
        }

        internal static void SetMerchandiseAtt(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAtt = value;
        }

        internal static void SetMerchandisePrice(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandisePrice = value;
        }

        internal static void SetMerchandisePostPrice(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandisePostPrice = value;
        }

        internal static void SetMerchandiseAllPrice(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAllPrice = value;
        }

        internal static void SetMerchandiseAllCount(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAllCount = value;
        }

        internal static void SetMerchandiseAllPostPrice(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAllPostPrice = value;
        }

        internal static void SetMerchandiseAllDisCount(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAllDisCount = value;
        }

        internal static void SetMerchandiseAllPostAndAllPrice(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseAllPostAndAllPrice = value;
        }

        internal static void SetCodFee(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).CodFee = value;
        }

        internal static void SetInvoiceTitle(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).InvoiceTitle = value;
        }

        internal static void SetShopName(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).ShopName = value;
        }

        internal static void SetShopURL(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).ShopURL = value;
        }

        internal static void SetQRCode(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).QRCode = value;
        }

        internal static void SetPackageQRCode(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).PackageQRCode = value;
        }

        /// <summary>
        /// Unlike the flag setters, the size setters take an int, and the value is stored without
        /// any range check.
        /// </summary>
        internal static void SetTitleSize(object setting, int value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).TitleSize = value;
        }

        internal static void SetContentSize(object setting, int value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).ContentSize = value;
        }

        /// <summary>
        /// Unlike its neighbours, this setter takes its value as object and casts it to string, so
        /// a boxed non-string throws InvalidCastException, while null is stored as a null
        /// FontStyle.
        /// </summary>
        internal static void SetFontStyle(object setting, object value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).FontStyle = (string)value;
        }

        internal static void SetDlyCompany(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).DlyCompany = value;
        }

        internal static void SetDlyNum(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).DlyNum = value;
        }

        internal static void SetMerchandiseDiscount(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandiseDiscount = value;
        }

        internal static void SetMerchandisePic(object setting, bool value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).MerchandisePic = value;
        }

        /// <summary>
        /// ShopId is stored as given; nothing here checks that the id matches any shop.
        /// </summary>
        internal static void SetShopId(object setting, int value)
        {
            ((Zenmetra.Models.ShippingSettingInfo)setting).ShopId = value;
        }

        internal static bool RecordExists(object service, object setting)
        {
            // Returns whatever bool ExsistRecord gives for this setting; callers can use it to
            // choose between the update and insert helpers below.
            return ((Zenmetra.BLL.ShippingSetting)service).ExsistRecord((Zenmetra.Models.ShippingSettingInfo)setting);
        }

        internal static int UpdateShippingSetting(object service, object setting)
        {
            // The int from UpdateModel is passed back unchanged and is not checked here, so the
            // caller decides what a given count or code means.
            return ((Zenmetra.BLL.ShippingSetting)service).UpdateModel((Zenmetra.Models.ShippingSettingInfo)setting);
        }

        internal static int InsertShippingSetting(object service, object setting)
        {
            // Like the update helper, it returns InsertModel's int as is, with no check or retry
            // on failure.
            return ((Zenmetra.BLL.ShippingSetting)service).InsertModel((Zenmetra.Models.ShippingSettingInfo)setting);
        }

        internal static object GetSelectedShop(object control)
        {
            // Returns the control's SelectedShop still typed as object, so callers must cast it
            // before reading shop fields.
            return ((Zenmetra.Controls.SelectShopControl)control).SelectedShop;
        }

        internal static bool IsShopListValid(object viewModel)
        {
            // The bool comes straight from the view model's IsValid, with nothing added.
            return ((ShoplistBindingViewModel)viewModel).IsValid();
        }

        internal static object GetCurrentMethod()
        {
            // MethodBase.GetCurrentMethod reports the method that is running, which is this
            // helper, not its caller. Its DeclaringType is therefore DeliveryBillSettingViewModel.
            return System.Reflection.MethodBase.GetCurrentMethod();
        }

        internal static Type GetDeclaringType(object member)
        {
            // Accepts any MemberInfo passed as object, such as the result of GetCurrentMethod
            // above, and reads its DeclaringType.
            return ((System.Reflection.MemberInfo)member).DeclaringType;
        }

        internal static object CreateLogger(Type type)
        {
            // log4net names the returned logger after the type's full name and hands it back as
            // object, so callers cast it to ILog before logging.
            return log4net.LogManager.GetLogger(type);
        }
    }
}
