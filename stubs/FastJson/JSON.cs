// Replacement for fastJSON's JSON.ToJSON (namespace as the project imports it), handing the work on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace FastJSON
{
    public static class JSON
    {
        public static string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
