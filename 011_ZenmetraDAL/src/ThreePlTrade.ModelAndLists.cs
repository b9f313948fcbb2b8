/*
 * Reads trade records from a MySQL database and hands them back either as ThreePlTradeInfo models
 * or as raw DataSets. GetModel fetches one row of threepltrade by key through a bound parameter
 * and copies each column into a model, while GetList, GetTradeNoList and GetTradeList take a
 * caller-written SQL condition and append it after "where" as plain text. The overload of GetList
 * reads the Trade and Order tables over one connection and can count SMS sends per trade. The
 * methods share no state beyond DbAccess.BelrariaConnString and the logger, so they can be called
 * in any order. The catching methods log only the exception message and return an empty or partial
 * result.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;
using MySql.Data.MySqlClient;
namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:ThreePlTrade
    /// </summary>
    public partial class ThreePlTrade
    {
        #region BasicMethod

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.ThreePlTradeInfo GetModel(long TradeNo)
        {
            // Builds a fixed column list rather than "select *", so each column read below is sure
            // to be present in the result; adding a property means extending both this list and
            // the mapping code.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select TradeNo, ReceiverDistrict, ReceiverAddress, ReceiverMobile, ReceiverName, ReceiverPhone, ReceiverZip, ComboInfo, SellerFlag, SellerRemark, TradeRemark, ShopId, StateInt, State, StateDesc, Type, TypeDesc, CreateTime, LastUpdateTime, EndTime, PayTime, ConsignTime, ShopIdent, InvoiceTitle, InvoiceContent, TransportType, WuliuId, DiscountFee, PayFeePoint, PayFeeTicket, PayFeeTotal, PostFee, TotalCash, BuyerIdent, SellerRecvRefund, BuyerRecvRefund, GoodsAmount, GoodsMoney, PrintNo, DlyBillStatus, ShipBillStatus, ShipStatus, DlyCorpCode, DlyCorp, BuyerName, DlyBillNo, DlyForm, ColorMark, GoodsTitle, OrderTaker, Visible, RefundStatus, CodFee, CodStatus, Memo1, BuyerRemark, Memo2, Source, CodId, RegionId, IsDelete, StepStatus, AuditStatus, IssueStatus, IsNewAddr, MailnoPosition, BuyerEmail, PackageCenterCode, PackageCenterName, RouteCode, DataJson, CodeValue, CodeTitle, BuyerTaxNo, CutoffMinutes, ThreePlTiming, CollectTime, ReceiverState, EsDate, DeliveryCps, DeliveryTime, SignTime, ErpHold, TmallDelivery, EsTime, CnService, SendTime, ReceiverCity  ");
            strSql.Append("  from threepltrade ");
            strSql.Append(" where TradeNo=@TradeNo ");
            // The key is bound as a MySqlParameter rather than spliced into the text, so TradeNo
            // never needs escaping; the 20 is the size given to the Int64 parameter.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20)			};
            parameters[0].Value = TradeNo;

            Zenmetra.Models.ThreePlTradeInfo model = null;
            // Only Tables[0] and only its first row are read, so if several rows shared a TradeNo
            // the rest would be ignored.
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // No matching row gives a null return, not an empty model, so callers must check for
            // null before using the result.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model = new Zenmetra.Models.ThreePlTradeInfo();
                // DBNull.ToString() returns an empty string, so this check is how a NULL column is
                // detected; a NULL leaves the property at the model's own default instead of
                // reaching long.Parse, which would throw on "".
                if (ds.Tables[0].Rows[0]["TradeNo"].ToString() != "")
                {
                    model.TradeNo = long.Parse(ds.Tables[0].Rows[0]["TradeNo"].ToString());
                }
                // Text columns are copied without a check, so a NULL here becomes "" on the model,
                // never null.
                model.ReceiverDistrict = ds.Tables[0].Rows[0]["ReceiverDistrict"].ToString();
                model.ReceiverAddress = ds.Tables[0].Rows[0]["ReceiverAddress"].ToString();
                model.ReceiverMobile = ds.Tables[0].Rows[0]["ReceiverMobile"].ToString();
                model.ReceiverName = ds.Tables[0].Rows[0]["ReceiverName"].ToString();
                model.ReceiverPhone = ds.Tables[0].Rows[0]["ReceiverPhone"].ToString();
                model.ReceiverZip = ds.Tables[0].Rows[0]["ReceiverZip"].ToString();
                model.ComboInfo = ds.Tables[0].Rows[0]["ComboInfo"].ToString();
                // For a non-empty value int.Parse must succeed; text outside the Int32 range
                // raises OverflowException and is not caught here, so it reaches the caller.
                if (ds.Tables[0].Rows[0]["SellerFlag"].ToString() != "")
                {
                    model.SellerFlag = int.Parse(ds.Tables[0].Rows[0]["SellerFlag"].ToString());
                }
                model.SellerRemark = ds.Tables[0].Rows[0]["SellerRemark"].ToString();
                model.TradeRemark = ds.Tables[0].Rows[0]["TradeRemark"].ToString();
                if (ds.Tables[0].Rows[0]["ShopId"].ToString() != "")
                {
                    model.ShopId = int.Parse(ds.Tables[0].Rows[0]["ShopId"].ToString());
                }
                if (ds.Tables[0].Rows[0]["StateInt"].ToString() != "")
                {
                    model.StateInt = int.Parse(ds.Tables[0].Rows[0]["StateInt"].ToString());
                }
                model.State = ds.Tables[0].Rows[0]["State"].ToString();
                model.StateDesc = ds.Tables[0].Rows[0]["StateDesc"].ToString();
                model.Type = ds.Tables[0].Rows[0]["Type"].ToString();
                model.TypeDesc = ds.Tables[0].Rows[0]["TypeDesc"].ToString();
                // Each date goes through ToString and back through DateTime.Parse, both using the
                // thread's current culture; a NULL date leaves the property at its default rather
                // than setting any sentinel value.
                if (ds.Tables[0].Rows[0]["CreateTime"].ToString() != "")
                {
                    model.CreateTime = DateTime.Parse(ds.Tables[0].Rows[0]["CreateTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["LastUpdateTime"].ToString() != "")
                {
                    model.LastUpdateTime = DateTime.Parse(ds.Tables[0].Rows[0]["LastUpdateTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["EndTime"].ToString() != "")
                {
                    model.EndTime = DateTime.Parse(ds.Tables[0].Rows[0]["EndTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PayTime"].ToString() != "")
                {
                    model.PayTime = DateTime.Parse(ds.Tables[0].Rows[0]["PayTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ConsignTime"].ToString() != "")
                {
                    model.ConsignTime = DateTime.Parse(ds.Tables[0].Rows[0]["ConsignTime"].ToString());
                }
                model.ShopIdent = ds.Tables[0].Rows[0]["ShopIdent"].ToString();
                model.InvoiceTitle = ds.Tables[0].Rows[0]["InvoiceTitle"].ToString();
                model.InvoiceContent = ds.Tables[0].Rows[0]["InvoiceContent"].ToString();
                model.TransportType = ds.Tables[0].Rows[0]["TransportType"].ToString();
                model.WuliuId = ds.Tables[0].Rows[0]["WuliuId"].ToString();
                // Money columns are parsed as double with the current culture, so the decimal
                // separator produced by ToString must be one double.Parse accepts in that same
                // culture.
                if (ds.Tables[0].Rows[0]["DiscountFee"].ToString() != "")
                {
                    model.DiscountFee = double.Parse(ds.Tables[0].Rows[0]["DiscountFee"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PayFeePoint"].ToString() != "")
                {
                    model.PayFeePoint = double.Parse(ds.Tables[0].Rows[0]["PayFeePoint"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PayFeeTicket"].ToString() != "")
                {
                    model.PayFeeTicket = double.Parse(ds.Tables[0].Rows[0]["PayFeeTicket"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PayFeeTotal"].ToString() != "")
                {
                    model.PayFeeTotal = double.Parse(ds.Tables[0].Rows[0]["PayFeeTotal"].ToString());
                }
                if (ds.Tables[0].Rows[0]["PostFee"].ToString() != "")
                {
                    model.PostFee = double.Parse(ds.Tables[0].Rows[0]["PostFee"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TotalCash"].ToString() != "")
                {
                    model.TotalCash = double.Parse(ds.Tables[0].Rows[0]["TotalCash"].ToString());
                }
                model.BuyerIdent = ds.Tables[0].Rows[0]["BuyerIdent"].ToString();
                if (ds.Tables[0].Rows[0]["SellerRecvRefund"].ToString() != "")
                {
                    model.SellerRecvRefund = double.Parse(ds.Tables[0].Rows[0]["SellerRecvRefund"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BuyerRecvRefund"].ToString() != "")
                {
                    model.BuyerRecvRefund = double.Parse(ds.Tables[0].Rows[0]["BuyerRecvRefund"].ToString());
                }
                if (ds.Tables[0].Rows[0]["GoodsAmount"].ToString() != "")
                {
                    model.GoodsAmount = int.Parse(ds.Tables[0].Rows[0]["GoodsAmount"].ToString());
                }
                if (ds.Tables[0].Rows[0]["GoodsMoney"].ToString() != "")
                {
                    model.GoodsMoney = double.Parse(ds.Tables[0].Rows[0]["GoodsMoney"].ToString());
                }
                model.PrintNo = ds.Tables[0].Rows[0]["PrintNo"].ToString();
                if (ds.Tables[0].Rows[0]["DlyBillStatus"].ToString() != "")
                {
                    model.DlyBillStatus = int.Parse(ds.Tables[0].Rows[0]["DlyBillStatus"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ShipBillStatus"].ToString() != "")
                {
                    model.ShipBillStatus = int.Parse(ds.Tables[0].Rows[0]["ShipBillStatus"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ShipStatus"].ToString() != "")
                {
                    model.ShipStatus = int.Parse(ds.Tables[0].Rows[0]["ShipStatus"].ToString());
                }
                model.DlyCorpCode = ds.Tables[0].Rows[0]["DlyCorpCode"].ToString();
                model.DlyCorp = ds.Tables[0].Rows[0]["DlyCorp"].ToString();
                model.BuyerName = ds.Tables[0].Rows[0]["BuyerName"].ToString();
                model.DlyBillNo = ds.Tables[0].Rows[0]["DlyBillNo"].ToString();
                model.DlyForm = ds.Tables[0].Rows[0]["DlyForm"].ToString();
                if (ds.Tables[0].Rows[0]["ColorMark"].ToString() != "")
                {
                    model.ColorMark = int.Parse(ds.Tables[0].Rows[0]["ColorMark"].ToString());
                }
                model.GoodsTitle = ds.Tables[0].Rows[0]["GoodsTitle"].ToString();
                model.OrderTaker = ds.Tables[0].Rows[0]["OrderTaker"].ToString();
                // Flags accept either "1" or "true" in any case as true; for example "True" gives
                // true, while "0", "False" or "2" all give false, and NULL leaves the property
                // untouched.
                if (ds.Tables[0].Rows[0]["Visible"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["Visible"].ToString() == "1") || (ds.Tables[0].Rows[0]["Visible"].ToString().ToLower() == "true"))
                    {
                        model.Visible = true;
                    }
                    else
                    {
                        model.Visible = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["RefundStatus"].ToString() != "")
                {
                    model.RefundStatus = int.Parse(ds.Tables[0].Rows[0]["RefundStatus"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CodFee"].ToString() != "")
                {
                    model.CodFee = double.Parse(ds.Tables[0].Rows[0]["CodFee"].ToString());
                }
                model.CodStatus = ds.Tables[0].Rows[0]["CodStatus"].ToString();
                model.Memo1 = ds.Tables[0].Rows[0]["Memo1"].ToString();
                model.BuyerRemark = ds.Tables[0].Rows[0]["BuyerRemark"].ToString();
                model.Memo2 = ds.Tables[0].Rows[0]["Memo2"].ToString();
                // Source is parsed as a short, so any stored value outside -32768 to 32767 throws
                // OverflowException out of this method.
                if (ds.Tables[0].Rows[0]["Source"].ToString() != "")
                {
                    model.Source = short.Parse(ds.Tables[0].Rows[0]["Source"].ToString());
                }
                model.CodId = ds.Tables[0].Rows[0]["CodId"].ToString();
                if (ds.Tables[0].Rows[0]["RegionId"].ToString() != "")
                {
                    model.RegionId = int.Parse(ds.Tables[0].Rows[0]["RegionId"].ToString());
                }
                if (ds.Tables[0].Rows[0]["IsDelete"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["IsDelete"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsDelete"].ToString().ToLower() == "true"))
                    {
                        model.IsDelete = true;
                    }
                    else
                    {
                        model.IsDelete = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["StepStatus"].ToString() != "")
                {
                    // These three status columns go through the GetByte row helper instead of a
                    // Parse call, but still only after the same empty check as the other numeric
                    // fields.
                    model.StepStatus = ds.Tables[0].Rows[0].GetByte("StepStatus");
                }
                if (ds.Tables[0].Rows[0]["AuditStatus"].ToString() != "")
                {
                    model.AuditStatus = ds.Tables[0].Rows[0].GetByte("AuditStatus");
                }
                if (ds.Tables[0].Rows[0]["IssueStatus"].ToString() != "")
                {
                    model.IssueStatus = ds.Tables[0].Rows[0].GetByte("IssueStatus");
                }
                if (ds.Tables[0].Rows[0]["IsNewAddr"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["IsNewAddr"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsNewAddr"].ToString().ToLower() == "true"))
                    {
                        model.IsNewAddr = true;
                    }
                    else
                    {
                        model.IsNewAddr = false;
                    }
                }
                model.MailnoPosition = ds.Tables[0].Rows[0]["MailnoPosition"].ToString();
                model.BuyerEmail = ds.Tables[0].Rows[0]["BuyerEmail"].ToString();
                model.PackageCenterCode = ds.Tables[0].Rows[0]["PackageCenterCode"].ToString();
                model.PackageCenterName = ds.Tables[0].Rows[0]["PackageCenterName"].ToString();
                model.RouteCode = ds.Tables[0].Rows[0]["RouteCode"].ToString();
                model.DataJson = ds.Tables[0].Rows[0]["DataJson"].ToString();
                model.CodeValue = ds.Tables[0].Rows[0]["CodeValue"].ToString();
                model.CodeTitle = ds.Tables[0].Rows[0]["CodeTitle"].ToString();
                model.BuyerTaxNo = ds.Tables[0].Rows[0]["BuyerTaxNo"].ToString();
                // CutoffMinutes uses long.Parse, unlike most other counts here, which use
                // int.Parse.
                if (ds.Tables[0].Rows[0]["CutoffMinutes"].ToString() != "")
                {
                    model.CutoffMinutes = long.Parse(ds.Tables[0].Rows[0]["CutoffMinutes"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ThreePlTiming"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["ThreePlTiming"].ToString() == "1") || (ds.Tables[0].Rows[0]["ThreePlTiming"].ToString().ToLower() == "true"))
                    {
                        model.ThreePlTiming = true;
                    }
                    else
                    {
                        model.ThreePlTiming = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["CollectTime"].ToString() != "")
                {
                    model.CollectTime = DateTime.Parse(ds.Tables[0].Rows[0]["CollectTime"].ToString());
                }
                model.ReceiverState = ds.Tables[0].Rows[0]["ReceiverState"].ToString();
                if (ds.Tables[0].Rows[0]["EsDate"].ToString() != "")
                {
                    model.EsDate = DateTime.Parse(ds.Tables[0].Rows[0]["EsDate"].ToString());
                }
                model.DeliveryCps = ds.Tables[0].Rows[0]["DeliveryCps"].ToString();
                if (ds.Tables[0].Rows[0]["DeliveryTime"].ToString() != "")
                {
                    model.DeliveryTime = DateTime.Parse(ds.Tables[0].Rows[0]["DeliveryTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["SignTime"].ToString() != "")
                {
                    model.SignTime = DateTime.Parse(ds.Tables[0].Rows[0]["SignTime"].ToString());
                }
                model.ErpHold = ds.Tables[0].Rows[0]["ErpHold"].ToString();
                if (ds.Tables[0].Rows[0]["TmallDelivery"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["TmallDelivery"].ToString() == "1") || (ds.Tables[0].Rows[0]["TmallDelivery"].ToString().ToLower() == "true"))
                    {
                        model.TmallDelivery = true;
                    }
                    else
                    {
                        model.TmallDelivery = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["EsTime"].ToString() != "")
                {
                    model.EsTime = int.Parse(ds.Tables[0].Rows[0]["EsTime"].ToString());
                }
                model.CnService = ds.Tables[0].Rows[0]["CnService"].ToString();
                if (ds.Tables[0].Rows[0]["SendTime"].ToString() != "")
                {
                    model.SendTime = DateTime.Parse(ds.Tables[0].Rows[0]["SendTime"].ToString());
                }
                model.ReceiverCity = ds.Tables[0].Rows[0]["ReceiverCity"].ToString();
                // The returned model holds every column listed in the select; properties whose
                // columns were NULL keep their defaults.
                return model;
            }
            else
            {
                return null;
            }
        }
        /// <summary> 
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns every column of threepltrade as a DataSet, leaving all type conversion to
            // the caller.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM threepltrade ");
            // strWhere must not be null, since Trim is called on it; an empty or whitespace-only
            // string means no filter, and any other text is appended after "where" exactly as
            // given.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            // No parameters are passed, so any values in strWhere must already be written into the
            // SQL text by the caller.
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
        #endregion 获得数据列表

        /// <summary>
        /// Returns a DataSet holding a table named "Trade" and a table named "Order";
        /// isContainOrders decides whether the Order table gets rows, limit is raw SQL placed after
        /// the ORDER BY, and smsType chooses which kind of sent message is counted into
        /// SendSMSTimes.
        /// </summary>
        public DataSet GetList(string strWhere, bool isContainOrders, string limit = "", SMSType smsType = 0)
        {
            // dtOrders starts as an empty table named "Order", so when orders are not requested
            // the result still has two tables, the second with no columns or rows.
            DataTable dtTrade, dtOrders = new DataTable("Order"), dtSentTime = new DataTable();
            DataSet ds = new DataSet();

            // SendSMSTimes is selected as a constant 0 so the Trade table already has a column
            // that the counting loop further down can overwrite row by row.
            string commandText = "SELECT T.*, 0 AS `SendSMSTimes` FROM `Trade` T ";
            // Only rows with Visible = 1 are ever returned; because AND binds tighter than OR in
            // SQL, a strWhere that contains OR should be wrapped in parentheses by the caller to
            // keep the Visible test applied to every branch.
            if (!string.IsNullOrEmpty(strWhere))
                commandText += " where  `Visible` =  1 and " + strWhere;
            else
                commandText += " where `Visible` =  1";
            try
            {
                // One connection is shared by up to three queries, and the using block disposes it
                // even when a query throws.
                using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    // The limit text is appended after the sort, for example " LIMIT 0, 50" to
                    // take the first fifty trades ordered by ShopType and then BuyerIdent; an
                    // empty limit returns every match.
                    var param = commandText + " ORDER BY `ShopType`, `BuyerIdent` " + limit;
                    dtTrade = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, param);
                    dtTrade.TableName = "Trade";
                    if (isContainOrders)
                    {
                        // The subquery is built from commandText before the ORDER BY and limit
                        // were added, so it joins against every visible trade matching strWhere;
                        // with a limit of ten trades out of forty matches, the Order table holds
                        // orders for all forty.
                        param = string.Format("SELECT O.* FROM `Order` O INNER JOIN ({0}) T2 ON T2.`TradeNo` = O.`TradeNo`", commandText);
                        dtOrders = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, param);
                        dtOrders.TableName = "Order";
                    }

                    // The SMS lookup runs only when at least one trade was found and a message
                    // type other than SMSType.None was given.
                    if (dtTrade.Rows.Count > 0 && smsType != SMSType.None)
                    {
                        // This query reads every sent record of the chosen type, not only those
                        // for the trades just loaded; the type goes into the text as its byte
                        // value.
                        param = string.Format("SELECT A.`ShopId`, A.`TradeNo`, A.`SendId` FROM `SMSentTrade` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}", (byte)smsType);
                        dtSentTime = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, param);
                    }
                    conn.Close();
                }

                // Counting happens after the connection is closed, since it works only on the two
                // in-memory tables.
                if (dtTrade.Rows.Count > 0 && smsType != SMSType.None && dtSentTime.Rows.Count > 0)
                {
                    foreach (DataRow row in dtTrade.Rows)
                    {
                        // Each trade's count is the number of sent rows with the same ShopId and
                        // TradeNo; for example, if dtSentTime holds three rows for shop 5 and
                        // trade 1001 and one row for shop 6, the trade row for shop 5 and trade
                        // 1001 gets 3.
                        row["SendSMSTimes"] = dtSentTime.Select(string.Format("`ShopId` = '{0}' AND `TradeNo` = '{1}'", row.GetInt("ShopId"), row.GetString("TradeNo"))).Length;
                    }
                }
                // A DataTable can belong to only one DataSet, so copies are added; this keeps the
                // returned set independent of any DataSet the helper's tables may already sit in.
                ds.Tables.Add(dtTrade.Copy());
                ds.Tables.Add(dtOrders.Copy());
                return ds;
            }
            catch (Exception ex)
            {
                // Any failure is logged by message alone, and callers get a DataSet with no tables
                // at all, not the usual two.
                Logger.Error(ex.Message);
                return new DataSet();
            }
        }

        //获取TradeNoList
        public List<long> GetTradeNoList(string strWhere)
        {
            // Returns the tradeNo of each ThreePlTrade row matching strWhere; a null or empty
            // strWhere returns every row's number.
            string sql = "SELECT  tradeNo  FROM ThreePlTrade  ";
            if (!string.IsNullOrEmpty(strWhere))
                sql = sql + " where " + strWhere;
            List<long> result = new List<long>();
            try
            {
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // A NULL tradeNo turns into "" through ToString and is skipped, so the
                        // list can be shorter than the row count.
                        if (dr["tradeNo"].ToString() != "")
                        {
                            result.Add(long.Parse(dr["tradeNo"].ToString()));
                        }
                    }
                    // The list keeps the row order of the query, which has no ORDER BY, so callers
                    // should not rely on any ordering.
                    return result;
                }
                return result;
            }
            catch (Exception exp)
            {
                // On failure the list built so far is returned, which may be empty or may hold the
                // numbers read before the exception was thrown.
                Logger.Error(exp.Message);
                return result;
            }

        }

        public List<ThreePlTradeInfo> GetTradeList(string strWhere)
        {
            // Maps rows of the Trade table, including columns such as ShopType, MergedId,
            // IsCarryOver, MGJType and IsSmart that GetModel does not read; strWhere is appended
            // after "where" as plain text.
            string sql = "SELECT TradeNo,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,`BuyerTaxNo`  FROM Trade  ";
            if (!string.IsNullOrEmpty(strWhere))
                sql = sql + " where " + strWhere;
            List<ThreePlTradeInfo> result = new List<ThreePlTradeInfo>();
            try
            {

                // model is declared once outside the loop, but a fresh instance is created for
                // every row, so the list items never share an object.
                Zenmetra.Models.ThreePlTradeInfo model = null;
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, sql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Each row gets its own model, so a property left unset for one row starts
                        // again from the model's default on the next.
                        model = new Zenmetra.Models.ThreePlTradeInfo();
                        if (dr["TradeNo"].ToString() != "")
                        {
                            model.TradeNo = long.Parse(dr["TradeNo"].ToString());
                        }
                        // TradeNo is converted here with no empty check, so every row must carry
                        // one; Convert.ToInt64 on "" throws FormatException, which ends the loop
                        // through the catch below.
                        model.TradeNo = Convert.ToInt64(dr["TradeNo"].ToString());
                        model.ShopType = dr["ShopType"].ToString();
                        model.ShopIdent = dr["ShopIdent"].ToString();
                        model.BuyerIdent = dr["BuyerIdent"].ToString();
                        model.BuyerName = dr["BuyerName"].ToString();
                        model.BuyerRemark = dr["BuyerRemark"].ToString();
                        model.ReceiverState = dr["ReceiverState"].ToString();
                        model.ReceiverCity = dr["ReceiverCity"].ToString();
                        model.ReceiverDistrict = dr["ReceiverDistrict"].ToString();
                        model.ReceiverAddress = dr["ReceiverAddress"].ToString();
                        model.ReceiverMobile = dr["ReceiverMobile"].ToString();
                        model.ReceiverName = dr["ReceiverName"].ToString();
                        model.ReceiverPhone = dr["ReceiverPhone"].ToString();
                        model.ReceiverZip = dr["ReceiverZip"].ToString();
                        model.ComboInfo = dr["ComboInfo"].ToString();
                        if (dr["SellerFlag"].ToString() != "")
                        {
                            model.SellerFlag = int.Parse(dr["SellerFlag"].ToString());
                        }
                        model.SellerRemark = dr["SellerRemark"].ToString();
                        model.TradeRemark = dr["TradeRemark"].ToString();
                        model.State = dr["State"].ToString();
                        model.StateDesc = dr["StateDesc"].ToString();
                        // From here several columns are read through row helpers such as GetInt,
                        // GetString and GetDouble, where other fields use an explicit empty check
                        // followed by Parse.
                        model.StateInt = dr.GetInt("StateInt");
                        model.Type = dr["Type"].ToString();
                        model.TypeDesc = dr["TypeDesc"].ToString();
                        // The dates are read through GetDateTime with ConstInfo.MySqlMaxDate given
                        // as the second argument.
                        model.CreateTime = dr.GetDateTime("CreateTime", ConstInfo.MySqlMaxDate);
                        model.LastUpdateTime = dr.GetDateTime("LastUpdateTime", ConstInfo.MySqlMaxDate);
                        model.EndTime = dr.GetDateTime("EndTime", ConstInfo.MySqlMaxDate);
                        model.PayTime = dr.GetDateTime("PayTime", ConstInfo.MySqlMaxDate);
                        model.ConsignTime = dr.GetDateTime("ConsignTime", ConstInfo.MySqlMaxDate);
                        model.InvoiceTitle = dr["InvoiceTitle"].ToString();
                        model.InvoiceContent = dr["InvoiceContent"].ToString();
                        model.TransportType = dr["TransportType"].ToString();
                        model.WuliuId = dr["WuliuId"].ToString();
                        model.DiscountFee = Convert.ToDouble(dr["DiscountFee"].ToString());
                        model.PayFeePoint = Convert.ToDouble(dr["PayFeePoint"].ToString());
                        model.PayFeeTicket = Convert.ToDouble(dr["PayFeeTicket"].ToString());
                        model.PayFeeTotal = Convert.ToDouble(dr["PayFeeTotal"].ToString());
                        model.PostFee = Convert.ToDouble(dr["PostFee"].ToString());
                        model.TotalCash = Convert.ToDouble(dr["TotalCash"].ToString());
                        model.SellerRecvRefund = Convert.ToDouble(dr["SellerRecvRefund"].ToString());
                        // BuyerRecvRefund, GoodsAmount and the status fields below keep the empty
                        // check, so NULL leaves them at their defaults.
                        if (dr["BuyerRecvRefund"].ToString() != "")
                        {
                            model.BuyerRecvRefund = double.Parse(dr["BuyerRecvRefund"].ToString());
                        }
                        if (dr["GoodsAmount"].ToString() != "")
                        {
                            model.GoodsAmount = int.Parse(dr["GoodsAmount"].ToString());
                        }
                        model.PrintNo = dr["PrintNo"].ToString();
                        if (dr["DlyBillStatus"].ToString() != "")
                        {
                            model.DlyBillStatus = int.Parse(dr["DlyBillStatus"].ToString());
                        }
                        if (dr["ShipBillStatus"].ToString() != "")
                        {
                            model.ShipBillStatus = int.Parse(dr["ShipBillStatus"].ToString());
                        }
                        if (dr["ShipStatus"].ToString() != "")
                        {
                            model.ShipStatus = int.Parse(dr["ShipStatus"].ToString());
                        }
                        model.DlyCorpCode = dr["DlyCorpCode"].ToString();
                        model.DlyCorp = dr["DlyCorp"].ToString();
                        model.DlyBillNo = dr["DlyBillNo"].ToString();
                        model.MailnoPosition = dr["MailnoPosition"].ToString();
                        model.PackageCenterCode = dr["PackageCenterCode"].ToString();
                        model.PackageCenterName = dr["PackageCenterName"].ToString();
                        model.RouteCode = dr["RouteCode"].ToString();
                        model.DlyForm = dr["DlyForm"].ToString();
                        if (dr["ColorMark"].ToString() != "")
                        {
                            model.ColorMark = int.Parse(dr["ColorMark"].ToString());
                        }
                        model.GoodsTitle = dr.GetString("GoodsTitle");
                        model.OrderTaker = dr.GetString("OrderTaker");
                        // Convert.ToBoolean is given the raw cell, so a NULL Visible throws
                        // InvalidCastException; a numeric 1 or a boolean true both give true.
                        model.Visible = Convert.ToBoolean(dr["Visible"]);
                        model.BuyerEmail = dr.GetString("BuyerEmail");
                        // These two fields test for DBNull.Value directly rather than for an empty
                        // string; the outcome for NULL is the same, but a non-NULL empty text
                        // value would still reach Parse.
                        if (dr["GoodsMoney"] != DBNull.Value)
                        {
                            model.GoodsMoney = double.Parse(dr["GoodsMoney"].ToString());
                        }
                        if (dr["RefundStatus"] != DBNull.Value)
                        {
                            model.RefundStatus = int.Parse(dr["RefundStatus"].ToString());
                        }
                        model.CodFee = dr.GetDouble("CodFee");
                        model.Memo1 = dr.GetString("Memo1");
                        model.Memo2 = dr.GetString("Memo2");
                        model.Source = dr.GetInt16("Source");
                        model.CodStatus = dr.GetString("CodStatus");
                        model.CodId = dr.GetString("CodId");
                        // RegionId is read with GetInt64, while GetModel reads the same column
                        // through int.Parse.
                        model.RegionId = dr.GetInt64("RegionId");
                        model.ShopId = dr.GetInt("ShopId");
                        model.StepStatus = dr.GetByte("StepStatus");
                        model.AuditStatus = dr.GetByte("AuditStatus");
                        model.MergedId = dr.GetInt64("MergedId");
                        // The boolean flags are read through GetBoolean with false as the second
                        // argument.
                        model.IsNewAddr = dr.GetBoolean("IsNewAddr", false);
                        model.IsCarryOver = dr.GetBoolean("IsCarryOver", false);
                        model.DataJson = dr.GetString("DataJson");
                        model.MGJType = dr.GetString("MGJType");
                        model.CodeTitle = dr.GetString("CodeTitle");
                        model.CodeValue = dr.GetString("CodeValue");
                        model.IsSmart = dr.GetBoolean("IsSmart", false);
                        model.BuyerTaxNo = dr.GetString("BuyerTaxNo");
                        // A model is added only after all its fields are set, so a row whose
                        // mapping throws partway never appears in the list.
                        result.Add(model);
                    }
                    // Both return paths give the same list; with no rows it is simply empty.
                    return result;
                }
                return result;
            }
            catch (Exception exp)
            {
                // Errors are logged by message only, and whatever trades were fully mapped before
                // the failure are still returned, so a short list does not by itself mean no error
                // occurred.
                Logger.Error(exp.Message);
                return result;
            }

        }
    }
}
