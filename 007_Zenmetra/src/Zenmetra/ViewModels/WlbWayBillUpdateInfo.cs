using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
	/// <summary>
	/// The lists start null and are never created here, so callers must assign them. weight,
	/// real_user_id and valume are long, so an unset value reads 0 and cannot be told apart from a
	/// real zero.
	/// </summary>
	public class WlbWayBillUpdateInfo
	{
		/// <summary>
		// 地址信息
		/// </summary>
		public Addressi consignee_address { get; set; }
		/// <summary>
		// 收件人名称
		/// </summary>
		public string consignee_name { get; set; }
		/// <summary>
		// 收件人电话
		/// </summary>
		public string consignee_phone { get; set; }
		/// <summary>
		// 承运商CODE
		/// </summary>
		public string cp_code { get; set; }
		/// <summary>
		// 物流服务列表
		/// </summary>
		public List<LogisticsService> logistics_service_list { get; set; }
		/// <summary>
		// 订单渠道类型
		/// </summary>
		public string order_channels_type { get; set; }
		/// <summary>
		// 包裹明细信息
		/// </summary>
		public List<WlbPackageItem> package_items { get; set; }
		/// <summary>
		// 产品类型
		/// </summary>
		public string product_type { get; set; }
		/// <summary>
		// 发件人姓名
		/// </summary>
		public string send_name { get; set; }
		/// <summary>
		// 发件人电话
		/// </summary>
		public string send_phone { get; set; }
		/// <summary>
		// 父订单号
		/// </summary>
		public List<string> trade_order_list { get; set; }
		/// <summary>
		// 真实用户ID
		/// </summary>
		public long real_user_id { get; set; }
		/// <summary>
		// 重量
		/// </summary>
		public long weight { get; set; }
		/// <summary>
		// 运单号
		/// </summary>
		public string waybill_code { get; set; }
		/// <summary>
		// 体积（立方厘米）
		/// </summary>
		public long valume { get; set; }
	}
}
