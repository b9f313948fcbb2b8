/*
 * Maps order status strings to trade and refund enums and a detail text, and splits a free-form
 * address into state, city, district and the remaining street part. SplitAddress resolves each
 * level against a region list that is loaded once into a shared static cache and reused by later
 * calls. Each level is looked up only after its parent was found, because the match predicates in
 * RegionSearchState read the parent region's id. Every literal comes from a numbered resource
 * lookup, so all comparisons depend on those resources.
 */
using Zenmetra.Models;
using System;
using System.Linq;
using Zenmetra.BLL;
using System.Windows;


namespace AddressParsing
{
    internal class AddressSplitter
    {
        /// <summary>
        /// Raw state values for which the final step of SplitAddress drops one more leading
        /// character and a repeated district name; LINQ Contains compares them to the raw state by
        /// exact equality.
        /// </summary>
        private static readonly string[] specialStates =
        {
            LookupString(19620),
            LookupString(19638),
            LookupString(19584),
            LookupString(19602)
        };

        /// <summary>
        /// Ignores its argument and always returns an empty string.
        /// </summary>
        internal static string EmptyResult(object c) { string d = ""; return d; }

        /// <summary>
        /// Maps one of three known status strings to a detail text; null or any other status yields
        /// an empty string. GetTradeStatus tests the same three status ids.
        /// </summary>
        internal static string ExtractDetail(object c)
        {
            string detail = "";
            string status = (string)c;
            if (status == null)
            {
                return detail;
            }
            if (status == LookupString(20740))
            {
                detail = LookupString(96908);
            }
            else if (status == LookupString(63192))
            {
                detail = LookupString(96918);
            }
            else if (status == LookupString(96902))
            {
                detail = LookupString(96934);
            }
            return detail;
        }

        /// <summary>
        /// c is the trade status and d a second status that is checked first, so a match on d
        /// returns Refunding even when c would map to Closed or Sent. A blank c returns None before
        /// d is looked at.
        /// </summary>
        internal static TradeStatus GetTradeStatus(object c, object d)
        {
            if (string.IsNullOrWhiteSpace((string)c))
            {
                return TradeStatus.None;
            }
            if (LookupString(96944).Equals((string)d))
            {
                return TradeStatus.Refunding;
            }
            if (LookupString(96902).Equals((string)c))
            {
                return TradeStatus.Closed;
            }
            if (LookupString(63192).Equals((string)c))
            {
                return TradeStatus.Sent;
            }
            if (LookupString(20740).Equals((string)c))
            {
                return TradeStatus.WaitSend;
            }
            return TradeStatus.None;
        }

        /// <summary>
        /// Three statuses count as a refund: the Closed and Sent ones from GetTradeStatus, plus the
        /// one that GetTradeStatus tests on d. A blank or any other value gives None.
        /// </summary>
        internal static RefundType GetRefundType(object c)
        {
            if (string.IsNullOrWhiteSpace((string)c))
            {
                return RefundType.None;
            }
            string status = (string)c;
            if (status == LookupString(63192) || status == LookupString(96902) || status == LookupString(96944))
            {
                return RefundType.Refund;
            }
            return RefundType.None;
        }

        /// <summary>
        /// Returns (state, city, district, rest). A level that fails to resolve ends the walk:
        /// resolved levels come back with canonical names, unresolved ones as given or empty, and
        /// the address untouched. Once all three levels resolve, leading region text is cut from
        /// the address step by step.
        /// </summary>
        internal static Tuple<string, string, string, string> SplitAddress(object c, object d, object e, object g)
        {
            var search = new RegionSearchState { State = (string)c, City = (string)d, District = (string)e, };
            string address = (string)g;

            if (string.IsNullOrEmpty(search.State))
            {
                return new Tuple<string, string, string, string>("", "", "", address);
            }

            // The first call fills the shared cache and later calls reuse it; nothing here
            // refreshes it.
            if (RegionLookup.RegionResolver.regionCache == null)
            {
                Zenmetra.BLL.Region region = new Zenmetra.BLL.Region();
                RegionLookup.RegionResolver.regionCache = region.GetAll();
            }

            search.stateRegion = RegionLookup.RegionResolver.regionCache.Find(search.MatchesState);
            if (search.stateRegion == null)
            {
                return new Tuple<string, string, string, string>(search.State, search.City, "", address);
            }

            if (string.IsNullOrEmpty(search.City))
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.City, "", address);
            }

