/*
 * Holds the cloud token that SaveCommandExecute decompresses from the OmniToken setting and
 * deserializes with Json.NET, which maps these lower-case member names to the JSON keys.
 */
namespace Zenmetra.ViewModels.Models
{
    public class OmniToken
    {
        public string command { get; set; }
        public string status { get; set; }
        public int code { get; set; }
        public string message { get; set; }
        public Data data { get; set; }
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }

    }

    /// <summary>
    /// Of this nested payload, SaveCommandExecute reads only eid and passport_uid; eid must be
    /// non-empty, at least 10 characters and numeric for long.Parse.
    /// </summary>
    public class Data
    {
        public string eid { get; set; }
        public string user_id { get; set; }
        public string user_nick { get; set; }
        public string real_name { get; set; }
        public string refresh_token { get; set; }
        public string expire_in { get; set; }
        public string shop_nick { get; set; }
        public string authorize_status { get; set; }
        public string shop_name { get; set; }
        public string sso_key { get; set; }
        public string passport_uid { get; set; }
    }
}
