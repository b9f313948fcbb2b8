/*
 * Business layer for merged trades. Nearly every method forwards to a single static DAL object
 * shared by all instances, and the list methods convert the DataTable it returns into
 * MergedTradeInfo models. Lookups run by merged id or merged code, and Unmerge passes a whole id
 * array to the DAL in one call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using MySql.Data.MySqlClient;

namespace Zenmetra.BLL
{
    /// <summary>
    /// MergedTrade
    /// </summary>
    public class MergedTrade
    {
        /// <summary>
        /// Static, so every MergedTrade instance uses the same data-access object.
        /// </summary>
        private static readonly Zenmetra.DAL.MergedTrade dal = new DAL.MergedTrade();

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(Int64 mergedId)
        {
            return dal.Exists(mergedId);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Zenmetra.Models.MergedTradeInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// Unlike the other Add, this overload returns an int and writes inside the caller's
        /// transaction, so it commits or rolls back with that transaction.
        /// </summary>
        public int Add(MergedTradeInfo model, MySqlTransaction trans)
        {
            return dal.Add(model, trans);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.MergedTradeInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(Int64 mergedId)
        {
            return dal.Delete(mergedId);
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string mergedIdlist)
        {
            // The id list is a single string passed to the DAL unchanged; the DAL sets its format.
            return dal.DeleteList(mergedIdlist);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.MergedTradeInfo GetModel(Int64 MergedId)
        {
            return dal.GetModel(MergedId);
        }

        /// <summary>
        /// 根据订单编号获取交易标识
        /// </summary>
        /// <param name="mergedCode">交易编号</param>
        /// <returns></returns>
        public long GetMergedIdByMergedCode(string mergedCode)
        {
            return dal.GetMergedIdByMergedCode(mergedCode);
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
        public List<Zenmetra.Models.MergedTradeInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Only the first table is read; zero rows give an empty list.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 把DataTable转换成List
        /// </summary>
        public List<Zenmetra.Models.MergedTradeInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.MergedTradeInfo> modelList = new List<Zenmetra.Models.MergedTradeInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.MergedTradeInfo model;
                for (int i = 0; i < rowsCount; i++)
                {
                    // Models the DAL maps to null are skipped rather than added.
                    model = dal.DataRowToModel(dt.Rows[i]);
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

        /// <summary>
        /// Returns the DAL's bool-and-string pair unchanged; no check is made here on the ids
        /// array.
        /// </summary>
        public Tuple<bool, string> Unmerge(long[] mergedIds)
        {
            return dal.Unmerge(mergedIds);
        }
    }
}
