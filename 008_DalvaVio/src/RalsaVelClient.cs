/*
 * Sends a request to the open API and turns the XML reply into a typed response. Execute reads the
 * request's parameters, takes the "url" entry as the endpoint and copies every other entry into a
 * string dictionary. It then calls ApiNewClient.InvokeOpenApi and parses the reply into T with
 * TopXmlParser. The instance keeps the last raw reply in Body, so that value changes with each
 * Execute call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using QQ.OpenPlatform.SDK.Net;
using DalvaVio.Request;
using DalvaVio.Domain;
using DalvaVio.Parser;

namespace DalvaVio
{
    public class RalsaVelClient : ITopClient
    {
        public static string file = String.Empty;

        private string body = string.Empty;
        private ApiNewClient apiNewClient = null;

        /// <summary>
        /// Constructor
        /// 
        /// OAuth 1.0
        /// </summary>
        /// <param name="appOAuthID">OAuth AppId</param>
        /// <param name="appOAuthkey">OAuth AppKey</param>
        /// <param name="sellerUin">BHelper Uin</param>
        /// <param name="accessToken">BHelper AccessToken</param>
        public RalsaVelClient(string appOAuthID, string appOAuthkey, string sellerUin, string accessToken)
        {
            // Convert.ToInt64 throws on a sellerUin that is not numeric or does not fit in a long,
            // so construction fails before any call is made.
            apiNewClient = new ApiNewClient(appOAuthID, appOAuthkey, Convert.ToInt64(sellerUin), accessToken);
        }

        /// <summary>
        /// Response of Raw Message
        /// </summary>
        public string Body
        {
            get { return body; }
        }

        /// <summary>
        /// TOP Execute
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public T Execute<T>(ITopRequest<T> request) where T : TopResponse
        {
            // Passes a null session to the full overload.
            return this.Execute(request, null);
        }

        /// <summary>
        /// TOP Execute
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse
        {
            IDictionary<string, string> parameters = request.GetParameters();

            //OpenApi_V2 HashTable
            Dictionary<string, string> hash = new Dictionary<string, string>();
            string url = String.Empty;

            foreach (string sParam in parameters.Keys)
            {
                // The "url" entry becomes the endpoint and is not sent as a parameter; if there is
                // none, url stays empty.
                if (sParam.Equals("url"))
                {
                    url = parameters[sParam].ToString();
                }
                else
                {
                    // Null values are sent as empty strings, so every key is sent with a value.
                    string sValue = parameters[sParam] == null ? "" : parameters[sParam];
                    if (!hash.ContainsKey(sParam)) hash.Add(sParam, sValue);
                }
            }
            //invoke api
            body = apiNewClient.InvokeOpenApi(url, hash, null);
            // Parsing uses the raw body stored just above, which is the text Body returns
            // afterwards.
            ITopParser<T> tp = new TopXmlParser<T>();
            return tp.Parse(body);
        }

    }
}
