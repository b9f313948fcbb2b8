/*
 * Persists and reads print, waybill, merge and issue data for third-party-logistics trade rows
 * keyed by TradeNo, all through MySqlHelperUtil with parameterised SQL. The update methods either
 * open their own connection on DbAccess.BelrariaConnString or run on a caller's MySqlTransaction.
 * The non-transactional writes log failures and return false. The transactional writes and the
 * single-trade readers log and rethrow. The merge pair connects through the MergedId column:
 * UpdateTradeMergedId stamps a shared id on each trade inside a transaction, and
 * GetTradeIdsByMergedId later reads back every TradeNo carrying that id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Trade 表对应的 DAL 类
    /// </summary>
    public partial class ThreePlTrade
    {
        /// <summary>
        /// 将订单修改为打印状态，
        /// </summary>
        public bool UpdatePrintNoV2(ThreePlTradeInfo model)
        {
            // Builds one UPDATE that writes thirteen columns for the row matching TradeNo: the
            // seven print and waybill columns also written by UpdatePrintNo, plus bill status,
            // carrier code and name, code value and title, and the IsSmart flag.
            var strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("DlyCorpCode=@DlyCorpCode,");
            strSql.Append("DlyCorp=@DlyCorp,");
            strSql.Append("CodeValue=@CodeValue,");
            strSql.Append("CodeTitle=@CodeTitle,");
            strSql.Append("IsSmart=@IsSmart");
            strSql.Append(" where TradeNo=@TradeNo ");

            // The array order must match the assignment sequence below, because values are
            // assigned by a running index rather than by parameter name; a parameter inserted in
            // one list but not at the same position in the other shifts every later value onto the
            // wrong column.
            var parameters = new[]
            {
                new MySqlParameter("@PrintNo", MySqlDbType.String, 255),
                new MySqlParameter("@DlyBillNo", MySqlDbType.String, 50),
                new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50),
                new MySqlParameter("@RouteCode", MySqlDbType.String, 50),
                new MySqlParameter("@DlyForm", MySqlDbType.String, 50),
                new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
                new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
                new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
                new MySqlParameter("@CodeValue", MySqlDbType.String,100),
                new MySqlParameter("@CodeTitle", MySqlDbType.String,100),
                new MySqlParameter("@IsSmart", MySqlDbType.Bit),
                new MySqlParameter("@TradeNo", MySqlDbType.Int64)
            };
            // The index advances once per assignment, so the fourteenth assignment, index 13,
            // lands on @TradeNo, the WHERE key.
            int i = 0;
            // Null text fields are replaced with an empty string, so these columns receive ''
            // rather than NULL.
            parameters[i++].Value = model.PrintNo ?? "";
            parameters[i++].Value = model.DlyBillNo ?? "";
            parameters[i++].Value = model.MailnoPosition ?? "";
            parameters[i++].Value = model.PackageCenterCode ?? "";
            parameters[i++].Value = model.PackageCenterName ?? "";
            parameters[i++].Value = model.RouteCode ?? "";
            parameters[i++].Value = model.DlyForm ?? "";
            // DlyBillStatus, DlyCorpCode, DlyCorp and IsSmart are assigned as they are, with no
            // empty-string fallback like the neighbouring string fields.
            parameters[i++].Value = model.DlyBillStatus;
            parameters[i++].Value = model.DlyCorpCode;
            parameters[i++].Value = model.DlyCorp;
            parameters[i++].Value = model.CodeValue??"";
            parameters[i++].Value = model.CodeTitle??"";
            parameters[i++].Value = model.IsSmart;
            parameters[i++].Value = model.TradeNo;

            try
            {
                // Runs on a fresh connection outside any transaction, so this write commits on its
                // own and is not grouped with other updates.
                var rowsAffected = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // True only when at least one row matched the TradeNo; an unknown TradeNo yields
                // false, the same result as a database error.
                return rowsAffected > 0;
            }
            catch (Exception ex)
            {
                // The exception is not propagated, so callers can only see false and must look in
                // the log for the cause.
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 将订单修改为打印状态，
        /// </summary>
        public bool UpdatePrintNo(ThreePlTradeInfo model)
        {
            // The same UPDATE shape as UpdatePrintNoV2, limited to the seven print and waybill
            // columns; bill status, carrier, code and IsSmart columns keep their stored values.
            var strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm");
            strSql.Append(" where TradeNo=@TradeNo ");

            var parameters = new[]
            {
                new MySqlParameter("@PrintNo", MySqlDbType.String, 255),
                new MySqlParameter("@DlyBillNo", MySqlDbType.String, 50),
                new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50),
                new MySqlParameter("@RouteCode", MySqlDbType.String, 50),
                new MySqlParameter("@DlyForm", MySqlDbType.String, 50),
                new MySqlParameter("@TradeNo", MySqlDbType.Int64)
            };
            // As in UpdatePrintNoV2, positions must line up: seven string values by index, then
            // TradeNo at index 7.
            int i = 0;
            parameters[i++].Value = model.PrintNo ?? "";
            parameters[i++].Value = model.DlyBillNo ?? "";
            parameters[i++].Value = model.MailnoPosition ?? "";
            parameters[i++].Value = model.PackageCenterCode ?? "";
            parameters[i++].Value = model.PackageCenterName ?? "";
            parameters[i++].Value = model.RouteCode ?? "";
            parameters[i++].Value = model.DlyForm ?? "";
            parameters[i++].Value = model.TradeNo;

            try
            {
                // Executes on its own connection; the result is reduced to whether any row was
                // affected.
                var rowsAffected = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                return rowsAffected > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 将订单修改为打印状态，
        /// </summary>
        public void UpdatePrintNo(ThreePlTradeInfo model, MySqlTransaction trans)
        {
            // Transactional variant that writes the same seven columns as the bool-returning
            // UpdatePrintNo, but on the caller's transaction, so nothing is visible to other
            // sessions until that transaction commits.
            var strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm");
            // MySQL column names are case-insensitive, so the lowercase tradeNo here matches the
            // TradeNo column used elsewhere.
            strSql.Append(" where tradeNo=@TradeNo ");

            var parameters = new[]
            {
                new MySqlParameter("@PrintNo", MySqlDbType.String, 255),
                new MySqlParameter("@DlyBillNo", MySqlDbType.String, 50),
                new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50),
                new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50),
                new MySqlParameter("@RouteCode", MySqlDbType.String, 50),
                new MySqlParameter("@DlyForm", MySqlDbType.String, 50),
                new MySqlParameter("@TradeNo", MySqlDbType.Int64)
            };
            int i = 0;
            // Null strings become empty strings here too, so both UpdatePrintNo overloads write
            // identical values for the same model.
            parameters[i++].Value = model.PrintNo??"";
            parameters[i++].Value = model.DlyBillNo??"";
            parameters[i++].Value = model.MailnoPosition??"";
            parameters[i++].Value = model.PackageCenterCode??"";
            parameters[i++].Value = model.PackageCenterName??"";
            parameters[i++].Value = model.RouteCode??"";
            parameters[i++].Value = model.DlyForm??"";
            parameters[i++].Value = model.TradeNo;

            try
            {
                // This overload returns nothing, and the catch below logs errors and rethrows them,
                // so the caller holding the transaction sees the failure.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// 合并订单
        /// </summary>
        public void UpdateTradeMergedId(ThreePlTradeInfo model, MySqlTransaction trans)
        {
            // Writes only MergedId; each trade placed in a merge group gets the same id, and
            // GetTradeIdsByMergedId uses that id to collect the group.
            const string strSql = "update ThreePlTrade set MergedId=@MergedId where TradeNo=@TradeNo";
            var parameters = new[]
            {
                new MySqlParameter("@MergedId", MySqlDbType.Int64),
                new MySqlParameter("@TradeNo", MySqlDbType.Int64)
            };
            // Values are bound by position: index 0 is the new MergedId and index 1 is the TradeNo
            // key.
            parameters[0].Value = model.MergedId;
            parameters[1].Value = model.TradeNo;
            try
            {
                // Runs on the caller's transaction; no row-count check is done, so a TradeNo that
                // matches no row passes silently.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // This overload rethrows, like the transactional UpdatePrintNo, so the error
                // reaches the caller that holds the transaction.
                throw ex;
            }
        }

        /// <summary>
        /// 获取某个订单的用于过审核的有限属性
        /// </summary>
        public ThreePlTradeInfo GetPartialByTradeId(long tradeId)
        {
            // Stays null when no row matches, so callers must check for null before using the
            // result.
            ThreePlTradeInfo model = null;
            // 创建一个参数数组，其中包含当前订单ID
            var parameters = new[]
            {
                new MySqlParameter("@TradeNo", MySqlDbType.Int64),
            };
            // The id is bound as Int64, matching the TradeNo parameter type used by the update
            // methods.
            parameters[0].Value = tradeId;
            // 准备SQL语句
            const string sql = "SELECT TradeNo,BuyerRemark,SellerRemark,StateInt,ShopId,IsNewAddr FROM `ThreePlTrade` WHERE `TradeNo` = @TradeNo";

            try
            {
                // 使用当前订单属性设置当前订单类实例属性
                using (var dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Only the first row is read; any further rows for the same TradeNo are
                    // ignored.
                    if (dr.Read())
                    {
                        model = new ThreePlTradeInfo();
                        model.TradeNo = (int)tradeId;
                        // The value read from the TradeNo column is what the returned model holds.
                        model.TradeNo = MySqlHelperUtil.GetInt64(dr, "TradeNo");
                        model.BuyerRemark = MySqlHelperUtil.GetString(dr, "BuyerRemark");
                        model.SellerRemark = MySqlHelperUtil.GetString(dr, "SellerRemark");
                        model.StateInt = MySqlHelperUtil.GetInt(dr, "StateInt");
                        model.ShopId = MySqlHelperUtil.GetInt(dr, "ShopId");
                        // IsNewAddr is read with false passed as the helper's default argument;
                        // the other five fields use helpers without a default.
                        model.IsNewAddr = MySqlHelperUtil.GetBoolean(dr, "IsNewAddr", false);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // 记录异常
                Logger.Error(ex.ToString());
                // 重新抛出异常
                throw ex;
            }
            // 返回订单类的实例
            return model;
        }

        /// <summary>
        /// 用于打印的订单
        /// </summary>
        public ThreePlTradeInfo GetCompleteByTradeId(long tradeId)
        {
            // Returns the full row used for printing, or null when no row matches; unlike the
            // other methods here, the SELECT reads from the `Trade` table.
            ThreePlTradeInfo model = null;
            // 创建一个参数数组，其中包含当前订单ID
            var parameters = new[]
            {
                new MySqlParameter("@TradeNo", MySqlDbType.Int64),
            };
            // The single Int64 parameter is the only input; every column comes back from one
            // statement.
            parameters[0].Value = tradeId;
            // 准备SQL语句
            const string sql = "SELECT TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,BuyerTaxNo FROM `Trade` WHERE `TradeNo` = @TradeNo";

            // Any read or conversion error is logged and rethrown, so callers never receive a
            // partly filled model from a failed read.
            try
            {
                // 使用当前订单属性设置当前订单类实例属性
                using (var dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // At most one row is mapped; model is created only when Read succeeds.
                    if (dr.Read())
                    {
                        model = new ThreePlTradeInfo();
                        model.TradeNo = MySqlHelperUtil.GetInt64(dr, "TradeNo");
                        model.ShopType = MySqlHelperUtil.GetString(dr, "ShopType");
                        model.ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent");
                        model.BuyerIdent = MySqlHelperUtil.GetString(dr, "BuyerIdent");
                        model.BuyerName = MySqlHelperUtil.GetString(dr, "BuyerName");
                        model.BuyerRemark = MySqlHelperUtil.GetString(dr, "BuyerRemark");
                        model.ReceiverState = MySqlHelperUtil.GetString(dr, "ReceiverState");
                        model.ReceiverCity = MySqlHelperUtil.GetString(dr, "ReceiverCity");
                        model.ReceiverDistrict = MySqlHelperUtil.GetString(dr, "ReceiverDistrict");
                        model.ReceiverAddress = MySqlHelperUtil.GetString(dr, "ReceiverAddress");
                        model.ReceiverMobile = MySqlHelperUtil.GetString(dr, "ReceiverMobile");
                        model.ReceiverName = MySqlHelperUtil.GetString(dr, "ReceiverName");
                        model.ReceiverPhone = MySqlHelperUtil.GetString(dr, "ReceiverPhone");
                        model.ReceiverZip = MySqlHelperUtil.GetString(dr, "ReceiverZip");
                        model.ComboInfo = MySqlHelperUtil.GetString(dr, "ComboInfo");
                        model.SellerFlag = MySqlHelperUtil.GetInt(dr, "SellerFlag");
                        model.SellerRemark = MySqlHelperUtil.GetString(dr, "SellerRemark");
                        model.TradeRemark = MySqlHelperUtil.GetString(dr, "TradeRemark");
                        model.State = MySqlHelperUtil.GetString(dr, "State");
                        model.StateDesc = MySqlHelperUtil.GetString(dr, "StateDesc");
                        model.StateInt = MySqlHelperUtil.GetInt(dr, "StateInt");
                        model.Type = MySqlHelperUtil.GetString(dr, "Type");
                        model.TypeDesc = MySqlHelperUtil.GetString(dr, "TypeDesc");
                        // Every date column is read with ConstInfo.MySqlMaxDate passed as the
                        // helper's default argument.
                        model.CreateTime = MySqlHelperUtil.GetDateTime(dr, "CreateTime", ConstInfo.MySqlMaxDate);
                        model.LastUpdateTime = MySqlHelperUtil.GetDateTime(dr, "LastUpdateTime", ConstInfo.MySqlMaxDate);
                        model.EndTime = MySqlHelperUtil.GetDateTime(dr, "EndTime", ConstInfo.MySqlMaxDate);
                        model.PayTime = MySqlHelperUtil.GetDateTime(dr, "PayTime", ConstInfo.MySqlMaxDate);
                        model.ConsignTime = MySqlHelperUtil.GetDateTime(dr, "ConsignTime", ConstInfo.MySqlMaxDate);
                        model.InvoiceTitle = MySqlHelperUtil.GetString(dr, "InvoiceTitle");
                        model.InvoiceContent = MySqlHelperUtil.GetString(dr, "InvoiceContent");
                        model.TransportType = MySqlHelperUtil.GetString(dr, "TransportType");
                        model.WuliuId = MySqlHelperUtil.GetString(dr, "WuliuId");
                        // Money and fee columns are mapped to double through GetDouble.
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.PayFeePoint = MySqlHelperUtil.GetDouble(dr, "PayFeePoint");
                        model.PayFeeTicket = MySqlHelperUtil.GetDouble(dr, "PayFeeTicket");
                        model.PayFeeTotal = MySqlHelperUtil.GetDouble(dr, "PayFeeTotal");
                        model.PostFee = MySqlHelperUtil.GetDouble(dr, "PostFee");
                        model.TotalCash = MySqlHelperUtil.GetDouble(dr, "TotalCash");
                        model.SellerRecvRefund = MySqlHelperUtil.GetDouble(dr, "SellerRecvRefund");
                        model.BuyerRecvRefund = MySqlHelperUtil.GetDouble(dr, "BuyerRecvRefund");
                        model.GoodsAmount = MySqlHelperUtil.GetInt(dr, "GoodsAmount");
                        model.PrintNo = MySqlHelperUtil.GetString(dr, "PrintNo");
                        model.DlyBillStatus = MySqlHelperUtil.GetInt(dr, "DlyBillStatus");
                        model.ShipBillStatus = MySqlHelperUtil.GetInt(dr, "ShipBillStatus");
                        model.ShipStatus = MySqlHelperUtil.GetInt(dr, "ShipStatus");
                        model.DlyCorpCode = MySqlHelperUtil.GetString(dr, "DlyCorpCode");
                        model.DlyCorp = MySqlHelperUtil.GetString(dr, "DlyCorp");
                        model.DlyBillNo = MySqlHelperUtil.GetString(dr, "DlyBillNo");
                        model.MailnoPosition = MySqlHelperUtil.GetString(dr, "MailnoPosition");
                        model.PackageCenterCode = MySqlHelperUtil.GetString(dr, "PackageCenterCode");
                        model.PackageCenterName = MySqlHelperUtil.GetString(dr, "PackageCenterName");
                        model.RouteCode = MySqlHelperUtil.GetString(dr, "RouteCode");
                        model.DlyForm = MySqlHelperUtil.GetString(dr, "DlyForm");
                        model.ColorMark = MySqlHelperUtil.GetInt(dr, "ColorMark");
                        model.GoodsTitle = MySqlHelperUtil.GetString(dr, "GoodsTitle");
                        model.OrderTaker = MySqlHelperUtil.GetString(dr, "OrderTaker");
                        // Visible bypasses the helpers: Convert.ToBoolean on a DBNull value throws
                        // InvalidCastException, which the catch below logs and rethrows.
                        model.Visible = Convert.ToBoolean(dr["Visible"]);
                        model.BuyerEmail = MySqlHelperUtil.GetString(dr, "BuyerEmail");
                        model.GoodsMoney = MySqlHelperUtil.GetDouble(dr, "GoodsMoney");
                        model.RefundStatus = MySqlHelperUtil.GetInt(dr, "RefundStatus");
                        model.CodFee = MySqlHelperUtil.GetDouble(dr, "CodFee");
                        model.Memo1 = MySqlHelperUtil.GetString(dr, "Memo1");
                        model.Memo2 = MySqlHelperUtil.GetString(dr, "Memo2");
                        model.CodFee = MySqlHelperUtil.GetDouble(dr, "CodFee");
                        // Source is read as a 16-bit integer, while StepStatus and AuditStatus
                        // below are read as bytes.
                        model.Source = MySqlHelperUtil.GetInt16(dr, "Source");
                        model.CodStatus = MySqlHelperUtil.GetString(dr, "CodStatus");
                        model.CodId = MySqlHelperUtil.GetString(dr, "CodId");
                        model.TradeNo = MySqlHelperUtil.GetInt64(dr, "TradeNo");
                        model.RegionId = MySqlHelperUtil.GetInt64(dr, "RegionId");
                        model.ShopId = MySqlHelperUtil.GetInt(dr, "ShopId");
                        model.StepStatus = MySqlHelperUtil.GetByte(dr, "StepStatus");
                        model.AuditStatus = MySqlHelperUtil.GetByte(dr, "AuditStatus");
                        // MergedId is the same value that UpdateTradeMergedId writes and
                        // GetTradeIdsByMergedId filters on.
                        model.MergedId = MySqlHelperUtil.GetInt64(dr, "MergedId");
                        model.IsNewAddr = MySqlHelperUtil.GetBoolean(dr, "IsNewAddr", false);
                        model.IsCarryOver = MySqlHelperUtil.GetBoolean(dr, "IsCarryOver", false);
                        model.DataJson = MySqlHelperUtil.GetString(dr, "DataJson");
                        model.MGJType = MySqlHelperUtil.GetString(dr, "MGJType");
                        model.CodeTitle = MySqlHelperUtil.GetString(dr, "CodeTitle");
                        model.CodeValue = MySqlHelperUtil.GetString(dr, "CodeValue");
                        // IsSmart is read with false as the default argument; it is the flag
                        // written by UpdatePrintNoV2.
                        model.IsSmart = MySqlHelperUtil.GetBoolean(dr, "IsSmart",false);
                        model.BuyerTaxNo = MySqlHelperUtil.GetString(dr, "BuyerTaxNo");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                //记录异常
                Logger.Error(ex.ToString());
                //重新抛出异常
                throw ex;
            }

            //返回订单类的实例
            return model;
        }

        /// <summary>
        /// Collects the TradeNo of every ThreePlTrade row in one merge group, in the order the
        /// reader returns them.
        /// </summary>
        public List<long> GetTradeIdsByMergedId(long mergedId)
        {
            // Created before the query, so the method returns an empty list, never null, when
            // nothing matches.
            var tradeIds = new List<long>();
            var parameters = new[]
            {
                new MySqlParameter("@MergedId", MySqlDbType.Int64)
            };
            parameters[0].Value = mergedId;

            // Filters on MergedId alone, with no shop condition.
            var sql = "SELECT TradeNo FROM `ThreePlTrade` WHERE MergedId=@MergedId";
            try
            {
                using (var reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // One id is added per returned row; for example, three trades stamped with
                    // MergedId 500 yield a three-element list.
                    while (reader.Read())
                    {
                        // TradeNo is read as Int64, as the update methods bind it.
                        tradeIds.Add(MySqlHelperUtil.GetInt64(reader, "TradeNo"));
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // The error is swallowed and the list is still returned; if reading fails partway,
                // it holds the ids added before the failure, so a short list does not prove a
                // small group.
                Logger.Error(ex.ToString());
            }

            return tradeIds;
        }

        /// <summary>
        /// Sets IssueStatus for one trade identified by the pair of ShopId and TradeNo; here
        /// TradeNo arrives as a string.
        /// </summary>
        public bool UpdateIssueStatus(int shopId, string tradeNo, TradeIssueStatus issueStatus)
        {
            // TradeNo is bound as a String parameter, unlike the Int64 binding in the other
            // methods in this class.
            var parameters = new[]
            {
                new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
                new MySqlParameter("@ShopId", MySqlDbType.Int32),
                new MySqlParameter("@TradeNo", MySqlDbType.String),
            };
            // The enum's numeric value is cast to byte to match the Byte parameter type.
            parameters[0].Value = (byte)issueStatus;
            parameters[1].Value = shopId;
            parameters[2].Value = tradeNo;

            var strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            strSql.Append("IssueStatus=@IssueStatus");
            strSql.Append(" where ShopId=@ShopId AND TradeNo=@TradeNo");

            try
            {
                // The affected-row count is discarded.
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // True whenever the statement runs without an exception, even if no row matched
                // the shop and trade pair, so unlike UpdatePrintNo this result does not confirm a
                // row changed.
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported only as false, like the bool-returning
                // UpdatePrintNo overloads.
                Logger.Error(ex.ToString());
                return false;
            }

        }
    }
}
