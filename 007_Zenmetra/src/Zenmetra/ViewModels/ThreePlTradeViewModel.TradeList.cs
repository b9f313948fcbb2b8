/*
 * Loads trade records into a bindable list for this view model. RefreshTrades turns the selected
 * quick-query tab into a numeric code with GetTradeCode and resolves shop ids from the selected
 * shop, or from all shops. It passes both to LoadTrades, which builds a filter string from
 * resource fragments chosen by that code. LoadTrades then queries TradeWorker.GetModelList,
 * replaces TradeList with the result and applies ApplyTradeAttributes to each row.
 * RefreshShopListData fills ShopsBinding.ShopList and picks its first entry, and RefreshTrades
 * does nothing while no shop is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.BLL;
using Zenmetra.Models;
using log4net;
using System.Collections.ObjectModel;
using Zenmetra.Utility;
using DevExpress.Xpf.Editors.Helpers;

namespace Zenmetra.ViewModels
{
    public partial class ThreePlTradeViewModel : ZenmetraViewModel
    {
        #region 属性
        /// <summary>
        /// 销售订单列表ViewModel
        /// </summary>
        public ObservableCollection<TradeInfo> TradeList {
            // Lazily creates the backing Trades collection on first read, so reads through this
            // property never return null.
            get { return Trades ?? (Trades = new ObservableCollection<Zenmetra.Models.TradeInfo>()); }
            set
            {
                // Compares by reference, so assigning the same collection raises no notification,
                // while any new instance does, even with identical contents.
                if (Trades != value)
                {
                    Trades = value;
                    RaisePropertyChanged("TradeList");
                }
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// soIds is one shop id or a separated list of ids from RefreshTrades, and type is a code
        /// such as those from GetTradeCode (500, 502, 700 or 1100). Codes matched by no case add
        /// nothing to the filter.
        /// </summary>
        private void LoadTrades(string soIds, int type)
        {
            try
            {
                string sWhere = string.Empty;
                List<TradeInfo> temp;
                // Joining a one-element array returns soIds unchanged, so the separator fragment
                // has no effect here, and the id text is formatted straight into the first
                // fragment.
                sWhere += string.Format((string)GetResourceString(162982), string.Join((string)GetResourceString(20680), new string[] { soIds }));
                // IsDeletedList picks one of two fragments, and case 1200 repeats this choice
                // after it discards the text built so far.
                if (!IsDeletedList)
                    sWhere += GetResourceString(163044);
                else
                    sWhere += GetResourceString(163016);
                sWhere += GetResourceString(163072);
                // Empties the currently bound collection before querying, so if the query throws,
                // the view shows no rows rather than the previous result.
                TradeList.Clear();
                switch (type)
                {
                    // Codes 100, 101 and 102 build identical text: one fragment formatted with 1,
                    // after which ApplySetParams may rewrite the string through ref.
                    case 100:
                        sWhere += string.Format((string)GetResourceString(163114), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 101:
                        sWhere += string.Format((string)GetResourceString(163114), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 102:
                        sWhere += string.Format((string)GetResourceString(163114), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    // Code 300 appends two fixed fragments and does not call ApplySetParams.
                    case 300:
                        sWhere += GetResourceString(163142);
                        sWhere += GetResourceString(162962);
                        break;
                    // Codes 500 to 504 each append their own fragment, then fragment 163212
                    // formatted with 1, then pass through ApplySetParams. Tab index 0 reaches 500
                    // and tab index 1 reaches 502.
                    case 500:
                        sWhere += string.Format((string)GetResourceString(163166), 2, 6);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 501:
                        sWhere += string.Format((string)GetResourceString(163250), 1, 1);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 502:
                        sWhere += string.Format((string)GetResourceString(163342), 1, 1);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 503:
                        sWhere += string.Format((string)GetResourceString(163432), 1, 1);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    case 504:
                        sWhere += string.Format((string)GetResourceString(163522), 1, 1);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        ApplySetParams(ref sWhere);
                        break;
                    // Codes 600 to 602 share the same two fragments with arguments 2 and 1, and
                    // 601 and 602 each add one more fixed fragment. None of them calls
                    // ApplySetParams.
                    case 600:
                        sWhere += string.Format((string)GetResourceString(163114), 2);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        break;
                    case 601:
                        sWhere += string.Format((string)GetResourceString(163114), 2);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        sWhere += GetResourceString(163610);
                        break;
                    case 602:
                        sWhere += string.Format((string)GetResourceString(163114), 2);
                        sWhere += string.Format((string)GetResourceString(163212), 1);
                        sWhere += GetResourceString(163638);
                        break;
                    // Codes 700, 701 and 702 produce the same text from one three-argument
                    // fragment.
                    case 700:
                        sWhere += string.Format((string)GetResourceString(163668), 3, 1, 5);
                        break;
                    case 701:
                        sWhere += string.Format((string)GetResourceString(163668), 3, 1, 5);
                        break;
                    case 702:
                        sWhere += string.Format((string)GetResourceString(163668), 3, 1, 5);
                        break;
                    case 1000:
                        sWhere += string.Format((string)GetResourceString(163780), 1);
                        break;
                    case 1100:
                        sWhere += string.Format((string)GetResourceString(163816), 5, 105);
                        break;
                    case 1200:
                        // Uses plain assignment, not +=, so code 1200 drops the soIds filter and
                        // the deleted-state fragment built above and starts over from new
                        // fragments.
                        sWhere = string.Format((string)GetResourceString(163880), GetResourceString(163904));
                        if (!IsDeletedList)
                            sWhere += GetResourceString(163044);
                        else
                            sWhere += GetResourceString(163016);
                        sWhere += GetResourceString(163916);
                        break;
                    default:
                        break;
                }
                // Whatever the switch and ApplySetParams produced is passed as the filter
                // argument.
                temp = TradeWorker.GetModelList(sWhere, false, "", SMSType.卖家支出);
                // Assigning a new collection, rather than refilling the cleared one, goes through
                // the setter, which raises TradeList change notification because the instance
                // differs.
                TradeList = new ObservableCollection<Zenmetra.Models.TradeInfo>(temp);
                // Runs after the assignment, so attributes are applied to the items that are now
                // bound.
                TradeList.ForEach(ApplyTradeAttributes);
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so the caller's catch shows a message box for a
                // failed query.
                LogErrorFormat(logger, "加载【{0}】数据出错!", ex);
                throw;
            }
        }


        public void RefreshShopListData()
        {
            // A fresh collection is built and assigned whole, so ShopList is replaced rather than
            // changed in place.
            var ncl = new ObservableCollection<LoginInfo>();

            // Keeps shops that are not customized and pass MatchesExpectedValue, ordered by OrderByNo
            // so the first entry is the default selection.
            var loginInfos = ((LoginInfoCollection) GetCurrentContext()).List.Where(IsNotCustomizeShop).Where(MatchesExpectedValue).OrderBy(ToIntValue).ToList();

            foreach (var item in loginInfos)
            {
                ncl.Add(item);
                // IsAdvance is only ever set to true here, so a shop list with no advance login
                // leaves it at its earlier value.
                if (IsAdvanceLogin(item))
                    IsAdvance = true;
            }

            ShopsBinding.ShopList = ncl;
            // When no shop qualifies, ShoplistSelectedItem keeps whatever value it had before.
            if (ShopsBinding.ShopList.Count <= 0) return;
            // Because the list is sorted ascending by ToIntValue, the shop with the lowest value
            // becomes the selection.
            ShopsBinding.ShoplistSelectedItem = ShopsBinding.ShopList[0];
        }

       

        /// <summary>
        /// 快捷查询操作
        /// </summary>
        private int GetTradeCode()
        {
            int status = 0;
            // Example: SelectedIndex 1 gives 502, which LoadTrades handles in its 502 case, and an
            // index of 4 or -1 gives -1.
            switch (SelectedIndex)
            {
                case 0:
                    status = 500;
                    break;
                case 1:
                    status = 502;
                    break;
                case 2:
                    status = 700;
                    break;
                case 3:
                    status = 1100;
                    break;
                default:
                    status = -1;
                    break;
            }
            return status;
        }

        //刷新订单列表
        private void RefreshTrades()
        {
            // A negative code means no recognised tab, so nothing is loaded and TradeList keeps
            // its current contents.
            if (GetTradeCode() < 0) return;
            try
            {
                var selectedTabIndex = GetTradeCode();
                var select = ShopsBinding.ShoplistSelectedItem;
                // Without a selected shop, the method returns silently and no query runs.
                if (select == null) return;

                string snick;
                // A non-negative id queries that one shop, and a negative id on the selected item
                // is treated as a request for all shops.
                if (GetShopId(select) >= 0)
                {
                    int shopId = GetShopId(select);
                    snick = shopId.ToString();
                }
                else
                {
                    // Only shops for which HasShopId holds contribute, and their ids are joined
                    // with the separator fragment. For example, ids 3 and 8 become 3, then the
                    // separator, then 8.
                    snick = string.Join((string)GetResourceString(20680), ShopsBinding.ShopList.Where(HasShopId).Select(ReadShopId));
                }
                LoadTrades(snick, selectedTabIndex);
            }
            catch (Exception ex)
            {
                // Reached for failures in LoadTrades and elsewhere, such as reading shop ids.
                string msg = (string)GetExceptionMessage(ex);
                ShowMessageBox(msg, GetResourceString(129454));
                LogErrorFormat(logger, "加载销售订单数据出错!", ex);
            }
        }

        #endregion
    }
}
