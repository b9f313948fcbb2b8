/*
 * Reads and writes rows of the MySQL `Rules` table, where each rule ties a province, city and area
 * to a form name with a priority, a NoSendAdd value and a DeleteStatus flag (0 live, 1 marked
 * deleted). Every method builds its SQL with parameters, runs it through MySqlHelperUtil on
 * DbAccess.BelrariaConnString or on a caller's MySqlTransaction, maps rows into RulesInfo, and
 * logs any exception instead of throwing it. Failure is signalled by the return value: null, -1,
 * false or an empty table, depending on the method. Writes on the shared connection string run
 * inside the block returned by DbAccess.GetMySqlWriteLock_MainDB(), while the transaction
 * overloads leave locking and commit to the caller. Reset shows the intended call order for
 * restoring rules: DelteByMDName marks every row deleted, then UpdateStatus(formName) revives the
 * rules of each form to keep.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenmetra.Utility;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
using System.Data;
using log4net;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Holds no instance state, so one instance can be shared or created per call; the only field
    /// is the static logger.
    /// </summary>
    public class Rules
    {
        /// <summary>
        /// Logger is named after the declaring type, so every caught exception below is written
        /// under this class's name.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 获取数据源
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTable()
        {
            // Only live rows (DeleteStatus 0) are returned, with every column as stored, for
            // binding grids or exporting.
            string strSql = "select * from `Rules` where `DeleteStatus` = 0";
            List<RulesInfo> modelList = new List<RulesInfo>();
            try
            {
                // On failure the caller receives an empty DataTable rather than null, so it can
                // always bind or iterate the result.
                return MySqlHelperUtil.ExecuteDataTable(DbAccess.BelrariaConnString, CommandType.Text, strSql);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return new DataTable();
            }
        }

        /// <summary>
        /// 获取规则列表
        /// </summary>
        /// <returns></returns>
        public List<RulesInfo> GetList()
        {
            // Rows come out grouped by province, city and area, and within one area by ID.
            string strSql = "select * from `Rules` where `DeleteStatus` = 0 order by ProvinceName, CityName, AreaName, ID Asc, Priority Asc";
            RulesInfo model = null;
            List<RulesInfo> modelList = new List<RulesInfo>();
            try
            {
                // The reader is disposed by the using block even if mapping a row throws partway
                // through.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {

                    // One RulesInfo is built per row; an empty table gives an empty list, not
                    // null.
                    while (reader.Read())
                    {
                        model = new RulesInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.ProvinceName = MySqlHelperUtil.GetString(reader, "ProvinceName");
                        model.CityName = MySqlHelperUtil.GetString(reader, "CityName");
                        model.AreaName = MySqlHelperUtil.GetString(reader, "AreaName");
                        model.Priority = MySqlHelperUtil.GetInt(reader, "Priority");
                        model.FormName = MySqlHelperUtil.GetString(reader, "FormName");
                        model.NoSendAdd = MySqlHelperUtil.GetString(reader, "NoSendAdd");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(reader, "DeleteStatus");
                        modelList.Add(model);
                    }
                    // The list is returned from inside the using block, so the reader is closed
                    // both here and on dispose before control leaves.
                    reader.Close();
                    return modelList;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // Reached only after an exception, so null means a database error while an empty list
            // means no live rules.
            return null;
        }

        /// <summary>
        /// 查询省市对应的规则（按照等级排序）
        /// </summary>
        /// <returns></returns>
        public List<RulesInfo> GetList(string province,string city,string area)
        {
            // Exact match on all three names and live rules only. Rows come out highest Priority
            // first, the order in which the form matching tries them.
            string strSql = "select * from `Rules` where `ProvinceName` = @ProvinceName and `CityName` = @CityName and `AreaName` = @AreaName and `DeleteStatus` = 0 order by Priority desc";
            RulesInfo model = null;
            List<RulesInfo> modelList = new List<RulesInfo>();
            // Parameter names match the @ placeholders in the query; values are bound by name, so
            // the array order only has to match the assignments below.
            MySqlParameter[] arrParameters ={
                                   new MySqlParameter("ProvinceName",MySqlDbType.String,0),  
                                           new MySqlParameter("CityName",MySqlDbType.String,0), 
                                           new MySqlParameter("AreaName",MySqlDbType.String,0) 
                                       };
            arrParameters[0].Value = province;
            arrParameters[1].Value = city;
            arrParameters[2].Value = area;
            try
            {
                // Each row copies all eight columns, so the returned rules can be passed straight
                // to Update without losing fields.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, arrParameters))
                {

                    while (reader.Read())
                    {
                        model = new RulesInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.ProvinceName = MySqlHelperUtil.GetString(reader, "ProvinceName");
                        model.CityName = MySqlHelperUtil.GetString(reader, "CityName");
                        model.AreaName = MySqlHelperUtil.GetString(reader, "AreaName");
                        model.Priority = MySqlHelperUtil.GetInt(reader, "Priority");
                        model.FormName = MySqlHelperUtil.GetString(reader, "FormName");
                        model.NoSendAdd = MySqlHelperUtil.GetString(reader, "NoSendAdd");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(reader, "DeleteStatus");
                        modelList.Add(model);
                    }
                    reader.Close();
                    return modelList;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // As in the unfiltered list, null signals an error and an empty list means no live
            // rule exists for that area.
            return null;
        }

        /// <summary>
        /// 根据省，市，区，表单名查询规则
        /// </summary>
        /// <returns></returns>
        public RulesInfo GetBy(string provinceName, string cityName, string areaName, string formName)
        {
            // No DeleteStatus filter, so rules marked deleted are found too; with no ORDER BY, if
            // several rows share these four names the server decides which comes first.
            string strSql = "Select * FROM `Rules` WHERE `ProvinceName` = @ProvinceName and `CityName` = @CityName and `AreaName` = @AreaName and `FormName` = @FormName ";
            RulesInfo model = null;

            MySqlParameter[] arrParameters ={
                                   new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                   new MySqlParameter("CityName",MySqlDbType.String,0),
                                   new MySqlParameter("AreaName",MySqlDbType.String,0),
                                   new MySqlParameter("FormName",MySqlDbType.String,0)
                                       };
            arrParameters[0].Value = provinceName;
            arrParameters[1].Value = cityName;
            arrParameters[2].Value = areaName;
            arrParameters[3].Value = formName;
            try
            {

                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, arrParameters))
                {
                    // Only the first matching row is read; any further rows are discarded when the
                    // reader closes.
                    if (reader.Read())
                    {
                        model = new RulesInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.ProvinceName = MySqlHelperUtil.GetString(reader, "ProvinceName");
                        model.CityName = MySqlHelperUtil.GetString(reader, "CityName");
                        model.AreaName = MySqlHelperUtil.GetString(reader, "AreaName");
                        model.Priority = MySqlHelperUtil.GetInt(reader, "Priority");
                        model.FormName = MySqlHelperUtil.GetString(reader, "FormName");
                        model.NoSendAdd = MySqlHelperUtil.GetString(reader, "NoSendAdd");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(reader, "DeleteStatus");
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // Null both when no row matches and when the query failed, so callers cannot tell the
            // two apart from the result.
            return model;
        }

        /// <summary>
        /// 查询规则通过事物
        /// </summary>
        /// <param name="provinceName"></param>
        /// <param name="cityName"></param>
        /// <param name="areaName"></param>
        /// <param name="formName"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public RulesInfo GetBy(string provinceName, string cityName, string areaName, string formName, MySqlTransaction trans)
        {
            // Same lookup as the four-argument GetBy, including rows with DeleteStatus 1.
            string strSql = "Select * FROM `Rules` WHERE `ProvinceName` = @ProvinceName and `CityName` = @CityName and `AreaName` = @AreaName and `FormName` = @FormName ";
            RulesInfo model = null;

            MySqlParameter[] arrParameters ={
                                   new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                   new MySqlParameter("CityName",MySqlDbType.String,0),
                                   new MySqlParameter("AreaName",MySqlDbType.String,0),
                                   new MySqlParameter("FormName",MySqlDbType.String,0)
                                       };
            arrParameters[0].Value = provinceName;
            arrParameters[1].Value = cityName;
            arrParameters[2].Value = areaName;
            arrParameters[3].Value = formName;
            try
            {

                // Running on the transaction's connection lets this read see rows the same
                // transaction has inserted or changed but not yet committed.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(trans, CommandType.Text, strSql, arrParameters))
                {
                    if (reader.Read())
                    {
                        model = new RulesInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.ProvinceName = MySqlHelperUtil.GetString(reader, "ProvinceName");
                        model.CityName = MySqlHelperUtil.GetString(reader, "CityName");
                        model.AreaName = MySqlHelperUtil.GetString(reader, "AreaName");
                        model.Priority = MySqlHelperUtil.GetInt(reader, "Priority");
                        model.FormName = MySqlHelperUtil.GetString(reader, "FormName");
                        model.NoSendAdd = MySqlHelperUtil.GetString(reader, "NoSendAdd");
                        model.DeleteStatus = MySqlHelperUtil.GetInt(reader, "DeleteStatus");
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // The transaction is not touched here; committing or rolling back stays with the
            // caller even when the read fails.
            return model;
        }
        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <param name="rulesID"></param>
        /// <returns></returns>
        public bool Exsist(RulesInfo model, out int rulesID)
        {
            // Callers should read rulesID only when the method returns true, since it stays -1
            // otherwise.
            rulesID = -1;//-1表示规则不存在，其他数字表示rulesID
            // Checks all four names and ignores DeleteStatus, so a rule marked deleted still
            // counts as existing and its ID is returned.
            string sqlBlock = "Select ID from Rules where `ProvinceName` = @ProvinceName and `CityName` = @CityName and `AreaName` = @AreaName and `FormName` = @FormName ";

            MySqlParameter[] arrParameters ={
                                   new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                   new MySqlParameter("CityName",MySqlDbType.String,0),
                                   new MySqlParameter("AreaName",MySqlDbType.String,0),
                                   new MySqlParameter("FormName",MySqlDbType.String,0)
                                       };
            arrParameters[0].Value = model.ProvinceName;
            arrParameters[1].Value = model.CityName;
            arrParameters[2].Value = model.AreaName;
            arrParameters[3].Value = model.FormName;

            try
            {
                // ExecuteScalar yields the first column of the first row, so with several matching
                // rows only the first ID is reported.
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sqlBlock, arrParameters);
                // No matching row gives null; for example a model with no stored row for its form
                // returns false with rulesID -1.
                if (obj == null || string.IsNullOrEmpty(obj.ToString()))
                {
                    return false;
                }
                else if(obj != DBNull.Value)
                {
                    rulesID = Convert.ToInt32(obj);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // After an exception the method reports true with rulesID -1, so callers using rulesID
            // must check it is not -1.
            return true;
        }
        /// <summary>
        /// 根据省市查询默认规则
        /// </summary>
        /// <param name="model"></param>
        /// <param name="existingRule"></param>
        /// <returns></returns>
        public bool Exsist(RulesInfo model, out RulesInfo existingRule)
        {
            existingRule = null;
            // Ignores the form name and picks the live rule with the lowest ID in the area, which
            // serves as that area's default rule.
            string strSql = "Select * from Rules where `ProvinceName` = @ProvinceName and `CityName` = @CityName and `AreaName` = @AreaName and `DeleteStatus` = 0 order by ID ASC Limit 1";
            MySqlParameter[] arrParameters ={
                                   new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                           new MySqlParameter("CityName",MySqlDbType.String,0),
                                           new MySqlParameter("AreaName",MySqlDbType.String,0)
                                       };
            arrParameters[0].Value = model.ProvinceName;
            arrParameters[1].Value = model.CityName;
            arrParameters[2].Value = model.AreaName;
            try
            {
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, arrParameters))
                {
                    if (reader.Read())
                    {
                        // Location names are copied from the argument rather than the row, and
                        // Priority is not read, so it keeps RulesInfo's default value.
                        existingRule = new RulesInfo();
                        existingRule.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        existingRule.ProvinceName = model.ProvinceName;
                        existingRule.CityName = model.CityName;
                        existingRule.AreaName = model.AreaName;
                        existingRule.FormName = MySqlHelperUtil.GetString(reader, "FormName");
                        existingRule.NoSendAdd = MySqlHelperUtil.GetString(reader, "NoSendAdd");
                        // DeleteStatus is set directly to 0 because the query only returns live
                        // rows.
                        existingRule.DeleteStatus = 0;
                        // Returning from inside the using block still disposes the reader.
                        return true;
                    }
                    reader.Close();
                    return false;
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // On failure this returns true with existingRule still null, so callers must null-check
            // existingRule rather than trust the result.
            return true;
        }
        /// <summary>
        /// 根据参数插入规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Insert(RulesInfo model)
        {
            // The seven parameters follow the column order of the insert statement, and the
            // assignments below use a running index in that same order.
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                           new MySqlParameter("CityName",MySqlDbType.String,0),
                                           new MySqlParameter("AreaName",MySqlDbType.String,0),
                                           new MySqlParameter("FormName",MySqlDbType.String,0),
                                           new MySqlParameter("Priority",MySqlDbType.Int64),
                                           new MySqlParameter("NoSendAdd",MySqlDbType.String,0),
                                           new MySqlParameter("DeleteStatus",MySqlDbType.Int64)
                                       };
            int i = 0;
            arrParameters[i++].Value = model.ProvinceName;
            arrParameters[i++].Value = model.CityName;
            arrParameters[i++].Value = model.AreaName;
            arrParameters[i++].Value = model.FormName;
            arrParameters[i++].Value = model.Priority;
            arrParameters[i++].Value = model.NoSendAdd;
            arrParameters[i++].Value = model.DeleteStatus;
            try
            {
                StringBuilder str = new StringBuilder();
                // The insert and the LAST_INSERT_ID select run as one command on one connection,
                // which is what makes LAST_INSERT_ID refer to this insert.
                str.Append("Insert Into `Rules` (`ProvinceName`,`CityName`,`AreaName`,`FormName`,`Priority`,`NoSendAdd`,`DeleteStatus`) Values(?,?,?,?,?,?,?)");
                str.Append(";");
                // LAST_INSERT_ID() selected from the table would give one row per table row; LIMIT
                // 1 cuts it to a single row, whose value ExecuteScalar returns.
                str.Append("SELECT LAST_INSERT_ID() FROM `Rules` limit 1;");
                // The write lock is held until the scalar result is converted, covering both the
                // insert and reading the new ID.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object result = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, str.ToString(), arrParameters);
                    // The new auto-increment ID is returned as int, for example 57 after the 57th
                    // row is added to a fresh table.
                    return Convert.ToInt32(result);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // Reached only after an exception; -1 can never be a real ID, so callers test for it.
            return -1;
        }

        /// <summary>
        /// Inserts within the caller's transaction and takes no write lock; the new ID is not read
        /// back, only whether a row was written.
        /// </summary>
        public bool Insert(RulesInfo model, MySqlTransaction trans)
        {
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                           new MySqlParameter("CityName",MySqlDbType.String,0),
                                           new MySqlParameter("AreaName",MySqlDbType.String,0),
                                           new MySqlParameter("FormName",MySqlDbType.String,0),
                                           new MySqlParameter("Priority",MySqlDbType.Int64),
                                           new MySqlParameter("NoSendAdd",MySqlDbType.String,0),
                                           new MySqlParameter("DeleteStatus",MySqlDbType.Int64)
                                       };
            int i = 0;
            arrParameters[i++].Value = model.ProvinceName;
            arrParameters[i++].Value = model.CityName;
            arrParameters[i++].Value = model.AreaName;
            arrParameters[i++].Value = model.FormName;
            arrParameters[i++].Value = model.Priority;
            arrParameters[i++].Value = model.NoSendAdd;
            arrParameters[i++].Value = model.DeleteStatus;
            try
            {
                string sql = "Insert Into `Rules` (`ProvinceName`,`CityName`,`AreaName`,`FormName`,`Priority`,`NoSendAdd`,`DeleteStatus`) Values(?,?,?,?,?,?,?)";
                int result = MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql, arrParameters);
                // True when at least one row was affected; the row becomes permanent only when the
                // caller commits.
                return (result > 0);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // The transaction is left as is, so the caller must roll it back when this returns
                // false.
                return false;
            }
        }
        /// <summary>
        /// 更新规则
        /// </summary>
        /// <param name="model"></param>
        /// <param name="myTrans"></param>
        /// <returns></returns>
        public int Update(RulesInfo model, MySqlTransaction myTrans)
        {
            // Every column is overwritten from the model, so the model should be complete, for
            // example read first through GetBy, and carry the ID of the row to change.
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                           new MySqlParameter("CityName",MySqlDbType.String,0),
                                           new MySqlParameter("AreaName",MySqlDbType.String,0),
                                           new MySqlParameter("FormName",MySqlDbType.String,0),
                                           new MySqlParameter("Priority",MySqlDbType.Int64),
                                           new MySqlParameter("NoSendAdd",MySqlDbType.String,0),
                                           new MySqlParameter("DeleteStatus",MySqlDbType.Int64),
                                           new MySqlParameter("ID",MySqlDbType.Int64)
                                       };
            int i = 0;
            arrParameters[i++].Value = model.ProvinceName;
            arrParameters[i++].Value = model.CityName;
            arrParameters[i++].Value = model.AreaName;
            arrParameters[i++].Value = model.FormName;
            arrParameters[i++].Value = model.Priority;
            arrParameters[i++].Value = model.NoSendAdd;
            arrParameters[i++].Value = model.DeleteStatus;
            arrParameters[i++].Value = model.ID;
            try
            {
                string sql = "UPDATE `Rules` SET `ProvinceName` = @ProvinceName, `CityName` = @CityName, `AreaName` = @AreaName, `FormName` = @FormName, `Priority` = @Priority, `NoSendAdd` = @NoSendAdd ,`DeleteStatus` = @DeleteStatus WHERE `ID` = @ID";
                // Returns the number of rows matched by ID, normally 1, or 0 when no row has that
                // ID; no write lock is taken because the caller owns the transaction.
                return MySqlHelperUtil.ExecuteNonQuery(myTrans, CommandType.Text, sql, arrParameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // -1 marks an exception, which keeps it apart from 0 rows changed.
            return -1;
        }

        /// <summary>
        /// Same full-row update as the transaction overload, but committed immediately on the
        /// shared connection string under the write lock.
        /// </summary>
        public int Update(RulesInfo model)
        {
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                                           new MySqlParameter("CityName",MySqlDbType.String,0),
                                           new MySqlParameter("AreaName",MySqlDbType.String,0),
                                           new MySqlParameter("FormName",MySqlDbType.String,0),
                                           new MySqlParameter("Priority",MySqlDbType.Int64),
                                           new MySqlParameter("NoSendAdd",MySqlDbType.String,0),
                                           new MySqlParameter("DeleteStatus",MySqlDbType.Int64),
                                           new MySqlParameter("ID",MySqlDbType.Int64)
                                       };
            int i = 0;
            arrParameters[i++].Value = model.ProvinceName;
            arrParameters[i++].Value = model.CityName;
            arrParameters[i++].Value = model.AreaName;
            arrParameters[i++].Value = model.FormName;
            arrParameters[i++].Value = model.Priority;
            arrParameters[i++].Value = model.NoSendAdd;
            arrParameters[i++].Value = model.DeleteStatus;
            arrParameters[i++].Value = model.ID;
            try
            {
                string sql = "UPDATE `Rules` SET `ProvinceName` = @ProvinceName, `CityName` = @CityName, `AreaName` = @AreaName, `FormName` = @FormName, `Priority` = @Priority, `NoSendAdd` = @NoSendAdd ,`DeleteStatus` = @DeleteStatus WHERE `ID` = @ID";
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // A result of 0 means no row with model.ID exists, while -1 means the update failed.
            return -1;
        }

        /// <summary>
        /// 修改规则状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int UpdateStatus(RulesInfo model)
        {
            // Only DeleteStatus and ID are read from the model, so other fields may be left empty
            // when toggling a rule.
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("DeleteStatus",MySqlDbType.Int64),
                                           new MySqlParameter("ID",MySqlDbType.Int64)
                                       };
            int i = 0;
            arrParameters[i++].Value = model.DeleteStatus;
            arrParameters[i++].Value = model.ID;
            try
            {
                // Setting DeleteStatus to 1 hides the rule from the live queries and 0 brings it
                // back; the row itself is kept.
                string sql = "UPDATE `Rules` SET `DeleteStatus` = @DeleteStatus  WHERE `ID` = @ID";
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            return -1;
        }

        /// <summary>
        /// 修改规则状态
        /// </summary>
        /// <param name="mdName"></param>
        /// <returns></returns>
        public int UpdateStatus(string mdName)
        {
            // Named for a form, but the parameter holds the FormName value matched against the
            // `FormName` column.
            MySqlParameter[] arrParameters ={
                                           new MySqlParameter("FormName",MySqlDbType.String,0)
                                       };
            int i = 0;
            arrParameters[i++].Value = mdName;
            try
            {
                // Revives every rule of the given form, whatever its area, by setting DeleteStatus
                // back to 0.
                string sql = "UPDATE `Rules` SET `DeleteStatus` = 0  WHERE `FormName` = @FormName";
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Returns how many rows were revived, 0 when the form has no rules.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            return -1;
        }
        /// <summary>
        /// 根据ID删除规则
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Delete(int id)
        {
            // Unlike the status updates, this removes the row for good.
            MySqlParameter[] arrParameters = null;
            arrParameters = new MySqlParameter[]{
                new MySqlParameter("ID",MySqlDbType.Int64)
            };
            string sql = "Delete From `Rules` WHERE `ID` = @ID";
            arrParameters[0].Value = id;
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int result = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                    // False both when no row has that ID and when the delete failed.
                    return (result > 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 批量删除规则 分页删除
        /// </summary>
        /// <param name="ruleList"></param>
        /// <returns></returns>
        public bool Delete(List<RulesInfo> ruleList)
        {
            try
            {
                // Deletes run in batches of 100, each in its own transaction; for 250 rules the
                // batches hold 100, 100 and 250 - 200 = 50 rules.
                int iPageSize = 100;
                // An empty list skips the loop and returns true without touching the database.
                for (int i = 0; i < ruleList.Count; i += iPageSize)
                {
                    List<RulesInfo> tempRuleList = new List<RulesInfo>();
                    int iSize = iPageSize;
                    // The last batch is shortened so GetRange does not read past the end of the
                    // list.
                    if ((i + iPageSize) > ruleList.Count)
                    {
                        iSize = ruleList.Count - i;
                    }
                    tempRuleList = ruleList.GetRange(i, iSize);
                    // The write lock and a fresh connection are taken per batch, so other writers
                    // can run between batches.
                    using (DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                        {
                            conn.Open();
                            MySqlTransaction trans = conn.BeginTransaction();
                            foreach (RulesInfo model in tempRuleList)
                            {
                                // The ID is an int, so it is formatted as a number into the
                                // statement.
                                string sql = "Delete From `Rules` WHERE `ID`=" + model.ID;
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            }
                            // Each batch is committed before the next starts, so if a later batch
                            // fails the earlier ones stay deleted and the method returns false.
                            trans.Commit();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Marks rules deleted instead of removing them; deleteBank 0 limits this to one form, any
        /// other value marks every row in the table.
        /// </summary>
        public int DelteByMDName(string mdName, int deleteBank)
        {
            MySqlParameter[] arrParameters = null;
            string sql = null;
            if (deleteBank == 0)
            {
                arrParameters = new MySqlParameter[]{
                    new MySqlParameter("FormName",MySqlDbType.String,0)
                };
                arrParameters[0].Value = mdName;
                // Only rows whose FormName equals mdName are marked; other forms keep their
                // status.
                sql = "Update `Rules` Set `DeleteStatus` = 1 WHERE `FormName` = @FormName";
            }
            else
            {
                arrParameters = new MySqlParameter[]{
                    new MySqlParameter("DeleteStatus",MySqlDbType.Int64)
                };
                arrParameters[0].Value = 1;
                // No WHERE clause here, so every rule of every form and area is set to
                // DeleteStatus 1; mdName is ignored on this branch.
                sql = "Update `Rules` Set `DeleteStatus` = @DeleteStatus ";
            }
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Returns the number of rows changed, which can be 0, or -1 after an
                    // exception.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 重置规则状态：全部标记删除后恢复指定表单的规则
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public int Reset(List<UserDlyFormsInfo> modelList)
        {
            // Two steps are needed because no single statement marks all rows deleted except those
            // of the listed forms.
            int result = -1;

            // First every rule is marked deleted through the non-zero deleteBank branch, which
            // ignores the null name.
            result = DelteByMDName(null, 1);
            if (result == -1) return -1;

            // Each listed form then has its rules revived; a form appearing twice is simply
            // revived twice.
            foreach (UserDlyFormsInfo info in modelList)
            {
                result = UpdateStatus(info.FormName);
                // Stopping on -1 leaves the rules marked deleted so far in that state, since the
                // steps do not share a transaction.
                if (result == -1) return -1;
            }

            // Returns the revive count of the last form, or the count from the mark-all step if
            // modelList is empty, in which case every rule stays marked deleted.
            return result;
        }

        /// <summary>
        /// 按照省市删除规则
        /// </summary>
        /// <param name="province"></param>
        /// <param name="city"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        public int Delete(string province, string city, string area)
        {
            // The scope narrows with each non-empty argument: province only, then province and
            // city, then all three.
            MySqlParameter[] arrParameters = null;
            string sql = null;
            // An empty city deletes the whole province even if an area is given, since area is
            // only checked once city is set.
            if (string.IsNullOrEmpty(city))
            {
                arrParameters = new MySqlParameter[]{
                    new MySqlParameter("ProvinceName",MySqlDbType.String,0)
                };
                arrParameters[0].Value = province;
                // Removes every rule in the province, for example all cities and areas under one
                // province name.
                sql = "Delete From `Rules` WHERE `ProvinceName` = @ProvinceName ";
            }
            else if (string.IsNullOrEmpty(area))
            {
                arrParameters = new MySqlParameter[]{
                    new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                    new MySqlParameter("CityName",MySqlDbType.String,0)
                };
                arrParameters[0].Value = province;
                arrParameters[1].Value = city;
                sql = "Delete From `Rules` WHERE `ProvinceName` = @ProvinceName AND `CityName` = @CityName ";
            }
            else
            {
                arrParameters = new MySqlParameter[]{
                    new MySqlParameter("ProvinceName",MySqlDbType.String,0),
                    new MySqlParameter("CityName",MySqlDbType.String,0),
                    new MySqlParameter("AreaName",MySqlDbType.String,0)
                };
                arrParameters[0].Value = province;
                arrParameters[1].Value = city;
                arrParameters[2].Value = area;
                // With all three set, only the rules for that one area are removed, whatever their
                // form.
                sql = "Delete From `Rules` WHERE `ProvinceName` = @ProvinceName AND `CityName` = @CityName AND `AreaName`= @AreaName";
            }
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // These are hard deletes, so the rows are gone rather than marked; returns the
                    // number removed or -1 after an exception.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, arrParameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return -1;
            }
        }

    }
}
