/*
 * Backs a waybill-detail lookup screen. The constructor fills the shop picker with TaoBao or JD
 * shops from the loaded shop collection, and prepares an empty courier picker and an empty result
 * list. When the save command runs, SaveCommandExecute checks that a shop, a courier and a waybill
 * code are chosen and that a login resolves. It then sends one detail query with the courier's
 * TBCode and, on success, replaces the result list with one row built from the first returned
 * detail. Validation failures, API failures and any exception end in a message box. The many
 * static helpers each cast an object argument to a concrete type and read or write one member.
 */
using System;
using System.Runtime.CompilerServices;

namespace WaybillQuery
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Zenmetra.Common.Models;
    using Zenmetra.ViewModels;
    using Zenmetra.ViewModels.Models;
    using Zenmetra.Models;
    using Zenmetra.Utility;
    using Zenmetra.Views;
    using Top.Api.Domain;
    using Top.Api.Response;

    /// <summary>
    /// Property notifications rely on this instance being a DevExpress BindableBase, because
    /// RaisePropertyChangedOn casts it to that type. Every property name raised comes from a
    /// resource id rather than a literal.
    /// </summary>
    internal class WaybillQueryViewModel : ZenmetraViewModel
    {
        public WaybillQueryViewModel()
        {
            // The shop collection is loaded once here and filtered through IsSupportedShop into a
            // new ObservableCollection, so shops added later appear only in a new instance of this
            // view model.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(((LoginInfoCollection)GetSessionInfo()).List, IsSupportedShop)) };
            DlyCorpBinding = new DlyCorpBindingViewModel();
            // Created once and later cleared and refilled in place, so bindings keep the same
            // collection instance unless the setter replaces it.
            DzmdInfoList = new ObservableCollection<DzmdQueryDetail>();
        }

        #region 字段绑定


        private ShoplistBindingViewModel shoplistBinding;

        public ShoplistBindingViewModel ShoplistBinding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return shoplistBinding;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Reference comparison: assigning the instance already held raises no
                // notification, and a new binding object always does.
                bool isSame
                    = shoplistBinding == value;
                if (isSame)
                {
                    return;
                }
                shoplistBinding = value;
                RaisePropertyChangedOn(this, GetResource(131610));
            }
        }

        private DlyCorpBindingViewModel dlyCorpBinding;

        public DlyCorpBindingViewModel DlyCorpBinding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dlyCorpBinding;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Same reference check as ShoplistBinding; only a different instance stores the
                // value and notifies.
                bool isSame
                    = dlyCorpBinding == value;
                if (isSame)
                {
                    return;
                }
                dlyCorpBinding = value;
                RaisePropertyChangedOn(this, GetResource(131644));
            }
        }

        private string waybillCode;

        public string WaybillCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return waybillCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // String inequality compares text, so null and an empty string count as different
                // and do notify, while equal text in a new string instance does not.
                bool isSame = !IsDifferentText(waybillCode, value);
                if (isSame)
                {
                    return;
                }
                waybillCode = value;
                RaisePropertyChangedOn(this, GetResource(250842));
            }

        }

        private ObservableCollection<DzmdQueryDetail> dzmdInfoList;

        public ObservableCollection<DzmdQueryDetail> DzmdInfoList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dzmdInfoList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool isSame
                    = dzmdInfoList == value;
                if (!isSame)
                {
                    dzmdInfoList = value;
                    // Raises on the base class directly instead of going through
                    // RaisePropertyChangedOn, again with a resource-supplied name.
                    base.RaisePropertyChanged(
                        Resources2.ResourceLookup.GetString2(250868));
                }
            }
        }

        /// <summary>
        /// Runs the lookup. Checks run in a fixed order: shop, courier, waybill code, then login.
        /// Only the first failing one is reported. The API result is then checked twice: IsError
        /// with ErrMsg first, then QuerySuccess with the first error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SaveCommandExecute(Window window)
        {

            // The API call, the casts and the indexed reads below all sit in this one try. Any
            // exception therefore becomes a message box with caption resource 732 rather than
            // escaping the command.
            try
            {
                // Both selections are cast to their concrete types; a null selection passes the
                // cast and is caught by the checks below.
                LoginInfo selectedShop = (LoginInfo)GetShoplistSelectedItem(ShoplistBinding);
                DlyCorpInfo dlyCorp = (DlyCorpInfo)GetDlyCorpSelectedItem(DlyCorpBinding);

                if (selectedShop == null)
                {
                    ShowMessage(GetResource(196082), GetResource(732));
                    return;
                }

                if (dlyCorp == null)
                {
                    ShowMessage(GetResource(196124), GetResource(732));
                    return;
                }

                // Null and empty codes are rejected, but whitespace-only text passes and is sent
                // as typed.
                if (IsNullOrEmptyText(WaybillCode))
                {
                    ShowMessage(GetResource(250916), GetResource(732));
                    return;
                }

                LoginInfo loginInfo = (LoginInfo)GetCurrentLoginInfo();
                // Without a resolved login the user is told, and a TemplateManage window is opened
                // non-modally with Show. This command returns at once rather than waiting for that
                // window.
                if (loginInfo == null)
                {
                    string message = (string)GetResource(164332);
                    ShowMessage(message, GetResource(732));
                    ShowWindow(new TemplateManage());
                    return;
                }

                // The courier's TBCode is sent as the cp code. The returned object is cast to the
                // detail response type, so any other type throws and is reported through the
                // catch.
                WlbWaybillIQuerydetailResponse response
                    = (WlbWaybillIQuerydetailResponse)SendApiRequest(WaybillCode, GetTbCode(dlyCorp), loginInfo);

                if (IsErrorResponse(response))
                {
                    ShowMessage(FormatText(GetResource(250934), GetErrorMessage(response)), GetResource(732));
                    return;
                }

                // Reached only when IsError is false; the message is formatted with the first
                // entry of ErrorCodes.
                if (!IsQuerySuccessful(response))
                {
                    ShowMessage(FormatText(GetResource(250966), response.ErrorCodes[0]), GetResource(732));
                    return;
                }

                // Clearing comes only after both response checks. A failed query therefore leaves
                // the previous row on screen, while a successful query with no details leaves the
                // list empty.
                ClearList(DzmdInfoList);

                if (GetWaybillDetailCount(response.WaybillDetails) <= 0)
                {
                    return;
                }

                // Only the first detail is mapped, so the list holds at most one row per query
                // even when several details come back.
                WaybillDetailQueryInfo detailInfo = response.WaybillDetails[0];
                DzmdQueryDetail detail = new DzmdQueryDetail();
                SetShippingBranchCode(detail, GetShippingBranchCode(detailInfo));
                SetCreateTime(detail, GetCreateTime(detailInfo));
                // The sender phone is read for this setter and the sender name two lines down for
                // SetSendName.
                SetSendPhone(detail, GetSendPhone(detailInfo));
                SetConsigneeName(detail, GetConsigneeName(detailInfo));
                SetSendName(detail, GetSendName(detailInfo));
                // The numeric status becomes display text through GetStatusText. Codes it does not
                // know map to an empty string.
                SetStatus(detail, GetStatusText(GetStatus(detailInfo)));
                SetPrintCount(detail, GetPrintCount(detailInfo));
                SetPickupTime(detail, GetPickupTime(detailInfo));
                SetCpCode(detail, GetCpCode(detailInfo));
                SetLastPrintTime(detail, GetLastPrintTime(detailInfo));
                SetWayBillCode(detail, GetWaybillCode(detailInfo));
                SetShortAddress(detail, GetShortAddress(detailInfo));
                SetSignTime(detail, GetSignTime(detailInfo));
                SetRealUserId(detail, GetRealUserId(detailInfo));
                // The trade number is the first entry of TradeOrderList, read directly without a
                // getter helper.
                SetTradeNo(detail, detailInfo.TradeOrderList[0]);
                SetConsigneePhone(detail, GetConsigneePhone(detailInfo));
                // Adding to the ObservableCollection raises CollectionChanged, which is how bound
                // views receive the new row.
                DzmdInfoList.Add(detail);
            }
            catch (System.Exception ex)
            {
                // Only the exception's Message is shown, under the same caption as the validation
                // messages.
                ShowMessage(GetExceptionMessage(ex), GetResource(732));
                return;
            }

        }

        #endregion

        #region 私有方法



        /// <summary>
        /// Maps status codes 1 to 5 each to its own resource string. Example: a status of 3 returns
        /// resource 251010. Any other value, such as 0 or 6, matches no case and returns
        /// string.Empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetStatusText(long status)
        {
            string statusText = string.Empty;

            switch (status)
            {
                case 1:
                    statusText = (string)GetResource(107146);
                    break;
                case 2:
                    statusText = (string)GetResource(251000);
                    break;
                case 3:
                    statusText = (string)GetResource(251010);
                    break;
                case 4:
                    statusText = (string)GetResource(251024);
                    break;
                case 5:
                    statusText = (string)GetResource(96934);
                    break;
            }

            return statusText;
        }

        #endregion

        #region 判断
        /// <summary>
        /// Filter used by the constructor: a shop passes if either flag is set, and IsJD is not
        /// read when IsTaoBao is already true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSupportedShop(ShopInfo shop)
        {

            bool isSupported
                = IsTaoBaoShop(shop) || IsJdShop(shop);

            return isSupported;
        }
        #endregion

        /// <summary>
        /// Every user-visible text and property-change name in this class is looked up here by
        /// numeric id. The result comes back as object, and callers that need a string cast it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResource(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Casts the target to BindableBase and raises its change event; the name object must be a
        /// string or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RaisePropertyChangedOn(object target, object propertyName)
        {
            ((DevExpress.Mvvm.BindableBase)target).RaisePropertyChanged((string)propertyName);
        }

        /// <summary>
        /// Casts both sides to string and compares by value with the != operator, so two nulls
        /// count as equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDifferentText(object left, object right)
        {
            return (string)left != (string)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeApp()
        {
            Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Sets Title on whichever ZenmetraViewModel is passed in, not only on this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTitle(object viewModel, object title)
        {
            ((Zenmetra.ViewModels.ZenmetraViewModel)viewModel).Title = (string)title;
        }

        /// <summary>
        /// Returns the loaded shop collection as object; the constructor casts it to
        /// LoginInfoCollection and reads its List.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSessionInfo()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShoplistSelectedItem(object binding)
        {
            return ((Zenmetra.ViewModels.ShoplistBindingViewModel)binding).ShoplistSelectedItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyCorpSelectedItem(object binding)
        {
            return ((Zenmetra.ViewModels.DlyCorpBindingViewModel)binding).DlyCorpSelectedItem;
        }

        /// <summary>
        /// Every message in this class goes through here, with caption resource 732 passed by each
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessage(object message, object caption)
        {
            return Dialogs.MessageBoxHelper.ShowCaptionMessage(message, caption);
        }

        /// <summary>
        /// Null and empty both count as empty, and a non-string argument throws on the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        /// <summary>
        /// Returns the login used for the API call, or null; a null result sends the caller down
        /// the TemplateManage path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentLoginInfo()
        {
            return ShopManagement.ShopDialogHelper.ResolveLoginInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowWindow(object window)
        {
            ((System.Windows.Window)window).Show();
        }

        /// <summary>
        /// The courier's TBCode is what the query sends as the cp code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTbCode(object dlyCorp)
        {
            return ((Zenmetra.Models.DlyCorpInfo)dlyCorp).TBCode;
        }

        /// <summary>
        /// Forwards the waybill code, the courier's TBCode and the login to the Cainiao waybill
        /// query. The result is returned directly, so the command waits on this call before
        /// checking the response.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SendApiRequest(object waybillCode, object cpCode, object loginInfo)
        {
            return CainiaoWaybillApi.WaybillPrinter.QueryWaybillDetail(waybillCode, cpCode, loginInfo);
        }

        /// <summary>
        /// IsError is the first check on the response; ErrMsg supplies the text when it is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsErrorResponse(object response)
        {
            return ((Top.Api.TopResponse)response).IsError;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetErrorMessage(object response)
        {
            return ((Top.Api.TopResponse)response).ErrMsg;
        }

        /// <summary>
        /// Inserts one argument into a composite format string taken from resources, such as ErrMsg
        /// or the first error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object argument)
        {
            return string.Format((string)format, argument);
        }

        /// <summary>
        /// Read only after IsError is false; a false value leads to the error-code message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsQuerySuccessful(object response)
        {
            return ((Top.Api.Response.WlbWaybillIQuerydetailResponse)response).QuerySuccess;
        }

        /// <summary>
        /// Casts to the Collection base type; on an ObservableCollection, Clear raises a Reset
        /// change notification.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearList(object list)
        {
            ((System.Collections.ObjectModel.Collection<Zenmetra.ViewModels.Models.DzmdQueryDetail>)list).Clear();
        }

        /// <summary>
        /// Casts to List and reads Count. A null detail list throws here, and the caller's catch
        /// reports it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetWaybillDetailCount(object details)
        {
            return ((System.Collections.Generic.List<Top.Api.Domain.WaybillDetailQueryInfo>)details).Count;
        }

        /// <summary>
        /// The getters and setters from here on each copy one member from WaybillDetailQueryInfo to
        /// DzmdQueryDetail. Most pass through object and are cast to string, while Status,
        /// PrintCount and RealUserId are read as long.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShippingBranchCode(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).ShippingBranchCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShippingBranchCode(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).ShippingBranchCode = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCreateTime(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).CreateTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCreateTime(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).CreateTime = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSendName(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).SendName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSendPhone(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).SendPhone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSendPhone(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).SendPhone = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConsigneeName(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).ConsigneeName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetConsigneeName(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).ConsigneeName = (string)value;
        }

        /// <summary>
        /// SendName is filled from GetSendName, read after the consignee name in
        /// SaveCommandExecute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSendName(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).SendName = (string)value;
        }

        /// <summary>
        /// Returns the raw numeric status that GetStatusText turns into text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStatus(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).Status;
        }

        /// <summary>
        /// Receives the text from GetStatusText, not the raw long, so the detail's Status is a
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStatus(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).Status = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetPrintCount(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).PrintCount;
        }

        /// <summary>
        /// PrintCount is passed as a long with no string conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPrintCount(object detail, long value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).PrintCount = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPickupTime(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).PickupTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPickupTime(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).PickupTime = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCpCode(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).CpCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCpCode(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).CpCode = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLastPrintTime(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).LastPrintTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLastPrintTime(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).LastPrintTime = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWaybillCode(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).WaybillCode;
        }

        /// <summary>
        /// Writes WayBillCode on the detail from WaybillCode on the API type, keeping each type's
        /// own spelling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWayBillCode(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).WayBillCode = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShortAddress(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).ShortAddress;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShortAddress(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).ShortAddress = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSignTime(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).SignTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSignTime(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).SignTime = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetRealUserId(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).RealUserId;
        }

        /// <summary>
        /// RealUserID on the detail takes the long unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRealUserId(object detail, long value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).RealUserID = value;
        }

        /// <summary>
        /// Has no matching getter: the caller passes TradeOrderList[0] directly, and it is cast to
        /// string here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTradeNo(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).TradeNo = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConsigneePhone(object info)
        {
            return ((Top.Api.Domain.WaybillDetailQueryInfo)info).ConsigneePhone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetConsigneePhone(object detail, object value)
        {
            ((Zenmetra.ViewModels.Models.DzmdQueryDetail)detail).ConsigneePhone = (string)value;
        }

        /// <summary>
        /// Only Message is returned, so the stack trace and any inner exception are not shown to
        /// the user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            return ((System.Exception)exception).Message;
        }

        /// <summary>
        /// One of the two flags IsSupportedShop accepts for the shop picker.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTaoBaoShop(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).IsTaoBao;
        }

        /// <summary>
        /// The other accepted flag; it is read only when IsTaoBao is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsJdShop(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).IsJD;
        }
    }
}
