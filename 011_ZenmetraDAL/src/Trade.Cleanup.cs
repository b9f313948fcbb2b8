/*
 * Archives and prunes the trade and order tables of the main MySQL database. CleanWorkingTrades
 * holds the main-database write lock and runs every step in one transaction. It can first hide or
 * drop unshipped trades, then copies finished or 90-day-old trades and their orders into the
 * history tables, deletes those and closed trades, and trims CheckLog and SMSent. The CleanTrades
 * overloads remove single trades or expired ones, and UpdateTradeIsCarryOver sets the IsCarryOver
 * flag that the expiry overload deletes on. GetCityCode reads one value from CityCodes.
 */
namespace Zenmetra.DAL
{
  #region

  using System;
  using System.Data;
  using System.Data.SqlTypes;
  using System.Linq;
  using System.Reflection;
  using log4net;
  using MySql.Data.MySqlClient;
  using MySql.Data.Types;
  using Zenmetra.Models;
  using Zenmetra.Utility;

  #endregion

  public partial class Trade
  {
    #region Static Fields

    /// <summary>
    /// Named after the declaring class and shared by all instances; CleanWorkingTrades reports its
    /// failures only through this logger.
    /// </summary>
    private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static readonly Order bllOrder = new Order();

    #endregion

    #region Fields

    private static object _objLock = new object();

    #endregion

    #region Public Methods

