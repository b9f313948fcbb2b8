/*
 * Shape of an error reply, where info is plain text rather than the nested object used by trade
 * replies.
 */
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    public class FyErrorResponse
    {
        public string result { get; set; }
        /// <summary>
        /// Declared as object so the code deserializes whether it arrives as a string or a number.
        /// </summary>
        public object msg_code { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
        [JsonProperty("info")]
        public string Info { get; set; }
    }
}
