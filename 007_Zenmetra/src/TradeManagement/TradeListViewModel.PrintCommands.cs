/*
 * Lets the user print, preview and re-sync the trades checked in the trade grid, and either import
 * a copy of each or open one for editing. Each action first collects the checked rows from
 * GridTrade and stops with a message when none are checked. The print and preview paths resolve a
 * delivery form or template and hand the trades to the websocket controller or
 * PrintTemplateHelper. The preview paths refresh m_SettingsSelected from appConfigService before
 * merging trades with TradeMerger. Reload and import run modal process dialogs over the same
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using Filtering;
using PrintTools;
using TemplatePrinting;
namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {

        #region 按钮事件
        #region 打印配送

        /// <summary>
        /// 手动打印
        /// </summary>
        private void PrintSelectedTrades()
        {
            // Any failure while resolving the form or printing is shown as a generic message and
            // logged with the exception.
            try
            {
                List<TradeInfo> selTrades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>());
                if (selTrades.Count == 0)
                {
                    ShowMessage(GetResourceText(165374));
                    return;
                }

                // Only the first checked trade is printed; its form is used even when several rows
                // are checked.
                TradeInfo trade = selTrades[0];
                string ifid = (string)GetDlyForm(trade);
                // With no form on the trade, the user picks one in SelDly, which is passed the
                // selection count; if the dialog is cancelled, ifid stays empty.
                if (string.IsNullOrEmpty(ifid))
                {
                    var selDly = new SelDly(selTrades.Count, selTrades.Count, 0);
                    if (selDly.ShowDialog() == true)
                    {
                        ifid = (string)Zenmetra.ViewModels.ThreePlTradeViewModel.GetSelectedNormalItem(GetSelDlyViewModel(selDly));
                    }
                }

                // The template file is looked up from the trade's form, and a null result ends the
                // print with a message naming ifid.
                KDPrintTemplateFile printTemplateFile = (KDPrintTemplateFile)Zenmetra.ViewModels.ThreePlTradeViewModel.GetBoundValue(GetDlyForm(trade));
                if (printTemplateFile == null)
                {
                    ShowMessage(FormatWithArg(GetResourceText(165398), ifid));
                    return;
                }

                KDPrintTemplate printTemplate = (KDPrintTemplate)PrintDlyAndInvoiceViewModelV2.LoadPrintTemplate(PrintDlyAndInvoiceViewModel.GetTemplateFilename(printTemplateFile));
                UserDlyFormsInfo userDlyForms = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, ifid);
                // Printing continues only when the form's md type is 1 or 3; any other value,
                // including that of a form not found by name, stops with a message.
                if (GetDlyFormMdType(userDlyForms) != 1 && GetDlyFormMdType(userDlyForms) != 3)
                {
                    ShowMessage(GetResourceText(165438));
                    return;
                }

                ((Zenmetra.Controller.PrintController.WebSocketController)webSocketController).Print(trade, printTemplate, true, userDlyForms, false);
            }
            catch (System.Exception ex)
            {
                ShowMessage(GetResourceText(165478));
                LogErrorFormat(logger, GetResourceText(165524), ex);
            }
        }

        #region print预览菜鸟模板
        /// <summary>
        /// 预览菜鸟
        /// </summary>
        /// <param name="param"></param>
        private void ShowCaiNiaoTemplate(CnWorkType param)
        {
            try
            {
                var selTrades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>());

                if (selTrades.Count == 0)
                {
                    ShowMessage(GetResourceText(165374));
                    return;
                }

                // The settings are re-read on every preview so that the merge uses the current
                // configuration.
                m_SettingsSelected = appConfigService.GetModelList(null);
                // Checked trades are merged before the dialog is shown, so it gets the merged
                // list, not the raw rows.
                var trades = TradeMerger.MergeTrades(selTrades, false, 0, m_SettingsSelected, true);

                // The shop currently selected in the main view is passed along with the merged
                // trades and the work type.
                SelectCaiNiaoCustomerTemplate selTemplate = new SelectCaiNiaoCustomerTemplate(trades, param, (ShopInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel())));

                selTemplate.ShowDialog();

            }
            catch (System.Exception ex)
            {
                ShowMessage(GetResourceText(165478));
                LogErrorFormat(logger, GetResourceText(266582), ex);
            }
        }
        #endregion

        /// <summary>
        /// 预览快递单
        /// </summary>
        private void PreviewdeliveryPrinter()
        {
            int startIndex = 0, endIndex = 0;
            string key = null;
            // Start and end indexes come from configuration and fall back to 0 when the value
            // can't be read as an integer.
            startIndex = ObjectConversion.Conversions.ToInt32OrDefault(ReadConfigValue(GetResourceText(139052)), 0);
            endIndex = ObjectConversion.Conversions.ToInt32OrDefault(ReadConfigValue(GetResourceText(139080)), 0);

            var selTrades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>());
            SelDly selDly = null;
            Dictionary<string, List<TradeInfo>> Dic = null;
            List<TradeInfo> list = null;

            if (selTrades == null || selTrades.Count <= 0)
            {
                ShowMessageWithButtons(GetResourceText(164106), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            m_SettingsSelected = appConfigService.GetModelList(null);
            // Trades are grouped by delivery form name, giving one list per form.
            Dic = PrintCheckHelper.GroupTradesByForm(selTrades);

            // A group under the resource-text key 1146 makes the user choose a template in SelDly;
            // otherwise the first group's form is used.
            if (Dic.ContainsKey((string)GetResourceText(1146)))
            {
                list = Dic[(string)GetResourceText(1146)];
                selDly = new SelDly(0, 0, 1);
                if (selDly.ShowDialog() == true)
                {
                    // Confirming the dialog without picking a template stops here, before the
                    // statistic is recorded.
                    if (GetSelectedTemplateFile(GetSelDlyViewModel(selDly)) == null)
                    {
                        ShowMessageWithButtons(GetResourceText(266682), GetResourceText(129454), MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    key = (string)PrintDlyAndInvoiceViewModel.GetTemplateName(GetSelectedTemplateFile(GetSelDlyViewModel(selDly)));
                    // The trades of the 1146 group are moved under the chosen template's name,
                    // appended if that group already exists, and the 1146 group is then removed.
                    if (!Dic.ContainsKey(key))
                    {
                        Dic.Add(key, list);
                    }
                    else
                    {
                        foreach (TradeInfo tr in Dic[(string)GetResourceText(1146)])
                        {
                            Dic[key].Add(tr);
                        }
                    }
                    Dic.Remove((string)GetResourceText(1146));

                    try
                    {
                        // All checked trades are merged and printed with the chosen template, not
                        // just those that were in the 1146 group.
                        List<TradeInfo> trades = TradeMerger.MergeTrades(selTrades, false, 0, m_SettingsSelected, true);
                        PrintTemplateHelper.PrintTrades(GetSelectedTemplateFile(GetSelDlyViewModel(selDly)), trades, startIndex, endIndex);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage(TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(ex));
                    }
                }
            }
            else
            {
                try
                {
                    // Only the first key in the dictionary's enumeration order is taken; the other
                    // groups are not looked at.
                    foreach (KeyValuePair<string, List<TradeInfo>> pair in Dic)
                    {
                        key = pair.Key;
                        break;
                    }

                    KDPrintTemplateFile viewForm = (KDPrintTemplateFile)Zenmetra.ViewModels.ThreePlTradeViewModel.GetBoundValue(key);

                    if (viewForm == null)
                    {
                        // An unbound form name ends the preview with a message naming it, and no
                        // statistic is recorded.
                        ShowMessageBox(FormatWithArg(GetResourceText(266712), key), GetResourceText(732));
                        return;
                    }
                    // Every checked trade is merged and printed with that one form's template.
                    PrintTemplateHelper.PrintTrades(viewForm, TradeMerger.MergeTrades(selTrades, false, 0, m_SettingsSelected, true), startIndex, endIndex);
                }
                catch (Exception ex)
                {
                    ShowMessage(TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(ex));
                }
            }
            // Recorded on a cancelled dialog and after a caught exception, but not on the early
            // returns above.
            TrackStatistic(StatisticEnums.预览快递单);
        }
        #endregion



        #region 同步刷新
        private void LoginAndReloadTrades()
        {
            var dispatcherAccess = new DispatcherAccess();
            LoginInfo loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));

            // Only shops for which IsShopTbfx or IsShopTaoBao is true can be re-synced.
            if (!(IsShopTbfx(loginInfo) || IsShopTaoBao(loginInfo)))
            {
                ShowMessage(GetResourceText(266756));
                return;
            }

            // An offline shop must log in first; a failed login, or one whose login name differs
            // from the shop identity, ends the sync without a message.
            if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
            {
                string loginName;
                if (!TBShopReptile.LoginTaoBao(ref loginInfo, out loginName, (string)GetResourceText(92730)))
                {
                    return;
                }
                if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginInfo), loginName))
                {
                    return;
                }
            }

            // The login check runs before the selection check, so a login can be asked for even
            // when no trade is checked.
            var selTrades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>());
            if (selTrades.Count == 0)
            {
                ShowMessage(GetResourceText(266776));
                return;
            }

            dispatcherAccess.tradereload = new TradeReloadProcess(selTrades, loginInfo);
            // OnCompleted is hooked up before the modal dialog is shown, so the completion event
            // is not missed.
            dispatcherAccess.tradereload.viewModel.ComplatedChangeEvent += dispatcherAccess.OnCompleted;
            dispatcherAccess.tradereload.ShowDialog();
        }
        #endregion



        #region 订单导入
        private void ImportOrEditTrades()
        {
            var selTrades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>());
            if (selTrades.Count == 0)
            {
                ShowMessage(GetResourceText(262316));
                return;
            }

            SelectTimes selNum = new SelectTimes();
            // Going on unless the result is false lets a null dialog result through as well as
            // true.
            if (selNum.ShowDialog() != false)
            {
                int importTimes = GetSelectTimesNumber(GetSelectTimesViewModel(selNum));
                TradeImportProcess tradeImport = new TradeImportProcess(selTrades, importTimes);
                if (tradeImport.ShowDialog() == true)
                {
                    // Editing is offered only when exactly one trade is imported once (1 trade × 1
                    // time); 2 trades × 1 time or 1 trade × 2 times skip it.
                    if (selTrades.Count * importTimes == 1)
                    {
                        if (ShowMessageWithButtons(GetResourceText(266804), GetResourceText(266846), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            ShowWindow(new EditTrade(selTrades[0]));
                        }
                    }
                }
            }
        }
        #endregion


        #region RunPrintSequence
        private void RunPrintSequence()
        {
            // printFocusedRowOnly is true only while DeliveryPrinter runs and is cleared as soon as it
            // returns.
            IsDeliveryPrinted = false;
            // IsDeliveryPrinted is reset first so the value seen after the run comes from this
            // DeliveryPrinter call only.
            printFocusedRowOnly = true;
            DeliveryPrinter();
            printFocusedRowOnly = false;
        }
        #endregion
        #endregion
    }
}
