/*
 * Stores and reads delivery-company rows in the DlyCorp MySQL table, mapping each row to a
 * DlyCorpInfo model. Add and Update copy the ten data fields from the model into positional
 * parameters, and Delete removes a row by CorpId. The three single-row lookups (by id, by name, by
 * TBCode) and GetAll read the same column list through a data reader. Every write runs inside the
 * main-database write lock from DbAccess, and Add also holds a process-wide lock. Read failures
 * are logged and rethrown, while Add, Update and Exists log the error and return a sentinel value
 * instead.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Zenmetra.Models;
using Zenmetra.Utility;
using DbUtil = Zenmetra.Utility.MySqlHelperUtil;
using Zenmetra.DAL;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Has no instance state, so any number of instances can be created; the only shared state is
    /// the two static fields.
    /// </summary>
    public class DlyCorp
    {
        /// <summary>
        /// The logger is named after this class, so every error logged here is filed under the
        /// DlyCorp logger.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so Add calls from every DlyCorp instance in the process queue on this one
        /// object.
        /// </summary>
        private static object _objLock = new object();
        /// <summary>
        /// 添加一条数据
        /// </summary>
        public int Add(DlyCorpInfo model)
        {
            // Returns the new CorpId, or -1 if anything in the insert or the id read throws.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into DlyCorp(");
            strSql.Append("`Name`,`Website`,`CheckUrl`,`IsReadOnly`,`TBCode`,`PPCode`,`IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo`)");//保存的字段
            strSql.Append(" values (");
            strSql.Append("@Name,@Website,@CheckUrl,@IsReadOnly,@TBCode,@PPCode,@IsRecommendedTB, @IsOnlineTB, @IsOfflineTB, @RegDlyNo");//保存的值
            strSql.Append(")");

            // Positional order matters: the Value assignments below walk this array with i++, so a
            // column added here must be added at the same index there.
            MySqlParameter[] parameters =  {
		    new MySqlParameter("@Name", MySqlDbType.String,0), 
		    new MySqlParameter("@Website", MySqlDbType.String,0), 
		    new MySqlParameter("@CheckUrl", MySqlDbType.String,0), 
		    new MySqlParameter("@IsReadOnly", MySqlDbType.Bit), 
		    new MySqlParameter("@TBCode", MySqlDbType.String,0), 
		    new MySqlParameter("@PPCode", MySqlDbType.String,0), 
		    new MySqlParameter("@IsRecommendedTB", MySqlDbType.Bit), 
		    new MySqlParameter("@IsOnlineTB", MySqlDbType.Bit), 
		    new MySqlParameter("@IsOfflineTB", MySqlDbType.Bit), 
		    new MySqlParameter("@RegDlyNo", MySqlDbType.String,0)};
            int i = 0;
            parameters[i++].Value = model.Name;
            parameters[i++].Value = model.Website;
            parameters[i++].Value = model.CheckUrl;
            parameters[i++].Value = model.IsReadOnly;
            parameters[i++].Value = model.TBCode;
            parameters[i++].Value = model.PPCode;
            parameters[i++].Value = model.IsRecommendedTB;
            parameters[i++].Value = model.IsOnlineTB;
            parameters[i++].Value = model.IsOfflineTB;
            parameters[i++].Value = model.RegDlyNo;

            // The insert and the id query are sent as one command so both run on the same
            // connection, which LAST_INSERT_ID needs to return the id generated by this insert.
            strSql.Append(";");
            strSql.Append("SELECT LAST_INSERT_ID() FROM `DlyCorp` limit 1;");
            // Holding this lock around the write lock means only one thread in this process
            // inserts at a time.
            lock (_objLock)
            {
                try
                {
                    object obj;
                    using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        obj= DbUtil.ExecuteScalar(DbAccess.BelrariaConnString,CommandType.Text,strSql.ToString(),parameters);
                    }

                    // The scalar comes back from LAST_INSERT_ID; Convert.ToInt32 turns it into the
                    // id, for example 42 for the 42nd generated key.
                    return Convert.ToInt32(obj);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    // -1 cannot be a real auto-increment id, so callers can test for it to detect
                    // failure.
                    return -1;
                }
            }
        }
        
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(DlyCorpInfo model)
        {
            // Writes all ten data fields of the row whose CorpId equals model.CorpId; the model
            // must carry the id of an existing row.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update DlyCorp set ");
            strSql.Append("`Name`=@Name,");
            strSql.Append("`Website`=@Website,");
            strSql.Append("`CheckUrl`=@CheckUrl,");
            strSql.Append("`IsReadOnly`=@IsReadOnly,");
            strSql.Append("`TBCode`=@TBCode,");
            strSql.Append("`PPCode`=@PPCode,");
            strSql.Append("`IsRecommendedTB`=@IsRecommendedTB, `IsOnlineTB`=@IsOnlineTB, `IsOfflineTB`=@IsOfflineTB, `RegDlyNo`=@RegDlyNo");
            strSql.Append(" where CorpId=@CorpId ");
            // Same layout as in Add plus @CorpId at index 10, which must stay last to match the
            // final assignment.
            MySqlParameter[] parameters = {
		    new MySqlParameter("@Name", MySqlDbType.String,0), 
		    new MySqlParameter("@Website", MySqlDbType.String,0), 
		    new MySqlParameter("@CheckUrl", MySqlDbType.String,0), 
		    new MySqlParameter("@IsReadOnly", MySqlDbType.Bit), 
		    new MySqlParameter("@TBCode", MySqlDbType.String,0), 
		    new MySqlParameter("@PPCode", MySqlDbType.String,0), 
		    new MySqlParameter("@IsRecommendedTB", MySqlDbType.Bit), 
		    new MySqlParameter("@IsOnlineTB", MySqlDbType.Bit), 
		    new MySqlParameter("@IsOfflineTB", MySqlDbType.Bit), 
		    new MySqlParameter("@RegDlyNo", MySqlDbType.String,0),
            new MySqlParameter("@CorpId", MySqlDbType.Int32)};
            int i = 0;
            parameters[i++].Value = model.Name;
            parameters[i++].Value = model.Website;
            parameters[i++].Value = model.CheckUrl;
            parameters[i++].Value = model.IsReadOnly;
            parameters[i++].Value = model.TBCode;
            parameters[i++].Value = model.PPCode;
            parameters[i++].Value = model.IsRecommendedTB;
            parameters[i++].Value = model.IsOnlineTB;
            parameters[i++].Value = model.IsOfflineTB;
            parameters[i++].Value = model.RegDlyNo;
            parameters[i++].Value = model.CorpId;

            try
            {
                using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int rows = DbUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // True when at least one row was affected; a CorpId that matches no row gives
                    // false without an exception.
                    return (rows > 0);
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Has no try/catch, so database errors reach the caller; returns false when no row has the
        /// given CorpId.
        /// </summary>
        public bool Delete(int corpId)
        {
            var sql = new StringBuilder();
            sql.Append("delete from DlyCorp ");
            sql.Append(" where CorpId=@CorpId ");
            var pars = new[]{new  MySqlParameter("@CorpId", MySqlDbType.Int32)};
            pars[0].Value = corpId;
            // Taken like the other writes so this delete does not overlap them through the shared
            // write lock.
            using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = DbUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString(), pars);
                if (rows > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public DlyCorpInfo GetBy(int corpId)
        {
            // Returns null when no row has the given CorpId.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select `CorpId`,`Name`,`Website`,`CheckUrl`,`IsReadOnly`,`TBCode`,`PPCode`,`IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo` from DlyCorp ");
            strSql.Append(" WHERE CorpId=@CorpId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@CorpId", MySqlDbType.Int32)};
            parameters[0].Value = corpId;

            DlyCorpInfo model = null;
            try
            {
                using (MySqlDataReader dr = DbUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters))
                {
                    // CorpId is expected to match at most one row, so only the first row is read.
                    if (dr.Read())
                    {
                        #region
                        model = new DlyCorpInfo();
                        model.CorpId = DbUtil.GetInt(dr, "CorpId");
                        model.Name = DbUtil.GetString(dr, "Name");
                        model.Website = DbUtil.GetString(dr, "Website");
                        model.CheckUrl = DbUtil.GetString(dr, "CheckUrl");
                        // Convert.ToBoolean throws InvalidCastException on DBNull, so a NULL in
                        // any of the four bit columns makes this lookup throw.
                        model.IsReadOnly = Convert.ToBoolean(dr["IsReadOnly"]);
                        model.TBCode = DbUtil.GetString(dr, "TBCode");
                        model.PPCode = DbUtil.GetString(dr, "PPCode");
                        model.IsRecommendedTB = Convert.ToBoolean(dr["IsRecommendedTB"]);
                        model.IsOnlineTB = Convert.ToBoolean(dr["IsOnlineTB"]);
                        model.IsOfflineTB = Convert.ToBoolean(dr["IsOfflineTB"]);
                        model.RegDlyNo = DbUtil.GetString(dr, "RegDlyNo");
                        #endregion
                    }
                    // The reader is closed explicitly and again by the using block; the second
                    // close does no harm.
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // After logging, the exception still reaches the caller, so read failures are not
                // hidden the way write failures are.
                throw ex;
            }

            return model;
        }

        /// <summary>
        /// 检查快递公司名是否已存在
        /// </summary>
        /// <param name="name">公司名</param>
        public bool Exists(string name)
        {
            try
            {
                const string strSql = " select count(0) from  DlyCorp where name=@Name";
                MySqlParameter[] pars = { new MySqlParameter("@Name", MySqlDbType.String, 0) };
                pars[0].Value = name;
                int res = Convert.ToInt32(DbUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql, pars));
                return res > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// 根据快递公司名获取快递公司对象
        /// </summary>
        /// <param name="corpName">快递公司名</param>
        public DlyCorpInfo GetBy(string corpName)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select `CorpId`,`Name`,`Website`,`CheckUrl`,`IsReadOnly`,`TBCode`,`PPCode`,`IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo` from DlyCorp ");
            // Limit 1 returns a single row even when several rows share the name; which one is
            // left to the database.
            strSql.Append(" WHERE Name=@Name Limit 1");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Name", MySqlDbType.String,0)};
            parameters[0].Value = corpName;

            // Stays null when the name matches no row.
            DlyCorpInfo model = null;
            try
            {
                using (MySqlDataReader dr = DbUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters))
                {
                    if (dr.Read())
                    {
                        #region
                        model = new DlyCorpInfo();
                        model.CorpId = DbUtil.GetInt(dr, "CorpId");
                        model.Name = DbUtil.GetString(dr, "Name");
                        model.Website = DbUtil.GetString(dr, "Website");
                        model.CheckUrl = DbUtil.GetString(dr, "CheckUrl");
                        model.IsReadOnly = Convert.ToBoolean(dr["IsReadOnly"]);
                        model.TBCode = DbUtil.GetString(dr, "TBCode");
                        model.PPCode = DbUtil.GetString(dr, "PPCode");
                        model.IsRecommendedTB = Convert.ToBoolean(dr["IsRecommendedTB"]);
                        model.IsOnlineTB = Convert.ToBoolean(dr["IsOnlineTB"]);
                        model.IsOfflineTB = Convert.ToBoolean(dr["IsOfflineTB"]);
                        model.RegDlyNo = DbUtil.GetString(dr, "RegDlyNo");
                        #endregion
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }

        /// <summary>
        /// 通过淘宝发货接口代码获取快递公司名和快递公司对象
        /// </summary>
        public DlyCorpInfo GetByTBCode(string TBCode)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select `CorpId`,`Name`,`Website`,`CheckUrl`,`IsReadOnly`,`TBCode`,`PPCode`,`IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo` from DlyCorp ");
            strSql.Append(" WHERE TBCode=@TBCode Limit 1");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TBCode", MySqlDbType.String,20)};
            parameters[0].Value = TBCode;

            // Stays null when no row has the given TBCode.
            DlyCorpInfo model = null;
            try
            {
                using (MySqlDataReader dr = DbUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    if (dr.Read())
                    {
                        #region
                        model = new DlyCorpInfo();
                        model.CorpId = DbUtil.GetInt(dr, "CorpId");
                        model.Name = DbUtil.GetString(dr, "Name");
                        model.Website = DbUtil.GetString(dr, "Website");
                        model.CheckUrl = DbUtil.GetString(dr, "CheckUrl");
                        model.IsReadOnly = Convert.ToBoolean(dr["IsReadOnly"]);
                        model.TBCode = DbUtil.GetString(dr, "TBCode");
                        model.PPCode = DbUtil.GetString(dr, "PPCode");
                        model.IsRecommendedTB = Convert.ToBoolean(dr["IsRecommendedTB"]);
                        model.IsOnlineTB = Convert.ToBoolean(dr["IsOnlineTB"]);
                        model.IsOfflineTB = Convert.ToBoolean(dr["IsOfflineTB"]);
                        model.RegDlyNo = DbUtil.GetString(dr, "RegDlyNo");
                        #endregion
                    }

                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }

        /// <summary>
        /// 获取所有国内物流快递公司信息
        /// </summary>
        public List<DlyCorpInfo> GetAll()
        {
            List<DlyCorpInfo> list = new List<DlyCorpInfo>();
            string strSql = "SELECT `CorpId`,`Name`,`Website`,`CheckUrl`,`IsReadOnly`,`TBCode`,`PPCode`,`IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo`,`TbId` FROM DlyCorp";
            DlyCorpInfo model = null;
            try
            {
                // No parameters are passed because the query has no WHERE clause.
                using (MySqlDataReader dr = DbUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString()))
                {
                    while (dr.Read())
                    {
                        #region
                        model = new DlyCorpInfo();
                        model.CorpId = DbUtil.GetInt(dr, "CorpId");
                        model.Name = DbUtil.GetString(dr, "Name");
                        model.Website = DbUtil.GetString(dr, "Website");
                        model.CheckUrl = DbUtil.GetString(dr, "CheckUrl");
                        model.IsReadOnly = Convert.ToBoolean(dr["IsReadOnly"]);
                        model.TBCode = DbUtil.GetString(dr, "TBCode");
                        model.PPCode = DbUtil.GetString(dr, "PPCode");
                        model.IsRecommendedTB = Convert.ToBoolean(dr["IsRecommendedTB"]);
                        model.IsOnlineTB = Convert.ToBoolean(dr["IsOnlineTB"]);
                        model.IsOfflineTB = Convert.ToBoolean(dr["IsOfflineTB"]);
                        model.RegDlyNo = DbUtil.GetString(dr, "RegDlyNo");
                        // TbId is read with GetInt64, so it is a 64-bit value, unlike the 32-bit
                        // CorpId.
                        model.TbId = DbUtil.GetInt64(dr, "TbId");
                        list.Add(model);
                        #endregion
                    }

                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            // 修订排序规则,修复BUG7828-横杠开头的快递公司排在最前  begin
            list.Sort((a, b) => a.Name.CompareTo(b.Name));
            // 修订排序规则,修复BUG7828-横杠开头的快递公司排在最前  end
            return list;
        }
    }
}
