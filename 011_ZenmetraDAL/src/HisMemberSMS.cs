/*
 * Reads and writes rows of the hismembersms table, each holding a member id, an SMS id and a
 * mobile number, and maps rows to HisMemberSMSInfo through DataRowToModel. Single-row writes on
 * the shared connection string run while holding the lock object from
 * DbAccess.GetMySqlWriteLock_MainDB. The list overload of Add instead opens its own connection and
 * commits in transactions of up to 1000 rows, and the transaction overload leaves commit to its
 * caller. GetListByCondition joins these rows to the SMS table to list one member's messages,
 * newest first.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;
using System.Reflection;
using System.Collections.Generic;
namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:HisMemberSMS
	/// </summary>
	public class HisMemberSMS
	{
		/// <summary>
		/// One logger shared by all instances, named after the declaring type.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		public HisMemberSMS()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			// True when a row with this ID exists, as decided by MySqlHelperUtil.Exists over
			// count(1); errors are not caught.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from hismembersms");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Zenmetra.Models.HisMemberSMSInfo model)
		{
			// Inserts one row and returns its new ID, or -1 after logging the message if anything
			// throws.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into hismembersms(");
			strSql.Append("MemberID,SmsID,MemberMobile)");
			strSql.Append(" values (");
			strSql.Append("@MemberID,@SmsID,@MemberMobile)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@MemberID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsID", MySqlDbType.Int32,10),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255)};

            try
            {
                int i = 0;
                parameters[i++].Value = model.MemberID;
                parameters[i++].Value = model.SmsID;
                parameters[i++].Value = model.MemberMobile;
                // LAST_INSERT_ID runs in the same command, and therefore on the same connection,
                // as the insert, which is what MySQL needs in order to return this insert's id.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM `hismembersms` limit 1;");
                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    Object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return -1;
            }
		}
        /// <summary>
        /// 批量插入数据
        /// </summary>
        public void Add(List<HisMemberSMSInfo> list)
        {
            // i counts rows in the current transaction while j walks the list; i goes back to 0
            // after each batch commit.
            int i = 0;
            string strSql = string.Empty;
            // Opens its own connection and takes no write lock, unlike the single-row Add.
            MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString);
            conn.Open();
            MySqlTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                for (int j = 0; j < list.Count; j++)
                {
                    i++;
                    strSql = "Insert into hismembersms(memberid,smsid,membermobile) values (@MemberID,@SmsID,@MemberMobile)";
                    MySqlParameter[] parameters = {
                        new MySqlParameter("@MemberID", MySqlDbType.Int32,10),
                        new MySqlParameter("@SmsID", MySqlDbType.Int32,10),
                        new MySqlParameter("@MemberMobile", MySqlDbType.String,255)};
                    parameters[0].Value = list[j].MemberID;
                    parameters[1].Value = list[j].SmsID;
                    // A null mobile is stored as an empty string here, while the single-row Add
                    // passes the value through unchanged.
                    parameters[2].Value = list[j].MemberMobile ?? string.Empty;
                    MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql, parameters);
                    // Every 1000th row commits the batch, then the connection is closed, reopened
                    // and a new transaction begun; batches committed this way stay written even if
                    // a later row fails.
                    if (i % 1000 == 0)
                    {
                        if (trans.Connection.State != ConnectionState.Open) { trans.Connection.Open(); }
                        trans.Commit();
                        conn.Close();
                        conn.Open();
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        i = 0;
                    }
                    //将不足1000条的剩余数据写入数据库
                    if ((i > 0) && (j == (list.Count - 1)))
                    {
                        // Reached only on the last element when rows remain since the last commit.
                        // Example: 2500 rows commit at j = 999 and j = 1999, then here at j = 2499
                        // with i = 500; with 2000 rows the last batch commits at j = 1999, i is 0,
                        // and this is skipped.
                        if (trans.Connection.State != ConnectionState.Open) { trans.Connection.Open(); }
                        trans.Commit();
                        if (trans != null && trans.Connection != null && trans.Connection.State != ConnectionState.Closed) { trans.Connection.Close(); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rolls back only the open batch, since earlier 1000-row batches are already
                // committed; the full exception is logged and rethrown with its stack intact.
                if (trans != null && trans.Connection != null){ trans.Rollback(); }
                Logger.Error(ex.ToString());
                throw;
            }
            finally
            {
                // Runs on every exit. For an empty list the loop never runs, so nothing is
                // committed and the transaction begun above is only closed and disposed.
                if (trans != null && trans.Connection != null && trans.Connection.State != ConnectionState.Closed) { trans.Connection.Close(); }
                trans.Dispose();
            }
        }
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Zenmetra.Models.HisMemberSMSInfo model,MySqlTransaction trans)
		{
			// Inserts on the caller's transaction with no lock and no id read back; the caller
			// commits or rolls back, and errors are logged and rethrown.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into hismembersms(");
			strSql.Append("MemberID,SmsID,MemberMobile)");
			strSql.Append(" values (");
			strSql.Append("@MemberID,@SmsID,@MemberMobile)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@MemberID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsID", MySqlDbType.Int32,10),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255)};

            try
            {
                int i = 0;
                parameters[i++].Value = model.MemberID;
                parameters[i++].Value = model.SmsID;
                parameters[i++].Value = model.MemberMobile;

                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.HisMemberSMSInfo model)
		{
			// Overwrites MemberID, SmsID and MemberMobile on the row with model.ID; the parameters
			// are filled by position, so @ID must stay last.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update hismembersms set ");
			strSql.Append("MemberID=@MemberID,");
			strSql.Append("SmsID=@SmsID,");
			strSql.Append("MemberMobile=@MemberMobile");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@MemberID", MySqlDbType.Int32,10),
					new MySqlParameter("@SmsID", MySqlDbType.Int32,10),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255),
					new MySqlParameter("@ID", MySqlDbType.Int32,10)};

            try
            {
                int i = 0;
                parameters[i++].Value = model.MemberID;
                parameters[i++].Value = model.SmsID;
                parameters[i++].Value = model.MemberMobile;
                parameters[i++].Value = model.ID;

                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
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
		public void Delete(int ID)
		{
			
			// Deletes by ID under the write lock with nothing caught, so errors reach the caller
			// unlogged.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from hismembersms ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;

            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.HisMemberSMSInfo GetModel(int ID)
		{
			
			// Returns null when no row has this ID; otherwise the first row is mapped.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select ID,MemberID,SmsID,MemberMobile from hismembersms ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;

			Zenmetra.Models.HisMemberSMSInfo model=new Zenmetra.Models.HisMemberSMSInfo();
			DataSet ds=MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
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
		public Zenmetra.Models.HisMemberSMSInfo DataRowToModel(DataRow row)
		{
			// A null row yields a default model. DBNull reads as empty text, so integer fields
			// keep their defaults and MemberMobile becomes an empty string, while int.Parse throws
			// on any other non-integer text.
			Zenmetra.Models.HisMemberSMSInfo model=new Zenmetra.Models.HisMemberSMSInfo();
			if (row != null)
			{
				if(row["ID"]!=null && row["ID"].ToString()!="")
				{
					model.ID=int.Parse(row["ID"].ToString());
				}
				if(row["MemberID"]!=null && row["MemberID"].ToString()!="")
				{
					model.MemberID=int.Parse(row["MemberID"].ToString());
				}
				if(row["SmsID"]!=null && row["SmsID"].ToString()!="")
				{
					model.SmsID=int.Parse(row["SmsID"].ToString());
				}
				if(row["MemberMobile"]!=null)
				{
					model.MemberMobile=row["MemberMobile"].ToString();
				}
			}
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			// strWhere goes after " where " as written; blank text lists every row and a null
			// value throws on Trim.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select ID,MemberID,SmsID,MemberMobile ");
			strSql.Append(" FROM hismembersms ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}
        /// <summary>
        /// 按条件获取客户的 短信
        /// </summary>
        public DataSet GetListByCondition(int memberid)
        {
            StringBuilder strSql = new StringBuilder();
            // C.* brings every SMS column, plus memberid and membermobile from the link row;
            // because this is an inner join, only rows whose smsid exists in SMS appear.
            strSql.Append("Select C.*,D.memberid,D.membermobile From hismembersms D inner join ");
            strSql.Append("SMS C on D.`smsid` = C.`smsid` ");
            strSql.Append(" where D.`memberid` = " + memberid);
            // Sorting by send time descending puts the newest message first.
            strSql.Append(" order by C.`smssendtime` DESC");
            try
            {
                return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // On error the result is a DataSet with no tables, so a caller that reads
                // Tables[0] gets an exception instead of an empty table.
                return new DataSet();
            }
        }

		#endregion  BasicMethod
	}
}
