/*
 * Exposes member system rank records to higher layers by forwarding each call to a single
 * data-access object held in a field. Besides single-record insert, update, delete and lookup by
 * rank id, it accepts a whole list of ranks in one Add call. List queries return either the raw
 * DataSet or model objects built from the first table's rows through DataTableToList.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
namespace Zenmetra.BLL
{
    /// <summary>
    /// 业务逻辑类HisMemberSystemRank 的摘要说明。
    /// </summary>
    public class HisMemberSystemRank
    {
        /// <summary>
        /// One instance per business object, used by every method below for queries, writes and
        /// row-to-model conversion.
        /// </summary>
        private readonly Zenmetra.DAL.HisMemberSystemRank dal = new Zenmetra.DAL.HisMemberSystemRank();
        public HisMemberSystemRank()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int RankId)
        {
            return dal.Exists(RankId);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.HisMemberSystemRankInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.HisMemberSystemRankInfo model,MySqlTransaction trans)
        {
            // The caller's transaction is passed through unchanged, and committing or rolling it
            // back stays with the caller. This overload returns nothing, unlike the
            // single-argument Add.
            dal.Add(model,trans);
        }
        public void Add(List<Zenmetra.Models.HisMemberSystemRankInfo> list)
        {
            // The whole list goes to the data layer in one call, and how the rows are written is
            // left to that layer.
            dal.Add(list);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.HisMemberSystemRankInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int RankId)
        {

            dal.Delete(RankId);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.HisMemberSystemRankInfo GetModel(int RankId)
        {

            return dal.GetModel(RankId);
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
        public List<Zenmetra.Models.HisMemberSystemRankInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Reads only the first table of the DataSet, so a result with no tables would fail
            // here.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 从DataTable中获取实体
        /// </summary>
        public List<Zenmetra.Models.HisMemberSystemRankInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.HisMemberSystemRankInfo> modelList = new List<Zenmetra.Models.HisMemberSystemRankInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.HisMemberSystemRankInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    // A null model is not added, so the returned list can be shorter than the row
                    // count. For example, five rows with two null conversions give three items.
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
            // Delegates to GetList, so it returns whatever the data layer yields for an empty
            // condition.
            return GetList("");
        }

        #endregion  BasicMethod
    }
}
