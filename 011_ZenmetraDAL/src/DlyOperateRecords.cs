/*
 * Stores and queries records of operations on delivery bills, keyed by shop type, shop identifier
 * and trade number, in the `dlyoperaterecords` table. Add inserts a record and returns its new id;
 * Exists and the two GetDlyOperateRecords overloads look records up; Update changes a record's
 * status and operation type. GetDlyOperateRecordCount and RemoveDlyOperateRecord use the same
 * CreateDate cutoff, so the count shows how many rows a purge with that cutoff would delete if
 * nothing changes in between. CreateDate is stored as an integer timestamp: Add converts with
 * Ext_ToTimestamp and reads convert back with Ext_ToDateTime. Errors are logged by message only
 * and turned into 0, false, -1 or an empty or partial list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using log4net;
using System.Reflection;
using Zenmetra.Models;
using Zenmetra.Utility;
namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:DlyOperateRecords
	/// </summary>
    public class DlyOperateRecords
    {
        /// <summary>
        /// Static logger named after this class, shared by all methods below.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 查询物流单操作数量
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public int GetDlyOperateRecordCount(long date)
        {
            // The cutoff is inclusive and compared against the stored integer CreateDate, so date
            // must be in the same timestamp unit that Add writes.
            string strSql = "SELECT Count(0) FROM dlyoperaterecords WHERE CreateDate <= @CreateDate ";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@CreateDate",MySqlDbType.Int64,20) };
            try
            {
                parameters[0].Value = date;
                // A failure returns 0, which the caller cannot tell apart from a table with no
                // matching rows.
                return Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters));
            }
            catch(System.Exception ex)
            {
                Logger.Error(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// 物流单是否已经存在
        /// </summary>
        /// <returns></returns>
        public bool Exists(string shopType, string shopIdent, string tradeNo, OperateType operateType, OperateStatus status)
        {
            // A match needs all five values to be equal; the method only reports whether at least
            // one such row exists.
            string strSql = "SELECT Count(0) FROM dlyoperaterecords WHERE Status = @Status and ShopType=@ShopType and ShopIdent=@ShopIdent and TradeNo=@TradeNo and OperateType=@OperateType";
            // The declaration order differs from the order in the SQL; parameters bind by name,
            // but the values below are set by index, so the indexes must follow this array.
            MySqlParameter[] parameters = {
                    new MySqlParameter("@Status",MySqlDbType.Int32,4),
                    new MySqlParameter("@OperateType",MySqlDbType.Int32,4),
                    new MySqlParameter("@ShopType",MySqlDbType.String,30),
                    new MySqlParameter("@ShopIdent",MySqlDbType.String,50),
                    new MySqlParameter("@TradeNo",MySqlDbType.String,100)  
                  };
            try
            {
                parameters[0].Value = (int)status;
                parameters[1].Value = (int)operateType;
                // Null strings become "", so a null argument matches rows holding an empty string
                // rather than NULL.
                parameters[2].Value = shopType??"";
                parameters[3].Value = shopIdent??"";
                parameters[4].Value = tradeNo??"";
                // Count(0) comes back as a scalar; any count above zero means true. A failure also
                // returns false, the same as no match.
                return Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters)) > 0;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 移除物流单
        /// </summary>
        /// <returns></returns>
        public bool RemoveDlyOperateRecord(long date)
        {
            // Deletes every row at or before the cutoff, using the same condition as
            // GetDlyOperateRecordCount.
            string strSql = "DELETE FROM `dlyoperaterecords` WHERE CreateDate <= @CreateDate  ";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@CreateDate",MySqlDbType.Int64,20) };
            try
            {
                parameters[0].Value = date;
                // Returns true only if at least one row was deleted, so an empty purge and a
                // failed one both give false.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters) > 0;
            }
            catch (System.Exception ex)
            {
                Logger.ErrorFormat("清理dlyoperaterecords错误{0}", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(DlyOperateRecordsInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            // Only Status and OperateType change; the row must match Id and all three identifiers,
            // so a record whose shop type, shop identifier or trade number differs from the model
            // is left unchanged and the method returns false.
            strSql.Append(@" update `dlyoperaterecords` set Status=@Status,OperateType=@OperateType  where Id=@Id  and ShopType=@ShopType and ShopIdent=@ShopIdent and TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
                    new MySqlParameter("@Status",MySqlDbType.Int32,4),
                    new MySqlParameter("@OperateType",MySqlDbType.Int32,4),
                    new MySqlParameter("@Id",MySqlDbType.Int64),
                    new MySqlParameter("@ShopType",MySqlDbType.String,30),
                    new MySqlParameter("@ShopIdent",MySqlDbType.String,50),
                    new MySqlParameter("@TradeNo",MySqlDbType.String,100)  
                  };
            try
            {
                parameters[0].Value = (int)model.OperateStatus;
                parameters[1].Value = (int)model.OperateType;
                parameters[2].Value = model.Id;
                parameters[3].Value = model.ShopType??"";
                parameters[4].Value = model.ShopIdent??"";
                parameters[5].Value = model.TradeNo??"";
                strSql.Append(";");
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 获取物流单
        /// </summary>
        /// <returns></returns>
        public List<DlyOperateRecordsInfo> GetDlyOperateRecords(string shopType,string shopIdent,string tradeNo)
        {
            // Returns every record for one trade of one shop, whatever its operation type or
            // status.
            string strSql = "SELECT * FROM dlyoperaterecords WHERE ShopType=@ShopType AND ShopIdent = @ShopIdent and TradeNo = @TradeNo";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@ShopType",MySqlDbType.VarChar,50),
                    new MySqlParameter("@ShopIdent",MySqlDbType.VarChar,100),
                    new MySqlParameter("@TradeNo",MySqlDbType.VarChar,50)  
                  };
            List<DlyOperateRecordsInfo> list = new List<DlyOperateRecordsInfo>();
            try
            {
                parameters[0].Value = shopType??"";
                // Only shopType is given the empty-string default; shopIdent and tradeNo are bound
                // as passed.
                parameters[1].Value = shopIdent;
                parameters[2].Value = tradeNo;
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters))
                {
                    while (dr.Read())
                    {
                        DlyOperateRecordsInfo record = new DlyOperateRecordsInfo();
                        record.Id =Convert.ToInt64(dr["Id"]);
                        // The three identifiers are copied from the arguments, not read from the
                        // row, so a null shopType argument searches for "" but leaves null on each
                        // record.
                        record.ShopIdent = shopIdent ;
                        record.ShopType = shopType ;
                        record.TradeNo = tradeNo;
                        // Status and OperateType are read as Int16 and cast to the enums; the cast
                        // does not check that the value is a defined member.
                        record.OperateStatus = (OperateStatus)Convert.ToInt16(dr["Status"]);
                        record.OperateType = (OperateType)Convert.ToInt16(dr["OperateType"]);
                        record.DlyForm = dr["DlyForm"].ToString();
                        record.DlyBillNo = dr["DlyBillNo"].ToString();
                        // The stored integer timestamp is turned back into a DateTime with
                        // Ext_ToDateTime.
                        record.CreateDate = Convert.ToInt64(dr["CreateDate"]).Ext_ToDateTime();
                        list.Add(record);
                    }
                    dr.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Records added before the error are kept and returned, so the list may be
                // partial.
                Logger.Error(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// 获取物流单
        /// </summary>
        /// <returns></returns>
        public List<DlyOperateRecordsInfo> GetDlyOperateRecords(string shopType, string shopIdent, OperateType operateType)
        {
            // Returns every record of one operation type for a shop, across all trades.
            string strSql = "SELECT * FROM dlyoperaterecords WHERE ShopType=@ShopType AND ShopIdent = @ShopIdent and OperateType = @OperateType";
            MySqlParameter[] parameters = {
                    new MySqlParameter("@ShopType",MySqlDbType.VarChar,50),
                    new MySqlParameter("@ShopIdent",MySqlDbType.VarChar,100),
                    new MySqlParameter("@OperateType",MySqlDbType.UInt16,1)  
                  };
            List<DlyOperateRecordsInfo> list = new List<DlyOperateRecordsInfo>();
            try
            {
                parameters[0].Value = shopType??"";
                parameters[1].Value = shopIdent;
                // The enum's int value is bound to the parameter declared as UInt16.
                parameters[2].Value = (int)operateType;
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters))
                {
                    while (dr.Read())
                    {
                        DlyOperateRecordsInfo record = new DlyOperateRecordsInfo();
                        record.Id = Convert.ToInt64(dr["Id"]);
                        record.ShopIdent = shopIdent;
                        record.ShopType = shopType;
                        // Unlike the other overload, TradeNo comes from each row here, because the
                        // query spans trades.
                        record.TradeNo = dr["TradeNo"].ToString();
                        record.OperateStatus = (OperateStatus)Convert.ToInt16(dr["Status"]);
                        // Every returned row matched the requested type, so the argument is reused
                        // instead of reading the column.
                        record.OperateType = operateType;
                        record.DlyForm = dr["DlyForm"].ToString();
                        record.DlyBillNo = dr["DlyBillNo"].ToString();
                        record.CreateDate = Convert.ToInt64(dr["CreateDate"]).Ext_ToDateTime();
                        list.Add(record);
                    }
                    dr.Close();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(DlyOperateRecordsInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            // Id is not supplied, so the database assigns it; the second statement appended below
            // reads that value back.
            strSql.Append(@" insert into `dlyoperaterecords` (ShopType,ShopIdent,TradeNo,DlyForm,DlyBillNo,CreateDate,OperateType,Status) values(@ShopType,@ShopIdent,@TradeNo,@DlyForm,@DlyBillNo,@CreateDate,@OperateType,@Status)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopType", MySqlDbType.VarChar,30),
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50),
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,100),
					new MySqlParameter("@DlyForm", MySqlDbType.VarChar,20),
					new MySqlParameter("@DlyBillNo", MySqlDbType.VarChar,120),
					new MySqlParameter("@CreateDate", MySqlDbType.Int32,20),
					new MySqlParameter("@OperateType", MySqlDbType.Int16,1),
					new MySqlParameter("@Status", MySqlDbType.Int16,1)
            };
            try
            {
                parameters[0].Value = model.ShopType;
                parameters[1].Value = model.ShopIdent;
                parameters[2].Value = model.TradeNo;
                parameters[3].Value = model.DlyForm;
                parameters[4].Value = model.DlyBillNo;
                // The DateTime is converted with Ext_ToTimestamp and narrowed to int to match the
                // Int32 parameter.
                parameters[5].Value = (int)model.CreateDate.Ext_ToTimestamp();
                parameters[6].Value = model.OperateType;
                parameters[7].Value = model.OperateStatus;
                strSql.Append(";");
                // Both statements run in one command on one connection, so LAST_INSERT_ID()
                // returns the id just generated there. The INSERT yields no result set, so
                // ExecuteScalar takes this SELECT's single value; the table is not empty after the
                // insert, so LIMIT 1 still returns one row.
                strSql.Append(" SELECT LAST_INSERT_ID() FROM `dlyoperaterecords` limit 1;");
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // Returns the new id as an int, or -1 from the catch block if anything failed.
                return Convert.ToInt32(obj);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message);
                return -1;
            }
        }
    }
}
