/*
 * Reads and writes rows of the MySQL mergedtrade table and maps them to MergedTradeInfo models.
 * Each method builds its SQL text and hands it to MySqlHelperUtil along with the
 * DbAccess.BelrariaConnString connection string or a caller's transaction. Rows read back are
 * turned into models through DataRowToModel. The transactional Add runs inside the caller's
 * transaction and returns the new key. Unmerge opens its own transaction to detach trades and
 * packages from merged records and delete those records, then writes operation logs only after the
 * commit succeeds. The static logger is the only state the methods share.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;

namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:MergedTrade
	/// </summary>
	public class MergedTrade
	{
        /// <summary>
        /// Static, so one logger is shared by every instance. The transactional Add and Unmerge use
        /// it to record failures before rethrowing or reporting them.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The class keeps no instance state, so a new instance per use behaves the same as a
		/// shared one.
		/// </summary>
		public MergedTrade()
		{}
        #region 获得数据列表

        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long MergedId)
        {
            // count(1) is filtered by a bound @MergedId parameter, so the id never enters the SQL
            // text. MySqlHelperUtil.Exists turns the count into the boolean result.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from mergedtrade");
            strSql.Append(" where MergedId=@MergedId"); 
            MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64)			};
            parameters[0].Value = MergedId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public bool Add(Zenmetra.Models.MergedTradeInfo model)
		{
			// MergedId is left out of the column list, so its value comes from the database rather
			// than from model.MergedId.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into mergedtrade(");
			strSql.Append("ShopId,ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,CreateTime,Type,Status,MergedCode)");
			strSql.Append(" values (");
			strSql.Append("@ShopId,@ShopType,@BuyerIdent,@ReceiverName,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverZip,@ReceiverMobile,@ReceiverPhone,@RegionId,@CreateTime,@Type,@Status,@MergedCode)");
			// The order of this array must match the index assignments below. Moving a parameter
			// without moving its assignment would bind a value to the wrong column.
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@ShopType", MySqlDbType.String,50),
					new MySqlParameter("@BuyerIdent", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverName", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverState", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverCity", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverDistrict", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverZip", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.String,80),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.String,30),
					new MySqlParameter("@RegionId", MySqlDbType.Int32,11),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@Type", MySqlDbType.String,50),
					new MySqlParameter("@Status", MySqlDbType.Byte),
					new MySqlParameter("@MergedCode", MySqlDbType.String,50)};
			parameters[0].Value = model.ShopId;
			parameters[1].Value = model.ShopType;
			parameters[2].Value = model.BuyerIdent;
			parameters[3].Value = model.ReceiverName;
			parameters[4].Value = model.ReceiverState;
			parameters[5].Value = model.ReceiverCity;
			parameters[6].Value = model.ReceiverDistrict;
			parameters[7].Value = model.ReceiverAddress;
			parameters[8].Value = model.ReceiverZip;
			parameters[9].Value = model.ReceiverMobile;
			parameters[10].Value = model.ReceiverPhone;
			parameters[11].Value = model.RegionId;
			parameters[12].Value = model.CreateTime;
			parameters[13].Value = model.Type;
			parameters[14].Value = model.Status;
			parameters[15].Value = model.MergedCode;

            // True when at least one row was inserted. This overload does not report the generated
            // MergedId; the transactional overload below does.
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
	    /// Runs on the caller's transaction, so the caller owns the connection, the commit and the
	    /// rollback. Returns the MergedId generated by the insert.
	    /// </summary>
	    public int Add(MergedTradeInfo model,MySqlTransaction trans)
	    {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into mergedtrade(");
            strSql.Append("ShopId,ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,CreateTime,Type,Status,MergedCode)");
            strSql.Append(" values (");
            strSql.Append("@ShopId,@ShopType,@BuyerIdent,@ReceiverName,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverZip,@ReceiverMobile,@ReceiverPhone,@RegionId,@CreateTime,@Type,@Status,@MergedCode)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@ShopType", MySqlDbType.String,50),
					new MySqlParameter("@BuyerIdent", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverName", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverState", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverCity", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverDistrict", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverZip", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.String,80),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.String,30),
					new MySqlParameter("@RegionId", MySqlDbType.Int32,11),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@Type", MySqlDbType.String,50),
					new MySqlParameter("@Status", MySqlDbType.Byte),
					new MySqlParameter("@MergedCode", MySqlDbType.String,50)};
            try
            {
                parameters[0].Value = model.ShopId;
                parameters[1].Value = model.ShopType;
                parameters[2].Value = model.BuyerIdent;
                parameters[3].Value = model.ReceiverName;
                parameters[4].Value = model.ReceiverState;
                parameters[5].Value = model.ReceiverCity;
                parameters[6].Value = model.ReceiverDistrict;
                parameters[7].Value = model.ReceiverAddress;
                parameters[8].Value = model.ReceiverZip;
                parameters[9].Value = model.ReceiverMobile;
                parameters[10].Value = model.ReceiverPhone;
                parameters[11].Value = model.RegionId;
                parameters[12].Value = model.CreateTime;
                parameters[13].Value = model.Type;
                parameters[14].Value = model.Status;
                parameters[15].Value = model.MergedCode;
                // The semicolon lets the insert and the id query travel as one batch through a
                // single ExecuteScalar call.
                strSql.Append(";");
                // LAST_INSERT_ID() reads the id generated on this same connection by the insert
                // just before it. That insert guarantees the table has at least one row, so the
                // FROM clause yields a row, and limit 1 keeps exactly one for ExecuteScalar to
                // read.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `mergedtrade` limit 1;");
                // The write lock from DbAccess is held only while the batch runs. Disposal at the
                // end of the using block releases it on both the return path and the exception
                // path.
                using (var lockObj = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);
                    // Convert.ToInt32 narrows the scalar to int. An id beyond Int32 range would
                    // throw here and be handled by the catch below.
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                // The message is logged and the exception propagates, so the caller can roll back
                // its transaction.
                Logger.Error(ex.Message);
                throw ex;
            }

	    }
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(Zenmetra.Models.MergedTradeInfo model)
		{
			// Every column except MergedCode is overwritten from the model, keyed on MergedId.
			// MergedCode therefore keeps its stored value after an update.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update mergedtrade set ");
			strSql.Append("ShopId=@ShopId,");
			strSql.Append("ShopType=@ShopType,");
			strSql.Append("BuyerIdent=@BuyerIdent,");
			strSql.Append("ReceiverName=@ReceiverName,");
			strSql.Append("ReceiverState=@ReceiverState,");
			strSql.Append("ReceiverCity=@ReceiverCity,");
			strSql.Append("ReceiverDistrict=@ReceiverDistrict,");
			strSql.Append("ReceiverAddress=@ReceiverAddress,");
			strSql.Append("ReceiverZip=@ReceiverZip,");
			strSql.Append("ReceiverMobile=@ReceiverMobile,");
			strSql.Append("ReceiverPhone=@ReceiverPhone,");
			strSql.Append("RegionId=@RegionId,");
			strSql.Append("CreateTime=@CreateTime,");
			strSql.Append("Type=@Type,");
			strSql.Append("Status=@Status");
			strSql.Append(" where MergedId=@MergedId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@ShopType", MySqlDbType.String,50),
					new MySqlParameter("@BuyerIdent", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverName", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverState", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverCity", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverDistrict", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverZip", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.String,80),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.String,30),
					new MySqlParameter("@RegionId", MySqlDbType.Int32,11),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@Type", MySqlDbType.String,50),
					new MySqlParameter("@Status", MySqlDbType.Byte),
					new MySqlParameter("@MergedId", MySqlDbType.Int64)};
			parameters[0].Value = model.ShopId;
			parameters[1].Value = model.ShopType;
			parameters[2].Value = model.BuyerIdent;
			parameters[3].Value = model.ReceiverName;
			parameters[4].Value = model.ReceiverState;
			parameters[5].Value = model.ReceiverCity;
			parameters[6].Value = model.ReceiverDistrict;
			parameters[7].Value = model.ReceiverAddress;
			parameters[8].Value = model.ReceiverZip;
			parameters[9].Value = model.ReceiverMobile;
			parameters[10].Value = model.ReceiverPhone;
			parameters[11].Value = model.RegionId;
			parameters[12].Value = model.CreateTime;
			parameters[13].Value = model.Type;
			parameters[14].Value = model.Status;
			// The last parameter is the key for the where clause, not a column being set.
			parameters[15].Value = model.MergedId;

            // False means no row was affected, for example when no row has this MergedId.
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
		/// 删除一条数据
		/// </summary>
		public bool Delete(long MergedId)
		{
			
			// Removes at most the single row whose key matches. The result is false when no row
			// matched.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from mergedtrade ");
			strSql.Append(" where MergedId=@MergedId" );
			MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64)			};
			parameters[0].Value = MergedId;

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
        public bool DeleteList(string mergedIdlist )
        {
            // Only values that parse as long survive, and each is re-rendered from the parsed
            // number, so only digits and a minus sign reach the SQL text. Example: "'12', 7,abc"
            // gives "12" and "7", while "abc" is dropped.
            List<string> ids = new List<string>();
            // A null list is treated as empty; splitting it yields one empty item, which fails to
            // parse.
            foreach (string item in (mergedIdlist ?? string.Empty).Split(','))
            {
                long id;
                // Whitespace is trimmed first and surrounding single quotes second, so " '12' "
                // becomes "12".
                if (long.TryParse(item.Trim().Trim('\''), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // With no valid ids the method returns false without contacting the database.
            if (ids.Count == 0)
            {
                return false;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from mergedtrade ");
            // For ids 12 and 7 the clause becomes "where MergedId in (12,7)".
            strSql.Append(" where MergedId in (" + string.Join(",", ids) + ")  ");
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
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.MergedTradeInfo GetModel(long mergedId)
		{
			
			// Selects every column that DataRowToModel reads, so the model is fully populated.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select MergedId,ShopId,ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,CreateTime,Type,Status,MergedCode from mergedtrade ");
			strSql.Append(" where MergedId=@MergedId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64)			};
			parameters[0].Value = mergedId;

			MergedTradeInfo model=new MergedTradeInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			// Only the first row is mapped, and null is returned when the id has no row.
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
		/// 根据平台合并单号查询合并单信息
		/// </summary>
		/// <param name="mergedCode"></param>
		/// <returns></returns>
		public Int64 GetMergedIdByMergedCode(string mergedCode)
		{
			// -1 is what callers receive when no record matches the code.
			long mergedId = -1;
			// Rows whose Status is 5 are excluded. If several remaining rows share the code, only
			// the first returned row is used.
			string strSql=string .Format("select MergedId from mergedtrade  where MergedCode=@MergedCode AND Status<>{0}",5);
			MySqlParameter[] parameters = {
					new MySqlParameter("@MergedCode", MySqlDbType.String)		};
			parameters[0].Value = mergedCode;

			MergedTradeInfo model=new MergedTradeInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			if(ds.Tables[0].Rows.Count>0)
			{
                mergedId = MySqlHelperUtil.GetInt64(ds.Tables[0].Rows[0], "MergedId");
			}
			return mergedId;
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.MergedTradeInfo DataRowToModel(DataRow row)
		{
			// A null row yields a default model instead of null, so callers always get an object
			// back.
			Zenmetra.Models.MergedTradeInfo model=new Zenmetra.Models.MergedTradeInfo();
			if (row != null)
			{
				model.MergedId = MySqlHelperUtil.GetInt64(row, "MergedId");
				model.ShopId =Convert.ToInt32( MySqlHelperUtil.GetInt(row, "ShopId"));
				model.ShopType = MySqlHelperUtil.GetString(row, "ShopType");
				model.BuyerIdent = MySqlHelperUtil.GetString(row, "BuyerIdent");
				model.ReceiverName = MySqlHelperUtil.GetString(row, "ReceiverName");
				model.ReceiverState = MySqlHelperUtil.GetString(row, "ReceiverState");
				model.ReceiverCity = MySqlHelperUtil.GetString(row, "ReceiverCity");
				model.ReceiverDistrict = MySqlHelperUtil.GetString(row, "ReceiverDistrict");
				model.ReceiverAddress = MySqlHelperUtil.GetString(row, "ReceiverAddress");
				model.ReceiverZip = MySqlHelperUtil.GetString(row, "ReceiverZip");
				model.ReceiverMobile = MySqlHelperUtil.GetString(row, "ReceiverMobile");
				model.ReceiverPhone = MySqlHelperUtil.GetString(row, "ReceiverPhone");
				model.RegionId = MySqlHelperUtil.GetInt(row, "RegionId");
                // ConstInfo.MySqlMaxDate is passed to the helper as the default value for
                // CreateTime.
                model.CreateTime = MySqlHelperUtil.GetDateTime(row, "CreateTime", ConstInfo.MySqlMaxDate);
				model.Type = MySqlHelperUtil.GetString(row, "Type");
				model.Status = MySqlHelperUtil.GetByte(row, "Status");
                model.MergedCode = MySqlHelperUtil.GetString(row, "MergedCode");
			}
			return model;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			// strWhere must not be null, because Trim is called on it. Empty or whitespace-only
			// text returns every row of the table.
			StringBuilder strSql=new StringBuilder();
			// ShopType is not in this column list, so rows from GetList lack that column.
			strSql.Append("select MergedId,ShopId,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,CreateTime,Type,Status,MergedCode ");
			strSql.Append(" FROM mergedtrade ");
			if(strWhere.Trim()!="")
			{
				// The condition text is appended as given, with no parameters, so whatever the
				// caller passes becomes part of the SQL.
				strSql.Append(" where "+strWhere);
			}

            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		} 

        
        /// <summary>
        /// 撤消合并单
        /// </summary>
        /// <param name="mergedIds"></param>
        /// <returns></returns>
	    public Tuple<bool, string> Unmerge(long[] mergedIds)
	    {
            // The outer try turns every failure, including those rethrown from the transaction
            // block, into a (false, message) result instead of an exception.
            try
            {
                // Ids are collected across all merged records so that logs can be written after
                // the commit.
                List<int> tradeIds = new List<int>();
                List<long> pkgIds = new List<long>();
                Trade _tradeDal=new Trade();
                Package _pkgDal=new Package();
                // Unmerge owns this connection and transaction, so callers cannot enlist it in a
                // transaction of their own.
                using (var connection = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    connection.Open();
                    using (var trans = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        try
                        {
                            string strSql = string.Empty;
                            // An empty array commits an empty transaction and returns (true, "").
                            // A null array throws here, is rolled back, and comes back as false.
                            foreach (long mergedId in mergedIds)
                            {
                                // The id lookups go through the Trade and Package classes, which
                                // are not handed this transaction. They run before the updates for
                                // the same MergedId, so they still see the links that the updates
                                // are about to clear.
                                var tids = _tradeDal.GetTradeIdsByMergedId(mergedId);
                                tradeIds.AddRange(tids);

                                var pkgids = _pkgDal.GetPackageIdsByMergedId(mergedId, null);
                                pkgIds.AddRange(pkgids);

                                // Setting MergedId to -1 detaches the trades from this merged
                                // record. The id is a long, so formatting it into the text yields
                                // only digits.
                                strSql = string.Format("UPDATE Trade SET MergedId=-1 WHERE MergedId={0};", mergedId);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

                                strSql = string.Format("UPDATE Package SET MergedId=-1 WHERE MergedId={0};", mergedId);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

                                // The merged record is deleted only after its trades and packages
                                // have been detached.
                                strSql = string.Format("DELETE FROM MergedTrade WHERE MergedId={0};", mergedId);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
                            }
                            // A single commit covers every id in the array. A failure on any of
                            // them undoes the changes for all of them.
                            trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("MergedTrade.Unmerge", ex);
                            trans.Rollback();
                            // Rethrowing sends the error to the outer catch, which logs it again
                            // and returns false.
                            throw;
                        }
                    }
                    // The logs are written outside the transaction and only after a successful
                    // commit. A failure while logging is caught by the outer catch and reported as
                    // false even though the unmerge is already committed.
                    OpLog log = new OpLog();
                    foreach (var tradeId in tradeIds)
                    {
                        log.AddLog(tradeId, OpType.Trade, "撤消包裹单");
                    }
                    foreach (var pkgId in pkgIds)
                    {
                        log.AddLog(pkgId, OpType.Package, "撤消包裹单");
                    }
                    // On success the message part of the tuple is empty.
                    return Tuple.Create(true, "");
                }

                
            }
            catch (Exception ex)
            {
                // This also covers failures to open the connection, which happen before any
                // transaction exists.
                Logger.Error("MergedTrade.Unmerge", ex);
                return Tuple.Create(false, ex.Message);
            }
	    }
        #endregion  BasicMethod
		#endregion
	}
}
