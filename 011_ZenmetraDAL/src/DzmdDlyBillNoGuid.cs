/*
 * Stores the link between a delivery bill number and its generated GUID string, along with a
 * TBCode, a creation time and a shop ID. Lookups go by DlyBillNo, while Update and Delete go by
 * the numeric ID. Add, Update and Delete run inside the main-DB write lock from DbAccess; Exists,
 * GetBy, GetList and GetAll do not. All calls use DbAccess.BelrariaConnString, and each opens its
 * own command, so the class holds no state of its own.
 */
using System;
using System.Data;
using System.Text;
using System.Reflection;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;

namespace Zenmetra.DAL
{
	/// <summary>
	/// 数据访问类:DzmdDlyBillNoGuid
	/// </summary>
	public class DzmdDlyBillNoGuid
	{
        /// <summary>
        /// 全局错误日志
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public DzmdDlyBillNoGuid()
		{}

        /// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string dlyBillNo)
		{
			// count(1) counts the rows whose DlyBillNo matches, and the helper turns that count
			// into a bool; the bill number is passed as a parameter, not pasted into the SQL.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from DzmdDlyBillNoGuid");
			strSql.Append(" where DlyBillNo=@DlyBillNo");
		    MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50)			};
			parameters[0].Value = dlyBillNo;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(),parameters);
		}

     

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(DzmdDlyBillNoGuidInfo model)
		{
			// Writes are made while holding the main-DB write lock, as in Update and Delete. Reads
			// do not take it. Errors are logged and rethrown, so the caller learns that the insert
			// did not happen.
			try
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("insert into DzmdDlyBillNoGuid(");
				strSql.Append("DlyBillNoGuid,DlyBillNo,TBCode,CreateTime,ShopId)");
				strSql.Append(" values (");
				strSql.Append("@DlyBillNoGuid,@DlyBillNo,@TBCode,@CreateTime,@ShopId)");
				// The declared sizes (150, 50, 100) set the parameter sizes given to MySQL for
				// DlyBillNoGuid, DlyBillNo and TBCode.
				MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNoGuid", MySqlDbType.String,150),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@TBCode", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11)};
				parameters[0].Value = model.DlyBillNoGuid;
				parameters[1].Value = model.DlyBillNo;
				parameters[2].Value = model.TBCode;
				parameters[3].Value = model.CreateTime;
				parameters[4].Value = model.ShopId;

                // The lock is disposed at the end of the using block, so it is released even when
                // the insert throws.
                using (MySqlWriteLock db = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
			}
			catch (Exception ex)
			{
                Logger.Error(ex.ToString());
                throw;
			}
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(DzmdDlyBillNoGuidInfo model)
		{
		    // Overwrites every column of the row with the given ID. A missing ID changes nothing
		    // and raises no error. Other errors are logged and rethrown.
		    StringBuilder strSql=new StringBuilder();
			strSql.Append("update DzmdDlyBillNoGuid set ");
			strSql.Append("DlyBillNoGuid=@DlyBillNoGuid,");
			strSql.Append("DlyBillNo=@DlyBillNo,");
			strSql.Append("TBCode=@TBCode,");
			strSql.Append("CreateTime=@CreateTime,");
			strSql.Append("ShopId=@ShopId");
			strSql.Append(" where ID=@ID");
            // Parameter order here must match the positions 0 to 5 used below, with @ID last.
            MySqlParameter[] parameters ={
					new MySqlParameter("@DlyBillNoGuid", MySqlDbType.String,150),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@TBCode", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@ID", MySqlDbType.Int32,10)};
            try
            {
                parameters[0].Value = model.DlyBillNoGuid;
                parameters[1].Value = model.DlyBillNo;
                parameters[2].Value = model.TBCode;
                parameters[3].Value = model.CreateTime;
                parameters[4].Value = model.ShopId;
                parameters[5].Value = model.ID;

                using (MySqlWriteLock db = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int result = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public DzmdDlyBillNoGuidInfo GetBy(string dlyBillNo)
        {
            // Matches on DlyBillNo, not ID, so this is the lookup to use when only the bill number
            // is known.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select `ID`,`DlyBillNoGuid`,`DlyBillNo`,`TBCode`,`CreateTime`,`ShopId` FROM DzmdDlyBillNoGuid ");
            strSql.Append(" WHERE DlyBillNo=@DlyBillNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50)			};
            parameters[0].Value = dlyBillNo;


            DzmdDlyBillNoGuidInfo model = null;
            try
            {
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    // Only the first matching row is read; if several rows share a DlyBillNo, the
                    // rest are ignored.
                    if (reader.Read())
                    {
                        model = new DzmdDlyBillNoGuidInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.DlyBillNoGuid = MySqlHelperUtil.GetString(reader, "DlyBillNoGuid");
                        model.DlyBillNo = MySqlHelperUtil.GetString(reader, "DlyBillNo");
                        model.TBCode = MySqlHelperUtil.GetString(reader, "TBCode");
                        // DateTime.MinValue is passed to the helper as the default value for
                        // CreateTime.
                        model.CreateTime = MySqlHelperUtil.GetDateTime(reader, "CreateTime", DateTime.MinValue);
                        model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                    }
                    reader.Close();
                }

                // Returns null when no row matches, so callers must check before using the result.
                return model;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }


        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select `ID`,`DlyBillNoGuid`,`DlyBillNo`,`TBCode`,`CreateTime`,`ShopId` ");
            strSql.Append(" FROM DzmdDlyBillNoGuid ");
            // The filter is added only when strWhere holds something besides whitespace; "" or "
            // " returns every row. A null strWhere throws at Trim.
            if (strWhere.Trim() != "")
            {
                // strWhere is appended as raw SQL text with " where " in front, so it must be a
                // complete condition without the keyword.
                strSql.Append(" where " + strWhere);
            }
            strSql.Append(" Order by ID ");
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAll()
        {
            StringBuilder strSql = new StringBuilder();
            // The two left joins add the carrier name (as DlyCorp) and the shop name. Rows with no
            // matching TBCode or ShopId are still returned, with those two columns null.
            strSql.Append("select g.`ID`,g.`DlyBillNoGuid`,g.`DlyBillNo`,g.`TBCode`,g.`CreateTime`,g.`ShopId`,c.Name as `DlyCorp`,s.ShopName ");
            strSql.Append(" FROM DzmdDlyBillNoGuid g left join dlycorp c on g.TBCode=c.TBCode left join Shop s on g.ShopId=s.ShopId");
            // Results are sorted by ID, so rows come back in insertion order if ID is
            // auto-assigned.
            strSql.Append(" Order by ID ");
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int ID)
		{
			// Has no try block; as in Add and Update, errors reach the caller.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from DzmdDlyBillNoGuid ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = {
					new MySqlParameter("@ID", MySqlDbType.Int32)			};
			parameters[0].Value = ID;

            // Delete takes the same write lock as Add and Update, so these three writes run one at
            // a time.
            using (MySqlWriteLock db = DbAccess.GetMySqlWriteLock_MainDB())
            {
                // A missing ID deletes nothing and raises no error.
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
		}
	}
}
