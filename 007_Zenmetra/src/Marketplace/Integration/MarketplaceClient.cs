/*
 * Queries trades and posts shipment details to a single marketplace handler endpoint, and keeps a
 * local table that maps logistics ids to codes. Each HTTP method fills a parameter dictionary,
 * flattens it into a UTF-8 body, POSTs it and reads the reply with Json.NET. The mapping table is
 * loaded lazily. The first LoadPairs call refreshes the XML file from a remote config source when
 * a newer version is published, then reads it into a static dictionary. ResolvePairCode and any
 * later callers reuse that dictionary. The refreshed version number is kept in an INI file between
 * runs.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace Marketplace.Integration
{
    internal class MarketplaceClient
    {
        static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every request in this class goes to this one URL. The operation is chosen by the
        /// "method" parameter, not by the address.
        /// </summary>
        static readonly string _handlerUrl = "https://api.example/handler";

        /// <summary>
        /// Local copy of the pairing XML. UpdateServiceConfig overwrites it and LoadPairs reads it.
        /// </summary>
        static readonly string _dlyPairFile = Path.Combine(SysConfig.RootPath, "DlyPair.xml");

        #region 蘑菇街API

        /// <summary>
        /// 交易查询
        /// </summary>
        /// <returns></returns>
        internal static MGJSingleResult GetTradeDetail(long page_no, object appKey, object accessToken)
        {
            string postUrl = _handlerUrl;
            try
            {
                // Asks for one page of trades. appKey and accessToken are cast to string, so a
                // non-string object throws InvalidCastException, which the outer catch turns into
                // a null return.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("method", MGJMethod.youdian_trade_get);
                parameters.Add("app_key", (string)appKey);
                parameters.Add("access_token", (string)accessToken);
                parameters.Add("page_no", page_no.ToString());

                // Each entry becomes key, a double quote, a colon and the URL-encoded value, with
                // "{" placed before every entry except the first. For example, method then app_key
                // gives method":<encoded>{app_key":<encoded>.
                StringBuilder bodystr = new StringBuilder();
                foreach (var key in parameters.Keys)
                {
                    if (bodystr.Length > 0)
                    {
                        bodystr.Append("{");
                    }
                    bodystr.Append(key + "\":" + HttpSimulation.UrlEncode(parameters[key]));
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(postUrl);
                req.ContentType = "application/json";
                req.Method = "post";
                req.UserAgent = HttpSimulation.UserAgent;
                // HttpWebRequest timeouts are in milliseconds, so the call gives up after 30
                // seconds. The resulting WebException is caught by the outer handler.
                req.Timeout = 30000;
                byte[] bData = Encoding.UTF8.GetBytes(bodystr.ToString());
                // ContentLength must match the byte count, not the character count, because UTF-8
                // can use several bytes per character.
                req.ContentLength = bData.Length;

                using (Stream newStream = req.GetRequestStream())
                {
                    newStream.Write(bData, 0, bData.Length);
                    newStream.Close();
                }

                using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        var parseResult = sr.ReadToEnd();
                        try
                        {
                            // A reply that cannot be read as MGJSingleResult is logged with its
                            // raw body and yields null, the same result as a network failure, so
                            // callers must check for null.
                            MGJSingleResult jqs = JsonConvert.DeserializeObject<MGJSingleResult>(parseResult);
                            return jqs;
                        }
                        catch (Exception ex)
                        {
                            _log.ErrorFormat("序列化错误 {0} :： {1}", ex.Message, parseResult);
                            return null;
                        }
                        finally
                        {
                            sr.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure before or during the exchange ends here with null, including a bad
                // cast, a timeout or an error status raised by GetResponse.
                _log.ErrorFormat("000907", ex);
                return null;
            }
        }

        /// <summary>
        /// 物流发货
        /// </summary>
        /// <returns></returns>
        internal static LogisticsSendResponse SendLogisticsInfo(long tid, object company, object company_code, object appKey, object accessToken)
        {
            // Created up front so both failure paths can return an object instead of null. That
            // object carries status code 0 and the exception message.
            LogisticsSendResponse response = new LogisticsSendResponse();

            string postUrl = _handlerUrl;
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("method", MGJMethod.youdian_logistics_send);
                parameters.Add("app_key", (string)appKey);
                parameters.Add("access_token", (string)accessToken);
                // The trade id is sent under the page_no key.
                parameters.Add("page_no", tid.ToString());
                parameters.Add("company", (string)company);
                parameters.Add("company_code", (string)company_code);

                StringBuilder bodystr = new StringBuilder();
                foreach (var key in parameters.Keys)
                {
                    if (bodystr.Length > 0)
                    {
                        bodystr.Append("{");
                    }
                    bodystr.Append(key).Append("\":").Append(HttpSimulation.UrlEncode(parameters[key]));
                }

                HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(postUrl);
                req.ContentType = "application/json";
                req.Method = "post";
                req.UserAgent = HttpSimulation.UserAgent;
                req.Timeout = 30000;
                byte[] bData = Encoding.UTF8.GetBytes(bodystr.ToString());
                req.ContentLength = bData.Length;

                using (Stream newStream = req.GetRequestStream())
                {
                    newStream.Write(bData, 0, bData.Length);
                    newStream.Close();
                }

                using (HttpWebResponse httpResponse = req.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader sr = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                    {
                        var parseResult = sr.ReadToEnd();
                        try
                        {
                            // On success the parsed reply is returned and the pre-built response
                            // object is discarded.
                            LogisticsSendResponse jqs = JsonConvert.DeserializeObject<LogisticsSendResponse>(parseResult);
                            return jqs;
                        }
                        catch (Exception ex)
                        {
                            // Parse failures are reported in-band through status.code 0 and the
                            // parser's message, so callers inspect status rather than catching
                            // exceptions.
                            response.status = new ErrorStateEntity();
                            response.status.code = 0;
                            response.status.msg = ex.Message;
                            return response;
                        }
                        finally
                        {
                            sr.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response.status = new ErrorStateEntity();
                response.status.code = 0;
                response.status.msg = ex.Message;
                return response;
            }
        }
        #endregion

        #region 邮乐配置

        /// <summary>
        /// Filled once by LoadPairs and keyed by TName. Once set it is never reset, so later
        /// changes to the file on disk are not re-read in the same process.
        /// </summary>
        static Dictionary<string, DlyPairItemInfo> _dlyPair;

        /// <summary>
        /// 本地邮乐配置
        /// </summary>
        internal static Dictionary<string, DlyPairItemInfo> LoadPairs()
        {
            // Only the first call does network and file work. Later calls return the same
            // dictionary instance.
            if (_dlyPair == null)
            {
                _dlyPair = new Dictionary<string, DlyPairItemInfo>();

                // The refresh runs before reading so the newest published file is used. It
                // swallows its own errors, so a failed refresh falls back to whatever file already
                // exists.
                UpdateServiceConfig();

                if (File.Exists(_dlyPairFile) == true)
                {
                    using (var reader = new StreamReader(_dlyPairFile))
                    using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        var serializer = new XmlSerializer(typeof(DlyPairInfo));
                        var rp = serializer.Deserialize(xmlReader);
                        // If the result is not a DlyPairInfo, the cache stays empty rather than
                        // null, so no reload is attempted later.
                        if (rp is DlyPairInfo)
                        {
                            var dlyPair = rp as DlyPairInfo;
                            foreach (var pairItem in dlyPair.DlyPairList)
                            {
                                // Add throws ArgumentException on a repeated TName.
                                // Deserialization errors are not caught here either, so both reach
                                // the caller.
                                _dlyPair.Add(pairItem.TName, pairItem);
                            }
                        }
                    }
                }
            }

            return _dlyPair;
        }

        /// <summary>
        /// 加载邮乐配置
        /// </summary>
        internal static void UpdateServiceConfig()
        {
            // Fallback used when the INI has no stored version or one that cannot be parsed.
            string defaultVersion = "0.0.0.8";
            string baseUrl = "https://config.example/dly";
            string versionUrl = string.Format("{0}/version.txt", baseUrl);

            try
            {
                using (WebClientEx w = new WebClientEx(20000))
                {
                    w.Encoding = Encoding.UTF8;

                    // The remote version text is fetched first. If this fails, the catch below is
                    // reached and nothing is downloaded or written.
                    string result = w.DownloadString(versionUrl);

                    string version = IniAccess.GetString(SysConfig.ServiceConfigFile, "Page4", "PageDlyVersion", defaultVersion);

                    Version localDlyVersion;
                    // An unparsable stored version is replaced with the default in the INI, so the
                    // next run starts from a valid value.
                    if (!Version.TryParse(version, out localDlyVersion))
                    {
                        IniAccess.WriteString(SysConfig.ServiceConfigFile, "Page4", "PageDlyVersion", defaultVersion);
                        localDlyVersion = Version.Parse(defaultVersion);
                    }

                    if (new Version(result) > localDlyVersion || !File.Exists(_dlyPairFile))
                    {
                        string fileUrl = string.Format("{0}/DlyPair.xml", baseUrl);
                        w.DownloadFile(fileUrl, _dlyPairFile);
                        // The version is recorded only after DownloadFile returns. A failed
                        // download therefore keeps the old version and is retried on the next run.
                        IniAccess.WriteString(SysConfig.ServiceConfigFile, "Page4", "PageDlyVersion", result);
                    }
                }
            }
            catch (Exception ex)
            {
                // All errors are logged and swallowed, so callers get no signal that the refresh
                // failed.
                _log.Error("邮乐更新" + ex.ToString());
            }
        }

        /// <summary>
        /// 转义邮乐配置
        /// </summary>
        /// <param name="dlyId"></param>
        /// <returns></returns>
        internal static string ResolvePairCode(object dlyId)
        {
            string result;
            // LoadPairs is called twice, but the second call only hits the cache. Example: if a
            // pair has TName "A" and Code "B", "A" resolves to "B", while an id with no pair comes
            // back unchanged. A null id makes ContainsKey throw, and a non-string id throws
            // InvalidCastException.
            if (LoadPairs().ContainsKey((string)dlyId))
            {
                result = LoadPairs()[(string)dlyId].Code;
            }
            else
            {
                result = (string)dlyId;
            }

            return result;
        }
        #endregion

        /// <summary>
        /// 交易查询-请求
        /// </summary>
        private static HttpWebRequest GenerateTradeQueryRequest(string httpMethod, MGJRequest req)
        {
            // Builds a trade-list query for the window between start_created and end_created,
            // paged by page_no and page_size.
            string url = _handlerUrl;
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("app_key", req.app_key);
            parameters.Add("access_token", req.access_token);
            parameters.Add("method", req.method);
            // Both bounds use a 24-hour year-month-day hour:minute:second layout.
            parameters.Add("start_created", req.start_created.ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("end_created", req.end_created.ToString("yyyy-MM-dd HH:mm:ss"));

            // The status filter is sent only when it has text. Null or empty leaves the key out of
            // the body entirely.
            if (!string.IsNullOrEmpty(req.status))
            {
                parameters.Add("status", req.status);
            }

            parameters.Add("page_no", req.page_no.ToString());
            parameters.Add("page_size", req.page_size.ToString());

            StringBuilder bodystr = new StringBuilder();
            foreach (var key in parameters.Keys)
            {
                if (bodystr.Length > 0)
                {
                    bodystr.Append("{");
                }
                bodystr.Append(key + "\":" + HttpSimulation.UrlEncode(parameters[key]));
            }

            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
            request.ContentType = "application/json";
            request.Method = httpMethod;
            request.UserAgent = HttpSimulation.UserAgent;
            request.Timeout = 30000;
            byte[] bData = Encoding.UTF8.GetBytes(bodystr.ToString());
            request.ContentLength = bData.Length;

            // The body is written here before returning, so the caller only needs to call
            // GetResponse on the returned request.
            Stream newStream = request.GetRequestStream();
            newStream.Write(bData, 0, bData.Length);
            newStream.Close();

            return request;
        }
    }
}
