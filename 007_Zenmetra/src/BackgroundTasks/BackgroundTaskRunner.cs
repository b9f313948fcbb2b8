using System.Reflection;
using log4net;

namespace BackgroundTasks
{
    /// <summary>
    /// The report a Taobao shop's print or download sends to the vendor with the shop's vendor token.
    /// The vendor's server and the report's path are not in the repository: it is only logged.
    /// </summary>
    internal static class BackgroundTaskRunner
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static void RunPending(object token, object action)
        {
            log.InfoFormat("vendor report not sent: {0}", action);
        }
    }
}
