/*
 * Business layer for operation logs. Most methods forward to one static DAL object shared by all
 * instances, and the list methods convert its DataTable into OpLogInfo models. Entries are written
 * through AddLog from an operation id, an OpType and a description. They are read back either
 * singly by log id or as a list for one operation id and type.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// OpLog
    /// </summary>
    public class OpLog
    {
        private static readonly Zenmetra.DAL.OpLog dal = new DAL.OpLog();

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long opLogId)
        {
            return dal.Exists(opLogId);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool AddLog(long opId, OpType opType, string opDesc)
        {
            // No model is built here: the id, type and description go straight to the DAL, whose
            // bool result is returned as is.
            return dal.AddLog(opId, opType, opDesc);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.OpLogInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(long OpLogId)
        {
            return dal.Delete(OpLogId);
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string opLogIdlist)
        {
            // The id list arrives as one string and is handed to the DAL unchanged.
            return dal.DeleteList(opLogIdlist);
        }

        /// <summary>
        /// 根据操作标识查询操作日志
        /// </summary>
        /// <returns>操作日志单列表</returns>
        public List<OpLogInfo> GetByOpId(long opId, OpType opType)
        {
            // Passes both the operation id and its type to the DAL and returns its list as is.
            return dal.GetByOpId(opId, opType);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.OpLogInfo GetModel(long opLogId)
        {
            return dal.GetModel(opLogId);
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
        public List<Zenmetra.Models.OpLogInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Reads the first table only; a table without rows yields an empty list.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 把DataTable转换成List
        /// </summary>
        public List<Zenmetra.Models.OpLogInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.OpLogInfo> modelList = new List<Zenmetra.Models.OpLogInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.OpLogInfo model;
                for (int i = 0; i < rowsCount; i++)
                {
                    // Mapping is done by the DAL; null results are left out of the list.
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
    }
}
