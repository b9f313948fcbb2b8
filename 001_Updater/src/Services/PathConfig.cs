namespace Updater.Services
{
    using System.IO;
    using Zenmetra.Utility;

    public static class PathConfig
    {
        /// <summary>The program folder; the Updater sits beside the main program.</summary>
        public static string ApplicationRootPath
        {
            get { return SysConfig.RootPath; }
        }

        /// <summary>Where the update XML and downloads are saved.</summary>
        public static string UpdateTempPath
        {
            get { return Path.Combine(ApplicationRootPath, "UpdateTemp"); }
        }
    }
}
