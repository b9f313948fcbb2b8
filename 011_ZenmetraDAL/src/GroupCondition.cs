/*
 * Reads and writes rows of the MySQL groupcondition table, mapping each row to a
 * GroupConditionInfo with ID, GroupID, Filed and Val. Every query goes to
 * DbAccess.BelrariaConnString through MySqlHelperUtil. Add, Update and Delete run inside the block
 * returned by DbAccess.GetMySqlWriteLock_MainDB(), while Exists, GetModel and GetList run without
 * it. GetModel uses DataRowToModel to turn the first result row into a model.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;

using System.Reflection;

using log4net;
using Zenmetra.Models;


namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:GroupCondition
	/// </summary>
	public class GroupCondition
	{
        /// <summary>
        /// Log4net logger keyed by the declaring type, so entries carry this class's name.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public GroupCondition()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			StringBuilder strSql=new StringBuilder();
			// count(1) gives 0 or the number of rows with this ID, and the helper turns that count
			// into a bool.
			strSql.Append("select count(1) from groupcondition");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(),parameters);
		}


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int  Add(Zenmetra.Models.GroupConditionInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into groupcondition(");
			strSql.Append("GroupID,Filed,Val)");
			strSql.Append(" values (");
			strSql.Append("@GroupID,@Filed,@Val)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@GroupID", MySqlDbType.Int32,10),
					new MySqlParameter("@Filed", MySqlDbType.String,255),
					new MySqlParameter("@Val", MySqlDbType.LongText)};
            try
            {

                // The index walks the parameters array in its declared order, so the assignments
                // below must stay in the same order as the array.
                int i = 0;
                parameters[i++].Value = model.GroupID;
                parameters[i++].Value = model.Filed;
                parameters[i++].Value = model.Val;

                strSql.Append(";");
                // LAST_INSERT_ID() is per connection, so it must run in the same batch as the
                // insert to get this row's new ID. Selecting it FROM the table yields one row per
                // table row, and limit 1 keeps just one.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `groupcondition` limit 1;");


                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object o = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(o);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // On any failure the message is logged and -1 is returned, so callers must check
                // for -1 rather than catch.
                return -1;
            }
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.GroupConditionInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update groupcondition set ");
			strSql.Append("GroupID=@GroupID,");
			strSql.Append("Filed=@Filed,");
			strSql.Append("Val=@Val");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@GroupID", MySqlDbType.Int32,10),
					new MySqlParameter("@Filed", MySqlDbType.String,255),
					new MySqlParameter("@Val", MySqlDbType.LongText),
					new MySqlParameter("@ID", MySqlDbType.Int32,10)};
            // Unlike Add, failures are logged and then rethrown to the caller.
            try
            {
                int i = 0;
                parameters[i++].Value = model.GroupID;
                parameters[i++].Value = model.Filed;
                parameters[i++].Value = model.Val;
                // ID goes last because it fills the where clause, matching the fourth parameter.
                parameters[i++].Value = model.ID;

                using (DbAccess.GetMySqlWriteLock_MainDB())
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
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from groupcondition ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;


            // No try/catch here, so a database error reaches the caller without being logged.
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.GroupConditionInfo GetModel(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select ID,GroupID,Filed,Val from groupcondition ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;


			Zenmetra.Models.GroupConditionInfo model=new Zenmetra.Models.GroupConditionInfo();
			DataSet ds=MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString,CommandType.Text,strSql.ToString(),parameters);
			// Only the first matching row is mapped; an ID with no row gives null.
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
		public Zenmetra.Models.GroupConditionInfo DataRowToModel(DataRow row)
		{
			Zenmetra.Models.GroupConditionInfo model=new Zenmetra.Models.GroupConditionInfo();
			// A null row gives a model with only default values.
			if (row != null)
			{
				// A NULL column comes back as DBNull, whose ToString() is "", so the empty-string
				// check skips parsing it and the field keeps its default.
				if(row["ID"]!=null && row["ID"].ToString()!="")
				{
					model.ID=int.Parse(row["ID"].ToString());
				}
				if(row["GroupID"]!=null && row["GroupID"].ToString()!="")
				{
					model.GroupID=int.Parse(row["GroupID"].ToString());
				}
				if(row["Filed"]!=null)
				{
					// A NULL Filed or Val becomes "" rather than null, since DBNull passes the
					// null check.
					model.Filed=row["Filed"].ToString();
				}
				if(row["Val"]!=null)
				{
					model.Val=row["Val"].ToString();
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
			strSql.Append("select ID,GroupID,Filed,Val ");
			strSql.Append(" FROM groupcondition ");
			// strWhere is inserted as raw SQL text after "where". A blank or whitespace-only
			// string returns every row, and a null one throws at Trim().
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString,CommandType.Text,strSql.ToString());
		}

		#endregion  BasicMethod
	}
}
