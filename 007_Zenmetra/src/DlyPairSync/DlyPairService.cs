/*
 * Wraps three signed calls to a remote terminal API and keeps a lazily loaded dictionary of
 * pairing items read from a local XML file. Each query builds a string parameter map that starts
 * with the session token and app key, sends it through SignedApiClient, and turns any exception
 * into a failed ApiResult carrying the message. LoadPairCache first calls CheckForUpdate, which
 * may replace the XML file from the server when the server's version is newer or the file is
 * missing. It then deserializes that file once into the shared static cache.
 */
using log4net;
using System;
using System.Collections.Generic;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using Clock;
using SignedApi;
using System.IO;
using System.Xml.Serialization;

namespace DlyPairSync
{
    internal class DlyPairService
    {
        /// <summary>
        /// The logger and the file path are set once by the static constructor, before any member
        /// runs.
        /// </summary>
        private static readonly ILog logger;
        private static readonly string dayPairFileXml;
        /// <summary>
        /// Null until the first LoadPairCache call; after that the same instance is returned on
        /// every call.
        /// </summary>
        private static Dictionary<string, DlyPairItemInfo> dayPairItems;

        internal static ApiResult<string> QueryDlyPairData(object appKey, DateTime startTime, DateTime endTime , int? status, int pageNo, int pageSize)
        {
            var result = new ApiResult<string>();
            try
            {

                // A missing status is sent as an empty string rather than left out, so the status
                // key is always present.
                var statusVal = status.HasValue ?status.Value.ToString():"";

                var link = new Dictionary<String, String>();
                link.Add("token", SyncSession.Token);
                link.Add("app_key", (string)appKey);
                link.Add("page_no", pageNo.ToString());
                link.Add("page_size", pageSize.ToString());
                // Both time bounds are sent as numeric timestamps produced by Ext_ToTimestamp.
                link.Add("update_time_start", startTime.Ext_ToTimestamp().ToString());
                link.Add("update_time_end", endTime.Ext_ToTimestamp().ToString());
                link.Add("status", statusVal);

                var param = link;
                result = SignedApiClient.SendRequest("Terminal/BatchExcuteTerminalList", param);
            }
            catch (Exception ex)
            {
                // Also reached when appKey is not a string, because the cast throws; the caller
                // then sees result false and the exception message.
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("GetBatchExcuteTerminalListJsonError:", ex);
            }

            return result;
        }

        internal static ApiResult<string> QueryDlyPairByTime(object appKey, long id)
        {
            var result = new ApiResult<string>();
            try
            {
                var link = new Dictionary<String, String>();
                link.Add("token", SyncSession.Token);
                link.Add("app_key", (string)appKey);
                link.Add("id", id.ToString());
                var param = link;

                result = SignedApiClient.SendRequest("Terminal/GetMasterMachineBind", param);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("GetMasterMachineBindJsonError:", ex);
            }

            return result;
        }

        internal static ApiResult<string> QueryPairByParameters(object appKey, object id, object masterMachineBindId, object pairType)
        {
            var result = new ApiResult<string>();
            try 
            {
                var link = new Dictionary<String, String>();
                link.Add("token", SyncSession.Token);
                link.Add("app_key", (string)appKey);
                // Every object argument is cast directly, so passing a boxed number instead of a
                // string throws and ends in the failure branch below.
                link.Add("id", (string)id);
                link.Add("masterMachineBindId", (string)masterMachineBindId);
                link.Add("pairType", (string)pairType);
                var param = link;

                result = SignedApiClient.SendRequest("Terminal/BatchExcuteTerminalExcute", param);
            }
            catch (Exception ex) {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("BatchExcuteTerminalExcute:", ex);
            }

            return result;
        }

        //加载配置文件
        internal static Dictionary<string, DlyPairItemInfo> LoadPairCache()
        {
            if (dayPairItems == null)
            {
                // The empty dictionary is stored before loading, so if the file is missing or
                // unreadable, later calls return it empty without trying again.
                dayPairItems = new Dictionary<string, DlyPairItemInfo>();
                
                // Runs before the existence check, so a first start with no local file can still
                // fetch one from the server.
                CheckForUpdate();

                //首次启动拉去服务器的配置文件，然后重新加载
                if (File.Exists(dayPairFileXml))
                {
                    StreamReader reader = new StreamReader(dayPairFileXml);
                    try
                    {
                        XmlSerializer xmlFormat = new XmlSerializer(typeof(DlyPairInfo));
                        var resout = xmlFormat.Deserialize(reader);
                        if (resout is DlyPairInfo)
                        {
                            var dlyPairInfo = (resout as DlyPairInfo);
                            foreach (var dlyPair in dlyPairInfo.DlyPairList)
                            {
                                // Keyed by TName; Add throws on a repeated TName, and that
                                // exception is not caught here.
                                dayPairItems.Add(dlyPair.TName, dlyPair);
                            }
                        }
                    }
                    finally
                    {
                        if (reader != null)
                        {
                            reader.Dispose();
                        }
                    }
                }
            }
            return dayPairItems;
        }

        internal static void CheckForUpdate()
        {
            var version = "";
            var apiUrl = "http://203.0.113.16:30050";
            var urlUp = string.Format("{0}/api/zenmetra/ensurance/versionnew", apiUrl);
            var configFile = SysConfig.ServiceConfigFile;
            const Int32 Service_Port = 20000;
            try
            {
                //创建
                var dm = new WebClientEx(Service_Port);
                try
                {
                    dm.Encoding = System.Text.Encoding.UTF8;

                    //检查自己的版本
                    var newVersion = dm.DownloadString(urlUp);

                    version = IniAccess.GetString(configFile, "ZenmeTra", "version", "");

                    Version vNow;
                    // An unparsable stored version is reset to empty and compared as 0.0, so any
                    // higher server version forces a download.
                    if (!Version.TryParse(version, out vNow))
                    {
                        IniAccess.WriteString(configFile, "ZenmeTra", "version", "");
                        vNow = new Version();
                    }

                    // A download is needed when the server version is newer or the file is absent.
                    // For example, stored 1.2 and server 1.3 gives 1.3 > 1.2, so it downloads;
                    // stored and server both 1.2 with the file present means no download. A
                    // malformed server string makes the Version constructor throw, and the outer
                    // catch logs it.
                    bool isLatest = new Version(newVersion) > vNow ? false : File.Exists(dayPairFileXml);
                    if (!isLatest)
                    {
                        //下载字典配置文件
                        var url = string.Format("{0}/api/zenmetra/ensurance/downloadurl", apiUrl);
                        dm.DownloadFile(url, dayPairFileXml);
                        // The new version is recorded only after DownloadFile returns, so a failed
                        // download keeps the old version and is retried at the next check.
                        IniAccess.WriteString(configFile, "ZenmeTra", "version", newVersion);
                    }
                }
                finally
                {
                    if (dm != null)
                    {
                        dm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller continues with whatever file is already on
                // disk.
                logger.Error(ex.ToString());
            }
        }


        static DlyPairService()
        {
            logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            // The XML cache file lives directly under the configured root path.
            dayPairFileXml = Path.Combine(SysConfig.RootPath, "DlyPairInfo.xml");
        }
    }
}
