/*
 * Reads trades from the MySQL database at DbAccess.BelrariaConnString and returns them as
 * TradeInfo models, DataSets, id lists, counts or an earliest creation time. Each method wraps its
 * query in a try block, logs only the exception message, and returns a fallback: null, an empty
 * DataSet, an empty or partly filled list, 0 or DateTime.MinValue. Filters arrive as raw SQL
 * fragments in strWhere. GetList and the two filtered GetTradeCount overloads add Visible = 1; the
 * other methods do not. The SMS-aware methods add a placeholder SendSMSTimes column, load sent
 * records in a second query and count matches per trade in memory. GetModel and GetTradeList share
 * one column list and one field mapping, so a change to either must be made in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public partial class Trade
	{
		/// <summary>
		/// Loads one trade by id with a parameterized query and maps its row field by field. It
		/// returns null both when no row matches and when any step throws, so a null result does
		/// not show which of the two happened. No Visible filter is applied.
		/// </summary>
		public Zenmetra.Models.TradeInfo GetModel(int TradeId)
		{
			StringBuilder strSql = new StringBuilder();

            // This column list matches the one in GetTradeList. A new column needs its model
            // assignment below and the same change there, or the two readers will return different
            // data.
            strSql.Append("SELECT TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,`BuyerTaxNo`  FROM Trade  ");
			strSql.Append(" where TradeId=@TradeId ");

			// The parameter is typed Int64 while TradeId is an int, which widens without loss.
			MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64)			};
			parameters[0].Value = TradeId;

			try 
			{
				var model = new Zenmetra.Models.TradeInfo();
				DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
				// Only Rows[0] is mapped; any further rows returned would be ignored.
				if(ds.Tables[0].Rows.Count>0)
				{
					// A DBNull cell's ToString() is the empty string, so this check skips
					// int.Parse for a NULL and leaves the model's default value in place.
					if(ds.Tables[0].Rows[0]["TradeId"].ToString()!="")
					{
						model.TradeId=int.Parse(ds.Tables[0].Rows[0]["TradeId"].ToString());
					}
					// Text columns use plain ToString(), so a NULL becomes "" rather than null.
					model.TradeNo=ds.Tables[0].Rows[0]["TradeNo"].ToString();
					model.ShopType=ds.Tables[0].Rows[0]["ShopType"].ToString();
					model.ShopIdent=ds.Tables[0].Rows[0]["ShopIdent"].ToString();
					model.BuyerIdent=ds.Tables[0].Rows[0]["BuyerIdent"].ToString();
					model.BuyerName=ds.Tables[0].Rows[0]["BuyerName"].ToString();
					model.BuyerRemark=ds.Tables[0].Rows[0]["BuyerRemark"].ToString();
					model.ReceiverState=ds.Tables[0].Rows[0]["ReceiverState"].ToString();
					model.ReceiverCity=ds.Tables[0].Rows[0]["ReceiverCity"].ToString();
					model.ReceiverDistrict=ds.Tables[0].Rows[0]["ReceiverDistrict"].ToString();
					model.ReceiverAddress=ds.Tables[0].Rows[0]["ReceiverAddress"].ToString();
					model.ReceiverMobile=ds.Tables[0].Rows[0]["ReceiverMobile"].ToString();
					model.ReceiverName=ds.Tables[0].Rows[0]["ReceiverName"].ToString();
					model.ReceiverPhone=ds.Tables[0].Rows[0]["ReceiverPhone"].ToString();
					model.ReceiverZip=ds.Tables[0].Rows[0]["ReceiverZip"].ToString();
					model.ComboInfo=ds.Tables[0].Rows[0]["ComboInfo"].ToString();
					if(ds.Tables[0].Rows[0]["SellerFlag"].ToString()!="")
					{
						model.SellerFlag=int.Parse(ds.Tables[0].Rows[0]["SellerFlag"].ToString());
					}
					model.SellerRemark=ds.Tables[0].Rows[0]["SellerRemark"].ToString();
					model.TradeRemark=ds.Tables[0].Rows[0]["TradeRemark"].ToString();
					model.State=ds.Tables[0].Rows[0]["State"].ToString();
					model.StateDesc=ds.Tables[0].Rows[0]["StateDesc"].ToString();
                    model.StateInt = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "StateInt");
					model.Type=ds.Tables[0].Rows[0]["Type"].ToString();
					model.TypeDesc=ds.Tables[0].Rows[0]["TypeDesc"].ToString();
					// The five timestamp columns all pass ConstInfo.MySqlMaxDate to GetDateTime.
					// GetTradeList does the same, so keep the two in step.
					model.CreateTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "CreateTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
					model.LastUpdateTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "LastUpdateTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
					model.EndTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "EndTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
					model.PayTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "PayTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
					model.ConsignTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "ConsignTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
					model.InvoiceTitle=ds.Tables[0].Rows[0]["InvoiceTitle"].ToString();
					model.InvoiceContent=ds.Tables[0].Rows[0]["InvoiceContent"].ToString();
					model.TransportType=ds.Tables[0].Rows[0]["TransportType"].ToString();
					model.WuliuId=ds.Tables[0].Rows[0]["WuliuId"].ToString();
					model.DiscountFee=Convert.ToDouble(ds.Tables[0].Rows[0]["DiscountFee"].ToString());
					model.PayFeePoint=Convert.ToDouble(ds.Tables[0].Rows[0]["PayFeePoint"].ToString());
					model.PayFeeTicket=Convert.ToDouble(ds.Tables[0].Rows[0]["PayFeeTicket"].ToString());
					model.PayFeeTotal=Convert.ToDouble(ds.Tables[0].Rows[0]["PayFeeTotal"].ToString());
					model.PostFee=Convert.ToDouble(ds.Tables[0].Rows[0]["PostFee"].ToString());
					model.TotalCash=Convert.ToDouble(ds.Tables[0].Rows[0]["TotalCash"].ToString());
					model.SellerRecvRefund=Convert.ToDouble(ds.Tables[0].Rows[0]["SellerRecvRefund"].ToString());
					if(ds.Tables[0].Rows[0]["BuyerRecvRefund"].ToString()!="")
					{
						model.BuyerRecvRefund=double.Parse(ds.Tables[0].Rows[0]["BuyerRecvRefund"].ToString());
					}
					if(ds.Tables[0].Rows[0]["GoodsAmount"].ToString()!="")
					{
						model.GoodsAmount=int.Parse(ds.Tables[0].Rows[0]["GoodsAmount"].ToString());
					}
					model.PrintNo=ds.Tables[0].Rows[0]["PrintNo"].ToString();
					if(ds.Tables[0].Rows[0]["DlyBillStatus"].ToString()!="")
					{
						model.DlyBillStatus=int.Parse(ds.Tables[0].Rows[0]["DlyBillStatus"].ToString());
					}
					if(ds.Tables[0].Rows[0]["ShipBillStatus"].ToString()!="")
					{
						model.ShipBillStatus=int.Parse(ds.Tables[0].Rows[0]["ShipBillStatus"].ToString());
					}
					if(ds.Tables[0].Rows[0]["ShipStatus"].ToString()!="")
					{
						model.ShipStatus=int.Parse(ds.Tables[0].Rows[0]["ShipStatus"].ToString());
					}
					model.DlyCorpCode=ds.Tables[0].Rows[0]["DlyCorpCode"].ToString();
					model.DlyCorp=ds.Tables[0].Rows[0]["DlyCorp"].ToString();
					model.DlyBillNo=ds.Tables[0].Rows[0]["DlyBillNo"].ToString();
					model.MailnoPosition=ds.Tables[0].Rows[0]["MailnoPosition"].ToString();
					model.PackageCenterCode=ds.Tables[0].Rows[0]["PackageCenterCode"].ToString();
					model.PackageCenterName=ds.Tables[0].Rows[0]["PackageCenterName"].ToString();
					model.RouteCode=ds.Tables[0].Rows[0]["RouteCode"].ToString();
					model.DlyForm=ds.Tables[0].Rows[0]["DlyForm"].ToString();
					if(ds.Tables[0].Rows[0]["ColorMark"].ToString()!="")
					{
						model.ColorMark=int.Parse(ds.Tables[0].Rows[0]["ColorMark"].ToString());
					}
                    model.GoodsTitle = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "GoodsTitle");
                    model.OrderTaker = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "OrderTaker");
					// Convert.ToBoolean receives the raw cell, so a DBNull here throws
					// InvalidCastException and the method returns null.
					model.Visible = Convert.ToBoolean(ds.Tables[0].Rows[0]["Visible"]);
					model.BuyerEmail = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "BuyerEmail");
					// GoodsMoney and RefundStatus test for DBNull directly instead of comparing
					// the text with "". For NULL cells the effect is the same: the parse is
					// skipped.
					if(!(ds.Tables[0].Rows[0]["GoodsMoney"] is System.DBNull))
					{
						model.GoodsMoney = double.Parse(ds.Tables[0].Rows[0]["GoodsMoney"].ToString());
					}
					if(!(ds.Tables[0].Rows[0]["RefundStatus"] is System.DBNull))
					{
						model.RefundStatus=int.Parse(ds.Tables[0].Rows[0]["RefundStatus"].ToString());
					}
					// The remaining columns go through MySqlHelperUtil getters that take the row
					// and a column name. The Boolean getters pass false as an explicit extra
					// argument.
					model.CodFee = MySqlHelperUtil.GetDouble(ds.Tables[0].Rows[0], "CodFee");
					model.Memo1 = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "Memo1");
					model.Memo2 = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "Memo2");
					model.Source = MySqlHelperUtil.GetInt16(ds.Tables[0].Rows[0], "Source");
					model.CodStatus = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "CodStatus");
					model.CodId = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "CodId");
					model.RegionId = MySqlHelperUtil.GetInt64(ds.Tables[0].Rows[0], "RegionId");
					model.ShopId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ShopId");
					model.StepStatus = MySqlHelperUtil.GetByte(ds.Tables[0].Rows[0], "StepStatus");
					model.AuditStatus = MySqlHelperUtil.GetByte(ds.Tables[0].Rows[0], "AuditStatus");
                    model.MergedId = MySqlHelperUtil.GetInt64(ds.Tables[0].Rows[0], "MergedId");
                    model.IsNewAddr = MySqlHelperUtil.GetBoolean(ds.Tables[0].Rows[0], "IsNewAddr", false);
                    model.IsCarryOver = MySqlHelperUtil.GetBoolean(ds.Tables[0].Rows[0], "IsCarryOver", false);
                    model.DataJson = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "DataJson");
                    model.MGJType = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "MGJType");
                    model.CodeTitle = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "CodeTitle");
                    model.CodeValue = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "CodeValue");
                    model.IsSmart = MySqlHelperUtil.GetBoolean(ds.Tables[0].Rows[0], "IsSmart", false);
                    model.BuyerTaxNo = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "BuyerTaxNo");

					return model;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
                // Only the message is logged; the stack trace and the SQL text are not.
                Logger.Error(ex.Message);
				return null;
			}
		}

        /// <param name="strWhere">条件</param>
        /// <param name="isContainOrders">是否包含订单</param>
        /// <returns>Dataset[0:Trade,1:Order]</returns>
        public DataSet GetList(string strWhere, bool isContainOrders, string limit = "", Zenmetra.Models.SMSType smsType = SMSType.Null)
        {
            // Table 0 of the result holds the trades and table 1 their order lines. Both tables
            // start empty so that the copies at the end work even when a query is skipped. orders
            // already carries the name "Order" for that case.
            var trade = new DataTable();
            var orders = new DataTable("Order");
            var d_sent = new DataTable();
            var result = new DataSet();

            // The constant 0 AS SendSMSTimes gives every trade row a writable column, which the
            // loop further down fills with a per-trade SMS count. Without this column the
            // assignment to dr["SendSMSTimes"] would fail.
            var sqlTrade = "SELECT T.*, 0 AS `SendSMSTimes` FROM `Trade` T ";
            // Visible = 1 is always applied. strWhere is joined with AND as raw SQL, so a fragment
            // such as "a OR b" without parentheses becomes (Visible = 1 AND a) OR b.
            if (!string.IsNullOrEmpty(strWhere))
                sqlTrade += " where  `Visible` =  1 and " + strWhere;
            else
                sqlTrade += " where `Visible` =  1";

            try
            {
                // The trade, order and SMS queries all use this one MySqlConnection, which the
                // using block disposes.
                using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    // limit is appended verbatim after ORDER BY, so a caller passes a complete
                    // clause such as " LIMIT 0, 50". The default empty string returns every match.
                    var sql = sqlTrade + " ORDER BY `ShopType`, `BuyerIdent` " + limit;
                    trade = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sql);
                    trade.TableName = "Trade";

                    if (isContainOrders)
                    {
                        // The order query embeds sqlTrade, not sql, as a derived table. That copy
                        // has no ORDER BY or limit, so table 1 holds order lines for every
                        // matching trade even when table 0 is a limited page.
                        var sqlOrders = string.Format("SELECT O.* FROM `Order` O INNER JOIN ({0}) T2 ON T2.`TradeId` = O.`TradeId`", sqlTrade);
                        orders = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sqlOrders);
                        orders.TableName = "Order";
                    }

                    // The SMS lookup runs only when a message type is given and at least one trade
                    // was loaded. It fetches every sent record of that type, not only those for
                    // the loaded trades.
                    if (trade.Rows.Count > 0 && smsType != SMSType.Null)
                    {
                        var sqlSentSms = string.Format("SELECT A.`ShopId`, A.`TradeNo`, A.`SendId` FROM `SMSentTrade` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}", (byte)smsType);
                        d_sent = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sqlSentSms);
                    }

                    conn.Close();
                }

                // Counts are matched in memory. For each trade, DataTable.Select filters the sent
                // records by ShopId and TradeNo, and the number of hits becomes SendSMSTimes. For
                // example, three sent rows with ShopId 7 and TradeNo "T100" give that trade
                // SendSMSTimes = 3, and trades with no match keep the 0 from the query.
                if (trade.Rows.Count > 0 && smsType != SMSType.Null && d_sent.Rows.Count > 0)
                {
                    foreach (DataRow dr in trade.Rows)
                    {
                        var count = d_sent.Select(string.Format("`ShopId` = '{0}' AND `TradeNo` = '{1}'", MySqlHelperUtil.GetInt(dr, "ShopId"), MySqlHelperUtil.GetString(dr, "TradeNo"))).Length;
                        dr["SendSMSTimes"] = count;
                    }
                }
                // The result holds copies of the two tables in a fixed order: index 0 is Trade and
                // index 1 is Order. When isContainOrders is false, table 1 is the empty "Order"
                // table created at the top.
                result.Tables.Add(trade.Copy());
                result.Tables.Add(orders.Copy());
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // On failure the returned DataSet has no tables at all, so Tables[0] is not
                // present for the caller.
                return new DataSet();
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<int> GetTradeIdList(string strWhere)
        {
            // Unlike GetList, this adds no Visible filter, so hidden trades are included unless
            // strWhere excludes them. An empty strWhere selects every id.
            var strSql = "SELECT  TradeId  FROM Trade  ";

            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql = strSql + " where " + strWhere;
            }
            var list = new List<int>();
            try
            {
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // A NULL id is skipped rather than added as 0.
                        if (row["TradeId"].ToString() != "")
                        {
                            list.Add(int.Parse(row["TradeId"].ToString()));
                        }
                    }
                    // Both branches return the same list, and the catch does too. No matches and a
                    // caught error both reach the caller as an empty list.
                    return list;
                }
                else
                {
                    return list;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return list;
            }
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Zenmetra.Models.TradeInfo> GetTradeList(string strWhere)
        {
            // Uses the same column list and mapping as GetModel, applied to every row. No Visible
            // filter is added, so hidden trades appear unless strWhere excludes them.
            var strSql = "SELECT TradeId,TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,`GoodsTitle`,`OrderTaker`,`Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`, `Source`, `CodStatus`,`CodId`,`RegionId`,ShopId,StateInt,StepStatus,AuditStatus,MergedId,IsNewAddr,IsCarryOver,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,`BuyerTaxNo`  FROM Trade  ";

            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql = strSql + " where " + strWhere;
            }
            var list = new List<Zenmetra.Models.TradeInfo>();
            try
            {
                // model is replaced with a new TradeInfo on each pass, so every list entry is a
                // separate object.
                Zenmetra.Models.TradeInfo model = null;
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        model = new Zenmetra.Models.TradeInfo();
                        if (row["TradeId"].ToString() != "")
                        {
                            model.TradeId = int.Parse(row["TradeId"].ToString());
                        }
                        model.TradeNo = row["TradeNo"].ToString();
                        model.ShopType = row["ShopType"].ToString();
                        model.ShopIdent = row["ShopIdent"].ToString();
                        model.BuyerIdent = row["BuyerIdent"].ToString();
                        model.BuyerName = row["BuyerName"].ToString();
                        model.BuyerRemark = row["BuyerRemark"].ToString();
                        model.ReceiverState = row["ReceiverState"].ToString();
                        model.ReceiverCity = row["ReceiverCity"].ToString();
                        model.ReceiverDistrict = row["ReceiverDistrict"].ToString();
                        model.ReceiverAddress = row["ReceiverAddress"].ToString();
                        model.ReceiverMobile = row["ReceiverMobile"].ToString();
                        model.ReceiverName = row["ReceiverName"].ToString();
                        model.ReceiverPhone = row["ReceiverPhone"].ToString();
                        model.ReceiverZip = row["ReceiverZip"].ToString();
                        model.ComboInfo = row["ComboInfo"].ToString();
                        if (row["SellerFlag"].ToString() != "")
                        {
                            model.SellerFlag = int.Parse(row["SellerFlag"].ToString());
                        }
                        model.SellerRemark = row["SellerRemark"].ToString();
                        model.TradeRemark = row["TradeRemark"].ToString();
                        model.State = row["State"].ToString();
                        model.StateDesc = row["StateDesc"].ToString();
                        model.StateInt = MySqlHelperUtil.GetInt(row, "StateInt");
                        model.Type = row["Type"].ToString();
                        model.TypeDesc = row["TypeDesc"].ToString();
                        model.CreateTime = MySqlHelperUtil.GetDateTime(row, "CreateTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
                        model.LastUpdateTime = MySqlHelperUtil.GetDateTime(row, "LastUpdateTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
                        model.EndTime = MySqlHelperUtil.GetDateTime(row, "EndTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
                        model.PayTime = MySqlHelperUtil.GetDateTime(row, "PayTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
                        model.ConsignTime = MySqlHelperUtil.GetDateTime(row, "ConsignTime", Zenmetra.Models.ConstInfo.MySqlMaxDate);
                        model.InvoiceTitle = row["InvoiceTitle"].ToString();
                        model.InvoiceContent = row["InvoiceContent"].ToString();
                        model.TransportType = row["TransportType"].ToString();
                        model.WuliuId = row["WuliuId"].ToString();
                        model.DiscountFee = Convert.ToDouble(row["DiscountFee"].ToString());
                        model.PayFeePoint = Convert.ToDouble(row["PayFeePoint"].ToString());
                        model.PayFeeTicket = Convert.ToDouble(row["PayFeeTicket"].ToString());
                        model.PayFeeTotal = Convert.ToDouble(row["PayFeeTotal"].ToString());
                        model.PostFee = Convert.ToDouble(row["PostFee"].ToString());
                        model.TotalCash = Convert.ToDouble(row["TotalCash"].ToString());
                        model.SellerRecvRefund = Convert.ToDouble(row["SellerRecvRefund"].ToString());
                        if (row["BuyerRecvRefund"].ToString() != "")
                        {
                            model.BuyerRecvRefund = double.Parse(row["BuyerRecvRefund"].ToString());
                        }
                        if (row["GoodsAmount"].ToString() != "")
                        {
                            model.GoodsAmount = int.Parse(row["GoodsAmount"].ToString());
                        }
                        model.PrintNo = row["PrintNo"].ToString();
                        if (row["DlyBillStatus"].ToString() != "")
                        {
                            model.DlyBillStatus = int.Parse(row["DlyBillStatus"].ToString());
                        }
                        if (row["ShipBillStatus"].ToString() != "")
                        {
                            model.ShipBillStatus = int.Parse(row["ShipBillStatus"].ToString());
                        }
                        if (row["ShipStatus"].ToString() != "")
                        {
                            model.ShipStatus = int.Parse(row["ShipStatus"].ToString());
                        }
                        model.DlyCorpCode = row["DlyCorpCode"].ToString();
                        model.DlyCorp = row["DlyCorp"].ToString();
                        model.DlyBillNo = row["DlyBillNo"].ToString();
                        model.MailnoPosition = row["MailnoPosition"].ToString();
                        model.PackageCenterCode = row["PackageCenterCode"].ToString();
                        model.PackageCenterName = row["PackageCenterName"].ToString();
                        model.RouteCode = row["RouteCode"].ToString();
                        model.DlyForm = row["DlyForm"].ToString();
                        if (row["ColorMark"].ToString() != "")
                        {
                            model.ColorMark = int.Parse(row["ColorMark"].ToString());
                        }
                        model.GoodsTitle = MySqlHelperUtil.GetString(row, "GoodsTitle");
                        model.OrderTaker = MySqlHelperUtil.GetString(row, "OrderTaker");
                        // A DBNull Visible cell throws InvalidCastException here and ends the loop
                        // the same way.
                        model.Visible = Convert.ToBoolean(row["Visible"]);
                        model.BuyerEmail = MySqlHelperUtil.GetString(row, "BuyerEmail");
                        if (!(row["GoodsMoney"] is System.DBNull))
                        {
                            model.GoodsMoney = double.Parse(row["GoodsMoney"].ToString());
                        }
                        if (!(row["RefundStatus"] is System.DBNull))
                        {
                            model.RefundStatus = int.Parse(row["RefundStatus"].ToString());
                        }
                        model.CodFee = MySqlHelperUtil.GetDouble(row, "CodFee");
                        model.Memo1 = MySqlHelperUtil.GetString(row, "Memo1");
                        model.Memo2 = MySqlHelperUtil.GetString(row, "Memo2");
                        model.Source = MySqlHelperUtil.GetInt16(row, "Source");
                        model.CodStatus = MySqlHelperUtil.GetString(row, "CodStatus");
                        model.CodId = MySqlHelperUtil.GetString(row, "CodId");
                        model.RegionId = MySqlHelperUtil.GetInt64(row, "RegionId");
                        model.ShopId = MySqlHelperUtil.GetInt(row, "ShopId");
                        model.StepStatus = MySqlHelperUtil.GetByte(row, "StepStatus");
                        model.AuditStatus = MySqlHelperUtil.GetByte(row, "AuditStatus");
                        model.MergedId = MySqlHelperUtil.GetInt64(row, "MergedId");
                        model.IsNewAddr = MySqlHelperUtil.GetBoolean(row, "IsNewAddr", false);
                        model.IsCarryOver = MySqlHelperUtil.GetBoolean(row, "IsCarryOver", false);
                        model.DataJson = MySqlHelperUtil.GetString(row, "DataJson");
                        model.MGJType = MySqlHelperUtil.GetString(row, "MGJType");
                        model.CodeTitle = MySqlHelperUtil.GetString(row, "CodeTitle");
                        model.CodeValue = MySqlHelperUtil.GetString(row, "CodeValue");
                        model.IsSmart = MySqlHelperUtil.GetBoolean(row, "IsSmart", false);
                        model.BuyerTaxNo = MySqlHelperUtil.GetString(row, "BuyerTaxNo");

                        list.Add(model);
                    }
                    return list;
                }
                else
                {
                    return list;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return list;
            }
        }
        /// <summary>
        /// Counts visible trades that match strWhere, using COUNT on the server, and returns the
        /// single scalar. Any error gives 0, which looks the same as no matches.
        /// </summary>
        public int GetTradeCount(string strWhere)
        {
            try
            {
                var strSql = "SELECT count(0) FROM `Trade`  ";
                if (!string.IsNullOrEmpty(strWhere))
                    strSql += " where " + strWhere + " And  `Visible` =  1";
                else
                    strSql += " where `Visible` =  1";
                // COUNT comes back as a scalar object, and Convert.ToInt32 turns it into the int
                // result.
                return Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Counts visible trades that match strWhere. When an smsType is given, it counts only
        /// those with, or only those without, a sent record of that type. Unlike the overload
        /// above, it loads the matching rows into memory and counts them there, because the
        /// sent-SMS count is computed on the client.
        /// </summary>
        public int GetTradeCount(string strWhere, bool hasSent, Zenmetra.Models.SMSType smsType = SMSType.Null)
        {
            var t = new DataTable();
            var d_sent = new DataTable();
            var sql = @"
                SELECT T.TradeId,T.TradeNo,T.ShopId,T.StateInt,T.ShipStatus,T.Type,T.Source,T.Visible,T.AuditStatus,T.DlyBillNo,T.MailnoPosition,T.PackageCenterCode,T.PackageCenterName,StepStatus,DlyBillStatus,ShipBillStatus,RefundStatus,T.IssueStatus, 0 AS `SendSMSTimes`,`MergedId` FROM `Trade` T 
               ";

            // As in the other count overload, Visible = 1 follows strWhere, with the same AND/OR
            // grouping.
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
                using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    t = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sql);
                    t.TableName = "Trade";

                    // This is the same lookup as in GetList: every sent record of the requested
                    // type is fetched once and matched per trade below by ShopId and TradeNo.
                    if (t.Rows.Count > 0 && smsType != SMSType.Null)
                    {
                        var sqlSentSms = string.Format("SELECT A.`ShopId`, A.`TradeNo`, A.`SendId` FROM `SMSentTrade` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}", (byte)smsType);
                        d_sent = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sqlSentSms);
                    }
                }
                // This fills SendSMSTimes exactly as GetList does. When no sent records exist at
                // all, the loop is skipped and every row keeps its 0.
                if (t.Rows.Count > 0 && smsType != SMSType.Null && d_sent.Rows.Count > 0)
                {
                    foreach (DataRow dr in t.Rows)
                    {
                        var count = d_sent.Select(string.Format("`ShopId` = '{0}' AND `TradeNo` = '{1}'", MySqlHelperUtil.GetInt(dr, "ShopId"), MySqlHelperUtil.GetString(dr, "TradeNo"))).Length;
                        dr["SendSMSTimes"] = count;
                    }
                }
                // With SMSType.Null, hasSent is ignored and all matching rows are counted.
                // Otherwise rows are split on SendSMSTimes. If 10 trades match and 4 of them have
                // at least one sent record, hasSent true returns 4 and false returns 6. With no
                // sent records, true gives 0 and false gives 10.
                if (smsType == SMSType.Null)
                {
                    return t.Rows.Count;
                }
                else if (hasSent == true)
                {
                    return t.Select("SendSMSTimes > 0").Length;
                }
                else
                {
                    return t.Select("SendSMSTimes = 0").Length;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad strWhere fragment, gives 0, the same value as an
                // empty match.
                Logger.Error(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 获得订单的总数
        /// </summary>
        /// <returns></returns>
        public int GetTradeCount()
        {
            // Counts every Trade row with no Visible filter, so for the same data it can exceed
            // what the filtered overloads return. Errors return 0.
            var strSql = "SELECT COUNT(*) AS `TradeCount` FROM `Trade`";
            try
            {
                object Total = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
                return Convert.ToInt32(Total);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 获得本地数据最早订单创建时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetMinCreateTime()
        {
            // Finds the earliest CreateTime across all trades, hidden ones included.
            var strSql = "SELECT MIN(CreateTime) FROM `Trade`;";
            try
            {
                object Total = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
                // A null scalar maps to DateTime.MinValue. If the helper instead returns DBNull
                // for an empty table, Convert.ToDateTime throws InvalidCastException and the catch
                // also returns DateTime.MinValue, so the caller sees the same value either way.
                return Total == null ? DateTime.MinValue : Convert.ToDateTime(Total);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return DateTime.MinValue;
            }
        }
	}
}
