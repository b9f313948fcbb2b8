/*
 * Writes trade records to MySQL in bulk. The single-trade Add inserts one row inside a caller's
 * transaction and reads back the new key; the list Add splits an import into batches of 500, skips
 * trade numbers already stored, and inserts each new trade's orders under that key. The Update and
 * UpdatePrintNo overloads each take the main-database write lock, open one connection and apply a
 * per-trade update to every item. Except for UpdatePrintNoV2, they do so in a single transaction.
 * ValidateRepeatTrade filters incoming updates that would move a stored trade back from a shipped
 * or awaiting-confirmation state.
 */
using System;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Collections.ObjectModel;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        #region  ExtensionMethod
        /// <summary>
        /// Inserts one trade row within the given transaction and returns the new auto-increment
        /// id. It returns -1 after logging if anything throws, so callers treat any value of 0 or
        /// less as failure.
        /// </summary>
        public int Add(TradeInfo model, MySqlTransaction trans)
        {
            try
            {
                // The column list, placeholder list, parameter array and value assignments below
                // must stay in the same order. The SQL binds by parameter name, but values are
                // assigned to the array by position.
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into Trade(");
                strSql.Append("TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,GoodsTitle,OrderTaker, `Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`,`Source`,`CodStatus`,`CodId`,`RegionId`, ShopId, StateInt,StepStatus,AuditStatus,MergedId,IssueStatus,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,BuyerTaxNo)");
                strSql.Append(" values (");
                strSql.Append("@TradeNo,@ShopType,@ShopIdent,@BuyerIdent,@BuyerName,@BuyerRemark,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverMobile,@ReceiverName,@ReceiverPhone,@ReceiverZip,@ComboInfo,@SellerFlag,@SellerRemark,@TradeRemark,@State,@StateDesc,@Type,@TypeDesc,@CreateTime,@LastUpdateTime,@EndTime,@PayTime,@ConsignTime,@InvoiceTitle,@InvoiceContent,@TransportType,@WuliuId,@DiscountFee,@PayFeePoint,@PayFeeTicket,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecvRefund,@BuyerRecvRefund,@GoodsAmount,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@MailnoPosition,@PackageCenterCode,@PackageCenterName,@RouteCode,@DlyForm,@ColorMark,@GoodsTitle,@OrderTaker,@Visible,@BuyerEmail,@GoodsMoney,@RefundStatus,@CodFee,@Memo1,@Memo2,@Source,@CodStatus,@CodId,@RegionId,@ShopId,@StateInt,@StepStatus,@AuditStatus,@MergedId,@IssueStatus,@DataJson,@MGJType,@CodeTitle,@CodeValue,@IsSmart,@BuyerTaxNo)");

                // Lengths given here only size the parameters. Entries without a length take
                // whatever length the model value has.
                MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@ShopType", MySqlDbType.String,30),
					new MySqlParameter("@ShopIdent", MySqlDbType.String,255),
					new MySqlParameter("@BuyerIdent", MySqlDbType.String,50),
					new MySqlParameter("@BuyerName", MySqlDbType.String,50),
					new MySqlParameter("@BuyerRemark", MySqlDbType.String),
					new MySqlParameter("@ReceiverState",MySqlDbType.String),
					new MySqlParameter("@ReceiverCity",MySqlDbType.String),
					new MySqlParameter("@ReceiverDistrict",MySqlDbType.String),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverName", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverZip", MySqlDbType.String,50),
					new MySqlParameter("@ComboInfo", MySqlDbType.String,255),
					new MySqlParameter("@SellerFlag", MySqlDbType.Int64,4),
					new MySqlParameter("@SellerRemark", MySqlDbType.String),
					new MySqlParameter("@TradeRemark", MySqlDbType.String),
					new MySqlParameter("@State", MySqlDbType.String,50),
					new MySqlParameter("@StateDesc", MySqlDbType.String,255),
					new MySqlParameter("@Type", MySqlDbType.String,50),
					new MySqlParameter("@TypeDesc", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
					new MySqlParameter("@EndTime", MySqlDbType.DateTime),
					new MySqlParameter("@PayTime", MySqlDbType.DateTime),
					new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@InvoiceContent", MySqlDbType.String),
					new MySqlParameter("@TransportType", MySqlDbType.String,50),
					new MySqlParameter("@WuliuId", MySqlDbType.String,50),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@PayFeePoint", MySqlDbType.Double),
					new MySqlParameter("@PayFeeTicket", MySqlDbType.Double),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Double),
					new MySqlParameter("@PostFee", MySqlDbType.Double),
					new MySqlParameter("@TotalCash", MySqlDbType.Double),
					new MySqlParameter("@SellerRecvRefund", MySqlDbType.Double),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Double),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int64,4),
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@RouteCode", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@ColorMark", MySqlDbType.Int64),
					new MySqlParameter("@GoodsTitle", MySqlDbType.String),
                    new MySqlParameter("@OrderTaker", MySqlDbType.String),
                    new MySqlParameter("@Visible", MySqlDbType.Bit),
                    new MySqlParameter("@BuyerEmail",MySqlDbType.String),
                    new MySqlParameter("@GoodsMoney",MySqlDbType.Double),
                    new MySqlParameter("@RefundStatus",MySqlDbType.Int64),
                    new MySqlParameter("@CodFee",MySqlDbType.Double),
                    new MySqlParameter("@Memo1",MySqlDbType.String),
                    new MySqlParameter("@Memo2",MySqlDbType.String),
                    new MySqlParameter("@Source",MySqlDbType.Int16),
                    new MySqlParameter("@CodStatus",MySqlDbType.String),
                    new MySqlParameter("@CodId",MySqlDbType.String),
                    new MySqlParameter("@RegionId",MySqlDbType.Int64),
                    new MySqlParameter("@ShopId",MySqlDbType.Int32), 
					new MySqlParameter("@StateInt", MySqlDbType.Int32),
					new MySqlParameter("@StepStatus", MySqlDbType.Byte),
					new MySqlParameter("@AuditStatus", MySqlDbType.Byte),
					new MySqlParameter("@MergedId", MySqlDbType.Int64),
					new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
					new MySqlParameter("@DataJson", MySqlDbType.String,500),
					new MySqlParameter("@MGJType", MySqlDbType.String,100),
					new MySqlParameter("@CodeTitle", MySqlDbType.String,100),
					new MySqlParameter("@CodeValue", MySqlDbType.String,100),
					new MySqlParameter("@IsSmart", MySqlDbType.Bit),
					new MySqlParameter("@BuyerTaxNo", MySqlDbType.String,64)

            };

                // i walks the parameter array in step. Inserting or removing a column means
                // changing the array and this list at the same position, or every later value
                // lands in the wrong parameter.
                int i = 0;
                // These first few strings and CodStatus are passed as they are, while most other
                // text fields turn null into an empty string before insert.
                parameters[i++].Value = model.TradeNo;
                parameters[i++].Value = model.ShopType;
                parameters[i++].Value = model.ShopIdent;
                parameters[i++].Value = model.BuyerIdent;
                parameters[i++].Value = model.BuyerName;
                parameters[i++].Value = model.BuyerRemark ?? "";
                parameters[i++].Value = model.ReceiverState ?? "";
                parameters[i++].Value = model.ReceiverCity ?? "";
                parameters[i++].Value = model.ReceiverDistrict ?? "";
                parameters[i++].Value = model.ReceiverAddress ?? "";
                parameters[i++].Value = model.ReceiverMobile ?? "";
                parameters[i++].Value = model.ReceiverName ?? "";
                parameters[i++].Value = model.ReceiverPhone ?? "";
                parameters[i++].Value = model.ReceiverZip ?? "";
                parameters[i++].Value = model.ComboInfo ?? "";
                parameters[i++].Value = model.SellerFlag;
                parameters[i++].Value = model.SellerRemark ?? "";
                parameters[i++].Value = model.TradeRemark ?? "";
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.StateDesc ?? "";
                parameters[i++].Value = model.Type ?? "";
                parameters[i++].Value = model.TypeDesc ?? "";
                // DateTime values go in unchanged, so a default DateTime on the model is stored as
                // that value rather than as NULL.
                parameters[i++].Value = model.CreateTime;
                parameters[i++].Value = model.LastUpdateTime;
                parameters[i++].Value = model.EndTime;
                parameters[i++].Value = model.PayTime;
                parameters[i++].Value = model.ConsignTime;
                parameters[i++].Value = model.InvoiceTitle ?? "";
                parameters[i++].Value = model.InvoiceContent ?? "";
                parameters[i++].Value = model.TransportType ?? "";
                parameters[i++].Value = model.WuliuId ?? "";
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.PayFeePoint;
                parameters[i++].Value = model.PayFeeTicket;
                parameters[i++].Value = model.PayFeeTotal;
                parameters[i++].Value = model.PostFee;
                parameters[i++].Value = model.TotalCash;
                parameters[i++].Value = model.SellerRecvRefund;
                parameters[i++].Value = model.BuyerRecvRefund;
                parameters[i++].Value = model.GoodsAmount;
                parameters[i++].Value = model.PrintNo ?? "";
                parameters[i++].Value = model.DlyBillStatus;
                parameters[i++].Value = model.ShipBillStatus;
                parameters[i++].Value = model.ShipStatus;
                parameters[i++].Value = model.DlyCorpCode ?? "";
                parameters[i++].Value = model.DlyCorp ?? "";
                parameters[i++].Value = model.DlyBillNo ?? "";
                parameters[i++].Value = model.MailnoPosition ?? "";
                parameters[i++].Value = model.PackageCenterCode ?? "";
                parameters[i++].Value = model.PackageCenterName ?? "";
                parameters[i++].Value = model.RouteCode ?? "";
                parameters[i++].Value = model.DlyForm ?? "";
                parameters[i++].Value = model.ColorMark;
                parameters[i++].Value = model.GoodsTitle ?? "";
                parameters[i++].Value = model.OrderTaker ?? "";
                parameters[i++].Value = model.Visible;
                parameters[i++].Value = model.BuyerEmail ?? "";
                parameters[i++].Value = model.GoodsMoney;
                parameters[i++].Value = model.RefundStatus;
                parameters[i++].Value = model.CodFee;
                parameters[i++].Value = model.Memo1 ?? "";
                parameters[i++].Value = model.Memo2 ?? "";
                parameters[i++].Value = model.Source;
                parameters[i++].Value = model.CodStatus;
                parameters[i++].Value = model.CodId ?? "";
                parameters[i++].Value = model.RegionId;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.StateInt;
                parameters[i++].Value = model.StepStatus;
                parameters[i++].Value = model.AuditStatus;
                parameters[i++].Value = model.MergedId;
                parameters[i++].Value = model.IssueStatus;
                parameters[i++].Value = model.DataJson ?? "";
                parameters[i++].Value = model.MGJType ?? "";
                parameters[i++].Value = model.CodeTitle ?? "";
                parameters[i++].Value = model.CodeValue ?? "";
                parameters[i++].Value = model.IsSmart;
                parameters[i++].Value = model.BuyerTaxNo ?? "";
                // The insert and the id query run as one command on the same connection. This
                // keeps LAST_INSERT_ID() scoped to this insert and not to another session's.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM Trade limit 1;");
                // ExecuteScalar returns the first column of the first row from the final result,
                // which here is the id produced by the insert just above.
                var obj = MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);
                // The id is narrowed to int. A failure here is caught below and reported as -1
                // like any other error.
                return Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, goes to the log before the failure
                // value is returned.
                Logger.Error(ex.ToString());
                return -1;
            }

        }
        #endregion

        /// <summary>
        /// 导入订单
        /// </summary>
        /// <param name="tradelist"></param>
        /// <returns></returns>
        public Tuple<int, int> Add(List<TradeInfo> tradelist)
        {
            // Returns (iSuccess, iFail). A trade that already exists or whose insert fails adds to
            // iFail; a stored trade adds to iSuccess.
            var iSuccess = 0;
            var iFail = 0;

            var total = tradelist.Count;   //总共执行的数
            // Batch size. For 1234 trades the loop takes 500, 500 and then 234, each in its own
            // transaction.
            int num = 500;   //每次执行的数
            int number;      //相减后的值
            int stop = 0;    //记录已经迭代得值

            try
            {
                //开始多层事务 写数据库
                MySqlTransaction trans = null;
                // One connection serves every batch. Each batch's transaction is committed before
                // the next one begins, since only one can be open on it at a time.
                using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    // An empty list skips the loop entirely and returns (0, 0) without writing
                    // anything.
                    while (stop < total)
                    {
                        number = num;

                        // Shortens the last batch. With total 1234 and stop 1000, stop + 500
                        // exceeds 1234, so number becomes 234.
                        if (stop + num > total)   //判断后面能否满足500个数 不能则取最后一组
                            number = total - stop;

                        // GetRange gives a shallow copy of the references, so setting TradeId on
                        // items also updates the trades in tradelist.
                        var items = tradelist.GetRange(stop, number);   //每次截取相应数量得数据进行递增

                        // A fresh transaction per batch means batches committed earlier stay
                        // stored if a later batch throws. The batch that throws is never
                        // committed.
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);      //截取后得每次操作一组数据事务  （这样就实现了循环插入多批数据）
                        foreach (var trade in items)
                        {
                            // Orders whose TradeNo already exists are skipped and counted in
                            // iFail, as are orders whose insert fails.
                            var isexists = Exists(trade.TradeNo);
                            if (!isexists)
                            {
                                // The trade row goes in first because each order needs the new
                                // TradeId from its result.
                                var insertTradeRS = Add(trade, trans);
                                if (insertTradeRS > 0)
                                {
                                    // Writes the generated key back onto the caller's trade
                                    // object.
                                    trade.TradeId = insertTradeRS;
                                    // Order.Add runs in the same transaction. Its result is not
                                    // checked, so the trade still counts as a success whatever the
                                    // orders return.
                                    foreach (var order in trade.Orders)
                                    {
                                        var orderDal = new Order();
                                        order.TradeId = insertTradeRS;
                                        // TradeId is set on the order just before its insert so
                                        // the order row points at the trade row inserted above.
                                        orderDal.Add(order, trans);
                                    }
                                }

                                // This counts every order that was stored; a failed insert is a failure.
                                if (insertTradeRS > 0)
                                    iSuccess++;
                                else
                                    iFail++;
                            }
                            else
                            {
                                iFail++;
                            }
                        }
                        // Commits this batch's trades and their orders together.
                        trans.Commit();

                        // Moves on by the actual batch size, so the loop ends once stop equals
                        // total.
                        stop += number;
                    }
                }

                return new Tuple<int, int>(iSuccess, iFail);
            }
            catch (Exception ex)
            {
                // The exception is logged and then passed on to the caller, so no counts are
                // returned in that case.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }



        /// <summary>
        /// 验证是否重订单
        /// </summary>
        /// <param name="trade"></param>
        /// <returns></returns>
        public bool ValidateRepeatTrade(TradeInfo trade)
        {
            // Only incoming trades in the waiting-for-shipment state are checked. Any other
            // incoming state returns false, and the update goes ahead.
            if (trade.State.Equals("WAIT_SELLER_SEND_GOODS"))
            {
                // Looks up the stored copy of the same trade by shop and trade number.
                var tradeInfo = GetByTradeNo(trade.ShopId, trade.TradeNo);

                // True means the stored trade has already moved on: it is waiting for buyer
                // confirmation, or its ShipStatus is 1. Applying the older waiting-for-shipment
                // data would move it back, so callers skip it.
                return tradeInfo != null && (tradeInfo.State.Equals("WAIT_BUYER_CONFIRM_GOODS") || tradeInfo.ShipStatus == 1);
            }



            return false;

        }

        /// <summary>
        /// 通过事务连接数据库批量更新订单数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Update(List<TradeInfo> list)
        {
            // Applies every list item in one transaction and returns false if any step throws. In
            // that case none of the updates are committed.
            try
            {
                // The write lock returned by DbAccess is held until the using block ends, which
                // covers opening the connection, all updates and the commit.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        {
                            using (MySqlTransaction trans = conn.BeginTransaction())
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // Trades that ValidateRepeatTrade flags are skipped silently,
                                    // and the method still returns true.
                                    if (ValidateRepeatTrade(list[i]))
                                        continue;

                                    // The per-trade Update overload takes the shared transaction,
                                    // so its change only becomes visible at the commit below.
                                    Update(list[i], trans);
                                }

                                // An empty list commits an empty transaction and still returns
                                // true.
                                trans.Commit();
                            }
                        }

                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged here, unlike the insert path, which logs the full
                // exception text.
                Logger.Error(ex.Message);
                return false;
            }
            finally
            {

            }

        }
        /// <summary>
        /// 串行更新单号数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool UpdatePrintNoV2(List<TradeInfo> list)
        {
            // Unlike UpdatePrintNo(list), this opens no transaction and passes none to the calls
            // below. Items handled before an exception are not undone by this method.
            try
            {
                // The same main-database write lock is held for the whole loop, so the per-item
                // calls run one after another under it.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();

                        for (int i = 0; i < list.Count; i++)
                        {
                            // Calls the single-argument UpdatePrintNo for each trade, in list
                            // order.
                            UpdatePrintNo(list[i]);
                        }

                    }
                    // True is returned once the loop ends without an exception.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return false;
            }
            finally
            {

            }


        }

        /// <summary>
        /// 批量更新订单单号数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool UpdatePrintNo(List<TradeInfo> list)
        {
            // Writes tracking-number data for every trade in one transaction. Either all items
            // commit or, if any throws, none do and false is returned.
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        // The shared transaction is handed to each per-item UpdatePrintNo call so
                        // they commit together.
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                UpdatePrintNo(list[i], trans);
                            }
                            // The commit happens only after every item has been applied. There is
                            // no repeat-trade filter here, unlike Update.
                            trans.Commit();
                        }

                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return false;
            }
            finally
            {

            }

        }

        /// <summary>
        /// 传入类型ObservableCollection IEnumerable<T>
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Update(ObservableCollection<TradeInfo> list)
        {
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        {
                            using (MySqlTransaction trans = conn.BeginTransaction())
                            {
                                for (int i = 0; i < list.Count; i++)
                                {

                                    // The same state check as the List version. A stored trade
                                    // that has shipped or is waiting for buyer confirmation is
                                    // left as it is.
                                    if (ValidateRepeatTrade(list[i]))
                                        continue;

                                    Update(list[i], trans);
                                }

                                // Everything not skipped is committed at once. An exception before
                                // this point leaves the transaction uncommitted.
                                trans.Commit();
                            }
                        }

                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and false is returned instead of passing the exception to
                // the caller.
                Logger.Error(ex.Message);
                return false;
            }
            finally
            {

            }

        }
    }
}
