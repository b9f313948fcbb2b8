/*
 * Reads one trade row by trade number and shop and maps its columns onto a ThreePlTradeInfo. The
 * other methods remove or restore ThreePlTrade rows by trade number. The read goes through
 * MySqlHelperUtil.ExecuteReader with bound parameters. The write methods first take the
 * main-database write lock from DbAccess, then open their own connection on
 * DbAccess.BelrariaConnString and run their statements inside transactions. Removal is either a
 * soft delete that sets IsDelete to 1, or a hard delete that also removes the matching Order rows;
 * RevertDelete only sets IsDelete back to 0, so it undoes only the soft form.
 */
#region using
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using System.Data.Common;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
using MySql.Data.MySqlClient;
#endregion

namespace Zenmetra.DAL
{
    /// <summary>
    /// ThreePlTradeDAL数据访问层
    /// </summary>
    public partial class ThreePlTrade
    {
        #region 查询

        /// <summary>
        /// Returns null when no row matches both the trade number and the shop id; when several
        /// rows match, only the first returned row is mapped. The lookup runs against the Trade
        /// table. Errors are logged and rethrown, so a caller gets a populated object, null or an
        /// exception.
        /// </summary>
        public ThreePlTradeInfo GetByTradeNo(int shopId, long tradeNo)
        {
            ThreePlTradeInfo t = null;
            // Values are assigned by index below, so index 0 must stay @TradeNo and index 1 must
            // stay @ShopId; the trade number is bound as a string-typed parameter and the shop id
            // as Int32.
            MySqlParameter[] parameters = new MySqlParameter[]{
                    new MySqlParameter("@TradeNo", MySqlDbType.String, 0),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)};
            parameters[0].Value = tradeNo;
            parameters[1].Value = shopId;

