/*
 * Sends signed multipart/form-data POST requests to an HTTP API and keeps the last reply for later
 * reads. Callers fill one shared parameter list through the constructor, the setters and the add
 * methods, then call invokeApi. invokeApi builds the body with getMultipartData and makes a "sign"
 * header with getSign, which merges the URL query into the list, sorts it and hashes it with the
 * secret key. The reply's bytes, status and text are stored for the getters and ToString. Nothing
 * ever clears the parameter list, so each call sends every field added so far.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography;

//版本：	common api 1.1.0
//说明：	
//			该API使用c#中的WebRequest调用PaiPai Open API 1
//flow：	1.new 一个此对象
//			2.发起请求:通过invokeApi()方法发起请求，
//			3.解析返回结果：通过返回值true和false判断，true表示返回值可用，false表示发生了异常，返回的responseContent字段也是拍拍返回的结果，响应的结果的解析任由使用API的人处理。
namespace DalvaVio
{
    public class ApiClient
    {
        /// <summary>
        /// Holds StringField and FileField entries in the order they were added. The same list is
        /// the source for both the posted body and the signature.
        /// </summary>
        private List<FormField> m_listParam;
        /// <summary>
        /// Read only inside getSign at invokeApi time, so it may be set at any point before that
        /// call.
        /// </summary>
        private string m_strSecretKey;      //用于调用api时生成通行证所使用的spkey
        /// <summary>
        /// Fixed delimiter between multipart parts. A field value that contains this text would
        /// split the body at that point.
        /// </summary>
        private string m_strBoundary;       //用于分隔不同参数的boundary_string

        /// <summary>
        /// Together with the next three fields, filled by a successful invokeApi and reset by
        /// ClearLastResponseContent when a call fails.
        /// </summary>
        private byte[] m_byteLastResponseContent = null;
        private string m_strLastResponseContentType;
        private HttpStatusCode m_lastStatusCode;
        private string m_strLastStatusDesc;
        private string m_strURL;


        /// <summary>
        /// Text returned by ToString. After a failed call it holds a generated XML error document.
        /// </summary>
        private string responseContent;         //保存response stream中返回响应的内容


        /// <summary>
        ///默认实例化ApiClient
        /// </summary>
        public ApiClient()
        {
            // The secret key stays null and no spid, uin or token fields exist yet, so the setters
            // must supply them before invokeApi.
            m_listParam = new List<FormField>();
            m_strBoundary = "--------------------------------ThIs_Is_tHe_bouNdaRY_$";
        }

        /// <summary>
        /// 实例化ApiClient
        /// </summary>
        /// <param name="strSpid">商户拍拍账号</param>
        /// <param name="strSecretKey">商户私有key</param>
        /// <param name="strUin">买家拍拍号</param>
        /// <param name="strToken">买家token</param>
        public ApiClient(string strSpid,string strSecretKey,string strUin,string strToken)
        {
            // The order here only sets the order of parts in the body. getSign sorts keys itself,
            // so this order does not change the signature.
            m_listParam = new List<FormField>();    //存放调用参数
            m_listParam.Add(new StringField("uin", strUin));  //加入uin
            m_listParam.Add(new StringField("token", strToken));  //加入token
            m_listParam.Add(new StringField("spid", strSpid));    //加入spid
            m_strSecretKey = strSecretKey;  //设定商户spkey
            m_strBoundary = "--------------------------------ThIs_Is_tHe_bouNdaRY_$";
        }

        /// <summary>
        /// 设定spid
        /// </summary>
        /// <param name="strSpid">商户拍拍账号</param>
        public void SetSpid(string strSpid)
        {
            // Appends a new entry and does not replace an existing one. On an object built with
            // the four-argument constructor, this leaves two spid fields, and both are posted and
            // signed.
            addParamInStringField("spid", strSpid);
        }

        /// <summary>
        /// 设定secretKey
        /// </summary>
        /// <param name="strSecretKey">商户spkey</param>
        public void SetSKey(string strSecretKey)
        {
            m_strSecretKey = strSecretKey;
        }

        /// <summary>
        /// 设定uin
        /// </summary>
        /// <param name="intUin">买家uin</param>
        public void SetUin(int intUin)
        {
            // The int is converted to its decimal text, so the value is posted and signed as a
            // string.
            addParamInStringField("uin", intUin.ToString());
        }

        /// <summary>
        /// 设定token
        /// </summary>
        /// <param name="strToken">买家token</param>
        public void SetToken(string strToken)
        {
            addParamInStringField("token", strToken);
        }


        /// <summary>
        /// 添加调用参数
        /// </summary>
        /// <param name="strParamName">调用参数名</param>
        /// <param name="strParamValue">调用参数值</param>
        public void addParamInStringField(string strParamName,string strParamValue)
        {
            // Adds a duplicate when the key already exists, unlike addParamInFileField, which
            // replaces.
            m_listParam.Add(new StringField(strParamName,strParamValue));
        }

        /// <summary>
        /// 添加调用参数，该函数用于加入子系统希望上传但不想参与签名的参数，譬如此次上传的参数为图片。
        /// </summary>
        /// <param name="strParamName">调用参数名</param>
        /// <param name="strParamValue">调用参数值</param>
        public void addParamInFileField(string strParamName,string strParamValue)
        {
            bool bFound = false;
            foreach (FormField ff in m_listParam)
            {
                // A match needs both the same key and the exact FileField type, so a StringField
                // with the same name is not touched.
                if (ff.getKey().Equals(strParamName)&&ff.GetType()==typeof (FileField))
                {
                    // There is no break, so every matching FileField gets the new path.
                    ff.setValue(strParamValue);
                    bFound = true;
                }
            }
            if (!bFound)
            {
                m_listParam.Add(new FileField(strParamName,strParamValue));
            }
        }

        /** 测试专用接口,用于添加请求参数
          *
          *  @param param 请求的参数
          *  >param 是一个  List<FormField> 的容器
          *  >FormField是一个抽象的请求字段类：
          *  >FormField包括FileField和StringField
          *  >FileField用于添加文件参数，如图片，视频等
          *  >StringField用于添加字符串参数
          *
          *  @return 无
          *
          */
        public void addParams(List<FormField> param)
        {
            // Adds the given objects themselves, in order, with no duplicate check. Types other
            // than StringField and FileField are still signed by getSign but are not written to
            // the body.
            foreach (FormField f in param)
            {
                m_listParam.Add(f);
            }
        }


        /// <summary>
        /// 调用api，并抓取返回的xml包，将结果存储在本地，可用该响应通过ToString()方法获取到
        /// </summary>
        /// <param name="strUrl">传入调用的url</param>
        /// <returns>true为操作成功，false为发生错误，错误被捕获并打印出来</returns>
        public bool invokeApi(string strUrl)
        {
            try
            {
                m_strURL = strUrl;
                // Fixed 2 MiB buffer. The whole encoded body, including file contents, has to fit
                // in it.
                byte[] request_byte = new byte[1024*1024*2];
                int nLen = getMultipartData(request_byte, m_listParam, m_strBoundary);

                //构建httpWebRequest
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
                request.Method = "POST";
                // Sends the body at once instead of first waiting for an HTTP 100 Continue reply.
                request.ServicePoint.Expect100Continue = false;
                request.KeepAlive = false;

                WebHeaderCollection myWebHeaderCollection = new WebHeaderCollection();
                // The signature covers the same m_listParam that was just encoded, plus the URL
                // query. MD5 already returns lowercase, so ToLower changes nothing.
                myWebHeaderCollection.Add("sign:" + getSign(strUrl, m_listParam, m_strSecretKey).ToLower());//用加秘钥方式生成签名   
                // Assigning Headers replaces the request's header collection. That is why
                // ContentType and ContentLength are set after it rather than before.
                request.Headers = myWebHeaderCollection;
                request.ContentType = "multipart/form-data; boundary=" + m_strBoundary;
                request.ContentLength = nLen;

                Stream stream = request.GetRequestStream();
                // Only the first nLen bytes of the 2 MiB buffer are sent.
                stream.Write(request_byte, 0, nLen);
                stream.Close();

                //读取响应流
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                m_strLastResponseContentType = response.ContentType;
                m_lastStatusCode = response.StatusCode;
                m_strLastStatusDesc = response.StatusDescription;
                stream = response.GetResponseStream();
                // The raw reply bytes are kept for the GetLastResponseContent* getters.
                MemoryStream ms = new MemoryStream();
                // Reads the whole reply into memory before decoding it.
                stream.CopyTo(ms);
                m_byteLastResponseContent = ms.ToArray();
                // Decodes as UTF-8 whatever ContentType the server reports. The raw bytes stay
                // available for other decodings.
                StreamReader reader = new StreamReader(new MemoryStream(m_byteLastResponseContent), Encoding.GetEncoding("UTF-8"));
                responseContent = reader.ReadToEnd();
                reader.Close();
                stream.Close();

                response.Close();

                return true;
            }
            catch (Exception e)
            {
                // The exception text is only printed to the console. Callers see the failure
                // through the false result and the XML in ToString.
                Console.Out.WriteLine(e.Message);

                // 为了保证一定返回有结果，这里设置默认的包含exception内容的弹屏
                ClearLastResponseContent();
                // Error code 999999 marks a client-side failure. The exception message sits in
                // CDATA so that markup characters in it do not break the XML.
                responseContent = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><Exception><errorCode>999999</errorCode><errorMessage><![CDATA[{0}]]></errorMessage></Exception>", e.Message);
                return false;
            }


        }

        public string GetLastResponseContentType()
        {
            return m_strLastResponseContentType;
        }

        public string GetLastResponseContentString()
        {
            if (null == m_byteLastResponseContent)
            {
                return "";
            }
            // Returns an empty string, not null, when there is no stored reply.
            return Encoding.UTF8.GetString(m_byteLastResponseContent); 
        }

        public string GetLastResponseContentStringByASCII()
        {
            if (null == m_byteLastResponseContent)
            {
                return "";
            }
            // Bytes above 127 decode to '?', so multibyte UTF-8 text is lost here.
            return Encoding.ASCII.GetString(m_byteLastResponseContent);
        }

        public string GetLastResponseContentStringByUNICODE()
        {
            if (null == m_byteLastResponseContent)
            {
                return "";
            }
            // Treats the bytes as UTF-16 little-endian, so every two bytes make one character.
            return Encoding.Unicode.GetString(m_byteLastResponseContent);
        }

        public byte[] GetLastResponseContentByteArray()
        {
            // Returns the stored array itself, not a copy. It is null before any successful call
            // and after a failed one.
            return m_byteLastResponseContent;
        }

        public HttpStatusCode GetLastStatusCode()
        {
            // After a failed call this reads OK, because ClearLastResponseContent resets it. Use
            // invokeApi's return value to tell success from failure.
            return m_lastStatusCode;
        }

        public string GetLastStatusDesc()
        {
            return m_strLastStatusDesc;
        }

        /// <summary>
        /// 调用接口所持有int的方法，获取得到响应的字符串
        /// </summary>
        /// <returns>响应的字符串</returns>
        public override string ToString()
        {
            // Null before the first invokeApi call.
            return responseContent;
        }

        /// <summary>
        /// 清楚， HTTP RESPONSE 内容
        /// </summary>
        private void ClearLastResponseContent()
        {
            m_byteLastResponseContent = null;
            // OK is only a reset value here, not a status that was received.
            m_lastStatusCode = HttpStatusCode.OK;
            m_strLastResponseContentType = null;
            m_strLastStatusDesc = null;
            responseContent = null;
        }

        //以下为两个辅助函数
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="strInput">传入字符串
        /// <returns>传入字符串加密后的值</returns></param>
        private string MD5(string strInput)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] strInputInBytes = Encoding.UTF8.GetBytes(strInput);
            // The string is hashed as UTF-8 bytes, so non-ASCII values sign as their UTF-8
            // encoding.
            byte[] hashedBytes = md5.ComputeHash(strInputInBytes);
            md5.Clear();
            string strRetMD5 = "";
            for (int i = 0; i < hashedBytes.Length; i++)
            {
                // "X" drops leading zeros, so PadLeft puts them back. For example, byte 0x0A gives
                // "A" and then "0A".
                strRetMD5 += hashedBytes[i].ToString("X").PadLeft(2, '0');
            }
            // The result is 32 lowercase hex characters.
            return strRetMD5.ToLower();
        }


        /// <summary>
        /// 生成签名
        /// </summary>
        /// <param name="param">拼装待签名字符串</param>
        /// <param name="secKey">支持key</param>
        /// <returns>签名</returns>
        private string getSign(string strUrl, List<FormField> fields, string secKey)
        {
            // Built fresh on each call, so the URL's query fields are never added to m_listParam
            // itself.
            List<FormField> param = new List<FormField>();	//存储url和post中包括的所有参数和参数值

            RetriveParamInURL(strUrl, ref param);



            //构建一个包括了URL和post两中方式中所有的Key=value的List
            foreach (FormField f in fields)
            {
                param.Add(f);
            }

            //排序List
            for (int i = 1; i < param.Count; i++)
            {
                for (int j = 0; j < param.Count - i; j++)
                {
                    if (string.Compare(param[j].getKey(), param[j + 1].getKey(), StringComparison.Ordinal) > 0)
                    {
                        FormField tmpVal = param[j];
                        param[j] = param[j + 1];
                        param[j + 1] = tmpVal;
                    }
                }
            }

            //拼待签名字符串
            string strSignIn = "";
            string previousKey = "";
            foreach (FormField ffdScan in param)
            {
                // File fields are left out, so neither the file path nor its contents are signed.
                if (ffdScan.GetType() == typeof(FileField))
                {
                    continue;
                }

                string strTmp = ffdScan.getKey();

                // Sorting puts equal keys next to each other, so a repeated key is written once
                // with its values joined. For example, spid=1 and spid=2 give "spid12".
                if (!previousKey.Equals(strTmp))
                {
                    previousKey = strTmp;
                    strSignIn += strTmp;
                    strSignIn += ffdScan.getValue();
                }
                else
                {
                    strSignIn += ffdScan.getValue();
                }

            }


            // Traced example: "/api/order.get_info.xhtml" becomes "api/order.get_info.xhtml", then
            // "api/order", then "api.order". With fields a=x and uin=2 and key K, the hash input
            // is "api.orderaxuin2K".
            Uri test = new Uri(strUrl);
            string apiName = test.AbsolutePath;	//只取URL的路径部分
            apiName = apiName.Substring(1); //要去拍首部的"/"，因为我直接用AbsolutePath会有首部的"/",(/api/order.get_order_info.xhtml)
            // Cuts at the first '.' in the path. A path with no '.' makes Substring throw, and
            // invokeApi catches that and returns false.
            apiName = apiName.Substring(0, apiName.IndexOf('.'));	//要取得.之前的字符串，如(api/order)
            apiName = apiName.Replace("/", ".");//有/，换成.(like:api.order)
            strSignIn = apiName + strSignIn; //将apiName加在字符串最前边，如(api.order+待签名串)
            strSignIn += secKey;  //再将商户spkey加在字符串最后，如(api.order+待签名串+商户spkey)
            return MD5(strSignIn);  //返回待签名串(api.order+待签名串+商户spkey)做MD5的值(md5(api.order+待签名串+商户spkey))
        }

        //若在签名时，参数在URL中的情况下                          ;;从URL中取出参数以及对应的值,存储到map中---这是从html文字中来解析key=value
        private void RetriveParamInURL(string strUrl, ref List<FormField> fields)
        {
            // Works on the raw URL string, so query values are signed as written, without URL
            // decoding.
            int nQueryPos = strUrl.IndexOf('?');
            if (nQueryPos < 0) return; // URL中没有query，直接返回
            string strQuery = strUrl.Substring(nQueryPos);//得到剥去了路径的URL，即Query = "?k1=v1&k2=v2&k3=v3..."
            if (0 == strQuery.Length) return; // 没有取到query，直接返回
            strQuery = strQuery.Substring(1); // 砍掉第一个“？”
            char[] chSeparator = { '&' };
            // Each piece is expected to look like key=value.
            string[] fragment = strQuery.Split(chSeparator);// "K=V"，key=value分割作为数组内的字符串单元
            foreach (string strFrag in fragment) // 对该数组里的单元逐个操作，目的是将key=value概念提炼出来
            {
                // A piece with no '=' makes Substring(0, -1) throw, and invokeApi reports that as
                // a failure. For "k=v=w", the key is "k".
                string strKey = strFrag.Substring(0, strFrag.IndexOf('='));// 将key，即‘=’之前的部分提取出来
                // This keeps the text from the first '=' onward, so for "k=v=w" the value becomes
                // "v=w" once the next step removes the leading '='.
                string strValue = strFrag.Substring(strFrag.IndexOf('=')); //将value，即'='之后的部分提取出来
                if (strValue.Length > 0)
                {
                    strValue = strValue.Substring(1); // 砍掉最前面的“=”
                }
                fields.Add(new StringField(strKey, strValue));
            }
        }

        /// <summary>
        /// Compares one character code at a time. When one string is a prefix of the other, the
        /// shorter one comes first, so ("ab", "abc") gives -1. This is the same order as the
        /// ordinal comparison used in getSign.
        /// </summary>
        private int CompareByAscii(string strA, string strB)
        {
            char[] aryA = strA.ToCharArray();
            char[] aryB = strB.ToCharArray();
            int lenA = strA.Length;
            int lenB = strB.Length;
            int num = (lenA < lenB) ? lenA : lenB;
            for(int i=0; i<num; ++i)
            {
                if(aryA[i]<aryB[i])
                {
                    return -1;
                }
                if(aryA[i] > aryB[i])
                {
                    return 1;
                }
            }
            if(lenA<lenB)
            {
                return -1;
            }
            if (lenA > lenB)
            {
                return 1;
            }
            return 0;
        }
       

        /// <summary>
        /// 将添加的参数转换为二进制数据
        /// </summary>
        /// <param name="data">存储参数的二进制</param>
        /// <param name="fields">传入参数的List</param>
        /// <param name="boundary">分隔符</param>
        /// <returns>若成功转换，返回长度，若失败，返回－1</returns>
        private int getMultipartData(byte[] data, List<FormField> fields, string boundary)
        {
            try
            {
                // Only scratch space. Each GetBytes result replaces this array before it is copied
                // into data.
                byte[] fileBuffer = new byte[1024 * 1024 * 2];
                string lineEnd = "\r\n";
                UTF8Encoding enc = new UTF8Encoding();
                string reqStr = "";
                string charset = "utf-8";

                int filledLen = 0;
                foreach (FormField field in fields)
                {
                    reqStr = "";
                    if (field.GetType() == typeof(StringField))
                    {
                        // charset and sign fields are left out of the body, but getSign still
                        // includes them in the signature.
                        if (field.getKey().Equals("charset") || field.getKey().Equals("sign"))
                            continue;

                        reqStr += "--" + boundary;
                        reqStr += lineEnd;
                        reqStr += "Content-Disposition: form-data; name=\"" +
                                        field.getKey() + "\"";
                        reqStr += lineEnd;
                        reqStr += "Content-Type: text/plain; charset=" + charset;
                        reqStr += lineEnd + lineEnd;
                        // The value is inserted unescaped and encoded as UTF-8 along with the part
                        // headers.
                        reqStr += field.getValue();
                        reqStr += lineEnd;
                        fileBuffer = enc.GetBytes(reqStr);
                        for (int i = 0; i < fileBuffer.Length; ++i)
                        {
                            data[filledLen + i] = fileBuffer[i];
                        }
                        filledLen += fileBuffer.Length;
                        continue;
                    }

                    if (field.GetType() == typeof(FileField))
                    {
                        reqStr += "--" + boundary;
                        reqStr += lineEnd;
                        reqStr += ("Content-Disposition: form-data; name=\"" + field.getKey() +
                                        "\"; filename=\"" + field.getValue() + "\"");
                        reqStr += lineEnd;
                        reqStr += ("Content-Type: application/octet-stream");
                        reqStr += lineEnd;
                        reqStr += ("Content-Transfer-Encoding: binary");
                        reqStr += lineEnd + lineEnd;
                        fileBuffer = enc.GetBytes(reqStr);
                        for (int j = 0; j < fileBuffer.Length; ++j)
                        {
                            data[filledLen + j] = fileBuffer[j];
                        }
                        filledLen += fileBuffer.Length;

                        // 读取并保存二进制数据
                        FileStream fs = new FileStream(field.getValue(), FileMode.Open, FileAccess.Read);
                        byte[] buffer = new byte[1024 * 1024 * 2];
                        MemoryStream ms = new MemoryStream();
                        int i;
                        while ((i = fs.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            ms.Write(buffer, 0, i);
                        }
                        fs.Close();
                        fileBuffer = ms.ToArray();
                        for (int j = 0; j < fileBuffer.Length; ++j)
                        {
                            data[filledLen + j] = fileBuffer[j];
                        }
                        filledLen += fileBuffer.Length;

                        // This CRLF ends the binary data so the next boundary starts on its own
                        // line.
                        reqStr = lineEnd;
                        fileBuffer = enc.GetBytes(reqStr);
                        for (int j = 0; j < fileBuffer.Length; ++j)
                        {
                            data[filledLen + j] = fileBuffer[j];
                        }
                        filledLen += fileBuffer.Length;
                        continue;
                    }
                }
                // The closing delimiter has a trailing "--". Every part before it opened with "--"
                // plus the boundary.
                reqStr = "--" + boundary + "--" + lineEnd;
                fileBuffer = enc.GetBytes(reqStr);
                for (int i = 0; i < fileBuffer.Length; ++i)
                {
                    data[filledLen + i] = fileBuffer[i];
                }
                filledLen += fileBuffer.Length;
                // This count becomes both ContentLength and the number of bytes written in
                // invokeApi.
                return filledLen;
            }
            catch (Exception e)
            {
                Console.Out.WriteLine(e.Message);
                // Any exception, such as a missing file or a body too large for the buffer, is
                // printed and reported as -1.
                return -1;
            }
        }

        public static string ToHexString(byte[] bytes)    //数组转16进制
        {
            // A null array gives an empty string instead of an exception.
            string hexString = string.Empty;
            if (bytes != null)
            {
                StringBuilder strB = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // "X2" gives two uppercase digits per byte, so {0x0A, 0xFF} becomes "0AFF".
                    // This differs from the lowercase output of the MD5 helper.
                    strB.Append(bytes[i].ToString("X2"));
                }
                hexString = strB.ToString();
            }
            return hexString;
        }
    }
}
