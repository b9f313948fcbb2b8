/*
 * Turns order-state strings into a display name or a TradeStatus value. LookupStatusName matches a
 * raw state against nine resource strings held in a lazily built, shared index table, then picks a
 * display string by position. MapTradeStatus uppercases the state and tests it against four of
 * those same resource strings. GetOrderTradeStatus and GetPopOrderTradeStatus read OrderState from
 * one of two order types and pass it through ConvertToTradeStatus into MapTradeStatus. A blank or
 * unmatched state yields an empty name or TradeStatus.All.
 */
namespace OrderStatusMapping
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Zenmetra.Models;

    internal partial class TradeStatusResolver
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string LookupStatusName(object status)
        {
            // The empty string is returned both for a null key and for a key missing from the
            // table, so callers cannot tell the two cases apart.
            string name = "";
            // The cast throws InvalidCastException when status is a non-string object, while a
            // null reference passes through as null.
            string key = ((string)(status));
            if (key == null)
            {
                return name;
            }
            // The table is built on first use and kept in StringIndexTables, so later calls reuse
            // it. Dictionary.Add throws ArgumentException if two of the nine resource strings are
            // equal, so they must stay distinct.
            if (StringIndexTables.StatusNameIndex == null)
            {
                Dictionary<string, int> table = new Dictionary<string, int>(9);
                table.Add(((string)(TradeStatusResolver.GetString(111160))), 0);
                table.Add(((string)(TradeStatusResolver.GetString(175530))), 1);
                table.Add(((string)(TradeStatusResolver.GetString(175586))), 2);
                table.Add(((string)(TradeStatusResolver.GetString(174414))), 3);
                table.Add(((string)(TradeStatusResolver.GetString(175646))), 4);
                table.Add(((string)(TradeStatusResolver.GetString(111206))), 5);
                table.Add(((string)(TradeStatusResolver.GetString(174362))), 6);
                table.Add(((string)(TradeStatusResolver.GetString(174260))), 7);
                table.Add(((string)(TradeStatusResolver.GetString(174292))), 8);
                StringIndexTables.StatusNameIndex = table;
            }
            int index;
            // The lookup uses the default string comparer, so it is case-sensitive. Unlike
            // MapTradeStatus, nothing is uppercased here.
            if (!StringIndexTables.StatusNameIndex.TryGetValue(key, out index))
            {
                return name;
            }
            // Each index selects the display string in the same position as its key. For example,
            // the key from GetString(111160) has index 0 and so yields the name from
            // GetString(175682).
            switch (index)
            {
                case 0:
                    name = ((string)(TradeStatusResolver.GetString(175682)));
                    break;
                case 1:
                    name = ((string)(TradeStatusResolver.GetString(175694)));
                    break;
                case 2:
                    name = ((string)(TradeStatusResolver.GetString(175710)));
                    break;
                case 3:
                    name = ((string)(TradeStatusResolver.GetString(175728)));
                    break;
                case 4:
                    name = ((string)(TradeStatusResolver.GetString(175744)));
                    break;
                case 5:
                    name = ((string)(TradeStatusResolver.GetString(175768)));
                    break;
                case 6:
                    name = ((string)(TradeStatusResolver.GetString(162650)));
                    break;
                case 7:
                    name = ((string)(TradeStatusResolver.GetString(175780)));
                    break;
                case 8:
                    name = ((string)(TradeStatusResolver.GetString(175792)));
                    break;
            }
            return name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Models.TradeStatus MapTradeStatus(object state)
        {
            // Null, empty and whitespace-only input is caught here first, which also keeps
            // ToUpperText from ever being called on null.
            if (TradeStatusResolver.IsBlankText(state))
            {
                return Zenmetra.Models.TradeStatus.All;
            }
            // ToUpper uses the current culture, so the comparisons below match only resource
            // strings that are already in that uppercased form.
            string upper = ((string)(TradeStatusResolver.ToUpperText(state)));
            if (upper == null)
            {
                return Zenmetra.Models.TradeStatus.All;
            }
            // These four ids are the same resources used as keys 0, 7, 6 and 3 in the
            // LookupStatusName table. A state equal to any of the other five keys falls through to
            // All.
            if (TradeStatusResolver.StringsEqual(upper, TradeStatusResolver.GetString(111160)))
            {
                return Zenmetra.Models.TradeStatus.WaitSend;
            }
            if (TradeStatusResolver.StringsEqual(upper, TradeStatusResolver.GetString(174260)))
            {
                return Zenmetra.Models.TradeStatus.Finished;
            }
            if (TradeStatusResolver.StringsEqual(upper, TradeStatusResolver.GetString(174362)))
            {
                return Zenmetra.Models.TradeStatus.Closed;
            }
            if (TradeStatusResolver.StringsEqual(upper, TradeStatusResolver.GetString(174414)))
            {
                return Zenmetra.Models.TradeStatus.WaitConfirm;
            }
            return Zenmetra.Models.TradeStatus.All;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Models.TradeStatus GetOrderTradeStatus(object order)
        {
            // A null order yields All rather than throwing.
            if (order == null)
            {
                return Zenmetra.Models.TradeStatus.All;
            }
            // GetSearchOrderState casts order to OrderSearchInfo, so passing a
            // JdPopOrderSearchInfo or any other type throws InvalidCastException.
            return TradeStatusResolver.ConvertToTradeStatus(TradeStatusResolver.GetSearchOrderState(order));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Models.TradeStatus GetPopOrderTradeStatus(object order)
        {
            if (order == null)
            {
                return Zenmetra.Models.TradeStatus.All;
            }
            // GetPopOrderState requires a JdPopOrderSearchInfo; any other non-null type throws
            // InvalidCastException.
            return TradeStatusResolver.ConvertToTradeStatus(TradeStatusResolver.GetPopOrderState(order));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TradeStatusResolver()
        {
            // Warmup runs first, before the empty CallBaseConstructor helper.
            TradeStatusResolver.InitializeDependencies();
            TradeStatusResolver.CallBaseConstructor(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetString(int id)
        {
            // The result is returned as object, so each caller casts it to string itself.
            return (Resources2.ResourceLookup.GetString2(id));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsBlankText(object text)
        {
            return ((string.IsNullOrWhiteSpace(((string)(text)))));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToUpperText(object text)
        {
            // This throws NullReferenceException on null, so callers must rule out null first, as
            // MapTradeStatus does with IsBlankText.
            return (((string)(text)).ToUpper());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringsEqual(object left, object right)
        {
            // The string == operator compares values ordinally and is true when both sides are
            // null.
            return ((((string)(left)) == ((string)(right))));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSearchOrderState(object order)
        {
            return (((JdSdk.Domain.Order.OrderSearchInfo)(order)).OrderState);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Zenmetra.Models.TradeStatus ConvertToTradeStatus(object state)
        {
            // The state goes straight to MapTradeStatus, which does the blank check and the
            // matching.
            return (TradeStatusResolver.MapTradeStatus((state)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPopOrderState(object order)
        {
            return (((JdSdk.Domain.Order.JdPopOrderSearchInfo)(order)).OrderState);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Startup.Initializer.Warmup();
        }
    }
}
