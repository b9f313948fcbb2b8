/*
 * Keeps a per-trade submission record in the smartwltrades table, keyed by TradeNo, with an
 * IsSubmit flag and a SmartwlTime timestamp. AddLog and NoExistAdd stamp a new record with the
 * current time; only NoExistAdd first checks whether that trade number is already present. Update
 * and UpdateHasSubmit change existing rows, Delete, DeleteList and DeleteHasSubmit remove rows,
 * and GetModel reads one row and converts it with DataRowToModel. Each method makes its own
 * MySqlHelperUtil call on BelrariaConnString, so calls share no state and need no particular
 * order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;
 


namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:SmartwlTrades
    /// </summary>
	public class SmartwlTrades
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the current method.
        /// </summary>
        private static readonly ILog Logger =
       LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// The count query goes to MySqlHelperUtil.Exists, which turns it into a yes/no answer;
        /// unlike the other methods, the trade number is bound here as Int64.
        /// </summary>
        public bool Exists(Int64  TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from smartwltrades");
            strSql.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64)			};
            parameters[0].Value = TradeNo;

  
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// 添加提交记录
        /// </summary>
        /// <param name="tradeNo">交易编号</param>
        /// <returns></returns>
        public bool AddLog(string tradeNo, bool isSubmit)
        {
            // Null, empty or whitespace-only trade numbers are rejected before any database call
            // and return false, the same result as a failed insert.
            if (string.IsNullOrWhiteSpace(tradeNo))
                return false;

            SmartwlTradesInfo model= new SmartwlTradesInfo{
             TradeNo=tradeNo,
             IsSubmit=isSubmit,
              SmartwlTime=DateTime.Now,
            };
            // Add inserts without checking for an existing row; NoExistAdd is the variant that
            // performs that check.
            return this.Add(model);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(SmartwlTradesInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into smartwltrades(");
            strSql.Append("TradeNo,IsSubmit,SmartwlTime)");
            strSql.Append(" values (");
            strSql.Append("@TradeNo,@IsSubmit,@SmartwlTime)");
            // The values below are set by index 0 to 2, so they must stay in the same order as
            // this array.
            MySqlParameter[] parameters = {new MySqlParameter("@TradeNo", MySqlDbType.VarChar,60),
					new MySqlParameter("@IsSubmit", MySqlDbType.Bit),
					new MySqlParameter("@SmartwlTime", MySqlDbType.DateTime)};
            parameters[0].Value = model.TradeNo;
            parameters[1].Value = model.IsSubmit;
            parameters[2].Value = model.SmartwlTime;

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
        /// Unlike AddLog, this method does not check for a blank trade number.
        /// </summary>
        public bool NoExistAdd(string tradeNo, bool isSubmit)
        {
          var   model= new SmartwlTradesInfo{
             TradeNo=tradeNo,
             IsSubmit=isSubmit,
              SmartwlTime=DateTime.Now,
            };
            StringBuilder strSql = new StringBuilder();
            strSql.Append("INSERT INTO smartwltrades(TradeNo,IsSubmit,SmartwlTime)");
            // INSERT ... SELECT FROM DUAL WHERE NOT EXISTS makes the check and the insert a single
            // statement. If a row with this TradeNo already exists, the SELECT yields nothing,
            // zero rows are inserted and the method returns false. For example, the first call for
            // T1 returns true and a second call for T1 returns false.
            strSql.Append(" SELECT @TradeNo,@IsSubmit,@SmartwlTime");
            strSql.Append(" FROM DUAL WHERE NOT EXISTS ( ");//如果不存在这条记录，就进行插入操作
            // @TradeNo is used twice in the statement, and the one parameter supplies both
            // occurrences.
            strSql.Append( "SELECT TradeNo FROM smartwltrades WHERE TradeNo = @TradeNo );");

            MySqlParameter[] parameters = {new MySqlParameter("@TradeNo", MySqlDbType.VarChar,60),
					new MySqlParameter("@IsSubmit", MySqlDbType.Bit),
					new MySqlParameter("@SmartwlTime", MySqlDbType.DateTime)};
            parameters[0].Value = model.TradeNo;
            parameters[1].Value = model.IsSubmit;
            parameters[2].Value = model.SmartwlTime;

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
        /// 更新一条数据
        /// </summary>
        public bool Update(SmartwlTradesInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update smartwltrades set ");
            strSql.Append("IsSubmit=@IsSubmit,");
            strSql.Append("SmartwlTime=@SmartwlTime");
            strSql.Append(" where TradeNo=@TradeNo");
            // The array order (IsSubmit, SmartwlTime, TradeNo) is the order the indexes below rely
            // on; it does not follow the column order in the table.
            MySqlParameter[] parameters = {
					new MySqlParameter("@IsSubmit", MySqlDbType.Bit),
					new MySqlParameter("@SmartwlTime", MySqlDbType.DateTime),
					new MySqlParameter("@TradeNo", MySqlDbType.String,60)};
            parameters[0].Value = model.IsSubmit;
            parameters[1].Value = model.SmartwlTime;
            parameters[2].Value = model.TradeNo;

            // Returns false when no row has this TradeNo, because this method only updates and
            // never inserts.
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

        public bool UpdateHasSubmit(string TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update smartwltrades set ");
            // Sets IsSubmit to the literal 1 and leaves SmartwlTime unchanged.
            strSql.Append("IsSubmit=1");
            strSql.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,60)};
            parameters[0].Value = TradeNo;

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


        public bool Delete(string TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from smartwltrades ");
            strSql.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,60)};
            parameters[0].Value = TradeNo;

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
        /// Takes a comma-separated string of trade numbers. Each item is trimmed of whitespace,
        /// then of single and double quotes, then of whitespace again, and empty items are dropped.
        /// For example, " 'A1', \"B2\" ,," yields A1 and B2.
        /// </summary>
        public bool DeleteList(string TradeNolist)
        {
            List<string> tradeNos = new List<string>();
            if (!string.IsNullOrEmpty(TradeNolist))
            {
                foreach (string item in TradeNolist.Split(','))
                {
                    string tradeNo = item.Trim().Trim('\'', '"').Trim();
                    if (tradeNo != "")
                        tradeNos.Add(tradeNo);
                }
            }
            // If nothing usable remains, the method returns false without calling the database.
            if (tradeNos.Count == 0)
                return false;

            MySqlParameter[] parameters = new MySqlParameter[tradeNos.Count];
            string[] names = new string[tradeNos.Count];
            // Each trade number gets its own parameter named @TradeNo0, @TradeNo1 and so on, so
            // only parameter names go into the SQL text. For A1 and B2 the clause becomes in
            // (@TradeNo0,@TradeNo1).
            for (int k = 0; k < tradeNos.Count; k++)
            {
                names[k] = "@TradeNo" + k;
                parameters[k] = new MySqlParameter(names[k], MySqlDbType.VarChar, 60) { Value = tradeNos[k] };
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from smartwltrades ");
            strSql.Append(" where TradeNo in (" + string.Join(",", names) + ")  ");
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Returns true if any listed row was deleted, even if some of the listed numbers had
            // no row.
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
        /// 删除已经提交的记录
        /// </summary>
        /// <returns></returns>
        public int DeleteHasSubmit()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from smartwltrades ");
            strSql.Append(" where IsSubmit=1");
            // Returns the number of deleted rows, which is 0 when no row has IsSubmit=1.
            return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public SmartwlTradesInfo GetModel(string TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select TradeNo,IsSubmit,SmartwlTime from smartwltrades ");
            strSql.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,60)			};
            parameters[0].Value = TradeNo;

            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first row is converted if more than one row matches.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            else
            {
                // Returns null when nothing matches, so callers must check before using the
                // result.
                return null;
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public SmartwlTradesInfo DataRowToModel(DataRow row)
        {
            SmartwlTradesInfo model = new SmartwlTradesInfo();
            // A null row gives back a model with default values instead of throwing.
            if (row != null)
            {
                // A NULL column comes back as DBNull, not null, so this test passes and TradeNo
                // becomes the empty string returned by ToString.
                if (row["TradeNo"] != null)
                {
                    model.TradeNo = row["TradeNo"].ToString();
                }
                // The text form of IsSubmit counts as true when it is "1" or "true" in any letter
                // case, so "True" gives true and "0" gives false. An empty or NULL value leaves
                // the model's default in place.
                if (row["IsSubmit"] != null && row["IsSubmit"].ToString() != "")
                {
                    if ((row["IsSubmit"].ToString() == "1") || (row["IsSubmit"].ToString().ToLower() == "true"))
                    {
                        model.IsSubmit = true;
                    }
                    else
                    {
                        model.IsSubmit = false;
                    }
                }
                if (row["SmartwlTime"] != null && row["SmartwlTime"].ToString() != "")
                {
                    // The timestamp goes through its string form and back with DateTime.Parse, so
                    // both steps use the current culture; a NULL value leaves the default.
                    model.SmartwlTime = DateTime.Parse(row["SmartwlTime"].ToString());
                }
            }
            return model;
        }

    }
}
