using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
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
		/// Handles a grid cell edit: it skips duplicate events, re-checks the row's group for some
		/// columns, queues a background update for editable columns, and flags rows that disagree
		/// with other trades on receiver name or address.
		/// </summary>
		private void OnCellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			TradeHolder holder = new TradeHolder();
			if (!IsValidRowHandle(GridTrade, GetRowEventHandle(e)))
			{
				return;
			}
			// The key joins the column field name, the new value and the row handle, so a repeated
			// event for the same cell and value matches lastCellKey below and returns early.
			string cellKey = (string)ConcatStrings(GetColumnFieldName(TradeManagement.TradeListViewModel.GetCellValueColumn(e)), GetCellValue(e), ConcatStrings(GetLocalizedText(158284), GetRowEventHandle(e), GetLocalizedText(158290)));
			if (TradeManagement.TradeListViewModel.StringEquals(lastCellKey, cellKey))
			{
				return;
			}
			// Stored before the row lookup, so a later duplicate is suppressed even when this row
			// turns out not to be a TradeInfo.
			lastCellKey = cellKey;
			holder.trade = GetGridRow(GridTrade, GetRowEventHandle(e)) as TradeInfo;
			if (holder.trade == null)
			{
				return;
			}

			string[] array = new string[9];
			array[0] = (string)GetLocalizedText(18744);
			array[1] = (string)GetLocalizedText(18774);
			array[2] = (string)GetLocalizedText(18802);
			array[3] = (string)GetLocalizedText(18838);
			array[4] = (string)GetLocalizedText(18716);
			array[5] = (string)GetLocalizedText(191846);
			array[6] = (string)GetLocalizedText(18902);
			array[7] = (string)GetLocalizedText(18872);
			array[8] = (string)GetLocalizedText(228060);
			List<string> list = new List<string>(array);

			// Only edits to one of the nine listed columns re-run the group check in
			// ApplySelection.
			if (list.Contains((string)GetColumnFieldName(TradeManagement.TradeListViewModel.GetCellValueColumn(e))))
			{
				ApplySelection(holder.trade);
			}

			// The update is skipped only when the column is read-only and AllowEditing is
			// explicitly False; either condition alone still lets it run.
			bool readOnly = IsColumnReadOnly(TradeManagement.TradeListViewModel.GetCellValueColumn(e)) && GetColumnAllowEditing(TradeManagement.TradeListViewModel.GetCellValueColumn(e)) == DevExpress.Utils.DefaultBoolean.False;
			if (!readOnly && holder.trade != null)
			{
				object taskFactory = Orders.TradeFieldAccessors.GetTaskFactory();
				// holder.UpdateTrade runs through the task factory, so this handler does not wait
				// for it.
				TradeManagement.TradeListViewModel.StartTask(taskFactory, new Action(holder.UpdateTrade));
			}

			if (TradeManagement.TradeListViewModel.StringEquals(GetColumnFieldName(TradeManagement.TradeListViewModel.GetCellValueColumn(e)), GetLocalizedText(18716)))
			{
				RowSelection selection = new RowSelection();
				selection.owner = holder;
				selection.row = GetGridRow(GridTrade, GetRowEventHandle(e)) as TradeInfo;
				if (!IsNullOrEmptyText(GetReceiverName(selection.row)))
				{
					List<TradeInfo> sameGroupTrades = TradeList.Where(new Func<TradeInfo, bool>(selection.MatchesShopGroup)).ToList();
					// With more than one match, the edited row gets SetErrorTagC with true when
					// its receiver name differs from the first match's; if that first match is the
					// row itself, the flag passed is false.
					if (GetListCount(sameGroupTrades) > 1)
					{
						TradeInfo firstTrade = sameGroupTrades[0];
						SetErrorTagC(selection.row, IsStringNotEqual(GetReceiverName(selection.row), GetReceiverName(firstTrade)));
					}
				}
			}

			if (!TradeManagement.TradeListViewModel.StringEquals(GetColumnFieldName(TradeManagement.TradeListViewModel.GetCellValueColumn(e)), GetLocalizedText(18838)))
			{
				return;
			}
			ReceiverAddressPredicate predicate = new ReceiverAddressPredicate();
			predicate.owner = holder;
			predicate.row = GetGridRow(GridTrade, GetRowEventHandle(e)) as TradeInfo;
			if (IsNullOrEmptyText(GetReceiverAddress(predicate.row)))
			{
				return;
			}
			List<TradeInfo> sameAddressTrades = TradeList.Where(new Func<TradeInfo, bool>(predicate.MatchesReceiverAddress)).ToList();
			// Same pattern as the receiver-name check, but on receiver address and SetErrorTagA;
			// zero or one match leaves the row's tag untouched.
			if (GetListCount(sameAddressTrades) <= 1)
			{
				return;
			}
			TradeInfo otherTrade = sameAddressTrades[0];
			SetErrorTagA(predicate.row, IsStringNotEqual(GetReceiverAddress(predicate.row), GetReceiverAddress(otherTrade)));
		}

		private void ApplySelection(TradeInfo trade)
		{
			TradeInfoAccessors accessors = new TradeInfoAccessors();
			accessors.trade = trade;
			// A trade with a delivery corp code and ship status 3 is left unmarked.
			if (!IsNullOrEmptyText(GetDeliveryCorpCode(accessors.trade)) && GetTradeShipStatus(accessors.trade) == 3)
			{
				return;
			}
			List<TradeInfo> relatedTrades = TradeList.Where(new Func<TradeInfo, bool>(accessors.MatchesTradeStatus)).ToList();
			// With no related trades, only the edited trade is validated.
			if (GetListCount(relatedTrades) == 0)
			{
				ValidateTrade(accessors.trade);
				return;
			}
			bool hasDifferent = false;
			foreach (TradeInfo item in relatedTrades)
			{
				// One differing UnwrapObject value is enough to stop the loop; for example, with
				// two related trades where one differs, all three trades get mark 204 and none is
				// validated.
				if (IsStringNotEqual(UnwrapObject(accessors.trade), UnwrapObject(item)))
				{
					hasDifferent = true;
					break;
				}
			}
			if (!hasDifferent)
			{
				ValidateTrade(accessors.trade);
				foreach (TradeInfo item in relatedTrades)
				{
					ValidateTrade(item);
				}
			}
			else
			{
				SetColorMark(accessors.trade, 204);
				foreach (TradeInfo item in relatedTrades)
				{
					SetColorMark(item, 204);
				}
			}
		}

		private void ValidateTrade(TradeInfo trade)
		{
			string msg;
			// The checks use && and short-circuit: each runs only if all earlier ones passed, so
			// msg ends up holding the first failure's text. msg is not read afterwards; only the
			// mark is set.
			bool valid = TryCheckQuantity(trade, out msg)
				&& TryCheckDate(trade, out msg)
				&& TryCheckAccount(trade, out msg)
				&& CheckReceiverFields(trade, out msg)
				&& CheckDeliveryForm(trade, out msg)
				&& TryCheckAmount(trade, out msg);
			if (valid)
			{
				// Mark 201 when every check passes, 205 otherwise.
				SetColorMark(trade, 201);
			}
			else
			{
				SetColorMark(trade, 205);
			}
		}

		private bool TryCheckAmount(TradeInfo trade, out string msg)
		{
			msg = "";
			// Fails only when the total post fee is exactly 0; any nonzero value, negative
			// included, passes.
			if (GetTotalPostFee(trade) != 0d)
			{
				return true;
			}
			msg = (string)GetLocalizedText(248690);
			return false;
		}

		private bool TryCheckQuantity(TradeInfo trade, out string msg)
		{
			msg = "";
			// Passes when the receiver address is non-empty.
			if (!IsNullOrEmptyText(GetReceiverAddress(trade)))
			{
				return true;
			}
			msg = (string)GetLocalizedText(248704);
			return false;
		}

		private bool TryCheckDate(TradeInfo trade, out string msg)
		{
			msg = "";
			// Passes when the receiver state is non-empty.
			if (!IsNullOrEmptyText(GetReceiverState(trade)))
			{
				return true;
			}
			msg = (string)GetLocalizedText(248728);
			return false;
		}

		private bool TryCheckAccount(TradeInfo trade, out string msg)
		{
			msg = "";
			// Passes when the receiver city is non-empty.
			if (!IsNullOrEmptyText(GetReceiverCity(trade)))
			{
				return true;
			}
			msg = (string)GetLocalizedText(248748);
			return false;
		}
	}
}
