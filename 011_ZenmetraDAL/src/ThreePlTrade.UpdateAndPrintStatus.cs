/*
 * Writes changes to rows of the ThreePlTrade table with parameterized MySQL UPDATE statements that
 * find the row by TradeNo. Update rewrites every column in its SET list from a ThreePlTradeInfo
 * inside the caller's MySqlTransaction and rethrows any failure. UpdatePrintNoForErrMsg and
 * UpdatePrintStatus each change a few columns. They run over a connection string rather than a
 * transaction and turn failures into return values: a message string for the first, false for the
 * second. The three methods share no state; each call builds its own SQL text and parameter array.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;
using MySql.Data.MySqlClient;

namespace Zenmetra.DAL
{
    /// <summary>
    /// ThreePlTrade
    /// </summary>
    public partial class ThreePlTrade
    {
        #region 公共方法
        #region 更新订单内容
        /// <summary>
        /// 更新订单内容
        /// </summary>
        /// <param name="model"></param>
        /// <param name="trans"></param>
        public void Update(ThreePlTradeInfo model, MySqlTransaction trans)
        {

            // The SQL text is the same on every call, and every model value reaches MySQL only
            // through a parameter, so the model's content never becomes part of the statement
            // text.
            StringBuilder strSql = new StringBuilder();
            // Every column in this SET list is overwritten from the model, so the caller must pass
            // a fully populated model; a property left at its default replaces whatever the row
            // held.
            strSql.Append("update threepltrade set ");
            // TradeNo appears both here and in the WHERE clause and is bound by the single
            // @TradeNo parameter. The column is therefore set to the value the row was matched on,
            // and a row's TradeNo never changes through this method.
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
            // CreateTime is rewritten like every other column, so the stored creation time becomes
            // whatever the model carries.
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
            // IsDelete is an ordinary SET column here, so this update can set or clear the flag
            // depending on the model.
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
            // This is the final SET entry and so has no trailing comma. A column added after it
            // needs that comma, a matching parameter at the end of the array and a new assignment
            // index.
            strSql.Append(" ReceiverCity = @ReceiverCity  ");
            // If no row has this TradeNo, nothing is updated. The affected-row count is discarded
            // below, so Update then returns normally with no sign that nothing was written.
            strSql.Append(" where TradeNo=@TradeNo  ");
            // Each entry's name must match a placeholder above, and its position must match the
            // index used in the assignments below. The array follows the SET order, so the two
            // lists can be checked side by side.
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
                   new MySqlParameter("@CreateTime", MySqlDbType.Datetime),
                   new MySqlParameter("@LastUpdateTime", MySqlDbType.Datetime),
                   new MySqlParameter("@EndTime", MySqlDbType.Datetime),
                   new MySqlParameter("@PayTime", MySqlDbType.Datetime),
                   new MySqlParameter("@ConsignTime", MySqlDbType.Datetime),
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
                   new MySqlParameter("@CollectTime", MySqlDbType.Datetime),
                   new MySqlParameter("@ReceiverState", MySqlDbType.VarChar,50),
                   new MySqlParameter("@EsDate", MySqlDbType.Datetime),
                   new MySqlParameter("@DeliveryCps", MySqlDbType.VarChar,100),
                   new MySqlParameter("@DeliveryTime", MySqlDbType.Datetime),
                   new MySqlParameter("@SignTime", MySqlDbType.Datetime),
                   new MySqlParameter("@ErpHold", MySqlDbType.VarChar,50),
                   new MySqlParameter("@TmallDelivery", MySqlDbType.Bit),
                   new MySqlParameter("@EsTime", MySqlDbType.Int32,11),
                   new MySqlParameter("@CnService", MySqlDbType.VarChar,100),
                   new MySqlParameter("@SendTime", MySqlDbType.Datetime),
                   new MySqlParameter("@ReceiverCity", MySqlDbType.VarChar,50)
            };
            // Values are assigned by index, not by name. Inserting a parameter into the middle of
            // the array without shifting these indices puts each later value into the wrong
            // column. Where the types still fit, nothing reports it; otherwise it shows up as a
            // logged and rethrown error.
            parameters[0].Value = model.TradeNo;
            parameters[1].Value = model.ReceiverDistrict;
            parameters[2].Value = model.ReceiverAddress;
            parameters[3].Value = model.ReceiverMobile;
            parameters[4].Value = model.ReceiverName;
            parameters[5].Value = model.ReceiverPhone;
            parameters[6].Value = model.ReceiverZip;
            parameters[7].Value = model.ComboInfo;
            // SellerFlag is bound as Int32, unlike the string-typed remark columns around it.
            parameters[8].Value = model.SellerFlag;
            parameters[9].Value = model.SellerRemark;
            parameters[10].Value = model.TradeRemark;
            parameters[11].Value = model.ShopId;
            parameters[12].Value = model.StateInt;
            parameters[13].Value = model.State;
            parameters[14].Value = model.StateDesc;
            parameters[15].Value = model.Type;
            parameters[16].Value = model.TypeDesc;
            // Indices 17 to 21 are the first Datetime parameters. CollectTime, EsDate,
            // DeliveryTime, SignTime and SendTime follow at 76, 78, 80, 81 and 86, so the types
            // are not grouped together.
            parameters[17].Value = model.CreateTime;
            parameters[18].Value = model.LastUpdateTime;
            parameters[19].Value = model.EndTime;
            parameters[20].Value = model.PayTime;
            parameters[21].Value = model.ConsignTime;
            parameters[22].Value = model.ShopIdent;
            parameters[23].Value = model.InvoiceTitle;
            parameters[24].Value = model.InvoiceContent;
            parameters[25].Value = model.TransportType;
            parameters[26].Value = model.WuliuId;
            // The fee and refund columns from here on are bound as MySqlDbType.Float rather than a
            // decimal type.
            parameters[27].Value = model.DiscountFee;
            parameters[28].Value = model.PayFeePoint;
            parameters[29].Value = model.PayFeeTicket;
            parameters[30].Value = model.PayFeeTotal;
            parameters[31].Value = model.PostFee;
            parameters[32].Value = model.TotalCash;
            parameters[33].Value = model.BuyerIdent;
            parameters[34].Value = model.SellerRecvRefund;
            parameters[35].Value = model.BuyerRecvRefund;
            // GoodsAmount is bound as Int32, while GoodsMoney beside it is Float.
            parameters[36].Value = model.GoodsAmount;
            parameters[37].Value = model.GoodsMoney;
            parameters[38].Value = model.PrintNo;
            parameters[39].Value = model.DlyBillStatus;
            parameters[40].Value = model.ShipBillStatus;
            parameters[41].Value = model.ShipStatus;
            parameters[42].Value = model.DlyCorpCode;
            parameters[43].Value = model.DlyCorp;
            parameters[44].Value = model.BuyerName;
            parameters[45].Value = model.DlyBillNo;
            parameters[46].Value = model.DlyForm;
            parameters[47].Value = model.ColorMark;
            parameters[48].Value = model.GoodsTitle;
            parameters[49].Value = model.OrderTaker;
            // Visible, IsDelete, IsNewAddr, ThreePlTiming and TmallDelivery are bound as Bit,
            // while StepStatus, AuditStatus and IssueStatus use Byte.
            parameters[50].Value = model.Visible;
            parameters[51].Value = model.RefundStatus;
            parameters[52].Value = model.CodFee;
            parameters[53].Value = model.CodStatus;
            parameters[54].Value = model.Memo1;
            parameters[55].Value = model.BuyerRemark;
            parameters[56].Value = model.Memo2;
            parameters[57].Value = model.Source;
            parameters[58].Value = model.CodId;
            parameters[59].Value = model.RegionId;
            parameters[60].Value = model.IsDelete;
            parameters[61].Value = model.StepStatus;
            parameters[62].Value = model.AuditStatus;
            parameters[63].Value = model.IssueStatus;
            parameters[64].Value = model.IsNewAddr;
            parameters[65].Value = model.MailnoPosition;
            parameters[66].Value = model.BuyerEmail;
            parameters[67].Value = model.PackageCenterCode;
            parameters[68].Value = model.PackageCenterName;
            parameters[69].Value = model.RouteCode;
            parameters[70].Value = model.DataJson;
            parameters[71].Value = model.CodeValue;
            parameters[72].Value = model.CodeTitle;
            parameters[73].Value = model.BuyerTaxNo;
            // CutoffMinutes uses Int64 like TradeNo, while EsTime at index 84 is Int32.
            parameters[74].Value = model.CutoffMinutes;
            parameters[75].Value = model.ThreePlTiming;
            parameters[76].Value = model.CollectTime;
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
            // Index 87 is the last assignment and matches ReceiverCity, the final SET column, so a
            // parameter appended to the array would take index 88.
            parameters[87].Value = model.ReceiverCity;

            try
            {
                // The statement runs on trans's connection and inside trans. Nothing is committed
                // here, so the write becomes lasting only when the caller commits.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the caller, which owns trans, learns of
                // the failed write and can roll back instead of committing.
                Logger.Error(ex.ToString());
                // A bare throw rethrows the same exception object and keeps its original stack
                // trace.
                throw;
            }
        }
        #endregion

        #region 更新出错信息
        /// <summary>
        /// 更新订单内容
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdatePrintNoForErrMsg(ThreePlTradeInfo model)
        {


            // Writes only the print, waybill, sorting-centre, route and form columns. It uses its
            // own connection from DbAccess.BelrariaConnString and runs outside any transaction, so it
            // stays committed even if an Update in a caller's transaction is later rolled back.
            // The table is spelled ThreePlTrade here and threepltrade in Update. Both spellings
            // must resolve to the same table, which in MySQL depends on the server's table-name
            // case setting.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            // Only these seven columns change. DlyBillStatus and every other column of the row
            // keep their stored values.
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            // DlyForm is the last SET column and so carries no trailing comma.
            strSql.Append("DlyForm=@DlyForm");
            // The row is found by TradeNo alone, and the same value is bound again at the end of
            // the parameter array.
            strSql.Append(" where TradeNo=@TradeNo ");
            // Unlike Update, the TradeNo parameter comes last here, in the order the counter below
            // fills the slots. These columns are typed MySqlDbType.String, where Update uses
            // VarChar for the same columns.
            MySqlParameter[] parameters = {
                   new MySqlParameter("@PrintNo", MySqlDbType.String,255),
                   new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
                   new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
                   new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
                   new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
                   new MySqlParameter("@RouteCode",  MySqlDbType.String,50),
                   new MySqlParameter("@DlyForm",MySqlDbType.String,50),
                   new MySqlParameter("@TradeNo", MySqlDbType.Int64)            
             };
            // i starts at 0 and advances once per assignment, so each line fills the next array
            // slot. Reordering these lines without reordering the array would pair values with the
            // wrong columns.
            int i = 0;
            // A null property is written as an empty string, not NULL. For example, a model with
            // PrintNo null and DlyBillNo "A1" sets PrintNo to '' and DlyBillNo to 'A1'.
            parameters[i++].Value = model.PrintNo ?? "";
            parameters[i++].Value = model.DlyBillNo??"";
            parameters[i++].Value = model.MailnoPosition ?? "";
            parameters[i++].Value = model.PackageCenterCode ?? "";
            parameters[i++].Value = model.PackageCenterName ?? "";
            parameters[i++].Value = model.RouteCode ?? "";
            parameters[i++].Value = model.DlyForm ?? "";
            // TradeNo gets no fallback value. It fills the final slot, index 7, after i has
            // advanced seven times.
            parameters[i++].Value = model.TradeNo;

            // Any exception from the execution call is caught below and returned as text, so a
            // database error does not propagate to the caller.
            try
            {
                // A positive affected-row count counts as success. A count of zero, as when no row
                // has this TradeNo, leads to the fixed message instead.
                if (MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0)
                {
                    // An empty string means success, so callers must test for an empty result
                    // rather than for null.
                    return "";
                }
                else
                {
                    // This fixed, non-empty message tells the caller that the statement ran but
                    // changed no row. It does not name the TradeNo involved.
                    return "未知失败 请联系技术人员！";
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, goes to the log, while the caller
                // receives only the message.
                Logger.Error(ex.ToString());
                // The caller sees a database failure only as text, so it can tell an exception
                // from the no-row case only by the message content.
                return ex.Message;
            }
        }
        #endregion

        #region 更新订单中的物流单打印状态
        /// <summary>
        /// 更新订单内容
        /// </summary>
        /// <param name="model"></param>
        public bool UpdatePrintStatus(ThreePlTradeInfo model)
        {
            // Changes only DlyBillStatus for one TradeNo. Like UpdatePrintNoForErrMsg, it runs
            // over DbAccess.BelrariaConnString and not in any caller's transaction.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ThreePlTrade set ");
            strSql.Append(" DlyBillStatus=@DlyBillStatus ");
            strSql.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
                   new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
                   new MySqlParameter("@TradeNo",MySqlDbType.Int64)                  
             };
            // Same sequential slot filling as above: DlyBillStatus goes to slot 0 and TradeNo to
            // slot 1.
            int i = 0;
            // The status is taken from the model as it is; no check or mapping is applied before
            // it is written.
            parameters[i++].Value = model.DlyBillStatus;
            parameters[i++].Value = model.TradeNo;
           
            try
            {
                // Returns true only when at least one row is affected, so an unknown TradeNo
                // yields false.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (Exception ex)
            {
                // Only the log keeps the exception's details; the return value carries none of
                // them.
                Logger.Error(ex.ToString());
                // A database error also returns false, so without the log a caller cannot tell a
                // failed statement from a TradeNo that matched no row.
                return false;
            }
        }
        #endregion

        #endregion 公共方法
    }
}
