/*
 * Stores and reads SMSentTrade link rows, each tying an SMSent SendId to a ShopID and a TradeNo
 * string. SMSent.GetByType joins these rows to find a shop for types other than 5, and
 * SMSent.DeleteExpireSMS removes them together with expired messages. Add and GetBy log errors and
 * swallow them rather than passing them to the caller.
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
    /// 数据访问类:SMSentTrade
    /// </summary>
    public class SMSentTrade
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SMSentTrade()
        { }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.SMSentTradeInfo model)
        {
            //记录该条短信对应的订单，用于售后短信发送过滤
            StringBuilder strSql = new StringBuilder();
            // One row per call, with TradeNo bound as a string parameter of size 100.
            strSql.Append("insert into SMSentTrade(");
            strSql.Append("SendId,ShopID,TradeNo)");
            strSql.Append(" values (");
            strSql.Append("@SendId,@ShopID,@TradeNo)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64,4),
					new MySqlParameter("@ShopID", MySqlDbType.Int32),
					new MySqlParameter("@TradeNo", MySqlDbType.String,100)};
            parameters[0].Value = model.SendId;
            parameters[1].Value = model.ShopID;
            parameters[2].Value = model.TradeNo;
            try
            {
                // Holds the same write lock as the SMSent writes. A failure is logged by message
                // only and the method returns normally.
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
        public List<Zenmetra.Models.SMSentTradeInfo> GetBy(int sendId)
        {
            // Returns every trade link for this SendId, in reader order. The list is empty when
            // nothing matches. A read error ends the loop early and returns the rows already
            // collected.
            List<Zenmetra.Models.SMSentTradeInfo> list = new List<Zenmetra.Models.SMSentTradeInfo>();

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SendId,ShopID,TradeNo from SMSentTrade ");
            strSql.Append(" where SendId = @SendId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64)};
            parameters[0].Value = sendId;

            Zenmetra.Models.SMSentTradeInfo model = new Zenmetra.Models.SMSentTradeInfo();

            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    while (dr.Read())
                    {
                        model = new Zenmetra.Models.SMSentTradeInfo();
                        model.SendId = MySqlHelperUtil.GetInt(dr, "SendId");
                        model.ShopID = MySqlHelperUtil.GetInt(dr, "ShopID");
                        model.TradeNo = MySqlHelperUtil.GetString(dr, "TradeNo");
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
            strSql.Append("select SendId,ShopID,TradeNo ");
            strSql.Append(" FROM SMSentTrade ");
            if (!string.IsNullOrEmpty(strWhere.Trim()))
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

    }
}
