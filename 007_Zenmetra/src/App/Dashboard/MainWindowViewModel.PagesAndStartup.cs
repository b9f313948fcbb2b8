/*
 * Switches the main window between its pages and dialogs, and runs its startup sequence.
 * Trade-editing actions go to whatever page FramePageView shows, but only if that page's data
 * context implements ITradeEditor. SelectMenuButton maps a toggle button's tag to a
 * MainWindowStyleId and loads each page once into PageByStyle, reusing it after that. It then sets
 * menu visibility, the skin colour and which style buttons are checked. isExportAllowed is shared
 * state: InitializeMainWindow sets it only for the first part of startup, and SelectMenuButton
 * uses it to accept a null button and to skip toggle handling.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenmetra.ViewModels.TradeEditing;
using VisualTreeSearch;
using Zenmetra;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        /// <summary>
        /// Forwards an edit request to the current page. With no page shown, or when the page's
        /// data context is not an ITradeEditor, it does nothing. The three methods below use the
        /// same guard.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditTradeOnPage()
        {
            if (FramePageView == null)
                return;

            var dataContext = GetDataContext(FramePageView);
            if (!(dataContext is ITradeEditor))
                return;

            InvokeEditTrade(dataContext as ITradeEditor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteHighlightTradeOnPage()
        {
            if (FramePageView == null)
                return;

            var dataContext = GetDataContext(FramePageView);
            if (!(dataContext is ITradeEditor))
                return;

            InvokeDeleteHighlightTrade(dataContext as ITradeEditor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteCheckedTradeOnPage()
        {
            if (FramePageView == null)
                return;

            var dataContext = GetDataContext(FramePageView);
            if (!(dataContext is ITradeEditor))
                return;

            InvokeDeleteCheckedTrade(dataContext as ITradeEditor);
        }

        /// <summary>
        /// Passes menuId unchanged, together with the page's editor, under the same guards as the
        /// edit methods above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyGridViewMenu(GridViewMenuId menuId)
        {
            if (FramePageView == null)
                return;

            var dataContext = GetDataContext(FramePageView);
            if (!(dataContext is ITradeEditor))
                return;

            InvokeCheckedTrade(dataContext as ITradeEditor, menuId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectMenuButton(ToggleButton button)
        {
            // A null button is accepted only while isExportAllowed is true, which happens during
            // startup. Otherwise there is no tag to read, so the method stops.
            if (button == null && !isExportAllowed)
                return;

            // Order is the default selection when no button is given.
            var styleId = MainWindowStyleId.Order;
            if (button != null)
                styleId = (MainWindowStyleId)GetElementTag(button);
            activeWindowStyle = styleId;

            Page page;
            switch (styleId)
            {
                // Each page case checks PageByStyle first. A page is created from its URI only on
                // the first visit, and the same instance, with its state, is shown on later
                // visits.
                case MainWindowStyleId.Order:
                    if (!PageByStyle.ContainsKey(MainWindowStyleId.Order))
                    {
                        page = LoadComponentFromUri(new Uri((string)GetText(258066), UriKind.Relative)) as Page;
                        PageByStyle.Add(MainWindowStyleId.Order, page);
                        FramePageView = page;
                    }
                    else
                    {
                        FramePageView = PageByStyle[MainWindowStyleId.Order];
                    }
                    EditMenuVisibility = Visibility.Visible;
                    ExportTradeMenuItemVisibility = Visibility.Visible;
                    SkinColor = (string)GetText(258118);
                    break;

                case MainWindowStyleId.Trade:
                    if (!PageByStyle.ContainsKey(MainWindowStyleId.Trade))
                    {
                        page = LoadComponentFromUri(new Uri((string)GetText(258136), UriKind.Relative)) as Page;
                        PageByStyle.Add(MainWindowStyleId.Trade, page);
                        FramePageView = page;
                        // Only the first Trade visit runs these loads. Returning to the cached
                        // Trade page skips them, though LoadLeftNav still runs again after the
                        // switch.
                        LoadLeftNav();
                        LoadReptileSettings();
                    }
                    else
                    {
                        FramePageView = PageByStyle[MainWindowStyleId.Trade];
                    }
                    break;

                // Flow and Goods leave FramePageView unchanged. The style is still recorded above,
                // and the nav reload and button handling below still run.
                case MainWindowStyleId.Flow:
                case MainWindowStyleId.Goods:
                    break;

                case MainWindowStyleId.OrderHistory:
                    if (!PageByStyle.ContainsKey(MainWindowStyleId.OrderHistory))
                    {
                        page = LoadComponentFromUri(new Uri((string)GetText(258244), UriKind.Relative)) as Page;
                        PageByStyle.Add(MainWindowStyleId.OrderHistory, page);
                        FramePageView = page;
                    }
                    else
                    {
                        FramePageView = PageByStyle[MainWindowStyleId.OrderHistory];
                    }
                    LoadLeftNav();
                    EditMenuVisibility = Visibility.Collapsed;
                    ExportTradeMenuItemVisibility = Visibility.Collapsed;
                    // Clears every checked style button. If the clicked button is in
                    // MainStyleWrap, it is now unchecked, so the check below checks it again and
                    // the method returns.
                    foreach (var styleButton in VisualTreeFinder.FindChildren<ToggleButton>(MainStyleWrap))
                    {
                        if (styleButton.IsChecked == true)
                            styleButton.IsChecked = false;
                    }
                    SkinColor = (string)GetText(258310);
                    break;

                case MainWindowStyleId.Package:
                    if (!PageByStyle.ContainsKey(MainWindowStyleId.Package))
                    {
                        page = LoadComponentFromUri(new Uri((string)GetText(258188), UriKind.Relative)) as Page;
                        PageByStyle.Add(MainWindowStyleId.Package, page);
                        FramePageView = page;
                    }
                    else
                    {
                        FramePageView = PageByStyle[MainWindowStyleId.Package];
                    }
                    break;

                // Member hides the edit and export menu items, as OrderHistory does. Order shows
                // them, while Trade and Package keep whatever the previous page set.
                case MainWindowStyleId.Member:
                    if (!PageByStyle.ContainsKey(MainWindowStyleId.Member))
                    {
                        page = LoadComponentFromUri(new Uri((string)GetText(258328), UriKind.Relative)) as Page;
                        PageByStyle.Add(MainWindowStyleId.Member, page);
                        FramePageView = page;
                    }
                    else
                    {
                        FramePageView = PageByStyle[MainWindowStyleId.Member];
                    }
                    EditMenuVisibility = Visibility.Collapsed;
                    ExportTradeMenuItemVisibility = Visibility.Collapsed;
                    SkinColor = (string)GetText(258406);
                    break;
            }

            LoadLeftNav();

            // During startup the toggle states are left as they are.
            if (isExportAllowed)
                return;

            // An unchecked button is checked, and the method ends without touching the others.
            // Only an already checked button causes the other checked buttons in MainStyleWrap to
            // be cleared.
            if (button.IsChecked == false)
            {
                button.IsChecked = true;
                return;
            }

            foreach (var styleButton in VisualTreeFinder.FindChildren<ToggleButton>(MainStyleWrap))
            {
                if (styleButton != button && styleButton.IsChecked == true)
                    styleButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Opens a separate window or runs an action for the given style without changing
        /// FramePageView. The style is recorded even for ids that have no case here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenStyleDialog(MainWindowStyleId styleId)
        {
            activeWindowStyle = styleId;

            switch (styleId)
            {
                case MainWindowStyleId.Question:
                    // A missing login token is replaced by an empty string before it is formatted
                    // into the text passed to TryStartProcess.
                    var loginToken = (string)GetLoginToken();
                    TryStartProcess(FormatText(GetText(240196), loginToken ?? ""));
                    break;

                case MainWindowStyleId.BatchEvaluate:
                    var batchEvaluate = new TradesBatchEvaluate();
                    SetWindowStartupLocation(batchEvaluate, WindowStartupLocation.CenterScreen);
                    ShowWindow(batchEvaluate);
                    break;

                case MainWindowStyleId.SetParams:
                    var setParams = new SetParams();
                    SetWindowStartupLocation(setParams, WindowStartupLocation.CenterScreen);
                    ShowWindow(setParams);
                    break;

                case MainWindowStyleId.Spread:
                    ShowConfirmDialog(GetText(258424), GetText(732));
                    break;

                case MainWindowStyleId.Guide:
                    var guide = new Guide();
                    ShowWindow(guide);
                    break;

                case MainWindowStyleId.Label:
                    // The new-group window gets the shop currently selected in ShopsBinding, cast
                    // to LoginInfo.
                    ShowMainWindow(new AddNewTradeGroup(null, (LoginInfo)GetSelectedShoplistItem(ShopsBinding), AddNewGroupType.Add));
                    break;
            }
        }

        /// <summary>
        /// Order matters here. isExportAllowed is true only while the command runs with a null
        /// parameter and while the settings and skin items load, so SelectMenuButton can accept a
        /// null button during that time. The flag is cleared before the config and system tip load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeMainWindow()
        {
            // The shops' notices and the trade reminders start with the window.
            StartLoadingNotices();
            Zenmetra.Controller.MessageController.InitTimer();
            isExportAllowed = true;
            MainWindowStyleButtonClickCommand.Execute(null);
            LoadReptileSettings();
            LoadSkinItems();
            isExportAllowed = false;
            AppConfigLoad();
            LoadSystemTip();
        }
    }
}
