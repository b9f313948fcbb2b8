/*
 * Reads and writes rows of the hismembergroup table, turning each row into a HisMemberGroupInfo
 * through DataRowToModel, which every GetModel overload applies to the first row returned. Writes
 * on the shared connection string run while holding the lock object from
 * DbAccess.GetMySqlWriteLock_MainDB, released when its using block ends. The transaction overload
 * of Add runs on the caller's transaction and leaves commit or rollback to the caller. Error
 * handling differs by method: some log and return -1 or null, some log and rethrow, and Exists,
 * Delete, the GroupID lookup and GetList let exceptions pass unlogged.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;
using System.Reflection;
namespace Zenmetra.DAL
{
	/// <summary>
	/// 会员组，数据访问类:HisMemberGroup
	/// </summary>
	public class HisMemberGroup
	{
		/// <summary>
		/// One logger shared by all instances, named after the declaring type so its entries can be
		/// filtered by class.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		public HisMemberGroup()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该客户分组
		/// </summary>
		public bool Exists(int ParentID,string GroupName)
		{
			// Counts rows that match both parent and name, so a name is only checked within one
			// ParentID; the same name under another parent does not count.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from hismembergroup");
			strSql.Append(" where ParentID=@ParentID and GroupName=@GroupName");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ParentID", MySqlDbType.Int32),
					new MySqlParameter("@GroupName", MySqlDbType.String,30)			};
			parameters[0].Value = ParentID;
			parameters[1].Value = GroupName;

			// The true or false answer comes from MySqlHelperUtil.Exists over the count(1) query;
			// no lock is taken because nothing is written.
			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
		}
		/// <summary>
		/// 新增客户分组
		/// </summary>
		public int Add(Zenmetra.Models.HisMemberGroupInfo model)
		{
			// Inserts one group and returns its new GroupID, or -1 if any step throws, after
			// logging only the exception message.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into hismembergroup(");
			strSql.Append("ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql)");
			strSql.Append(" values (");
			strSql.Append("@ShopID,@GroupName,@GroupRemark,@IsReadonly,@ParentID,@FilterSql)");
			// The assignments below fill this array by position with a running index, not by name,
			// so the order here and there must stay the same.
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupName", MySqlDbType.String,30),
					new MySqlParameter("@GroupRemark", MySqlDbType.String,255),
					new MySqlParameter("@IsReadonly", MySqlDbType.Bit),
					new MySqlParameter("@ParentID", MySqlDbType.Int32,10),
					new MySqlParameter("@FilterSql", MySqlDbType.LongText)};

            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopID;
                parameters[i++].Value = model.GroupName;
                parameters[i++].Value = model.GroupRemark;
                parameters[i++].Value = model.IsReadonly;
                parameters[i++].Value = model.ParentID;
                parameters[i++].Value = model.FilterSql;
                // The second statement makes ExecuteScalar return the new id instead of nothing
                // useful; MySQL's LAST_INSERT_ID is per connection, so it must run in this same
                // command as the insert. With FROM and limit 1 it yields one row whenever the
                // table has rows, which it does right after the insert.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM `hismembergroup` limit 1;");
                // The insert and the id read both happen while the lock object is held; the using
                // block disposes it even when an exception is thrown.
                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    Object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // Example: if the inserted row got auto-increment id 42, the scalar is 42 and
                    // this returns 42.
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
		/// 新增客户分组
		/// </summary>
		public void Add(Zenmetra.Models.HisMemberGroupInfo model,MySqlTransaction trans)
		{
			// Same insert as the other Add, but on the caller's transaction: no lock, no id read
			// back, and nothing is committed here, so the caller must commit or roll back trans.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into hismembergroup(");
			strSql.Append("ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql)");
			strSql.Append(" values (");
			strSql.Append("@ShopID,@GroupName,@GroupRemark,@IsReadonly,@ParentID,@FilterSql)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupName", MySqlDbType.String,30),
					new MySqlParameter("@GroupRemark", MySqlDbType.String,255),
					new MySqlParameter("@IsReadonly", MySqlDbType.Bit),
					new MySqlParameter("@ParentID", MySqlDbType.Int32,10),
					new MySqlParameter("@FilterSql", MySqlDbType.LongText)};

            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopID;
                parameters[i++].Value = model.GroupName;
                parameters[i++].Value = model.GroupRemark;
                parameters[i++].Value = model.IsReadonly;
                parameters[i++].Value = model.ParentID;
                parameters[i++].Value = model.FilterSql;

                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // Rethrows after logging so the caller sees the failure and can roll back its
                // transaction.
                throw ex;
            }
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.HisMemberGroupInfo model)
		{
			// Overwrites every column, ShopID included, for the row whose GroupID equals
			// model.GroupID; a GroupID with no row updates zero rows.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update hismembergroup set ");
			strSql.Append("ShopID=@ShopID,");
			strSql.Append("GroupName=@GroupName,");
			strSql.Append("GroupRemark=@GroupRemark,");
			strSql.Append("IsReadonly=@IsReadonly,");
			strSql.Append("ParentID=@ParentID,");
			strSql.Append("FilterSql=@FilterSql");
			strSql.Append(" where GroupID=@GroupID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopID", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupName", MySqlDbType.String,30),
					new MySqlParameter("@GroupRemark", MySqlDbType.String,255),
					new MySqlParameter("@IsReadonly", MySqlDbType.Bit),
					new MySqlParameter("@ParentID", MySqlDbType.Int32,10),
					new MySqlParameter("@FilterSql", MySqlDbType.LongText),
					new MySqlParameter("@GroupID", MySqlDbType.Int32,10)};

            try
            {
                // Values go in by position, so @GroupID, last in the array, must also be assigned
                // last.
                int i = 0;
                parameters[i++].Value = model.ShopID;
                parameters[i++].Value = model.GroupName;
                parameters[i++].Value = model.GroupRemark;
                parameters[i++].Value = model.IsReadonly;
                parameters[i++].Value = model.ParentID;
                parameters[i++].Value = model.FilterSql;
                parameters[i++].Value = model.GroupID;

                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex) 
            {
                Logger.Error(ex.Message);
                // Logged and rethrown here, unlike the first Add, which turns errors into -1.
                throw ex;
            }
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int GroupID)
		{
			
			// Deletes by GroupID with nothing caught, so database errors reach the caller
			// unlogged; an unknown id deletes no rows.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from hismembergroup ");
			strSql.Append(" where GroupID=@GroupID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@GroupID", MySqlDbType.Int32)			};
			parameters[0].Value = GroupID;

            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.HisMemberGroupInfo GetModel(int GroupID)
		{
			
			// Returns null when no row has this GroupID; exceptions are not caught in this
			// overload.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select GroupID,ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql from hismembergroup ");
			strSql.Append(" where GroupID=@GroupID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@GroupID", MySqlDbType.Int32)			};
			parameters[0].Value = GroupID;

			Zenmetra.Models.HisMemberGroupInfo model=new Zenmetra.Models.HisMemberGroupInfo();
			DataSet ds=MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
			// Only the first row is mapped, even if the query returns more.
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
		public Zenmetra.Models.HisMemberGroupInfo GetModel(int ParentID, string GroupName)
		{
            // Every exception is logged and turned into null, so a null result does not tell a
            // missing group from a failed query.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select GroupID,ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql from hismembergroup ");
                strSql.Append(" where ParentID=@ParentID and GroupName=@GroupName");
                MySqlParameter[] parameters = {
					new MySqlParameter("@ParentID", MySqlDbType.Int32),
					new MySqlParameter("@GroupName", MySqlDbType.String,30)			};
                parameters[0].Value = ParentID;
                parameters[1].Value = GroupName;

                Zenmetra.Models.HisMemberGroupInfo model = new Zenmetra.Models.HisMemberGroupInfo();
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // If several groups under this ParentID share the name, the first row the
                    // server returns is the one mapped.
                    return DataRowToModel(ds.Tables[0].Rows[0]);
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return null;
            }
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.HisMemberGroupInfo GetModel(int ParentID, int ShopID)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select GroupID,ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql from hismembergroup ");
                strSql.Append(" where ParentID=@ParentID and ShopID=@ShopID");
                MySqlParameter[] parameters = {
					new MySqlParameter("@ParentID", MySqlDbType.Int32),
					new MySqlParameter("@ShopID", MySqlDbType.Int32)			};
                parameters[0].Value = ParentID;
                parameters[1].Value = ShopID;

                Zenmetra.Models.HisMemberGroupInfo model = new Zenmetra.Models.HisMemberGroupInfo();
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // When one parent holds several groups for this shop, only the first returned
                    // row is mapped, and there is no ORDER BY to fix which one.
                    return DataRowToModel(ds.Tables[0].Rows[0]);
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return null;
            }
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.HisMemberGroupInfo DataRowToModel(DataRow row)
		{
			// A null row yields a model holding only default values, and a missing column name
			// throws from the DataRow indexer. Database NULL arrives as DBNull, whose ToString is
			// empty, so integer and IsReadonly fields keep their defaults while text fields become
			// empty strings.
			Zenmetra.Models.HisMemberGroupInfo model=new Zenmetra.Models.HisMemberGroupInfo();
			if (row != null)
			{
				if(row["GroupID"]!=null && row["GroupID"].ToString()!="")
				{
					// int.Parse throws FormatException on text that is not an integer, and nothing
					// in this method catches it.
					model.GroupID=int.Parse(row["GroupID"].ToString());
				}
				if(row["ShopID"]!=null && row["ShopID"].ToString()!="")
				{
					model.ShopID=int.Parse(row["ShopID"].ToString());
				}
				if(row["GroupName"]!=null)
				{
					model.GroupName=row["GroupName"].ToString();
				}
				if(row["GroupRemark"]!=null)
				{
					model.GroupRemark=row["GroupRemark"].ToString();
				}
				if(row["IsReadonly"]!=null && row["IsReadonly"].ToString()!="")
				{
					// The bit column may come back as 1 or as a boolean: "1", or "true" in any
					// letter case, sets true, and any other non-empty text such as "0" or "False"
					// sets false.
					if((row["IsReadonly"].ToString()=="1") || (row["IsReadonly"].ToString().ToLower()=="true"))
					{
						model.IsReadonly=true;
					}
					else
					{
						model.IsReadonly=false;
					}
				}
				if(row["ParentID"]!=null && row["ParentID"].ToString()!="")
				{
					model.ParentID=int.Parse(row["ParentID"].ToString());
				}
				if(row["FilterSql"]!=null)
				{
					model.FilterSql=row["FilterSql"].ToString();
				}
			}
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			// strWhere is placed after " where " exactly as given, so it must be a complete
			// condition; empty or whitespace-only text returns every row, and a null strWhere
			// throws on Trim.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select GroupID,ShopID,GroupName,GroupRemark,IsReadonly,ParentID,FilterSql ");
			strSql.Append(" FROM hismembergroup ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}

		#endregion  BasicMethod
	}
}
