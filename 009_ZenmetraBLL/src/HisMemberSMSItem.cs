/*
 * Wraps a data-access object for SMS item records and passes each call straight through to it. The
 * only added logic turns the DataSet returned by GetList into typed models, running each row
 * through the data layer's row mapper.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
namespace Zenmetra.BLL
{
	/// <summary>
	/// 业务逻辑类HisMemberSMSItem 的摘要说明。
	/// </summary>
	public class HisMemberSMSItem
	{
		/// <summary>
		/// One data-access instance is created per object and shared by every method, including the
		/// row mapping in DataTableToList.
		/// </summary>
		private readonly Zenmetra.DAL.HisMemberSMSItem dal=new Zenmetra.DAL.HisMemberSMSItem();
		public HisMemberSMSItem()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int SmsID)
		{
			return dal.Exists(SmsID);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Zenmetra.Models.HisMemberSMSItemInfo model)
		{
            
            return dal.Add(model);
		}
        /// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Zenmetra.Models.HisMemberSMSItemInfo model,MySqlTransaction trans)
		{
            // The transaction is passed through without being committed or rolled back here, and
            // no new ID is returned.
            dal.Add(model, trans);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.HisMemberSMSItemInfo model)
		{
            
			dal.Update(model);
            
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int SmsID)
		{
			
			dal.Delete(SmsID);
			
		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.HisMemberSMSItemInfo GetModel(int SmsID)
		{
			
			return dal.GetModel(SmsID);
			
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			return dal.GetList(strWhere);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public List<HisMemberSMSItemInfo> GetModelList(string strWhere)
		{
			DataSet ds=dal.GetList(strWhere);
            
            // Only the first table of the DataSet is read, and a table with no rows gives an empty
            // list rather than null.
            return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public List<HisMemberSMSItemInfo> DataTableToList(DataTable dt)
		{
            List<HisMemberSMSItemInfo> modelList = new List<HisMemberSMSItemInfo>();
			int rowsCount=dt.Rows.Count;
			if (rowsCount>0)
			{
				HisMemberSMSItemInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = dal.DataRowToModel(dt.Rows[n]);
					// Rows the mapper returns as null are skipped, so the list can be shorter than
					// the table.
					if (model!=null)
					{
						modelList.Add(model);
					}
				}
			}
			return modelList;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetAllList()
		{
			return GetList("");
		}

		#endregion  BasicMethod
	}
}
