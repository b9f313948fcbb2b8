/*
 * Maps free-text state, city and district names to region ids, and rewrites region name strings
 * between parallel resource-string forms. The resolvers load every region once into a shared
 * static cache. They search it top-down, and each level's match becomes the parent filter for the
 * next level. The string converters each build a lazily created table that maps a resource string
 * to its position in one of three parallel 35-entry id arrays. A switch on that position then
 * decides whether to append or strip a suffix, or to swap in the string at the same position of
 * another array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Models;
using Zenmetra.BLL;
using System.Collections.ObjectModel;

namespace RegionLookup
{
    class RegionResolver
    {
        /// <summary>
        /// Single data-access instance shared by every static method.
        /// </summary>
        static readonly Region regionService = new Region();
        /// <summary>
        /// Filled from GetAll on the first resolve call and reused afterwards. Nothing in this
        /// class resets it, so regions added later are not seen here until other code clears it.
        /// </summary>
        internal static List<RegionInfo> regionCache;

        /// <summary>
        /// These three tables are built on first use by BuildTable and map a resource string to its
        /// array index. Each method uses only its own table.
        /// </summary>
        static Dictionary<string, int> codeTable;
        static Dictionary<string, int> labelTable;
        static Dictionary<string, int> nameTable;

        /// <summary>
        /// The three key arrays are parallel by position, and the switch statements depend on those
        /// positions: 0–22, 23–26, 27–28, 29–31, 32–33 and 34. Reordering or inserting entries
        /// changes which branch a string takes. Index 34 holds the same id in all three arrays and
        /// falls through every switch unchanged.
        /// </summary>
        static readonly int[] codeKeyIds =
        {
            80650, 80658, 80666, 80674, 80682, 80690, 80698, 80706, 80714, 80722, 80730, 80738,
            80746, 80754, 80762, 80770, 80778, 80786, 80794, 80802, 80810, 80818, 80828,
            19584, 19602, 19638, 19620,
            80836, 80846, 80854, 80862, 80870, 80878, 80886, 80894
        };

        static readonly int[] labelKeyIds =
        {
            23420, 23430, 23456, 23466, 23488, 23498, 23508, 23518, 23528, 23538, 23548, 23558,
            23568, 23578, 23606, 23616, 23626, 23636, 23660, 23670, 23680, 23476, 23764,
            19592, 19610, 19646, 19628,
            23440, 23646, 23708, 23588, 23690, 23728, 23746, 80894
        };

        static readonly int[] nameKeyIds =
        {
            23420, 23430, 23456, 23466, 23488, 23498, 23508, 23518, 23528, 23538, 23548, 23558,
            23568, 23578, 23606, 23616, 23626, 23636, 23660, 23670, 23680, 23476, 23764,
            19584, 19602, 19638, 19620,
            23440, 23646, 23708, 23588, 23690, 23728, 23746, 80894
        };

        /// <summary>
        /// Wraps the service's type-2 result in a new ObservableCollection so that a bound view
        /// receives change notifications.
        /// </summary>
        public static ObservableCollection<RegionInfo> GetDefaultRegions()
        {
            var list = regionService.GetByType(2);
            var ret = new ObservableCollection<RegionInfo>(list);
            return ret;
        }

        /// <summary>
        /// Returns the direct children of pid, copied into a new ObservableCollection.
        /// </summary>
        public static ObservableCollection<RegionInfo> GetChildRegions(long pid)
        {
            var list = regionService.GetByParentId(pid);
            var ret = new ObservableCollection<RegionInfo>(list);
            return ret;
        }


        /// <summary>
        /// Returns the id of the most specific level that matched, or 0 when the state is empty or
        /// unknown. For example, if the state and city match but the district does not, the city's
        /// id is returned. Each argument must be a string or null, otherwise the cast throws.
        /// </summary>
        internal static long ResolveRegionId( object state, object city, object district )
        {
            long regionId = 0L;
            
            var query = new LocationQuery();

            query.state = (string)state;
            query.city = (string)city;
            query.district = (string)district;
            if ( string.IsNullOrEmpty(query.state) )
            {
                return regionId;
            }

            // Loads the cache lazily, so the first resolve call pays for reading all regions.
            if (regionCache == null)
            {
                regionCache = regionService.GetAll();
            }

            // List.Find returns the first match in cache order, so among duplicate names the
            // earliest entry wins. stateRegion must be set before MatchesCity runs, because that
            // predicate reads it.
            query.stateRegion = regionCache.Find(query.MatchesState);
            if ( query.stateRegion == null )
            {
                return regionId;
            }

            regionId = query.stateRegion.RegionId;

            if ( !(string.IsNullOrEmpty(query.city)) )
            {
                query.cityRegion = regionCache.Find(query.MatchesCity);
                if ( query.cityRegion != null )
                {
                    regionId = query.cityRegion.RegionId;
                }
            }

            // Districts are searched only under a matched city. With a district but an unknown
            // city, the state id is kept.
            if (!(string.IsNullOrEmpty(query.district)) && query.cityRegion != null)
            {
                var r = regionCache.Find(query.MatchesDistrict);
                if ( r != null )
                {
                    regionId = r.RegionId;
                }
            }

            return regionId;
        }

        /// <summary>
        /// Follows the same flow as ResolveRegionId and the same 0 result rules. The only
        /// difference is the city test, which is a case-sensitive substring match, so city "Spring"
        /// would match a child named "Springfield". The first such child in cache order wins.
        /// </summary>
        internal static long ResolveRegionIdFiltered(object state, object city, object district)
        {
            long regionId = 0L;

            var filter = new LocationFilter();

            filter.state = (string)state;
            filter.city = (string)city;
            filter.district = (string)district;
            if ( string.IsNullOrEmpty(filter.state) )
            {
                return regionId;
            }

            if (regionCache == null)
            {
                regionCache = regionService.GetAll();
            }

            filter.stateRegion = regionCache.Find(filter.MatchesStateName);
            if ( filter.stateRegion == null )
            {
                return regionId;
            }

            regionId = filter.stateRegion.RegionId;

            if (!(string.IsNullOrEmpty(filter.city)))
            {
                filter.cityRegion = regionCache.Find(filter.MatchesCityOfState);
                if ( filter.cityRegion != null )
                {
                    regionId = filter.cityRegion.RegionId;
                }
            }

            if (!(string.IsNullOrEmpty(filter.district)) && filter.cityRegion != null)
            {
                var r = regionCache.Find(filter.MatchesDistrictOfCity);
                if (r != null)
                {
                    regionId = r.RegionId;
                }
            }

            return regionId;
        }

        /// <summary>
        /// Carries the inputs and the parents matched so far, so that its instance methods can
        /// serve as Predicate delegates for List.Find.
        /// </summary>
        sealed class LocationQuery
        {
            public RegionInfo stateRegion;
            public RegionInfo cityRegion;

            public string state;
            public string city;
            public string district;

            public bool MatchesState(RegionInfo o)
            {
                var ret = state.Equals(o.Name, StringComparison.OrdinalIgnoreCase);
                return ret;
            }

            public bool MatchesCity(RegionInfo o)
            {
                // Matches only direct children of the matched state, comparing names without
                // regard to case.
                var ret = (o.ParentId == stateRegion.RegionId && city.Equals(o.Name, StringComparison.OrdinalIgnoreCase));
                return ret;
            }

            public bool MatchesDistrict(RegionInfo o)
            {
                var ret = (o.ParentId == cityRegion.RegionId && district.Equals(o.Name, StringComparison.OrdinalIgnoreCase));
                return ret;
            }
        }

        /// <summary>
        /// Same role as LocationQuery, used by ResolveRegionIdFiltered.
        /// </summary>
        sealed class LocationFilter
        {
            public RegionInfo stateRegion;
            public RegionInfo cityRegion;

            public string state;
            public string city;
            public string district;

            public bool MatchesStateName(RegionInfo o)
            {
                var ret = state.Equals(o.Name, StringComparison.OrdinalIgnoreCase);
                return ret;
            }

            public bool MatchesCityOfState(RegionInfo o)
            {
                // o.Name.Contains uses ordinal, case-sensitive comparison, unlike the state and
                // district predicates.
                var ret = (o.ParentId == stateRegion.RegionId && o.Name.Contains(city));
                return ret;
            }

            public bool MatchesDistrictOfCity(RegionInfo o)
            {
                var ret = (o.ParentId == cityRegion.RegionId && district.Equals(o.Name, StringComparison.OrdinalIgnoreCase));
                return ret;
            }
        }

        /// <summary>
        /// NormalizeName, NormalizeRegionCode and NormalizeRegionLabel all return exactly what
        /// TranslateRegionCode returns.
        /// </summary>
        public static string NormalizeName(object value)
        {
            var c = NormalizeRegionCode( value );
            return c;
        }

        public static string NormalizeRegionCode(object value)
        {
            var c = TranslateRegionCode( value );
            return c;
        }

        public static string NormalizeRegionLabel( object value )
        {
            var c = TranslateRegionCode( value );
            return c;
        }

        /// <summary>
        /// Null is returned as null, and a string not present in codeTable comes back unchanged. A
        /// non-string argument makes the cast throw.
        /// </summary>
        public static string TranslateRegionCode(object value)
        {
            string text = ( string )( value );
            string result = text;

            if (text == null)
            {
                return result;
            }

            if (codeTable == null)
            {
                codeTable = BuildTable(codeKeyIds);
            }

            int index;
            if (!codeTable.TryGetValue(text, out index))
            {
                return result;
            }

            // Positions 0–22, 27–28 and 32–33 append a suffix resource. Positions 29–31 are
            // replaced by the string at the same position in nameKeyIds. Positions 23–26 and 34
            // reach the default branch with index above 22, so the text stays as given.
            switch ( index )
            {
                case 27:
                case 28:
                    result = text + GetStringResource(80908);
                    break;
                case 29:
                    result = GetStringResource(23708);
                    break;
                case 30:
                    result = GetStringResource(23588);
                    break;
                case 31:
                    result = GetStringResource(23690);
                    break;
                case 32:
                case 33:
                    result = text + GetStringResource(80918);
                    break;
                default:
                    if (index <= 22)
                    {
                        result = text + GetStringResource(80902);
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reverses TranslateRegionCode for strings found in nameTable. Positions 0–22, 27–28 and
        /// 32–33 strip the same suffixes that the translation appends. Positions 29–31 return the
        /// codeKeyIds string at the same position.
        /// </summary>
        public static string BuildRegionLabel( object value )
        {
            string text = ( string )( value );
            string result = text;

            if ( text == null )
            {
                return result;
            }

            if (nameTable == null)
            {
                nameTable = BuildTable(nameKeyIds);
            }

            int index;
            if (!nameTable.TryGetValue(text, out index))
            {
                return result;
            }

            switch ( index )
            {
                case 27:
                case 28:
                    // Replace removes every occurrence of the suffix, not only a trailing one, and
                    // an empty replacement string deletes it.
                    result = text.Replace(GetStringResource(80908), "");
                    break;
                case 29:
                    result = GetStringResource(80854);
                    break;
                case 30:
                    result = GetStringResource(80862);
                    break;
                case 31:
                    result = GetStringResource(80870);
                    break;
                case 32:
                case 33:
                    result = text.Replace(GetStringResource(80918), "");
                    break;
                default:
                    if (index <= 22)
                    {
                        result = text.Replace(GetStringResource(80902), "");
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same mapping as BuildRegionLabel but looks up in labelTable. It additionally
        /// handles positions 23–26, whose label keys are stripped of resource 19482.
        /// </summary>
        public static string LookupRegionLabel(object value)
        {
            string text = ( string )( value );
            string result = text;

            if ( text == null )
            {
                return result;
            }

            if (labelTable == null)
            {
                labelTable = BuildTable(labelKeyIds);
            }

            int index;
            if (!labelTable.TryGetValue(text, out index))
            {
                return result;
            }

            switch ( index )
            {
                case 23:
                case 24:
                case 25:
                case 26:
                    result = text.Replace(GetStringResource(19482), "");
                    break;
                case 27:
                case 28:
                    result = text.Replace(GetStringResource(80908), "");
                    break;
                case 29:
                    result = GetStringResource(80854);
                    break;
                case 30:
                    result = GetStringResource(80862);
                    break;
                case 31:
                    result = GetStringResource(80870);
                    break;
                case 32:
                case 33:
                    result = text.Replace(GetStringResource(80918), "");
                    break;
                default:
                    if (index <= 22)
                    {
                        result = text.Replace(GetStringResource(80902), "");
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// For these four strings, StripRegionSuffix gives the same result as the 23–26 branch of
        /// LookupRegionLabel, but it compares them directly without building a table. Any other
        /// string passes through unchanged.
        /// </summary>
        public static string StripRegionSuffix(object value)
        {
            string text = ( string )( value );
            string result = text;

            if ( text == null )
            {
                return result;
            }

            if (text == GetStringResource(19592)
                || text == GetStringResource(19610)
                || text == GetStringResource(19646)
                || text == GetStringResource(19628))
            {
                result = text.Replace(GetStringResource(19482), "");
            }

            return result;
        }

        /// <summary>
        /// Each resource string maps to its array index, for example keyIds[5] to 5. Dictionary.Add
        /// throws if two ids resolve to the same string, in which case the table field stays null
        /// and the next call retries.
        /// </summary>
        static Dictionary<string, int> BuildTable(int[] keyIds)
        {
            var table = new Dictionary<string, int>(keyIds.Length);
            for (int index = 0; index < keyIds.Length; index++)
            {
                table.Add(GetStringResource(keyIds[index]), index);
            }
            return table;
        }

        /// <summary>
        /// All string resolution in this class goes through this single call, so the tables hold
        /// whatever text the lookup returns when they are first built.
        /// </summary>
        static string GetStringResource(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
