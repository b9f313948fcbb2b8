/*
 * Command-line entry point that maps the first argument, case-insensitively, to one InstallMySql
 * action: inas, start, stop, install or uninstall. With no argument or an unknown one, it does
 * nothing and exits.
 */
using System;
using System.Reflection;
using log4net;

namespace InstallDb
{
    internal class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static void Main(string[] args)
        {
            try
            {
                if (args != null && args.Length > 0)
                {
                    var arg = args[0].ToLower();
                    switch (arg)
                    {

                        case "inas":
                            InstallMySql.InstallAndStart(); break;
                        case "stop":
                            InstallMySql.StopServer(); break;
                        case "start":
                            InstallMySql.StartServer(); break;
                        case "install":
                            InstallMySql.InstallServer(); break;
                        case "uninstall":
                            InstallMySql.UninstallServer(); break;
                        default: break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Logs anything that escapes an action, such as a failing status check in
                // InstallAndStart, so the process still ends normally.
                Logger.Error(ex);
            }
        }
    }
}
