/*
 * Stores and looks up rows of the SmartRecords table through MySqlHelperUtil, using
 * DbAccess.BelrariaConnString. Add binds all nine columns of a SmartRecordsInfo as parameters and
 * runs the insert while holding the main-database write lock. GetList selects every row whose
 * TradeNo matches and maps each one back into a SmartRecordsInfo. The two methods share no state,
 * and neither depends on the other being called first.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Zenmetra.Common.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public class SmartRecords
	{
		public bool Add(SmartRecordsInfo model)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("insert into SmartRecords(");
			// Desc is wrapped in backquotes because DESC is a reserved word in MySQL, and the
			// column list would not parse without them.
			strSql.Append("Id,DlyBillNo,CpCode,DlyCorp,TradeNo,CreateTime,IsSuccess,`Desc`,ShopType)");
			strSql.Append(" values (@Id,@DlyBillNo,@CpCode,@DlyCorp,@TradeNo,@CreateTime,@IsSuccess,@Desc,@ShopType)");
			MySqlParameter[] parameters ={
					new MySqlParameter("@Id", MySqlDbType.Int64),
					new MySqlParameter("@DlyBillNo", MySqlDbType.VarChar,100),
					new MySqlParameter("@CpCode", MySqlDbType.VarChar,100),
					new MySqlParameter("@DlyCorp", MySqlDbType.VarChar,100),
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,150),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@IsSuccess", MySqlDbType.Bit),
					new MySqlParameter("@Desc", MySqlDbType.VarChar,500),
					new MySqlParameter("@ShopType", MySqlDbType.VarChar,50)
					};
			// Values are assigned by position with i++, so this sequence must follow the
			// parameters array exactly; adding a parameter to the array without adding its
			// assignment at the same spot pushes every later value into the wrong column.
			int i = 0;
			parameters[i++].Value = model.Id;
			parameters[i++].Value = model.DlyBillNo;
			parameters[i++].Value = model.CpCode;
			parameters[i++].Value = model.DlyCorp;
			parameters[i++].Value = model.TradeNo;
			parameters[i++].Value = model.CreateTime;
			parameters[i++].Value = model.IsSuccess;
			parameters[i++].Value = model.Desc;
			parameters[i++].Value = model.ShopType;				
			// The insert runs inside the lock from GetMySqlWriteLock_MainDB, and the using block
			// disposes the lock both on return and on an exception.
			using (MySqlWriteLock dbLock = DbAccess.GetMySqlWriteLock_MainDB())
			{
				int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
				// True only when the insert reports at least one affected row.
				return rows > 0;
			}
		}

		/// <summary>
		/// 根据交易编号获取渠道记录
		/// </summary>
		/// <param name="tradeNo">交易编号</param>
		/// <returns></returns>
		public List<SmartRecordsInfo> GetList(string tradeNo)
		{
			MySqlParameter paramTradeNo = new MySqlParameter("@TradeNo", MySqlDbType.VarChar, 150) { Value = tradeNo };
			List<SmartRecordsInfo> list = new List<SmartRecordsInfo>();
			// The query uses select *, so every column name read below must exist in the table.
			using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, "select * from smartrecords where TradeNo = @TradeNo", paramTradeNo))
			{
				while (reader.Read())
				{
					SmartRecordsInfo info = new SmartRecordsInfo
					{
						Id = MySqlHelperUtil.GetInt64(reader, "Id"),
						DlyBillNo = MySqlHelperUtil.GetString(reader, "DlyBillNo"),
						CpCode = MySqlHelperUtil.GetString(reader, "CpCode"),
						DlyCorp = MySqlHelperUtil.GetString(reader, "DlyCorp"),
						TradeNo = MySqlHelperUtil.GetString(reader, "TradeNo"),
						CreateTime = MySqlHelperUtil.GetDateTime(reader, "CreateTime", DateTime.Now),
						IsSuccess = MySqlHelperUtil.GetBoolean(reader, "IsSuccess", false),
						Desc = MySqlHelperUtil.GetString(reader, "Desc"),
						ShopType = MySqlHelperUtil.GetString(reader, "ShopType")
					};
					list.Add(info);
				}
				reader.Close();
			}
			// When no row matches, the result is an empty list, never null.
			return list;
		}
	}
}
