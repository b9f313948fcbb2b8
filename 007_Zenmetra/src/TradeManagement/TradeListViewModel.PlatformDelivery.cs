/*
 * Opens a delivery window for the trades checked in a grid, choosing the window class from the
 * platform of the single shop selected in the main view. DispatchSelectedTrades runs four passes
 * over the same LoginInfo: it validates the shop selection, makes sure the shop (or the cloud
 * account) is logged in, looks for an open delivery window of that platform that is still busy,
 * and then creates or reuses a window. The per-platform branches in these passes are else-if
 * chains in a fixed order, so the first matching IsShop… predicate decides the path. Any early
 * return leaves the grid and statistics untouched.
 */
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Grid;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;

namespace TradeManagement
{
    internal partial class TradeListViewModel
    {
        /// <summary>
        /// 按店铺平台打开发货窗口
        /// </summary>
        /// <param name="c"></param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DispatchSelectedTrades(GridControl c)
        {
            // A null grid returns silently, before any shop check or message box.
            if (c == null)
            {
                return;
            }

            // The explicit cast throws if the selected shop object is not a LoginInfo; a null
            // selection passes through the cast and is caught on the next line.
            LoginInfo loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (loginInfo == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }

            // The selected shops are counted separately from the single selected shop above, so
            // one shop must be active and the multi-selection list may hold at most one entry; a
            // count of 0 or 1 passes.
            if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }

            string shopIdent;
            System.Tuple<bool, string> loginResult;

