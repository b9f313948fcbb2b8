/*
 * Counts, archives and deletes logistics trades and their goods rows in a MySQL database, and
 * looks up city codes. GetTradeCount loads visible trades and, for a specific SMS type, counts
 * each trade's matching send records in memory to split them into sent and unsent.
 * CleanWorkingTrades holds a write lock and one transaction while it optionally purges unshipped
 * local trades, copies finished or aged trades into history tables, deletes them, and trims check
 * logs and SMS records. The CleanTrades overloads and UpdateTradeIsCarryOver bind the trade number
 * through the private ExecuteNonQueryByTradeNo helper. Query methods log and return a default on
 * failure, while the delete and flag methods rethrow.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    public partial class ThreePlTrade
    {
        /// <summary>
        /// Shared by every method in this partial class; errors are logged under the declaring
        /// type's name.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Order bllOrder = new Order();
        private static object _objLock = new object();

        /// <summary>
        /// 取得指定搜索条件的物流单
        /// </summary>
        /// <param name="hasSent">已发送</param>
        /// <param name="strWhere">搜索表达式(where,limit,order by,group by,等)</param>
        /// <param name="smsType">短信类型，All：全部</param>
        public int GetTradeCount(string strWhere, bool hasSent, SMSType smsType = SMSType.All)
        {
            DataTable dt;
            // Starts as an empty table so the row-count check further down works even when the SMS
            // query is never run.
            DataTable distinctDt = new DataTable();
            // SendSMSTimes is selected as a constant 0 so each row has a writable column that is
            // later overwritten with that trade's SMS count.
            string sql = @"
                SELECT T.TradeNo,T.TradeNo,T.ShopId,T.StateInt,T.ShipStatus,T.Type,T.Source,T.Visible,T.AuditStatus,T.DlyBillNo,T.MailnoPosition,T.PackageCenterCode,T.PackageCenterName,StepStatus,DlyBillStatus,ShipBillStatus,RefundStatus,T.IssueStatus, 0 AS `SendSMSTimes`,`MergedId` FROM `Trade` T 
               ";
            // The caller's expression is pasted in ahead of the visibility filter and joined with
            // AND, so only visible trades are ever counted; for example "ShopId = 3" becomes
            // "where ShopId = 3 And `Visible` =  1".
            if (!string.IsNullOrEmpty(strWhere))
            {
                sql += " where " + strWhere + " And  `Visible` =  1";
            }
            else
            {
                sql += " where `Visible` =  1";
            }

            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    #region 查询
                    dt = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sql);
                    dt.TableName = "Trade";
                    
                    // SMS send records are fetched only when trades were found and a single type
                    // is requested; the enum is written into the SQL as its byte value.
                    if (dt.Rows.Count > 0 && smsType != SMSType.All)
                    {
                        string sqlSentSms = string.Format(
                            "SELECT A.`ShopId`, A.`TradeNo`, A.`SendId` FROM `SMSentTrade` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}",
                            (byte)smsType);
                        distinctDt = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sqlSentSms);
                    }
                    #endregion
                }

                // Counts in memory how many fetched send records match both ShopId and TradeNo; a
                // trade sent twice under the requested type gets SendSMSTimes = 2, and with no
                // send records every row keeps 0.
                if (dt.Rows.Count > 0 && smsType != SMSType.All && distinctDt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        row["SendSMSTimes"] = distinctDt.Select(
                                string.Format("`ShopId` = '{0}' AND `TradeNo` = '{1}'",
                                        MySqlHelperUtil.GetInt(row, "ShopId"), MySqlHelperUtil.GetString(row, "TradeNo"))).Length;
                    }
                }

                // With SMSType.All the hasSent flag is ignored and every visible matching trade is
                // counted.
                if (smsType == SMSType.All)
                {
                    return dt.Rows.Count;
                }

                // hasSent counts trades with at least one send record of the type; otherwise only
                // trades with none are counted.
                if (hasSent)
                {
                    return dt.Select("SendSMSTimes > 0").Length;
                }

                return dt.Select("SendSMSTimes = 0").Length;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // A failure returns 0, which callers cannot tell apart from an empty result.
                return 0;
            }
        }

        /// <summary>
        /// 取物流单总数
        /// </summary>
        public int GetTradeCount()
        {
            // Counts every row, hidden ones included, unlike the filtered overload.
            string sql = @"SELECT COUNT(*) AS `TradeCount` FROM `Trade`";
            try
            {
                object cnt = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString());
                return Convert.ToInt32(cnt);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 取得每次启动的时间基准
        /// </summary>
        public DateTime GetMinCreateTime()
        {
            string sql = @"SELECT MIN(CreateTime) FROM `Trade`;";

            try
            {
                object cnt = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString());
                // A null scalar, a failed query or a failed conversion all produce
                // DateTime.MinValue.
                return cnt == null ? DateTime.MinValue : Convert.ToDateTime(cnt);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// 清除工作中的物流单
        /// </summary>
        /// <param name="isClear">是否清理非资源表中的物流单</param>
        public void CleanWorkingTrades(bool isClear)
        {
            string sql = string.Empty;
            //3个月
            DateTime beginTime = DateTime.Now;
            beginTime =beginTime.AddDays(-90);
            string time = beginTime.ToString("yyyy-MM-dd HH:mm:ss");

            try
            {
                // The write lock is taken before the connection opens and released only after the
                // transaction and connection are disposed.
                using (MySqlWriteLock wLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        // Every statement below shares this transaction; an exception skips
                        // Commit, so disposing the transaction rolls all of them back.
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            // Order matters: unshipped local trades whose delivery or ship bill
                            // status is 1 are hidden first, so the following deletes, which only
                            // match Visible = 1, spare them.
                            if (isClear)
                            {
                                //隐藏未发货的物流单
                                sql = @"UPDATE `Trade` SET `Visible` = 0 WHERE `Visible` = 1 AND `ShipStatus` = 0 AND (`DlyBillStatus` = 1 OR `ShipBillStatus` = 1) AND `Source` = 0";
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                                //清理未发货的物流单及其货品
                                sql = "DELETE from `Order` where `TradeNo` in (select `TradeNo` from `Trade` where `Visible` = 1 AND `ShipStatus` = 0 AND `Source` = 0)";
                                // Goods rows are removed before their trades because the subquery
                                // finds them through the Trade table.
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                                sql = "DELETE from `Trade` where `Visible` = 1 AND `ShipStatus` = 0 AND `Source` = 0";
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                                //清理孤立的货品
                                sql = @"DELETE FROM `Order` WHERE `OrderId` IN (
SELECT O.`OrderId` FROM `Order` O LEFT JOIN `Trade` T ON O.`TradeNo` = T.`TradeNo`
WHERE T.`TradeNo` IS NULL);";
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            }

                            #region 清理过期、已完成或关闭订单
                            //清理历史物流单的货品
                            sql = @"DELETE FROM `OrderHistory` WHERE `TradeNo` IN
            (SELECT A.`TradeNo` FROM `TradeHistory` A INNER JOIN `Trade` B ON A.`TradeNo` = B.`TradeNo` AND A.`ShopId` = B.`ShopId`";
                            // Archive criteria: finished state or created before the cutoff, and
                            // local source (Source = 0) only.
                            sql += string.Format(" WHERE (B.`State` = 'TRADE_FINISHED' OR B.`State` = 'DS_DEAL_END_NORMAL' OR B.`CreateTime` < '{0}') AND B.`Source` = 0)",
                                time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            //清理重复的历史物流单
                            sql = @"DELETE FROM `TradeHistory` WHERE `TradeNo` IN
            (SELECT `TradeNo` FROM `Trade`";
                            sql += string.Format(" WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL' OR `CreateTime` < '{0}') AND `Source` = 0)",
                                time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            //将要清理的物流单插入到历史物流单表
                            sql = @"INSERT INTO `TradeHistory` (TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,`State`,StateDesc,`Type`,TypeDesc,`CreateTime`,`LastUpdateTime`,`EndTime`,`PayTime`,`ConsignTime`,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,`Visible`,RefundStatus,`CodFee`,`Memo1`,`Memo2`,`ShopId`,`StateInt`)
            SELECT TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,`State`,StateDesc,`Type`,TypeDesc,`CreateTime`,`LastUpdateTime`,`EndTime`,`PayTime`,`ConsignTime`,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,`Visible`,RefundStatus,`CodFee`,`Memo1`,`Memo2`,`ShopId`,`StateInt`
            FROM `Trade`";
                            sql += string.Format(" WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL'  OR `CreateTime` < '{0}') AND `Source` = 0",
                                time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            //将要清理的物流单的货品插入到历史物流单货品
                            sql = @"INSERT INTO `OrderHistory` (OrderId,TradeNo,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,`Status`)
            SELECT A.OrderId,A.TradeNo,A.OrderNo,A.ItemCode,A.SellCode,A.StockCode,A.StockAttr,A.ItemName,A.GoodsPicUrl,A.DealPrice,A.AdjustPrice,A.DiscountFee,A.DealCount,A.RefundState,A.RefundStateDesc,A.OriginalName,A.ItemMeal,A.`Status`
            FROM `Order` A INNER JOIN `Trade` B ON A.`TradeNo` = B.`TradeNo`";
                            sql += string.Format(" WHERE (B.`State` = 'TRADE_FINISHED' OR B.`State` = 'DS_DEAL_END_NORMAL' OR B.`CreateTime` < '{0}') AND B.`Source` = 0", time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            //清理物流单货品
                            sql = string.Format("DELETE FROM `Order` WHERE `TradeNo` IN (SELECT `TradeNo` FROM `Trade` WHERE ((`State` = 'TRADE_CLOSED' OR `State` = 'TRADE_CLOSED_BY_TAOBAO' OR `State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0) OR `CreateTime` < '{0}')", time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            // Trades are deleted after their goods, since the goods delete selects
                            // trade numbers from Trade.
                            sql = string.Format("DELETE FROM `Trade` WHERE ((`State` = 'TRADE_CLOSED' OR `State` = 'TRADE_CLOSED_BY_TAOBAO' OR `State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0) OR `CreateTime` < '{0}'", time);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            //清理核单日志
                            string c = "DELETE FROM `CheckLog` WHERE `CheckTime` < '{0}'";
                            // Check logs are kept for only 10 days, measured from the current
                            // moment.
                            beginTime = DateTime.Now;
                            beginTime = beginTime.AddDays(-10);
                            sql = string.Format(c, beginTime.ToString("yyyy-MM-dd HH:mm:ss"));
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            #endregion

                            //清理短信发送记录
                            string conditionString = "DELETE FROM `SMSent` WHERE `SendTime` < '{0}'";
                            // SMS records use midnight today minus three calendar months, not the
                            // 90-day cutoff used for trades.
                            beginTime = DateTime.Today;//从当天往前推3个月
                            beginTime = beginTime.AddMonths(-3);
                            sql = string.Format(conditionString,
                                beginTime.ToString("yyyy-MM-dd HH:mm:ss"));
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                            // Nothing is written until this commit; a failure earlier leaves all
                            // tables as they were.
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller cannot tell whether cleanup
                // happened.
                Logger.Error("CleanWorkingTrades", ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// 删除指定物流单及其货品
        /// </summary>
        public void CleanTrades(MySqlTransaction trans, ThreePlTradeInfo ThreePlTradeInfo)
        {
            try
            {
                // Runs on the caller's connection and transaction; commit or rollback is the
                // caller's job.
                ExecuteNonQueryByTradeNo(trans.Connection, trans, "DELETE from `Trade` where TradeNo = @TradeNo", ThreePlTradeInfo.TradeNo);
                ExecuteNonQueryByTradeNo(trans.Connection, trans, "Delete From `Order` where TradeNo = @TradeNo", ThreePlTradeInfo.TradeNo);
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception whose message is the method name followed by the
                // original message.
                throw new Exception("CleanTrades:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除指定物流单及其货品
        /// </summary>
        public void CleanTrades(ThreePlTradeInfo ThreePlTradeInfo)
        {
            string sql = string.Empty;
            try
            {
                // No transaction here, so each delete commits on its own; if the goods delete
                // fails, the trade row is already gone.
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    ExecuteNonQueryByTradeNo(conn, null, "DELETE from `Trade` where TradeNo = @TradeNo", ThreePlTradeInfo.TradeNo);
                    ExecuteNonQueryByTradeNo(conn, null, "Delete From `Order` where TradeNo = @TradeNo", ThreePlTradeInfo.TradeNo);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("CleanTrades:" + ex.Message);
            }
        }

        /// <summary>
        /// 清除物流单
        /// </summary>
        public void CleanTrades(string strExpireTime)
        {
            string sql = string.Empty;
            try
            {
                //已跳过或状态不符的物流单，且生成时间小于指定时间
                string expireTime = strExpireTime == null ? null : MySqlHelper.EscapeString(strExpireTime);
                // The multi-table DELETE removes trades that were skipped (IsCarryOver = 1) or
                // whose StateInt is not 5, created before the expiry time, together with their
                // goods; the LEFT JOIN lets trades without goods be deleted as well.
                sql = string.Format("DELETE O,T FROM `Trade` T LEFT JOIN `Order` O ON O.`TradeNo`=T.`TradeNo` WHERE (T.IsCarryOver=1 OR T.StateInt<>{0}) AND T.`CreateTime` <'{1}' ", 5, expireTime);
                // Runs directly on the connection string, outside any transaction.
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                throw new Exception("CleanTrades:" + ex.Message);
            }
        }

        /// <summary>
        /// 规则排序是否跳过此单
        /// </summary>
        /// <param name="model"></param>
        /// <param name="trans"></param>
        public void UpdateTradeIsCarryOver(ThreePlTradeInfo model, MySqlTransaction trans)
        {
            try
            {
                // Marks the trade as skipped; the expiry overload of CleanTrades later deletes
                // flagged trades older than its cutoff.
                string strSql = "update `trade` set `IsCarryOver`=1 where `TradeNo`=@TradeNo";
                ExecuteNonQueryByTradeNo(trans.Connection, trans, strSql, model.TradeNo);
            }
            catch (Exception ex)
            {
                // Logs the full exception text before rethrowing, so the caller still sees the
                // failure.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        private static int ExecuteNonQueryByTradeNo(MySqlConnection conn, MySqlTransaction trans, string sql, object tradeNo)
        {
            using (MySqlCommand cmd = new MySqlCommand(sql, conn, trans))
            {
                cmd.Parameters.AddWithValue("@TradeNo", tradeNo);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 得到市
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public string GetCityCode(string where)
        {
            // The where text is inserted verbatim; the result is the first column of the first row
            // as a string, or null when nothing is returned or the query fails.
            string strsql = string.Format("SELECT `CityCode` FROM `CityCodes` where {0}", where);
            try
            {
                object value = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strsql.ToString());
                return value == null ? null : value.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return null;
            }
        }
    }
}
