/*
 * Computes the trade count shown on a left-navigation item and supplies small static helpers that
 * other code can pass as predicates, selectors and callbacks over trades, delivery forms, shops
 * and logins. RefreshTradeCount reads the selected shops from the main view model, builds a
 * condition text from fixed resource strings chosen by the item's id, asks the trade service for a
 * count, and stores both the number and its display text on the item. The file also opens a print
 * preview on the main window's dispatcher when printing completes, and reloads the courier form
 * name list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zenmetra.Models;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;

namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// Static delegate wrapping ToIntKey, created on first use in RefreshTradeCount and then
        /// shared by every instance.
        /// </summary>
        private static Func<Zenmetra.ViewModels.LoginInfo, int> loginSortKey;
        private void RefreshTradeCount(MainLeftNavItem navItem)
        {
            // Returns before any lookup, so for these items the stored count and its text stay as
            // they were.
            if (navItem == null || GetNavItemId(navItem) == 0 || GetNavItemTag(navItem) is TradeFilterInfo) //只刷新父级的count
            {
                return;
            }
            try
            {
                // The selected shop only decides whether the shop part of the condition is added;
                // its own fields are not read.
                var selectedShop = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
                string tex = string.Empty;
                // If SelectedShops is null, the Select below throws and the catch block logs the
                // error.
                List<Zenmetra.ViewModels.LoginInfo> shops = ((Zenmetra.ViewModels.ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops;
                if (loginSortKey == null)
                {
                    loginSortKey = new Func<Zenmetra.ViewModels.LoginInfo, int>(ToIntKey);
                }
                // Example: selected shops whose keys are 3 and 7 give [3, 7], which the next step
                // joins with the resource separator and formats into resource 162982.
                var shopIds = shops.Select(loginSortKey).ToArray();
                if (selectedShop != null)
                {
                    // With no selected shop, tex stays empty and the switch starts from an empty
                    // string.
                    tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(162982), string.Join((string)GetResourceText(20680), shopIds)));
                }

                if (navItem != null && GetNavItemId(navItem) != 0)
                {
                    int navId = GetNavItemId(navItem);
                    // Each id maps to a fixed sequence of parts folded into tex through
                    // ResolveBinding; ids 100–102 and 700–702 share branches, and unlisted ids
                    // keep only the shop part.
                    switch (navId)
                    {
                        case 100:
                        case 101:
                        case 102:
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163114), 1));
                            // AppendParamCondition takes tex by reference and changes it in place;
                            // only the 100–102 and 500–504 branches call it.
                            AppendParamCondition(ref tex);
                            break;
                        case 200:
                            tex = (string)ResolveBinding(tex, GetResourceText(248408));
                            tex = (string)ResolveBinding(tex, GetResourceText(162962));
                            break;
                        case 201:
                            tex = (string)ResolveBinding(tex, GetResourceText(248408));
                            tex = (string)ResolveBinding(tex, GetResourceText(162962));
                            // Ids 201, 202 and 203 build the same parts and differ only in the
                            // argument 0, 1 or 2 given to resource 248434.
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(248434), 0));
                            break;
                        case 202:
                            tex = (string)ResolveBinding(tex, GetResourceText(248408));
                            tex = (string)ResolveBinding(tex, GetResourceText(162962));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(248434), 1));
                            break;
                        case 203:
                            tex = (string)ResolveBinding(tex, GetResourceText(248408));
                            tex = (string)ResolveBinding(tex, GetResourceText(162962));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(248434), 2));
                            break;
                        case 300:
                            tex = (string)ResolveBinding(tex, GetResourceText(163142));
                            tex = (string)ResolveBinding(tex, GetResourceText(162962));
                            break;
                        case 500:
                            {
                                // Ids 500–504 all begin with resource 163166 formatted with 2 and
                                // 6 and end with resource 163212 formatted with 1; 501–504 each
                                // insert one extra resource between them.
                                tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163166), 2, 6));
                                tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                                // The configuration value is deserialized only when it is not
                                // blank, so a missing setting just skips the optional part.
                                string setParamJson = (string)ReadConfigValue(GetResourceText(119076));
                                if (!IsBlankText(setParamJson))
                                {
                                    var setParams = JsonConvert.DeserializeObject<SetParamInfo>(setParamJson);
                                    // The extra part is added only when the prepaid deposit value
                                    // equals 1, and it goes through ResolveTradeValue rather than
                                    // ResolveBinding.
                                    if (GetPrepaidDeposit(setParams) == 1)
                                    {
                                        tex = (string)ResolveTradeValue(tex, FormatWithArgs(GetResourceText(272514), 2, 1));
                                    }
                                }
                                AppendParamCondition(ref tex);
                                break;
                            }
                        case 501:
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163166), 2, 6));
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163250), 1, 1));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref tex);
                            break;
                        case 502:
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163166), 2, 6));
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163342), 1, 1));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref tex);
                            break;
                        case 503:
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163166), 2, 6));
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163432), 1, 1));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref tex);
                            break;
                        case 504:
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163166), 2, 6));
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163522), 1, 1));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref tex);
                            break;
                        case 600:
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163114), 2));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            break;
                        case 601:
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163114), 2));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            tex = (string)ResolveBinding(tex, GetResourceText(163610));
                            break;
                        case 602:
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163114), 2));
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163212), 1));
                            tex = (string)ResolveBinding(tex, GetResourceText(163638));
                            break;
                        case 700:
                        case 701:
                        case 702:
                            tex = (string)ResolveBinding(tex, FormatText(GetResourceText(163668), 3, 1, 5));
                            break;
                        case 1000:
                            tex = (string)ResolveBinding(tex, FormatWithArg(GetResourceText(163780), 1));
                            break;
                        case 1100:
                            tex = (string)ResolveBinding(tex, FormatWithArgs(GetResourceText(163816), 5, 105));
                            break;
                        case 1200:
                            // Here tex is assigned directly instead of folded, so the shop part
                            // built above is not kept for id 1200.
                            tex = (string)FormatWithArg(GetResourceText(163880), GetResourceText(163904));
                            tex = (string)ResolveBinding(tex, GetResourceText(163916));
                            break;
                        default:
                            break;
                    }
                }

                // The finished condition text is the only input to the count query besides the
                // trade service.
                int count = GetTradeCountByCode(tradeService, tex);
                SetTradeCount(navItem, count);
                // Example: a count of 999 shows "999", while 1000 shows the text of resource
                // 248660 instead of the number.
                SetTradeCountText(navItem, count > 999 ? (string)GetResourceText(248660) : count.ToString());
            }
            catch (Exception ex)
            {
                // Any failure while building or querying is logged with the logger, and the item's
                // count and text are not updated.
                LogErrorFormat(logger, GetResourceText(163936), ex);
            }
        }

        /// <summary>
        /// Casts the event arguments to CNPrintEventArgs, so other argument types throw; the
        /// preview is opened on the main window's dispatcher rather than on the calling thread.
        /// </summary>
        private static void HandlePrintCompleted(object sender, object args)
        {
            var loader = new PreviewLoader();
            loader.PrintArgs = (Zenmetra.Controller.PrintController.CNPrintEventArgs)args;
            // OpenPreview takes no parameters, hence the empty argument array.
            App.Orders.TradeFieldAccessors.InvokeOnDispatcher(App.Orders.TradeFieldAccessors.GetDispatcher(GetMainWindow()), new Action(loader.OpenPreview), new object[0]);
        }

        /// <summary>
        /// True only for audit status 0; a trade that is neither 0 nor 1 fails both this and
        /// IsAudited.
        /// </summary>
        private static bool IsUnaudited(object item)
        {
            return GetAuditStatus((global::Zenmetra.Models.TradeInfo)item) == 0;
        }

        /// <summary>
        /// True only for audit status 1.
        /// </summary>
        private static bool IsAudited(object item)
        {
            return GetAuditStatus((global::Zenmetra.Models.TradeInfo)item) == 1;
        }

        /// <summary>
        /// Reloads the courier form names after the template settings change.
        /// </summary>
        public void RefreshDlyInfo()
        {
            // A new collection is assigned before filling, so names from an earlier load do not
            // remain.
            DlyFormList = new System.Collections.ObjectModel.ObservableCollection<string>();
            ((Zenmetra.BLL.UserDlyForms)userDlyFormsService).GetList().ForEach(AddDelayedForm);
        }

        /// <summary>
        /// ForEach callback for RefreshDlyInfo: adds one form's name to DlyFormList, which must
        /// already exist.
        /// </summary>
        private void AddDelayedForm(UserDlyFormsInfo form)
        {
            DlyFormList.Add((string)GetDlyFormName(form));
        }

        /// <summary>
        /// A filter counts as top level when its parent id is 0.
        /// </summary>
        private static bool IsTopLevelFilter(object item)
        {
            return App.Dashboard.MainWindowViewModel.GetFilterParentId(item) == 0;
        }

        /// <summary>
        /// Casts the item to TradeInfo and returns its data JSON as a string.
        /// </summary>
        private static string GetDataJsonText(object item)
        {
            return (string)GetDataJson((global::Zenmetra.Models.TradeInfo)item);
        }

        /// <summary>
        /// Negation of IsNullOrEmptyString, usable as a filter predicate.
        /// </summary>
        private static bool IsNotEmptyValue(object value)
        {
            return !IsNullOrEmptyString(value);
        }

        /// <summary>
        /// Deserializes the given JSON text into a TradeDataJsonModel using Newtonsoft.
        /// </summary>
        private static TradeDataJsonModel ParseTradeData(object json)
        {
            return JsonConvert.DeserializeObject<TradeDataJsonModel>((string)json);
        }

        /// <summary>
        /// The null check runs before the cast, so a null item yields false instead of reaching the
        /// tag lookup.
        /// </summary>
        private static bool HasNonEmptyValue(object item)
        {
            return item != null && !IsNullOrEmptyString(GetMogujieItemTypeTag((global::Zenmetra.ViewModels.Models.TradeDataJsonModel)item));
        }

        /// <summary>
        /// Sets the item's delivery form to an empty string rather than null.
        /// </summary>
        private static void ClearValue(object item)
        {
            SetDlyForm(item, "");
        }

        /// <summary>
        /// Joins the prefix, the corp's code and resource 20680, the same text used as the shop id
        /// separator in RefreshTradeCount.
        /// </summary>
        private static string GetValueByKey(object prefix, object corp)
        {
            return (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(prefix, GetUserDlyCorpTbCode(corp), GetResourceText(20680));
        }

        /// <summary>
        /// True only for form type 1.
        /// </summary>
        private static bool IsKindOne(object form)
        {
            return GetDlyFormMdType(form) == 1;
        }

        /// <summary>
        /// True only for form type 3; forms of any other type fail both this and IsKindOne.
        /// </summary>
        private static bool IsKindThree(object form)
        {
            return GetDlyFormMdType(form) == 3;
        }

        /// <summary>
        /// True only when the shop is neither of the two shop kinds tested.
        /// </summary>
        private static bool IsNeitherTaoBaoNorTbfx(object shop)
        {
            return !IsShopTaoBao(shop) && !IsShopTbfx(shop);
        }

        /// <summary>
        /// Returns the trade's shop id, for use as a projection key.
        /// </summary>
        private static int ToIntValue(object trade)
        {
            return GetTradeShopId(trade);
        }

        /// <summary>
        /// Identity selector for grouping integers by their own value.
        /// </summary>
        private static int Identity(int value)
        {
            return value;
        }

        /// <summary>
        /// Selector that reduces an integer group to its key.
        /// </summary>
        private static int GetGroupKey(IGrouping<int, int> group)
        {
            return group.Key;
        }

        /// <summary>
        /// Refreshes the login only when it is not online; online logins are left alone.
        /// </summary>
        private static void RefreshLoginIfOffline(object login)
        {
            if (!OrderFulfillment.TradeSyncViewModel.IsLoginOnline(login))
            {
                RefreshLogin(login);
            }
        }

        /// <summary>
        /// True when the trade's delivery bill number is null or empty.
        /// </summary>
        private static bool IsEmptyResult(object trade)
        {
            return IsNullOrEmptyString(GetTradeDlyBillNo(trade));
        }
    }
}
