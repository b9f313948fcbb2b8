/*
 * Holds one hot-print settings object in static state and keeps it in a JSON file. The static
 * constructor makes sure the file exists and loads it once. ApplyAndSave replaces the in-memory
 * object and writes it back to the file. Load rereads the file and returns the settings, so what
 * is returned always reflects the last good file contents or the last applied value.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using Zenmetra.ViewModels;

namespace App.Printing
{
    /// <summary>
    /// 热敏打单设置存储
    /// </summary>
    internal class HotPrintSettingStore
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string configPath;

        private static object param;

        static HotPrintSettingStore()
        {
            var dataDir = Path.Combine(PrintTools.PrintCheckHelper.GetRootPath(), Resources2.ResourceLookup.GetString2(73604));
            configPath = Path.Combine(dataDir, Resources2.ResourceLookup.GetString2(73650));

            // Creating an empty file here lets SaveCurrent succeed later, because SaveCurrent
            // refuses to write when the file is missing.
            if (!File.Exists(configPath))
            {
                Directory.CreateDirectory(dataDir);
                var fileStream = File.Create(configPath);
                fileStream.Close();
            }

            try
            {
                // Read errors are logged so the type still initialises, and the settings stay
                // null.
                Load();
            }
            catch (Exception ex)
            {
                log.Error("Hot print settings could not be read.", ex);
            }
        }

        internal static bool SaveCurrent()
        {
            try
            {
                // A file deleted after startup is not recreated, so the save reports failure.
                if (!File.Exists(configPath))
                {
                    return false;
                }

                // Whatever object is currently held is serialized; a null value writes the text
                // "null".
                var config = JsonConvert.SerializeObject(param);
                File.WriteAllText(configPath, config);
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat(Resources2.ResourceLookup.GetString2(73692), ex);
                return false;
            }
        }

        internal static bool ApplyAndSave(object value)
        {
            param = value;
            return SaveCurrent();
        }

        internal static HotPrintSetting Load()
        {
            // The file is reread on every call, and an empty or malformed file keeps the earlier
            // value.
            var configText = File.ReadAllText(configPath);

            if (!string.IsNullOrEmpty(configText))
            {
                try
                {
                    param = JsonConvert.DeserializeObject<HotPrintSetting>(configText);
                }
                catch (JsonException ex)
                {
                    log.Error("Hot print settings could not be read.", ex);
                }
            }

            // If nothing has been loaded or applied yet, this returns null.
            return (HotPrintSetting)param;
        }
    }
}
