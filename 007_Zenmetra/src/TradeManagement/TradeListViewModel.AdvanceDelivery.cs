/*
 * Ships the checked trades of a grid ahead of the normal flow. It first checks the shop selection,
 * the selected shops and the checked trades, showing a message and stopping at the first failure.
 * It then runs an advance check on the trades' distinct values and refreshes the logins of the
 * selected shops. Next it looks for an open DeliveryTBAdvance window to reuse, or opens a new one.
 * It ends by refreshing the grid and recording a statistic.
 */
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// These static delegates are each created on first use through the ?? assignments below
        /// and then reused by later calls.
        /// </summary>
        private static Func<LoginInfo, bool> loginFilter;
        private static Func<TradeInfo, int> tradeCountSelector;
        private static Func<int, int> intIncrement;
        private static Func<IGrouping<int, int>, int> groupCountSelector;
        private static Action<LoginInfo> loginAction;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShipSelectedTrades(GridControl c)
        {
            // CheckAdvance runs as a callback and records its result in this object's isNotAdvance
            // flag.
            AdvanceCheckState checkState = new AdvanceCheckState();
            if (c == null)
            {
                return;
            }

            LoginInfo shop = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (shop == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }

            List<LoginInfo> selectedShops = ((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops;
            // The whole command is refused if even one selected shop matches this filter, not only
            // the current shop.
            if (selectedShops.Any(loginFilter ?? (loginFilter = IsNeitherTaoBaoNorTbfx)))
            {
                ShowMessageBox(GetResourceText(267752), GetResourceText(732));
                return;
            }

            List<TradeInfo> selectedTrades = c.Ext_GetSelectedChecked<TradeInfo>(false);
            // A null list and an empty count both end with the same message.
            if (selectedTrades == null || CountTrades(selectedTrades) == 0)
            {
                ShowMessageBox(GetResourceText(166302), GetResourceText(732));
                return;
            }

            // Grouping by identity and keeping each group key yields the distinct values only. For
            // example, values 5, 5 and 7 become 5 and 7, so CheckAdvance runs twice.
            IEnumerable<int> shopIds = selectedTrades
                .Select(tradeCountSelector ?? (tradeCountSelector = ToIntValue))
                .GroupBy(intIncrement ?? (intIncrement = Identity))
                .Select(groupCountSelector ?? (groupCountSelector = GetGroupKey));
            // The flag is cleared before the checks run, so only a value set by CheckAdvance can
            // stop the shipment.
            checkState.isNotAdvance = false;
            shopIds.ForEach(checkState.CheckAdvance);
            if (checkState.isNotAdvance)
            {
                return;
            }

            List<LoginInfo> shopsToPrepare = ((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops;
            shopsToPrepare.ForEach(loginAction ?? (loginAction = RefreshLoginIfOffline));

            DeliveryTBAdvance advanceWindow = null;
            if (IsShopTaoBao(shop))
            {
                // Windows are searched only for TaoBao shops. For any other shop advanceWindow
                // stays null, so a new window always opens.
                IEnumerator windows = (IEnumerator)GetWindowEnumerator(GetApplicationWindows(GetCurrentApplication()));
                try
                {
                    while (MoveNextItem(windows))
                    {
                        Window window = (Window)App.Reporting.ApiWrappers.GetEnumeratorCurrent(windows);
                        if (!(window is DeliveryTBAdvance))
                        {
                            continue;
                        }
                        advanceWindow = (DeliveryTBAdvance)window;
                        // Only the first DeliveryTBAdvance found counts. If it is busy, the method
                        // returns before the grid refresh. Otherwise the loop breaks and that
                        // window is kept, so no new one is created.
                        if (GetDeliveryTbAdvanceIsProcessing(GetDeliveryTbAdvanceViewModel(advanceWindow)))
                        {
                            ShowMessageWithButtons(GetResourceText(166274), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                        break;
                    }
                }
                finally
                {
                    // The enumerator is disposed even when the early return above is taken.
                    IDisposable disposable = windows as IDisposable;
                    if (disposable != null)
                    {
                        DisposeResource(disposable);
                    }
                }
            }

            if (advanceWindow == null)
            {
                DeliveryTBAdvance newWindow = new DeliveryTBAdvance(selectedTrades, shop, DeliveryType.LocalSend);
                SetStartupLocation(newWindow, WindowStartupLocation.CenterScreen);
                ShowWindow(newWindow);
                // Pending background tasks run only when a new window was opened, using the shop's
                // login token.
                BackgroundTasks.BackgroundTaskRunner.RunPending(TaobaoTradeSync.DeliveryFormFilter.GetLoginToken(shop), GetResourceText(166340));
            }

            // The refresh and the statistic happen whether an existing window was reused or a new
            // one opened.
            RefreshGridData(c);
            TrackStatistic(StatisticEnums.标记发货);
        }
    }
}
