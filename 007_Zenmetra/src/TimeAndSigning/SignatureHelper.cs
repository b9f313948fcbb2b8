/*
 * Produces values used when signing requests: a Unix epoch timestamp in milliseconds, and an MD5
 * signature over a dictionary. For the signature, entries are sorted by key in ordinal order and
 * each key is concatenated directly with its value. That run is then wrapped in the same string
 * before and after, and the digest is rendered as 32 hex characters. The two signature methods
 * differ only in whether the wrapping string is fixed or passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace TimeAndSigning
{
    internal class SignatureHelper
    {
        

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        internal static long ToUnixTimestampMillis(DateTime dt)
        {
            DateTime utcTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ToUniversalTime leaves Utc values alone but treats Local and Unspecified kinds as
            // local time, so an unlabelled DateTime is shifted by the machine's offset.
            TimeSpan toNow = dt.ToUniversalTime() - utcTime;
            // The cast truncates toward zero: 1970-01-01 00:00:01.5 UTC gives 1500, and instants
            // before the epoch give negative values.
            long timeStamp = (long)toNow.TotalMilliseconds;

            return timeStamp;
        }


        /// <summary>
        /// 计算签名
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        internal static string ComputeSignature(Dictionary<string, string> dict)
        {
            // Ordinal ordering compares UTF-16 code units, so uppercase sorts before lowercase:
            // {"b":"2","A":"1"} yields "A1b2" between the wrapping strings. A null dict makes this
            // constructor throw.
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(dict, StringComparer.Ordinal);
            var dic = sorted.GetEnumerator();
            StringBuilder sb = new StringBuilder("YOUR_SIGN_SECRET");
            while (dic.MoveNext())
            {
                //取得键值
                String key = dic.Current.Key;
                String value = dic.Current.Value;
                //判断是否为空
                if (!String.IsNullOrEmpty(key))
                {
                    // Empty keys are skipped, and a null value appends nothing, so only the key is
                    // included.
                    sb.Append(key).Append(value);
                }
            }
            sb.Append("YOUR_SIGN_SECRET");

            //加密
            MD5 md5 = MD5.Create();
            byte[] b = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));

            StringBuilder ret = new StringBuilder();

            //全拆开
            for (int i = 0; i < b.Length; ++i)
            {
                // Each of the 16 digest bytes becomes two hex digits, giving a 32-character
                // result.
                ret.Append(b[i].ToString("x2"));
            }
            var result = ret.ToString().ToLower();

            return result;
        }

        /// <summary>
        /// 计算签名
        /// </summary>
        /// <param name="dict">按 字母大小表 的顺序进行排序</param>
        /// <param name="pEncryptionKey">参与方约定的加密秘钥</param>
        /// <returns></returns>
        internal static string ComputeSignatureWithSuffix(Dictionary<string, string> dict, object pEncryptionKey)
        {
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(dict, StringComparer.Ordinal);
            var dic = sorted.GetEnumerator();
            // pEncryptionKey must be a string; any other type throws InvalidCastException here,
            // before anything is hashed.
            StringBuilder sb = new StringBuilder((string)pEncryptionKey);
            while (dic.MoveNext())
            {
                //取得键值
                String key = dic.Current.Key;
                String value = dic.Current.Value;
                //判断是否为空
                if (!String.IsNullOrEmpty(key))
                {
                    sb.Append(key).Append(value);
                }
            }
            sb.Append((string)pEncryptionKey);

            //加密
            MD5 md5 = MD5.Create();
            byte[] b = md5.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString()));

            StringBuilder ret = new StringBuilder();

            //全拆开
            for (int i = 0; i < b.Length; ++i)
            {
                ret.Append(b[i].ToString("x2"));
            }
            var result = ret.ToString().ToLower();

            return result;
        }
    }
}
