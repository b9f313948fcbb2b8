using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// cp_code and print_check_info_cols are public fields, not properties, so code that reflects
    /// over properties only will not see them.
    /// </summary>
    public class WlbWayBillPrintInfo
	{
		public string cp_code;
		public PrintCheckInfoColsi print_check_info_cols;
	}

	/// <summary>
	/// shipping_address is a field among properties, so property-only reflection misses it. The
	/// long members read 0 when unset, and the lists start null.
	/// </summary>
	public class PrintCheckInfoColsi
	{
		public Addressi shipping_address;
		/// <summary>
		// 地址信息
		/// </summary>
		public Addressi consignee_address { get; set; }
		/// <summary>
		// 收件人操作分拣码
		/// </summary>
		public string consignee_branch_code { get; set; }
		/// <summary>
		// 收件人操作分拣名称
		/// </summary>
		public string consignee_branch_name { get; set; }
		/// <summary>
		// 收件人名称
		/// </summary>
		public string consignee_name { get; set; }
		/// <summary>
		// 收件人电话
		/// </summary>
		public string consignee_phone { get; set; }
		/// <summary>
		// 物流服务列表
		/// </summary>
		public List<LogisticsService> logistics_service_list { get; set; }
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
		// 发件人操作分拣码
		/// </summary>
		public string shipping_branch_code { get; set; }
		/// <summary>
		// 发件人操作分拣名称
		/// </summary>
		public string shipping_branch_name { get; set; }
		/// <summary>
		// 简短地址
		/// </summary>
		public string short_address { get; set; }
		/// <summary>
		// 运单号
		/// </summary>
		public string waybill_code { get; set; }
		/// <summary>
		// 重量
		/// </summary>
		public long weight { get; set; }
		/// <summary>
		// 真实用户ID
		/// </summary>
		public long real_user_id { get; set; }
		/// <summary>
		// 体积（立方厘米）
		/// </summary>
		public long valume { get; set; }
	}
}