            search.cityRegion = RegionLookup.RegionResolver.regionCache.Find(search.MatchesCity);
            if (search.cityRegion == null)
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.City, "", address);
            }

            if (string.IsNullOrEmpty(search.District))
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, "", address);
            }

            // An exact name match is tried first; the looser trimmed-name containment match runs
            // only if none exists.
            RegionInfo districtRegion = RegionLookup.RegionResolver.regionCache.Find(search.MatchesDistrict);
            if (districtRegion == null)
            {
                districtRegion = RegionLookup.RegionResolver.regionCache.Find(search.MatchesCityDistrict);
                if (districtRegion == null)
                {
                    return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, "", address);
                }
            }

            // Stripping happens only when the address begins with the raw state text exactly as
            // passed in; otherwise the full address is returned with the resolved names.
            if (address.IndexOf(search.State) != 0)
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, districtRegion.Name, address);
            }
            // Drops the raw state text, plus the single character after it when the city does not
            // start right there. The city check below then starts from what remains.
            address = address.Substring(search.State.Length);
            // Example: with state "S", city "C", district "D", the address "S/CD12" becomes
            // "/CD12", then "CD12" here, "D12" after the city and "12" after the district. Only
            // one separator character is skipped, and only after the state.
            if (address.Length > 0 && address.IndexOf(search.City) != 0)
            {
                address = address.Substring(1);
            }

            if (address.IndexOf(search.City) != 0)
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, districtRegion.Name, address);
            }
            address = address.Substring(search.City.Length);

            if (address.IndexOf(search.District) != 0)
            {
                return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, districtRegion.Name, address);
            }
            address = address.Substring(search.District.Length);

            // The canonical names are also removed when they still lead the remainder, in state,
            // city, district order, so an address that repeats them after the raw text loses them
            // as well.
            if (address.IndexOf(search.stateRegion.Name) == 0)
            {
                address = address.Substring(search.stateRegion.Name.Length);
            }
            if (address.IndexOf(search.cityRegion.Name) == 0)
            {
                address = address.Substring(search.cityRegion.Name.Length);
            }
            if (address.IndexOf(districtRegion.Name) == 0)
            {
                address = address.Substring(districtRegion.Name.Length);
            }
            // Substring(1) drops exactly one character, and then a district name repeated right
            // after it is cut again.
            if (address.StartsWith(LookupString(19482)) && specialStates.Contains(search.State))
            {
                address = address.Substring(1);
                if (address.IndexOf(districtRegion.Name) == 0)
                {
                    address = address.Substring(districtRegion.Name.Length);
                }
            }
            return new Tuple<string, string, string, string>(search.stateRegion.Name, search.cityRegion.Name, districtRegion.Name, address);
        }

        /// <summary>
        /// Every literal in this class goes through this numbered lookup.
        /// </summary>
        private static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Holds the raw input parts and the regions resolved so far. Its methods are predicates
        /// passed to Find: MatchesCity needs stateRegion set, and both district matchers need
        /// cityRegion.
        /// </summary>
        private sealed class RegionSearchState
        {
            public RegionInfo stateRegion;
            public RegionInfo cityRegion;
            public string State;
            public string City;
            public string District;

            public bool MatchesState(RegionInfo o)
            {
                // Only regions whose ParentId is 1 are candidates. The raw state must contain the
                // region name after trailing characters are trimmed, so the raw text may carry
                // extra words.
                bool c = o.ParentId == 1L
                    && State.Contains(TrimSuffixes(o.Name, 80902, 80918, 96186, 96172, 96202));
                return c;
            }

            public bool MatchesCity(RegionInfo o)
            {
                bool c = o.ParentId == stateRegion.RegionId
                    && City.Contains(TrimSuffixes(o.Name,
                        19482, 331496, 331502, 19488, 331512, 331520, 331534,
                        331554, 331568, 331584, 331602, 331622, 331636, 331650,
                        331670, 296716, 331684, 331692, 331708, 331722, 331740));
                return c;
            }

            public bool MatchesDistrict(RegionInfo o)
            {
                bool c = o.ParentId == cityRegion.RegionId && District.Equals(o.Name);
                return c;
            }

            public bool MatchesCityDistrict(RegionInfo o)
            {
                // Fallback for MatchesDistrict: instead of exact equality, the raw district only
                // has to contain the child region's name after its trailing characters are
                // trimmed.
                bool c = o.ParentId == cityRegion.RegionId
                    && District.Contains(TrimSuffixes(o.Name,
                        331754, 331762, 331776, 331792, 331808, 331822, 331832,
                        331846, 331860, 331874, 331888, 232074, 19482, 247072));
                return c;
            }

            private static string TrimSuffixes(string name, params int[] ids)
            {
                foreach (int id in ids)
                {
                    // TrimEnd removes any trailing characters found in the looked-up string,
                    // repeatedly, rather than that string as a whole suffix. Each id is applied in
                    // turn to the result of the previous one.
                    name = name.TrimEnd(LookupString(id).ToCharArray());
                }
                return name;
            }
        }
    }
}
