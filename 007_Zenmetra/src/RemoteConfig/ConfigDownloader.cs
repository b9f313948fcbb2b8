/*
 * Sends a POST request to a URL and parses the JSON reply into a ConfigPayload. The request uses
 * no keep-alive and one value for both its connect and read timeouts. A null or empty URL, a
 * network error or a parse error returns null; errors are logged, not thrown.
 */
using System;
using System.Net;
using System.IO;
using log4net;
using System.Threading;
using ConfigModels;
using Zenmetra.Utility;

namespace RemoteConfig
{
    internal class ConfigDownloader
    {
        static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static int PORT;
        static ConfigDownloader()
        {
            // 8000 milliseconds, or eight seconds, used below for both request timeouts.
            PORT = 8000;
        }

        internal static ConfigPayload FetchConfig(string url)
        {
            ConfigPayload result = null;
            // Every path ends in break, so the loop body runs at most once.
            while (true)
            {
                if (string.IsNullOrEmpty(url))
                {
                    result = null;
                    break;
                }
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = PORT;
                    request.ReadWriteTimeout = PORT;
                    request.KeepAlive = false;
                    request.UserAgent = HttpSimulation.UserAgent;
                    request.Method = "POST";
                    using (var response = request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        var jsonResult = reader.ReadToEnd();
                        // Leading and trailing whitespace is trimmed before parsing. The result is
                        // assigned only if deserialization succeeds, so a parse failure leaves it
                        // null.
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigPayload>(jsonResult.Trim());

                    }
                }
                catch (Exception e)
                {
                    LOG.Error(string.Format("打印失败：{0}", e.Message));
                    break;
                }
                break;
            }
            return result;
        }
    }
}
