using System.Reflection;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using ConfigAccess;
using Persistence;

namespace AccountSession
{
    /// <summary>
    /// The vendor account's session: the account bound to this machine (config "lastLogin"), its access
    /// token (SyncSession) and its refresh. The vendor's sign-in server and protocol are not in the
    /// repository: the sign-in always refuses, so no token is ever set and the start stops on its own
    /// failure path.
    /// </summary>
    internal static class AccountSessionManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static Timer refreshTimer;

        /// <summary>
        /// Makes the refresh timer; StartRefreshLogin runs it once a token is held.
        /// </summary>
        internal static void ScheduleTokenRefresh()
        {
            if (refreshTimer == null)
            {
                refreshTimer = new Timer(delegate { RefreshAccessToken(); }, null, Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Signs the bound account in and keeps its token. Returns "" on success, else the reason.
        /// </summary>
        internal static string RefreshAccessToken()
        {
            var account = JsonConvert.DeserializeObject<Zenmetra.Common.Models.Account>(AppConfigHelper.ReadConfigValue("lastLogin"));
            if (account == null)
            {
                return "本机未绑定账户";
            }
            log.InfoFormat("sign-in refused for account {0}", account.AccountId);
            return "授权服务器无法连接";
        }

        /// <summary>
        /// After the authorisation: starts the companion service.
        /// </summary>
        internal static string InitializeServices()
        {
            StartupHelper.RunStartServiceAsync();
            return "";
        }

        internal static void StartRefreshLogin()
        {
            ScheduleTokenRefresh();
            refreshTimer.Change(3600000, 3600000);
        }

        // The account sync, the login poll and the cloud node's task are vendor calls whose paths are
        // not in the repository; they run only once a token is held, which the refusing sign-in never gives.
        internal static void StartSyncAccount()
        {
            log.Info("account sync not started: no vendor server");
        }

        internal static void StartPollLogin()
        {
            log.Info("login poll not started: no vendor server");
        }

        internal static void StartNodeTask(object eid)
        {
            log.InfoFormat("node task not started: {0}", eid);
        }
    }
}
