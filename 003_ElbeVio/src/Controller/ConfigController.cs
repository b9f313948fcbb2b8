/*
 * Reads configuration values from the AppConfig store through the business-layer object.
 */
using System.Data.SqlClient;
using ElbeVio.Services;
using Zenmetra.BLL;
using Newtonsoft.Json;
using Zenmetra.Models;

namespace ElbeVio.Controller
{
    class ConfigController
    {

        static Zenmetra.BLL.AppConfig appConfigBll = new Zenmetra.BLL.AppConfig();

        /// <summary>
        /// 通过AppConfig获取配置信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetConfigByKey(string key)
        {
            // Stored keys are wrapped in double underscores, so "Port" is looked up as "__Port__".
            // A missing entry returns an empty string, not null.
            string fullKey = string.Format("__{0}__", key);
            AppConfigInfo info = appConfigBll.GetByKey(fullKey);
            return info == null ? "" : info.CValue;
        }
    }
}
