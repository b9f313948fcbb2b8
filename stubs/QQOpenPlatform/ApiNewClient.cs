// Stand-in for QQ.OpenPlatform.SDK.Net.ApiNewClient (open-platform SDK, not served by any registry).
// Only what DalvaVio.RalsaVelClient calls: it POSTs the parameters as a form to the given URL,
// with the app id, seller uin and access token, and returns the reply text. The real SDK's OAuth
// signing is not known and is not imitated: the app key is taken but nothing is signed with it.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace QQ.OpenPlatform.SDK.Net
{
    public class ApiNewClient
    {
        private readonly string appOAuthID, accessToken;
        private readonly long uin;

        public ApiNewClient(string appOAuthID, string appOAuthkey, long uin, string accessToken)
        {
            this.appOAuthID = appOAuthID;
            this.uin = uin;
            this.accessToken = accessToken;
        }

        /// <summary>Sends the parameters to url and returns the reply; files are not sent by this stand-in.</summary>
        public string InvokeOpenApi(string url, Dictionary<string, string> parameters, Dictionary<string, string> files)
        {
            var form = new Dictionary<string, string>(parameters);
            form["appOAuthID"] = appOAuthID;
            form["uin"] = uin.ToString();
            form["accessToken"] = accessToken;
            var body = new StringBuilder();
            foreach (var p in form)
                body.Append(body.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(p.Key)).Append('=').Append(WebUtility.UrlEncode(p.Value));
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            request.ContentLength = data.Length;
            using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
