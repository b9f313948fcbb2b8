using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 模拟浏览器访问的公共设置：UserAgent、UTF-8 URL 编码、证书校验回调。
    /// </summary>
    public static class HttpSimulation
    {
        public const string UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko";

        public static string UrlEncode(string text)
        {
            return HttpUtility.UrlEncode(text, Encoding.UTF8);
        }

        public static string UrlDecode(string text)
        {
            return HttpUtility.UrlDecode(text, Encoding.UTF8);
        }

        /// <summary>
        /// 接受服务端证书（HTTPS 接口用）。
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
    }
}
