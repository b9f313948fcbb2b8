using System;

namespace Zenmetra.Utility
{
    /// <summary>
    /// Windows 服务的查询、启动与停止（sc / net 命令）。
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// 返回 Tuple&lt;是否已安装, 是否正在运行&gt;。
        /// </summary>
        public static Tuple<bool, bool> CheckServiceStatus(string serviceName)
        {
            string output = ExecuteCommandHelper.ExecCmdSync("sc query " + serviceName);
            bool installed = output.IndexOf("STATE", StringComparison.OrdinalIgnoreCase) >= 0;
            bool running = installed && output.IndexOf("RUNNING", StringComparison.OrdinalIgnoreCase) >= 0;
            return new Tuple<bool, bool>(installed, running);
        }

        public static void StartService(string serviceName)
        {
            ExecuteCommandHelper.ExecCmdSync("net start " + serviceName);
        }

        public static void StopService(string serviceName)
        {
            ExecuteCommandHelper.ExecCmdSync("net stop " + serviceName + " /yes");
        }
    }
}
