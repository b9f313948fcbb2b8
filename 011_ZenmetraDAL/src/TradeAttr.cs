 /*
  * Reads and writes the tradeattr table, one row per TradeNo, holding delivery and timing
  * attributes of a trade. Writes bind each value through a MySqlParameter array, and the Value
  * assignments rely on that array's index order. Add, Update, Delete and DeleteList return true
  * when at least one row was affected, and false otherwise. GetModel fetches one row and maps it
  * through DataRowToModel, which leaves properties at their defaults for empty columns. GetList
  * and GetRecordCount take a raw WHERE fragment from the caller.
  */
 using System;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:TradeAttr
    /// </summary>
    public class TradeAttr
    {
        #region  BasicMethod



        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from tradeattr");
            strSql.Append(" where TradeNo=@TradeNo ");
            // TradeNo is bound as an Int64 parameter; the true or false answer is decided by
            // MySqlHelperUtil.Exists from the count.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20)			};
            parameters[0].Value = TradeNo;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(TradeAttrInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into tradeattr(");
            // Thirteen columns; the column list, the value placeholders and the parameter array
            // below must stay in the same order.
            strSql.Append("TradeNo,CutoffMinutes,ThreePlTiming,CollectTime,EsDate,DeliveryCps,DeliveryTime,SignTime,ErpHold,TmallDelivery,EsTime,CnService,SendTime)");
            strSql.Append(" values (");
            strSql.Append("@TradeNo,@CutoffMinutes,@ThreePlTiming,@CollectTime,@EsDate,@DeliveryCps,@DeliveryTime,@SignTime,@ErpHold,@TmallDelivery,@EsTime,@CnService,@SendTime)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20),
					new MySqlParameter("@CutoffMinutes", MySqlDbType.Int64,20),
					new MySqlParameter("@ThreePlTiming", MySqlDbType.Bit),
					new MySqlParameter("@CollectTime", MySqlDbType.DateTime),
					new MySqlParameter("@EsDate", MySqlDbType.DateTime),
					new MySqlParameter("@DeliveryCps", MySqlDbType.VarChar,100),
					new MySqlParameter("@DeliveryTime", MySqlDbType.DateTime),
					new MySqlParameter("@SignTime", MySqlDbType.DateTime),
					new MySqlParameter("@ErpHold", MySqlDbType.VarChar,50),
					new MySqlParameter("@TmallDelivery", MySqlDbType.Bit),
					new MySqlParameter("@EsTime", MySqlDbType.Int32,11),
					new MySqlParameter("@CnService", MySqlDbType.VarChar,100),
					new MySqlParameter("@SendTime", MySqlDbType.DateTime)};
            // Indices 0 to 12 follow the parameter array above, so adding a column means extending
            // the SQL, the array and these assignments together.
            parameters[0].Value = model.TradeNo;
            parameters[1].Value = model.CutoffMinutes;
            parameters[2].Value = model.ThreePlTiming;
            parameters[3].Value = model.CollectTime;
            parameters[4].Value = model.EsDate;
            parameters[5].Value = model.DeliveryCps;
            parameters[6].Value = model.DeliveryTime;
            parameters[7].Value = model.SignTime;
            parameters[8].Value = model.ErpHold;
            parameters[9].Value = model.TmallDelivery;
            parameters[10].Value = model.EsTime;
            parameters[11].Value = model.CnService;
            parameters[12].Value = model.SendTime;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // A row count of zero is reported as false; exceptions from the insert are not caught
            // here.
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
        public bool Update(TradeAttrInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            // The SET list leaves out TradeNo, which only selects the row, so Update can't change
            // a trade's key.
            strSql.Append("update tradeattr set ");
            strSql.Append("CutoffMinutes=@CutoffMinutes,");
            strSql.Append("ThreePlTiming=@ThreePlTiming,");
            strSql.Append("CollectTime=@CollectTime,");
            strSql.Append("EsDate=@EsDate,");
            strSql.Append("DeliveryCps=@DeliveryCps,");
            strSql.Append("DeliveryTime=@DeliveryTime,");
            strSql.Append("SignTime=@SignTime,");
            strSql.Append("ErpHold=@ErpHold,");
            strSql.Append("TmallDelivery=@TmallDelivery,");
            strSql.Append("EsTime=@EsTime,");
            strSql.Append("CnService=@CnService,");
            strSql.Append("SendTime=@SendTime");
            strSql.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@CutoffMinutes", MySqlDbType.Int64,20),
					new MySqlParameter("@ThreePlTiming", MySqlDbType.Bit),
					new MySqlParameter("@CollectTime", MySqlDbType.DateTime),
					new MySqlParameter("@EsDate", MySqlDbType.DateTime),
					new MySqlParameter("@DeliveryCps", MySqlDbType.VarChar,100),
					new MySqlParameter("@DeliveryTime", MySqlDbType.DateTime),
					new MySqlParameter("@SignTime", MySqlDbType.DateTime),
					new MySqlParameter("@ErpHold", MySqlDbType.VarChar,50),
					new MySqlParameter("@TmallDelivery", MySqlDbType.Bit),
					new MySqlParameter("@EsTime", MySqlDbType.Int32,11),
					new MySqlParameter("@CnService", MySqlDbType.VarChar,100),
					new MySqlParameter("@SendTime", MySqlDbType.DateTime),
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20)};
            // TradeNo is last in this array, so each index is one lower than in Add; keep that
            // shift in mind when editing either method.
            parameters[0].Value = model.CutoffMinutes;
            parameters[1].Value = model.ThreePlTiming;
            parameters[2].Value = model.CollectTime;
            parameters[3].Value = model.EsDate;
            parameters[4].Value = model.DeliveryCps;
            parameters[5].Value = model.DeliveryTime;
            parameters[6].Value = model.SignTime;
            parameters[7].Value = model.ErpHold;
            parameters[8].Value = model.TmallDelivery;
            parameters[9].Value = model.EsTime;
            parameters[10].Value = model.CnService;
            parameters[11].Value = model.SendTime;
            parameters[12].Value = model.TradeNo;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // False when no row matched model.TradeNo.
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
        public bool Delete(long TradeNo)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from tradeattr ");
            strSql.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20)			};
            // Removes the one row for this TradeNo; returns false when none existed.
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
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string TradeNolist)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from tradeattr ");
            // Splits the comma list and drops empty entries; for "1001, '1002'," the items are
            // "1001" and " '1002'".
            string[] items = TradeNolist.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            MySqlParameter[] parameters = new MySqlParameter[items.Length];
            StringBuilder names = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
            {
                // Each item gets its own numbered placeholder, @TradeNo0, @TradeNo1 and so on, so
                // the values are bound rather than spliced.
                string name = "@TradeNo" + i;
                parameters[i] = new MySqlParameter(name, MySqlDbType.Int64, 20);
                // Whitespace and then single quotes are stripped before parsing, so " '1002'"
                // becomes 1002; a non-numeric item throws FormatException before any SQL runs.
                parameters[i].Value = long.Parse(items[i].Trim().Trim('\''));
                if (i > 0)
                {
                    names.Append(",");
                }
                names.Append(name);
            }
            // For the example above this gives "where TradeNo in (@TradeNo0,@TradeNo1)".
            strSql.Append(" where TradeNo in (" + names.ToString() + ")  ");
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
        /// 得到一个对象实体
        /// </summary>
        public TradeAttrInfo GetModel(long TradeNo)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select TradeNo,CutoffMinutes,ThreePlTiming,CollectTime,EsDate,DeliveryCps,DeliveryTime,SignTime,ErpHold,TmallDelivery,EsTime,CnService,SendTime from tradeattr ");
            strSql.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20)			};
            parameters[0].Value = TradeNo;

            TradeAttrInfo model = new TradeAttrInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first row is mapped; with no row the method returns null.
            if (ds.Tables[0].Rows.Count > 0)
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
        public TradeAttrInfo DataRowToModel(DataRow row)
        {
            TradeAttrInfo model = new TradeAttrInfo();
            // A null row yields a model with every property at its default.
            if (row != null)
            {
                // DBNull prints as an empty string, so a NULL column leaves the property at its
                // default. The row must carry all thirteen columns, because indexing a missing
                // column name throws rather than returning null.
                if (row["TradeNo"] != null && row["TradeNo"].ToString() != "")
                {
                    model.TradeNo = long.Parse(row["TradeNo"].ToString());
                }
                if (row["CutoffMinutes"] != null && row["CutoffMinutes"].ToString() != "")
                {
                    model.CutoffMinutes = long.Parse(row["CutoffMinutes"].ToString());
                }
                if (row["ThreePlTiming"] != null && row["ThreePlTiming"].ToString() != "")
                {
                    // "1" or "true" in any case gives true; any other non-empty value, such as "0"
                    // or "False", gives false.
                    if ((row["ThreePlTiming"].ToString() == "1") || (row["ThreePlTiming"].ToString().ToLower() == "true"))
                    {
                        model.ThreePlTiming = true;
                    }
                    else
                    {
                        model.ThreePlTiming = false;
                    }
                }
                if (row["CollectTime"] != null && row["CollectTime"].ToString() != "")
                {
                    // The value is turned to text and parsed back with DateTime.Parse under the
                    // current culture.
                    model.CollectTime = DateTime.Parse(row["CollectTime"].ToString());
                }
                if (row["EsDate"] != null && row["EsDate"].ToString() != "")
                {
                    model.EsDate = DateTime.Parse(row["EsDate"].ToString());
                }
                // Text columns are checked only for null, so a NULL value becomes an empty string
                // rather than null.
                if (row["DeliveryCps"] != null)
                {
                    model.DeliveryCps = row["DeliveryCps"].ToString();
                }
                if (row["DeliveryTime"] != null && row["DeliveryTime"].ToString() != "")
                {
                    model.DeliveryTime = DateTime.Parse(row["DeliveryTime"].ToString());
                }
                if (row["SignTime"] != null && row["SignTime"].ToString() != "")
                {
                    model.SignTime = DateTime.Parse(row["SignTime"].ToString());
                }
                if (row["ErpHold"] != null)
                {
                    model.ErpHold = row["ErpHold"].ToString();
                }
                if (row["TmallDelivery"] != null && row["TmallDelivery"].ToString() != "")
                {
                    if ((row["TmallDelivery"].ToString() == "1") || (row["TmallDelivery"].ToString().ToLower() == "true"))
                    {
                        model.TmallDelivery = true;
                    }
                    else
                    {
                        model.TmallDelivery = false;
                    }
                }
                if (row["EsTime"] != null && row["EsTime"].ToString() != "")
                {
                    // EsTime is parsed as int, matching the Int32 parameter used on writes.
                    model.EsTime = int.Parse(row["EsTime"].ToString());
                }
                if (row["CnService"] != null)
                {
                    model.CnService = row["CnService"].ToString();
                }
                if (row["SendTime"] != null && row["SendTime"].ToString() != "")
                {
                    model.SendTime = DateTime.Parse(row["SendTime"].ToString());
                }
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select TradeNo,CutoffMinutes,ThreePlTiming,CollectTime,EsDate,DeliveryCps,DeliveryTime,SignTime,ErpHold,TmallDelivery,EsTime,CnService,SendTime ");
            strSql.Append(" FROM tradeattr ");
            // A blank strWhere returns every row; a null strWhere throws at Trim.
            if (strWhere.Trim() != "")
            {
                // The fragment is inserted verbatim after WHERE, so callers write the full
                // condition.
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 获取记录总数
        /// </summary>
        public int GetRecordCount(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) FROM tradeattr ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            // A null scalar is reported as 0; otherwise the count is converted to int.
            object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }
        #endregion  BasicMethod
    }
}
