/*
 * Turns order status codes from two trade record types into display text and TradeStatus values,
 * and parses compact 14-digit timestamps. Every literal string comes through ResolveString, which
 * fetches text by numeric id. Two code-to-index tables are built on first use and kept in
 * StringIndexTables fields, so later calls reuse them. DescribeBaseInfoStatus and MapTradeStatus
 * test the same set of baseInfo status ids: one returns text, the other an enum value.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Services._1688;
using Zenmetra.ViewModels.Models;

internal class OrderStatusMapper
{
	/// <summary>
	/// Lowercases the input before the lookup, but an unmatched code is returned as it was passed
	/// in, with its original case. A non-string value makes the cast throw.
	/// </summary>
	internal static string LookupStatusText(object value)
	{
		if (value == null)
		{
			return "";
		}
		string key = ((string)value).ToLower();
		// Dictionary.Add throws on a duplicate key, so the 19 resolved key strings must all be
		// distinct.
		if (StringIndexTables.StatusTextIndex == null)
		{
			Dictionary<string, int> table = new Dictionary<string, int>(19);
			table.Add(ResolveString(82338), 0);
			table.Add(ResolveString(82352), 1);
			table.Add(ResolveString(82360), 2);
			table.Add(ResolveString(82382), 3);
			table.Add(ResolveString(82390), 4);
			table.Add(ResolveString(82398), 5);
			table.Add(ResolveString(82406), 6);
			table.Add(ResolveString(82414), 7);
			table.Add(ResolveString(82422), 8);
			table.Add(ResolveString(82430), 9);
			table.Add(ResolveString(82438), 10);
			table.Add(ResolveString(82446), 11);
			table.Add(ResolveString(82462), 12);
			table.Add(ResolveString(82480), 13);
			table.Add(ResolveString(82494), 14);
			table.Add(ResolveString(82514), 15);
			table.Add(ResolveString(82524), 16);
			table.Add(ResolveString(82536), 17);
			table.Add(ResolveString(82544), 18);
			StringIndexTables.StatusTextIndex = table;
		}
		int index;
		// A table hit gives an index from 0 to 18, and the switch below turns that index into the
		// display text for the code.
		if (!StringIndexTables.StatusTextIndex.TryGetValue(key, out index))
		{
			return (string)value;
		}
		switch (index)
		{
			case 0:
				return ResolveString(82552);
			case 1:
				return ResolveString(82562);
			case 2:
				return ResolveString(82570);
			case 3:
				return ResolveString(82582);
			case 4:
				return ResolveString(82598);
			case 5:
				return ResolveString(82618);
			case 6:
				return ResolveString(82638);
			case 7:
				return ResolveString(82660);
			case 8:
				return ResolveString(82680);
			case 9:
				return ResolveString(82700);
			case 10:
				return ResolveString(82720);
			case 11:
				return ResolveString(82736);
			case 12:
				return ResolveString(82752);
			case 13:
				return ResolveString(82766);
			case 14:
				return ResolveString(82778);
			case 15:
				return ResolveString(82790);
			case 16:
				return ResolveString(82800);
			case 17:
				return ResolveString(82812);
			case 18:
				return ResolveString(82824);
			default:
				return (string)value;
		}
	}

	/// <summary>
	/// Null, empty or shorter-than-14 input returns ConstInfo.MySqlMaxDate. Any characters after
	/// the first 14 are ignored. DateTime.Parse throws if the result is not a valid date.
	/// </summary>
	internal static DateTime ParseCompactDate(object value)
	{
		string text = (string)value;
		if (string.IsNullOrEmpty(text) || text.Length < 14)
		{
			return ConstInfo.MySqlMaxDate;
		}
		string digits = text.Substring(0, 14);
		string dateSeparator = ResolveString(19014);
		string timeSeparator = ResolveString(82836);
		// Each offset counts the separators already inserted. With one-character separators, the
		// 14 digits split into groups of 4, 2, 2, 2, 2 and 2, which are year, month, day, hour,
		// minute and second.
		return DateTime.Parse(digits
			.Insert(4, dateSeparator)
			.Insert(7, dateSeparator)
			.Insert(10, ResolveString(1140))
			.Insert(13, timeSeparator)
			.Insert(16, timeSeparator));
	}

	/// <summary>
	/// Two trade.status values return fixed text at once. Otherwise the text combines a pay part
	/// and a ship part.
	/// </summary>
	internal static string DescribeFulfillmentStatus(object value)
	{
		MatrixTradesV2 trade = (MatrixTradesV2)value;
		if (trade.status == ResolveString(82842))
		{
			return ResolveString(82870);
		}
		if (trade.status == ResolveString(82882))
		{
			return ResolveString(82914);
		}
		// These stay empty when the status is null or not recognised, so the format call below
		// still gets two arguments.
		string payText = "";
		string shipText = "";
		string payStatus = trade.pay_status;
		if (payStatus != null)
		{
			if (StringIndexTables.PayStatusIndex == null)
			{
				Dictionary<string, int> table = new Dictionary<string, int>(7);
				table.Add(ResolveString(82926), 0);
				table.Add(ResolveString(82942), 1);
				table.Add(ResolveString(82966), 2);
				table.Add(ResolveString(82996), 3);
				table.Add(ResolveString(83016), 4);
				table.Add(ResolveString(83042), 5);
				table.Add(ResolveString(83064), 6);
				StringIndexTables.PayStatusIndex = table;
			}
			int index;
			// Unlike LookupStatusText, the pay status is not lowercased, so this match is
			// case-sensitive.
			if (StringIndexTables.PayStatusIndex.TryGetValue(payStatus, out index))
			{
				switch (index)
				{
					case 0:
						payText = ResolveString(83088);
						break;
					case 1:
						payText = ResolveString(83098);
						break;
					case 2:
						payText = ResolveString(83108);
						break;
					case 3:
						payText = ResolveString(83126);
						break;
					case 4:
						payText = ResolveString(83138);
						break;
					case 5:
						payText = ResolveString(83150);
						break;
					case 6:
						payText = ResolveString(83164);
						break;
				}
			}
		}
		string shipStatus = trade.ship_status;
		if (shipStatus != null)
		{
			if (shipStatus == ResolveString(83176))
			{
				shipText = ResolveString(83320);
			}
			else if (shipStatus == ResolveString(83194))
			{
				shipText = ResolveString(83330);
			}
			else if (shipStatus == ResolveString(83222))
			{
				shipText = ResolveString(83340);
			}
			else if (shipStatus == ResolveString(83244))
			{
				shipText = ResolveString(83352);
			}
			else if (shipStatus == ResolveString(83270))
			{
				shipText = ResolveString(83364);
			}
			else if (shipStatus == ResolveString(83296))
			{
				shipText = ResolveString(83376);
			}
		}
		// Fills the resolved format string with the pay text and the ship text, in that order.
		return string.Format(ResolveString(83388), payText, shipText);
	}

	/// <summary>
	/// Unmatched statuses give an empty string. The first two results reuse the texts that
	/// DescribeFulfillmentStatus returns for its own early exits.
	/// </summary>
	internal static string DescribeBaseInfoStatus(object value)
	{
		string status = ((SellerOrder)value).baseInfo.status;
		if (status == ResolveString(83406))
		{
			return ResolveString(82870);
		}
		if (status == ResolveString(83422))
		{
			return ResolveString(82914);
		}
		if (status == ResolveString(83440))
		{
			return ResolveString(83476);
		}
		if (status == ResolveString(83496))
		{
			return ResolveString(83524);
		}
		if (status == ResolveString(83540))
		{
			return ResolveString(83572);
		}
		return "";
	}

	internal static TradeStatus MapTradeStatus(object value)
	{
		// A null value, or a blank status, maps to TradeStatus.None before any comparison is made.
		if (value == null || string.IsNullOrWhiteSpace(((SellerOrder)value).baseInfo.status))
		{
			return TradeStatus.None;
		}
		string status = ((SellerOrder)value).baseInfo.status;
		// Calling Equals on the resolved constant matches the exact status text, and each id maps
		// to one enum member.
		if (ResolveString(83406).Equals(status))
		{
			return TradeStatus.Cancel;
		}
		if (ResolveString(83422).Equals(status))
		{
			return TradeStatus.Finish;
		}
		if (ResolveString(83496).Equals(status))
		{
			return TradeStatus.NotPaid;
		}
		if (ResolveString(83440).Equals(status))
		{
			return TradeStatus.Shipped;
		}
		if (ResolveString(83540).Equals(status))
		{
			return TradeStatus.Paid;
		}
		return TradeStatus.None;
	}

	/// <summary>
	/// Every string in this class is looked up by id here.
	/// </summary>
	internal static string ResolveString(int id)
	{
		return Resources2.ResourceLookup.GetString2(id);
	}
}