    /// <summary>
    /// 订单清理
    /// </summary>
    /// <param name="isClear">根据账户是否需要清理订单</param>
    public void CleanWorkingTrades(bool isClear)
    {
      string strSql = String.Empty;
      string strExpirationTime;
      //只移动创建时间在90天前的平台订单
      strExpirationTime = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd HH:mm:ss");
      // The cutoff above is local time written as text and spliced into the archive and delete
      // statements; run at noon, it is noon of the day 90 days earlier. The write lock is taken
      // before the connection opens and released only after the commit or the logged failure.
      using (MySqlWriteLock lockName = DbAccess.GetMySqlWriteLock_MainDB())
      {
        // A failing statement is logged and swallowed, so the caller gets no signal; Commit is the
        // last call in this block, so after a failure none of the changes are committed.
        try
        {
          using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
          {
            conn.Open();

            using (MySqlTransaction trans = conn.BeginTransaction())
            {
              // The UPDATE must come first: it hides unshipped trades whose delivery or ship bill
              // status is 1, so they escape the two deletes below, which take only rows still
              // Visible = 1. Orders are deleted before their trades because the Order delete finds
              // them through the Trade subquery.
              if (isClear)
              {
                // 标记淘宝物流单为电脑打单
                //（当销售平台 == 淘宝 && （收货单/发货单  == 部分或者已全打 && 未发货订单 && 电脑可见 && Trade订单来自单据接口） == 是）
                strSql = "UPDATE `Trade` SET `Visible` = 0 WHERE `Visible` = 1 AND `ShipStatus` = 0 AND (`DlyBillStatus` = 1 OR `ShipBillStatus` = 1) AND `Source` = 0";
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

                // 清理在手机可见也在淘宝可见的订单
                strSql = "DELETE from `Order` where `TradeId` in (select `TradeId` from `Trade` where `Visible` = 1 AND `ShipStatus` = 0 AND `Source` = 0)";
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
                strSql = "DELETE from `Trade` where `Visible` = 1 AND `ShipStatus` = 0 AND `Source` = 0";
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
                
                //清理没有交易订单的mysql订单
                strSql = @"DELETE FROM `Order` WHERE `OrderId` IN (
SELECT O.`OrderId` FROM `Order` O LEFT JOIN `Trade` T ON O.`TradeId` = T.`TradeId`
WHERE T.`TradeId` IS NULL);";
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
              }

              //移动历史

              //清除操作订单记录
              strSql = @"DELETE FROM `OrderHistory` WHERE `TradeId` IN
            (SELECT A.`TradeId` FROM `TradeHistory` A INNER JOIN `Trade` B ON A.`TradeNo` = B.`TradeNo` AND A.`ShopId` = B.`ShopId`";
              // Existing history for trades about to be archived is deleted first, so archiving a
              // trade again leaves one copy. OrderHistory must go before TradeHistory, because its
              // subquery reads the TradeHistory rows that the next statement deletes; it matches
              // on TradeNo and ShopId.
              strSql += String.Format(" WHERE (B.`State` = 'TRADE_FINISHED' OR B.`State` = 'DS_DEAL_END_NORMAL' OR B.`CreateTime` < '{0}') AND B.`Source` = 0)", strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              // TradeHistory rows are matched by TradeNo alone, without ShopId.
              strSql = @"DELETE FROM `TradeHistory` WHERE `TradeNo` IN
            (SELECT `TradeNo` FROM `Trade`";
              strSql += String.Format(" WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL' OR `CreateTime` < '{0}') AND `Source` = 0)", strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              // Copies, column for column, each Source 0 trade that is finished (TRADE_FINISHED or
              // DS_DEAL_END_NORMAL) or created before the cutoff.
              strSql = @"INSERT INTO `TradeHistory` (TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,`State`,StateDesc,`Type`,TypeDesc,`CreateTime`,`LastUpdateTime`,`EndTime`,`PayTime`,`ConsignTime`,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,`Visible`,RefundStatus,`CodFee`,`Memo1`,`Memo2`,`ShopId`,`StateInt`)
            SELECT TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,`State`,StateDesc,`Type`,TypeDesc,`CreateTime`,`LastUpdateTime`,`EndTime`,`PayTime`,`ConsignTime`,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,`Visible`,RefundStatus,`CodFee`,`Memo1`,`Memo2`,`ShopId`,`StateInt`
            FROM `Trade`";
              strSql += String.Format(" WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL'  OR `CreateTime` < '{0}') AND `Source` = 0", strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              // Copies the orders of the same trades, joined on TradeId, while the Trade rows
              // still exist.
              strSql = @"INSERT INTO `OrderHistory` (OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,`Status`)
            SELECT A.OrderId,A.TradeId,A.OrderNo,A.ItemCode,A.SellCode,A.StockCode,A.StockAttr,A.ItemName,A.GoodsPicUrl,A.DealPrice,A.AdjustPrice,A.DiscountFee,A.DealCount,A.RefundState,A.RefundStateDesc,A.OriginalName,A.ItemMeal,A.`Status`
            FROM `Order` A INNER JOIN `Trade` B ON A.`TradeId` = B.`TradeId`";
              strSql += String.Format(" WHERE (B.`State` = 'TRADE_FINISHED' OR B.`State` = 'DS_DEAL_END_NORMAL' OR B.`CreateTime` < '{0}') AND B.`Source` = 0", strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              //清除订单不管有无Trade
              strSql = String.Format("DELETE FROM `Order` WHERE `TradeId` IN (SELECT `TradeId` FROM `Trade` WHERE ((`State` = 'TRADE_CLOSED' OR `State` = 'TRADE_CLOSED_BY_TAOBAO' OR `State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0) OR `CreateTime` < '{0}')", strExpirationTime);
              // The delete condition is wider than the archive one: closed states are dropped with
              // no history copy, and the CreateTime test sits outside the Source check, so any
              // trade older than the cutoff goes whatever its Source. Orders go first because the
              // subquery needs the Trade rows.
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
              strSql = String.Format("DELETE FROM `Trade` WHERE ((`State` = 'TRADE_CLOSED' OR `State` = 'TRADE_CLOSED_BY_TAOBAO' OR `State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0) OR `CreateTime` < '{0}'", strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              //删除复核记录
              strSql = "DELETE FROM `CheckLog` WHERE `CheckTime` < '{0}'";
              // strExpirationTime is reassigned only after every trade statement has used the
              // 90-day value; CheckLog keeps ten days counted from now.
              strExpirationTime = DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss");
              strSql = String.Format(strSql, strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              //删除SMS短信发送记录
              strSql = "DELETE FROM `SMSent` WHERE `SendTime` < '{0}'";
              // Counted from today at midnight, so any run on the same day deletes up to the same
              // point three months back.
              strExpirationTime = DateTime.Today.AddMonths(-3).ToString("yyyy-MM-dd HH:mm:ss");
              strSql = String.Format(strSql, strExpirationTime);
              MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

              // Reached only when every statement succeeded, so all hides, copies and deletes take
              // effect together.
              trans.Commit();
            }
          }
        }
        catch (Exception ex)
        {
          Trade.Logger.Error("CleanWorkingTrades", ex);
        }
      }
    }

    /// <summary>
    /// 清理交易中无用的订单数据
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="tradeInfo"></param>
    public void CleanTrades(MySqlTransaction trans, TradeInfo tradeInfo)
    {
      // Runs on the caller's transaction, so the caller decides whether to commit; TradeId is
      // spliced in as a number. Any error is rethrown as a plain Exception carrying only the
      // message prefixed with the method name.
      try
      {
        //清理TRADE中无效数据
        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "DELETE from `Trade` where TradeId = " + tradeInfo.TradeId);
        //清理ORDER中无效数据
        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete From `Order` where TradeId = " + tradeInfo.TradeId);

      }
      catch (Exception ex)
      {
        throw new Exception("CleanTrades:" + ex.Message);
      }
    }

    /// <summary>
    /// 清理交易中无用的订单数据
    /// </summary>
    /// <param name="tradeInfo"></param>
    public void CleanTrades(TradeInfo tradeInfo)
    {
      string strSql = string.Empty;
      // Each delete runs on its own connection, outside any transaction, so if the Order delete
      // throws, the Trade row is already gone.
      try
      {
        //清理TRADE中无效数据
        MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "DELETE from `Trade` where TradeId = " + tradeInfo.TradeId);

        //清理ORDER中无效数据
        MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "Delete From `Order` where TradeId = " + tradeInfo.TradeId);
      }
      catch (Exception ex)
      {
        throw new Exception("CleanTrades:" + ex.Message);
      }
    }

    public void CleanTrades(string strExpireTime)
    {
      string strSql = string.Empty;
      try
      {
        // One multi-table DELETE removes each matching trade with its orders, and the LEFT JOIN
        // lets trades without orders go too. A trade goes when it is older than strExpireTime and
        // is either carried over or has a StateInt other than 5, so a StateInt 5 trade stays
        // unless IsCarryOver is 1.
        strSql = string.Format(
          "DELETE O,T FROM `Trade` T LEFT JOIN `Order` O ON O.`TradeId`=T.`TradeId` WHERE (T.IsCarryOver=1 OR T.StateInt<>{0}) AND T.`CreateTime` <@ExpireTime ",
          5);
        // The cutoff is bound as a parameter, and MySQL compares it with CreateTime.
        MySqlParameter[] parameters = { new MySqlParameter("@ExpireTime", strExpireTime) };
        MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters);
      }
      catch (Exception ex)
      {
        throw new Exception("CleanTrades:" + ex.Message);
      }
    }

    public void UpdateTradeIsCarryOver(TradeInfo model, MySqlTransaction trans)
    {
      try
      {
        // Flags one trade inside the caller's transaction; CleanTrades(string) then deletes it
        // once it is older than the cutoff, whatever its StateInt.
        string strSql=string.Format(@"update `trade` set `IsCarryOver`=1 where `TradeId`={0}",model.TradeId);
        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString());
      }
      catch (Exception ex)
      {
        Logger.Error(ex.ToString());
        throw ex;
      }
    }


    public string GetCityCode(string where)
    {
      // where is appended verbatim after WHERE, so the caller supplies the whole condition.
      string strSql = string.Format("SELECT `CityCode` FROM `CityCodes` where {0}", where);
      try
      {
        // The scalar is the first column of the first row; with no row the method returns null,
        // and on error it logs and also returns null, so callers can't tell a missing code from a
        // failed query.
        object cityCode = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        return cityCode == null ? null : cityCode.ToString();
      }
      catch (Exception ex)
      {
        Logger.Error(ex.Message);
        return null;
      }
    }

    #endregion
  }
}
