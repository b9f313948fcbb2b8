/*
 * Shapes for JSON read from a configuration API with Json.NET: ConfigResponse<T> wraps a result
 * string around a typed data payload, such as GarrorenConfigFromApi.
 */
using Newtonsoft.Json;

namespace Zenmetra.ViewModels
{
    public class GarrorenConfigFromApi
    {

        /// <summary>
        /// 获取电子面单时间范围偏移量
        /// </summary>
        [JsonProperty("download_order_days")]
        public int DownloadOrderDays { get; set; }

        /// <summary>
        /// 获取电子面单方式，隔天为DAY,实时为REAL
        /// </summary>
        [JsonProperty("download_order_type")]
        public string DownloadType { get; set; }

    }

    public class ConfigResponse<T>
    {
        public string result { get; set; }
        public T data { get; set; }
    }
}
