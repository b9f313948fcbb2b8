/*
 * Plain data holder with a waybill code, parent order number list, user ID and cp_code; no logic.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
	public class WlbWayBillCancelInfo
	{
		public string cp_code { get; set; }
		public long real_user_id { get; set; }
		/// <summary>
		/// 父订单号list
		/// </summary>
		public List<string> trade_order_list { get; set; }
		/// <summary>
		/// waybillcode
		/// </summary>
		public string waybill_code { get; set; }
	}
}
