using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenmetra.Utility
{
    /// <summary>
    /// DES 加解密（CBC，密钥前 8 个字符同时作 IV，Base64 文本）；另有指定向量的 DES（十六进制）、AES 和 MD5。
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
                return Encoding.UTF8.GetString(Transform(CreateDes(decryptKey), Convert.FromBase64String(decryptString), false));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 本机保存用的默认密钥（店铺授权码 ApiLicence、机器码）：只在本程序内加密后再解密，
        /// 不与任何服务端校验。原程序的密钥不在仓库中，原程序加密的数据因此无法解开。
        /// </summary>
        private const string DefaultKey = "Zenmetra";

        public static string EncryptDES(string encryptString)
        {
            return EncryptDES(encryptString, DefaultKey);
        }

        /// <summary>
        /// 用默认密钥解密；密文不合法时抛出异常（调用方据此重新生成）。
        /// </summary>
        public static string DecryptDES(string decryptString)
        {
            return Encoding.UTF8.GetString(Transform(CreateDes(DefaultKey), Convert.FromBase64String(decryptString), false));
        }

        /// <summary>
        /// DES（CBC）加密，密钥和向量各取前 8 个字符，结果为大写十六进制。
        /// </summary>
        public static string Encrypt(string text, string key, string iv)
        {
            return ToHex(Transform(CreateDes(key, iv), Encoding.UTF8.GetBytes(text), true));
        }

        /// <summary>
        /// Encrypt 的逆运算；密文不合法时抛出异常。
        /// </summary>
        public static string Decrypt(string hexText, string key, string iv)
        {
            return Encoding.UTF8.GetString(Transform(CreateDes(key, iv), FromHex(hexText), false));
        }

        public static string GetMD5String(string text)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLower();
            }
        }

        /// <summary>
        /// AES-128（CBC，PKCS7）加密，密钥和向量取 UTF-8 字节的前 16 个（不足补 0），结果为 Base64。
        /// </summary>
        public static string AesEncrypt(string text, string key, string iv)
        {
            return Convert.ToBase64String(AesTransform(Encoding.UTF8.GetBytes(text), key, iv, true));
        }

        /// <summary>
        /// 同 AesEncrypt，结果为大写十六进制。
        /// </summary>
        public static string AesEncryptHex(string text, string key, string iv)
        {
            return ToHex(AesTransform(Encoding.UTF8.GetBytes(text), key, iv, true));
        }

        /// <summary>
        /// AesEncrypt（Base64 密文）的逆运算；密文不合法时抛出异常。
        /// </summary>
        public static string AesDecrypt(string base64Text, string key, string iv)
        {
            return Encoding.UTF8.GetString(AesTransform(Convert.FromBase64String(base64Text), key, iv, false));
        }

        private static byte[] AesTransform(byte[] data, string key, string iv, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Fixed(key, 16);
                aes.IV = Fixed(iv, 16);
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private static byte[] Fixed(string text, int length)
        {
            byte[] result = new byte[length];
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            Array.Copy(bytes, result, Math.Min(bytes.Length, length));
            return result;
        }

        private static byte[] Transform(DESCryptoServiceProvider des, byte[] data, bool encrypt)
        {
            using (des)
            using (var transform = encrypt ? des.CreateEncryptor() : des.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        private static byte[] FromHex(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return data;
        }

        private static DESCryptoServiceProvider CreateDes(string key)
        {
            return CreateDes(key, key);
        }

        private static DESCryptoServiceProvider CreateDes(string key, string iv)
        {
            return new DESCryptoServiceProvider { Key = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8)), IV = Encoding.UTF8.GetBytes(iv.PadRight(8).Substring(0, 8)) };
        }
    }
}
