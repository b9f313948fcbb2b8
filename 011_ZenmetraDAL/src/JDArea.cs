/*
 * Reads and writes rows of the MySQL `JDAreas` table and maps each row to a JDAreasInfo with
 * AreaId, AreaName, Level, ParentId and Status. Every method runs its command through
 * MySqlHelperUtil on the BelrariaConnString connection string and passes values as parameters
 * instead of splicing them into SQL. The two reader lookups build at most one model from the first
 * row and return null both when nothing matches and when an error is logged. The lookup by name
 * instead logs and rethrows. The two writes return true only when the database reports at least
 * one affected row.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;//下载驱动后会自动添加这个命名空间的
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Keeps no instance state apart from the shared static logger, and each method runs a
    /// self-contained query.
    /// </summary>
    public class JDArea
    {
        /// <summary>
        /// 日志处理类
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region  实体方法
        /// <summary>
        /// Looks up one area by its AreaId and maps only the first returned row, so the caller gets
        /// null for an unknown id and also for a failed query or conversion.
        /// </summary>
        public JDAreasInfo Get(int arerid)
        {
            try
            {
            string strSql = " select * from `JDAreas` where areaid = @areaid";

            MySqlParameter parameterid = new MySqlParameter("@areaid", MySqlDbType.Int32);
            parameterid.Value = arerid;

            MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameterid);
            JDAreasInfo model = null;
            // Read returns false when no row matched, which leaves model null. Convert.ToInt32 on
            // a DBNull column throws, and that also ends in the catch and returns null.
            if (rdr.Read())
            {
                model = new JDAreasInfo();
                model.AreaId = Convert.ToInt32(rdr["AreaId"]);
                model.AreaName = rdr["AreaName"].ToString();
                model.Level = Convert.ToInt32(rdr["Level"]);
                model.ParentId = Convert.ToInt32(rdr["ParentId"]);
                model.Status = Convert.ToInt32(rdr["Status"]);
            }
            // The reader is closed once the single row has been copied out, because the model
            // holds plain values and no longer needs it.
            rdr.Close();
            return model;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Matches on the ParentId column, so the row returned is one whose ParentId equals the
        /// argument. For example, passing 5 yields the first area stored under parent 5, and when
        /// there are several such rows the database's row order decides which one.
        /// </summary>
        public JDAreasInfo GetParent(int parentId)
        {
             try
            {
            string strSql = " select * from `JDAreas` where ParentId = @ParentId";

            MySqlParameter parameterid = new MySqlParameter("@ParentId", MySqlDbType.Int32);
            parameterid.Value = parentId;

            MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameterid);
            JDAreasInfo model = null;
            if (rdr.Read())
            {
                model = new JDAreasInfo();
                model.AreaId = Convert.ToInt32(rdr["AreaId"]);
                model.AreaName = rdr["AreaName"].ToString();
                model.Level = Convert.ToInt32(rdr["Level"]);
                model.ParentId = Convert.ToInt32(rdr["ParentId"]);
                model.Status = Convert.ToInt32(rdr["Status"]);
            }
            rdr.Close();
            return model;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Overload by area name that returns only the areaid of the first match through
        /// ExecuteScalar. Unlike the other lookups it does not swallow failures: the exception is
        /// logged and then rethrown to the caller.
        /// </summary>
        public int Get(string areaName)
        {
            try
            {
                string strSql = " select  areaid  from `JDAreas` where AreaName = @AreaName";

                MySqlParameter parameterid = new MySqlParameter("@AreaName", MySqlDbType.String);
                parameterid.Value = areaName;

                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameterid);
                // If the scalar comes back as null, Convert.ToInt32 yields 0.
                return Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(JDAreasInfo model)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into `JDAreas`(`ParentId`,`Level`,`AreaName`,`Status`,`AreaId`)");
                strSql.Append(" values (@ParentId,@Level,@AreaName,@Status,@AreaId)");
                // AreaId is supplied by the caller and not generated here, so the model must
                // already carry the id to insert.
                MySqlParameter[] parameters = {
					      new MySqlParameter("@ParentId", MySqlDbType.Int32,0),
                          new MySqlParameter("@Level", MySqlDbType.Int32,0),
						    new MySqlParameter("@AreaName", MySqlDbType.String,0),
                          new MySqlParameter("@Status", MySqlDbType.Int32),
                          new MySqlParameter("@AreaId", MySqlDbType.Int32,0)
                                          };
                // Values are assigned by array position, so this sequence must stay in the same
                // order as the parameter array above: ParentId, Level, AreaName, Status, AreaId.
                int i = 0;
                parameters[i++].Value = model.ParentId;
                parameters[i++].Value = model.Level;
                parameters[i++].Value = model.AreaName;
                parameters[i++].Value = model.Status;
                parameters[i++].Value = model.AreaId;
                // True only when at least one row was inserted. Any exception is logged and turned
                // into false, so the caller cannot tell a failure from an insert that affected
                // nothing.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(JDAreasInfo model)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // AreaId only selects the row, and the other four columns are all overwritten with
                // the model's values, so a field left at its default in the model replaces the
                // stored value.
                strSql.Append("update `JDAreas` set ParentId=@ParentId,Level=@Level,AreaName=@AreaName,Status=@Status where AreaId=@AreaId");

                MySqlParameter[] parameters = {
					      new MySqlParameter("@ParentId", MySqlDbType.Int32,0),
                          new MySqlParameter("@Level", MySqlDbType.Int32,0),
						  new MySqlParameter("@AreaName", MySqlDbType.String,0),
                          new MySqlParameter("@Status", MySqlDbType.Int32),
                          new MySqlParameter("@AreaId", MySqlDbType.Int32,0)
                                       };
                int i = 0;
                parameters[i++].Value = model.ParentId;
                parameters[i++].Value = model.Level;
                parameters[i++].Value = model.AreaName;
                parameters[i++].Value = model.Status;
                parameters[i++].Value = model.AreaId;
                // Returns false when no row has that AreaId, as well as after a logged exception.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }
        #endregion  实体方法

    }
}
