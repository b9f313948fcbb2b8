/*
 * Provides data access for the CheckLog table in MySQL: an existence check, an insert, single and
 * batched updates, deletes by id, by comma-separated id list or by age, and reads as a model or a
 * DataSet. Every method builds parameterized SQL text and runs it through MySqlHelperUtil against
 * DbAccess.BelrariaConnString. Write methods run their statement inside a using block on the
 * object returned by DbAccess.GetMySqlWriteLock_MainDB, while reads do not. The batched update is
 * the only method that opens its own connection and transactions, and the only one that logs
 * failures through Logger and reports them as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using System.Reflection;
using Zenmetra.Utility;
using log4net;


namespace Zenmetra.DAL
{
	
	public class CheckLog
	{
		
		/// <summary>
		/// The result comes from MySqlHelperUtil.Exists applied to a count(1) query filtered by
		/// LogId.
		/// </summary>
		public bool Exists(int LogId)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from CheckLog");
			strSql.Append(" where LogId=@LogId ");
			MySqlParameter[] parameters = {
					new MySqlParameter("@LogId", MySqlDbType.Int64)			};
			parameters[0].Value = LogId;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(),parameters);
		}
		
		/// <summary>
		/// Inserts one row built from the model. LogId is not in the column list, so the caller
		/// gets no id back from this method and no row count either.
		/// </summary>
		public void Add(CheckLogInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into CheckLog(");
			strSql.Append("ShopId,TradeNo,OrderNo,DlyBillStatus,ShipBillStatus,CheckDesc,CheckType,CheckTime,IsRead)");
			strSql.Append(" values (");
			strSql.Append("@ShopId,@TradeNo,@OrderNo,@DlyBillStatus,@ShipBillStatus,@CheckDesc,@CheckType,@CheckTime,@IsRead)");
			// Values are assigned by position through the counter i, not by parameter name, so
			// each parameter's place in this array must match the assignment order below. TradeNo
			// and OrderNo are sized at 100 characters and CheckDesc at 255. To add a column, put
			// it at the same position in the SQL column list, in this array and in the
			// assignments.
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@CheckDesc", MySqlDbType.String,255),
					new MySqlParameter("@CheckType", MySqlDbType.Int32),
					new MySqlParameter("@CheckTime", MySqlDbType.DateTime),
					new MySqlParameter("@IsRead", MySqlDbType.Bit)};
			int i = 0 ;
			parameters[i++].Value = model.ShopId;
			parameters[i++].Value = model.TradeNo;
			parameters[i++].Value = model.OrderNo;
			parameters[i++].Value = model.DlyBillStatus;
			parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.CheckDesc;
			parameters[i++].Value = model.CheckType;
			parameters[i++].Value = model.CheckTime;
			parameters[i++].Value = model.IsRead;
			
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			}
		}
		
		/// <summary>
		/// Overwrites every column of the row whose LogId equals model.LogId. It returns true only
		/// when the helper reports at least one affected row, so an unknown LogId gives false.
		/// </summary>
		public bool Update(CheckLogInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update CheckLog set ");
			strSql.Append("ShopId=@ShopId,");
			strSql.Append("TradeNo=@TradeNo,");
			strSql.Append("OrderNo=@OrderNo,");
			strSql.Append("DlyBillStatus=@DlyBillStatus,");
			strSql.Append("ShipBillStatus=@ShipBillStatus,");
			strSql.Append("CheckDesc=@CheckDesc,");
			strSql.Append("CheckType=@CheckType,");
			strSql.Append("CheckTime=@CheckTime,");
			strSql.Append("IsRead=@IsRead");
			strSql.Append(" where LogId=@LogId");
			// @LogId comes last because its value is the last one assigned in the index sequence
			// below, matching the WHERE clause at the end of the SQL.
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@CheckDesc", MySqlDbType.String,255),
					new MySqlParameter("@CheckType", MySqlDbType.Int32),
					new MySqlParameter("@CheckTime", MySqlDbType.DateTime),
					new MySqlParameter("@IsRead", MySqlDbType.Bit),
					new MySqlParameter("@LogId", MySqlDbType.Int32)};
			int i = 0 ;
			parameters[i++].Value = model.ShopId;
			parameters[i++].Value = model.TradeNo;
			parameters[i++].Value = model.OrderNo;
			parameters[i++].Value = model.DlyBillStatus;
			parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.CheckDesc;
			parameters[i++].Value = model.CheckType;
			parameters[i++].Value = model.CheckTime;
			parameters[i++].Value = model.IsRead;
			parameters[i++].Value = model.LogId;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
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
		}

        /// <summary>
        /// Applies the same full-row update as Update(CheckLogInfo) to each model in list, in
        /// batches of 500 on one shared connection, with each batch in its own ReadCommitted
        /// transaction. Example: 1,203 models give batches of 500, 500 and 203. It returns true
        /// after all batches commit, and an empty list returns true without running any statement.
        /// Any exception inside the try is logged and yields false, while batches committed before
        /// it stay committed. A null list throws at list.Count, before the try, so that exception
        /// reaches the caller.
        /// </summary>
        public bool Update(List<CheckLogInfo> list)
        {
            var count = list.Count;
            var pageSize = 500;
            int countNum;
            int i = 0;
            try
            {

                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction tran = null;
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();

                        // countNum is set at the start of each pass, before the increment reads
                        // it.
                        for (; i < count; i += countNum)
                        {

                            countNum = pageSize;
                            // The last batch shrinks to what remains. With count 1,203 and i at
                            // 1,000, countNum becomes 203, so GetRange never reads past the end of
                            // the list.
                            if (i + pageSize > count) countNum = count - i;
                            var tempList = list.GetRange(i, countNum);
                            //开启事务
                            tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                            foreach (var model in tempList)
                            {
                                StringBuilder strSql = new StringBuilder();
                                strSql.Append("update CheckLog set ");
                                strSql.Append("ShopId=@ShopId,");
                                strSql.Append("TradeNo=@TradeNo,");
                                strSql.Append("OrderNo=@OrderNo,");
                                strSql.Append("DlyBillStatus=@DlyBillStatus,");
                                strSql.Append("ShipBillStatus=@ShipBillStatus,");
                                strSql.Append("CheckDesc=@CheckDesc,");
                                strSql.Append("CheckType=@CheckType,");
                                strSql.Append("CheckTime=@CheckTime,");
                                strSql.Append("IsRead=@IsRead");
                                strSql.Append(" where LogId=@LogId");
                                MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int32),
					new MySqlParameter("@CheckDesc", MySqlDbType.String,255),
					new MySqlParameter("@CheckType", MySqlDbType.Int32),
					new MySqlParameter("@CheckTime", MySqlDbType.DateTime),
					new MySqlParameter("@IsRead", MySqlDbType.Bit),
					new MySqlParameter("@LogId", MySqlDbType.Int32)};
                                int j = 0;
                                parameters[j++].Value = model.ShopId;
                                parameters[j++].Value = model.TradeNo;
                                parameters[j++].Value = model.OrderNo;
                                parameters[j++].Value = model.DlyBillStatus;
                                parameters[j++].Value = model.ShipBillStatus;
                                parameters[j++].Value = model.CheckDesc;
                                parameters[j++].Value = model.CheckType;
                                parameters[j++].Value = model.CheckTime;
                                parameters[j++].Value = model.IsRead;
                                parameters[j++].Value = model.LogId;
                                // The statement runs on the transaction, so it belongs to the
                                // current batch. The affected-row count is not checked, so a LogId
                                // that matches no row does not change the result.
                                var rows = MySqlHelperUtil.ExecuteNonQuery(tran, CommandType.Text, strSql.ToString(), parameters);
                            }
                            //每500条提交一次
                            tran.Commit();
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
            finally
            {

            }
        }


        
		/// <summary>
		/// Removes the row with this LogId and returns false when no row matched.
		/// </summary>
		public bool Delete(int LogId)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from CheckLog ");
			strSql.Append(" where LogId=@LogId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@LogId", MySqlDbType.Int64)			};
			parameters[0].Value = LogId;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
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
		}
        public bool DeleteList(string LogIdlist )
		{
            var idNames = new List<string>();
            var paramList = new List<MySqlParameter>();
            foreach (var item in (LogIdlist ?? string.Empty).Split(','))
            {
                int id;
                if (!int.TryParse(item.Trim(), out id))
                {
                    continue;
                }
                // Names are numbered from the current list size, so they stay unique and
                // contiguous even when skipped pieces leave gaps in the input.
                var name = "@LogId" + paramList.Count;
                var parameter = new MySqlParameter(name, MySqlDbType.Int32);
                parameter.Value = id;
                paramList.Add(parameter);
                idNames.Add(name);
            }
            // A null, empty or all-invalid input ends here with false and sends nothing to the
            // database; without this check the SQL would end in an empty "in ()", which MySQL
            // rejects as a syntax error.
            if (paramList.Count == 0)
            {
                return false;
            }
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from CheckLog ");
			// Only the generated parameter names go into the SQL text; the ids themselves are
			// passed as parameter values.
			strSql.Append(" where LogId in ("+string.Join(",", idNames) + ")  ");
		    using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), paramList.ToArray());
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
        /// Deletes rows whose CheckTime is more than ten days before the time of the call. It
        /// returns true only if at least one row was removed, so a run with nothing old enough
        /// returns false.
        /// </summary>
        public bool DeleteExpireLog()
        {
            string sqlText = @"DELETE FROM CheckLog WHERE CheckTime < @CheckTime";
            MySqlParameter[] parameters =
            {
                new MySqlParameter("@CheckTime", MySqlDbType.DateTime)
            };
            // The cutoff is taken from the local clock through DateTime.Now, so stored CheckTime
            // values must use the same local time for the ten-day window to hold.
            parameters[0].Value = DateTime.Now.AddDays(-10);
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                var rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sqlText, parameters);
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
        /// Reads one row by LogId into a new CheckLogInfo, or returns null when no row matches.
        /// </summary>
        public CheckLogInfo GetModel(int LogId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(
                "select LogId,ShopId,TradeNo,OrderNo,DlyBillStatus,ShipBillStatus,CheckDesc,CheckType,CheckTime,IsRead FROM CheckLog ");
            strSql.Append(" where LogId=@LogId");
            var parameters = new[]
					{
						 
						new MySqlParameter("@LogId", MySqlDbType.Int32)
					};
            parameters[0].Value = LogId;

            var model = new CheckLogInfo();
            var ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			// Only the first row of the first table is read.
			if(ds.Tables[0].Rows.Count>0)
			{
				// Integer columns are parsed only when their text is non-empty. DBNull.ToString
				// gives an empty string, so a NULL column leaves the model's default value instead
				// of making int.Parse throw.
				if(ds.Tables[0].Rows[0]["LogId"].ToString()!="")
				{
					model.LogId= int.Parse(ds.Tables[0].Rows[0]["LogId"].ToString());
				}
                // ShopId and CheckTime are read through MySqlHelperUtil helpers instead, and
                // CheckTime is given ConstInfo.MySqlMaxDate as its fallback argument.
                model.ShopId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ShopId");

				// String columns use ToString directly, so a NULL comes back as an empty string,
				// not null.
				model.TradeNo=ds.Tables[0].Rows[0]["TradeNo"].ToString();
				model.OrderNo=ds.Tables[0].Rows[0]["OrderNo"].ToString();
				if(ds.Tables[0].Rows[0]["DlyBillStatus"].ToString()!="")
				{
					model.DlyBillStatus= int.Parse(ds.Tables[0].Rows[0]["DlyBillStatus"].ToString());
				}
					if(ds.Tables[0].Rows[0]["ShipBillStatus"].ToString()!="")
				{
					model.ShipBillStatus= int.Parse(ds.Tables[0].Rows[0]["ShipBillStatus"].ToString());
				}
				model.CheckDesc=ds.Tables[0].Rows[0]["CheckDesc"].ToString();
				if(ds.Tables[0].Rows[0]["CheckType"].ToString()!="")
				{
					model.CheckType= int.Parse(ds.Tables[0].Rows[0]["CheckType"].ToString());
				}
				model.CheckTime= MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0],"CheckTime",ConstInfo.MySqlMaxDate);
				// Convert.ToBoolean throws on DBNull, so a NULL IsRead makes this method throw.
				model.IsRead= Convert.ToBoolean(ds.Tables[0].Rows[0]["IsRead"]);

				return model;
			}
			else
			{
				return null;
			}
		}

		
		/// <summary>
		/// Returns all columns, newest CheckTime first. strWhere is appended as raw SQL text after
		/// "where" and carries no parameters, so callers write the condition themselves. A blank or
		/// whitespace-only strWhere returns every row, and a null strWhere throws at Trim.
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select LogId,ShopId,TradeNo,OrderNo,DlyBillStatus,ShipBillStatus,CheckDesc,CheckType,CheckTime,IsRead ");
			strSql.Append(" FROM CheckLog ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
            strSql.Append(" ORDER BY CheckTime DESC");
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}

        /// <summary>
        /// The logger is named after the declaring type, which is found through reflection when the
        /// type is initialized; only the batched Update writes to it.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
