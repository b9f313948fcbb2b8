/*
 * Reads and writes rows of the hismembersystemrank table, mapping its seven columns to and from
 * HisMemberSystemRankInfo. The single-row Add, Update and Delete run against
 * DbAccess.BelrariaConnString while holding the main-database write lock from DbAccess. Exists,
 * GetModel and GetList read without that lock. The list overload of Add opens its own connection
 * and transaction and hands that transaction to the per-row Add, which runs inside it without
 * taking the lock. GetModel uses DataRowToModel to turn a row of the returned DataSet back into a
 * model.
 */
using System;
using MySql.Data.MySqlClient;
using System.Data;
using Zenmetra.Utility;
using System.Text;
using System.Collections.Generic;
using Zenmetra.Models;
using log4net;

namespace Zenmetra.DAL
{
	/// <summary>
	/// HisMemberSystemRank
	/// </summary>
	public class HisMemberSystemRank
	{
        /// <summary>
        /// One logger per class, keyed to the declaring type, so log entries name this class.
        /// </summary>
        static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public HisMemberSystemRank()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int RankId)
		{
			// The query always yields one row holding the number of rows with this RankId, and
			// MySqlHelperUtil.Exists turns that result into the bool.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from hismembersystemrank");
			strSql.Append(" where RankId=@RankId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RankId", MySqlDbType.Int32)			};
			parameters[0].Value = RankId;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,
                CommandType.Text, strSql.ToString(),parameters);
		}


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(HisMemberSystemRankInfo model)
		{
			// The column list, the values list and the parameter array must stay in the same
			// order, because the values are assigned by position below.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into hismembersystemrank(");
			strSql.Append("RankName,RecencyFrom,MonetaryMinValue,MonetaryMaxValue,ShopId,IsDefault)");
			strSql.Append(" values (");
			strSql.Append("@RankName,@RecencyFrom,@MonetaryMinValue,@MonetaryMaxValue,@ShopId,@IsDefault)");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RankName", MySqlDbType.String,50),
					new MySqlParameter("@RecencyFrom", MySqlDbType.DateTime),
					new MySqlParameter("@MonetaryMinValue", MySqlDbType.Double),
					new MySqlParameter("@MonetaryMaxValue", MySqlDbType.Double),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10),
					new MySqlParameter("@IsDefault", MySqlDbType.Int32,10)};
			try
			{
				// The running index fills the parameters in declaration order, so reordering
				// either list silently swaps values between columns.
				int i=0;
				parameters[i++].Value = model.RankName;
				parameters[i++].Value = model.RecencyFrom;
				parameters[i++].Value = model.MonetaryMinValue;
				parameters[i++].Value = model.MonetaryMaxValue;
				parameters[i++].Value = model.ShopId;
				parameters[i++].Value = model.IsDefault;
                // Appending a SELECT makes one batch, so ExecuteScalar returns the id that
                // LAST_INSERT_ID() reports for this connection's insert rather than a row count.
                strSql.Append(";");
                // Selecting FROM the table repeats the value once per table row, so a table of 20
                // rows would give 20 copies, and limit 1 cuts that to one.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `hismembersystemrank` limit 1;");
                // The lock is held across both the insert and the id read, and the using block
                // releases it even when the call throws.
                using (MySqlWriteLock wc = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(obj);
                }
			}
            catch (Exception ex)
            {
                Logger.Error(ex.Message);

                // Any failure, in the insert or in Convert.ToInt32, returns -1 instead of
                // throwing, and only the exception message is logged.
                return -1;
            }
		}
        /// <summary>
        /// Runs on the caller's transaction, takes no write lock and reads no new id, so the caller
        /// decides when to commit.
        /// </summary>
        public void Add(HisMemberSystemRankInfo model,MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into hismembersystemrank(");
            strSql.Append("RankName,RecencyFrom,MonetaryMinValue,MonetaryMaxValue,ShopId,IsDefault)");
            strSql.Append(" values (");
            strSql.Append("@RankName,@RecencyFrom,@MonetaryMinValue,@MonetaryMaxValue,@ShopId,@IsDefault)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@RankName", MySqlDbType.String,50),
					new MySqlParameter("@RecencyFrom", MySqlDbType.DateTime),
					new MySqlParameter("@MonetaryMinValue", MySqlDbType.Double),
					new MySqlParameter("@MonetaryMaxValue", MySqlDbType.Double),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10),
					new MySqlParameter("@IsDefault", MySqlDbType.Int32,10)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.RankName;
                parameters[i++].Value = model.RecencyFrom;
                parameters[i++].Value = model.MonetaryMinValue;
                parameters[i++].Value = model.MonetaryMaxValue;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.IsDefault;
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);

                // Rethrowing, unlike the single-row Add that returns -1, lets the list overload
                // reach its catch and roll back.
                throw ex;
            }
        }
        /// <summary>
        /// Inserts the whole list in one transaction. If any row fails, all rows are rolled back
        /// and the error is logged and rethrown to the caller. An empty list commits
        /// nothing.
        /// </summary>
        public void Add(List< HisMemberSystemRankInfo>list)
        {
            // This method owns the connection and the transaction and releases both in the finally
            // block.
            MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString);
            conn.Open();
            MySqlTransaction insertTrans = conn.BeginTransaction();
            try
            {
                foreach (var item in list)
                {
                    // Every row goes through the transaction overload with the same insertTrans,
                    // so all inserts belong to one unit of work.
                    Add(item, insertTrans);
                }
                insertTrans.Commit();
            }
            catch (Exception ex)
            {
                // Rolling back also undoes rows that were already inserted: if the third of five
                // rows fails, the first two are discarded as well.
                insertTrans.Rollback();

                Logger.Error(ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null && conn.State != ConnectionState.Closed)
                    conn.Close();
                insertTrans.Dispose();
            }
        }

		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(HisMemberSystemRankInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update hismembersystemrank set ");
			strSql.Append("RankName=@RankName,");
			strSql.Append("RecencyFrom=@RecencyFrom,");
			strSql.Append("MonetaryMinValue=@MonetaryMinValue,");
			strSql.Append("MonetaryMaxValue=@MonetaryMaxValue,");
			strSql.Append("ShopId=@ShopId,");
			strSql.Append("IsDefault=@IsDefault");
			// Every column is written from the model, so a partly filled model also overwrites the
			// columns it did not set.
			strSql.Append(" where RankId=@RankId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RankName", MySqlDbType.String,50),
					new MySqlParameter("@RecencyFrom", MySqlDbType.DateTime),
					new MySqlParameter("@MonetaryMinValue", MySqlDbType.Double),
					new MySqlParameter("@MonetaryMaxValue", MySqlDbType.Double),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10),
					new MySqlParameter("@IsDefault", MySqlDbType.Int32,10),
					new MySqlParameter("@RankId", MySqlDbType.Int32,10)};
            try
            {
			    // The indexes follow the declaration order above, with @RankId last because it
			    // belongs to the WHERE clause.
			    parameters[0].Value = model.RankName;
			    parameters[1].Value = model.RecencyFrom;
			    parameters[2].Value = model.MonetaryMinValue;
			    parameters[3].Value = model.MonetaryMaxValue;
			    parameters[4].Value = model.ShopId;
			    parameters[5].Value = model.IsDefault;
			    parameters[6].Value = model.RankId;
                using (MySqlWriteLock wc = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);

                // Unlike the single-row Add, an update error is logged and then passed on to the
                // caller.
                throw ex;
            }
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int RankId)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from hismembersystemrank ");
			strSql.Append(" where RankId=@RankId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RankId", MySqlDbType.Int32)			};
			parameters[0].Value = RankId;
            // Deleting a RankId that does not exist affects no rows and reports nothing, and
            // errors are neither caught nor logged here.
            using (MySqlWriteLock wc = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public HisMemberSystemRankInfo GetModel(int RankId)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select RankId,RankName,RecencyFrom,MonetaryMinValue,MonetaryMaxValue,ShopId,IsDefault from hismembersystemrank ");
			strSql.Append(" where RankId=@RankId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RankId", MySqlDbType.Int32)			};
			parameters[0].Value = RankId;

			DataSet ds=MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
			// No matching row returns null, and when several rows match, only the first becomes
			// the model.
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
        public HisMemberSystemRankInfo DataRowToModel(DataRow row)
		{
			// A null row still returns a new model whose properties all keep their defaults.
			HisMemberSystemRankInfo model=new HisMemberSystemRankInfo();
			if (row != null)
			{
				// DBNull.ToString() gives "", so a NULL column is skipped and its property keeps
				// the model's default.
				if(row["RankId"]!=null && row["RankId"].ToString()!="")
				{
					model.RankId=int.Parse(row["RankId"].ToString());
				}
				// RankName has no empty check, so a NULL name becomes "" rather than staying at
				// its default.
				if(row["RankName"]!=null)
				{
					model.RankName=row["RankName"].ToString();
				}
				if(row["RecencyFrom"]!=null && row["RecencyFrom"].ToString()!="")
				{
					// Values go through their string form and back, so DateTime.Parse and
					// double.Parse use the current culture's formats.
					model.RecencyFrom=DateTime.Parse(row["RecencyFrom"].ToString());
				}
				if(row["MonetaryMinValue"]!=null && row["MonetaryMinValue"].ToString()!="")
				{
					model.MonetaryMinValue=double.Parse(row["MonetaryMinValue"].ToString());
				}
				if(row["MonetaryMaxValue"]!=null && row["MonetaryMaxValue"].ToString()!="")
				{
					model.MonetaryMaxValue=double.Parse(row["MonetaryMaxValue"].ToString());
				}
				if(row["ShopId"]!=null && row["ShopId"].ToString()!="")
				{
					model.ShopId=int.Parse(row["ShopId"].ToString());
				}
				if(row["IsDefault"]!=null && row["IsDefault"].ToString()!="")
				{
					model.IsDefault=int.Parse(row["IsDefault"].ToString());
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
            // IFNULL turns a NULL RecencyFrom into today's date, so rows read through GetList
            // always carry a date, unlike GetModel.
            strSql.Append("select RankId,RankName,IFNULL(RecencyFrom,CURDATE()) AS RecencyFrom,MonetaryMinValue,MonetaryMaxValue,ShopId,IsDefault ");
			strSql.Append(" FROM hismembersystemrank ");
			// strWhere is appended verbatim after "where" and must be a complete SQL condition,
			// while a blank or whitespace-only value returns every row.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}            
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}

		#endregion  BasicMethod
	}
}
