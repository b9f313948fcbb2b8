/*
 * Gives the trade list view model two things: static one-line helpers and nested classes for batch
 * trade operations. The helpers read or set properties on trades, nav items and the main window
 * view model, clear collections, start or stop stopwatches and create a log4net logger. The nested
 * classes hold a trade list plus the owning view model and send the trades' IDs to the shared
 * static tradeService to revert or virtually delete them. Callers must set Context and
 * processCount before calling a batch method, and PrintArgs before calling OpenPreview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

using log4net;

using App.Dashboard;
using App.ProcessLauncher;
using AppState;
using Dialogs;
using Resources2;

using Zenmetra.BLL;
using Zenmetra.Controller.PrintController;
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
        /// Writes the count straight onto the nav item with no range check, so zero or a negative
        /// value is stored as given.
        /// </summary>
        internal static void SetTradeCount(MainLeftNavItem item, int count)
        {
            item.TradeCount = count;
        }

        internal static void SetTradeCountText(MainLeftNavItem item, string text)
        {
            item.TradeCountText = text;
        }

        internal static byte GetAuditStatus(TradeInfo trade)
        {
            return trade.AuditStatus;
        }

        internal static object GetDataJson(TradeInfo trade)
        {
            return trade.DataJson;
        }

        internal static object GetMogujieItemTypeTag(TradeDataJsonModel model)
        {
            return model.MogujieItemTypeTag;
        }

        internal static void RefreshLogin(object value)
        {
            ShopSyncService.RefreshLogin(value);
        }

        internal static bool GetIsSmart(TradeInfo trade)
        {
            return trade.IsSmart;
        }

        internal static object GetMatchKeyword(UserDlyFormsInfo form)
        {
            return form.MatchKeyword;
        }

        internal static void StartStopwatch(Stopwatch stopwatch)
        {
            stopwatch.Start();
        }

        internal static void ClearTradeList(Collection<TradeInfo> trades)
        {
            trades.Clear();
        }

        internal static void ClearOrderList(Collection<OrderInfo> orders)
        {
            orders.Clear();
        }

        internal static void ClearPrintRecords(Collection<PrintRecordsInfo> records)
        {
            records.Clear();
        }

        internal static void StopStopwatch(Stopwatch stopwatch)
        {
            stopwatch.Stop();
        }

        internal static void SetTotalTradeCountText(MainWindowViewModel viewModel, string text)
        {
            viewModel.TotalTradeCountText = text;
        }

        internal static object GetLeftNav(MainWindowViewModel viewModel)
        {
            return viewModel.LeftNav;
        }

        /// <summary>
        /// Passes key, flag and smsType unchanged to Trade.GetTradeCount and returns whatever count
        /// it computes.
        /// </summary>
        internal static int GetTradeCount(Trade trade, string key, bool flag, SMSType smsType)
        {
            return trade.GetTradeCount(key, flag, smsType);
        }

        internal static void SetTotalTradeCount(MainWindowViewModel viewModel, int count)
        {
            viewModel.TotalTradeCount = count;
        }

        /// <summary>
        /// GetCurrentMethod reports the method that is executing, which here is this helper itself,
        /// not the code that called it.
        /// </summary>
        internal static MethodBase GetCurrentMethod()
        {
            return MethodBase.GetCurrentMethod();
        }

        internal static Type GetDeclaringType(MemberInfo member)
        {
            return member.DeclaringType;
        }

        /// <summary>
        /// log4net names the logger after the given type, so loggers made from the same type share
        /// one name.
        /// </summary>
        internal static ILog CreateLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        /// <summary>
        /// Opens a print preview from a print event's response; PrintArgs must be assigned before
        /// OpenPreview runs.
        /// </summary>
        private sealed class PreviewLoader
        {
            public CNPrintEventArgs PrintArgs;

            public void OpenPreview()
            {
                try
                {
                    string previewUrl = PrintArgs.PrintResponse.PreviewURL;
                    // A null or empty URL shows a resource message instead of launching anything.
                    if (!string.IsNullOrEmpty(previewUrl))
                    {
                        ShellLauncher.TryStartProcess(previewUrl);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(335806));
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Plain holder for the trades picked for a batch and the view model whose TradeList they
        /// are removed from; a BatchProgress reads it through its Context field.
        /// </summary>
        private sealed class BatchSelection
        {
            public List<TradeInfo> tradeList;
            public TradeListViewModel Owner;
        }

        /// <summary>
        /// Runs a revert or virtual delete over the trades in Context; processCount is supplied by
        /// the caller and only decides whether the wait message is cleared.
        /// </summary>
        private sealed class BatchProgress
        {
            public BatchSelection Context;
            public int processCount;

            public void RevertDeletedTrades()
            {
                try
                {
                    // The IDs are copied in list order into an array of the same length, so an
                    // empty list sends an empty array to the service.
                    int[] tradeIds = new int[Context.tradeList.Count];
                    for (int index = 0; index < Context.tradeList.Count; index++)
                    {
                        tradeIds[index] = Context.tradeList[index].TradeId;
                    }
                    // Trades leave the owner's visible list and the success box appears only when
                    // the service returns true; on false the list is unchanged and no message is
                    // shown.
                    if (TradeListViewModel.tradeService.RevertDelete(tradeIds))
                    {
                        foreach (TradeInfo trade in Context.tradeList)
                        {
                            Context.Owner.TradeList.Remove(trade);
                        }
                        MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), ResourceLookup.GetString2(246658), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // Only batches above 100 clear the wait message: a processCount of 101 clears
                    // it, but 100 leaves it as it is.
                    if (processCount > 100)
                    {
                        Zenmetra.MainWindow.GetCurrentViewModel().SetWaitMessage("");
                    }
                }
                catch (Exception ex)
                {
                    TradeListViewModel.logger.ErrorFormat(ResourceLookup.GetString2(338878), ex);
                }
            }

            /// <summary>
            /// Same steps as RevertDeletedTrades, but it calls VirtualDelete and shows a different
            /// success message.
            /// </summary>
            public void VirtualDeleteTrades()
            {
                try
                {
                    int[] tradeIds = new int[Context.tradeList.Count];
                    for (int index = 0; index < Context.tradeList.Count; index++)
                    {
                        tradeIds[index] = Context.tradeList[index].TradeId;
                    }
                    // On success each selected trade is removed from the owner's TradeList by
                    // reference, so a trade that is no longer in that list is simply skipped.
                    if (TradeListViewModel.tradeService.VirtualDelete(tradeIds))
                    {
                        foreach (TradeInfo trade in Context.tradeList)
                        {
                            Context.Owner.TradeList.Remove(trade);
                        }
                        MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), ResourceLookup.GetString2(246672), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    if (processCount > 100)
                    {
                        Zenmetra.MainWindow.GetCurrentViewModel().SetWaitMessage("");
                    }
                }
                catch (Exception ex)
                {
                    TradeListViewModel.logger.ErrorFormat(ResourceLookup.GetString2(338878), ex);
                }
            }
        }

        /// <summary>
        /// Same shape as BatchSelection, but it is the context type that BatchState reads.
        /// </summary>
        private sealed class CheckedBatchSelection
        {
            public List<TradeInfo> tradeList;
            public TradeListViewModel Owner;
        }

        private sealed partial class BatchState
        {
            /// <summary>
            /// BatchState repeats BatchProgress step for step, over a CheckedBatchSelection and
            /// with a different error message resource in its log calls.
            /// </summary>
            public CheckedBatchSelection Context;
            public int processCount;

            public void RevertDeletedTrades()
            {
                try
                {
                    // The ID array is built from the list at call time, so changes made to the
                    // list before the call are included.
                    int[] tradeIds = new int[Context.tradeList.Count];
                    for (int index = 0; index < Context.tradeList.Count; index++)
                    {
                        tradeIds[index] = Context.tradeList[index].TradeId;
                    }
                    // Only a true result from RevertDelete removes the trades and shows the
                    // success box.
                    if (TradeListViewModel.tradeService.RevertDelete(tradeIds))
                    {
                        foreach (TradeInfo trade in Context.tradeList)
                        {
                            Context.Owner.TradeList.Remove(trade);
                        }
                        MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), ResourceLookup.GetString2(246658), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // The same above-100 rule decides whether the wait message is cleared.
                    if (processCount > 100)
                    {
                        Zenmetra.MainWindow.GetCurrentViewModel().SetWaitMessage("");
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged under this class's own message resource and not
                    // rethrown.
                    TradeListViewModel.logger.ErrorFormat(ResourceLookup.GetString2(338998), ex);
                }
            }

            public void VirtualDeleteTrades()
            {
                try
                {
                    int[] tradeIds = new int[Context.tradeList.Count];
                    for (int index = 0; index < Context.tradeList.Count; index++)
                    {
                        tradeIds[index] = Context.tradeList[index].TradeId;
                    }
                    // Only a true result from VirtualDelete removes the trades and shows the
                    // success box.
                    if (TradeListViewModel.tradeService.VirtualDelete(tradeIds))
                    {
                        foreach (TradeInfo trade in Context.tradeList)
                        {
                            Context.Owner.TradeList.Remove(trade);
                        }
                        MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), ResourceLookup.GetString2(246672), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // A processCount of 100 or less leaves the wait message for the caller to
                    // clear.
                    if (processCount > 100)
                    {
                        Zenmetra.MainWindow.GetCurrentViewModel().SetWaitMessage("");
                    }
                }
                catch (Exception ex)
                {
                    // Failures go only to the shared static logger, so the user gets no message
                    // box when the virtual delete throws.
                    TradeListViewModel.logger.ErrorFormat(ResourceLookup.GetString2(338998), ex);
                }
            }
        }
    }
}
