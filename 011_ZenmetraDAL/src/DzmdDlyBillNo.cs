/*
 * Keeps electronic waybill numbers in the dzmddlybillno table, each tied to an order code (TBCode)
 * and a shop, using parameterized SQL through MySqlHelperUtil on the Belraria connection. A row is
 * inserted by Add, looked up by waybill number through Exists or GetBy, marked shipped by
 * Delete(string), and removed by CleanDzmdDlyBillNo once it is shipped and older than a cutoff.
 * The other two Delete overloads remove rows outright. Add, Update and the shipped marking run
 * inside the main-DB write lock, and the class keeps no instance state, so any instance behaves
 * the same.
 */
using System;
using System.Text;
using System.Data;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	/// <summary>
    /// 电子面单单号。
	/// </summary>
	public class DzmdDlyBillNo
	{
        /// <summary>
        /// 日志记录器
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// There are no fields to set up, because every method works only through the static
		/// DbAccess and MySqlHelperUtil members.
		/// </summary>
		public DzmdDlyBillNo()
		{}


		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string dlyBillNo)
		{
			StringBuilder strSql=new StringBuilder();
            // count(1) counts every row with this waybill number, so duplicate rows still count as
            // existing.
            strSql.Append("select count(1) from dzmddlybillno");
			strSql.Append(" where DlyBillNo=@DlyBillNo");
			MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50)			};
			parameters[0].Value = dlyBillNo;

			// The helper turns the count into the boolean.
			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(),parameters);
		}


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(DzmdDlyBillNoInfo model)
		{   
            try
            {
                // IsShipped is not in the column list, so a new row gets the column's own default
                // for it.
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into dzmddlybillno(");
                strSql.Append("DlyBillNo,TBCode,CreateTime,ShopId)");
                strSql.Append(" values (");
                strSql.Append("@DlyBillNo,@TBCode,@CreateTime,@ShopId)");
                MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@TBCode", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11)};
                parameters[0].Value = model.DlyBillNo;
                parameters[1].Value = model.TBCode;
                parameters[2].Value = model.CreateTime;
                parameters[3].Value = model.ShopId;
                // The insert runs only while the main-DB write lock is held, and the using block
                // releases the lock even if the insert throws.
                using (MySqlWriteLock locker = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex) { Logger.Error(ex.ToString()); throw; }
           
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(DzmdDlyBillNoInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			// Every column is overwritten, DlyBillNo included, so the model should come from GetBy
			// with all fields filled in.
			strSql.Append("update dzmddlybillno set ");
			strSql.Append("DlyBillNo=@DlyBillNo,");
			strSql.Append("TBCode=@TBCode,");
			strSql.Append("CreateTime=@CreateTime,");
			strSql.Append("ShopId=@ShopId,");
			strSql.Append("IsShipped=@IsShipped");
			// Rows are matched by ID. An ID with no row makes the update change nothing and raise
			// no error.
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@TBCode", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@IsShipped", MySqlDbType.Bit),
					new MySqlParameter("@ID", MySqlDbType.Int32,10)};

            try
            {
                parameters[0].Value = model.DlyBillNo;
                parameters[1].Value = model.TBCode;
                parameters[2].Value = model.CreateTime;
                parameters[3].Value = model.ShopId;
                parameters[4].Value = model.IsShipped;
                parameters[5].Value = model.ID;
                using (MySqlWriteLock locker = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex) { Logger.Error(ex.ToString()); throw; }
		}

        public DzmdDlyBillNoInfo GetBy(string dlyBillNo)
        {
            StringBuilder strSql = new StringBuilder();
            // When several rows share the waybill number, only the first one the reader returns is
            // used.
            strSql.Append("select `ID`,`DlyBillNo`,`TBCode`,`CreateTime`,`ShopId`,`IsShipped` FROM dzmddlybillno ");
            strSql.Append(" WHERE DlyBillNo=@DlyBillNo ");
            MySqlParameter[] parameters ={ 
                                          new MySqlParameter("@DlyBillNo",MySqlDbType.String,50)
                                      };
            parameters[0].Value = dlyBillNo;
            // Stays null when no row matches, so callers must check for null before using the
            // result.
            DzmdDlyBillNoInfo model=null;
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    if (dr.Read())
                    {
                        model = new DzmdDlyBillNoInfo();
                        model.ID = MySqlHelperUtil.GetInt(dr,"ID");
                        model.DlyBillNo = MySqlHelperUtil.GetString(dr,"DlyBillNo");
                        model.TBCode = MySqlHelperUtil.GetString(dr,"TBCode");
                        // DateTime.MinValue and false are the fallbacks passed for CreateTime and
                        // IsShipped.
                        model.CreateTime = MySqlHelperUtil.GetDateTime(dr,"CreateTime",DateTime.MinValue);
                        model.ShopId = MySqlHelperUtil.GetInt(dr,"ShopId");
                        model.IsShipped = MySqlHelperUtil.GetBoolean(dr,"IsShipped",false);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex) { Logger.Error(ex.ToString()); throw ex; }
            return model;
        }
        
        /// <summary>
        /// 根据电子面单单号标记为已发货
        /// </summary>
        /// <param name="dlyBillNo"></param>
        public  void Delete(string dlyBillNo)
        {
            StringBuilder strSql = new StringBuilder();
            // In spite of its name, this overload keeps the row and only sets IsShipped to 1,
            // which makes the row eligible for CleanDzmdDlyBillNo later.
            strSql.Append("update dzmddlybillno set IsShipped=1");
            strSql.Append(" where dlyBillNo=@dlyBillNo");
            MySqlParameter[] parameters ={ 
                                          new MySqlParameter("@DlyBillNo",MySqlDbType.String,50)
                                      };
            parameters[0].Value = dlyBillNo;
            // Errors here are not caught or logged, so they reach the caller directly.
            using (MySqlWriteLock locker = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int id)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from dzmddlybillno ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = id;

			// This delete runs without taking the main-DB write lock, and any exception goes
			// straight to the caller.
			MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
		}
		

        /// <summary>
        /// 根据订单号删除一条数据
        /// </summary>
        /// <param name="tbCode"></param>
        /// <param name="dlyBillNo"></param>
		public void Delete(string tbCode,string dlyBillNo)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from dzmddlybillno ");
			// A row is removed only when both the order code and the waybill number match.
			strSql.Append(" where tbCode=@tbCode and dlyBillNo=@dlyBillNo");
			MySqlParameter[] parameters = {
					new MySqlParameter("@tbCode", MySqlDbType.String),
                    new MySqlParameter("@dlyBillNo",MySqlDbType.String)	
            };
			parameters[0].Value = tbCode;
            parameters[1].Value = dlyBillNo;
			MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
		}

        /// <summary>
        /// 清理淘宝电子面单单号
        /// </summary>
        public void CleanDzmdDlyBillNo(string strExpireTime)
        {
            string strSql = string.Empty;
            try
            {
                // Only rows that are already shipped and were created before the cutoff are
                // removed. Unshipped waybill numbers stay whatever their age.
                strSql = "DELETE FROM `dzmddlybillno` WHERE `CreateTime` < @ExpireTime AND `IsShipped`=1";
                MySqlParameter[] parameters = {
                        new MySqlParameter("@ExpireTime", MySqlDbType.String)
                };
                // The cutoff is sent as a string, so MySQL does the conversion when it compares it
                // with CreateTime.
                parameters[0].Value = strExpireTime;
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString,CommandType.Text,strSql,parameters);
            }
            catch (Exception ex) { Logger.Error("CleanDzmdDlyBillNo:" + ex.ToString()); }
        }
	}
}
