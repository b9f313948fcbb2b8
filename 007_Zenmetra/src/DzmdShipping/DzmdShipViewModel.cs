/*
 * Lets the user pick a shop and a delivery corp, query that pair's waybill stock or subscriptions
 * on save, and write one chosen result row back to the shop data. SaveCommandExecute picks one of
 * three query paths from the shop's ShopType: "JD", the type equal to resource string 86934, or
 * any other. It rebuilds DzmdUseList with one row per branch, or per branch and shipping address.
 * For the two non-JD paths it also stores each address in a dictionary under a key made from corp
 * name, branch and formatted address. WriteShopInfo reads the row selected in the grid and
 * rebuilds that same key, so those paths only work after a save has filled the dictionaries. For
 * "JD" shops it instead writes the row's branch code into a matching user delivery form.
 */
using Pac.Api.Dataobject.Response.TMS_WAYBILL_SUBSCRIPTION_QUERY;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dialogs;
using JdSdk.request.jingdong;
using JdSdk.response.jingdong;
using Logistics.Carriers;
using LoginSupport;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;

namespace DzmdShipping
{

    /// <summary>
    /// Holds no query results between runs except the two address dictionaries and the rows in
    /// DzmdUseList.
    /// </summary>
    internal class DzmdShipViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        /// <summary>
        /// One logger for the class, used by both command handlers when they catch an exception.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Address lookups for rows from the CainiaoWaybillApi query. Keys are built from corp name,
        /// branch and formatted address, so they must use the same format resource as the lookup in
        /// WriteShopInfo.
        /// </summary>
        private ConcurrentDictionary<string, Top.Api.Response.CainiaoWaybillIiSearchResponse.AddressDtoDomain> _addressModels;
        /// <summary>
        /// Address lookups for rows from the WaybillPrinting query, keyed the same way as
        /// _addressModels. Entries go in only through TryAdd, so when two rows share a key, the
        /// address stored first is the one WriteShopInfo gets.
        /// </summary>
        private ConcurrentDictionary<string, AddressDto> _addressInfoDic;
        /// <summary>
        /// Persists the edited shop address in the two non-JD write paths.
        /// </summary>
        private Zenmetra.BLL.Shop _shop;
        /// <summary>
        /// Source and sink of the user delivery forms whose branch code the JD write path updates.
        /// </summary>
        private Zenmetra.BLL.UserDlyForms _userDlyForms;
        private Zenmetra.ViewModels.ShoplistBindingViewModel _shoplistBinding;
        private Zenmetra.ViewModels.DlyCorpBindingViewModel _dlyCorpBinding;
        /// <summary>
        /// Rows shown in the grid. SaveCommandExecute rebuilds them, and WriteShopInfo reads the
        /// selected one.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<DzmdUseInfo> _dzmdUseList;
        /// <summary>
        /// The command gets the grid itself as its parameter, so the handler can read the grid's
        /// SelectedItem.
        /// </summary>
        private DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Grid.GridControl> _WriteShopInfoCommand;

        public DzmdShipViewModel()
        {
            _addressModels = new ConcurrentDictionary<string, Top.Api.Response.CainiaoWaybillIiSearchResponse.AddressDtoDomain>();
            _addressInfoDic = new ConcurrentDictionary<string, AddressDto>();
            _shop = new Zenmetra.BLL.Shop();
            _userDlyForms = new Zenmetra.BLL.UserDlyForms();
            // The shop list is built once, from the loader's list, when the view model is created.
            ShoplistBinding = new Zenmetra.ViewModels.ShoplistBindingViewModel { ShopList = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.LoginInfo>(ShopLoader.LoadShopCollection().List) };
            DlyCorpBinding = new Zenmetra.ViewModels.DlyCorpBindingViewModel();
            DzmdUseList = new System.Collections.ObjectModel.ObservableCollection<DzmdUseInfo>();
            WriteShopInfoCommand = new DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Grid.GridControl>(WriteShopInfo);
        }

