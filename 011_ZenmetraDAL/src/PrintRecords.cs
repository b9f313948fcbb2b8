/*
 * Stores and reads print records in the printrecords table, reached through
 * DbAccess.RegionConnString. Add binds a PrintRecordsInfo to a parameterized insert. GetModel and
 * GetModelByTradeNo run selects over the same eleven columns and pass each returned row to
 * DataRowToModel, which builds the model field by field. DeleteList removes records created before
 * a cutoff and returns how many went. Apart from the shared logger the class keeps no state, so
 * its methods can be called in any order.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Reflection;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public class PrintRecords
	{
		/// <summary>
		/// One logger for the class, named after the declaring type found by reflection and shared
		/// by all instances.
		/// </summary>
		static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public bool Add(PrintRecordsInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into printrecords(");
            strSql.Append("DlyCorpCode,DlyCorp,DlyBillNo,ReceiverAddress,BillType,MergeBillNo,IsMerge,PrintNo,TradeNo,CreateTime)");
            strSql.Append(" values (");
            strSql.Append("@DlyCorpCode,@DlyCorp,@DlyBillNo,@ReceiverAddress,@BillType,@MergeBillNo,@IsMerge,@PrintNo,@TradeNo,@CreateTime)");
            // Values are assigned to these parameters by position below, so their order must match
            // the assignment list. The number after each VarChar is the size handed to the driver,
            // for example 20 for DlyCorpCode.
            MySqlParameter[] parameters = {
					new MySqlParameter("@DlyCorpCode", MySqlDbType.VarChar,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.VarChar,100),
					new MySqlParameter("@DlyBillNo", MySqlDbType.VarChar,100),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.VarChar,255),
					new MySqlParameter("@BillType", MySqlDbType.VarChar,20),
					new MySqlParameter("@MergeBillNo", MySqlDbType.VarChar,500),
					new MySqlParameter("@IsMerge", MySqlDbType.Bit),
					new MySqlParameter("@PrintNo", MySqlDbType.VarChar,255),
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime)};
            // i moves forward once per assignment, so adding or moving a column means editing the
            // array and this list together; otherwise values land in the wrong parameter.
            int i = 0;
            parameters[i++].Value = model.DlyCorpCode;
            parameters[i++].Value = model.DlyCorp;
            parameters[i++].Value = model.DlyBillNo;
            parameters[i++].Value = model.ReceiverAddress;
            parameters[i++].Value = model.BillType;
            parameters[i++].Value = model.MergeBillNo;
            parameters[i++].Value = model.IsMerge;
            parameters[i++].Value = model.PrintNo;
            parameters[i++].Value = model.TradeNo;
            parameters[i++].Value = model.CreateTime;

            // True only when the insert reports at least one affected row. Exceptions from the
            // helper are not caught here and reach the caller.
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.RegionConnString,CommandType.Text, strSql.ToString(), parameters);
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
        public  PrintRecordsInfo GetModel(int ID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,DlyCorpCode,DlyCorp,DlyBillNo,ReceiverAddress,BillType,MergeBillNo,IsMerge,PrintNo,TradeNo,CreateTime from printrecords ");
            strSql.Append(" where ID=@ID");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
            parameters[0].Value = ID;

            try
            {
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.RegionConnString,CommandType.Text, strSql.ToString(), parameters);
                // If several rows share the ID, only the first is mapped; when none match, the
                // result is null.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return DataRowToModel(ds.Tables[0].Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch(Exception ex)
            {
                // The full exception text, including its stack, is logged, and the exception then
                // goes on to the caller.
                Logger.Error(ex.ToString());
                throw ex;
            }
            
        }
        public List<PrintRecordsInfo> GetModelByTradeNo(string TradeNo)
        {
            // A trade number can have several print records, so a list is returned, in the order
            // the query gives the rows.
            var models = new List<PrintRecordsInfo>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ID,DlyCorpCode,DlyCorp,DlyBillNo,ReceiverAddress,BillType,MergeBillNo,IsMerge,PrintNo,TradeNo,CreateTime from printrecords ");
            strSql.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,100)			};
            parameters[0].Value = TradeNo;

            try
            {
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    models.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dataRow => DataRowToModel(dataRow)));
                }
            }
            catch (Exception ex)
            {
                // Unlike GetModel, a failure is only logged here. The caller gets an empty list
                // and cannot tell an error from a trade with no records.
                Logger.Error(ex);
            }
            return models;
        }
        public int DeleteList(DateTime CreateTime)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from printrecords ");
            // The cutoff is put into the SQL text as a quoted yyyy-MM-dd HH:mm:ss string, so any
            // fraction of a second in the argument is dropped. The comparison is strict: rows
            // stamped at or after that second stay.
            strSql.Append(" where CreateTime<'"+CreateTime.ToString("yyyy-MM-dd HH:mm:ss")+"'");
            // The result is the helper's affected-row count, so 0 means no record was older than
            // the cutoff.
            return MySqlHelperUtil.ExecuteNonQuery(DbAccess.RegionConnString,CommandType.Text, strSql.ToString());
            
        }

        /// <summary>
		/// 得到一个对象实体
		/// </summary>
        public PrintRecordsInfo DataRowToModel(DataRow row)
		{
            // A null row gives null rather than an empty model.
            PrintRecordsInfo model = null;
			if (row != null)
			{
                model = new PrintRecordsInfo();
                // A database NULL comes through as DBNull, which is not null and whose ToString()
                // is empty. The empty-text check therefore stops int.Parse from failing on it, and
                // ID stays at its default.
                if (row["ID"] != null && row["ID"].ToString() != "")
				{
                    model.ID=int.Parse(row["ID"].ToString());
				}
				// The string columns have no empty-text check, so a database NULL is stored as an
				// empty string, not null.
				if(row["DlyCorpCode"]!=null)
				{
                    model.DlyCorpCode=row["DlyCorpCode"].ToString();
				}
				if(row["DlyCorp"]!=null)
				{
                    model.DlyCorp=row["DlyCorp"].ToString();
				}
				if(row["DlyBillNo"]!=null)
				{
                    model.DlyBillNo=row["DlyBillNo"].ToString();
				}
				if(row["ReceiverAddress"]!=null)
				{
                    model.ReceiverAddress=row["ReceiverAddress"].ToString();
				}
				if(row["BillType"]!=null)
				{
                    model.BillType=row["BillType"].ToString();
				}
				if(row["MergeBillNo"]!=null)
				{
                    model.MergeBillNo=row["MergeBillNo"].ToString();
				}
                // IsMerge counts as true when its text is "1" or, in any case, "true"; a boolean
                // true gives "True", which lowers to "true". Any other non-empty text sets false,
                // and an empty value leaves the model's default.
                if (row["IsMerge"] != null && row["IsMerge"].ToString() != "")
				{
                    if ((row["IsMerge"].ToString() == "1") || (row["IsMerge"].ToString().ToLower() == "true"))
					{
                        model.IsMerge = true;
					}
					else
					{
                        model.IsMerge = false;
					}
				}
				if(row["PrintNo"]!=null)
				{
                    model.PrintNo=row["PrintNo"].ToString();
				}
				if(row["TradeNo"]!=null)
				{
                    model.TradeNo=row["TradeNo"].ToString();
				}
                if (row["CreateTime"] != null && row["CreateTime"].ToString() != "")
				{
                    // The value is turned into text and parsed back using the current culture's
                    // rules.
                    model.CreateTime = DateTime.Parse(row["CreateTime"].ToString());
				}
			}
			return model;
		}

	}
}
