/*
 * Writes the fields of one ThreePlTradeInfo model back to its row in the threepltrade MySQL table,
 * matching the row by TradeNo. Update builds one fixed UPDATE statement in which every column is a
 * named placeholder. It then fills an array of 88 parameters, each with a declared MySqlDbType,
 * and copies the model's values into them by index. The statement runs while a write lock from
 * DbAccess is held, and the method returns whether any row was affected. A database failure is
 * logged and reported as false rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;
using MySql.Data.MySqlClient;

namespace Zenmetra.DAL
{
    public partial class ThreePlTrade
        {
            /// <summary>
		/// 更新一条数据
		/// </summary>
            public bool Update(ThreePlTradeInfo model)
            {
                // The SQL text is built only from constant fragments, and no model value is ever
                // concatenated into it. Every value reaches the server through the parameter array
                // below, so quotes or other special characters in names, addresses or remarks
                // cannot change the statement.
                StringBuilder strSql = new StringBuilder();
                // Each fragment begins and ends with a space, so joined fragments never run two
                // tokens together. For example, "set " followed by " TradeNo" gives "set
                // TradeNo", and the extra space is harmless.
                strSql.Append("update threepltrade set ");
                // @TradeNo is used both here and in the where clause, and a named parameter binds
                // to every occurrence. The column is therefore written back with the value the row
                // was matched on, so this method never changes a trade's number.
                strSql.Append(" TradeNo = @TradeNo , ");
                strSql.Append(" ReceiverDistrict = @ReceiverDistrict , ");
                strSql.Append(" ReceiverAddress = @ReceiverAddress , ");
                strSql.Append(" ReceiverMobile = @ReceiverMobile , ");
                strSql.Append(" ReceiverName = @ReceiverName , ");
                strSql.Append(" ReceiverPhone = @ReceiverPhone , ");
                strSql.Append(" ReceiverZip = @ReceiverZip , ");
                strSql.Append(" ComboInfo = @ComboInfo , ");
                strSql.Append(" SellerFlag = @SellerFlag , ");
                strSql.Append(" SellerRemark = @SellerRemark , ");
                strSql.Append(" TradeRemark = @TradeRemark , ");
                strSql.Append(" ShopId = @ShopId , ");
                strSql.Append(" StateInt = @StateInt , ");
                strSql.Append(" State = @State , ");
                strSql.Append(" StateDesc = @StateDesc , ");
                strSql.Append(" Type = @Type , ");
                strSql.Append(" TypeDesc = @TypeDesc , ");
                strSql.Append(" CreateTime = @CreateTime , ");
                strSql.Append(" LastUpdateTime = @LastUpdateTime , ");
                strSql.Append(" EndTime = @EndTime , ");
                strSql.Append(" PayTime = @PayTime , ");
                strSql.Append(" ConsignTime = @ConsignTime , ");
                strSql.Append(" ShopIdent = @ShopIdent , ");
                strSql.Append(" InvoiceTitle = @InvoiceTitle , ");
                strSql.Append(" InvoiceContent = @InvoiceContent , ");
                strSql.Append(" TransportType = @TransportType , ");
                strSql.Append(" WuliuId = @WuliuId , ");
                strSql.Append(" DiscountFee = @DiscountFee , ");
                strSql.Append(" PayFeePoint = @PayFeePoint , ");
                strSql.Append(" PayFeeTicket = @PayFeeTicket , ");
                strSql.Append(" PayFeeTotal = @PayFeeTotal , ");
                strSql.Append(" PostFee = @PostFee , ");
                strSql.Append(" TotalCash = @TotalCash , ");
                strSql.Append(" BuyerIdent = @BuyerIdent , ");
                strSql.Append(" SellerRecvRefund = @SellerRecvRefund , ");
                strSql.Append(" BuyerRecvRefund = @BuyerRecvRefund , ");
                strSql.Append(" GoodsAmount = @GoodsAmount , ");
                strSql.Append(" GoodsMoney = @GoodsMoney , ");
                strSql.Append(" PrintNo = @PrintNo , ");
                strSql.Append(" DlyBillStatus = @DlyBillStatus , ");
                strSql.Append(" ShipBillStatus = @ShipBillStatus , ");
                strSql.Append(" ShipStatus = @ShipStatus , ");
                strSql.Append(" DlyCorpCode = @DlyCorpCode , ");
                strSql.Append(" DlyCorp = @DlyCorp , ");
                strSql.Append(" BuyerName = @BuyerName , ");
                strSql.Append(" DlyBillNo = @DlyBillNo , ");
                strSql.Append(" DlyForm = @DlyForm , ");
                strSql.Append(" ColorMark = @ColorMark , ");
                strSql.Append(" GoodsTitle = @GoodsTitle , ");
                strSql.Append(" OrderTaker = @OrderTaker , ");
                strSql.Append(" Visible = @Visible , ");
                strSql.Append(" RefundStatus = @RefundStatus , ");
                strSql.Append(" CodFee = @CodFee , ");
                strSql.Append(" CodStatus = @CodStatus , ");
                strSql.Append(" Memo1 = @Memo1 , ");
                strSql.Append(" BuyerRemark = @BuyerRemark , ");
                strSql.Append(" Memo2 = @Memo2 , ");
                strSql.Append(" Source = @Source , ");
                strSql.Append(" CodId = @CodId , ");
                strSql.Append(" RegionId = @RegionId , ");
                strSql.Append(" IsDelete = @IsDelete , ");
                strSql.Append(" StepStatus = @StepStatus , ");
                strSql.Append(" AuditStatus = @AuditStatus , ");
                strSql.Append(" IssueStatus = @IssueStatus , ");
                strSql.Append(" IsNewAddr = @IsNewAddr , ");
                strSql.Append(" MailnoPosition = @MailnoPosition , ");
                strSql.Append(" BuyerEmail = @BuyerEmail , ");
                strSql.Append(" PackageCenterCode = @PackageCenterCode , ");
                strSql.Append(" PackageCenterName = @PackageCenterName , ");
                strSql.Append(" RouteCode = @RouteCode , ");
                strSql.Append(" DataJson = @DataJson , ");
                strSql.Append(" CodeValue = @CodeValue , ");
                strSql.Append(" CodeTitle = @CodeTitle , ");
                strSql.Append(" BuyerTaxNo = @BuyerTaxNo , ");
                strSql.Append(" CutoffMinutes = @CutoffMinutes , ");
                strSql.Append(" ThreePlTiming = @ThreePlTiming , ");
                strSql.Append(" CollectTime = @CollectTime , ");
                strSql.Append(" ReceiverState = @ReceiverState , ");
                strSql.Append(" EsDate = @EsDate , ");
                strSql.Append(" DeliveryCps = @DeliveryCps , ");
                strSql.Append(" DeliveryTime = @DeliveryTime , ");
                strSql.Append(" SignTime = @SignTime , ");
                strSql.Append(" ErpHold = @ErpHold , ");
                strSql.Append(" TmallDelivery = @TmallDelivery , ");
                strSql.Append(" EsTime = @EsTime , ");
                strSql.Append(" CnService = @CnService , ");
                strSql.Append(" SendTime = @SendTime , ");
                // This is the only assignment without a trailing comma. A new column appended
                // after it needs a comma added here, and the new last entry must not end with one.
                // Otherwise the statement reads "ReceiverCity = @ReceiverCity NewCol = ..." or
                // ends with ", where", and MySQL rejects it as a syntax error.
                strSql.Append(" ReceiverCity = @ReceiverCity  ");
                // When no row has this TradeNo, nothing is written and the affected count is zero,
                // so the method returns false. When more than one row shares the number, every one
                // of them receives the same values.
                strSql.Append(" where TradeNo=@TradeNo  ");
                // Names bind these parameters to the placeholders, so their order in the SQL text
                // does not matter. Their order in this array does matter, because the assignments
                // below address them by index. For example, @ShopId is element 11, so
                // parameters[11] must receive model.ShopId. Each entry fixes the MySqlDbType used
                // for its column, and string entries also carry a size.
                MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64,20),
					new MySqlParameter("@ReceiverDistrict", MySqlDbType.VarChar,50),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.VarChar,255),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.VarChar,255),
					new MySqlParameter("@ReceiverName", MySqlDbType.VarChar,50),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.VarChar,50),
					new MySqlParameter("@ReceiverZip", MySqlDbType.VarChar,50),
					new MySqlParameter("@ComboInfo", MySqlDbType.VarChar,255),
					new MySqlParameter("@SellerFlag", MySqlDbType.Int32,11),
					new MySqlParameter("@SellerRemark", MySqlDbType.VarChar,1000),
					new MySqlParameter("@TradeRemark", MySqlDbType.VarChar,1000),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
					new MySqlParameter("@StateInt", MySqlDbType.Int32,11),
					new MySqlParameter("@State", MySqlDbType.VarChar,50),
					new MySqlParameter("@StateDesc", MySqlDbType.VarChar,255),
					new MySqlParameter("@Type", MySqlDbType.VarChar,50),
					new MySqlParameter("@TypeDesc", MySqlDbType.VarChar,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
					new MySqlParameter("@EndTime", MySqlDbType.DateTime),
					new MySqlParameter("@PayTime", MySqlDbType.DateTime),
					new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,255),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.VarChar,255),
					new MySqlParameter("@InvoiceContent", MySqlDbType.VarChar,300),
					new MySqlParameter("@TransportType", MySqlDbType.VarChar,50),
					new MySqlParameter("@WuliuId", MySqlDbType.VarChar,50),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@PayFeePoint", MySqlDbType.Float),
					new MySqlParameter("@PayFeeTicket", MySqlDbType.Float),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
					new MySqlParameter("@PostFee", MySqlDbType.Float),
					new MySqlParameter("@TotalCash", MySqlDbType.Float),
					new MySqlParameter("@BuyerIdent", MySqlDbType.VarChar,50),
					new MySqlParameter("@SellerRecvRefund", MySqlDbType.Float),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
					new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
					new MySqlParameter("@PrintNo", MySqlDbType.VarChar,255),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32,11),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int32,11),
					new MySqlParameter("@ShipStatus", MySqlDbType.Int32,11),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.VarChar,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.VarChar,50),
					new MySqlParameter("@BuyerName", MySqlDbType.VarChar,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.VarChar,50),
					new MySqlParameter("@DlyForm", MySqlDbType.VarChar,50),
					new MySqlParameter("@ColorMark", MySqlDbType.Int32,11),
					new MySqlParameter("@GoodsTitle", MySqlDbType.VarChar,255),
					new MySqlParameter("@OrderTaker", MySqlDbType.VarChar,50),
					new MySqlParameter("@Visible", MySqlDbType.Bit),
					new MySqlParameter("@RefundStatus", MySqlDbType.Int32,11),
					new MySqlParameter("@CodFee", MySqlDbType.Float),
					new MySqlParameter("@CodStatus", MySqlDbType.VarChar,50),
					new MySqlParameter("@Memo1", MySqlDbType.VarChar,255),
					new MySqlParameter("@BuyerRemark", MySqlDbType.VarChar,1000),
					new MySqlParameter("@Memo2", MySqlDbType.VarChar,255),
					new MySqlParameter("@Source", MySqlDbType.Int32,11),
					new MySqlParameter("@CodId", MySqlDbType.VarChar,50),
					new MySqlParameter("@RegionId", MySqlDbType.Int32,11),
					new MySqlParameter("@IsDelete", MySqlDbType.Bit),
					new MySqlParameter("@StepStatus", MySqlDbType.Byte),
					new MySqlParameter("@AuditStatus", MySqlDbType.Byte),
					new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
					new MySqlParameter("@IsNewAddr", MySqlDbType.Bit),
					new MySqlParameter("@MailnoPosition", MySqlDbType.VarChar,50),
					new MySqlParameter("@BuyerEmail", MySqlDbType.VarChar,100),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.VarChar,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.VarChar,50),
					new MySqlParameter("@RouteCode", MySqlDbType.VarChar,50),
					new MySqlParameter("@DataJson", MySqlDbType.VarChar,500),
					new MySqlParameter("@CodeValue", MySqlDbType.VarChar,100),
					new MySqlParameter("@CodeTitle", MySqlDbType.VarChar,100),
					new MySqlParameter("@BuyerTaxNo", MySqlDbType.VarChar,64),
					new MySqlParameter("@CutoffMinutes", MySqlDbType.Int64,20),
					new MySqlParameter("@ThreePlTiming", MySqlDbType.Bit),
					new MySqlParameter("@CollectTime", MySqlDbType.DateTime),
					new MySqlParameter("@ReceiverState", MySqlDbType.VarChar,50),
					new MySqlParameter("@EsDate", MySqlDbType.DateTime),
					new MySqlParameter("@DeliveryCps", MySqlDbType.VarChar,100),
					new MySqlParameter("@DeliveryTime", MySqlDbType.DateTime),
					new MySqlParameter("@SignTime", MySqlDbType.DateTime),
					new MySqlParameter("@ErpHold", MySqlDbType.VarChar,50),
					new MySqlParameter("@TmallDelivery", MySqlDbType.Bit),
					new MySqlParameter("@EsTime", MySqlDbType.Int32,11),
					new MySqlParameter("@CnService", MySqlDbType.VarChar,100),
					new MySqlParameter("@SendTime", MySqlDbType.DateTime),
					new MySqlParameter("@ReceiverCity", MySqlDbType.VarChar,50)};
                // Values are matched to parameters purely by position. Inserting a new parameter
                // after @ReceiverZip would make it element 7, pushing ComboInfo to element 8 and
                // shifting every later column by one. Such a shift does not fail at compile time.
                // This runs before the try block, so a null model throws here and the exception
                // reaches the caller instead of being logged.
                parameters[0].Value = model.TradeNo;
                // The district, address, mobile and name strings are passed exactly as the model
                // holds them, with no replacement of null.
                parameters[1].Value = model.ReceiverDistrict;
                parameters[2].Value = model.ReceiverAddress;
                parameters[3].Value = model.ReceiverMobile;
                parameters[4].Value = model.ReceiverName;
                // For strings written with this pattern, a null in the model becomes an empty
                // string. The column then stores "" instead of NULL, and code that reads the row
                // back sees no difference between "never set" and "set to empty".
                parameters[5].Value = model.ReceiverPhone == null ? "" : model.ReceiverPhone;
                parameters[6].Value = model.ReceiverZip == null ? "" : model.ReceiverZip;
                parameters[7].Value = model.ComboInfo == null ? "" : model.ComboInfo;
                // Numeric, boolean and byte fields such as SellerFlag are assigned directly with
                // no defaulting. Whatever the model holds is what the column receives.
                parameters[8].Value = model.SellerFlag;
                parameters[9].Value = model.SellerRemark == null ? "" : model.SellerRemark;
                parameters[10].Value = model.TradeRemark == null ? "" : model.TradeRemark;
                parameters[11].Value = model.ShopId;
                parameters[12].Value = model.StateInt;
                parameters[13].Value = model.State == null ? "" : model.State;
                parameters[14].Value = model.StateDesc == null ? "" : model.StateDesc;
                parameters[15].Value = model.Type == null ? "" : model.Type;
                parameters[16].Value = model.TypeDesc == null ? "" : model.TypeDesc;
                // The five timestamps are copied as they are, and the parameters declare them as
                // MySqlDbType.DateTime. Nothing here checks that the times are in order or fall in
                // any range.
                parameters[17].Value = model.CreateTime;
                parameters[18].Value = model.LastUpdateTime;
                parameters[19].Value = model.EndTime;
                parameters[20].Value = model.PayTime;
                parameters[21].Value = model.ConsignTime;
                parameters[22].Value = model.ShopIdent == null ? "" : model.ShopIdent;
                parameters[23].Value = model.InvoiceTitle == null ? "" : model.InvoiceTitle;
                parameters[24].Value = model.InvoiceContent == null ? "" : model.InvoiceContent;
                parameters[25].Value = model.TransportType == null ? "" : model.TransportType;
                parameters[26].Value = model.WuliuId == null ? "" : model.WuliuId;
                // The money fields from here on, plus SellerRecvRefund, BuyerRecvRefund,
                // GoodsMoney and CodFee, are all bound as MySqlDbType.Float.
                parameters[27].Value = model.DiscountFee;
                parameters[28].Value = model.PayFeePoint;
                parameters[29].Value = model.PayFeeTicket;
                parameters[30].Value = model.PayFeeTotal;
                parameters[31].Value = model.PostFee;
                parameters[32].Value = model.TotalCash;
                parameters[33].Value = model.BuyerIdent == null ? "" : model.BuyerIdent;
                parameters[34].Value = model.SellerRecvRefund;
                parameters[35].Value = model.BuyerRecvRefund;
                parameters[36].Value = model.GoodsAmount;
                parameters[37].Value = model.GoodsMoney;
                parameters[38].Value = model.PrintNo == null ? "" : model.PrintNo;
                parameters[39].Value = model.DlyBillStatus;
                parameters[40].Value = model.ShipBillStatus;
                parameters[41].Value = model.ShipStatus;
                parameters[42].Value = model.DlyCorpCode == null ? "" : model.DlyCorpCode;
                parameters[43].Value = model.DlyCorp == null ? "" : model.DlyCorp;
                parameters[44].Value = model.BuyerName == null ? "" : model.BuyerName;
                parameters[45].Value = model.DlyBillNo == null ? "" : model.DlyBillNo;
                parameters[46].Value = model.DlyForm == null ? "" : model.DlyForm;
                parameters[47].Value = model.ColorMark;
                parameters[48].Value = model.GoodsTitle == null ? "" : model.GoodsTitle;
                parameters[49].Value = model.OrderTaker == null ? "" : model.OrderTaker;
                parameters[50].Value = model.Visible;
                parameters[51].Value = model.RefundStatus;
                parameters[52].Value = model.CodFee;
                parameters[53].Value = model.CodStatus == null ? "" : model.CodStatus;
                parameters[54].Value = model.Memo1 == null ? "" : model.Memo1;
                parameters[55].Value = model.BuyerRemark == null ? "" : model.BuyerRemark;
                parameters[56].Value = model.Memo2 == null ? "" : model.Memo2;
                parameters[57].Value = model.Source;
                parameters[58].Value = model.CodId == null ? "" : model.CodId;
                parameters[59].Value = model.RegionId;
                parameters[60].Value = model.IsDelete;
                // StepStatus, AuditStatus and IssueStatus use parameters declared as
                // MySqlDbType.Byte, and the model values are assigned to them directly.
                parameters[61].Value = model.StepStatus;
                parameters[62].Value = model.AuditStatus;
                parameters[63].Value = model.IssueStatus;
                parameters[64].Value = model.IsNewAddr;
                parameters[65].Value = model.MailnoPosition == null ? "" : model.MailnoPosition;
                parameters[66].Value = model.BuyerEmail == null ? "" : model.BuyerEmail;
                parameters[67].Value = model.PackageCenterCode == null ? "" : model.PackageCenterCode;
                parameters[68].Value = model.PackageCenterName == null ? "" : model.PackageCenterName;
                parameters[69].Value = model.RouteCode == null ? "" : model.RouteCode;
                parameters[70].Value = model.DataJson == null ? "" : model.DataJson;
                parameters[71].Value = model.CodeValue == null ? "" : model.CodeValue;
                parameters[72].Value = model.CodeTitle == null ? "" : model.CodeTitle;
                parameters[73].Value = model.BuyerTaxNo == null ? "" : model.BuyerTaxNo;
                // CutoffMinutes is bound as MySqlDbType.Int64, the same parameter type as TradeNo,
                // unlike the other integer columns here, which use Int32.
                parameters[74].Value = model.CutoffMinutes;
                parameters[75].Value = model.ThreePlTiming;
                parameters[76].Value = model.CollectTime;
                // ReceiverState, DeliveryCps, ErpHold, CnService and ReceiverCity are assigned
                // without the empty-string substitution. A null in any of them goes to the
                // provider unchanged rather than becoming "".
                parameters[77].Value = model.ReceiverState;
                parameters[78].Value = model.EsDate;
                parameters[79].Value = model.DeliveryCps;
                parameters[80].Value = model.DeliveryTime;
                parameters[81].Value = model.SignTime;
                parameters[82].Value = model.ErpHold;
                parameters[83].Value = model.TmallDelivery;
                parameters[84].Value = model.EsTime;
                parameters[85].Value = model.CnService;
                parameters[86].Value = model.SendTime;
                // Index 87 is the last element of the 88-entry array. An assignment to
                // parameters[88] would throw IndexOutOfRangeException before any SQL runs.
                parameters[87].Value = model.ReceiverCity;

                // Only taking the lock and running the statement are inside this try. Failures
                // while building the statement or reading the model propagate to the caller.
                try
                {
                    // The write lock comes from DbAccess and is held only while the statement
                    // executes. The using block disposes it on every exit path, including the
                    // return below and a thrown exception. Disposal runs before the catch block,
                    // so the lock is already released when the error is logged.
                    using (MySqlWriteLock myLock = DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        // ExecuteNonQuery runs the text command against
                        // DbAccess.BelrariaConnString and returns an affected-row count, which
                        // becomes true when it is above zero. Whether a matching row whose values
                        // are all unchanged counts as affected depends on how the connection
                        // reports affected rows.
                        return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
                    }
                }
                catch (Exception ex)
                {
                    // The whole exception text, including its stack trace, goes to the error log,
                    // because the caller receives only a boolean.
                    Logger.Error(ex.ToString());
                    // Any exception, including one raised while acquiring the lock, ends here as
                    // false. This is the same result as when no row matched, so callers cannot
                    // tell a database failure from a missing trade.
                    return false;
                }
            }
        }
    }
