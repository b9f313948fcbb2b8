using System.Reflection;
using log4net;
using MachineCodeStore;

namespace TradeSync4
{
    /// <summary>
    /// The machine key and the calls to the marketplace's risk-control service (login and trade-access
    /// reports, risk queries, the verification-code check of the Savety window).
    /// </summary>
    internal static class TradeSyncService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string sessionKey;

        /// <summary>
        /// The machine key: the hash of the identifier stored for this machine (created on first use).
        /// The vendor signs with it and the start looks the bound account up by it.
        /// </summary>
        internal static string GetSessionKey()
        {
            if (sessionKey == null)
            {
                sessionKey = RegistryMachineCode.GetMachineCode();
            }
            return sessionKey;
        }

        /// <summary>
        /// The ati of the usage logs; the callers that set it themselves use the machine key.
        /// </summary>
        internal static string GetAti()
        {
            return GetSessionKey();
        }

        // The risk-control service is another's server that is not in the repository: the reports
        // below are only logged, and every query and verification step is refused.

        internal static void StartTradeCall(object login, object tids, object extra, object ext2)
        {
            log.InfoFormat("trade access not reported: {0}", tids);
        }

        internal static void StartLoginCall(object login)
        {
            log.Info("login not reported");
        }

        internal static Zenmetra.ViewModels.Models.AliResult QueryTradeStatus(object login)
        {
            return Refused();
        }

        internal static Zenmetra.ViewModels.Models.AliResult QueryAliResult(object login)
        {
            return Refused();
        }

        internal static bool RequestVerifyToken(object login)
        {
            return false;
        }

        internal static bool PostSyncRequest()
        {
            return false;
        }

        internal static bool SubmitAliRequest(object verifyCode)
        {
            return false;
        }

        internal static bool CheckVerifyResult(object verifyCode)
        {
            return false;
        }

        private static Zenmetra.ViewModels.Models.AliResult Refused()
        {
            // A null result never equals the success text, so the caller's check fails.
            return new Zenmetra.ViewModels.Models.AliResult { result = null, errMsg = "风控服务无法连接" };
        }
    }
}
