/*
 * Stores and maintains the link between an order id (Oid) and a SKU id in tb_sku. The creation
 * time is kept as an Int64 produced by Ext_ToTimestamp and read back through Ext_ToDateTime. Every
 * write (Add, Update and both Delete overloads) runs inside the MySqlWriteLock from
 * DbAccess.GetMySqlWriteLock_MainDB, and Add also holds a static in-process lock. Failures are
 * handled per method: Add returns -1, Update returns false, GeTbSkuInfo logs and rethrows, and the
 * Delete overloads let exceptions propagate.
 */
using MySql.Data.MySqlClient;
using System;
using System.Text;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 订单SKUID对应
    /// </summary>
    public class TbSku
    {
        #region Method
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so it is shared by all TbSku instances and serializes concurrent Add calls
        /// within this process.
        /// </summary>
        private static readonly object ObjLock = new object();
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(TbSkuInfo model)
        {
            lock (ObjLock)
            {
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("insert into tb_sku(");
                    strSql.Append("`Oid`,`SkuId`,`CreateTime`)");
                    strSql.Append(" values (@Oid,@SkuId,@CreateTime);");
                    // LAST_INSERT_ID is per connection, so this returns the id from the insert
                    // just above. The FROM ... limit 1 yields exactly one row because the table
                    // now holds at least the new row.
                    strSql.Append("SELECT LAST_INSERT_ID() FROM `tb_sku` limit 1;");
                    MySqlParameter[] oparams = {
					new MySqlParameter("@Oid", MySqlDbType.Int64,20),
					new MySqlParameter("@SkuId", MySqlDbType.Int64,20),
					new MySqlParameter("@CreateTime", MySqlDbType.Int64,20)};
                    // The running index fills the parameters in array order; keep the three
                    // assignments in the same order as the array.
                    int n = 0;
                    oparams[n++].Value = model.Oid;
                    oparams[n++].Value = model.SkuId;
                    // The DateTime is stored as the Int64 produced by Ext_ToTimestamp, which is
                    // the same form the Delete range filter compares against.
                    oparams[n++].Value = model.CreateTime.Ext_ToTimestamp();
                    using (MySqlWriteLock wt = DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), oparams);
                        // An id above Int32.MaxValue makes Convert.ToInt32 throw an
                        // OverflowException, which the catch below turns into -1.
                        return Convert.ToInt32(obj);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception.ToString());
                    return -1;
                }

            }
        }

        /// <summary>
        /// 根据订单编号获取详细信息
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public TbSkuInfo GeTbSkuInfo(long oid)
        {
            // Looks up the SKU mapping for one order; returns null when no row has this Oid.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM tb_sku  WHERE Oid=@Oid");
            MySqlParameter[] oparams ={
					new MySqlParameter("@Oid", MySqlDbType.Int64)};
            oparams[0].Value = oid;
            TbSkuInfo info = null;
            try
            {
                using (MySqlDataReader oMysqlDataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), oparams))
                {
                    // Only the first matching row is mapped; any further rows for the same Oid are
                    // ignored.
                    if (oMysqlDataReader.Read())
                    {
                        info = new TbSkuInfo();
                        info.Oid = MySqlHelperUtil.GetInt64(oMysqlDataReader, "Oid");
                        info.SkuId = MySqlHelperUtil.GetInt64(oMysqlDataReader, "SkuId");
                        info.CreateTime = MySqlHelperUtil.GetInt64(oMysqlDataReader, "CreateTime").Ext_ToDateTime();
                    }
                    oMysqlDataReader.Close();
                }
            }
            catch (Exception excep)
            {
                Logger.Error(excep.ToString());
                // After logging, the exception is passed on, so callers see database errors
                // instead of a null.
                throw excep;
            }
            return info;
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(TbSkuInfo model)
        {
            // Changes SkuId on every row with this Oid. Both "no matching row" and a caught
            // exception return false, so the result alone can't distinguish the two.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update tb_sku set ");
            strSql.Append("`SkuId`=@SkuId ");
            strSql.Append(" where Oid=@Oid ");
            MySqlParameter[] oparams = {
					new MySqlParameter("@SkuId", MySqlDbType.Int64,20),
					new MySqlParameter("@Oid", MySqlDbType.Int64,20)};
            int n = 0;
            oparams[n++].Value = model.SkuId;
            oparams[n++].Value = model.Oid;
            try
            {
                using (MySqlWriteLock wt = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), oparams);
                    return rows > 0;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception.ToString());
                return false;
            }
        }

        /// <summary>
        /// 删除时间段中的数据
        /// </summary>
        /// <param name="sDate"></param>
        /// <param name="eDate"></param>
        /// <returns></returns>
        public bool Delete(long sDate, long eDate)
        {
            StringBuilder strSql = new StringBuilder();
            // BETWEEN includes both ends: with sDate=100 and eDate=200, rows stamped 100 and 200
            // are deleted. If sDate is greater than eDate, nothing matches and the method returns
            // false.
            strSql.Append("delete from tb_sku  where CreateTime BETWEEN @sDate and @eDate");
            MySqlParameter[] oparams = {
                new MySqlParameter("@sDate", MySqlDbType.Int64){ Value=sDate},
                new MySqlParameter("@eDate", MySqlDbType.Int64){ Value=eDate}
            };
            using (MySqlWriteLock wt = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), oparams);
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
        /// 删除一条数据
        /// </summary>
        public bool Delete(long oid)
        {
            // Removes every row with this Oid, not just one; false when none existed.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from tb_sku where Oid=@Oid");
            MySqlParameter[] oparams = {
					new MySqlParameter("@Oid", MySqlDbType.Int64)		};
            oparams[0].Value = oid;
            using (MySqlWriteLock wt = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), oparams);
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
        #endregion Method
    }
}
