using Zenmetra.Models;
using Zenmetra.Utility;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
	/// <summary>
	/// 作为唯品会服务。服务可以动态添加。
	/// </summary>
	public class services {

		/// <summary>
		/// 唯品会代收货款
		/// </summary>
		[JsonProperty("SVC-COD")]
		public SVC_COD CashOnDelivery { get; set; }
		/// <summary>
		/// 唯品会派送时效服务
		/// </summary>
		[JsonProperty("SVC-PROMISE-DELIVERY")]
		public SVCPROMISEDELIVERY SVCPROMISEDELIVERY { get; set; }
		/// <summary>
		/// 唯品会送货时效服务
		/// </summary>
		[JsonProperty("TIMED-DELIVERY")]
		public TIMED_DELIVERY TIMED_DELIVERY { get; set; }
		/// <summary>
		/// 唯品会付款类型
		/// </summary>
		[JsonProperty("PAYMENT-TYPE")]
		public PAYMENT_TYPE PAYMENT_TYPE { get; set; }
		/// <summary>
		/// 唯品会保价服务
		/// </summary>
		[JsonProperty("SVC-INSURE")]
		public SVC_INSURE SVC_INSURE { get; set; }
		/// <summary>
		/// 唯品会超重服务
		/// </summary>
		[JsonProperty("DELIVERY-HEAVY")]
		public DELIVERY_HEAVY DELIVERY_HEAVY { get; set; }
		/// <summary>
		/// 唯品会优先派送
		/// </summary>
		[JsonProperty("SVC-PRIOR-DELIVERY")]
		public SVC_PRIOR_DELIVERY SVC_PRIOR_DELIVERY { get; set; }
		/// <summary>
		/// 唯品会增值服务
		/// </summary>
		[JsonProperty("SVC-VIP")]
		public SVC_VIP SVC_VIP { get; set; }
		/// <summary>
		/// 唯品会到付服务
		/// </summary>
		[JsonProperty("SVC-RECEIVER-PAY")]
		public SVC_RECEIVER_PAY SVC_RECEIVER_PAY { get; set; }
		/// <summary>
		/// 唯品会客户指定送货时效服务
		/// </summary>
		[JsonProperty("PROMISED-DELIVERY")]
		public PROMISED_DELIVERY PROMISED_DELIVERY { get; set; }


	}



	/// <summary>
	/// 唯品会客户指定送货时效服务
	/// </summary>
	public class PROMISED_DELIVERY {

		/// <summary>
		/// value  默认值：10:30前送达
		/// </summary>
		[JsonProperty("value")]
		public string value { get; set; }
	}




	/// <summary>
	/// 唯品会派送时效服务
	/// </summary>
	public class SVCPROMISEDELIVERY {

		/// <summary>
		/// promise-type  默认值：0    0:次晨达 1:次日达 2:当日达
		/// </summary>
		[JsonProperty("promise-type")]
		public string promise_type { get; set; }
	}

	/// <summary>
	/// 唯品会的配送方式
	/// </summary>
	public class Shippingoption {

		/// <summary>
		/// 唯品会的配送方式
		/// </summary>
		public string code { get; set; }

		/// <summary>
		/// title 唯品会的快递方式名称(前端显示的)
		/// </summary>
		public string title { get; set; }

		/// <summary>
		/// services 产生报文可能的参数集合
		/// </summary>
		public services services { get; set; }

	}
}
