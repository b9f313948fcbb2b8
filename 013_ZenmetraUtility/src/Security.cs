using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenmetra.Utility
{
    /// <summary>
    /// DES 加解密（CBC，密钥前 8 个字符同时作 IV，Base64 文本）。
    /// </summary>
    public static class Security
    {
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                using (var des = CreateDes(encryptKey))
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(encryptString);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            catch
            {
                return encryptString;
            }
        }

        /// <summary>
        /// 解密失败（密文或密钥不合法）时返回空串，不抛出异常。
        /// </summary>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] data = Convert.FromBase64String(decryptString);
                using (var des = CreateDes(decryptKey))
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch
            {
                return "";
            }
        }

        private static DESCryptoServiceProvider CreateDes(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            return new DESCryptoServiceProvider { Key = keyBytes, IV = keyBytes };
        }
    }
}
