/*
 * Maps raw text fields of trade records to display text or enum values. Refund reasons and trade
 * statuses are matched through string-to-index dictionaries, and a switch then turns each index
 * into the result. Each dictionary is built on first use and cached in a static field of
 * StringIndexTables, so later calls reuse it. Every key and result string is read by integer id
 * through LookupString. Trades whose pay type equals one specific value use their own table and
 * map to the Cod statuses.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Services.YouZan;

namespace TradeStatusMapping
{
	internal class TradeCodeMapper
	{
		internal static string GetRefundReasonText(object c)
		{
			if (c == null)
			{
				return "";
			}
			// Lowering the case makes matching case-insensitive, provided the stored keys are
			// lower case. The cast throws if c is not a string.
			string reason = ((string)c).ToLower();
			// The table is built only on the first call and reused afterwards.
			if (StringIndexTables.RefundReasonIndex == null)
			{
				Dictionary<string, int> table = new Dictionary<string, int>(10);
				table.Add((string)LookupString(105854), 0);
				table.Add((string)LookupString(105868), 1);
				table.Add((string)LookupString(105880), 2);
				table.Add((string)LookupString(105910), 3);
				table.Add((string)LookupString(105928), 4);
				table.Add((string)LookupString(105942), 5);
				table.Add((string)LookupString(105954), 6);
				table.Add((string)LookupString(105964), 7);
				table.Add((string)LookupString(105976), 8);
				table.Add((string)LookupString(105992), 9);
				StringIndexTables.RefundReasonIndex = table;
			}
			int index;
			if (!StringIndexTables.RefundReasonIndex.TryGetValue(reason, out index))
			{
				// Unknown reasons return the original input, not the lowered copy.
				return (string)c;
			}
			// For example, a reason stored at index 2 returns the text with id 106024.
			switch (index)
			{
			case 0:
				return (string)LookupString(82552);
			case 1:
				return (string)LookupString(106016);
			case 2:
				return (string)LookupString(106024);
			case 3:
				return (string)LookupString(106044);
			case 4:
				return (string)LookupString(106056);
			case 5:
				return (string)LookupString(106068);
			case 6:
				return (string)LookupString(106080);
			case 7:
				return (string)LookupString(106092);
			case 8:
				return (string)LookupString(106100);
			case 9:
				return (string)LookupString(106132);
			}
			return (string)c;
		}

		internal static RefundType ParseRefundType(object c)
		{
			// Null, empty or whitespace-only input is treated as RefundOnly.
			if (string.IsNullOrWhiteSpace((string)c))
			{
				return RefundType.RefundOnly;
			}
			string type = (string)c;
			// Only an exact, case-sensitive match gives RefundOnly; any other non-blank text gives
			// ReturnAndRefund.
			if (type == (string)LookupString(106156))
			{
				return RefundType.RefundOnly;
			}
			return RefundType.ReturnAndRefund;
		}

		internal static TradeStatus ParseTradeStatus(object c)
		{
			// The cast throws if c is not a YZTrade.
			if (c == null || ((YZTrade)c).status == null)
			{
				return TradeStatus.None;
			}
			YZTrade trade = (YZTrade)c;
			string status = trade.status.ToUpper();
			int index;
			// The pay type alone decides which table and which set of statuses apply.
			if (trade.pay_type != null && trade.pay_type.Equals((string)LookupString(106178)))
			{
				if (StringIndexTables.CodTradeStatusIndex == null)
				{
					// The keys are the same as in the regular table, but ids 103162 and 106236
					// swap indices 4 and 5.
					Dictionary<string, int> codTable = new Dictionary<string, int>(6);
					codTable.Add((string)LookupString(103214), 0);
					codTable.Add((string)LookupString(106194), 1);
					codTable.Add((string)LookupString(103246), 2);
					codTable.Add((string)LookupString(82842), 3);
					codTable.Add((string)LookupString(103162), 4);
					codTable.Add((string)LookupString(106236), 5);
					StringIndexTables.CodTradeStatusIndex = codTable;
				}
				if (!StringIndexTables.CodTradeStatusIndex.TryGetValue(status, out index))
				{
					return TradeStatus.None;
				}
				switch (index)
				{
				case 0:
				case 1:
				case 2:
					return TradeStatus.CodWaitSend;
				case 3:
					return TradeStatus.CodSuccess;
				case 4:
					return TradeStatus.CodWaitConfirm;
				case 5:
					return TradeStatus.CodClosed;
				}
				return TradeStatus.None;
			}
			if (StringIndexTables.TradeStatusIndex == null)
			{
				Dictionary<string, int> table = new Dictionary<string, int>(6);
				table.Add((string)LookupString(103214), 0);
				table.Add((string)LookupString(106194), 1);
				table.Add((string)LookupString(103246), 2);
				table.Add((string)LookupString(82842), 3);
				table.Add((string)LookupString(106236), 4);
				table.Add((string)LookupString(103162), 5);
				StringIndexTables.TradeStatusIndex = table;
			}
			if (!StringIndexTables.TradeStatusIndex.TryGetValue(status, out index))
			{
				return TradeStatus.None;
			}
			// Indices 0 and 1 both give WaitBuyerPay.
			switch (index)
			{
			case 0:
			case 1:
				return TradeStatus.WaitBuyerPay;
			case 2:
				return TradeStatus.WaitSellerSend;
			case 3:
				return TradeStatus.TradeSuccess;
			case 4:
				return TradeStatus.TradeClosed;
			case 5:
				return TradeStatus.WaitBuyerConfirm;
			}
			return TradeStatus.None;
		}

		internal static object LookupString(int c)
		{
			return Resources2.ResourceLookup.GetString2(c);
		}
	}
}
