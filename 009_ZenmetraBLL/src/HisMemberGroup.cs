/*
 * Gives callers a business-layer entry point for member group records by forwarding each call to
 * one data-access object held in a field. Existence checks, lookups, inserts, updates and deletes
 * pass their arguments straight through. The list methods fetch a DataSet and turn its first table
 * into model objects row by row. No other state is kept, so the methods can be called in any
 * order.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
namespace Zenmetra.BLL
{
    /// <summary>
    /// 业务逻辑类HisMemberGroup 的摘要说明。
    /// </summary>
    public class HisMemberGroup
    {
        /// <summary>
        /// Created once per instance and shared by every method, so all reads, writes and row
        /// conversions go through this one object.
        /// </summary>
        private readonly Zenmetra.DAL.HisMemberGroup dal = new Zenmetra.DAL.HisMemberGroup();
        public HisMemberGroup()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int ParentID, string GroupName)
        {
            return dal.Exists(ParentID, GroupName);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.HisMemberGroupInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.HisMemberGroupInfo model,MySqlTransaction trans)
        {
            // The transaction is handed on as given, and this method neither commits nor rolls it
            // back. Unlike the other Add overload, it returns nothing.
            dal.Add(model,trans);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.HisMemberGroupInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int GroupID)
        {

            dal.Delete(GroupID);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.HisMemberGroupInfo GetModel(int GroupID)
        {

            return dal.GetModel(GroupID);
        }
        /// <summary>
        /// Looks up a single group by the same parent and group name pair that Exists checks.
        /// </summary>
        public Zenmetra.Models.HisMemberGroupInfo GetModel(int ParentID, string GroupName)
        {
            return dal.GetModel(ParentID, GroupName);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.HisMemberGroupInfo GetModel(int ParentID,int ShopID)
        {
            return dal.GetModel(ParentID, ShopID);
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
        public List<Zenmetra.Models.HisMemberGroupInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Only the first table of the returned DataSet is read, so the data layer must supply
            // at least one table.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 从DataTable中获取实体
        /// </summary>
        public List<Zenmetra.Models.HisMemberGroupInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.HisMemberGroupInfo> modelList = new List<Zenmetra.Models.HisMemberGroupInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.HisMemberGroupInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    // Rows that the data layer converts to null are skipped, so a table of three
                    // rows with one null result gives a two-item list. An empty table gives an
                    // empty list, never null.
                    model = dal.DataRowToModel(dt.Rows[n]);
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
            // Reuses GetList, so both calls follow the same data-layer query path.
            return GetList("");
        }

        #endregion  BasicMethod
    }
}
