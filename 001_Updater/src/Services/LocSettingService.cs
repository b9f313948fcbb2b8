namespace Updater.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Zenmetra.Utility;

    /// <summary>
    /// The local settings in SysConfig.UpdaterSettingFile, section [UpdaterOptions]: ApplicationName, LocExeFile,
    /// KeepVersion and Check_Update (the keys the main program reads as well).
    /// </summary>
    public static class LocSettingService
    {
        public const string Section = "UpdaterOptions";

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Null when the file is missing or its version can't be read.</summary>
        public static LocSettingInfo LoadLocSettingInfo()
        {
            string file = SysConfig.UpdaterSettingFile;
            if (!File.Exists(file))
            {
                Logger.ErrorFormat("找不到本地配置文件 {0}", file);
                return null;
            }
            try
            {
                return new LocSettingInfo
                {
                    ApplicationName = IniAccess.GetString(file, Section, "ApplicationName", ""),
                    LocExeFile = IniAccess.GetString(file, Section, "LocExeFile", ""),
                    LocVersion = new Version(IniAccess.GetString(file, Section, "KeepVersion", "1.0.0.0")),
                    CheckUpdateUrl = IniAccess.GetString(file, Section, "Check_Update", "")
                };
            }
            catch (Exception ex)
            {
                Logger.Error("读取本地配置文件出错", ex);
                return null;
            }
        }

        public static void SaveToLocSetting(List<IniItemInfo> iniItems)
        {
            if (iniItems == null)
                return;
            foreach (IniItemInfo item in iniItems)
            {
                IniAccess.WriteString(SysConfig.UpdaterSettingFile, item.Section, item.Key, item.Value ?? "");
            }
        }
    }
}