            // First pass: only the Taobao/Tbfx, MGJ, Zhe800 and 1688 shops get a platform login
            // here, and only when IsLoginOnline reports them offline; every other platform skips
            // straight to the window search.
            if (IsShopTaoBao(loginInfo) || IsShopTbfx(loginInfo))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    // loginInfo is passed by ref, so after a successful login every later step,
                    // including the window search and the window constructors, uses whatever
                    // instance the login flow put back.
                    if (!TBShopReptile.LoginTaoBao(ref loginInfo, out shopIdent, (string)GetResourceText(92730)))
                    {
                        return;
                    }
                    // When StringNotEquals returns true for the ident the main window holds for
                    // this shop and the ident the login returned, the method stops without a
                    // message, so a login into a different account cannot open this shop's
                    // delivery window.
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginInfo), shopIdent))
                    {
                        return;
                    }
                }
            }
            else if (IsShopMGJ(loginInfo))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    // Only Item1 of the returned tuple decides whether to continue; a false result
                    // returns silently.
                    loginResult = MgjLogin.LoginFlow.ShowLoginWindow(ref loginInfo, (string)GetResourceText(132876));
                    if (!loginResult.Item1)
                    {
                        return;
                    }
                }
            }
            else if (IsShopZhe800(loginInfo))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    // Same pattern as the MGJ branch: a false Item1 ends the method with no
                    // message.
                    loginResult = Zhe800Shops.Zhe800Gateway.ShowLoginDialog(ref loginInfo, (string)GetResourceText(190180));
                    if (!loginResult.Item1)
                    {
                        return;
                    }
                }
            }
            else if (IsShop1688(loginInfo))
            {
                if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    // Unlike the Taobao branch, the shopIdent returned here is not compared with
                    // the ident held for the shop.
                    if (!Zenmetra.ShopLogin.LoginFlow.RunLoginFlow(ref loginInfo, out shopIdent, (string)GetResourceText(82236)))
                    {
                        return;
                    }
                }
            }

            // One reference per platform; each stays null unless the matching branch of the search
            // below finds an open window of that type, and a null value later means a new window
            // should be created.
            DeliveryTBV2 deliveryTbV2 = null;
            DeliveryJD deliveryJd = null;
            DeliveryZhe800 deliveryZhe800 = null;
            DeliveryMogujieV2 deliveryMogujie = null;
            DeliveryXiaoDian deliveryXiaoDian = null;
            DeliveryMatrix deliveryMatrix = null;
            DeliveryFY deliveryFy = null;
            DeliveryFXW deliveryFxw = null;
            DeliveryYL deliveryYl = null;
            Delivery1688 delivery1688 = null;
            DeliveryPDD deliveryPdd = null;
            DeliveryYZ deliveryYz = null;
            DeliveryWHD deliveryWhd = null;

            // Second pass: for the shop's platform, scan the application's open windows for one of
            // that platform's delivery window class and refuse to continue while it reports
            // IsProcessing, so two delivery runs for the same platform cannot overlap.
            if (IsShopTaoBao(loginInfo) || IsShopTbfx(loginInfo))
            {
                // Each branch stops at the first window of the matching type in
                // Application.Current.Windows order; any further windows of that type are not
                // inspected.
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryTBV2))
                    {
                        continue;
                    }
                    // The found window is kept even when idle, which makes the third pass skip
                    // creating a second window of this type.
                    deliveryTbV2 = (DeliveryTBV2)window;
                    if (GetDeliveryTbV2IsProcessing(GetDeliveryTbV2ViewModel(deliveryTbV2)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // Reaching the break means the window exists and is idle; the method goes on
                    // with it.
                    break;
                }
            }
            else if (IsShopJD(loginInfo))
            {
                // The JD, Zhe800, MGJ and XiaoDian branches follow the same scan-and-block
                // pattern, differing only in window class and the view-model getter used to read
                // the busy flag.
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryJD))
                    {
                        continue;
                    }
                    deliveryJd = (DeliveryJD)window;
                    if (GetDeliveryJdViewModel(deliveryJd).IsProcessing)
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopZhe800(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryZhe800))
                    {
                        continue;
                    }
                    deliveryZhe800 = (DeliveryZhe800)window;
                    if (GetDeliveryZhe800ViewModel(deliveryZhe800).IsProcessing)
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopMGJ(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryMogujieV2))
                    {
                        continue;
                    }
                    deliveryMogujie = (DeliveryMogujieV2)window;
                    if (GetDeliveryMogujieV2IsProcessing(GetDeliveryMogujieV2ViewModel(deliveryMogujie)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopXiaoDian(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryXiaoDian))
                    {
                        continue;
                    }
                    deliveryXiaoDian = (DeliveryXiaoDian)window;
                    if (GetDeliveryXiaoDianIsProcessing(GetDeliveryXiaoDianViewModel(deliveryXiaoDian)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopMogujie(loginInfo) || IsShopMeilishuo(loginInfo) || IsShopDd(loginInfo) || IsShopYouZan(loginInfo)
                || IsShopFeiNiu(loginInfo) || IsShopMatrixPlatform(loginInfo) || IsShopAmazon(loginInfo) || IsShopWx(loginInfo)
                || IsShopShopex(loginInfo) || IsShopEcShop(loginInfo))
            {
                // This group of platforms needs the cloud account rather than a shop login: when
                // AuthClient reports no session, a LoginCloud dialog is shown first. ShowDialog
                // returns a nullable bool, so only an explicit false aborts; true or null continue
                // to the window search.
                if (!ApiClientSupport.AuthClient.IsLoggedIn())
                {
                    LoginCloud loginCloud = new LoginCloud();
                    if (loginCloud.ShowDialog() == false)
                    {
                        return;
                    }
                }
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryMatrix))
                    {
                        continue;
                    }
                    deliveryMatrix = (DeliveryMatrix)window;
                    if (GetDeliveryMatrixIsProcessing(GetDeliveryMatrixViewModel(deliveryMatrix)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopQmfx(loginInfo))
            {
                // The Qmfx and FenXiaoWang branches repeat the same cloud login gate before
                // scanning for their own window class.
                if (!ApiClientSupport.AuthClient.IsLoggedIn())
                {
                    LoginCloud loginCloud = new LoginCloud();
                    if (loginCloud.ShowDialog() == false)
                    {
                        return;
                    }
                }
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryFY))
                    {
                        continue;
                    }
                    deliveryFy = (DeliveryFY)window;
                    if (GetDeliveryFyIsProcessing(GetDeliveryFyViewModel(deliveryFy)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopWhd(loginInfo))
            {
                // The Whd, Yl, 1688, Pdd and Yz branches have no login gate and only scan for a
                // busy window. Jx shops have no branch in this pass, so they are never blocked
                // here.
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryWHD))
                    {
                        continue;
                    }
                    deliveryWhd = (DeliveryWHD)window;
                    if (GetDeliveryWhdIsProcessing(GetDeliveryWhdViewModel(deliveryWhd)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopFenXiaoWang(loginInfo))
            {
                if (!ApiClientSupport.AuthClient.IsLoggedIn())
                {
                    LoginCloud loginCloud = new LoginCloud();
                    if (loginCloud.ShowDialog() == false)
                    {
                        return;
                    }
                }
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryFXW))
                    {
                        continue;
                    }
                    deliveryFxw = (DeliveryFXW)window;
                    if (GetDeliveryFxwIsProcessing(GetDeliveryFxwViewModel(deliveryFxw)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopYl(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryYL))
                    {
                        continue;
                    }
                    deliveryYl = (DeliveryYL)window;
                    if (GetDeliveryYlIsProcessing(GetDeliveryYlViewModel(deliveryYl)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShop1688(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is Delivery1688))
                    {
                        continue;
                    }
                    delivery1688 = (Delivery1688)window;
                    if (GetDelivery1688IsProcessing(GetDelivery1688ViewModel(delivery1688)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopPdd(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryPDD))
                    {
                        continue;
                    }
                    deliveryPdd = (DeliveryPDD)window;
                    if (GetDeliveryPddIsProcessing(GetDeliveryPddViewModel(deliveryPdd)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }
            else if (IsShopYz(loginInfo))
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryYZ))
                    {
                        continue;
                    }
                    deliveryYz = (DeliveryYZ)window;
                    if (GetDeliveryYzIsProcessing(GetDeliveryYzViewModel(deliveryYz)))
                    {
                        ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    break;
                }
            }

            // The checked rows are read only after the login and busy checks, so a user may finish
            // a login dialog and only then be told that no trade is selected.
            List<TradeInfo> trades = GridControlExtensions.Ext_GetSelectedChecked<TradeInfo>(c, false);
            // A null or empty list is treated the same: message box and return before any window
            // opens, with no refresh.
            if (trades == null || trades.Count == 0)
            {
                ShowMessageBox(GetResourceText(166302), GetResourceText(732));
                return;
            }

            // Every platform branch below receives this same delivery type value; nothing in this
            // method picks a different one.
            DeliveryType currentDeliveryType = DeliveryType.淘宝普通发货;

            // Third pass: create the platform's window when the search found none. Only the JD and
            // Zhe800 branches hand the new trades to an already open idle window; for the other
            // branches an open idle window is left as it is and the selected trades are not passed
            // anywhere, yet the grid refresh and statistic below still run.
            if (IsShopTaoBao(loginInfo) || IsShopTbfx(loginInfo))
            {
                if (deliveryTbV2 == null)
                {
                    // IsLoginAdvance picks between two Taobao window classes taking the same
                    // trades, shop and delivery type; both are centred on screen and both queue a
                    // background task.
                    if (IsLoginAdvance(loginInfo))
                    {
                        DeliveryTBAdvance deliveryTB = new DeliveryTBAdvance(trades, loginInfo, currentDeliveryType);
                        SetStartupLocation(deliveryTB, WindowStartupLocation.CenterScreen);
                        ShowWindow(deliveryTB);
                        // The background task is keyed by a token derived from loginInfo and runs
                        // after the window is shown; the two Taobao variants differ only in the
                        // resource text passed here.
                        BackgroundTasks.BackgroundTaskRunner.RunPending(TaobaoTradeSync.DeliveryFormFilter.GetLoginToken(loginInfo), GetResourceText(166340));
                    }
                    else
                    {
                        DeliveryTBV2 deliveryTBV2 = new DeliveryTBV2(trades, loginInfo, currentDeliveryType);
                        SetStartupLocation(deliveryTBV2, WindowStartupLocation.CenterScreen);
                        ShowWindow(deliveryTBV2);
                        BackgroundTasks.BackgroundTaskRunner.RunPending(TaobaoTradeSync.DeliveryFormFilter.GetLoginToken(loginInfo), GetResourceText(166364));
                    }
                }
            }
            else if (IsShopJD(loginInfo))
            {
                // JD windows take the trades through InitChoice on their view model instead of the
                // constructor, so the same call serves both a new window and one found open by the
                // search.
                if (deliveryJd == null)
                {
                    deliveryJd = new DeliveryJD(loginInfo);
                    GetDeliveryJdViewModel(deliveryJd).InitChoice(trades, currentDeliveryType);
                    ShowWindow(deliveryJd);
                }
                else
                {
                    // Reusing the idle window replaces its choice with the current selection
                    // rather than opening a second JD window.
                    GetDeliveryJdViewModel(deliveryJd).InitChoice(trades, currentDeliveryType);
                }
            }
            else if (IsShopZhe800(loginInfo))
            {
                if (deliveryZhe800 == null)
                {
                    deliveryZhe800 = new DeliveryZhe800(loginInfo);
                    GetDeliveryZhe800ViewModel(deliveryZhe800).InitChoice(trades, currentDeliveryType);
                    ShowWindow(deliveryZhe800);
                }
                else
                {
                    GetDeliveryZhe800ViewModel(deliveryZhe800).InitChoice(trades, currentDeliveryType);
                }
            }
            else if (IsShopMGJ(loginInfo))
            {
                // The MGJ and XiaoDian windows take the trades in the constructor and are centred
                // on screen; the JD, Zhe800 and later windows are shown without setting a startup
                // location here.
                if (deliveryMogujie == null)
                {
                    deliveryMogujie = new DeliveryMogujieV2(trades, loginInfo, currentDeliveryType);
                    SetStartupLocation(deliveryMogujie, WindowStartupLocation.CenterScreen);
                    ShowWindow(deliveryMogujie);
                }
            }
            else if (IsShopXiaoDian(loginInfo))
            {
                if (deliveryXiaoDian == null)
                {
                    deliveryXiaoDian = new DeliveryXiaoDian(trades, loginInfo, currentDeliveryType);
                    SetStartupLocation(deliveryXiaoDian, WindowStartupLocation.CenterScreen);
                    ShowWindow(deliveryXiaoDian);
                }
            }
            else if (IsShopMogujie(loginInfo) || IsShopMeilishuo(loginInfo) || IsShopDd(loginInfo) || IsShopYouZan(loginInfo)
                || IsShopFeiNiu(loginInfo) || IsShopMatrixPlatform(loginInfo) || IsShopAmazon(loginInfo) || IsShopWx(loginInfo)
                || IsShopShopex(loginInfo) || IsShopEcShop(loginInfo))
            {
                if (deliveryMatrix == null)
                {
                    deliveryMatrix = new DeliveryMatrix(trades, loginInfo, currentDeliveryType);
                    ShowWindow(deliveryMatrix);
                }
            }
            else if (IsShopQmfx(loginInfo))
            {
                if (deliveryFy == null)
                {
                    deliveryFy = new DeliveryFY(trades, loginInfo);
                    ShowWindow(deliveryFy);
                }
            }
            else if (IsShopWhd(loginInfo))
            {
                if (deliveryWhd == null)
                {
                    deliveryWhd = new DeliveryWHD(trades, loginInfo);
                    ShowWindow(deliveryWhd);
                }
            }
            else if (IsShopJx(loginInfo))
            {
                // Jx has no reference variable and no busy check, so each call opens another
                // DeliveryJX window.
                DeliveryJX deliveryJx = new DeliveryJX(trades, loginInfo);
                ShowWindow(deliveryJx);
            }
            else if (IsShopFenXiaoWang(loginInfo))
            {
                if (deliveryFxw == null)
                {
                    deliveryFxw = new DeliveryFXW(trades, loginInfo);
                    ShowWindow(deliveryFxw);
                }
            }
            else if (IsShopYl(loginInfo))
            {
                if (deliveryYl == null)
                {
                    deliveryYl = new DeliveryYL(trades, loginInfo);
                    ShowWindow(deliveryYl);
                }
            }
            else if (IsShop1688(loginInfo))
            {
                if (delivery1688 == null)
                {
                    delivery1688 = new Delivery1688(trades, loginInfo);
                    ShowWindow(delivery1688);
                }
            }
            else if (IsShopPdd(loginInfo))
            {
                if (deliveryPdd == null)
                {
                    deliveryPdd = new DeliveryPDD(trades, loginInfo);
                    ShowWindow(deliveryPdd);
                }
            }
            else if (IsShopYz(loginInfo))
            {
                if (deliveryYz == null)
                {
                    deliveryYz = new DeliveryYZ(trades, loginInfo);
                    ShowWindow(deliveryYz);
                }
            }

            // Reached by every path that passes the selection check, including shops that match
            // none of the branches above and branches that opened no window.
            RefreshGridData(c);
            // The statistic is recorded once per call that gets this far, whether a window was
            // created, reused or left unchanged.
            TrackStatistic(StatisticEnums.标记发货);
        }
    }
}
