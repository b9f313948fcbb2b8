/*
 * Sets up the trade list page once it is shown and handles several of its window actions.
 * InitializeView fills the mark combo lists, starts the notice timers, loads settings and date
 * limits, binds column helpers to the trade and shipment grids, and hooks the drag-drop, tree and
 * print events. It may also open the version tip and the guide window. The print controller it
 * subscribes to is created inside InitializeSettings, so that call has to come first. The other
 * methods open dialogs for menu and style ids, assign dropped bill numbers to the checked trades,
 * and save column layouts through the helpers set during setup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Zenmetra;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Controller;
using Zenmetra.Controller.PrintController;

namespace TradeManagement
{
    internal partial class TradeListViewModel :
        Zenmetra.ViewModels.ZenmetraViewModel
        , Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler
        , Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener
        , Zenmetra.ViewModels.NavigationEvents.INavigationListener
        , Zenmetra.ViewModels.TradeEditing.ITradeEditor
        , ReportExport.IReportExporter
    {
        /// <summary>
        /// Created once for the type and then reused. Every InitializeView call adds this same
        /// delegate to the PrintEvent of the controller that InitializeSettings has just created.
        /// </summary>
        private static System.EventHandler<Zenmetra.Controller.PrintController.CNPrintEventArgs> cnPrintHandler;
        public void InitializeView()
        {
            // Each mark list gets a leading entry with an empty label and text, inserted at index
            // 0 so it is the first choice. The flag list's entry uses a different value than the
            // other lists.
            ColorInfo = ComboBoxSources.ItemSourceFactory.ColorMarkItems();
            ColorInfo.Insert(0, new Zenmetra.ViewModels.ImageComboBoxItem("", 0xFF, ""));
            FlagInfo = ComboBoxSources.ItemSourceFactory.FlagItems();
            FlagInfo.Insert(0, new Zenmetra.ViewModels.ImageComboBoxItem("", 0x0384, ""));
            DlyInfo = ComboBoxSources.ItemSourceFactory.PrintMarkItems();
            DlyInfo.Insert(0, new Zenmetra.ViewModels.ImageComboBoxItem("", 0xFF, ""));
            ShipInfo = ComboBoxSources.ItemSourceFactory.PrintMarkItems();
            ShipInfo.Insert(0, new Zenmetra.ViewModels.ImageComboBoxItem("", 0xFF, ""));
            ShipStatuInfo = ComboBoxSources.ItemSourceFactory.DeliveryMarkItems();
            ShipStatuInfo.Insert(0, new Zenmetra.ViewModels.ImageComboBoxItem("", 0xFF, ""));
            InitNoticeTimer(new Zenmetra.Controller.NoticeController());
            InitNoticeV4Timer();
            // Must stay before the print subscription below, because it sets webSocketController,
            // which the cast further down reads.
            InitializeSettings();
            SetDateRanges();
            RegisterGridEvents();
            LoadAreaInfo();
            SetTradeColumns(new Zenmetra.Helper.ListColumnsHelper(GridTrade, (string)GetResourceText(263232)));
            SetShipColumns(new Zenmetra.Helper.ListColumnsHelper(TradeDetail, (string)GetResourceText(263254)));
            // The selected shop may be null. In that case FlagMemoSaveCaption is not set here.
            LoginInfo loginInfo = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (!(loginInfo == null))
            {
                FlagMemoSaveCaption = (string)FormatWithArg(GetResourceText(263280), GetShopTypeName(GetShopType(loginInfo)));
            }

            ThinkNoText = (string)ReadIniString(GetConfigFilePath(), GetResourceText(200854), GetResourceText(262780), GetResourceText(263220));
            ShowVersionTip();
            AddDropHandler(GridTrade, new System.Windows.DragEventHandler(OnTradeGridDrop));
            AddPreviewRightButtonHandler(GetTradeTree(), new MouseButtonEventHandler(OnTreeViewMouseButtonDown));
            GetTradeTree().SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectionChanged);

            object controller = webSocketController;
            // The null check keeps one delegate across all instances, so a later page instance
            // adds the handler created by the first call rather than a fresh one.
            if (cnPrintHandler == null)
            {
                cnPrintHandler = new System.EventHandler<Zenmetra.Controller.PrintController.CNPrintEventArgs>(HandlePrintCompleted);
            }

            ((Zenmetra.Controller.PrintController.WebSocketController)controller).PrintEvent += cnPrintHandler;

            // An empty stored value, or one equal to that resource text, opens the guide.
            // CloseSmartShip writes another resource text under this same key.
            string guideState = (string)ReadConfigValue(GetResourceText(263308));
            if (IsNullOrEmptyString(guideState) || StringEquals(guideState, GetResourceText(19572)))
            {
                IsSmartShipOpen = true;
                Guide guide = new Zenmetra.Views.Guide();
                ShowWindow(guide);
            }
        }

        private void CloseSmartShip()
        {
            try
            {
                // Writes under the key that InitializeView checks before opening the guide. If
                // saving throws, the error is logged and IsSmartShipOpen stays true, because the
                // assignment is skipped.
                SaveConfig(GetResourceText(263308), GetResourceText(20740));
                IsSmartShipOpen = false;
            }
            catch (Exception ex)
            {
                LogErrorFormat(logger, GetResourceText(263330), ex);
            }
        }

        private void ShowStyledWindow(Zenmetra.ViewModels.MainWindowStyleId styleId)
        {
            {
                // Only two ids open a window, each centered on screen. Any other id matches no
                // case and nothing happens.
                switch (styleId)
                {
                    case Zenmetra.ViewModels.MainWindowStyleId.BatchEvaluate:
                        {
                            Zenmetra.TradesBatchEvaluate batchEvaluate = new Zenmetra.TradesBatchEvaluate();
                            SetStartupLocation(batchEvaluate, System.Windows.WindowStartupLocation.CenterScreen);
                            ShowWindow(batchEvaluate);
                            break;

                        }

                    case Zenmetra.ViewModels.MainWindowStyleId.SetParams:
                        {
                            Zenmetra.SetParams setParams = new Zenmetra.SetParams();
                            SetStartupLocation(setParams, System.Windows.WindowStartupLocation.CenterScreen);
                            ShowWindow(setParams);
                            break;

                        }

                }
            }

        }

        private void OnTradeGridDrop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                // Effects are chosen by whether the dropped data holds a List<string>: Copy if so,
                // None if not. The method goes on either way and relies on the later null and
                // count checks.
                bool dataMissing = !HasDataOfType(GetDragData(e), typeof(System.Collections.Generic.List<System.String>));
                if (!dataMissing)
                {
                    SetDragEffects(e, System.Windows.DragDropEffects.Copy);
                }
                else
                {
                    SetDragEffects(e, System.Windows.DragDropEffects.None);
                }

                System.Collections.Generic.List<Zenmetra.Models.TradeInfo> selectedTrades = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
                // Example: with no rows checked the count is 0, so the message shows and the
                // dropped data is never read.
                if ((selectedTrades == null) || (CountTrades(selectedTrades) == 0))
                {
                    ShowMessage(GetResourceText(263402));
                    return;
                }

                System.Collections.Generic.List<System.String> billNos = (System.Collections.Generic.List<System.String>)GetDataOfType(GetDragData(e), typeof(System.Collections.Generic.List<System.String>));
                if ((billNos == null) || (GetStringListCount(billNos) == 0))
                {
                    ShowMessage(GetResourceText(263428));
                    return;
                }

                // Needs at least one bill number per checked trade. For example, 5 trades with 3
                // numbers stops here, while 5 trades with 7 numbers goes on with all 7 numbers
                // passed along.
                if (GetStringListCount(billNos) < CountTrades(selectedTrades))
                {
                    ShowMessage(GetResourceText(263470));
                    return;
                }

                // The confirmation text carries the checked trade count.
                string confirmText = (string)FormatWithArg(GetResourceText(263530), CountTrades(selectedTrades));
                System.Collections.Generic.List<Zenmetra.Models.TradeInfo> updatedTrades = null;
                if (ShowMessageWithButtons(confirmText, GetResourceText(134202), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    // The constructor fills updatedTrades through its out parameter, so the list
                    // is set before the dialog shows.
                    TradeUpdateProcess updateProcess = new Zenmetra.TradeUpdateProcess(selectedTrades, billNos, out updatedTrades);
                    Nullable<bool> dialogResult = updateProcess.ShowDialog();
                    // ShowDialog returns a nullable bool. This test is true only when the dialog
                    // closed with true; false or null leave the grid unchanged.
                    if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                    {
                        // Clearing the selection first means the rows marked below are the trades
                        // refused their number, found by trade number.
                        UncheckAllRows(GridTrade);
                        if (CountTrades(updatedTrades) > 0)
                        {
                            foreach (Zenmetra.Models.TradeInfo trade in updatedTrades)
                            {
                                // The searched column is named by a resource text, and
                                // HighlightRow receives whatever handle the search returns.
                                int rowHandle = FindRowByTradeNo(GridTrade, GetResourceText(19062), GetTradeNo(trade));
                                HighlightRow(GridTrade, rowHandle);
                            }

                            ShowMessage(GetResourceText(263570));
                        }

                    }

                }

            }
            catch (System.Exception ex)
            {
                // Any failure in the drop path shows a general message and logs the exception.
                ShowMessage(GetResourceText(263624));
                LogErrorFormat(logger, GetResourceText(263650), ex);
            }
        }

        private void ShowVersionTip()
        {
            // Without a current user or an overdue status there is nothing to compare, so no tip
            // is shown.
            if ((GetCurrentUser() == null) || (GetBeOverdueStatus() == null))
            {
                return;
            }

            // remaining is the ElapsedBetween result for the service end time and the current
            // server time.
            System.TimeSpan remaining = ElapsedBetween(ToDateTime(GetServiceEndTime(GetOverdueData(GetBeOverdueStatus()))), GetCurrentServerTime());
            // TimeSpan.Days counts whole days and truncates. For example, 2 days 23 hours gives 2
            // and shows the tip, while 3 days returns here.
            if (remaining.Days > 2)
            {
                return;
            }

            // With 1 or 2 days, the count goes into the formatted text. Zero or negative Days,
            // which includes any span shorter than one day, uses the fixed text.
            string tipText = remaining.Days > 0 ? (string)FormatWithArg(GetResourceText(263786), remaining.Days) : (string)GetResourceText(263730);

            MatrixVersionTip versionTip = new Zenmetra.Views.MatrixVersionTip(tipText);
            ShowWindow(versionTip);
            // The same text goes to the tip window and to the main window notice.
            ShowNotice(GetMainWindow(), tipText);
        }

        // Rebuilt from its name and caller: loads the stored settings and courier form names the page reads, and the print
        // controller InitializeView subscribes to right after (nothing else creates it).
        private void InitializeSettings()
        {
            m_SettingsSelected = appConfigService.GetModelList(null);
            RefreshDlyInfo();
            // Each call replaces the controller, and InitializeView then subscribes to this new
            // instance.
            webSocketController = new Zenmetra.Controller.PrintController.WebSocketController();
        }

        private void SetDateRanges()
        {
            // Both pickers share the same bounds, from 91 days before today to 3 days after. The
            // default span is the last 10 days up to today, so the defaults fall inside those
            // bounds.
            ToDateMaxValue = FromDateMaxValue = GetToday().AddDays(3);
            ToDateMinValue = FromDateMinValue = GetToday().AddDays(-91);
            FromDate = GetToday().AddDays(-10);
            ToDate = GetToday();
            // The date shortcut index is read from the config ini file, with 0 passed as the last
            // argument.
            ChooseDateSelectedIndex = ReadIniInt(GetConfigFilePath(), GetResourceText(75336), GetResourceText(263842), 0);
        }

        public void ClearCaches()
        {
            // Relies on the column helpers set in InitializeView. It saves the trade grid layout
            // first, then the shipment grid layout.
            SaveColumnLayout(GetTradeColumns());
            SaveColumnLayout(GetShipColumns());
        }

        private void OpenInvoiceTrades()
        {
            try
            {
                System.Collections.Generic.List<Zenmetra.Models.TradeInfo> selectedTrades = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
                // If nothing is checked, a message shows and no window opens.
                if (CountTrades(selectedTrades) == 0)
                {
                    ShowMessage(GetResourceText(263892));
                    return;
                }

                LoginInfo loginInfo;
                InvoiceTrades invoiceTrades;
                {
                    // The selected shop is passed to the invoice window together with the checked
                    // trades.
                    loginInfo = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
                    invoiceTrades = new Zenmetra.Views.InvoiceTrades(selectedTrades, loginInfo);
                }
                ShowWindow(invoiceTrades);
            }
            catch (Exception ex)
            {
                // Failures are only logged here; unlike the drop handler, no message is shown.
                LogErrorFormat(logger, GetResourceText(263920), ex);
            }
        }

        private void OpenMenuTarget(Zenmetra.ViewModels.MenuId menuId)
        {
            {
                switch (menuId)
                {
                    default:
                        {
                            // The default branch handles GoodsShortName, which opens through
                            // ShowWindow. Any other unlisted id does nothing.
                            if ((menuId == Zenmetra.ViewModels.MenuId.GoodsShortName))
                            {
                                ShowWindow(new Zenmetra.GoodsShortName());
                                break;

                            }
                            {
                                break;
                            }

                        }

                    // Both bill number ids open search windows created with no arguments.
                    case Zenmetra.ViewModels.MenuId.DzmdDlyBillNoInfo:
                        {
                            ShowWindow(new DzmdSearch());
                            break;

                        }

                    case Zenmetra.ViewModels.MenuId.DzmdDlyBillNo:
                        {
                            ShowWindow(new DzmdUseSearch());
                            break;

                        }

                }
            }

        }
    }
}
