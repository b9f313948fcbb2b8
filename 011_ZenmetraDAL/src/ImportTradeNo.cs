/*
 * Keeps the ImportTradeNo table of DlyNo, DlyForm and IsEnable rows. Add inserts one row and
 * returns its id, and Get loads every row as a DlyNoModel. The two Remove overloads delete either
 * by DlyForm alone or by DlyNo and DlyForm together. Each method catches its own exceptions, logs
 * them and returns a fallback (false, the list read so far, or -1), so a database error reaches
 * callers only through that value. None of these statements take the DbAccess write lock.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.DAL
{
    public class ImportTradeNo
    {
        static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 划掉导入订单
        /// </summary>
        /// <param name="dlyForm"></param>
        public bool Remove(string dlyForm)
        {
            // Deletes every row with this DlyForm, whatever its DlyNo.
            string sql = "DELETE FROM `ImportTradeNo` WHERE DlyForm = @DlyForm  ";
            MySqlParameter[] parameters = new MySqlParameter[]
                {
                     new MySqlParameter("@DlyForm", MySqlDbType.VarChar, 100)
                };
            try
            {
               parameters[0].Value = dlyForm;
               // True only when at least one row was deleted, so both "nothing matched" and an
               // error give false.
               return   MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters) > 0;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("清理RemoveForDlyForm错误{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 划掉导入订单
        /// </summary>
        /// <param name="dlyNo"></param>
        /// <param name="dlyForm"></param>
        public bool Remove(string dlyNo,string dlyForm)
        {
            // A row is deleted only when both DlyNo and DlyForm match.
            string sql = "DELETE FROM `ImportTradeNo` WHERE DlyNo = @DlyNo and  DlyForm=@DlyForm";
            MySqlParameter[] parameters = new MySqlParameter[]
                {
                     new MySqlParameter("@DlyNo", MySqlDbType.VarChar, 100),
                      new MySqlParameter("@DlyForm", MySqlDbType.VarChar, 100)
                     
                };
            try
            {
               parameters[0].Value = dlyNo;
               parameters[1].Value = dlyForm;
               return   MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters) > 0;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("清理ImportTradeNo错误{0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 读取单号列表
        /// </summary>
        /// <returns></returns>
        public List<DlyNoModel> Get()
        {
            // SELECT * is read by column name below, so only DlyForm, DlyNo and IsEnable are used.
            string sql = "SELECT * FROM ImportTradeNo";
            List<DlyNoModel> list = new List<DlyNoModel>();
            try
            {
                using (MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql))
                {
                    while (rdr.Read())
                    {
                        DlyNoModel dlyNoModel = new DlyNoModel();
                        dlyNoModel.DlyForm = rdr["DlyForm"].ToString();
                        dlyNoModel.DlyNo = rdr["DlyNo"].ToString();
                        // A NULL IsEnable makes Convert.ToBoolean throw, which ends the loop and
                        // goes to the catch.
                        dlyNoModel.IsEnable = Convert.ToBoolean(rdr["IsEnable"]);
                        // ComplateColor is not read from the table, and every loaded row gets
                        // "Black".
                        dlyNoModel.ComplateColor = "Black";
                        list.Add(dlyNoModel);
                    }
                    rdr.Close();
                }
            }
            catch (Exception ex)
            {
                // After an error the method still returns the rows read before the failure,
                // possibly none.
                Logger.Error(ex.Message);
            }
            return list;
        }

        public int Add(DlyNoModel model)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" insert into `ImportTradeNo` (IsEnable,DlyNo,DlyForm) values(@IsEnable,@DlyNo,@DlyForm)");
            MySqlParameter[] parameters = new MySqlParameter[]
                {
                     new MySqlParameter("@IsEnable", MySqlDbType.Bit),
                     new MySqlParameter("@DlyNo", MySqlDbType.VarChar, 100),
                     new MySqlParameter("@DlyForm", MySqlDbType.VarChar, 100)
                };

            try
            {
                parameters[0].Value = model.IsEnable;
                parameters[1].Value = model.DlyNo;
                parameters[2].Value = model.DlyForm;
                sql.Append(";");
                // Same batch as in the rank insert: limit 1 keeps LAST_INSERT_ID() to a single
                // row, and ExecuteScalar returns this insert's id.
                sql.Append(" SELECT LAST_INSERT_ID() FROM `ImportTradeNo` limit 1;");

                object obj= MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString(), parameters);
                return Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // -1 reports any failure, in the insert or in the conversion, and only the message
                // is logged.
                return -1;
            }
        }
    }
}
