namespace Updater.Services
{
    using System.Diagnostics;
    using System.IO;

    public static class Utils
    {
        /// <summary>Runs the action's program (Destination holds its arguments) and waits for it to end.</summary>
        public static void Run(ActionInfo action)
        {
            string file = PathService.RestoreLocation(action.Location);
            ProcessStartInfo info = new ProcessStartInfo(file, action.Destination ?? "");
            info.WorkingDirectory = Path.GetDirectoryName(file);
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        /// <summary>Opens the address in the default browser.</summary>
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }
    }
}
