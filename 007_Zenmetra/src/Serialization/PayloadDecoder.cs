/*
 * Turns a string into Base64 text by inverting each UTF-8 byte (255 minus it) and placing the
 * even-indexed bytes before the odd-indexed ones, and reverses that step. DeserializePayload runs
 * the reversal and parses the result as JSON into T with Newtonsoft.Json. No state is shared, so
 * calls may come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;

namespace Serialization
{
    internal class PayloadDecoder
    {
        /// <summary>
        /// log4net对象
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 字节取反，偶数位在前、奇数位在后，再转Base64
        /// </summary>
        /// <param name="strVal"></param>
        /// <returns></returns>
        internal static string ObfuscateToBase64(string strVal)
        {
            byte[] isValue = Encoding.UTF8.GetBytes(strVal);
            byte[] retValue = new byte[isValue.Length];
            int pos = 0;
            int len = isValue.Length;
            // The first pass fills retValue's front with bytes at indexes 0, 2, 4, and pos carries
            // on so odd-indexed bytes follow. Example: "abc" (97,98,99) inverts to 158,157,156 and
            // is stored as 158,156,157.
            for (int i = 0; i < len; i++)
            {
                if (i % 2 == 0)
                {
                    retValue[pos] = (byte)(255 - isValue[i]);
                    pos++;
                }
            }
            for (int i = 0; i < isValue.Length; i++)
            {
                if (i % 2 == 1)
                {
                    retValue[pos] = (byte)(255 - isValue[i]);
                    pos++;
                }
            }

            string base64Str = Convert.ToBase64String(retValue);

            return base64Str;
        }

        // The callers' name for EncryptBase64ToString: restores a payload that ObfuscateToBase64 made.
        internal static string Decode(string strVal) => EncryptBase64ToString(strVal);

        /// <summary>
        /// Text that is not valid Base64 throws from Convert.FromBase64String before any JSON
        /// parsing.
        /// </summary>
        internal static T DeserializePayload<T>(string strVal)
        {
            string json = EncryptBase64ToString(strVal);
            var val = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            return val;
        }

        /// <summary>
        /// 还原ObfuscateToBase64生成的文本
        /// </summary>
        /// <param name="strVal"></param>
        /// <returns></returns>
        internal static string EncryptBase64ToString(string strVal)
        {
            byte[] isValue = Convert.FromBase64String(strVal);

            //扰乱
            var tmpLen = isValue.Length % 2 == 0 ? isValue.Length / 2 : isValue.Length / 2 + 1;

            // tmpLen is the count of even-indexed bytes, half the length rounded up, so
            // [158,156,157] splits into [158,156] and [157].
            var tmpFjm = isValue.Skip(0).Take(tmpLen).ToArray();
            var tmpSjm = isValue.Skip(tmpLen).Take(tmpLen).ToArray();

            List<byte> list = new List<byte>();
            int fPos = 0;
            int sPos = 0;
            int total = isValue.Length;
            // Takes from the first part on even steps and the second on odd steps, inverting each
            // byte back, which for the example gives 97,98,99.
            for (int i = 0; i <= total; i++)
            {
                if (i % 2 == 0)
                {
                    if (fPos < tmpFjm.Length)
                    {
                        list.Add((byte)(255 - tmpFjm[fPos]));
                        fPos++;
                    }
                }
                else
                {
                    if (sPos < tmpSjm.Length)
                    {
                        list.Add((byte)(255 - tmpSjm[sPos]));
                        sPos++;
                    }
                }
            }

            string retVal = Encoding.UTF8.GetString(list.ToArray());
            return retVal;
        }
    }
}
