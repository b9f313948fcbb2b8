using System;
using System.Net;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 可设置超时（毫秒）的 WebClient。
    /// </summary>
    public class WebClientEx : WebClient
    {
        public int Timeout { get; set; }

        public WebClientEx(int timeout)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = Timeout;
            }
            return request;
        }
    }
}
