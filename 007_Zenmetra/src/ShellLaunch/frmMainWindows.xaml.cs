/*
 * Starts a file through the shell and shows an error dialog through MessageBoxHelper if that
 * fails, and derives a path from the system directory; all literal text comes from resource
 * lookups by id.
 */
namespace ShellLaunch
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Dialogs;

    internal class FileLauncher
    {

        internal static void OpenFile(object fileName)
        {
            try
            {
                Process proc = new Process();
                // Every occurrence of resource string 42468 in the path is replaced with resource
                // string 23978 before the process starts.
                proc.StartInfo.FileName = ((string)fileName).Replace(LookupString(42468), LookupString(23978));
                proc.StartInfo.Verb = LookupString(257594);
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                proc.Start();
            }
            catch
            {
                // Any exception from building or starting the process lands here, and the user
                // sees only an OK dialog with the Hand icon.
                MessageBoxHelper.ShowMessage(LookupString(317972), LookupString(732), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        internal static string GetSystemParentPath() {
            string appDirectory = "";
            // Keeps the system directory up to the last occurrence of resource string 23978 once
            // trailing backslashes are trimmed; the result stays empty if that string is absent or
            // at index 0.
            int num = Environment.SystemDirectory.TrimEnd(new char[] {
                '\\'
            }).LastIndexOf(LookupString(23978));
            if (num > 0) {
                appDirectory = Environment.SystemDirectory.Substring(0, num);
            }
            return appDirectory;
        }

        internal static string LookupString(int id) {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
