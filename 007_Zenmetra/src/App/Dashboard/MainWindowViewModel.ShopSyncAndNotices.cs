/*
 * Syncs the seller sessions reported by the API into local shop records, inserting new ones or
 * refreshing existing ones. It also loads the system tip, the user image setting and the per-shop
 * notices, and prunes the left navigation list. Several members work through the data context of
 * the page in FramePageView: navigation changes and button commands reach that page only if its
 * context implements the matching interface. RefreshPageCounts can be called from any thread
 * because it queues the refresh command on the main window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.ButtonCommands;
using PddServices;
using Serialization;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 获取店铺信息
        /// </summary>
        private void SyncSellerShops()
        {
            // Without a default source the method returns before any API call, so no shop is
            // touched.
            if (GetDefaultSource() == null)
                return;

            try
            {
                ApiResult<string> resUser = ZenmetraApiService.GetEidInfo();

                if (IsApiResultOk(resUser))
                {
                    if (IsBlankText(resUser.data))
                    {
                        LogError(Logger, GetText(258440));
                    }
                    else
                    {
                        // Any exception from here on, including one raised partway through the
                        // loop, is logged by the catch below, and the remaining sessions are
                        // skipped.
                        var openSoList = PayloadDecoder.DeserializePayload<List<SellerSession>>(resUser.data);
                        Shop shop = new Shop();
                        foreach (var item in openSoList)
                        {
                            LoginInfo loginInfo = null;
                            // The shop is matched on the session token and seller nick, which are
                            // the same values a new login gets as its type and ident.
                            ShopInfo shopInfo = (ShopInfo)FindShopBy(shop, GetSessionToken(item), GetSellerNick(item));
                            // A live match only has its session fields refreshed and saved, with
                            // no new record; the access token is stored encrypted.
                            if (shopInfo != null && !IsShopDeleted(shopInfo))
                            {
                                //设置最新状态
                                SetShopSellerId(shopInfo, GetSessionUserId(item));
                                SetShopSessionId(shopInfo, GetSessionId(item));
                                SetShopRefreshTime(shopInfo, GetCurrentTime());
                                SetShopApiLicence(shopInfo, EncryptText(GetAccessToken(item)));
                                UpdateShop(shop, shopInfo);
                                continue;
                            }

                            // A match that is marked deleted is not revived in place: its data
                            // seeds a new login that is added as a fresh record below.
                            if (shopInfo != null)
                            {
                                loginInfo = new LoginInfo(shopInfo);
                            }
                            else
                            {
                                loginInfo = new LoginInfo();
                                SetShopType(loginInfo, GetSessionToken(item));
                                SetShopIdent(loginInfo, GetSellerNick(item));
                            }

                            HandleShopEvent(loginInfo);
                            SetLoginSessionKey(loginInfo, GetSessionGuid(item));
                            SetShopSellerId(loginInfo, GetSessionUserId(item));
                            SetShopRefreshTime(loginInfo, GetCurrentTime());
                            // New records take their licence from the encrypted session guid,
                            // while the refresh path above uses the access token.
                            SetShopApiLicence(loginInfo, EncryptText(GetSessionGuid(item)));
                            SetShopSessionId(loginInfo, GetSessionId(item));
                            int result = AddShopRecord(shop, loginInfo);
                            // The id returned by AddShopRecord is stored on the login so it can be used
                            // later.
                            SetShopId(loginInfo, result);
                        }
                    }
                }
                else
                {
                    LogErrorFormat(Logger, GetText(258536), GetApiResultCode(resUser), GetApiResultMessage(resUser));
                }
            }
            catch (Exception ex)
            {
                LogErrorFormat(Logger, GetText(258632), ex);
            }
        }

        public void SetWaitMessage(string msg)
        {
            WaitMsg = msg;
        }

        public void SetSelectedNode(PropertyNodeItem node)
        {
            // Ignoring null or the already selected node means listeners are only told about a
            // real change.
            if (node == null || node == SelectedNode)
                return;

            SelectedNode = node;

            // The selection is still stored when no page is shown; only the notification is
            // skipped.
            if (FramePageView == null)
                return;

            object dataContext = GetDataContext(FramePageView);
            if (dataContext is INavigationListener)
                InvokeLeftNavChange(dataContext as INavigationListener);
        }

        /// <summary>
        /// 会员标签
        /// </summary>
        /// <param name="model"></param>
        public void ApplyMemberRank(HisMemberSystemRankInfo model)
        {
            MemberRankFilter filter = new MemberRankFilter();
            filter.model = model;
            // Only the direct children of the first member tree root are searched, and the first
            // match gets the tag; no match leaves the tree unchanged.
            var item = MemberTreeNodes[0].Children.FirstOrDefault(filter.Matches);
            if (item == null)
                return;

            SetNodeTag(item, filter.model);
        }

        public void HandleWindowLoaded(Window window)
        {
        }

        private void LoadSystemTip()
        {
            ApiResult<string> response = ZenmetraApiService.GetUserInfo();
            bool success = IsApiResultOk(response);
            // On failure SystemTip and SystemTipContent keep whatever values they held before.
            if (success)
            {
                SystemTip = PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.SystemTip>(response.data);
                SystemTipContent = (string)GetSystemTipContent(SystemTip);
            }
        }

        private void AppConfigLoad()
        {
            // This default stays in place when the config key is missing or the lookup throws, so
            // UserProImage is always assigned.
            string userProImage = (string)GetText(258714);
            try
            {
                AppConfig config = new AppConfig();
                AppConfigInfo model = (AppConfigInfo)FindAppConfigByKey(config, GetText(153786));
                if (model != null)
                {
                    userProImage = (string)GetAppConfigValue(model);
                }
            }
            catch (Exception e)
            {
                LogError(Logger, ConcatText(GetText(258770), GetExceptionMessage(e)));
            }
            UserProImage = userProImage;
        }

        // Trade and refund sync call these from their own threads when they changed trades: the
        // page shown reloads its trade counts, on the window's thread.
        public void HandleInitialize() { RefreshPageCounts(); }

        public void HandleActivate() { }

        public void HandleDeactivate() { RefreshPageCounts(); }

        private void RefreshPageCounts()
        {
            // BeginInvoke queues the call and returns at once, so the calling sync thread does not
            // wait while DispatchButton runs on the window's thread.
            Zenmetra.MainWindow.GetInstance().Dispatcher.BeginInvoke(new Action<ButtonId>(DispatchButton), ButtonId.RefreshTradeCount);
        }

        public void HandleShutdown() { }

        /// <summary>
        /// 设置左侧菜单
        /// </summary>
        /// <param name="setParam">Setparam-信息</param>
        public void SetLeftNav(SetParamInfo setParam)
        {
            // Walking backwards keeps the indexes still to be visited valid after a removal. Each
            // item has one id, so at most one removal applies per item.
            for (int removeIndex = CountNavItems(LeftNav.NavList) - 1; removeIndex >= 0; removeIndex--)
            {
                MainLeftNavItem di = LeftNav.NavList[removeIndex];

                if (GetLeftNavItemId(di) == 400)
                    RemoveLeftNavItemAt(LeftNav.NavList, removeIndex);

                // Item 300 stays only when setParam is present with Cod equal to 1, and item 200
                // only when PrepaidDeposit equals 1; item 400 is always removed. For example, Cod
                // 1 with PrepaidDeposit 0 leaves 300 and removes 200 and 400, and a null setParam
                // removes all three.
                if (!(setParam != null && GetSetParamCod(setParam) == 1) && GetLeftNavItemId(di) == 300)
                    RemoveLeftNavItemAt(LeftNav.NavList, removeIndex);

                if (!(setParam != null && GetPrepaidDeposit(setParam) == 1) && GetLeftNavItemId(di) == 200)
                    RemoveLeftNavItemAt(LeftNav.NavList, removeIndex);
            }
        }

        private void DispatchButton(ButtonId buttonId)
        {
            if (FramePageView == null)
                return;

            object dataContext = GetDataContext(FramePageView);
            // Pages whose context lacks the handler interface silently ignore the command.
            if (dataContext is IButtonMenuHandler)
                InvokeButtonHandler(dataContext as IButtonMenuHandler, buttonId);
        }

        /// <summary>
        /// An item counts as top level when its parent id is zero.
        /// </summary>
        private static bool HasNoParent(object value) => GetFilterParentId(value) == 0;

        /// <summary>
        /// The casts in these helpers throw InvalidCastException if they get any other type.
        /// </summary>
        private static void InvokeButtonHandler(object c, ButtonId d) => ((IButtonMenuHandler)c).ButtonMenuItemClickCommandExecute(d);

        private static object GetSkinName(object c) => ((SkinItemViewModel)c).Name;

        private void OnTreeViewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The click may land on a child element inside the item template, so the visual tree
            // is walked up to the enclosing item; a click outside any item hides the trade filter.
            TreeViewItem treeViewItem = FindVisualParent<TreeViewItem>(GetOriginalSource(e) as DependencyObject) as TreeViewItem;
            if (treeViewItem == null)
            {
                TradeFilterVisibility = Visibility.Collapsed;
                return;
            }

            MainLeftNavItem mainLeftNav = (MainLeftNavItem)GetHeader(treeViewItem);
            if (GetNavTag(mainLeftNav) is TradeFilterInfo)
            {
                SelectedNavItem = mainLeftNav;
                TradeFilterVisibility = Visibility.Visible;
                FocusElement(treeViewItem);
                // Marking the event handled stops it from routing further once a trade filter item
                // has been selected and focused.
                SetEventHandled(e, true);
            }
            else
            {
                TradeFilterVisibility = Visibility.Collapsed;
            }
        }

        private static bool IsNotCustomizedShop(object value) => !IsShopCustomized(value);

        private static int GetShopSortOrder(object value) => GetShopOrderNo(value);

        private void LoadNotices()
        {
            try
            {
                // The list is replaced before the loop, so notices from an earlier load never
                // carry over.
                Notices = new List<Zenmetra.Common.Models.NoticeBase>();
                foreach (var userInfo in PendingLogins)
                {
                    Zenmetra.BLL.Notice noticeService = (Zenmetra.BLL.Notice)NoticeService;
                    string condition = (string)GetText(68748);
                    int shopId = GetShopId(userInfo);

                    var membershipList = noticeService.GetNoticeInfos(condition, shopId.ToString());
                    foreach (var notice in membershipList)
                    {
                        if (IsEmptyText(GetNoticeMsgJson(notice)))
                            continue;
                        var n = JsonConvert.DeserializeObject<Zenmetra.Common.Models.NoticeBase>((string)GetNoticeMsgJson(notice));
                        // Notices whose title lacks the required prefix are skipped, and the break
                        // keeps at most one notice per pending login: the first one that matches.
                        if (!StartsWithText(GetNoticeTitle(n), GetText(258866)))
                            continue;
                        Notices.Add(n);
                        break;
                    }
                }
                // Hidden rather than Collapsed keeps the layout space reserved when there are no
                // notices. If an exception is thrown earlier, Notices may be partly filled and
                // this visibility is not updated.
                IsVisibility = GetNoticeCount(Notices) > 0 ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LogErrorFormat(Logger, GetText(258874), ex);
            }
        }

        /// <summary>
        /// Compares the skin's name with a fixed text to detect the default skin; the helper casts
        /// to SkinItemViewModel.
        /// </summary>
        private static bool IsDefaultSkin(object value) => AreTextEqual(GetSkinName(value), GetText(258962));

        /// <summary>
        /// Has no body, so calling it changes no state.
        /// </summary>
        private static void ResetStatics()
        {
        }
    }
}
