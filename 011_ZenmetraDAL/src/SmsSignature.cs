/*
 * Reads and writes rows of the SmsSignature table, where each row holds a signature's Content,
 * Review flag and ExtendNo, keyed by SignatureId. Each public method builds its own SQL, binds
 * MySqlParameter values where it takes scalar input, and runs it through MySqlHelperUtil on the
 * shared connection string, so no state carries over between calls. Lookups by id and by content
 * both hand the first result row to DataRowToModel to build a SmsSignatureInfo. The write methods
 * report success as an affected-row count above zero, except ClearAllRecords, which reports only
 * whether the statement ran without throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
namespace Zenmetra.DAL
{
    public class SmsSignature
    {
        /// <summary>
        /// Static log4net logger shared by every instance; only ClearAllRecords writes to it.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SmsSignature()
        {
        }

        /// <summary>
        /// 是否已存在该记录
        /// </summary>
        public bool Exists(string content)
        {
            // Counts rows whose Content equals the argument exactly, and leaves it to
            // MySqlHelperUtil.Exists to turn that count into a bool.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from SmsSignature");
            strSql.Append(" where Content=@Content");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Content", MySqlDbType.String,50)			};
            parameters[0].Value = content;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(SmsSignatureInfo model)
        {
            // Inserts the row and reads back the generated SignatureId in one batch, so the id
            // comes from the same connection that did the insert.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into SmsSignature(");
            strSql.Append("Content,Review,ExtendNo)");
            strSql.Append(" values (");
            strSql.Append("@Content,@Review,@ExtendNo)");
            // LAST_INSERT_ID is scoped to the connection, so running it in this same command
            // returns this insert's id rather than one from another session.
            strSql.Append(";select LAST_INSERT_ID()");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Content", MySqlDbType.String,50),
					new MySqlParameter("@Review", MySqlDbType.Bit),
					new MySqlParameter("@ExtendNo", MySqlDbType.String,30)};
            parameters[0].Value = model.Content;
            parameters[1].Value = model.Review;
            parameters[2].Value = model.ExtendNo;

            object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // A null scalar becomes 0; any other value is converted to int and returned as the new
            // id.
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(SmsSignatureInfo model)
        {
            // Overwrites all three data columns for the row matching model.SignatureId; fields
            // left null on the model are written as they are.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update SmsSignature set ");
            strSql.Append("Content=@Content,");
            strSql.Append("Review=@Review,");
            strSql.Append("ExtendNo=@ExtendNo");
            strSql.Append(" where SignatureId=@SignatureId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Content", MySqlDbType.String,50),
					new MySqlParameter("@Review", MySqlDbType.Bit),
					new MySqlParameter("@ExtendNo", MySqlDbType.String,30),
					new MySqlParameter("@SignatureId", MySqlDbType.Int32)};
            parameters[0].Value = model.Content;
            parameters[1].Value = model.Review;
            parameters[2].Value = model.ExtendNo;
            parameters[3].Value = model.SignatureId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Zero affected rows, for example an unknown SignatureId, gives false.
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
        public bool Delete(int SignatureId)
        {

            // Removes at most the single row with this SignatureId; false when no row matched.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from SmsSignature ");
            strSql.Append(" where SignatureId=@SignatureId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SignatureId", MySqlDbType.Int32)			};
            parameters[0].Value = SignatureId;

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
        public bool DeleteList(string SignatureIdlist)
        {
            // Rebuilds the id list from parsed integers, dropping anything that doesn't parse. For
            // example, "3, x,7" gives ["3","7"] and the clause "in (3,7)". A null argument becomes
            // "", which splits into one empty item and parses to nothing.
            List<string> ids = new List<string>();
            foreach (string item in (SignatureIdlist ?? "").Split(','))
            {
                int id;
                if (int.TryParse(item.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // With no usable ids the method returns false and sends no query at all.
            if (ids.Count == 0)
            {
                return false;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from SmsSignature ");
            strSql.Append(" where SignatureId in (" + string.Join(",", ids) + ")  ");
            // No parameters are bound; the IN list holds only the integers re-rendered above.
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
        /// 清空所有记录
        /// </summary>
        /// <returns></returns>
        public bool ClearAllRecords()
        {
            // Returns true even when the table was already empty. Any exception is logged and
            // turned into false.
            try
            {
                string sql = "delete from SmsSignature";
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("ClearAllRecords", ex);
                return false;
            }
        }

        /// <summary>
        /// 得到一个对象实体,根据SignatureId
        /// </summary>
        public SmsSignatureInfo GetModel(int SignatureId)
        {

            // Builds the query by SignatureId; the result is a SmsSignatureInfo, or null when no
            // row matches.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SignatureId,Content,Review,ExtendNo from SmsSignature ");
            strSql.Append(" where SignatureId=@SignatureId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SignatureId", MySqlDbType.Int32,4)			};
            parameters[0].Value = SignatureId;

            SmsSignatureInfo model = new SmsSignatureInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first row is used; an empty result yields null rather than a blank model.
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
        /// 得到一个对象实体,根据签名内容
        /// </summary>
        public SmsSignatureInfo GetModel(string content)
        {
            // Same lookup keyed on Content. If several rows share the content, only the first row
            // returned is mapped.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SignatureId,Content,Review,ExtendNo from SmsSignature ");
            strSql.Append(" where Content=@Content");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Content", MySqlDbType.String,50)			};
            parameters[0].Value = content;

            SmsSignatureInfo model = new SmsSignatureInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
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
        /// 得到一个对象实体
        /// </summary>
        public SmsSignatureInfo DataRowToModel(DataRow row)
        {
            // A null row gives back a new, blank SmsSignatureInfo instead of null, so callers that
            // need to tell "not found" apart must check before calling.
            SmsSignatureInfo model = new SmsSignatureInfo();
            if (row != null)
            {
                model.SignatureId = MySqlHelperUtil.GetInt(row, "SignatureId");
                model.Content = MySqlHelperUtil.GetString(row, "Content");
                model.Review = MySqlHelperUtil.GetBoolean(row, "Review", true);
                model.ExtendNo = MySqlHelperUtil.GetString(row, "ExtendNo");
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns every signature column. A null or empty strWhere selects the whole table;
            // otherwise the text is appended verbatim after " where ".
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SignatureId,Content,Review,ExtendNo ");
            strSql.Append(" FROM SmsSignature ");
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
    }
}