            try
            {
                // The mapping below reads columns by name, so renaming or dropping a column in
                // this list requires changing the matching read as well.
                string sql = "SELECT TradeNo,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,"
                    + "ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,"
                    + "ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,"
                    + "State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,"
                    + "InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,"
                    + "PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,"
                    + "GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,"
                    + "DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,"
                    + "`GoodsTitle`,`OrderTaker`,`Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,"
                    + "`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,"
                    + "DataJson,MGJType,CodeTitle,CodeValue,`IsSmart`,`BuyerTaxNo` "
                    + " FROM `Trade` WHERE `TradeNo` = @TradeNo AND `ShopId` = @ShopId";

                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString,
                    CommandType.Text, sql, parameters))
                {
                    // Read is called once: if the query returns no row, t stays null and null is
                    // returned after the reader closes.
                    if (reader.Read())
                    {
                        t = new ThreePlTradeInfo();
                        // The getter chosen for each column must match the model property's type:
                        // Int64 for the trade, region and merged ids, GetInt16 for Source, GetByte
                        // for StepStatus and AuditStatus, and GetDouble for the fee and money
                        // columns.
                        t.TradeNo = MySqlHelperUtil.GetInt64(reader, "TradeNo");
                        t.ShopType = MySqlHelperUtil.GetString(reader, "ShopType");
                        t.ShopIdent = MySqlHelperUtil.GetString(reader, "ShopIdent");
                        t.BuyerIdent = MySqlHelperUtil.GetString(reader, "BuyerIdent");
                        t.BuyerName = MySqlHelperUtil.GetString(reader, "BuyerName");
                        t.BuyerRemark = MySqlHelperUtil.GetString(reader, "BuyerRemark");
                        t.ReceiverState = MySqlHelperUtil.GetString(reader, "ReceiverState");
                        t.ReceiverCity = MySqlHelperUtil.GetString(reader, "ReceiverCity");
                        t.ReceiverDistrict = MySqlHelperUtil.GetString(reader, "ReceiverDistrict");
                        t.ReceiverAddress = MySqlHelperUtil.GetString(reader, "ReceiverAddress");
                        t.ReceiverMobile = MySqlHelperUtil.GetString(reader, "ReceiverMobile");
                        t.ReceiverName = MySqlHelperUtil.GetString(reader, "ReceiverName");
                        t.ReceiverPhone = MySqlHelperUtil.GetString(reader, "ReceiverPhone");
                        t.ReceiverZip = MySqlHelperUtil.GetString(reader, "ReceiverZip");
                        t.ComboInfo = MySqlHelperUtil.GetString(reader, "ComboInfo");
                        t.SellerFlag = MySqlHelperUtil.GetInt(reader, "SellerFlag");
                        t.SellerRemark = MySqlHelperUtil.GetString(reader, "SellerRemark");
                        t.TradeRemark = MySqlHelperUtil.GetString(reader, "TradeRemark");
                        t.State = MySqlHelperUtil.GetString(reader, "State");
                        t.StateDesc = MySqlHelperUtil.GetString(reader, "StateDesc");
                        t.StateInt = MySqlHelperUtil.GetInt(reader, "StateInt");
                        t.Type = MySqlHelperUtil.GetString(reader, "Type");
                        t.TypeDesc = MySqlHelperUtil.GetString(reader, "TypeDesc");
                        t.CreateTime = MySqlHelperUtil.GetDateTime(reader, "CreateTime", ConstInfo.MySqlMaxDate);
                        t.LastUpdateTime = MySqlHelperUtil.GetDateTime(reader, "LastUpdateTime", ConstInfo.MySqlMaxDate);
                        t.EndTime = MySqlHelperUtil.GetDateTime(reader, "EndTime", ConstInfo.MySqlMaxDate);
                        t.PayTime = MySqlHelperUtil.GetDateTime(reader, "PayTime", ConstInfo.MySqlMaxDate);
                        t.ConsignTime = MySqlHelperUtil.GetDateTime(reader, "ConsignTime", ConstInfo.MySqlMaxDate);
                        t.InvoiceTitle = MySqlHelperUtil.GetString(reader, "InvoiceTitle");
                        t.InvoiceContent = MySqlHelperUtil.GetString(reader, "InvoiceContent");
                        t.TransportType = MySqlHelperUtil.GetString(reader, "TransportType");
                        t.WuliuId = MySqlHelperUtil.GetString(reader, "WuliuId");
                        t.DiscountFee = MySqlHelperUtil.GetDouble(reader, "DiscountFee");
                        t.PayFeePoint = MySqlHelperUtil.GetDouble(reader, "PayFeePoint");
                        t.PayFeeTicket = MySqlHelperUtil.GetDouble(reader, "PayFeeTicket");
                        t.PayFeeTotal = MySqlHelperUtil.GetDouble(reader, "PayFeeTotal");
                        t.PostFee = MySqlHelperUtil.GetDouble(reader, "PostFee");
                        t.TotalCash = MySqlHelperUtil.GetDouble(reader, "TotalCash");
                        t.SellerRecvRefund = MySqlHelperUtil.GetDouble(reader, "SellerRecvRefund");
                        t.BuyerRecvRefund = MySqlHelperUtil.GetDouble(reader, "BuyerRecvRefund");
                        t.GoodsAmount = MySqlHelperUtil.GetInt(reader, "GoodsAmount");
                        t.PrintNo = MySqlHelperUtil.GetString(reader, "PrintNo");
                        t.DlyBillStatus = MySqlHelperUtil.GetInt(reader, "DlyBillStatus");
                        t.ShipBillStatus = MySqlHelperUtil.GetInt(reader, "ShipBillStatus");
                        t.ShipStatus = MySqlHelperUtil.GetInt(reader, "ShipStatus");
                        t.DlyCorpCode = MySqlHelperUtil.GetString(reader, "DlyCorpCode");
                        t.DlyCorp = MySqlHelperUtil.GetString(reader, "DlyCorp");
                        t.DlyBillNo = MySqlHelperUtil.GetString(reader, "DlyBillNo");
                        t.MailnoPosition = MySqlHelperUtil.GetString(reader, "MailnoPosition");
                        t.PackageCenterCode = MySqlHelperUtil.GetString(reader, "PackageCenterCode");
                        t.PackageCenterName = MySqlHelperUtil.GetString(reader, "PackageCenterName");
                        t.RouteCode = MySqlHelperUtil.GetString(reader, "RouteCode");
                        t.DlyForm = MySqlHelperUtil.GetString(reader, "DlyForm");
                        t.ColorMark = MySqlHelperUtil.GetInt(reader, "ColorMark");
                        t.GoodsTitle = MySqlHelperUtil.GetString(reader, "GoodsTitle");
                        t.OrderTaker = MySqlHelperUtil.GetString(reader, "OrderTaker");
                        // Visible is converted straight from the raw column value with
                        // Convert.ToBoolean rather than through a MySqlHelperUtil getter, so a
                        // database NULL here throws InvalidCastException instead of falling back
                        // to false as the IsNewAddr, IsCarryOver and IsSmart reads are asked to.
                        t.Visible = Convert.ToBoolean(reader["Visible"]);
                        t.BuyerEmail = MySqlHelperUtil.GetString(reader, "BuyerEmail");
                        t.GoodsMoney = MySqlHelperUtil.GetDouble(reader, "GoodsMoney");
                        t.RefundStatus = MySqlHelperUtil.GetInt(reader, "RefundStatus");
                        t.CodFee = MySqlHelperUtil.GetDouble(reader, "CodFee");
                        t.Memo1 = MySqlHelperUtil.GetString(reader, "Memo1");
                        t.Memo2 = MySqlHelperUtil.GetString(reader, "Memo2");
                        t.CodFee = MySqlHelperUtil.GetDouble(reader, "CodFee");
                        t.Source = MySqlHelperUtil.GetInt16(reader, "Source");
                        t.CodStatus = MySqlHelperUtil.GetString(reader, "CodStatus");
                        t.CodId = MySqlHelperUtil.GetString(reader, "CodId");
                        t.TradeNo = MySqlHelperUtil.GetInt64(reader, "TradeNo");
                        t.RegionId = MySqlHelperUtil.GetInt64(reader, "RegionId");
                        t.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                        t.StepStatus = MySqlHelperUtil.GetByte(reader, "StepStatus");
                        t.AuditStatus = MySqlHelperUtil.GetByte(reader, "AuditStatus");
                        t.MergedId = MySqlHelperUtil.GetInt64(reader, "MergedId");
                        t.IsNewAddr = MySqlHelperUtil.GetBoolean(reader, "IsNewAddr", false);
                        t.IsCarryOver = MySqlHelperUtil.GetBoolean(reader, "IsCarryOver", false);
                        t.DataJson = MySqlHelperUtil.GetString(reader, "DataJson");
                        t.MGJType = MySqlHelperUtil.GetString(reader, "MGJType");
                        t.CodeTitle = MySqlHelperUtil.GetString(reader, "CodeTitle");
                        t.CodeValue = MySqlHelperUtil.GetString(reader, "CodeValue");
                        t.IsSmart = MySqlHelperUtil.GetBoolean(reader, "IsSmart", false);
                        t.BuyerTaxNo = MySqlHelperUtil.GetString(reader, "BuyerTaxNo");
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is logged before the exception
                // propagates to the caller.
                Logger.Error(ex.ToString());
                throw ex;
            }
            return t;
        } 
        #endregion

