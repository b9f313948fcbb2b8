/*
 * Business-layer access to trade attribute records, keyed by a long trade number. Most methods
 * hand their arguments straight to one shared data-access object and return its result unchanged.
 * GetModelList fetches a DataSet through that object and turns the rows of its first table into
 * model objects with DataTableToList. GetAllList reuses GetList with an empty filter.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Common.Models;

using Zenmetra.Utility;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 交易属性
    /// </summary>
    public class TradeAttr
    {
        /// <summary>
        /// Created once per business object and shared by every method, so all calls on one
        /// instance go through the same data-access object.
        /// </summary>
        private readonly Zenmetra.DAL.TradeAttr dal = new Zenmetra.DAL.TradeAttr();
        public TradeAttr()
        { }
        #region  BasicMethod
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long TradeNo)
        {
            return dal.Exists(TradeNo);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Zenmetra.Models.TradeAttrInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.TradeAttrInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(long TradeNo)
        {

            return dal.Delete(TradeNo);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string TradeNolist)
        {
            // The id list string is passed through untouched, so its format is whatever
            // dal.DeleteList accepts.
            return dal.DeleteList(TradeNolist);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.TradeAttrInfo GetModel(long TradeNo)
        {

            return dal.GetModel(TradeNo);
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
        public List<Zenmetra.Models.TradeAttrInfo> GetModelList(string strWhere)
        {
            // strWhere reaches the data layer as given, without checks here.
            DataSet ds = dal.GetList(strWhere);
            // Only the first table is converted; a DataSet with no tables makes Tables[0] throw.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 将DataTable转换为list
        /// </summary>
        public List<Zenmetra.Models.TradeAttrInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.TradeAttrInfo> modelList = new List<Zenmetra.Models.TradeAttrInfo>();
            int rowsCount = dt.Rows.Count;
            // An empty table yields an empty list, never null.
            if (rowsCount > 0)
            {
                Zenmetra.Models.TradeAttrInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = dal.DataRowToModel(dt.Rows[n]);

                    // Rows for which DataRowToModel returns null are dropped, so 5 rows with one
                    // null result give a list of 4.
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
            // The empty filter goes through GetList unchanged, so the data layer decides what an
            // empty condition returns.
            return GetList("");
        }

        /// <summary>
        /// 获得记录总数
        /// </summary>
        public int GetRecordCount(string strWhere)
        {
            return dal.GetRecordCount(strWhere);
        }
        #endregion  BasicMethod
    }
}
