/*
 * Stores and reads SMSentPackage link rows, each tying an SMSent SendId to a ShopID and a
 * PackageId. Add inserts one row under DbAccess.GetMySqlWriteLock_MainDB(), while GetBy and
 * GetList read without the lock. Add and GetBy log errors and swallow them. A failed insert
 * therefore gives the caller no signal, and a failed read returns whatever rows were collected
 * before the error.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using System.Collections.Generic;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:SMSentPackage
    /// </summary>
    public class SMSentPackage
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SMSentPackage()
        { }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.SMSentPackageInfo model)
        {
            //记录该条短信对应的订单，用于售后短信发送过滤
            StringBuilder strSql = new StringBuilder();
            // One row per call. It holds only the keys; the message text and time stay in SMSent.
            strSql.Append("insert into SMSentPackage(");
            strSql.Append("SendId,ShopID,PackageId)");
            strSql.Append(" values (");
            strSql.Append("@SendId,@ShopID,@PackageId)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64,4),
					new MySqlParameter("@ShopID", MySqlDbType.Int32),
					new MySqlParameter("@PackageId", MySqlDbType.Int64)};
            parameters[0].Value = model.SendId;
            parameters[1].Value = model.ShopID;
            parameters[2].Value = model.PackageId;
            // A failure is logged by message only and not rethrown, so the method returns normally
            // even when the link was not stored.
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public List<Zenmetra.Models.SMSentPackageInfo> GetBy(int sendId)
        {
            // Returns every package link for this SendId, one model per row in reader order. The
            // list is empty when nothing matches or the query throws.
            List<Zenmetra.Models.SMSentPackageInfo> list = new List<Zenmetra.Models.SMSentPackageInfo>();

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SendId,ShopID,PackageId from SMSentPackage ");
            strSql.Append(" where SendId = @SendId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64)};
            parameters[0].Value = sendId;

            Zenmetra.Models.SMSentPackageInfo model = new Zenmetra.Models.SMSentPackageInfo();

            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    while (dr.Read())
                    {
                        model = new Zenmetra.Models.SMSentPackageInfo();
                        // ShopID is read as an int and PackageId as an Int64, matching the Int32
                        // and Int64 parameters that Add binds.
                        model.SendId = MySqlHelperUtil.GetInt(dr, "SendId");
                        model.ShopID = MySqlHelperUtil.GetInt(dr, "ShopID");
                        model.PackageId = MySqlHelperUtil.GetInt64(dr, "PackageId");
                        list.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            return list;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is appended as written when it is not blank after trimming. A null strWhere
            // throws on Trim.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SendId,ShopID,PackageId ");
            strSql.Append(" FROM SMSentPackage ");
            if (!string.IsNullOrEmpty(strWhere.Trim()))
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

    }
}