        public Zenmetra.ViewModels.ShoplistBindingViewModel ShoplistBinding
        {
            // Each bindable setter here raises PropertyChanged only when the new reference differs
            // from the current one.
            get => _shoplistBinding; set
            {
                if (_shoplistBinding != value)
                {
                    _shoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }
        public Zenmetra.ViewModels.DlyCorpBindingViewModel DlyCorpBinding
        {
            get => _dlyCorpBinding; set
            {
                if (_dlyCorpBinding != value)
                {
                    _dlyCorpBinding = value;
                    RaisePropertyChanged(GetResourceString(131644));
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<DzmdUseInfo> DzmdUseList
        {
            get => _dzmdUseList; set
            {
                if (_dzmdUseList != value)
                {
                    _dzmdUseList = value;
                    RaisePropertyChanged(GetResourceString(195680));
                }
            }
        }
        public DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Grid.GridControl> WriteShopInfoCommand
        {
            // No change notification is raised. The constructor assigns this once.
            get => _WriteShopInfoCommand; set
            {
                _WriteShopInfoCommand = value;
            }
        }
        /// <summary>
        /// The result depends on the selected shop's type. For "JD" it stores the row's branch code
        /// in a delivery form. For the other two types it copies the row's stored address onto the
        /// shop and saves it.
        /// </summary>
        private void WriteShopInfo(DevExpress.Xpf.Grid.GridControl c)
        {
            try
            {
                // If the selection is not a DzmdUseInfo, for example when nothing is selected, the
                // else branch at the end shows message 196048, the same one shown for a missing
                // address.
                if (c.SelectedItem is Zenmetra.ViewModels.Models.DzmdUseInfo dzmd)
                {
                    var uLoginInfo = ShoplistBinding.ShoplistSelectedItem as Zenmetra.ViewModels.LoginInfo;
                    if (uLoginInfo == null)
                    {
                        ShowMessage("请选择店铺!");
                        return;
                    }
                    if (uLoginInfo.ShopType == "JD")
                    {
                        var da = DlyCorpBinding.DlyCorpSelectedItem as Zenmetra.Models.DlyCorpInfo;
                        if (da == null)
                        {
                            ShowMessage("请选择快递公司!");
                            return;
                        }
                        // Only forms with MdType 3 are searched. GetListNoCache is called on every
                        // click, so this path uses current form data.
                        var forms = _userDlyForms.GetListNoCache().Where(t => t.MdType == 3);
                        if (!forms.Any())
                        {
                            ShowMessage(GetResourceString(196170));
                            return;
                        }
                        // Takes the first form whose DlyCorpName equals the corp's Name.
                        // string.Equals here compares ordinally and is case-sensitive.
                        var mm = forms.FirstOrDefault(t => t.DlyCorpName.Equals(da.Name));
                        if (mm == null)
                        {
                            ShowMessage(string.Format(GetResourceString(196202), da.Name));
                            return;
                        }
                        // A blank branch is rejected only for carrier codes CarrierCache knows.
                        // For an unknown code, the placeholder row from SaveCommandExecute has
                        // BranchName "", and that empty string is written as the form's
                        // BranchCode.
                        if (CarrierCache.IsKnownDeliveryCode(da.TBCode) && string.IsNullOrEmpty(dzmd.BranchName))
                        {
                            ShowMessage(string.Format(GetResourceString(196242)));
                            return;
                        }
                        mm.BranchCode = dzmd.BranchName;
                        // Update's return value is treated as a row count: zero or less counts as
                        // failure.
                        if (_userDlyForms.Update(mm) <= 0)
                        {
                            ShowMessage(GetResourceString(196314));
                        }
                        else
                        {
                            ShowMessage(GetResourceString(196302));
                        }
                    }
                    else if (uLoginInfo.ShopType == GetResourceString(86934))
                    {
                        // Rebuilds the key exactly as SaveCommandExecute built it from the same
                        // three row fields. If the row came from an earlier save whose entry is
                        // not in the dictionary, the lookup misses and the method stops.
                        string key = string.Format(GetResourceString(195966), dzmd.DlyCorpName, dzmd.BranchName, dzmd.ShippAddress);
                        _addressInfoDic.TryGetValue(key, out var addressModel);
                        if (addressModel == null)
                        {
                            ShowMessage(GetResourceString(196048));
                            return;
                        }
                        // Copies province, city, district and detail onto the shop's login info.
                        // It then saves that info and pushes it into the loader's shop collection.
                        uLoginInfo.ShopState = addressModel.province;
                        uLoginInfo.ShopCity = addressModel.city;
                        uLoginInfo.ShopDistrict = addressModel.district;
                        uLoginInfo.ShopAddress = addressModel.detail;
                        _shop.Update(uLoginInfo);
                        ShopLoader.LoadShopCollection().PushOne(uLoginInfo);
                        ShowMessage(string.Format(GetResourceString(196342), uLoginInfo.ShopName));
                    }
                    else
                    {
                        // Same steps as the branch above, but it reads _addressModels, whose
                        // address type uses Pascal-case property names.
                        string key = string.Format(GetResourceString(195966), dzmd.DlyCorpName, dzmd.BranchName, dzmd.ShippAddress);
                        _addressModels.TryGetValue(key, out var addressModel);
                        if (addressModel == null)
                        {
                            ShowMessage(GetResourceString(196048));
                            return;
                        }
                        uLoginInfo.ShopState = addressModel.Province;
                        uLoginInfo.ShopCity = addressModel.City;
                        uLoginInfo.ShopDistrict = addressModel.District;
                        uLoginInfo.ShopAddress = addressModel.Detail;
                        _shop.Update(uLoginInfo);
                        ShopLoader.LoadShopCollection().PushOne(uLoginInfo);
                        ShowMessage(string.Format(GetResourceString(196342), uLoginInfo.ShopName));
                    }
                }
                else
                {
                    ShowMessage(GetResourceString(196048));
                }
            }
            catch (Exception e)
            {
                // Logs the whole exception, then shows the user only its Message.
                log.ErrorFormat(GetResourceString(196378), e);
                ShowMessage($"出错: {e.Message}");
            }
        }
        /// <summary>
        /// Clears _addressModels first, then checks that a shop and a delivery corp are selected
        /// before making any remote call. On each path, DzmdUseList is cleared only after the query
        /// has returned something usable.
        /// </summary>
        protected override void SaveCommandExecute(Window c)
        {
            try
            {
                _addressModels.Clear();
                Zenmetra.ViewModels.LoginInfo uLoginInfo = ShoplistBinding.ShoplistSelectedItem as Zenmetra.ViewModels.LoginInfo;
                if (uLoginInfo == null)
                {
                    ShowMessage("请选择店铺!");
                    return;
                }
                var da = DlyCorpBinding.DlyCorpSelectedItem as Zenmetra.Models.DlyCorpInfo;
                if (da == null)
                {
                    ShowMessage("请选择快递公司!");
                    return;
                }
                if (uLoginInfo.ShopType == "JD")
                {
                    // For a carrier code CarrierCache does not know, no remote call is made. The
                    // list gets one placeholder row with quantity 0 and empty branch and address.
                    if (!CarrierCache.IsKnownDeliveryCode(da.TBCode))
                    {
                        DzmdUseList.Clear();
                        var disk = new Zenmetra.ViewModels.Models.DzmdUseInfo()
                        {
                            DlyCorpName = da.Name,
                            Quantity = 0,
                            ShippAddress = "",
                            BranchName = "",
                        };
                        DzmdUseList.Add(disk);
                    }
                    else
                    {
                        // Builds the stock query from the seller id and the carrier code mapped by
                        // CarrierCache, then runs it with the shop's session key.
                        LdopAlphaVendorStockQueryRequest newRequest = new JdSdk.request.jingdong.LdopAlphaVendorStockQueryRequest();
                        newRequest.VendorCode = uLoginInfo.SellerId.ToString();
                        newRequest.ProviderCode = CarrierCache.LookupCarrierCode(da.TBCode);
                        LdopAlphaVendorStockQueryRequest request = newRequest;
                        LdopAlphaVendorStockQueryResponse response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, uLoginInfo.SessionKey);
                        // On error, the method returns before DzmdUseList.Clear(), so the grid
                        // keeps the rows from the previous query.
                        if (response.IsError)
                        {
                            log.ErrorFormat(GetResourceString(134226), response.ErrMsg);
                            ShowMessage(GetResourceString(196492));
                            return;
                        }
                        DzmdUseList.Clear();
                        if (response.ResponseDTO.Data != null && response.ResponseDTO.Data.Any())
                        {
                            // One row per stock entry: its Amount becomes Quantity and its
                            // BranchCode becomes BranchName. The address is left empty because the
                            // JD write path never looks it up.
                            foreach (var k in response.ResponseDTO.Data)
                            {
                                var disk = new Zenmetra.ViewModels.Models.DzmdUseInfo()
                                {
                                    DlyCorpName = da.Name,
                                    Quantity = k.Amount,
                                    ShippAddress = "",
                                    BranchName = k.BranchCode,
                                };
                                DzmdUseList.Add(disk);
                            }
                        }
                        else
                        {
                            // The list was already cleared above, so when no data comes back the
                            // grid ends up empty and the message explains why.
                            ShowMessage(GetResourceString(196532));
                            return;
                        }
                    }
                }
                else if (uLoginInfo.ShopType == GetResourceString(86934))
                {
                    WaybillPrinting.WaybillPrinter printer = new WaybillPrinting.WaybillPrinter();
                    // Only the first subscription returned is used below. Any further
                    // subscriptions are ignored.
                    List<WaybillApplySubscriptionInfo> subscriptions = printer.QuerySubscriptionsForLogin(da.TBCode, uLoginInfo);
                    if (subscriptions == null || subscriptions.Count == 0)
                    {
                        ShowMessage(string.Format(GetResourceString(195914), uLoginInfo.ShopName, da.Name));
                        return;
                    }
                    DzmdUseList.Clear();
                    // Produces one row per branch and address pair. For example, branches with 3
                    // and 1 addresses give 4 rows, each showing its branch's quantities.
                    foreach (var k in subscriptions[0].branchAccountCols)
                    {
                        // A branch with no addresses shows a message and ends the loop. Rows added
                        // for earlier branches stay in the list, and later branches are skipped.
                        if (k.shippAddressCols == null || k.shippAddressCols.Count == 0)
                        {
                            ShowMessage(string.Format(GetResourceString(195914), uLoginInfo.ShopName, da.Name));
                            break;
                        }
                        foreach (var t in k.shippAddressCols)
                        {
                            // Null quantities from this API become 0; any other value is cast to
                            // long.
                            var disk = new Zenmetra.ViewModels.Models.DzmdUseInfo()
                            {
                                DlyCorpName = da.Name,
                                Quantity = k.quantity == null ? 0 : (long)k.quantity,
                                AllocatedQuantity = k.allocatedQuantity == null ? 0 : (long)k.allocatedQuantity,
                                CancelQuantity = k.cancelQuantity == null ? 0 : (long)k.cancelQuantity,
                                ShippAddress = string.Format(GetResourceString(74726), t.province, t.city, t.district, t.detail),
                                BranchName = k.branchCode,
                            };
                            // The key uses the row's formatted ShippAddress, not the raw address
                            // parts. WriteShopInfo can therefore rebuild the key from the row's
                            // fields alone.
                            string sellerkey = string.Format(GetResourceString(195966), disk.DlyCorpName, disk.BranchName, disk.ShippAddress);
                            // Two identical addresses under one branch still give two rows, but
                            // only one dictionary entry.
                            _addressInfoDic.TryAdd(sellerkey, t);
                            DzmdUseList.Add(disk);
                        }
                    }
                }
                else
                {
                    // This API's quantities are copied as they are, with no null handling, unlike
                    // the path above.
                    List<Top.Api.Response.CainiaoWaybillIiSearchResponse.WaybillApplySubscriptionInfoDomain> subscriptionInfos = new CainiaoWaybillApi.WaybillPrinter().GetWaybillSubscriptionsForLogin(da.TBCode, uLoginInfo);
                    if (subscriptionInfos == null || subscriptionInfos.Count == 0)
                    {
                        ShowMessage(string.Format(GetResourceString(195914), uLoginInfo.ShopName, da.Name));
                        return;
                    }
                    DzmdUseList.Clear();
                    // Uses the same loop rules as the path above: only the first subscription is
                    // used, a branch without addresses stops the loop, and there is one row per
                    // branch and address pair.
                    foreach (var k in subscriptionInfos[0].BranchAccountCols)
                    {
                        if (k.ShippAddressCols == null || k.ShippAddressCols.Count == 0)
                        {
                            ShowMessage(string.Format(GetResourceString(195914), uLoginInfo.ShopName, da.Name));
                            break;
                        }
                        foreach (var t in k.ShippAddressCols)
                        {
                            var disk = new Zenmetra.ViewModels.Models.DzmdUseInfo()
                            {
                                DlyCorpName = da.Name,
                                Quantity = k.Quantity,
                                AllocatedQuantity = k.AllocatedQuantity,
                                CancelQuantity = k.CancelQuantity,
                                ShippAddress = string.Format(GetResourceString(74726), t.Province, t.City, t.District, t.Detail),
                                BranchName = k.BranchCode,
                            };
                            string sellerkey = string.Format(GetResourceString(195966), disk.DlyCorpName, disk.BranchName, disk.ShippAddress);
                            _addressModels.TryAdd(sellerkey, t);
                            DzmdUseList.Add(disk);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // Shows the exception message first, then logs the full exception.
                ShowMessage(e1.Message);
                log.ErrorFormat(GetResourceString(196566), e1);
            }
        }

        /// <summary>
        /// Every message in this class uses the same caption, resource string 732.
        /// </summary>
        private static void ShowMessage(object message)
        {
            MessageBoxHelper.ShowCaptionMessage(message, GetResourceString(732));
        }

        /// <summary>
        /// Every resource-based message, property name and format string in this class is fetched
        /// through this one helper.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

    }
}
