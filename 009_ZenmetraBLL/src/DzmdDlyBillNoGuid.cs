/*
 * Business-layer wrapper for records linking an electronic waybill to a delivery bill number. It
 * forwards existence checks, inserts, updates, lookups by bill number and deletes straight to a
 * data-access object held in a field. The two list queries take the first table of the DataSet the
 * data layer returns and turn it into models through DataTableToList, which reads each column by
 * name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
		/// <summary>
	/// 电子面单和运单号码关系模型
	/// </summary>
	public class DzmdDlyBillNoGuid
	{
		/// <summary>
		/// Each instance of this class creates and keeps its own data-access object, and holds no
		/// other state.
		/// </summary>
		private readonly Zenmetra.DAL.DzmdDlyBillNoGuid dal=new Zenmetra.DAL.DzmdDlyBillNoGuid();
		#region  BasicMethod

             public DzmdDlyBillNoGuid() { }

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string dlyBillNo)
		{
			return dal.Exists(dlyBillNo);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Zenmetra.Models.DzmdDlyBillNoGuidInfo model)
		{
			dal.Add(model);
		}

		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.DzmdDlyBillNoGuidInfo model)
		{
			dal.Update(model);
		}

		/// <summary>
		/// 通过淘宝运单号获取实体
		/// </summary>
		/// <param name="dlyBillNo"></param>
		/// <returns></returns>
		public Zenmetra.Models.DzmdDlyBillNoGuidInfo GetBy(string dlyBillNo)
		{
			return dal.GetBy(dlyBillNo);
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.DzmdDlyBillNoGuidInfo> GetModelList(string strWhere)
		{
			// strWhere is handed to the data layer unchanged; this class adds no checks on it.
			DataSet ds = dal.GetList(strWhere);
			return DataTableToList(ds.Tables[0]);
		}

        /// <summary>
        /// 查询所有
        /// </summary>
        /// <returns></returns>
        public List<Zenmetra.Models.DzmdDlyBillNoGuidInfo> GetAll()
        {
            DataSet ds = dal.GetAll();
            return DataTableToList(ds.Tables[0]);
        }
		/// <summary>
		/// Builds one model per row, in row order; a table with no rows gives an empty list rather
		/// than null.
		/// </summary>
		public List<Zenmetra.Models.DzmdDlyBillNoGuidInfo> DataTableToList(DataTable dt)
		{
			List<Zenmetra.Models.DzmdDlyBillNoGuidInfo> modelList = new List<Zenmetra.Models.DzmdDlyBillNoGuidInfo>();
			int rowsCount= dt.Rows.Count;
			if (rowsCount > 0)
			{
				Zenmetra.Models.DzmdDlyBillNoGuidInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new Zenmetra.Models.DzmdDlyBillNoGuidInfo();
					model.ID= MySqlHelperUtil.GetInt(dt.Rows[n], "ID");
					model.DlyBillNoGuid= MySqlHelperUtil.GetString(dt.Rows[n], "DlyBillNoGuid");
					model.DlyBillNo= MySqlHelperUtil.GetString(dt.Rows[n], "DlyBillNo");
					model.TBCode= MySqlHelperUtil.GetString(dt.Rows[n], "TBCode");
					// CreateTime is the only column read with an explicit fallback,
					// DateTime.MinValue; the other columns rely on the helper's own defaults.
					model.CreateTime= MySqlHelperUtil.GetDateTime(dt.Rows[n], "CreateTime", DateTime.MinValue);
					model.ShopId= MySqlHelperUtil.GetInt(dt.Rows[n], "ShopId");
					model.DlyCorp= MySqlHelperUtil.GetString(dt.Rows[n], "DlyCorp");
					model.ShopName= MySqlHelperUtil.GetString(dt.Rows[n], "ShopName");
					modelList.Add(model);
				}
			}
			return modelList;
		}

		/// <summary>
		/// 删除数据
		/// </summary>
		public void Delete(int ID)
		{			
			dal.Delete(ID);
		}
		
		#endregion  BasicMethod
	}
}
