/*
 * Business-layer access to group conditions over one data-access object that lives as long as this
 * object. Most methods pass straight through; GetModelList fetches a DataSet for a filter string
 * and turns its rows into models with the data layer's row mapper, while GetAllList asks for the
 * list with an empty filter.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Common;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// GroupCondition
	/// </summary>
	public class GroupCondition
	{
		private readonly Zenmetra.DAL.GroupCondition dal=new Zenmetra.DAL.GroupCondition();
		public GroupCondition()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			return dal.Exists(ID);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Zenmetra.Models.GroupConditionInfo model)
		{
			return dal.Add(model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.GroupConditionInfo model)
		{
			dal.Update(model);
		}
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int ID)
		{
			
			dal.Delete(ID);
		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.GroupConditionInfo GetModel(int ID)
		{
			
			return dal.GetModel(ID);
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
		public List<Zenmetra.Models.GroupConditionInfo> GetModelList(string strWhere)
		{
			DataSet ds = dal.GetList(strWhere);
			// Only the first table of the DataSet is read; any other tables are ignored.
			return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.GroupConditionInfo> DataTableToList(DataTable dt)
		{
			List<Zenmetra.Models.GroupConditionInfo> modelList = new List<Zenmetra.Models.GroupConditionInfo>();
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				Zenmetra.Models.GroupConditionInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = dal.DataRowToModel(dt.Rows[n]);
					// Rows the mapper returns null for are skipped, so the list can be shorter
					// than the table; an empty table gives an empty list, not null.
					if (model != null)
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

		#endregion
	}
}
