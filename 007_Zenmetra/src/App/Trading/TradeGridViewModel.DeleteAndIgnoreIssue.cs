/*
 * Lets the user soft-delete, restore, permanently delete or ignore issues on trades picked in the
 * trade grid. Every method follows the same path: it reads the highlighted or checked rows from
 * GridTrade, shows a prompt and returns if there are none, and asks for OK/Cancel confirmation. It
 * then calls the trade service and, on success, removes the rows from TradeList and shows a
 * completion message. IsDeletedFilterOn decides whether the delete/restore methods soft-delete or
 * restore, and it is read again afterwards to pick the closing message.
 */
using System.Collections.Generic;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;

namespace App.Trading
{
    internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor
    {
        /// <summary>
        /// Works on highlighted rows. With the deleted filter off, it soft-deletes them through
        /// VirtualDeleteTrades. With the filter on, it restores them through RevertDeleteTrades.
        /// </summary>
        private void DeleteOrRestoreHighlightedTrades()
        {
            List<TradeInfo> tradeList = GridTrade.Ext_GetSelectedHighlight<TradeInfo>();
            // A null list and an empty list are treated the same. The filter state only picks
            // which of two prompts is shown before returning.
            if (tradeList == null || tradeList.Count <= 0)
            {
                string info = (string)(IsDeletedFilterOn() ? GetLocalizedText(246712) : GetLocalizedText(246686));
                MessageBox_Show(info, TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!IsDeletedFilterOn())
            {
                // The row count is formatted into the confirmation text, so three rows show 3. Any
                // result other than OK returns before anything is changed.
                if (!MessageBox_Show(string.Format((string)GetLocalizedText(246560), tradeList.Count), GetLocalizedText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
                {
                    return;
                }
                // Ids are copied in list order, one per row, so the service receives exactly the
                // confirmed trades.
                int[] tradeIds = new int[tradeList.Count];
                for (int i = 0; i < tradeList.Count; i++)
                {
                    tradeIds[i] = tradeList[i].TradeId;
                }
                // On a false result the method returns silently. No rows are removed and no
                // completion message appears.
                if (!VirtualDeleteTrades(tradeService, tradeIds))
                {
                    return;
                }
                // Rows leave TradeList only after the service reports success, so the grid never
                // drops trades that are still unchanged in the store.
                foreach (TradeInfo trade in tradeList)
                {
                    TradeList.Remove(trade);
                }
            }
            else
            {
                // The restore branch uses a TStr title, whereas the delete branch takes its title
                // from GetLocalizedText.
                if (!MessageBox_Show(string.Format((string)GetLocalizedText(246502), tradeList.Count), TStr("StrMsgBoxTitle"), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
                {
                    return;
                }
                int[] tradeIds = new int[tradeList.Count];
                for (int i = 0; i < tradeList.Count; i++)
                {
                    tradeIds[i] = tradeList[i].TradeId;
                }
                // Same rule as the delete branch: a failed restore leaves TradeList untouched and
                // shows nothing.
                if (!RevertDeleteTrades(tradeService, tradeIds))
                {
                    return;
                }
                foreach (TradeInfo trade in tradeList)
                {
                    TradeList.Remove(trade);
                }
            }
            // The filter is checked again here to choose between the delete and restore completion
            // messages.
            if (!IsDeletedFilterOn())
            {
                MessageBox_Show(GetLocalizedText(246672), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox_Show(GetLocalizedText(246658), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Does the same as DeleteOrRestoreHighlightedTrades, but acts on checked rows and runs
        /// SelectedTradeChangedCommand after each removal.
        /// </summary>
        private void DeleteOrRestoreCheckedTrades()
        {
            // Unlike the highlighted variant, this reads checked rows, and it has its own pair of
            // empty-selection prompts.
            List<TradeInfo> tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradeList == null || tradeList.Count <= 0)
            {
                string info = (string)(IsDeletedFilterOn() ? GetLocalizedText(246764) : GetLocalizedText(246738));
                MessageBox_Show(info, TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!IsDeletedFilterOn())
            {
                if (!MessageBox_Show(string.Format((string)GetLocalizedText(246560), tradeList.Count), GetLocalizedText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
                {
                    return;
                }
                int[] tradeIds = new int[tradeList.Count];
                for (int i = 0; i < tradeList.Count; i++)
                {
                    tradeIds[i] = tradeList[i].TradeId;
                }
                if (!VirtualDeleteTrades(tradeService, tradeIds))
                {
                    return;
                }
                foreach (TradeInfo trade in tradeList)
                {
                    TradeList.Remove(trade);
                    // The command runs once per removed row with a null parameter. Removing three
                    // trades fires it three times.
                    SelectedTradeChangedCommand.Execute(null);
                }
            }
            else
            {
                if (!MessageBox_Show(string.Format((string)GetLocalizedText(246502), tradeList.Count), TStr("StrMsgBoxTitle"), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
                {
                    return;
                }
                int[] tradeIds = new int[tradeList.Count];
                for (int i = 0; i < tradeList.Count; i++)
                {
                    tradeIds[i] = tradeList[i].TradeId;
                }
                if (!RevertDeleteTrades(tradeService, tradeIds))
                {
                    return;
                }
                foreach (TradeInfo trade in tradeList)
                {
                    TradeList.Remove(trade);
                    SelectedTradeChangedCommand.Execute(null);
                }
            }
            if (!IsDeletedFilterOn())
            {
                MessageBox_Show(GetLocalizedText(246672), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox_Show(GetLocalizedText(246658), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Permanently deletes the checked trades through DeleteTrades. It ignores the deleted
        /// filter, so the same prompts and service call apply in either view.
        /// </summary>
        private void DeleteCheckedTradesCompletely()
        {
            List<TradeInfo> tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradeList == null || tradeList.Count <= 0)
            {
                string info = (string)GetLocalizedText(165898);
                MessageBox_Show(info, TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (!MessageBox_Show(string.Format((string)GetLocalizedText(165708), tradeList.Count), GetLocalizedText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
            {
                return;
            }
            int[] tradeIds = new int[tradeList.Count];
            for (int i = 0; i < tradeList.Count; i++)
            {
                tradeIds[i] = tradeList[i].TradeId;
            }
            // Unlike the soft-delete paths, a failure here shows an error message before
            // returning, and TradeList is left as it was.
            if (!DeleteTrades(tradeService, tradeIds))
            {
                MessageBox_Show(GetLocalizedText(246808), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            foreach (TradeInfo trade in tradeList)
            {
                TradeList.Remove(trade);
                // As in DeleteOrRestoreCheckedTrades, the selection command runs after each
                // removal rather than once at the end.
                SelectedTradeChangedCommand.Execute(null);
            }
            MessageBox_Show(GetLocalizedText(246790), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Marks each checked trade's issue as ignored, one service call per trade, keyed by ShopId
        /// and TradeNo rather than TradeId.
        /// </summary>
        private void IgnoreIssue()
        {
            string info;
            List<TradeInfo> tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradeList == null || tradeList.Count <= 0)
            {
                info = TStr("ScanMsg");

                MessageBox_Show(info, TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The checked-row count is formatted into the question text, and only OK continues.
            if (!MessageBox_Show(string.Format(TStr("是否忽略问题"), tradeList.Count), GetLocalizedText(246902), MessageBoxButton.OKCancel, MessageBoxImage.Question).Equals(MessageBoxResult.OK))
            {
                return;
            }
            for (int i = 0; i < tradeList.Count; i++)
            {
                TradeInfo trade = tradeList[i];
                // Each trade is handled on its own, so a failure for one does not stop the rest.
                // Failed trades stay in the grid with no message.
                bool isSuccess = UpdateTradeIssueStatus(tradeService, trade.ShopId, trade.TradeNo, TradeIssueStatus.IgnoreIssue);
                if (isSuccess)
                {
                    // Only successful trades get their process status recorded and are removed
                    // from TradeList.
                    TradeHelper.UpdateToOrderProcessStatus(trade.TradeId, GetLocalizedText(246910));
                    TradeList.Remove(trade);
                }
            }
            // The completion message appears even if every update failed.
            MessageBox_Show(GetLocalizedText(246922), TStr("StrMsgBoxTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
