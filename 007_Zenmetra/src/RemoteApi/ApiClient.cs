/*
 * Sends the application's requests to one server whose host, credential text and user agent are
 * read from the resource table into static fields that every method shares. Most calls build an
 * HttpWebRequest carrying a header derived from Credentials, read the whole response and turn its
 * JSON body into ApiResult. The seller calls instead sign a client id and a timestamp with a
 * caller-supplied key and send the signature in headers. Two of those post forms through an
 * HttpClient built by CreateClient. Failures are caught inside each method, logged in most, and
 * reported as an error ApiResult, an empty list, false or null depending on the method, so callers
 * must inspect the return value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Web;
using AppState;
using Clock;
using Http.FormEncoding;
using log4net;
using Newtonsoft.Json;
using Resources2;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using TemplateModels;

namespace RemoteApi
{
    /// <summary>
    /// 通过http请求获取网络数据
    /// </summary>
    internal class ApiClient
    {
        /// <summary>
        /// Named after the declaring type, so log4net configuration can route this class's errors
        /// by type name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read when the type is first used; every URL built in this class is formatted with it as
        /// the first argument.
        /// </summary>
        internal static string ServerHost = ResourceLookup.GetString2(205244);
        /// <summary>
        /// Built from two resource strings through a resource format string. The non-seller
        /// requests send it as UTF-8 bytes in Base64 after a fixed resource prefix in one header.
        /// </summary>
        internal static string Credentials = string.Format(ResourceLookup.GetString2(42562), ResourceLookup.GetString2(205300), ResourceLookup.GetString2(205318));
        /// <summary>
        /// Used by most HttpWebRequest calls here; SubmitRecord takes its user agent from
        /// HttpSimulation instead.
        /// </summary>
        internal static string UserAgent = ResourceLookup.GetString2(205348);

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="orderId"></param>
        /// <param name="filePath"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        internal static ApiResult UploadFile(int timeout, object orderId, object filePath, NameValueCollection datas = null)
        {
            // Only the endpoint is chosen here. Body building, sending and error handling all
            // happen in SendMultipartRequest, so its result, including an error result, is
            // returned unchanged.
            var path = String.Format(ResourceLookup.GetString2(202880), ServerHost);
            ApiResult result = SendMultipartRequest(path, timeout, orderId, filePath, datas);
            return result;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <param name="orderId"></param>
        /// <param name="filePath"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        internal static ApiResult SendMultipartRequest(object url, int timeout, object orderId, object filePath, NameValueCollection datas = null)
        {
            ApiResult result;
            // Opening the file and the string casts of url and filePath are inside the try, so a
            // missing file or a non-string argument ends as a logged error result rather than an
            // exception.
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create((string)url);
                    // The boundary is a fixed prefix plus the current tick count in a resource
                    // format, so it differs between calls. The same value must appear in the
                    // Content-Type and in every separator written below.
                    string boundary = string.Concat(ResourceLookup.GetString2(202922), DateTime.Now.Ticks.ToString(ResourceLookup.GetString2(202956)));
                    // This opening separator is written first, then the file part header, the file
                    // bytes, the extra fields and the closing separator, in that order.
                    byte[] boundarybytes = Encoding.ASCII.GetBytes(string.Concat(ResourceLookup.GetString2(202962), boundary, ResourceLookup.GetString2(23328)));
                    using (FileStream fs = new FileStream((string)filePath, FileMode.Open, FileAccess.Read))
                    {
                        // The closing separator starts with the same resource prefix that
                        // formItemTemplate uses below.
                        byte[] endBoundaryBytes = Encoding.ASCII.GetBytes(string.Concat(ResourceLookup.GetString2(202970), boundary, ResourceLookup.GetString2(202982)));

                        webRequest.Method = ResourceLookup.GetString2(184794);
                        // timeout is in seconds, so 30 becomes 30000 ms. Values above 2147483
                        // overflow int in the default unchecked context.
                        webRequest.Timeout = timeout * 1000;
                        // Carries the boundary so the server can split the body; it has to match
                        // the separator bytes written below.
                        webRequest.ContentType = string.Concat(ResourceLookup.GetString2(202994), boundary);
                        webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

                        // The file part header is formatted with orderId and filePath exactly as
                        // given. It is UTF-8 encoded, so non-ASCII characters in the path are
                        // kept.
                        var header = String.Format(ResourceLookup.GetString2(203104), orderId, filePath);
                        byte[] headerBytes = Encoding.UTF8.GetBytes(header);

                        memStream.Write(boundarybytes, 0, boundarybytes.Length);
                        memStream.Write(headerBytes, 0, headerBytes.Length);

                        byte[] buffer = new byte[4096];
                        int bytesRead = 0;
                        // Copies the file in 4096-byte chunks. A 10000-byte file is read as 4096,
                        // 4096 and 1808 bytes, and then a 0-byte read ends the loop.
                        while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            memStream.Write(buffer, 0, bytesRead);
                        }

                        // Each extra field starts with a separator and is formatted with its key
                        // and value. All extra fields follow the file part.
                        string formItemTemplate = string.Concat(ResourceLookup.GetString2(202970), boundary, ResourceLookup.GetString2(203312));
                        if (datas != null)
                        {
                            // A null value formats as an empty string. A key holding several
                            // values yields them comma-joined, as NameValueCollection's indexer
                            // returns them.
                            foreach (string key in datas.Keys)
                            {
                                string formItem = string.Format(formItemTemplate, key, datas[key]);
                                byte[] formItemBytes = Encoding.UTF8.GetBytes(formItem);
                                memStream.Write(formItemBytes, 0, formItemBytes.Length);
                            }
                        }

                        memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

                        // ContentLength must be set before GetRequestStream. Because the whole
                        // body is buffered in memStream, its exact length is known here.
                        webRequest.ContentLength = memStream.Length;
                        Stream requestStream = webRequest.GetRequestStream();
                        // Rewinding is required: without it, Read would start at the end, copy
                        // nothing, and a zero-filled buffer would be sent.
                        memStream.Position = 0;
                        byte[] tempBuffer = new byte[memStream.Length];
                        memStream.Read(tempBuffer, 0, tempBuffer.Length);
                        memStream.Close();
                        requestStream.Write(tempBuffer, 0, tempBuffer.Length);
                        requestStream.Close();

                        // GetResponse throws WebException for non-success status codes, and the
                        // catch turns that into an error result.
                        using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                        {
                            string responseStr;
                            // The body is decoded with an encoding named in the resource table,
                            // not with the charset the response declares.
                            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(ResourceLookup.GetString2(203422))))
                            {
                                responseStr = sr.ReadToEnd();
                            }
                            fs.Close();
                            webResponse.Close();
                            // The JSON body becomes the returned ApiResult as is; its contents are
                            // not checked here.
                            result = JsonConvert.DeserializeObject<ApiResult>(responseStr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes only to the log; the caller sees just ex.Message,
                // through the (true, message) form of ApiResult.
                logger.Error(string.Concat(ResourceLookup.GetString2(203436), ex.ToString()));
                result = new ApiResult(true, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取结果，文件时保存到临时文件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        internal static ApiResult FetchResult(long code, long number)
        {
            ApiResult result = null;

            // The URL combines ServerHost, code and number through a resource format string.
            string absolute = String.Format(ResourceLookup.GetString2(203496), ServerHost, code, number);

            // Request setup sits before the try, so an invalid URL or a header error reaches the
            // caller as an exception instead of an ApiResult.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(184724);
            webRequest.Method = ResourceLookup.GetString2(203582);
            webRequest.UserAgent = UserAgent;
            // 120 seconds, twice the limit CheckStatus and QueryResult use.
            webRequest.Timeout = 120000;
            webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    // A response header decides the branch: if its lowercased value contains a
                    // resource marker, the body is saved as a file. If the header is absent, Get
                    // returns null and ToLower throws, which the catch turns into an error result.
                    if (response.Headers.Get(ResourceLookup.GetString2(203592)).ToLower().Contains(ResourceLookup.GetString2(203620)))
                    {
                        // GetTempFileName creates an empty, uniquely named file, and OpenOrCreate
                        // then writes into it from the start. The file stays on disk after this
                        // method returns, and only its path is handed back.
                        var tmp = System.IO.Path.GetTempFileName();

                        using (FileStream fs = new FileStream(tmp, FileMode.OpenOrCreate))
                        {
                            using (Stream stream = response.GetResponseStream())
                            {
                                byte[] bytes = new byte[1024];
                                int size = 0;
                                // Copies the body in 1024-byte blocks until Read returns 0.
                                while ((size = stream.Read(bytes, 0, 1024)) > 0)
                                {
                                    fs.Write(bytes, 0, size);
                                }
                            }
                            fs.Close();
                        }
                        // In this success result, the second argument is the temp file path, not a
                        // message.
                        result = new ApiResult(false, tmp);
                    }
                    else
                    {
                        string responseStr;
                        // StreamReader's default UTF-8 decoding with byte-order-mark detection
                        // applies here.
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            responseStr = reader.ReadToEnd();
                            result = JsonConvert.DeserializeObject<ApiResult>(responseStr);
                        }
                    }

                    response.Close();
                }
            }
            catch (Exception e)
            {
                // No log entry is written in this catch; only the message reaches the caller.
                result = new ApiResult(true, e.Message);
            }

            return result;
        }

        /// <summary>
        /// 获取模板列表
        /// </summary>
        /// <param name="appkey"></param>
        /// <returns></returns>
        internal static List<TemplateRecord> GetItemList(object appkey)
        {
            // Starts as an empty list, so every failure inside the try returns an empty list
            // rather than null. A JSON body of null would still produce null.
            List<TemplateRecord> result = new List<TemplateRecord>();

            // appkey is cast to string and URL-encoded; the cast runs before the try, so a
            // non-string appkey throws to the caller.
            var absolute = String.Format(ResourceLookup.GetString2(203672), ServerHost, HttpSimulation.UrlEncode((string)appkey));

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(184724);
            webRequest.Method = ResourceLookup.GetString2(203582);
            webRequest.UserAgent = UserAgent;
            webRequest.Timeout = 120000;
            webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string body = reader.ReadToEnd();

                        result = JsonConvert.DeserializeObject<List<TemplateRecord>>(body);
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // After a failure the list stays empty, and only the log shows the cause.
                logger.Error(string.Concat(ResourceLookup.GetString2(203734), ex.ToString()));
            }
            return result;
        }

        /// <summary>
        /// 检查状态
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        internal static bool CheckStatus(long code)
        {
            bool result = false;

            string absolute = String.Format(ResourceLookup.GetString2(203796), ServerHost, code);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(203860);
            webRequest.Method = ResourceLookup.GetString2(203582);
            webRequest.UserAgent = UserAgent;
            webRequest.Timeout = 60000;
            webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string body = reader.ReadToEnd();

                        // The result is true only when the whole body equals the resource string,
                        // ignoring case. Nothing is trimmed, so a body with a trailing newline
                        // gives false.
                        if (!string.IsNullOrEmpty(body))
                        {
                            result = body.Equals(ResourceLookup.GetString2(24776), StringComparison.OrdinalIgnoreCase);
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure leaves result false, which the caller cannot tell apart from a
                // negative status.
                logger.Error(string.Concat(ResourceLookup.GetString2(203924), ex.ToString()));
            }
            return result;
        }

        /// <summary>
        /// 查询结果
        /// </summary>
        /// <param name="code"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        internal static ApiResult QueryResult(long code, long number)
        {
            ApiResult result = null;

            string absolute = String.Format(ResourceLookup.GetString2(203980), ServerHost, code, number);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(203860);
            webRequest.Method = ResourceLookup.GetString2(0);
            webRequest.UserAgent = UserAgent;
            webRequest.Timeout = 60000;
            webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string responseStr = reader.ReadToEnd();
                        result = JsonConvert.DeserializeObject<ApiResult>(responseStr);
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Concat(ResourceLookup.GetString2(204078), ex.ToString()));
                // Returns straight from the catch with the (true, message) error form, after
                // logging under its own resource prefix.
                return new ApiResult(true, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 提交记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal static ApiResult SubmitRecord(long id)
        {
            ApiResult result = null;
            // id is serialized inside a ValueBox<long>, so the body has whatever shape that type
            // serializes to.
            var box = new ValueBox<long>(id);
            string json = JsonConvert.SerializeObject(box);
            string absolute = String.Format(ResourceLookup.GetString2(204144), ServerHost);

            // Unlike the calls above, request creation is inside the try, so every failure here
            // becomes an error result.
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
                webRequest.ContentType = ResourceLookup.GetString2(203860);
                webRequest.Method = ResourceLookup.GetString2(184794);
                webRequest.UserAgent = HttpSimulation.UserAgent;
                webRequest.Timeout = 60000;
                webRequest.Headers.Add(ResourceLookup.GetString2(203058), string.Concat(ResourceLookup.GetString2(203088), Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials))));

                byte[] bodyBytes = Encoding.UTF8.GetBytes(json);
                // The length counts bytes, not characters: a 12-character ASCII body is 12 bytes,
                // while non-ASCII characters take more than one byte each.
                webRequest.ContentLength = bodyBytes.Length;
                // The body has to be fully written and its stream closed before GetResponse sends
                // the request.
                using (var stream = webRequest.GetRequestStream())
                {
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                    stream.Close();
                }

                // The stacked usings dispose both reader and response even when deserialization
                // throws.
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var jsonContent = reader.ReadToEnd();
                    result = JsonConvert.DeserializeObject<ApiResult>(jsonContent);
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Concat(ResourceLookup.GetString2(204178), ex.ToString()));
                result = new ApiResult(true, ex.Message);
            }

            return result;
        }

        internal static ApiResult CreateEmptyResult(object value)
        {
            ApiResult result = new ApiResult();
            return result;
        }

        /// <summary>
        /// 同步卖家数据
        /// </summary>
        /// <param name="sellerType"></param>
        /// <param name="orderId"></param>
        /// <param name="clientId"></param>
        /// <param name="signKey"></param>
        /// <returns></returns>
        internal static ApiResult SyncSellerData(SellerType sellerType, object orderId, long clientId, object signKey)
        {
            ApiResult result = null;

            // A single timestamp feeds both the header and the signed data, so the two agree
            // within the call.
            long timestamp = Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
            // The seller type, as its int value, and orderId are joined by a resource format and
            // URL-encoded as a single value.
            string absolute = String.Format(ResourceLookup.GetString2(204238), ServerHost, HttpSimulation.UrlEncode(String.Format(ResourceLookup.GetString2(96748), (int)sellerType, orderId)));

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(184724);
            webRequest.Method = ResourceLookup.GetString2(203582);
            webRequest.UserAgent = UserAgent;
            webRequest.Timeout = 120000;
            // Header values are UTF-8 text in Base64, so clientId 42 is sent as NDI=.
            webRequest.Headers.Add(ResourceLookup.GetString2(204314), Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId.ToString())));
            webRequest.Headers.Add(ResourceLookup.GetString2(204338), Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp.ToString())));

            // The signed dictionary uses the same two keys as the headers above, with the raw
            // values before Base64. SignParamsMd5 combines them with signKey, and its result, cast
            // to string, becomes a third Base64 header. A non-string result throws before the try.
            Dictionary<string, string> signData = new Dictionary<string, string>();
            signData.Add(ResourceLookup.GetString2(204314), clientId.ToString());
            signData.Add(ResourceLookup.GetString2(204338), timestamp.ToString());

            webRequest.Headers.Add(ResourceLookup.GetString2(204350), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)ShopSyncService.SignParamsMd5(signData, signKey))));

            // Only the network call and parsing are guarded; signing and request setup above throw
            // to the caller.
            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var json = reader.ReadToEnd();

                        result = JsonConvert.DeserializeObject<ApiResult>(json);
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // After a failure, result stays null rather than holding an error ApiResult, so
                // callers must check for null.
                logger.Error(string.Concat(ResourceLookup.GetString2(204362), ex));
            }

            return result;
        }

        /// <summary>
        /// 提交卖家表单
        /// </summary>
        /// <returns></returns>
        internal static ApiResult PostSellerForm(SellerType sellerType, object orderId, object param1, object param2, object param3, object param4, long clientId, object signKey)
        {
            ApiResult ret_data = null;
            try
            {
                // The timestamp is taken inside the try here, so every failure below becomes an
                // error result.
                long timestamp = Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
                // A new client is created for each call and disposed at the end, so the default
                // headers added below apply only to this request.
                using (HttpClient mClient = CreateClient(ResourceLookup.GetString2(204448), 90d))
                {
                    // Same signing scheme as SyncSellerData: the same keys and raw values,
                    // Base64-encoded into headers.
                    Dictionary<string, string> signData = new Dictionary<string, string>();
                    signData.Add(ResourceLookup.GetString2(204314), clientId.ToString());
                    signData.Add(ResourceLookup.GetString2(204338), timestamp.ToString());

                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204314), Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId.ToString())));
                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204338), Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp.ToString())));
                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204350), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)ShopSyncService.SignParamsMd5(signData, signKey))));

                    Dictionary<string, string> dicPosts = new Dictionary<string, string>();
                    // The same seller-type and order composite that SyncSellerData puts in its
                    // URL, sent here as a form field.
                    dicPosts.Add(ResourceLookup.GetString2(204484), String.Format(ResourceLookup.GetString2(96748), (int)sellerType, orderId));
                    // Each field is HTML-encoded and then form-encoded: "a<b" becomes "a&lt;b",
                    // sent as "a%26lt%3Bb". A non-string argument throws InvalidCastException,
                    // caught below.
                    dicPosts.Add(ResourceLookup.GetString2(204504), HttpUtility.HtmlEncode((string)param1));
                    dicPosts.Add(ResourceLookup.GetString2(204526), HttpUtility.HtmlEncode((string)param2));
                    dicPosts.Add(ResourceLookup.GetString2(204560), HttpUtility.HtmlEncode((string)param3));
                    dicPosts.Add(ResourceLookup.GetString2(204602), HttpUtility.HtmlEncode((string)param4));

                    // FormUrlEncodedContent percent-encodes every key and value.
                    // FormNormalizingHandler, added in CreateClient, sees the request before it is
                    // sent.
                    FormUrlEncodedContent content = new FormUrlEncodedContent(dicPosts);
                    // An empty relative URI posts to BaseAddress itself. Result blocks the calling
                    // thread, and failures surface as AggregateException, whose message the catch
                    // returns.
                    var result = mClient.PostAsync("", content).Result;
                    // A non-success status does not throw: its reason phrase, URL-decoded, becomes
                    // ErrMsg of an error result.
                    if (!result.IsSuccessStatusCode)
                    {
                        logger.ErrorFormat(ResourceLookup.GetString2(204638), HttpUtility.UrlDecode(result.ReasonPhrase));
                        var error = new ApiResult();
                        error.IsError = true;
                        error.ErrMsg = HttpUtility.UrlDecode(result.ReasonPhrase);
                        ret_data = error;
                    }
                    else
                    {
                        var jsonContent = result.Content.ReadAsStringAsync().Result;
                        ret_data = JsonConvert.DeserializeObject<ApiResult>(jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Concat(ResourceLookup.GetString2(204726), ex));
                ret_data = new ApiResult(true, ex.Message);
            }
            return ret_data;
        }

        /// <summary>
        /// 发送卖家请求
        /// </summary>
        /// <param name="sellerType"></param>
        /// <param name="orderId"></param>
        /// <param name="clientId"></param>
        /// <param name="signKey"></param>
        /// <returns></returns>
        internal static ApiResult SendSellerRequest(SellerType sellerType, object orderId, long clientId, object signKey)
        {
            ApiResult result = null;

            long timestamp = Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
            // Same signed request as SyncSellerData, sent to a different endpoint; after a failure
            // it also returns null.
            string absolute = String.Format(ResourceLookup.GetString2(204808), ServerHost, HttpSimulation.UrlEncode(String.Format(ResourceLookup.GetString2(96748), (int)sellerType, orderId)));

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(absolute);
            webRequest.ContentType = ResourceLookup.GetString2(184724);
            webRequest.Method = ResourceLookup.GetString2(203582);
            webRequest.UserAgent = UserAgent;
            webRequest.Timeout = 120000;
            webRequest.Headers.Add(ResourceLookup.GetString2(204314), Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId.ToString())));
            webRequest.Headers.Add(ResourceLookup.GetString2(204338), Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp.ToString())));

            Dictionary<string, string> signData = new Dictionary<string, string>();
            signData.Add(ResourceLookup.GetString2(204314), clientId.ToString());
            signData.Add(ResourceLookup.GetString2(204338), timestamp.ToString());

            webRequest.Headers.Add(ResourceLookup.GetString2(204350), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)ShopSyncService.SignParamsMd5(signData, signKey))));

            try
            {
                using (var response = webRequest.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var json = reader.ReadToEnd();

                        result = JsonConvert.DeserializeObject<ApiResult>(json);
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Concat(ResourceLookup.GetString2(204870), ex));
            }

            return result;
        }

        /// <summary>
        /// 提交内容
        /// </summary>
        /// <param name="sellerType"></param>
        /// <param name="orderId"></param>
        /// <param name="content"></param>
        /// <param name="clientId"></param>
        /// <param name="signKey"></param>
        /// <returns></returns>
        internal static ApiResult SubmitTransfer(SellerType sellerType, object orderId, object content, long clientId, object signKey)
        {
            ApiResult ret_data = null;
            try
            {
                // Checks run before any network work. Null, blank, or fewer than 5 characters is
                // rejected: "abcd" fails and "abcde" passes. A non-string content throws
                // InvalidCastException, which the catch turns into an error result.
                if (string.IsNullOrWhiteSpace((string)content) || ((string)content).Length < 5)
                {
                    return new ApiResult(true, ResourceLookup.GetString2(204942));
                }
                // The upper bound is inclusive: 100000 characters pass and 100001 are rejected.
                // Length counts UTF-16 code units, not bytes.
                if (((string)content).Length > 100000)
                {
                    return new ApiResult(true, ResourceLookup.GetString2(204964));
                }

                long timestamp = Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
                using (HttpClient mClient = CreateClient(ResourceLookup.GetString2(204982), 90d))
                {
                    Dictionary<string, string> signData = new Dictionary<string, string>();
                    signData.Add(ResourceLookup.GetString2(204314), clientId.ToString());
                    signData.Add(ResourceLookup.GetString2(204338), timestamp.ToString());

                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204314), Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId.ToString())));
                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204338), Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp.ToString())));
                    mClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(204350), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)ShopSyncService.SignParamsMd5(signData, signKey))));

                    Dictionary<string, string> dicPosts = new Dictionary<string, string>();
                    dicPosts.Add(ResourceLookup.GetString2(204484), String.Format(ResourceLookup.GetString2(96748), (int)sellerType, orderId));
                    // The content is added as is, without the HtmlEncode step PostSellerForm
                    // applies to its fields.
                    dicPosts.Add(ResourceLookup.GetString2(205004), (string)content);

                    FormUrlEncodedContent formContent = new FormUrlEncodedContent(dicPosts);
                    var result = mClient.PostAsync("", formContent).Result;
                    if (!result.IsSuccessStatusCode)
                    {
                        logger.ErrorFormat(ResourceLookup.GetString2(205040), HttpUtility.UrlDecode(result.ReasonPhrase));
                        var error = new ApiResult();
                        error.IsError = true;
                        error.ErrMsg = HttpUtility.UrlDecode(result.ReasonPhrase);
                        ret_data = error;
                    }
                    else
                    {
                        var jsonContent = result.Content.ReadAsStringAsync().Result;
                        ret_data = JsonConvert.DeserializeObject<ApiResult>(jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Concat(ResourceLookup.GetString2(205114), ex));
                ret_data = new ApiResult(true, ex.Message);
            }
            return ret_data;
        }

        /// <summary>
        /// 创建客户端
        /// </summary>
        /// <param name="path"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private static HttpClient CreateClient(object path, double timeout = 90d)
        {
            // BaseAddress is ServerHost and path joined by a resource format. Callers post to an
            // empty relative URI, so this is the full endpoint.
            var uri = String.Format(ResourceLookup.GetString2(205182), ServerHost, path);
            // FormNormalizingHandler is the only delegating handler; HttpClientFactory.Create
            // chains it in front of the inner handler, so it handles every request first.
            DelegatingHandler[] handlers = new DelegatingHandler[1];
            handlers[0] = new FormNormalizingHandler();
            HttpClient httpClient = HttpClientFactory.Create(handlers);
            // Fixed at 120 seconds for every client built here.
            httpClient.Timeout = TimeSpan.FromSeconds(120d);
            httpClient.BaseAddress = new Uri(uri);
            // Clearing first leaves exactly one Accept media type.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ResourceLookup.GetString2(184724)));
            httpClient.DefaultRequestHeaders.Add(ResourceLookup.GetString2(205206), ResourceLookup.GetString2(205230));
            // Disables the 100-continue handshake, so the body is sent with the headers without
            // waiting for an interim response from the server.
            httpClient.DefaultRequestHeaders.ExpectContinue = false;
            return httpClient;
        }
    }
}
