/*
 * Data access for the oplog table, where each row under an OpLogId key holds an operation id, a
 * byte-sized operation type, a description and a creation time. AddLog builds a record stamped
 * with the current local time and passes it to Add. GetByOpId, GetModel and GetList read records
 * back, and GetModel maps its row through DataRowToModel. Update, Delete and DeleteList change
 * existing rows and return true only when at least one row was affected. None of these methods
 * take the main-database write lock that Notice uses, and only Add and GetByOpId catch exceptions.
 */
namespace Zenmetra.DAL
{
    using log4net;
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Reflection;
    using System.Text;
    using System.Collections.Generic;
    using Zenmetra.Models;
    using Zenmetra.Utility;

    /// <summary>
    /// 数据访问类:OpLog
    /// </summary>
    public class OpLog
    {
        #region 公用
        public OpLog()
        { }

        /// <summary>
        /// Shared log4net logger named after this type. Add logs the failed record's field values
        /// together with the exception, and GetByOpId logs the full exception text.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long opLogId)
        {
            // Returns true when a row with this OpLogId exists, as decided by
            // MySqlHelperUtil.Exists on the count query. Database errors propagate to the caller.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from oplog");
            strSql.Append(" where OpLogId=@OpLogId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OpLogId", MySqlDbType.Int64)			};
            parameters[0].Value = opLogId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters); ;
        }


        /// <summary>
        /// 写入操作日志
        /// </summary>
        public bool AddLog(long opId, OpType opType, string opDesc)
        {
            // A null, empty or whitespace-only description returns false without touching the
            // database. Otherwise the record is stamped with DateTime.Now (local time), the enum
            // is stored as its byte value, and the result of Add is returned.
            if (string.IsNullOrWhiteSpace(opDesc)) return false;
            var model = new OpLogInfo
            {
                OpId = opId,
                OpType = (byte)opType,
                OpDesc = opDesc ?? "",
                CreateTime = DateTime.Now
            };
            return Add(model);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(OpLogInfo model)
        {
            // Returns true only when the insert affected a row. OpLogId is not supplied, so the
            // database assigns it. Any exception, including one raised while reading the model, is
            // logged with all four field values and turned into false, so callers never see
            // database errors from this method.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into oplog(");
                strSql.Append("OpId,OpType,OpDesc,CreateTime)");
                strSql.Append(" values (");
                strSql.Append("@OpId,@OpType,@OpDesc,@CreateTime)");
                MySqlParameter[] parameters = {
					new MySqlParameter("@OpId", MySqlDbType.Int64),
					new MySqlParameter("@OpType", MySqlDbType.Byte),
					new MySqlParameter("@OpDesc", MySqlDbType.String,255),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime)};
                parameters[0].Value = model.OpId;
                parameters[1].Value = model.OpType;
                parameters[2].Value = model.OpDesc;
                parameters[3].Value = model.CreateTime;
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("OpId:{0},OpType:{1},OpDesc:{2},CreateTime:{3}",
                   model.OpId, model.OpType,model.OpDesc, model.CreateTime), e);
                return false;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(OpLogInfo model)
        {
            // Overwrites all four data columns of the row whose id is model.OpLogId. False means
            // no row was affected. Exceptions are not caught here.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update oplog set ");
            strSql.Append("OpId=@OpId,");
            strSql.Append("OpType=@OpType,");
            strSql.Append("OpDesc=@OpDesc,");
            strSql.Append("CreateTime=@CreateTime");
            strSql.Append(" where OpLogId=@OpLogId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OpId", MySqlDbType.Int64,20),
					new MySqlParameter("@OpType", MySqlDbType.Byte,4),
					new MySqlParameter("@OpDesc", MySqlDbType.String,255),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@OpLogId", MySqlDbType.Int64)};
            parameters[0].Value = model.OpId;
            parameters[1].Value = model.OpType;
            parameters[2].Value = model.OpDesc;
            parameters[3].Value = model.CreateTime;
            parameters[4].Value = model.OpLogId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(long opLogId)
        {

            // Deletes by primary key and returns false when no row has that id. Exceptions
            // propagate.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from oplog ");
            strSql.Append(" where OpLogId=@OpLogId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OpLogId", MySqlDbType.Int64)			};
            parameters[0].Value = opLogId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string opLogIdlist)
        {
            // Rebuilds the list from the items that parse as long after spaces and single quotes
            // are trimmed, so only numeric ids reach the IN clause. For example, "3, '7', x" keeps
            // 3 and 7 and deletes where OpLogId in (3,7). A null list, or one with no valid item,
            // returns false without running a query.
            var ids = new List<string>();
            foreach (var item in (opLogIdlist ?? "").Split(','))
            {
                long id;
                if (long.TryParse(item.Trim().Trim('\''), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            if (ids.Count == 0)
            {
                return false;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from oplog ");
            strSql.Append(" where OpLogId in (" + string.Join(",", ids) + ")  ");
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public OpLogInfo GetModel(long OpLogId)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select OpLogId,OpId,OpType,OpDesc,CreateTime from oplog ");
            strSql.Append(" where OpLogId=@OpLogId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OpLogId", MySqlDbType.Int64)			};
            parameters[0].Value = OpLogId;

            OpLogInfo model = new OpLogInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Maps the first row through DataRowToModel and returns null when no row matches. The
            // query is not wrapped in try, so errors propagate.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the records for one operation id and type, newest first. OpId and OpType on each
        /// result are taken from the arguments rather than read from the row. On an exception, the
        /// error is logged and the rows read so far are returned, so an empty list does not prove
        /// that none exist.
        /// </summary>
        public List<OpLogInfo> GetByOpId(long opId, OpType opType)
        {
            var opLogs = new List<OpLogInfo>();
            MySqlParameter[] parameters = {
					new MySqlParameter("@OpId", MySqlDbType.Int64),
					new MySqlParameter("@OpType", MySqlDbType.Byte)	
            };
            parameters[0].Value = opId;
            parameters[1].Value = (byte)opType;
            try
            {
                var strSql = "SELECT OpLogId,OpId,OpType,OpDesc,CreateTime FROM oplog WHERE OpId=@OpId AND OpType=@OpType ORDER BY CreateTime DESC;";
                using (var reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters))
                {

                    while (reader.Read())
                    {
                        var opLog = new OpLogInfo
                        {
                            OpLogId = MySqlHelperUtil.GetInt64(reader, "OpLogId"),
                            OpId = opId,
                            OpType = (byte)opType,
                            OpDesc = MySqlHelperUtil.GetString(reader, "OpDesc"),
                            CreateTime = MySqlHelperUtil.GetDateTime(reader, "CreateTime", ConstInfo.MySqlMaxDate)
                        };
                        opLogs.Add(opLog);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            return opLogs;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public OpLogInfo DataRowToModel(DataRow row)
        {
            // A null row does not produce null. It yields a new OpLogInfo whose fields keep their
            // defaults, so the result cannot be used to detect a missing row.
            var model = new OpLogInfo();
            if (row != null)
            {
                model.OpLogId = MySqlHelperUtil.GetInt64(row, "OpLogId");
                model.OpId = MySqlHelperUtil.GetInt64(row, "OpId");
                model.OpType = MySqlHelperUtil.GetByte(row, "OpType");
                model.OpDesc = MySqlHelperUtil.GetString(row, "OpDesc");
                model.CreateTime = MySqlHelperUtil.GetDateTime(row, "CreateTime", ConstInfo.MySqlMaxDate);
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select OpLogId,OpId,OpType,OpDesc,CreateTime ");
            strSql.Append(" FROM oplog ");

            // When strWhere is not blank, it is appended verbatim as SQL after "where". It must
            // not be null, because Trim is called on it. An empty or whitespace-only string
            // returns every row.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
        #endregion
    }
}
