/*
 * Handles the trade grid's menu actions: opening the issue dialog for the highlighted trade,
 * forwarding delete and edit calls to their commands, routing grid selection menu ids to
 * row-selection helpers, and reacting to filter toggle buttons. ProcessIssue and ApplyButtonFilter
 * change state shared with the rest of the view model, namely TradeList, selectedButton and the
 * delete texts. A filter button either triggers a reload through RefreshLoginState or filters
 * TradeList directly.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;

namespace App.Trading
{
	internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessIssue()
		{
			TradeInfo tradeInfo = GridTrade.Ext_GetSelectedHighlightItem<TradeInfo>();
			if (tradeInfo != null)
			{
				// Orders are attached to the trade before it is unwrapped and hashed, so the
				// string passed to the dialog is computed with the current orders.
				tradeInfo.Orders = ((Order)orderService).GetByTradeId(GetTradeId(tradeInfo));
				string orderStr = (string)HashWithMd5(UnwrapObject(tradeInfo));
				ProcessIssueTrade window = new ProcessIssueTrade(orderStr, tradeInfo);
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				// ShowDialog can return null, false or true, and only an explicit true removes the
				// trade from the list; cancelling or closing leaves it in place.
				bool? flag = window.ShowDialog();
				if (flag.HasValue && flag.Value)
				{
					TradeList.Remove(tradeInfo);
				}
			}
			else
			{
				// With no highlighted row, an informational message is shown and no dialog opens.
				string msg = (string)GetLocalizedText(246988);
				ShowMessageBox(msg, GetLocalizedText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}
        /// <summary>
        /// Runs the matching command with a null parameter.
        /// </summary>
        public void DeleteHighlightTrade()
        {
            DeleteHighlightTradeCommand.Execute(null);
        }

        public void EditTrade()
        {
            EditTradeCommand.Execute(null);
        }

        public void DeleteCheckedTrade()
        {
            DeleteCheckedTradeCommand.Execute(null);
        }

        public void CheckedTrade(GridViewMenuId c)
        {
            HandleGridMenu(c);
        }

		/// <summary>
        /// 选中菜单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleGridMenu(GridViewMenuId gridViewMenuId)
        {
            // Any id not listed falls through to default and does nothing.
            switch ( gridViewMenuId )
            {
                case GridViewMenuId.SelectAll:
                    SelectAllRows(GridTrade);
                    break;
                case GridViewMenuId.UnSelectAll:
                    UnselectAllRows(GridTrade);
                    break;
                case GridViewMenuId.SelectHighlight:
                    SelectHighlightedRows(GridTrade);
                    break;
                case GridViewMenuId.UnSelectHighlight:
                    UnselectHighlightedRows(GridTrade);
                    break;
                case GridViewMenuId.AntielectionhHighlighted:
                    InvertHighlightedRows(GridTrade);
                    break;
                default:
                    break;
            }
			
        }
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyButtonFilter(ToggleButton tbtn)
		{
			// A button with no tag is ignored, and selectedButton keeps its previous value.
			if (GetTag(tbtn) == null)
            {
				return;
            }
			selectedButton = (ButtonId)GetTag(tbtn);
			// Only the suspended-trade button changes the delete labels. Checked shows the
			// complete-remove control and sets the alternate texts both here and on the main
			// window's list; unchecked hides the control and restores the normal texts.
			if (selectedButton == ButtonId.SuspendedTrade)
			{
				if (tbtn.IsChecked == true)
				{
					CompletelyRemoveVisibility = Visibility.Visible;
					DeleteHighlightText = (string)GetLocalizedText(247018);
					DeleteCheckedText = (string)GetLocalizedText(247030);
					TradeManagement.TradeListViewModel.SetDeleteHighlightText(GetMainWindow(), GetLocalizedText(247018));
					TradeManagement.TradeListViewModel.SetDeleteCheckedText(GetMainWindow(), GetLocalizedText(247030));
				}
				else
				{
					CompletelyRemoveVisibility = Visibility.Collapsed;
					DeleteHighlightText = (string)GetLocalizedText(246380);
					DeleteCheckedText = (string)GetLocalizedText(246392);
					TradeManagement.TradeListViewModel.SetDeleteHighlightText(GetMainWindow(), GetLocalizedText(246380));
					TradeManagement.TradeListViewModel.SetDeleteCheckedText(GetMainWindow(), GetLocalizedText(246392));
				}
			}
			// These three buttons reload through RefreshLoginState; any other tagged button
			// filters the current TradeList instead.
			if (selectedButton == ButtonId.AllTrade || selectedButton == ButtonId.SuspendedTrade || selectedButton == ButtonId.AllPaidTrade)
            {
				RefreshLoginState();
            }
			else
			{
				FilterTrades(TradeList);
			}
		}
	}
}
