/*
 * Reads, updates and deletes rows of the MySQL Trade table through the MySqlHelperUtil wrappers,
 * all against DbAccess.BelrariaConnString. The two single-trade lookups run the same column list
 * and copy one row into a TradeInfo field by field. They return null when no row matches, and they
 * log and rethrow any failure. The merged-trade lookup and the issue-status update log failures
 * instead and return an empty list or false. The delete methods hold
 * DbAccess.GetMySqlWriteLock_MainDB while they run, and either flag rows through IsDelete or
 * remove Trade and Order rows. The batch delete and RevertDelete commit every 500 ids, so a
 * failure can leave earlier chunks applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        /// <summary>
        /// 获取交易完整信息
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public TradeInfo GetCompleteByTradeId(long tradeId)
        {
            // Null is the result when no row matches tradeId, so callers must check for null
            // before using the returned object.
            TradeInfo tradeInfo = null;
            // tradeId is bound as an Int64 parameter named @TradeId rather than being spliced into
            // the SQL text.
            MySqlParameter[] parameters = {
                                             new MySqlParameter("@TradeId", MySqlDbType.Int64)
                                         };
            parameters[0].Value = tradeId;
            try
            {
                // This column list is the same as the one in GetByTradeNo; only the WHERE clause
                // differs. A column added to TradeInfo must be added to both queries and to both
                // mapping blocks.
                string sql = @"SELECT TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,
SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`,
`BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,BuyerTaxNo FROM `Trade` WHERE `TradeId` = @TradeId";
                // The using block disposes the reader even when one of the mapping lines below
                // throws.
                using (MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Only the first row is read; any further rows the query returned would be
                    // ignored.
                    if (rdr.Read())
                    {
                        tradeInfo = new TradeInfo();

                        // Every column is fetched by name, so the order of columns in the SELECT
                        // does not matter, but each name must appear in it.
                        tradeInfo.TradeNo = MySqlHelperUtil.GetString(rdr, "TradeNo");
                        tradeInfo.ShopType = MySqlHelperUtil.GetString(rdr, "ShopType");
                        tradeInfo.ShopIdent = MySqlHelperUtil.GetString(rdr, "ShopIdent");
                        tradeInfo.BuyerIdent = MySqlHelperUtil.GetString(rdr, "BuyerIdent");
                        tradeInfo.BuyerName = MySqlHelperUtil.GetString(rdr, "BuyerName");
                        tradeInfo.BuyerRemark = MySqlHelperUtil.GetString(rdr, "BuyerRemark");
                        tradeInfo.ReceiverState = MySqlHelperUtil.GetString(rdr, "ReceiverState");
                        tradeInfo.ReceiverCity = MySqlHelperUtil.GetString(rdr, "ReceiverCity");
                        tradeInfo.ReceiverDistrict = MySqlHelperUtil.GetString(rdr, "ReceiverDistrict");
                        tradeInfo.ReceiverAddress = MySqlHelperUtil.GetString(rdr, "ReceiverAddress");
                        tradeInfo.ReceiverMobile = MySqlHelperUtil.GetString(rdr, "ReceiverMobile");
                        tradeInfo.ReceiverName = MySqlHelperUtil.GetString(rdr, "ReceiverName");
                        tradeInfo.ReceiverPhone = MySqlHelperUtil.GetString(rdr, "ReceiverPhone");
                        tradeInfo.ReceiverZip = MySqlHelperUtil.GetString(rdr, "ReceiverZip");
                        tradeInfo.ComboInfo = MySqlHelperUtil.GetString(rdr, "ComboInfo");
                        tradeInfo.SellerFlag = MySqlHelperUtil.GetInt(rdr, "SellerFlag");
                        tradeInfo.SellerRemark = MySqlHelperUtil.GetString(rdr, "SellerRemark");
                        tradeInfo.TradeRemark = MySqlHelperUtil.GetString(rdr, "TradeRemark");
                        tradeInfo.State = MySqlHelperUtil.GetString(rdr, "State");
                        tradeInfo.StateDesc = MySqlHelperUtil.GetString(rdr, "StateDesc");
                        tradeInfo.StateInt = MySqlHelperUtil.GetInt(rdr, "StateInt");
                        tradeInfo.Type = MySqlHelperUtil.GetString(rdr, "Type");
                        tradeInfo.TypeDesc = MySqlHelperUtil.GetString(rdr, "TypeDesc");
                        // All five timestamps pass ConstInfo.MySqlMaxDate to GetDateTime as its
                        // extra argument, the same value GetByTradeNo passes, so both lookups fill
                        // these fields alike.
                        tradeInfo.CreateTime = MySqlHelperUtil.GetDateTime(rdr, "CreateTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.LastUpdateTime = MySqlHelperUtil.GetDateTime(rdr, "LastUpdateTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.EndTime = MySqlHelperUtil.GetDateTime(rdr, "EndTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.PayTime = MySqlHelperUtil.GetDateTime(rdr, "PayTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.ConsignTime = MySqlHelperUtil.GetDateTime(rdr, "ConsignTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.InvoiceTitle = MySqlHelperUtil.GetString(rdr, "InvoiceTitle");
                        tradeInfo.InvoiceContent = MySqlHelperUtil.GetString(rdr, "InvoiceContent");
                        tradeInfo.TransportType = MySqlHelperUtil.GetString(rdr, "TransportType");
                        tradeInfo.WuliuId = MySqlHelperUtil.GetString(rdr, "WuliuId");
                        tradeInfo.DiscountFee = MySqlHelperUtil.GetDouble(rdr, "DiscountFee");
                        tradeInfo.PayFeePoint = MySqlHelperUtil.GetDouble(rdr, "PayFeePoint");
                        tradeInfo.PayFeeTicket = MySqlHelperUtil.GetDouble(rdr, "PayFeeTicket");
                        tradeInfo.PayFeeTotal = MySqlHelperUtil.GetDouble(rdr, "PayFeeTotal");
                        tradeInfo.PostFee = MySqlHelperUtil.GetDouble(rdr, "PostFee");
                        tradeInfo.TotalCash = MySqlHelperUtil.GetDouble(rdr, "TotalCash");
                        tradeInfo.SellerRecvRefund = MySqlHelperUtil.GetDouble(rdr, "SellerRecvRefund");
                        tradeInfo.BuyerRecvRefund = MySqlHelperUtil.GetDouble(rdr, "BuyerRecvRefund");
                        tradeInfo.GoodsAmount = MySqlHelperUtil.GetInt(rdr, "GoodsAmount");
                        tradeInfo.PrintNo = MySqlHelperUtil.GetString(rdr, "PrintNo");
                        tradeInfo.DlyBillStatus = MySqlHelperUtil.GetInt(rdr, "DlyBillStatus");
                        tradeInfo.ShipBillStatus = MySqlHelperUtil.GetInt(rdr, "ShipBillStatus");
                        tradeInfo.ShipStatus = MySqlHelperUtil.GetInt(rdr, "ShipStatus");
                        tradeInfo.DlyCorpCode = MySqlHelperUtil.GetString(rdr, "DlyCorpCode");
                        tradeInfo.DlyCorp = MySqlHelperUtil.GetString(rdr, "DlyCorp");
                        tradeInfo.DlyBillNo = MySqlHelperUtil.GetString(rdr, "DlyBillNo");
                        tradeInfo.MailnoPosition = MySqlHelperUtil.GetString(rdr, "MailnoPosition");
                        tradeInfo.PackageCenterCode = MySqlHelperUtil.GetString(rdr, "PackageCenterCode");
                        tradeInfo.PackageCenterName = MySqlHelperUtil.GetString(rdr, "PackageCenterName");
                        tradeInfo.RouteCode = MySqlHelperUtil.GetString(rdr, "RouteCode");
                        tradeInfo.DlyForm = MySqlHelperUtil.GetString(rdr, "DlyForm");
                        tradeInfo.ColorMark = MySqlHelperUtil.GetInt(rdr, "ColorMark");
                        tradeInfo.GoodsTitle = MySqlHelperUtil.GetString(rdr, "GoodsTitle");
                        tradeInfo.OrderTaker = MySqlHelperUtil.GetString(rdr, "OrderTaker");
                        // Visible bypasses the MySqlHelperUtil getters and goes straight through
                        // Convert.ToBoolean. For a numeric column value, 0 gives false and any
                        // other number gives true.
                        tradeInfo.Visible = Convert.ToBoolean(rdr["Visible"]);

                        tradeInfo.BuyerEmail = MySqlHelperUtil.GetString(rdr, "BuyerEmail");
                        tradeInfo.GoodsMoney = MySqlHelperUtil.GetDouble(rdr, "GoodsMoney");
                        tradeInfo.RefundStatus = MySqlHelperUtil.GetInt(rdr, "RefundStatus");
                        tradeInfo.CodFee = MySqlHelperUtil.GetDouble(rdr, "CodFee");
                        tradeInfo.Memo1 = MySqlHelperUtil.GetString(rdr, "Memo1");
                        tradeInfo.Memo2 = MySqlHelperUtil.GetString(rdr, "Memo2");
                        tradeInfo.CodFee = MySqlHelperUtil.GetDouble(rdr, "CodFee");
                        // Each getter must match the TradeInfo property type: Source is read as a
                        // 16-bit integer, while RegionId and MergedId are read as 64-bit integers.
                        tradeInfo.Source = MySqlHelperUtil.GetInt16(rdr, "Source");
                        tradeInfo.CodStatus = MySqlHelperUtil.GetString(rdr, "CodStatus");
                        tradeInfo.CodId = MySqlHelperUtil.GetString(rdr, "CodId");
                        tradeInfo.TradeId = MySqlHelperUtil.GetInt(rdr, "TradeId");
                        tradeInfo.RegionId = MySqlHelperUtil.GetInt64(rdr, "RegionId");
                        tradeInfo.ShopId = MySqlHelperUtil.GetInt(rdr, "ShopId");
                        // StepStatus and AuditStatus are read as single bytes.
                        tradeInfo.StepStatus = MySqlHelperUtil.GetByte(rdr, "StepStatus");
                        tradeInfo.AuditStatus = MySqlHelperUtil.GetByte(rdr, "AuditStatus");
                        tradeInfo.MergedId = MySqlHelperUtil.GetInt64(rdr, "MergedId");
                        // These three flags pass false to GetBoolean as its extra argument, as
                        // does IsSmart below.
                        tradeInfo.IsNewAddr = MySqlHelperUtil.GetBoolean(rdr, "IsNewAddr", false);
                        tradeInfo.IsCarryOver = MySqlHelperUtil.GetBoolean(rdr, "IsCarryOver", false);
                        tradeInfo.DataJson = MySqlHelperUtil.GetString(rdr, "DataJson");
                        tradeInfo.MGJType = MySqlHelperUtil.GetString(rdr, "MGJType");
                        tradeInfo.CodeTitle = MySqlHelperUtil.GetString(rdr, "CodeTitle");
                        tradeInfo.CodeValue = MySqlHelperUtil.GetString(rdr, "CodeValue");
                        tradeInfo.IsSmart = MySqlHelperUtil.GetBoolean(rdr, "IsSmart", false);
                        tradeInfo.BuyerTaxNo = MySqlHelperUtil.GetString(rdr, "BuyerTaxNo");
                    }
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() puts the exception type, message and stack trace in the log before
                // the rethrow, so the failure is both logged and seen by the caller.
                Logger.Error(ex.ToString());
                throw ex;
            }

            // A null value here means the query ran and returned no row, because query errors are
            // rethrown and never reach this line.
            return tradeInfo;
        }

        /// <summary>
        /// 获取合并交易的集合
        /// </summary>
        /// <param name="mergedId"></param>
        /// <returns></returns>
        public List<int> GetTradeIdsByMergedId(long mergedId)
        {
            // The list is created before the query runs, so the method never returns null.
            List<int> tradeIdList = new List<int>();
            MySqlParameter[] parameters = {
                                             new MySqlParameter("@MergedId", MySqlDbType.Int64)
                                         };
            parameters[0].Value = mergedId;
            try
            {
                // Every trade with this MergedId is returned. There is no ORDER BY, so the order
                // is whatever the server yields.
                string sql = @"SELECT TradeId FROM `Trade` WHERE MergedId=@MergedId";
                using (MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Unlike the single-trade lookups, this loops over every returned row.
                    while (rdr.Read())
                    {
                        tradeIdList.Add(MySqlHelperUtil.GetInt(rdr, "TradeId"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. An empty list can therefore mean either no
                // merged trades or a failed query, and a failure partway through returns the ids
                // read before it.
                Logger.Error(ex.ToString());
            }
            return tradeIdList;
        }


        /// <summary>
        /// 更新异常状态
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="tradeNo"></param>
        /// <param name="issueStatus"></param>
        /// <returns></returns>
        public bool UpdateIssueStatus(int shopId, string tradeNo, TradeIssueStatus issueStatus)
        {
            // Parameters are matched by name, so their order in the array need not follow their
            // order in the SQL.
            MySqlParameter[] parameters = {
					                            new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
                                                new MySqlParameter("@ShopId", MySqlDbType.Int32),
                                                new MySqlParameter("@TradeNo", MySqlDbType.String),    
                                          };
            // The enum is stored as its numeric value cast to a byte, matching the Byte parameter
            // type.
            parameters[0].Value = (byte)issueStatus;
            parameters[1].Value = shopId;
            parameters[2].Value = tradeNo;

            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Trade set ");
            strSql.Append("IssueStatus=@IssueStatus");
            // The row is chosen by the pair of shop and trade number, the same key that
            // GetByTradeNo uses.
            strSql.Append(" where ShopId=@ShopId AND TradeNo=@TradeNo");
            try
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // True means the statement ran without error, not that a row changed. The
                // affected-row count from ExecuteNonQuery is discarded, so a ShopId and TradeNo
                // pair that matches nothing also returns true.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // Callers see only false here; the reason for the failure is only in the log.
                return false;
            }
        }


        /// <summary>
        /// 按照TradeNo和ShopId获取交易信息
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public TradeInfo GetByTradeNo(int shopId, string tradeNo)
        {
            // Null is returned when no trade has this trade number in this shop.
            TradeInfo tradeInfo = null;
            // TradeNo is bound as a string parameter and ShopId as a 32-bit integer; both are
            // matched by name in the WHERE clause.
            MySqlParameter[] parameters = {
                                             new MySqlParameter("@TradeNo", MySqlDbType.String, 0),
                                             new MySqlParameter("@ShopId", MySqlDbType.Int32)
                                         };
            parameters[0].Value = tradeNo;
            parameters[1].Value = shopId;
            try
            {
                // A trade number alone does not pick the row: the same TradeNo under another
                // ShopId is a different row, so both values go into the WHERE clause.
                string sql = @"SELECT TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,
SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`,
`BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,`IsSmart`,`BuyerTaxNo`  FROM `Trade` WHERE `TradeNo` = @TradeNo AND `ShopId` = @ShopId";
                using (MySqlDataReader rdr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Only the first matching row is mapped; further rows for the same shop and
                    // trade number would be ignored.
                    if (rdr.Read())
                    {
                        tradeInfo = new TradeInfo();

                        // This field mapping is the same as the one in GetCompleteByTradeId,
                        // including the direct Visible conversion and the helper arguments. Keep
                        // the two blocks in step when TradeInfo changes.
                        tradeInfo.TradeNo = MySqlHelperUtil.GetString(rdr, "TradeNo");
                        tradeInfo.ShopType = MySqlHelperUtil.GetString(rdr, "ShopType");
                        tradeInfo.ShopIdent = MySqlHelperUtil.GetString(rdr, "ShopIdent");
                        tradeInfo.BuyerIdent = MySqlHelperUtil.GetString(rdr, "BuyerIdent");
                        tradeInfo.BuyerName = MySqlHelperUtil.GetString(rdr, "BuyerName");
                        tradeInfo.BuyerRemark = MySqlHelperUtil.GetString(rdr, "BuyerRemark");
                        tradeInfo.ReceiverState = MySqlHelperUtil.GetString(rdr, "ReceiverState");
                        tradeInfo.ReceiverCity = MySqlHelperUtil.GetString(rdr, "ReceiverCity");
                        tradeInfo.ReceiverDistrict = MySqlHelperUtil.GetString(rdr, "ReceiverDistrict");
                        tradeInfo.ReceiverAddress = MySqlHelperUtil.GetString(rdr, "ReceiverAddress");
                        tradeInfo.ReceiverMobile = MySqlHelperUtil.GetString(rdr, "ReceiverMobile");
                        tradeInfo.ReceiverName = MySqlHelperUtil.GetString(rdr, "ReceiverName");
                        tradeInfo.ReceiverPhone = MySqlHelperUtil.GetString(rdr, "ReceiverPhone");
                        tradeInfo.ReceiverZip = MySqlHelperUtil.GetString(rdr, "ReceiverZip");
                        tradeInfo.ComboInfo = MySqlHelperUtil.GetString(rdr, "ComboInfo");
                        tradeInfo.SellerFlag = MySqlHelperUtil.GetInt(rdr, "SellerFlag");
                        tradeInfo.SellerRemark = MySqlHelperUtil.GetString(rdr, "SellerRemark");
                        tradeInfo.TradeRemark = MySqlHelperUtil.GetString(rdr, "TradeRemark");
                        tradeInfo.State = MySqlHelperUtil.GetString(rdr, "State");
                        tradeInfo.StateDesc = MySqlHelperUtil.GetString(rdr, "StateDesc");
                        tradeInfo.StateInt = MySqlHelperUtil.GetInt(rdr, "StateInt");
                        tradeInfo.Type = MySqlHelperUtil.GetString(rdr, "Type");
                        tradeInfo.TypeDesc = MySqlHelperUtil.GetString(rdr, "TypeDesc");
                        tradeInfo.CreateTime = MySqlHelperUtil.GetDateTime(rdr, "CreateTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.LastUpdateTime = MySqlHelperUtil.GetDateTime(rdr, "LastUpdateTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.EndTime = MySqlHelperUtil.GetDateTime(rdr, "EndTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.PayTime = MySqlHelperUtil.GetDateTime(rdr, "PayTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.ConsignTime = MySqlHelperUtil.GetDateTime(rdr, "ConsignTime", ConstInfo.MySqlMaxDate);
                        tradeInfo.InvoiceTitle = MySqlHelperUtil.GetString(rdr, "InvoiceTitle");
                        tradeInfo.InvoiceContent = MySqlHelperUtil.GetString(rdr, "InvoiceContent");
                        tradeInfo.TransportType = MySqlHelperUtil.GetString(rdr, "TransportType");
                        tradeInfo.WuliuId = MySqlHelperUtil.GetString(rdr, "WuliuId");
                        tradeInfo.DiscountFee = MySqlHelperUtil.GetDouble(rdr, "DiscountFee");
                        tradeInfo.PayFeePoint = MySqlHelperUtil.GetDouble(rdr, "PayFeePoint");
                        tradeInfo.PayFeeTicket = MySqlHelperUtil.GetDouble(rdr, "PayFeeTicket");
                        tradeInfo.PayFeeTotal = MySqlHelperUtil.GetDouble(rdr, "PayFeeTotal");
                        tradeInfo.PostFee = MySqlHelperUtil.GetDouble(rdr, "PostFee");
                        tradeInfo.TotalCash = MySqlHelperUtil.GetDouble(rdr, "TotalCash");
                        tradeInfo.SellerRecvRefund = MySqlHelperUtil.GetDouble(rdr, "SellerRecvRefund");
                        tradeInfo.BuyerRecvRefund = MySqlHelperUtil.GetDouble(rdr, "BuyerRecvRefund");
                        tradeInfo.GoodsAmount = MySqlHelperUtil.GetInt(rdr, "GoodsAmount");
                        tradeInfo.PrintNo = MySqlHelperUtil.GetString(rdr, "PrintNo");
                        tradeInfo.DlyBillStatus = MySqlHelperUtil.GetInt(rdr, "DlyBillStatus");
                        tradeInfo.ShipBillStatus = MySqlHelperUtil.GetInt(rdr, "ShipBillStatus");
                        tradeInfo.ShipStatus = MySqlHelperUtil.GetInt(rdr, "ShipStatus");
                        tradeInfo.DlyCorpCode = MySqlHelperUtil.GetString(rdr, "DlyCorpCode");
                        tradeInfo.DlyCorp = MySqlHelperUtil.GetString(rdr, "DlyCorp");
                        tradeInfo.DlyBillNo = MySqlHelperUtil.GetString(rdr, "DlyBillNo");
                        tradeInfo.MailnoPosition = MySqlHelperUtil.GetString(rdr, "MailnoPosition");
                        tradeInfo.PackageCenterCode = MySqlHelperUtil.GetString(rdr, "PackageCenterCode");
                        tradeInfo.PackageCenterName = MySqlHelperUtil.GetString(rdr, "PackageCenterName");
                        tradeInfo.RouteCode = MySqlHelperUtil.GetString(rdr, "RouteCode");
                        tradeInfo.DlyForm = MySqlHelperUtil.GetString(rdr, "DlyForm");
                        tradeInfo.ColorMark = MySqlHelperUtil.GetInt(rdr, "ColorMark");
                        tradeInfo.GoodsTitle = MySqlHelperUtil.GetString(rdr, "GoodsTitle");
                        tradeInfo.OrderTaker = MySqlHelperUtil.GetString(rdr, "OrderTaker");
                        tradeInfo.Visible = Convert.ToBoolean(rdr["Visible"]);

                        tradeInfo.BuyerEmail = MySqlHelperUtil.GetString(rdr, "BuyerEmail");
                        tradeInfo.GoodsMoney = MySqlHelperUtil.GetDouble(rdr, "GoodsMoney");
                        tradeInfo.RefundStatus = MySqlHelperUtil.GetInt(rdr, "RefundStatus");
                        tradeInfo.CodFee = MySqlHelperUtil.GetDouble(rdr, "CodFee");
                        tradeInfo.Memo1 = MySqlHelperUtil.GetString(rdr, "Memo1");
                        tradeInfo.Memo2 = MySqlHelperUtil.GetString(rdr, "Memo2");
                        tradeInfo.CodFee = MySqlHelperUtil.GetDouble(rdr, "CodFee");
                        tradeInfo.Source = MySqlHelperUtil.GetInt16(rdr, "Source");
                        tradeInfo.CodStatus = MySqlHelperUtil.GetString(rdr, "CodStatus");
                        tradeInfo.CodId = MySqlHelperUtil.GetString(rdr, "CodId");
                        tradeInfo.TradeId = MySqlHelperUtil.GetInt(rdr, "TradeId");
                        tradeInfo.RegionId = MySqlHelperUtil.GetInt64(rdr, "RegionId");
                        tradeInfo.ShopId = MySqlHelperUtil.GetInt(rdr, "ShopId");
                        tradeInfo.StepStatus = MySqlHelperUtil.GetByte(rdr, "StepStatus");
                        tradeInfo.AuditStatus = MySqlHelperUtil.GetByte(rdr, "AuditStatus");
                        tradeInfo.MergedId = MySqlHelperUtil.GetInt64(rdr, "MergedId");
                        tradeInfo.IsNewAddr = MySqlHelperUtil.GetBoolean(rdr, "IsNewAddr", false);
                        tradeInfo.IsCarryOver = MySqlHelperUtil.GetBoolean(rdr, "IsCarryOver", false);
                        tradeInfo.DataJson = MySqlHelperUtil.GetString(rdr, "DataJson");
                        tradeInfo.MGJType = MySqlHelperUtil.GetString(rdr, "MGJType");
                        tradeInfo.CodeTitle = MySqlHelperUtil.GetString(rdr, "CodeTitle");
                        tradeInfo.CodeValue = MySqlHelperUtil.GetString(rdr, "CodeValue");
                        tradeInfo.IsSmart = MySqlHelperUtil.GetBoolean(rdr, "IsSmart", false);
                        tradeInfo.BuyerTaxNo = MySqlHelperUtil.GetString(rdr, "BuyerTaxNo");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // As in GetCompleteByTradeId, the full exception text is logged and the exception
                // is rethrown to the caller.
                throw ex;
            }

            return tradeInfo;
        }


        #region ==删除交易==

        /// <param name="tradeId"></param>
        /// <param name="isVirtualDel"> true:虚拟删除，假删除； false：实际删除 </param>
        /// <returns></returns>
        public int Delete(int tradeId, bool isVirtualDel)
        {
            // Returns 1 once the transaction commits and -1 when anything throws. It returns 1
            // even if no row has this TradeId, because affected-row counts are not checked.
            try
            {
                // The write lock covers opening the connection, both statements and the commit.
                // Because the usings are nested, the lock is released only after the transaction
                // and connection have been disposed.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        // Disposing a MySqlTransaction that was never committed rolls it back, so
                        // if either statement throws, neither change is kept.
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            if (isVirtualDel)
                            {
                                // A soft delete only flags the Trade row. Its Order rows stay in
                                // place, so RevertDelete can bring the trade back by clearing the
                                // flag.
                                string sql = "UPDATE `Trade` SET `IsDelete` = 1 WHERE TradeId = @TradeId";
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql, new MySqlParameter("@TradeId", tradeId));
                            }
                            else
                            {
                                // A hard delete removes the Trade row and then the Order rows with
                                // that TradeId in the same transaction, so both changes commit
                                // together or not at all.
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "DELETE from `Trade` where TradeId = @TradeId", new MySqlParameter("@TradeId", tradeId));
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete From `Order` where TradeId = @TradeId", new MySqlParameter("@TradeId", tradeId));
                            }
                            trans.Commit();
                        }
                    }

                    // Reached only after Commit has succeeded.
                    return 1;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged here, not the full text with stack trace
                // that the lookups log.
                Logger.Error(e.Message);
                return -1;
            }
            finally
            {

            }

        }
        #endregion

        #region ==删除交易==

        /// <summary>
        /// Processes the ids in chunks of pageCount, each chunk in its own transaction on one
        /// shared connection. Returns true only when every chunk commits. On failure it returns
        /// false, but chunks committed before the failure stay applied.
        /// </summary>
        public bool Delete(int[] tradeIds, bool isVirtualDel)
        {
            // Chunk size: up to 500 ids share one transaction.
            int pageCount = 500;
            // The lock is taken outside the try block, so a failure to get it reaches the caller
            // as an exception rather than as false.
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        // trans stays null until the loop begins the first transaction at i = 0.
                        MySqlTransaction trans = null;
                        conn.Open();
                        for (int i = 0; i < tradeIds.Length; i++)
                        {
                            // Worked example with 1200 ids: at i = 500 the transaction for ids 0
                            // to 499 is committed, at i = 1000 the one for 500 to 999, and the
                            // Commit after the loop covers 1000 to 1199.
                            if (i > 0 && i % pageCount == 0)
                            {
                                trans.Commit();
                            }
                            // This check runs after the commit above, so a new transaction begins
                            // at i = 0 and straight after each commit. Every id therefore runs
                            // inside exactly one transaction.
                            if (i % pageCount == 0)
                            {
                                trans = conn.BeginTransaction();
                            }
                            // isVirtualDel is the same for every id, so the whole array is either
                            // soft-deleted or hard-deleted.
                            if (isVirtualDel)
                            {
                                string sql = "UPDATE `Trade` SET `IsDelete` = 1 WHERE TradeId = @TradeId";
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql, new MySqlParameter("@TradeId", tradeIds[i]));
                            }
                            else
                            {
                                // As in the single-id Delete, each hard-deleted trade loses its
                                // Trade row and its Order rows within the same chunk transaction.
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "DELETE from `Trade` where TradeId = @TradeId", new MySqlParameter("@TradeId", tradeIds[i]));
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete From `Order` where TradeId = @TradeId", new MySqlParameter("@TradeId", tradeIds[i]));
                            }
                        }
                        // Commits the last chunk, which may be partial. With an empty array no
                        // transaction was begun, trans is still null and this call throws, which
                        // the catch below turns into false.
                        trans.Commit();
                    }
                    // True is returned even if some ids matched no row, since affected-row counts
                    // are not checked.
                    return true;

                }
                catch (Exception e)
                {
                    // Chunks committed before the failure are not undone, and the caller cannot
                    // tell how many ids were processed. A null tradeIds array also lands here,
                    // because tradeIds.Length throws inside the try.
                    Logger.Error(e.Message);
                    return false;
                }
                finally
                {

                }
            }

        }


        /// <summary>
        /// Clears IsDelete for each id, using the same 500-per-transaction chunking as the batch
        /// Delete. It can only restore soft-deleted trades, because a hard delete leaves no Trade
        /// or Order rows to update.
        /// </summary>
        public bool RevertDelete(int[] tradeIds)
        {
            // Same chunk size as the batch Delete: up to 500 ids per transaction.
            int pageCount = 500;
            // As in the batch Delete, the lock is taken outside the try, so a failure to get it
            // propagates instead of returning false.
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        MySqlTransaction trans = null;
                        conn.Open();
                        for (int i = 0; i < tradeIds.Length; i++)
                        {
                            // Commits the previous chunk at each multiple of 500 before the next
                            // transaction starts.
                            if (i > 0 && i % pageCount == 0)
                            {
                                trans.Commit();
                            }
                            if (i % pageCount == 0)
                            {
                                trans = conn.BeginTransaction();
                            }
                            // An id with no row, or with a row whose flag is already 0, updates
                            // nothing and raises no error.
                            string sql = "UPDATE `Trade` SET `IsDelete` = 0 WHERE TradeId = @TradeId";
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql, new MySqlParameter("@TradeId", tradeIds[i]));
                        }
                        // As in the batch Delete, an empty array leaves trans null, so this call
                        // throws and the method returns false.
                        trans.Commit();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // Chunks committed before the failure stay restored, while the chunk in
                    // progress is not committed.
                    Logger.Error(e.Message);
                    return false;
                }
            }

        }

        #endregion


    }
}
