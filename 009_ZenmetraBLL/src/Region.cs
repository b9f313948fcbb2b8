/*
 * Business layer for regions, backed by one DAL.Region object created in the static constructor.
 * Most methods forward to it. GetModelList builds models itself: it fetches a DataSet, returns
 * null when the DAL gives no DataSet or no tables, and otherwise maps the first table through
 * DataTableToList, which reads the RegionId, Type, Name, ParentId and ZipCode columns by name.
 * GetAll, GetByType and GetByParentId return lists that the DAL builds.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
namespace Zenmetra.BLL
{
    /// <summary>
    /// 地区
    /// </summary>
	public class Region
	{
		static readonly DAL.Region dal = null;

        static Region()
        {
            dal = new DAL.Region();
        }

		#region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int RegionId)
        {
            return dal.Exists(RegionId);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Zenmetra.Models.RegionInfo model)
        {
            return dal.Add(model);
        }

        public void ResetRegions(List<RegionInfo> list)
        {
          dal.ResetRegions(list);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.RegionInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int RegionId)
        {
            dal.Delete(RegionId); 
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.RegionInfo GetModel(int RegionId)
        {
            return dal.GetModel(RegionId);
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
        public List<Zenmetra.Models.RegionInfo> GetModelList(string strWhere)
        {
            DataSet  ds = dal.GetList(strWhere);
          
          // Callers must handle a null result here, while an empty first table yields an empty
          // list.
          if (ds == null || ds.Tables.Count == 0)
            return null;

          return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Zenmetra.Models.RegionInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.RegionInfo> modelList = new List<Zenmetra.Models.RegionInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.RegionInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new Zenmetra.Models.RegionInfo();
                    // Integer columns are parsed only when their text is non-empty, so a DBNull
                    // value, whose ToString is empty, leaves the RegionInfo default in place. Text
                    // that is not an integer makes int.Parse throw, and a column missing from the
                    // table throws on access.
                    if (dt.Rows[n]["RegionId"].ToString() != "")
                    {
                    model.RegionId = int.Parse(dt.Rows[n]["RegionId"].ToString());
                    }
                    if (dt.Rows[n]["Type"].ToString() != "")
                    {
                    model.Type = int.Parse(dt.Rows[n]["Type"].ToString());
                    }
                    // Name and ZipCode are copied as text, so DBNull becomes an empty string
                    // rather than null.
                    model.Name = dt.Rows[n]["Name"].ToString();
                    if (dt.Rows[n]["ParentId"].ToString() != "")
                    {
                        model.ParentId = int.Parse(dt.Rows[n]["ParentId"].ToString());
                    }
                    model.ZipCode = dt.Rows[n]["ZipCode"].ToString();

                    // Every row becomes a model; no row is filtered out.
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
            // Calls GetList with an empty filter string.
            return GetList("");
        }

        public List<RegionInfo> GetAll()
        {
          return dal.GetAll();
        }

        public List<RegionInfo> GetByType(int type)
        {
          return dal.GetByType(type);
        }

        public List<RegionInfo> GetByParentId(long parentId)
        {
          return dal.GetByParentId(parentId);
        }

        #endregion  BasicMethod
	}
}
