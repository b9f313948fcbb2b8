/*
 * Keeps process-wide session state in static fields: keys, account name, server URL, login
 * records, the active account, region, API version, the server list and the current token, each
 * behind a plain get/set pair. Assigning a new non-null token starts the AccountSessionManager
 * account sync, login polling and login refresh, in that order. Time helpers shift the local clock
 * by a stored offset and by the gap between two time zones' base offsets. FetchResponseBody
 * fetches the seller info text, caches it, and falls back to a direct GET when the first reply
 * matches a rejection pattern.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AccountSession;
using ConfigAccess;
using Newtonsoft.Json;
using PddServices;
using Resources2;
using Serialization;
using Top.Api.Parser;
using Top.Api.Response;
using Top.Api.Util;

namespace Clock
{
	internal class SyncSession
	{
		internal static DateTime StartupTime;

		private static object cachedAccountNode;

		private static string currentToken;

		/// <summary>
		/// Starts one hour before type initialisation, so IsSyncDue reports false until something
		/// moves this value past the current time.
		/// </summary>
		internal static DateTime WindowStart;

		private static WebUtils webUtils;

		/// <summary>
		/// Shared cache for FetchResponseBody; an empty string counts as "not fetched", so a
		/// cleared cache causes a refetch on the next call.
		/// </summary>
		private static string cachedResponseBody;

		internal static TopJsonParser<TradeFullinfoGetResponse> TradeResponseParser;

		private static string appKey;

		private static string sessionKey;

		private static string accountName;

		private static string serverUrl;

		private static Zenmetra.Common.Models.MogujieLoginInfo mogujieLogin;

		private static Zenmetra.Common.Models.MogujieLoginInfo previousMogujieLogin;

		private static Zenmetra.Common.Models.MogujieLoginInfo defaultMogujieLogin;

		private static Zenmetra.Common.Models.Account activeAccount;

		private static string region;

		private static string apiVersion;

		private static List<Zenmetra.Common.Models.ApiServers> apiServers;

		/// <summary>
		/// Defaults to TimeSpan.Zero, so GetLocalNow equals DateTime.Now until SetLocalUtcOffset is
		/// called.
		/// </summary>
		private static TimeSpan localUtcOffset;

		static SyncSession()
		{
			StartupTime = DateTime.Now;
			DateTime now = DateTime.Now;
			WindowStart = now.AddHours(-1d);
			webUtils = new WebUtils();
			TradeResponseParser = new TopJsonParser<TradeFullinfoGetResponse>();
		}

		internal static string GetAppKey()
		{
			return appKey;
		}

		/// <summary>
		/// Each object-typed setter casts its argument directly: null is stored as null, while a
		/// value of another type throws InvalidCastException.
		/// </summary>
		internal static void SetAppKey(object value)
		{
			appKey = (string)value;
		}

		internal static string GetSessionKey()
		{
			return sessionKey;
		}

		internal static void SetSessionKey(object value)
		{
			sessionKey = (string)value;
		}

		internal static string GetAccountName()
		{
			return accountName;
		}

		internal static void SetAccountName(object value)
		{
			accountName = (string)value;
		}

		internal static string GetServerUrl()
		{
			return serverUrl;
		}

		internal static void SetServerUrl(object value)
		{
			serverUrl = (string)value;
		}

		internal static Zenmetra.Common.Models.MogujieLoginInfo GetMogujieLogin()
		{
			return mogujieLogin;
		}

		internal static void SetMogujieLogin(object value)
		{
			mogujieLogin = (Zenmetra.Common.Models.MogujieLoginInfo)value;
		}

		internal static Zenmetra.Common.Models.MogujieLoginInfo GetPreviousMogujieLogin()
		{
			return previousMogujieLogin;
		}

		internal static void SetPreviousMogujieLogin(object value)
		{
			previousMogujieLogin = (Zenmetra.Common.Models.MogujieLoginInfo)value;
		}

		internal static Zenmetra.Common.Models.MogujieLoginInfo GetDefaultMogujieLogin()
		{
			return defaultMogujieLogin;
		}

		internal static void SetDefaultMogujieLogin(object value)
		{
			defaultMogujieLogin = (Zenmetra.Common.Models.MogujieLoginInfo)value;
		}

		internal static Zenmetra.Common.Models.Account GetActiveAccount()
		{
			return activeAccount;
		}

		internal static void SetActiveAccount(object value)
		{
			activeAccount = (Zenmetra.Common.Models.Account)value;
		}

		internal static string GetRegion()
		{
			return region;
		}

		internal static void SetRegion(object value)
		{
			region = (string)value;
		}

		internal static string GetApiVersion()
		{
			return apiVersion;
		}

		internal static void SetApiVersion(object value)
		{
			apiVersion = (string)value;
		}

		/// <summary>
		/// Reads a JSON config entry and returns null without touching cachedAccountNode when the
		/// entry is null or empty.
		/// </summary>
		internal static Zenmetra.Models.AccountNode LoadCachedAccountNode()
		{
			string json = (string)AppConfigHelper.ReadConfigValue(ResourceLookup.GetString2(197658));
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			// The cache is overwritten before the null check, so JSON text "null" clears it and
			// returns null; malformed JSON throws from Json.NET.
			cachedAccountNode = JsonConvert.DeserializeObject<Zenmetra.Models.AccountNode>(json);
			if (cachedAccountNode == null)
			{
				return null;
			}

			return (Zenmetra.Models.AccountNode)cachedAccountNode;
		}

		internal static void SetCachedAccountNode(object value)
		{
			cachedAccountNode = value;
		}

		internal static List<Zenmetra.Common.Models.ApiServers> GetApiServers()
		{
			return apiServers;
		}

		internal static void SetApiServers(List<Zenmetra.Common.Models.ApiServers> value)
		{
			apiServers = value;
		}

		internal static string GetCurrentToken()
		{
			return currentToken;
		}

		/// <summary>
		/// Setting the same token again, including null over null, returns early and starts
		/// nothing.
		/// </summary>
		internal static void SetCurrentToken(object value)
		{
			string token = (string)value;
			if (currentToken == token)
			{
				return;
			}

			currentToken = token;
			// A null token clears the stored value but starts no background work.
			if (currentToken == null)
			{
				return;
			}

			AccountSessionManager.StartSyncAccount();
			AccountSessionManager.StartPollLogin();
			AccountSessionManager.StartRefreshLogin();
		}

		internal static string Token
		{
			get { return GetCurrentToken(); }
			set { SetCurrentToken(value); }
		}

		/// <summary>
		/// True only while WindowStart lies in the future relative to the local clock.
		/// </summary>
		internal static bool IsSyncDue()
		{
			return WindowStart > DateTime.Now;
		}

		private static TimeSpan GetLocalUtcOffset()
		{
			return localUtcOffset;
		}

		internal static void SetLocalUtcOffset(TimeSpan value)
		{
			localUtcOffset = value;
		}

		internal static DateTime GetAdjustedTime()
		{
			TimeSpan serviceOffset = TimeZoneInfo.FindSystemTimeZoneById(ResourceLookup.GetString2(206472)).BaseUtcOffset;
			// BaseUtcOffset ignores daylight saving. For example, a zone at +8:00 and a local zone
			// at +1:00 give 480 − 60 = 420 minutes.
			double minutes = serviceOffset.TotalMinutes - TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
			return GetLocalNow().AddMinutes(minutes);
		}

		/// <summary>
		/// Adds the stored offset to the local wall-clock time; GetAdjustedTime builds its result
		/// from this value.
		/// </summary>
		internal static DateTime GetLocalNow()
		{
			return DateTime.Now.Add(GetLocalUtcOffset());
		}

		/// <summary>
		/// A non-empty cached body is returned without any network call.
		/// </summary>
		internal static string FetchResponseBody()
		{
			if (!string.IsNullOrEmpty(cachedResponseBody))
			{
				return cachedResponseBody;
			}

			Zenmetra.Common.Models.ApiResult<string> result = ZenmetraApiService.GetSellerInfo();
			if (!result.result)
			{
				// On a failed service call nothing is cached, so the return is null or empty and
				// the next call tries again.
				return cachedResponseBody;
			}

			cachedResponseBody = PayloadDecoder.DeserializePayload<string>(result.data);
			if (!IsRejectedResponse(cachedResponseBody))
			{
				return cachedResponseBody;
			}

			// Runs only when the decoded service body matched a rejection pattern; the plain GET
			// reply then replaces it in the cache.
			cachedResponseBody = webUtils.DoGet(ResourceLookup.GetString2(206864), (IDictionary<string, string>)null);
			if (!IsRejectedResponse(cachedResponseBody))
			{
				return cachedResponseBody;
			}

			// Both sources rejected: the empty string returned here also lets the next call retry
			// from the service.
			cachedResponseBody = "";
			return cachedResponseBody;
		}

		/// <summary>
		/// A body is rejected if any one of the three configured regex patterns matches anywhere in
		/// it.
		/// </summary>
		private static bool IsRejectedResponse(string body)
		{
			return Regex.IsMatch(body, ResourceLookup.GetString2(206514))
				|| Regex.IsMatch(body, ResourceLookup.GetString2(206610))
				|| Regex.IsMatch(body, ResourceLookup.GetString2(206756));
		}
	}
}
