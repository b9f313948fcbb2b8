namespace Updater.Services
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Xml.Serialization;

    public static class UpdateService
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Downloads the update XML into the temp folder; returns its path, or "" on failure.</summary>
        public static string DownloadVersionXml(LocSettingInfo locSettingInfo)
        {
            try
            {
                Directory.CreateDirectory(PathConfig.UpdateTempPath);
                string file = Path.Combine(PathConfig.UpdateTempPath, "update.xml");
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(locSettingInfo.CheckUpdateUrl, file);
                }
                return file;
            }
            catch (Exception ex)
            {
                Logger.Error("下载升级配置出错", ex);
                return "";
            }
        }

        /// <summary>Reads the update XML (shape: see UpdateInfo); null when it can't be read or has no General.</summary>
        public static UpdateInfo LoadUpdateInfo(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    UpdateInfo info = (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(stream);
                    return info.General == null ? null : info;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("读取升级配置出错", ex);
                return null;
            }
        }
    }
}
