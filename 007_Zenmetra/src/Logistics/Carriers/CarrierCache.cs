/*
 * Loads delivery-company records and two JSON lists once, in the static constructor, and hands the
 * same cached lists to every caller through the getters. Two fixed code sets filter the company
 * records into a general subset and a JD subset, while the full list backs name lookup. Two chains
 * of string comparisons map one carrier code to another, and provider lookup scans the
 * deserialized provider list by code. A small extension at the end checks a template collection
 * for a name.
 */
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace Logistics.Carriers
{

	internal class CarrierCache
	{
		private static readonly DlyCorp dlyCorp;

		private static List<DlyCorpInfo> deliveryCorps;

		private static List<JdProvider> jdProviders;

		private static List<DlyCorpInfo> jdDeliveryCorps;

		private static List<logistics> logisticsList;

		private static List<DlyCorpInfo> allCorps;

		private static string logisticsJson;

		/// <summary>
		/// Holds the provider JSON text; because it is public and typed as object, the constructor
		/// casts it back to string before deserializing.
		/// </summary>
		public static object ProviderJson;

		/// <summary>
		/// Runs once before any member is first used; if a resource string is not valid JSON for
		/// its target list type, the exception surfaces as TypeInitializationException on this and
		/// every later access.
		/// </summary>
		static CarrierCache()
		{
			dlyCorp = new DlyCorp();
			logisticsJson = LookupString(43600);
			ProviderJson = LookupString(48344);
			string[] dlyCodes = new string[]
			{
				LookupString(29188),
				LookupString(29250),
				LookupString(43406),
				LookupString(58726),
				LookupString(29196),
				LookupString(29218),
				LookupString(29238),
				LookupString(29260),
				LookupString(29228),
				LookupString(58736),
				LookupString(58752),
				LookupString(43368),
				LookupString(43416),
				LookupString(58764),
				LookupString(43536),
				LookupString(29206)
			};
			string[] jddlyCodes = new string[]
			{
				LookupString(29218),
				LookupString(43536),
				LookupString(29228),
				LookupString(29260),
				LookupString(58752),
				LookupString(43368),
				LookupString(58764),
				LookupString(43380),
				LookupString(43394),
				LookupString(43550),
				LookupString(29250),
				LookupString(58726),
				LookupString(43416),
				LookupString(29188),
				LookupString(29196),
				LookupString(29206)
			};
			// Only records whose TBCode appears in dlyCodes are kept, in the order GetAll returns
			// them.
			deliveryCorps = dlyCorp.GetAll().Where((DlyCorpInfo r) => dlyCodes.Contains(r.TBCode)).ToList();
			allCorps = dlyCorp.GetAll();
			jdDeliveryCorps = dlyCorp.GetAll().Where((DlyCorpInfo r) => jddlyCodes.Contains(r.TBCode)).ToList();
			logisticsList = JsonConvert.DeserializeObject<List<logistics>>(logisticsJson);
			jdProviders = JsonConvert.DeserializeObject<List<JdProvider>>((string)ProviderJson);
		}

		internal static List<JdProvider> GetJdProviders()
		{
			return jdProviders;
		}

		internal static List<DlyCorpInfo> GetDeliveryCorps()
		{
			// Returns the shared list itself, so a change made by one caller is seen by every
			// later caller.
			return deliveryCorps;
		}

		internal static List<DlyCorpInfo> GetJdDeliveryCorps()
		{
			return jdDeliveryCorps;
		}

		internal static List<logistics> GetLogistics()
		{
			return logisticsList;
		}

		internal static List<DlyCorpInfo> GetAllCorps()
		{
			return allCorps;
		}

		internal static string LookupCarrierCode(string code)
		{
			if (code == null)
			{
				return code;
			}
			// Checks run in order and the first match returns, so results are never mapped again:
			// a code equal to LookupString(43406) yields LookupString(29250), which is not then
			// turned into LookupString(43490).
			if (code == LookupString(43368))
			{
				return LookupString(43462);
			}
			if (code == LookupString(43380))
			{
				return LookupString(43474);
			}
			if (code == LookupString(43394))
			{
				return LookupString(43482);
			}
			if (code == LookupString(29250))
			{
				return LookupString(43490);
			}
			if (code == LookupString(43406))
			{
				return LookupString(29250);
			}
			if (code == LookupString(43416))
			{
				return LookupString(43504);
			}
			if (code == LookupString(43430))
			{
				return LookupString(43524);
			}
			return code;
		}

		internal static string NormalizeCarrierCode(string code)
		{
			if (code == null)
			{
				return code;
			}
			if (code == LookupString(43536))
			{
				return LookupString(43580);
			}
			if (code == LookupString(43416))
			{
				return LookupString(43588);
			}
			if (code == LookupString(43394))
			{
				return LookupString(43482);
			}
			if (code == LookupString(43550))
			{
				return LookupString(43490);
			}
			return code;
		}

		internal static string FindCorpName(string dlyCode)
		{
			if (!string.IsNullOrEmpty(dlyCode))
			{
				// SingleOrDefault throws InvalidOperationException if two records share the code;
				// no match falls through to the fallback string.
				DlyCorpInfo dlyCorpInfo = GetAllCorps().SingleOrDefault((DlyCorpInfo r) => r.TBCode.Equals(dlyCode));
				if (dlyCorpInfo != null)
				{
					return dlyCorpInfo.Name;
				}
			}
			// Reached for null, empty or unknown codes.
			return LookupString(29314);
		}

		public static bool IsKnownDeliveryCode(string dlyCode)
		{
			string[] codes = new string[]
			{
				LookupString(58726),
				LookupString(29250),
				LookupString(43416),
				LookupString(29188),
				LookupString(43406),
				LookupString(29206)
			};
			// Matching is exact and case-sensitive.
			return codes.Contains(dlyCode);
		}

		public static int FindProviderId(string providerCode)
		{
			JdProvider provider = GetJdProviders().FirstOrDefault((JdProvider r) => r.providerCode.Equals(providerCode));
			int result;
			if (provider != null)
			{
				result = provider.id;
			}
			else
			{
				// Zero signals that no provider has this code.
				result = 0;
			}
			return result;
		}

		private static string LookupString(int id)
		{
			return Resources2.ResourceLookup.GetString2(id);
		}
	}
}
namespace Zenmetra.Helper
{
	public static class TemplateExtn
	{
        public static bool Contains(this ObservableCollection<CNCustomerTemplate> items, string templateName)
        {
            if (items != null)
            {
                using (IEnumerator<CNCustomerTemplate> enumerator = items.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        var i = enumerator.Current;
                        // The comparison is case-sensitive, and the first match ends the scan.
                        if (i.TemplateName.Equals(templateName))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            // A null collection counts as not containing the name.
            return false;
        }
    }
}
