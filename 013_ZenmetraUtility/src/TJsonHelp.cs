using Newtonsoft.Json;

namespace Zenmetra.Utility
{
    /// <summary>
    /// JSON 序列化。
    /// </summary>
    public static class TJsonHelp
    {
        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
