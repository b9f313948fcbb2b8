namespace Updater
{
    using System;

    /// <summary>
    /// The local settings: [UpdaterOptions] of updater.ini beside the program.
    /// </summary>
    public class LocSettingInfo
    {
        public string ApplicationName { get; set; }

        /// <summary>Main program, relative to the program folder.</summary>
        public string LocExeFile { get; set; }

        public Version LocVersion { get; set; }

        /// <summary>Where the update XML is downloaded from.</summary>
        public string CheckUpdateUrl { get; set; }
    }
}
