/*
 * Stores and reads logistics match-result log entries through one DAL object per instance. Single
 * and list updates are forwarded to the DAL, as are deletes by id, by an id-list string and of
 * expired entries. GetModelList maps the first table of a filtered DataSet into CheckLogInfo
 * models via DataTableToList.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{
	/// <summary>
	/// 物流匹配结果日志表
	/// </summary>
	public class CheckLog
	{
        private readonly Zenmetra.DAL.CheckLog dal = new Zenmetra.DAL.CheckLog();
		public CheckLog()
		{}		
	
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int LogId)
		{
			return dal.Exists(LogId);
		}
		
		
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(CheckLogInfo model)
		{
			dal.Add(model);
		}
		
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(CheckLogInfo model)
		{
			return dal.Update(model);
		}

		/// <summary>
		/// 列表批量更新
		/// </summary>
		public bool Update(List<CheckLogInfo> list)
		{
			return dal.Update(list);
		}

		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int LogId)
		{			
			return dal.Delete(LogId);
		}

		/// <summary>
		/// 删除数据
		/// </summary>
		public bool DeleteList(string LogIdlist )
		{
			// The id list travels as one string and its expected format is handled by the DAL.
			return dal.DeleteList(LogIdlist);
		}

        /// <summary>
        /// 删除数据
        /// </summary>
        public bool DeleteExpireLog()
        {
            return dal.DeleteExpireLog();
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public CheckLogInfo GetModel(int LogId)
		{
			
			return dal.GetModel(LogId);
			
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
		public List<CheckLogInfo> GetModelList(string strWhere)
		{
			DataSet ds = dal.GetList(strWhere);
			// Only the first table of the returned DataSet is mapped.
			return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.CheckLogInfo> DataTableToList(DataTable dt)
		{
			List<Zenmetra.Models.CheckLogInfo> modelList = new List<Zenmetra.Models.CheckLogInfo>();
			int rowsCount=dt.Rows.Count;
			if (rowsCount>0)
			{
                Zenmetra.Models.CheckLogInfo model;
				for (int n=0;n<rowsCount;n++)
				{
					model=new Zenmetra.Models.CheckLogInfo();
					// Numeric columns are parsed only when their text is non-empty, and DBNull
					// prints as empty, so such fields keep their defaults; non-numeric text makes
					// int.Parse throw.
					if(dt.Rows[n]["LogId"].ToString()!="")
					{
						model.LogId=int.Parse(dt.Rows[n]["LogId"].ToString());
					}

                    // ShopId is filled from the ShopType column through MySqlHelperUtil.GetInt.
                    model.ShopId = MySqlHelperUtil.GetInt(dt.Rows[n], "ShopType");
					model.TradeNo=dt.Rows[n]["TradeNo"].ToString();
					model.OrderNo=dt.Rows[n]["OrderNo"].ToString();
					if(dt.Rows[n]["DlyBillStatus"].ToString()!="")
					{
						model.DlyBillStatus=int.Parse(dt.Rows[n]["DlyBillStatus"].ToString());
					}
					if(dt.Rows[n]["ShipBillStatus"].ToString()!="")
					{
						model.ShipBillStatus=int.Parse(dt.Rows[n]["ShipBillStatus"].ToString());
					}
					model.CheckDesc=dt.Rows[n]["CheckDesc"].ToString();
					if(dt.Rows[n]["CheckType"].ToString()!="")
					{
						model.CheckType=int.Parse(dt.Rows[n]["CheckType"].ToString());
					}
					// CheckTime is read through MySqlHelperUtil.GetDateTime, with
					// ConstInfo.MySqlMaxDate passed as its third argument.
					model.CheckTime=MySqlHelperUtil.GetDateTime(dt.Rows[n], "CheckTime", ConstInfo.MySqlMaxDate);
				    // IsRead is converted directly, so every row needs a value here:
				    // Convert.ToBoolean throws on DBNull, while a numeric 1 or 0 becomes true or
				    // false.
				    model.IsRead = System.Convert.ToBoolean(dt.Rows[n]["IsRead"]);
				    modelList.Add(model);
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
	
	}
}
