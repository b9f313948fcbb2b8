/*
 * Reads and writes rows of the MySQL table TdAuth through MySqlHelperUtil, always against
 * DbAccess.BelrariaConnString. The four write methods (Add, Update, Delete, DeleteList) run their
 * statement inside a using block on the object returned by DbAccess.GetMySqlWriteLock_MainDB,
 * which is disposed as soon as that statement finishes. The read methods take no such lock. GetBy
 * and Get copy a single row into a TdAuthInfo. GetList returns a DataSet instead. All SQL values
 * travel as named MySqlParameter objects, except the optional where text given to GetList.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using System.Collections.Generic;

namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:TdAuth
	/// </summary>
	public class TdAuth
	{
		/// <summary>
		/// Named after the declaring type. Only GetBy and Get use it, to record an exception's full
		/// text before rethrowing it.
		/// </summary>
		private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		public TdAuth()
		{}
		#region  BasicMethod

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(TdAuthInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into TdAuth(");
			strSql.Append("LicId,Token,NodeId,Mac,TaoPaiNum,DuoPaiNum,DuoTaoNum,OnlineTime,`Serial`)");
			strSql.Append(" values (");
			strSql.Append("@LicId,@Token,@NodeId,@Mac,@TaoPaiNum,@DuoPaiNum,@DuoTaoNum,@OnlineTime,@Serial)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@LicId", MySqlDbType.String,100),
					new MySqlParameter("@Token", MySqlDbType.String,100),
					new MySqlParameter("@NodeId", MySqlDbType.String,100),
					new MySqlParameter("@Mac", MySqlDbType.String,100),
					new MySqlParameter("@TaoPaiNum", MySqlDbType.Int64),
					new MySqlParameter("@DuoPaiNum", MySqlDbType.Int64),
					new MySqlParameter("@DuoTaoNum", MySqlDbType.Int64),
					new MySqlParameter("@OnlineTime", MySqlDbType.Double),
					new MySqlParameter("@Serial", MySqlDbType.Double)};
			// Values are assigned by position through i++, so this order must match the parameter
			// array, which in turn matches the column list. A new column has to be added at the
			// same position in all three places.
			int i=0;
			parameters[i++].Value = model.LicId;
			parameters[i++].Value = model.Token;
			parameters[i++].Value = model.NodeId;
			parameters[i++].Value = model.Mac;
			parameters[i++].Value = model.TaoPaiNum;
			parameters[i++].Value = model.DuoPaiNum;
			parameters[i++].Value = model.DuoTaoNum;
			parameters[i++].Value = model.OnlineTime;
			parameters[i++].Value = model.Serial;

            // The unbraced using covers only the next statement, so the lock object is held just
            // while the insert runs.
            using (DbAccess.GetMySqlWriteLock_MainDB())
			    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(TdAuthInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update TdAuth set ");
			strSql.Append("LicId=@LicId,");
			strSql.Append("Token=@Token,");
			strSql.Append("NodeId=@NodeId,");
			strSql.Append("Mac=@Mac,");
			strSql.Append("TaoPaiNum=@TaoPaiNum,");
			strSql.Append("DuoPaiNum=@DuoPaiNum,");
			strSql.Append("DuoTaoNum=@DuoTaoNum,");
			strSql.Append("OnlineTime=@OnlineTime,");
			strSql.Append("Serial=@Serial");
			// ID selects the row and is not in the set list, so an update never changes a row's
			// ID. @ID is the last parameter, so the positional fill below assigns model.ID last.
			strSql.Append(" where ID=@ID ");
			MySqlParameter[] parameters = {
					new MySqlParameter("@LicId", MySqlDbType.String,100),
					new MySqlParameter("@Token", MySqlDbType.String,100),
					new MySqlParameter("@NodeId", MySqlDbType.String,100),
					new MySqlParameter("@Mac", MySqlDbType.String,100),
					new MySqlParameter("@TaoPaiNum", MySqlDbType.Int64),
					new MySqlParameter("@DuoPaiNum", MySqlDbType.Int64),
					new MySqlParameter("@DuoTaoNum", MySqlDbType.Int64),
					new MySqlParameter("@OnlineTime", MySqlDbType.Double),
					new MySqlParameter("@Serial", MySqlDbType.Double),
					new MySqlParameter("@ID", MySqlDbType.Int64)};
			int i=0;
			parameters[i++].Value = model.LicId;
			parameters[i++].Value = model.Token;
			parameters[i++].Value = model.NodeId;
			parameters[i++].Value = model.Mac;
			parameters[i++].Value = model.TaoPaiNum;
			parameters[i++].Value = model.DuoPaiNum;
			parameters[i++].Value = model.DuoTaoNum;
			parameters[i++].Value = model.OnlineTime;
			parameters[i++].Value = model.Serial;
			parameters[i++].Value = model.ID;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
			int rows= MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
			// The affected-row count becomes a flag: true when the statement touched at least one
			// row, false otherwise.
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
            }
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from TdAuth ");
			strSql.Append(" where ID=@ID ");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int64)			};
			// The int argument is passed through an Int64 parameter, matching the type that Update
			// uses for ID.
			parameters[0].Value = ID;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
			int rows= MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
            }
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
		public bool DeleteList(string IDlist )
		{
			List<string> names = new List<string>();
			List<MySqlParameter> parameters = new List<MySqlParameter>();
			// A null list is treated as an empty string, which splits into one empty item that
			// fails TryParse, so the method returns false without touching the database. Any entry
			// that is not a whole number makes the whole batch return false before anything is
			// deleted, for example "3,x" or a trailing comma in "3,".
			foreach (string item in (IDlist ?? "").Split(','))
			{
				long id;
				if (!long.TryParse(item.Trim(), out id))
				{
					return false;
				}
				// Placeholders are numbered by how many have been added so far, so each one is
				// unique. For "3, 7" the loop builds @ID0=3 and @ID1=7, and the statement becomes
				// "where ID in (@ID0,@ID1)".
				string name = "@ID" + names.Count;
				names.Add(name);
				MySqlParameter parameter = new MySqlParameter(name, MySqlDbType.Int64);
				parameter.Value = id;
				parameters.Add(parameter);
			}
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from TdAuth ");
			strSql.Append(" where ID in ("+string.Join(",", names.ToArray()) + ")  ");
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
			// Returns true if at least one listed row was deleted, even when other IDs in the list
			// matched nothing.
			int rows=MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters.ToArray());
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
            }
		}

		/// <summary>
		/// Looks up a row by exact Mac value and returns null when none matches. The query has no
		/// ORDER BY, so if several rows share a Mac, only the first one the server yields is
		/// mapped.
		/// </summary>
		public TdAuthInfo GetBy(string mac)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,LicId,Token,NodeId,Mac,TaoPaiNum,DuoPaiNum,DuoTaoNum,OnlineTime,`Serial` from TdAuth ");
            strSql.Append(" where Mac=@Mac ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Mac", MySqlDbType.String)			};
            parameters[0].Value = mac;

            TdAuthInfo model = null;
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                // Only one Read is done, so any further matching rows are ignored.
                if (dr.Read())
                {
                    model = new TdAuthInfo();
                    // Each column is read by name through MySqlHelperUtil. ID and the three count
                    // columns go through GetInt, while OnlineTime and Serial go through GetDouble.
                    model.ID = MySqlHelperUtil.GetInt(dr, "ID");
                    model.LicId = MySqlHelperUtil.GetString(dr, "LicId");
                    model.Token = MySqlHelperUtil.GetString(dr, "Token");
                    model.NodeId = MySqlHelperUtil.GetString(dr, "NodeId");
                    model.Mac = MySqlHelperUtil.GetString(dr, "Mac");
                    model.TaoPaiNum = MySqlHelperUtil.GetInt(dr, "TaoPaiNum");
                    model.DuoPaiNum = MySqlHelperUtil.GetInt(dr, "DuoPaiNum");
                    model.DuoTaoNum = MySqlHelperUtil.GetInt(dr, "DuoTaoNum");
                    model.OnlineTime = MySqlHelperUtil.GetDouble(dr, "OnlineTime");
                    model.Serial = MySqlHelperUtil.GetDouble(dr, "Serial");
                }
                dr.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged and the exception is thrown again, so callers still
                // see the failure rather than receiving null.
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public TdAuthInfo Get()
		{
			StringBuilder strSql=new StringBuilder();
			// There is no WHERE or ORDER BY, so Get returns whichever row the server yields first,
			// or null when the table is empty.
			strSql.Append("select ID,LicId,Token,NodeId,Mac,TaoPaiNum,DuoPaiNum,DuoTaoNum,OnlineTime,`Serial` from TdAuth ");
			TdAuthInfo model=null;
			try 
            {
				using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString())) 
                {
					if (dr.Read())
					{
						model=new TdAuthInfo();
                        model.ID = MySqlHelperUtil.GetInt(dr, "ID");
                        model.LicId = MySqlHelperUtil.GetString(dr, "LicId");
                        model.Token = MySqlHelperUtil.GetString(dr, "Token");
                        model.NodeId = MySqlHelperUtil.GetString(dr, "NodeId");
                        model.Mac = MySqlHelperUtil.GetString(dr, "Mac");
                        model.TaoPaiNum = MySqlHelperUtil.GetInt(dr, "TaoPaiNum");
                        model.DuoPaiNum = MySqlHelperUtil.GetInt(dr, "DuoPaiNum");
                        model.DuoTaoNum = MySqlHelperUtil.GetInt(dr, "DuoTaoNum");
                        model.OnlineTime = MySqlHelperUtil.GetDouble(dr, "OnlineTime");
                        model.Serial = MySqlHelperUtil.GetDouble(dr, "Serial");
					}
					dr.Close();
				}
			}
			catch(Exception ex)
			{
                Logger.Error(ex.ToString());
                throw ex;
			}
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select ID,LicId,Token,NodeId,Mac,TaoPaiNum,DuoPaiNum,DuoTaoNum,OnlineTime,`Serial` ");
			strSql.Append(" FROM TdAuth ");
			// A blank or whitespace-only strWhere adds no filter and returns every row. Any other
			// text is appended verbatim after "where", so the caller must pass a complete SQL
			// condition.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			// Unlike the single-row readers, this call has no try/catch, so any exception reaches
			// the caller without being logged here.
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}
		#endregion  BasicMethod
	}
}
