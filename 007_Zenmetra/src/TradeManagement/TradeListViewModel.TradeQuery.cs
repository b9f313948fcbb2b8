/*
 * Builds one query string for the trade list and runs it. The string starts empty and grows in a
 * fixed order: the selected shops, the deleted-state checkbox, the selected left-navigation item's
 * id, and the chosen date range. Each piece is a formatted resource text passed with the current
 * string through ResolveBinding. The finished string goes to tradeService.GetModelList, and the
 * rows go to the LoadTrades(list) overload. AppendParamCondition reads a stored JSON setting and
 * may add two more fragments, and several navigation ids use it.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    partial class TradeListViewModel : ZenmetraViewModel,
        Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler,
        Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener,
        Zenmetra.ViewModels.NavigationEvents.INavigationListener,
        Zenmetra.ViewModels.TradeEditing.ITradeEditor,
        ReportExport.IReportExporter
    {
        /// <summary>
        /// Turns each selected shop into an int id. Because it is static, it is set to ToInt on the
        /// first LoadTrades call of any instance and reused after that.
        /// </summary>
        private static Func<LoginInfo, int> loginCountSelector;
        #region Private Method
        private void LoadTrades()
        {
            try
            {
                //用户信息
                var loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
                // Every later step replaces sql with what ResolveBinding returns for the current
                // sql and a new fragment, so the order of the steps shapes the final query.
                string sql = string.Empty;

                var selectedShops = ((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops;
                if (loginCountSelector == null)
                {
                    loginCountSelector = ToInt;
                }
                // With no shops selected this is an empty array, and the string.Join below then
                // inserts an empty list into the fragment.
                int[] shopIds = selectedShops.Select(loginCountSelector).ToArray();

                if (loginInfo != null)
                {
                    // The shop ids are joined with the separator from resource text 20680, for
                    // example ids 3 and 7 become "3", separator, "7". They then fill the single
                    // placeholder of resource text 162982.
                    sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(162982), string.Join((string)GetResourceText(20680), shopIds)));
                }

                // A deleted-state fragment is always added: 163016 when the box is checked, 163044
                // when it is not.
                if (ResolveDeletedChecked())
                {
                    sql = (string)ResolveBinding(sql, GetResourceText(163016));
                }
                else
                {
                    sql = (string)ResolveBinding(sql, GetResourceText(163044));
                }

                Zenmetra.Models.MainLeftNavItem navData = (Zenmetra.Models.MainLeftNavItem)GetSelectedLeftNavItem(GetMainViewModel());

                // A null navigation item, or one whose id is 0, adds no state filter.
                if (navData != null && GetNavItemId(navData) != 0)
                {
                    int state = GetNavItemId(navData);

                    // There is no default branch, so any id not listed below leaves sql as it is.
                    switch (state)
                    {
                        case 100:
                        case 101:
                        case 102:
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163114), 1));
                            AppendParamCondition(ref sql);
                            break;
                        // Ids 200 to 203 share fragments 248408 and 162962. Ids 201, 202 and 203
                        // also add 248434, formatted with 0, 1 and 2 in that order.
                        case 200:
                            sql = (string)ResolveBinding(sql, GetResourceText(248408));
                            sql = (string)ResolveBinding(sql, GetResourceText(162962));
                            break;
                        case 201:
                            sql = (string)ResolveBinding(sql, GetResourceText(248408));
                            sql = (string)ResolveBinding(sql, GetResourceText(162962));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(248434), 0));
                            break;
                        case 202:
                            sql = (string)ResolveBinding(sql, GetResourceText(248408));
                            sql = (string)ResolveBinding(sql, GetResourceText(162962));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(248434), 1));
                            break;
                        case 203:
                            sql = (string)ResolveBinding(sql, GetResourceText(248408));
                            sql = (string)ResolveBinding(sql, GetResourceText(162962));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(248434), 2));
                            break;
                        case 300:
                            sql = (string)ResolveBinding(sql, GetResourceText(163142));
                            sql = (string)ResolveBinding(sql, GetResourceText(162962));
                            break;
                        // Ids 500 to 504 begin the same way. The all-paid checkbox picks 272460
                        // formatted with 2, 1, 6, or 163166 formatted with 2, 6, and each of these
                        // ids later adds 163212 with 1 and calls AppendParamCondition.
                        case 500:
                            {
                                if (ResolveAllPaidChecked())
                                {
                                    sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272460), 2, 1, 6));
                                }
                                else
                                {
                                    sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163166), 2, 6));
                                }
                                sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                                string fieldString = (string)ReadConfigValue(GetResourceText(119076));
                                if (!IsBlankText(fieldString))
                                {
                                    // Invalid JSON makes this throw. The outer catch then logs the
                                    // error and no query is run.
                                    var serachParam = JsonConvert.DeserializeObject<Zenmetra.Models.SetParamInfo>(fieldString);
                                    // Together with AppendParamCondition, the stored setting gives
                                    // three outcomes for id 500. A deposit value of 1 adds 272514.
                                    // A value of 0, or a blank setting, adds 162902 and 162962.
                                    // Any other value adds neither.
                                    if (GetPrepaidDeposit(serachParam) == 1)
                                    {
                                        // This step goes through ResolveTradeValue, not
                                        // ResolveBinding, with 272514 formatted with 2, 1.
                                        sql = (string)ResolveTradeValue(sql, FormatWithArgs(GetResourceText(272514), 2, 1));
                                    }
                                }
                                AppendParamCondition(ref sql);
                            }
                            break;
                        case 501:
                            if (ResolveAllPaidChecked())
                            {
                                sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272460), 2, 1, 6));
                            }
                            else
                            {
                                sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163166), 2, 6));
                            }
                            // Ids 501 to 504 differ only here. They use fragment 163250, 163342,
                            // 163432 or 163522, each formatted with 1, 1, and placed between the
                            // paid fragment and 163212.
                            sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163250), 1, 1));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref sql);
                            break;
                        case 502:
                            if (ResolveAllPaidChecked())
                            {
                                sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272460), 2, 1, 6));
                            }
                            else
                            {
                                sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163166), 2, 6));
                            }
                            sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163342), 1, 1));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref sql);
                            break;
                        case 503:
                            if (ResolveAllPaidChecked())
                            {
                                sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272460), 2, 1, 6));
                            }
                            else
                            {
                                sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163166), 2, 6));
                            }
                            sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163432), 1, 1));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref sql);
                            break;
                        case 504:
                            if (ResolveAllPaidChecked())
                            {
                                sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272460), 2, 1, 6));
                            }
                            else
                            {
                                sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163166), 2, 6));
                            }
                            sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163522), 1, 1));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            AppendParamCondition(ref sql);
                            break;
                        case 600:
                            // Ids 600 to 602 use 163114 with 2, while ids 100 to 102 use it with
                            // 1, and then add 163212. Ids 601 and 602 also add 163610 and 163638.
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163114), 2));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            break;
                        case 601:
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163114), 2));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            sql = (string)ResolveBinding(sql, GetResourceText(163610));
                            break;
                        case 602:
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163114), 2));
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163212), 1));
                            sql = (string)ResolveBinding(sql, GetResourceText(163638));
                            break;
                        case 700:
                        case 701:
                        case 702:
                            // Ids 700 to 702 add one fragment, resource text 163668 formatted with
                            // 3, 1, 5.
                            sql = (string)ResolveBinding(sql, FormatText(GetResourceText(163668), 3, 1, 5));
                            break;
                        case 1000:
                            sql = (string)ResolveBinding(sql, FormatWithArg(GetResourceText(163780), 1));
                            break;
                        case 1100:
                            sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(163816), 5, 105));
                            break;
                        case 1200:
                            // For id 1200 sql is overwritten, not extended. The shop and
                            // deleted-state filters built above are dropped, the deleted-state
                            // fragment is added again, and then 163916 is added. The date filter
                            // below still applies.
                            sql = (string)FormatWithArg(GetResourceText(163880), GetResourceText(163904));
                            if (ResolveDeletedChecked())
                            {
                                sql = (string)ResolveBinding(sql, GetResourceText(163016));
                            }
                            else
                            {
                                sql = (string)ResolveBinding(sql, GetResourceText(163044));
                            }
                            sql = (string)ResolveBinding(sql, GetResourceText(163916));
                            break;
                    }
                }

                // The date range is applied only while the date button is visible, using the
                // format string from resource text 107360.
                if (BtnChooseDateVisibility == System.Windows.Visibility.Visible)
                {
                    string fromDate = FromDate.ToString((string)GetResourceText(107360));
                    // ToDate is moved forward one day before formatting, so an end date on day N
                    // is passed as day N+1.
                    string toDate = ToDate.AddDays(1).ToString((string)GetResourceText(107360));
                    // Index 0 uses 272656 with the two dates. Any other index uses 272740 and also
                    // passes MySqlMaxDate as a third argument.
                    if (ChooseDateSelectedIndex != 0)
                    {
                        sql = (string)ResolveBinding(sql, FormatText(GetResourceText(272740), fromDate, toDate, Zenmetra.Models.ConstInfo.MySqlMaxDate));
                    }
                    else
                    {
                        sql = (string)ResolveBinding(sql, FormatWithArgs(GetResourceText(272656), fromDate, toDate));
                    }
                }

                var listTradeInfoData = tradeService.GetModelList(sql, false, "", 0);

                // This calls the overload that takes the fetched list, not this method again.
                this.LoadTrades(listTradeInfoData);
            }
            catch (Exception ex)
            {
                // Any exception in building or running the query is logged with resource text
                // 163936, and the list is not reloaded.
                LogErrorFormat(logger, GetResourceText(163936), ex);
            }
        }

        /// <summary>
        /// Adds fragments 162902 and 162962 to sql_where, in that order, but only when the stored
        /// setting under key 119076 is blank or has a prepaid-deposit value of 0. Because the
        /// parameter is passed by ref, the caller's string is replaced.
        /// </summary>
        private void AppendParamCondition(ref string sql_where)
        {
            bool isPagerInIt;
            string fieldString = (string)ReadConfigValue(GetResourceText(119076));
            if (IsBlankText(fieldString))
            {
                isPagerInIt = true;
            }
            else
            {
                // Invalid JSON throws out of this method, and the catch in LoadTrades handles it.
                Zenmetra.Models.SetParamInfo serachParam = JsonConvert.DeserializeObject<Zenmetra.Models.SetParamInfo>(fieldString);
                // Only the value 0 counts. A value of 1, or any other nonzero value, leaves
                // sql_where unchanged.
                isPagerInIt = (0 == GetPrepaidDeposit(serachParam));
            }
            if (isPagerInIt)
            {
                sql_where = (string)ResolveBinding(sql_where, GetResourceText(162902));
                sql_where = (string)ResolveBinding(sql_where, GetResourceText(162962));
            }
        }

        #endregion Private Method
    }
}
