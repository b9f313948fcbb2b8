/*
 * Business-layer access to delivery bill settings: each method hands its argument unchanged to one
 * data-access object and returns that object's result, with no checks or caching of its own.
 * Records are fetched by a shop id, and the list comes back as typed models.
 */
using System.Collections.Generic;
using Zenmetra.Common;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// DeliveryBillSetting
	/// </summary>
	public class DeliveryBillSetting
	{
		/// <summary>
		/// Created with this object and reused by every call.
		/// </summary>
		private readonly Zenmetra.DAL.DeliveryBillSetting dal=new Zenmetra.DAL.DeliveryBillSetting();
		public DeliveryBillSetting()
		{}
		#region  BasicMethod
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Insert(Zenmetra.Models.DeliveryBillSettingInfo model)
		{
			return dal.Insert(model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Zenmetra.Models.DeliveryBillSettingInfo model)
		{
			return dal.Update(model);
		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.DeliveryBillSettingInfo GetModel(int shopeId)
		{
			
			return dal.GetModel(shopeId);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.DeliveryBillSettingInfo> GetList()
		{
			
			return dal.GetList();
		}
		#endregion

	}
}
