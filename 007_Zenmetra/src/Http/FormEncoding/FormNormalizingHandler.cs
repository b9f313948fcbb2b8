/*
 * Rewrites each outgoing form body so every key appears once, then adds a request counter, the
 * host name and the build number as headers before passing the request on.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Persistence;

namespace Http.FormEncoding
{
	internal class FormNormalizingHandler : DelegatingHandler
	{
		/// <summary>
		/// Counts sends through this handler instance, starting at one.
		/// </summary>
		private int nonce;

		public FormNormalizingHandler()
		{
			this.nonce = 0;
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			FormUrlEncodedContent content = request.Content as FormUrlEncodedContent;
			var temp = content.ReadAsFormDataAsync().Result;
			var keys = temp.AllKeys;
			// The indexer joins repeated values with commas, so "a=1&a=2" becomes one key "a" with
			// "1,2".
			var each = keys.ToDictionary(j => j, k => {
					var value = temp[k];
					return value;
				});
			request.Content = new FormUrlEncodedContent(each);

			//以下数据交互的中间件对程序盗版防范，请勿随意更改和移除！
			nonce++;
			request.Headers.Add("toolCR", nonce.ToString());
			request.Headers.Add("__AA__", HttpUtility.UrlEncode(Dns.GetHostName()));
			request.Headers.Add("Tools-MSSSBR", StartupHelper.AssemblyVersion.Build.ToString());

			Task<HttpResponseMessage> izheBj7 = base.SendAsync(request, cancellationToken);
			return izheBj7;
		}
	}
}