        /// <summary>
        /// Returns 1 once the transaction commits, whether or not any row matched, and -1 on any
        /// error. Because the lock is taken inside the try, a failure to acquire the lock also
        /// yields -1. The hard form removes the ThreePlTrade row and the Order rows with the same
        /// trade number in one transaction.
        /// </summary>
        public int Delete(long tradeNo, bool isVirtualDel)
        {
            try
            {
                // The object from GetMySqlWriteLock_MainDB is disposed only after the connection
                // is closed, so the lock scope covers the open, both statements and the commit.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            // The soft delete only flags the ThreePlTrade row and leaves Order
                            // rows untouched, which is what lets RevertDelete restore it.
                            if (isVirtualDel)
                            {
                                string sql = "UPDATE `ThreePlTrade` SET `IsDelete` = 1 WHERE tradeNo = " + tradeNo;
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            }
                            else
                            {
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "DELETE from `ThreePlTrade` where tradeNo = " + tradeNo);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete From `Order` where TradeNo = " + tradeNo);
                            }
                            // If either statement throws, Commit is skipped and the transaction is
                            // disposed uncommitted, so neither the ThreePlTrade delete nor the
                            // Order delete is kept.
                            trans.Commit();
                        }
                    }
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged here, without the stack trace that GetByTradeNo
                // records.
                Logger.Error(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Array form of Delete. It returns true after every batch commits and false on an error
        /// raised after the lock is taken, and batches committed before that error stay applied.
        /// With an empty array no transaction is begun, so the final Commit is called on a null
        /// reference; this is caught and yields false.
        /// </summary>
        public bool Delete(long[] tradeNos, bool isVirtualDel)
        {
            // Batch size. With 1200 trade numbers, a transaction begins at i = 0 and is committed
            // and restarted at i = 500 and at i = 1000. The last transaction, holding indexes 1000
            // to 1199, commits after the loop, which gives batches of 500, 500 and 200.
            int step = 500;

            // Unlike the single-trade Delete, the lock is taken outside the try, so an error
            // acquiring it propagates to the caller instead of returning false.
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        MySqlTransaction trans = null;
                        conn.Open();

                        for (int i = 0; i < tradeNos.Length; i++)
                        {
                            // The previous batch must be committed before BeginTransaction runs
                            // below, because a MySqlConnection holds one transaction at a time and
                            // trans is about to be reassigned.
                            if (i > 0 && i % step == 0)
                            {
                                trans.Commit();
                            }
                            if (i % step == 0)
                                trans = conn.BeginTransaction();
                            // Each trade number gets the same soft or hard treatment as in the
                            // single-trade Delete, but inside a shared batch transaction rather
                            // than its own.
                            if (isVirtualDel)
                            {
                                string sql = "UPDATE `ThreePlTrade` SET `IsDelete` = 1 WHERE tradeNo = " + tradeNos[i];
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            }
                            else
                            {
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "DELETE from `ThreePlTrade` where tradeNo = " + tradeNos[i]);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete From `Order` where TradeNo = " + tradeNos[i]);
                            }

                        }
                        // Commits the last batch, which may be partial. A final batch of exactly
                        // 500 is also committed here, since the in-loop commit only fires when a
                        // later index starts a new batch.
                        trans.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // The batch in progress is left uncommitted when the connection is disposed,
                    // while earlier batches remain deleted or flagged.
                    Logger.Error(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Clears the IsDelete flag that the array Delete sets on the ThreePlTrade table, for each
        /// trade number, in the same 500-per-transaction batches. Batches restored before a failure
        /// stay restored even though false is returned, and an error taking the write lock reaches
        /// the caller.
        /// </summary>
        public bool RevertDelete(long[] tradeIds)
        {
            int step = 500;
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        MySqlTransaction trans = null;
                        conn.Open();
                        // Uses the same batching as the array Delete, committing the previous
                        // transaction before beginning the next. An empty array leaves trans null
                        // for the final Commit, so false is returned.
                        for (int i = 0; i < tradeIds.Length; i++)
                        {
                            if (i > 0 && i % step == 0)
                            {
                                trans.Commit();
                            }
                            if (i % step == 0)
                                trans = conn.BeginTransaction();

                            // Only the IsDelete flag is cleared. Order rows removed by a hard
                            // delete are not recreated, and a hard-deleted ThreePlTrade row has no
                            // row left to update.
                            string sql = "UPDATE `ThreePlTrade` SET `IsDelete` = 0 WHERE TradeNo = " + tradeIds[i];
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                        }
                        trans.Commit();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return false;
                }
            }
        }
    }
}
