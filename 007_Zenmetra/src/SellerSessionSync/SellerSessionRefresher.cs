/*
 * Refreshes a shop's session. It first checks the seller id, session id, shop identifier, the
 * shared sync token and the API licence. It then requests a signed page from the remote API
 * service and stores an AES-encrypted session key built from the seller id and shop identifier.
 * Only when no expiry is stored yet does it make a second signed shop request and save the
 * returned expiry. Every failure is logged and reported as false rather than thrown. The static
 * helpers cast an untyped argument to the needed model, so one object must pass both the ShopInfo
 * and LoginInfo casts.
 */
using System;
using System.Reflection;
using log4net;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace SellerSessionSync
{
	internal class SellerSessionRefresher
	{
		/// <summary>
		/// Returns true once a session key is set and an expiry is known. The guards below stop at
		/// the first missing value, in the order seller id, session id, identifier, token, licence.
		/// </summary>
		internal static bool TryRefreshSession(object c)
		{
			try
			{
				// Zero or negative ids count as missing, the same as for the session id below.
				if (GetSellerId(c) <= 0L)
				{
					LogInfo(Logger, FormatMessage(LoadMessageText(96304), GetShopType(c), GetShopIdent(c)));
					return false;
				}
				if (GetSessionId(c) <= 0L)
				{
					LogInfo(Logger, FormatMessage(LoadMessageText(96386), GetShopType(c), GetShopIdent(c)));
					return false;
				}
				if (IsBlank(GetShopIdent(c)))
				{
					LogInfo(Logger, LoadMessageText(96470));
					return false;
				}
				if (IsBlank(GetAccessToken()))
				{
					LogInfo(Logger, LoadMessageText(96534));
					return false;
				}
				if (IsBlank(GetApiLicence(c)))
				{
					LogInfo(Logger, LoadMessageText(96590));
					return false;
				}
				// This request must succeed before any key is written, so a failed call leaves the
				// stored session key unchanged.
				ApiResult<string> apiResult = PddServices.ZenmetraApiService.GetSignedPageRequest(GetAccessToken(), GetSessionId(c), GetShopIdent(c), GetSellerId(c));
				if (!IsSuccess(apiResult))
				{
					LogInfo(Logger, FormatArgs(LoadMessageText(96656), new object[]
					{
						GetShopType(c),
						GetShopIdent(c),
						GetResultCode(apiResult),
						GetResultMessage(apiResult)
					}));
					return false;
				}
				// The stored licence is DES-decrypted and passed as the second argument to
				// AesEncryptHex, with the sync token as the third, to encrypt the formatted seller
				// id and identifier text.
				string licence = (string)DecryptLicence(GetApiLicence(c));
				SetSessionKey(c, EncryptSessionKey(FormatMessage(LoadMessageText(96748), GetSellerId(c), GetShopIdent(c)), licence, GetAccessToken()));
				// Any nonzero expiry skips the shop request; only zero causes one to be fetched.
				if (GetExpireTime(c) != 0L)
				{
					return true;
				}
				ApiResult<string> apiResult2 = PddServices.ZenmetraApiService.GetSignedShopRequest(GetAccessToken(), GetSessionId(c), GetShopIdent(c), GetSellerId(c));
				if (!IsSuccess(apiResult2))
				{
					LogError(Logger, LoadMessageText(96766), GetResultCode(apiResult2), GetResultMessage(apiResult2));
					return false;
				}
				SellerSession sellerSession = Serialization.PayloadDecoder.DeserializePayload<SellerSession>(apiResult2.data);
				long num;
				// ExpiresIn arrives as text. A null payload or text that is not a whole number,
				// unlike "7200", leaves the expiry at zero, so the next call asks again.
				if ((sellerSession != null) && (long.TryParse((string)GetExpiresIn(sellerSession), out num)))
				{
					SetExpireTime(c, num);
					return true;
				}
				LogErrorArgs(Logger, LoadMessageText(96810), new object[0]);
				return false;
			}
			catch (Exception ex)
			{
				// Also catches a failed cast of the argument or a decryption error, so callers
				// only ever see false.
				LogErrorMessage(Logger, LoadMessageText(96858), ex);
				return false;
			}
		}

		/// <summary>
		/// The logger is named after the declaring type, found through reflection.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		internal static long GetSellerId(object c) => ((ShopInfo)c).SellerId;

		internal static object LoadMessageText(int c) => Resources2.ResourceLookup.GetString2(c);

		internal static object GetShopType(object c) => ((ShopInfo)c).ShopType;

		internal static object GetShopIdent(object c) => ((ShopInfo)c).ShopIdent;

		internal static object FormatMessage(object c, object d, object e) => string.Format((string)c, d, e);

		internal static void LogInfo(object c, object d) => ((log4net.ILog)c).Info(d);

		internal static long GetSessionId(object c) => ((ShopInfo)c).SessionId;

		/// <summary>
		/// Null, empty and whitespace-only strings all count as blank.
		/// </summary>
		internal static bool IsBlank(object c) => string.IsNullOrWhiteSpace((string)c);

		/// <summary>
		/// The token comes from Clock.SyncSession on every call, so it is shared by all shops
		/// rather than stored per shop.
		/// </summary>
		internal static object GetAccessToken() => Clock.SyncSession.Token;

		internal static object GetApiLicence(object c) => ((ShopInfo)c).ApiLicence;

		internal static bool IsSuccess(object c) => ((ApiResult<string>)c).result;

		internal static int GetResultCode(object c) => ((ApiResult<string>)c).code;

		internal static object GetResultMessage(object c) => ((ApiResult<string>)c).msg;

		internal static object FormatArgs(object c, object d) => string.Format((string)c, (object[])d);

		internal static object DecryptLicence(object c) => Zenmetra.Utility.Security.DecryptDES((string)c);

		internal static object EncryptSessionKey(object c, object d, object e) => Zenmetra.Utility.Security.AesEncryptHex((string)c, (string)d, (string)e);

		internal static void SetSessionKey(object c, object d) => ((LoginInfo)c).SessionKey = (string)d;

		internal static long GetExpireTime(object c) => ((LoginInfo)c).ExprieTime;

		internal static void LogError(object c, object d, object e, object g) => ((log4net.ILog)c).ErrorFormat((string)d, e, g);

		internal static object GetExpiresIn(object c) => ((SellerSession)c).ExpiresIn;

		internal static void LogErrorArgs(object c, object d, object e) => ((log4net.ILog)c).ErrorFormat((string)d, (object[])e);

		internal static void SetExpireTime(object c, long value) => ((LoginInfo)c).ExprieTime = value;

		internal static void LogErrorMessage(object c, object d, object e) => ((log4net.ILog)c).ErrorFormat((string)d, e);
	}
}
