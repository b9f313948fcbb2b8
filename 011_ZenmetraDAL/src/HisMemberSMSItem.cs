/*
 * Data access for the MySQL `sms` table: each method builds parameterized SQL with a StringBuilder
 * and runs it through MySqlHelperUtil against DbAccess.BelrariaConnString. Writes on the shared
 * connection string take the main-database write lock from DbAccess.GetMySqlWriteLock_MainDB for
 * the call's duration. The transactional Add instead runs on the caller's MySqlTransaction without
 * that lock. Reads return a DataSet, and GetModel maps its first row to a HisMemberSMSItemInfo
 * through DataRowToModel. A static log4net Logger records error messages from Add and Update.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:HisMemberSMS
	/// </summary>
	public class HisMemberSMSItem
	{
		public HisMemberSMSItem()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int SmsID)
		{
			// Passes a count query for the given id to MySqlHelperUtil.Exists, which decides the
			// boolean result.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from sms");
			strSql.Append(" where SmsID=@SmsID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@SmsID", MySqlDbType.Int32)			};
			parameters[0].Value = SmsID;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
		}


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Zenmetra.Models.HisMemberSMSItemInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into sms(");
			strSql.Append("SmsContent,SmsSendTime,SendNum,ShopID,SmsType)");
			strSql.Append(" values (");
			strSql.Append("@SmsContent,@SmsSendTime,@SendNum,@ShopID,@SmsType)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@SmsContent", MySqlDbType.LongText),
					new MySqlParameter("@SmsSendTime", MySqlDbType.DateTime),
					new MySqlParameter("@SendNum", MySqlDbType.Int32,10),
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsType", MySqlDbType.Int32,11)};
            try
            {
                // Values are assigned by position with i++, so this order must match the parameter
                // array above; adding a column means changing both in the same order.
                int i=0;
                parameters[i++].Value = model.SmsContent;
                parameters[i++].Value = model.SmsSendTime;
                parameters[i++].Value = model.SendNum;
                parameters[i++].Value = model.ShopID;
                parameters[i++].Value = model.SmsType;
                strSql.Append(";");
                // The second statement runs in the same command text, so LAST_INSERT_ID() reads
                // the id that this connection's insert just generated, and ExecuteScalar returns
                // it from the first column of the first row.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `sms` limit 1;");
                using (MySqlWriteLock myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the lock or the conversion, is logged by message only
                // and reported as -1 instead of an exception, so callers must check for it.
                Logger.Error(ex.Message);
                return -1;
            }
		}
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.HisMemberSMSItemInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into sms(");
            strSql.Append("SmsContent,SmsSendTime,SendNum,ShopID,SmsType)");
            strSql.Append(" values (");
            strSql.Append("@SmsContent,@SmsSendTime,@SendNum,@ShopID,@SmsType)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SmsContent", MySqlDbType.LongText),
					new MySqlParameter("@SmsSendTime", MySqlDbType.DateTime),
					new MySqlParameter("@SendNum", MySqlDbType.Int32,10),
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsType", MySqlDbType.Int32,11)};
            try
            {
                int i = 0;
                // Same positional order as the parameter array; no id is selected back, so callers
                // needing the new SmsID must use the other overload.
                parameters[i++].Value = model.SmsContent;
                parameters[i++].Value = model.SmsSendTime;
                parameters[i++].Value = model.SendNum;
                parameters[i++].Value = model.ShopID;
                parameters[i++].Value = model.SmsType;
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // Unlike the non-transactional Add, the error is rethrown so the caller can roll
                // back its transaction.
                Logger.Error(ex.Message);
                throw ex;
            }
        }

		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.HisMemberSMSItemInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update sms set ");
			strSql.Append("SmsContent=@SmsContent,");
			strSql.Append("SmsSendTime=@SmsSendTime,");
			strSql.Append("SendNum=@SendNum,");
			strSql.Append("ShopID=@ShopID,");
			strSql.Append("SmsType=@SmsType");
			strSql.Append(" where SmsID=@SmsID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@SmsContent", MySqlDbType.LongText),
					new MySqlParameter("@SmsSendTime", MySqlDbType.DateTime),
					new MySqlParameter("@SendNum", MySqlDbType.Int32,10),
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsType", MySqlDbType.Int32,11),
					new MySqlParameter("@SmsID", MySqlDbType.Int32,10)};
			try
			{
				int i=0;
				parameters[i++].Value = model.SmsContent;
				parameters[i++].Value = model.SmsSendTime;
				parameters[i++].Value = model.SendNum;
				parameters[i++].Value = model.ShopID;
				parameters[i++].Value = model.SmsType;
				// SmsID is the last parameter because it only feeds the where clause; every other
				// column is overwritten with the model's values.
				parameters[i++].Value = model.SmsID;
				using(MySqlWriteLock myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
				    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
                }
			}
			catch (Exception ex)
			{
                Logger.Error(ex.Message);
                throw ex;
			}
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int SmsID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from sms ");
			strSql.Append(" where SmsID=@SmsID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@SmsID", MySqlDbType.Int32)			};
			parameters[0].Value = SmsID;
			// There is no try/catch here, so failures reach the caller without being logged.
			using(MySqlWriteLock myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
			    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
            }
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.HisMemberSMSItemInfo GetModel(int SmsID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select SmsID,SmsContent,SmsSendTime,SendNum,ShopID,SmsType from sms ");
			strSql.Append(" where SmsID=@SmsID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@SmsID", MySqlDbType.Int32)			};
			parameters[0].Value = SmsID;

			Zenmetra.Models.HisMemberSMSItemInfo model=new Zenmetra.Models.HisMemberSMSItemInfo();
			DataSet ds=MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
			// No matching row gives null rather than an empty model.
			if(ds.Tables[0].Rows.Count>0)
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
		public Zenmetra.Models.HisMemberSMSItemInfo DataRowToModel(DataRow row)
		{
			Zenmetra.Models.HisMemberSMSItemInfo model=new Zenmetra.Models.HisMemberSMSItemInfo();
			if (row != null)
			{
				// Each column is read only when it is non-null and its text is not empty;
				// DBNull.Value.ToString() is "", so a NULL SendNum, for example, is skipped and
				// the property keeps its default.
				if(row["SmsID"]!=null && row["SmsID"].ToString()!="")
				{
					// Indexing by name requires the row to carry all six columns, as the selects
					// in GetModel and GetList do.
					model.SmsID=int.Parse(row["SmsID"].ToString());
				}
				// SmsContent has no empty-text check, so a NULL content becomes "" rather than
				// staying unset.
				if(row["SmsContent"]!=null)
				{
					model.SmsContent=row["SmsContent"].ToString();
				}
				if(row["SmsSendTime"]!=null && row["SmsSendTime"].ToString()!="")
				{
					model.SmsSendTime=DateTime.Parse(row["SmsSendTime"].ToString());
				}
				if(row["SendNum"]!=null && row["SendNum"].ToString()!="")
				{
					model.SendNum=int.Parse(row["SendNum"].ToString());
				}
				if(row["ShopID"]!=null && row["ShopID"].ToString()!="")
				{
					model.ShopID=int.Parse(row["ShopID"].ToString());
				}
				if(row["SmsType"]!=null && row["SmsType"].ToString()!="")
				{
					model.SmsType=int.Parse(row["SmsType"].ToString());
				}
			}
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select SmsID,SmsContent,SmsSendTime,SendNum,ShopID,SmsType ");
			strSql.Append(" FROM sms ");
			// strWhere is added to the SQL verbatim; a blank or whitespace-only value returns
			// every row, and a null value throws at Trim.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString,CommandType.Text,strSql.ToString());
		}
		#endregion  BasicMethod

		/// <summary>
		/// GetCurrentMethod().DeclaringType resolves to this class, so the logger is named after
		/// HisMemberSMSItem and shared by all instances.
		/// </summary>
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
