/*
 * Keeps process-wide startup state in static fields, filled lazily on first read and then reused.
 * The account record comes from JSON in the app config, the main configuration is deserialized
 * from an XML file under the root path, and the file version comes from the executing assembly. A
 * per-shop printer registry records which printers each shop has registered. The static
 * constructor prepares the registry, logger and config path before any member runs. All names,
 * keys, paths and messages are looked up by numeric id through GetResourceString.
 */
using AccountModels;
using ConfigAccess;
using log4net;
using Newtonsoft.Json;
using Resources2;
using Startup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Persistence
{
    /// <summary>
    /// 系统级别对象扩展类
    /// </summary>
    internal class StartupHelper
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog log;

        /// <summary>
        /// 打印机缓存
        /// </summary>
        private static Dictionary<string, Dictionary<string, bool>> printerCache;

        /// <summary>
        /// 配置文件名
        /// </summary>
        internal static readonly object ConfigFileName;

        /// <summary>
        /// 配置信息
        /// </summary>
        internal static object ConfigInfo;

        /// <summary>
        /// 配置文件位置
        /// </summary>
        private static object configPath;

        /// <summary>
        /// 账户信息
        /// </summary>
        private static object payload;

        /// <summary>
        /// 版本号
        /// </summary>
        private static object assemblyVersion;

        /// <summary>
        /// 启动服务
        /// </summary>
        private static Action startServiceAction;

        /// <summary>
        /// 获取账户信息
        /// </summary>
        internal static AccountRecord Payload
        {
            get
            {
                // Only a null cache triggers a read, so after a successful load the app config is
                // not consulted again until the setter stores null.
                if (payload == null)
                {
                    try
                    {
                        string json = (string)AppConfigHelper.ReadConfigValue((string)GetResourceString(74990));
                        // A missing or empty config value leaves the cache null and returns null,
                        // so the next read tries again.
                        if (!string.IsNullOrEmpty(json))
                        {
                            payload = JsonConvert.DeserializeObject<AccountRecord>(json);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read or JSON failure is logged and the getter returns null rather
                        // than throwing.
                        log.Error(string.Concat(GetResourceString(75024), ex));
                    }
                }
                return (AccountRecord)payload;
            }
            set
            {
                // Assigning replaces the cached record for all later reads; assigning null forces
                // a reload from the app config on the next get.
                payload = value;
            }
        }

        /// <summary>
        /// 登记店铺的打印机
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="printer"></param>
        internal static void RegisterShopEntry(object shop, object printer)
        {
            // Shops are keyed by the string form of ShopId, so shop 12 and trade ShopId 12 map to
            // the same "12" entry.
            string shopKey = ((ShopInfo)shop).ShopId.ToString();
            Dictionary<string, bool> printers;
            // Creates the inner printer set on a shop's first registration.
            if (!printerCache.ContainsKey(shopKey))
            {
                printers = new Dictionary<string, bool>();
                printerCache.Add(shopKey, printers);
            }
            else
            {
                printers = printerCache[shopKey];
            }
            // Registering the same printer twice is a no-op; the bool value is only a presence
            // marker and is set to true.
            if (!printers.ContainsKey((string)printer))
            {
                printers.Add((string)printer, true);
            }
        }

        /// <summary>
        /// 订单所属店铺是否已登记该打印机
        /// </summary>
        /// <param name="trade"></param>
        /// <param name="printer"></param>
        /// <returns></returns>
        internal static bool CheckShopFlag(object trade, object printer)
        {
            string shopKey = ((TradeInfo)trade).ShopId.ToString();
            // True only when both the shop key and the printer key exist; for example, after
            // RegisterShopEntry(shop 12, "P1"), a trade of shop 12 with "P2" gives false.
            bool missing = !printerCache.ContainsKey(shopKey) || !printerCache[shopKey].ContainsKey((string)printer);
            return !missing;
        }

        /// <summary>
        /// 店铺是否已登记该打印机
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="printer"></param>
        /// <returns></returns>
        internal static bool IsShopFlagMissing(int shopId, object printer)
        {
            string shopKey = shopId.ToString();
            // Same test as CheckShopFlag, but by numeric id; it returns true when the printer is
            // registered.
            bool missing = !printerCache.ContainsKey(shopKey) || !printerCache[shopKey].ContainsKey((string)printer);
            return !missing;
        }

        /// <summary>
        /// 清除店铺的打印机缓存
        /// </summary>
        internal static void ResetShopFlags(object shop)
        {
            string shopKey = ((ShopInfo)shop).ShopId.ToString();
            // An unknown shop is left untouched and gets no entry.
            if (!printerCache.ContainsKey(shopKey))
            {
                return;
            }
            // Empties the shop's printer set but keeps its key, so checks for that shop return
            // false until printers are registered again.
            printerCache[shopKey].Clear();
        }

        /// <summary>
        /// 服务未运行时启动服务程序并等待其结束
        /// </summary>
        internal static void RunServiceProcess()
        {
            Tuple<bool, bool> status = ServiceHelper.CheckServiceStatus((string)GetResourceString(75100));
            // Counted as running only when both tuple items are true; a false first item means not
            // running, whatever the second holds.
            bool running = status.Item1 ? status.Item2 : false;
            if (running)
            {
                return;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = Path.Combine(SysConfig.RootPath, (string)GetResourceString(75118));
            startInfo.Arguments = (string)GetResourceString(75148);
            // Starts the configured executable from the root path with a hidden window.
            Process process = Process.Start(startInfo);
            // Blocks the caller until the started process exits.
            process.WaitForExit();
        }

        /// <summary>
        /// 异步启动服务
        /// </summary>
        internal static void RunStartServiceAsync()
        {
            // The delegate is created once and reused; each call still queues a separate task.
            if (startServiceAction == null)
            {
                startServiceAction = new Action(StartConfiguredService);
            }
            // Returns without waiting, so the caller cannot observe completion or any exception
            // from starting the service.
            Task.Factory.StartNew(startServiceAction);
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <returns></returns>
        internal static GarrorenConfigInfo CurrentConfig
        {
            get
            {
                // A null result from ReadConfigFile makes every later access attempt the read
                // again.
                if (ConfigInfo == null)
                {
                    ReadConfigFile();
                }
                return (GarrorenConfigInfo)ConfigInfo;
            }
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        private static void ReadConfigFile()
        {
            try
            {
                // A missing file leaves ConfigInfo unchanged.
                if (File.Exists((string)configPath))
                {
                    using (TextReader reader = new StreamReader((string)configPath))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(GarrorenConfigInfo));
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // With DTDs prohibited and no resolver, a document that contains a DTD
                        // throws during deserialization, and the empty catch turns that into an
                        // unloaded config.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                        {
                            object result = serializer.Deserialize(xmlReader);
                            // Sets ConfigInfo only when the deserialized object has the expected
                            // type.
                            if (result is GarrorenConfigInfo)
                            {
                                ConfigInfo = result as GarrorenConfigInfo;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 快递单水印文字
        /// </summary>
        internal static string WatermarkText
        {
            get
            {
                GarrorenConfigInfo config = CurrentConfig;
                // Whitespace-only text counts as empty; for example, "  " trims to length 0 and
                // the resource default is returned.
                bool hasText = config != null
                    && config.Watermark.ExpressWaybill != null
                    && config.Watermark.ExpressWaybill.Trim().Length != 0;
                if (hasText)
                {
                    return config.Watermark.ExpressWaybill;
                }
                return (string)GetResourceString(75160);
            }
        }

        /// <summary>
        /// 程序版本号
        /// </summary>
        internal static Version AssemblyVersion
        {
            get
            {
                if (assemblyVersion == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                    assemblyVersion = new Version(versionInfo.FileVersion);
                }
                return (Version)assemblyVersion;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public StartupHelper()
        {
            // The static constructor has already run before this, so Warmup is called again per
            // instance.
            Initializer.Warmup();
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        private static void StartConfiguredService()
        {
            ServiceHelper.StartService((string)GetResourceString(75208));
        }

        /// <summary>
        /// 静态构造
        /// </summary>
        static StartupHelper()
        {
            // Warmup runs first, ahead of the resource lookups below.
            Initializer.Warmup();
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            printerCache = new Dictionary<string, Dictionary<string, bool>>();
            ConfigFileName = GetResourceString(75228);
            ConfigInfo = null;
            // The path is fixed here, so CurrentConfig always reads from the same file under
            // SysConfig.RootPath.
            configPath = Path.Combine(SysConfig.RootPath, (string)GetResourceString(75250));
        }

        /// <summary>
        /// Returns the lookup result as object, so every caller casts it to string.
        /// </summary>
        internal static object GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
