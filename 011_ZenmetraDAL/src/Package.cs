/*
 * Reads and writes the package table in MySQL through MySqlHelperUtil, using
 * DbAccess.BelrariaConnString for every connection it opens itself. The basic methods map
 * PackageInfo to parameterised INSERT and UPDATE statements, and read rows back through
 * DataRowToModel, which is shared by every query that joins package to mergedtrade. The extension
 * methods run multi-step work inside one MySqlTransaction: they build mergedtrade rows, packages
 * and package items from trades, split and merge packages, delete packages softly or for good, and
 * raise package and merged-trade status once all their trades are finished. Overloads that take a
 * MySqlTransaction run on the caller's connection and leave commit and rollback to the caller. The
 * other methods open and close their own connection on each call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;

using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	/// <summary>
	/// Has no instance fields; the only shared member is the static logger. Each method builds its
	/// own command text and parameter array, so instances such as the one SaveSplitResult creates
	/// carry no state from one call to the next.
	/// </summary>
	public class Package
	{
        /// <summary>
        /// One log4net logger for the declaring type, shared by all instances. The catch blocks
        /// write to it before they rethrow or before they turn the failure into false, 0 or an
        /// empty result.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region  BasicMethod
        
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(long packageId)
		{
			// Counts rows with the given PackageId; the id goes in as a bound Int64 parameter, not
			// as text in the SQL.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from package");
			strSql.Append(" where PackageId=@PackageId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)			};
			parameters[0].Value = packageId;

			// The count query and its parameter go to MySqlHelperUtil.Exists, and its result is
			// returned unchanged, so what counts as existing is decided there.
			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
		}
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool ExistsDlyBillNo(string strWhere)
        {
            // Unlike Exists, the condition here is raw SQL text from the caller and is appended
            // verbatim after "where"; nothing in this method restricts it to the DlyBillNo column.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from package");
            // A blank or whitespace-only condition drops the WHERE clause, so the count runs over
            // the whole package table. A null strWhere throws on Trim before any query is sent.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public long Add(Zenmetra.Models.PackageInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into package(");
            // The column list, the @-placeholder list below and the parameter array must stay in
            // the same order, because values are later assigned by position through the running
            // index i, not by parameter name.
            strSql.Append("MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,Status,IssueStatus)");
			strSql.Append(" values (");
            strSql.Append("@MergedId,@InvoiceTitle,@DiscountFee,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecv,@BuyerRecvRefund,@GoodsAmount,@GoodsMoney,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@MailnoPosition,@PackageCenterCode,@PackageCenterName,@DlyForm,@GoodsTitle,@RefundStatus,@CodFee,@CodStatus,@Memo1,@Memo2,@IsDelete,@ConsignTime,@LastUpdateTime,@Status,@IssueStatus)");
			// Amounts are bound as MySqlDbType.Float even though DataRowToModel reads them back as
			// decimal, and the three status fields and IssueStatus are bound as single bytes.
			MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64,8),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
					new MySqlParameter("@PostFee", MySqlDbType.Float),
					new MySqlParameter("@TotalCash", MySqlDbType.Float),
					new MySqlParameter("@SellerRecv", MySqlDbType.Float),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
					new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
					new MySqlParameter("@PrintNo", MySqlDbType.Int64,8),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@GoodsTitle", MySqlDbType.String,255),
					new MySqlParameter("@RefundStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@CodFee", MySqlDbType.Float),
					new MySqlParameter("@CodStatus", MySqlDbType.String,50),
					new MySqlParameter("@Memo1", MySqlDbType.String,255),
					new MySqlParameter("@Memo2", MySqlDbType.String,255),
					new MySqlParameter("@IsDelete", MySqlDbType.Bit,1),
					new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
                    new MySqlParameter("@Status", MySqlDbType.Byte,1),
                    new MySqlParameter("@IssueStatus", MySqlDbType.Byte,1)};
			// i walks the parameter array in declaration order. Adding a column means adding it at
			// the same position in the column list, the placeholder list, the array and this
			// sequence, or each later value lands in the wrong column.
			int i = 0;
			parameters[i++].Value = model.MergedId;
			parameters[i++].Value = model.InvoiceTitle;
			parameters[i++].Value = model.DiscountFee;
			parameters[i++].Value = model.PayFeeTotal;
			parameters[i++].Value = model.PostFee;
			parameters[i++].Value = model.TotalCash;
			parameters[i++].Value = model.SellerRecv;
			parameters[i++].Value = model.BuyerRecvRefund;
			parameters[i++].Value = model.GoodsAmount;
			parameters[i++].Value = model.GoodsMoney;
			parameters[i++].Value = model.PrintNo;
            parameters[i++].Value = model.DlyBillStatus;
            parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.ShipStatus;			
            parameters[i++].Value = model.DlyCorpCode;
			parameters[i++].Value = model.DlyCorp;
			parameters[i++].Value = model.DlyBillNo;
			parameters[i++].Value = model.MailnoPosition;
			parameters[i++].Value = model.PackageCenterCode;
			parameters[i++].Value = model.PackageCenterName;
			parameters[i++].Value = model.DlyForm;
			parameters[i++].Value = model.GoodsTitle;
			parameters[i++].Value = model.RefundStatus;
			parameters[i++].Value = model.CodFee;
			parameters[i++].Value = model.CodStatus;
			parameters[i++].Value = model.Memo1;
			parameters[i++].Value = model.Memo2;
			parameters[i++].Value = model.IsDelete;
			parameters[i++].Value = model.ConsignTime;
            parameters[i++].Value = model.LastUpdateTime;

            parameters[i++].Value = model.Status;
            parameters[i++].Value = model.IssueStatus;
            // The semicolon lets a second statement follow the INSERT in the same command text, so
            // both run on one connection in one round trip.
            strSql.Append(";");

            // LAST_INSERT_ID() is per connection in MySQL, so running it in the same command as
            // the INSERT gives this insert's id. "FROM package limit 1" yields one row, which is
            // the case here because the row just inserted exists.
            strSql.Append("SELECT LAST_INSERT_ID() FROM `package` limit 1;");
            // ExecuteScalar returns the first column of the first result row. With the two
            // statements batched, that is the value of the trailing SELECT.
            object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);

            // Convert.ToInt64 turns the scalar, whatever numeric type the driver returns, into the
            // long id that callers such as CreatePackage use as the foreign key for package items.
            return Convert.ToInt64(obj);
		}
        /// <summary>
        /// Same insert as Add(model), but run on the caller's transaction so that the new row
        /// commits or rolls back together with the caller's other statements. CreatePackage and
        /// SaveSplitResult call it inside their own transactions.
        /// </summary>
        public long Add(Zenmetra.Models.PackageInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into package(");
            // Must stay identical in column order to the other Add, the two full Update methods
            // and the parameter array below. The positional assignments rely on that order.
            strSql.Append("MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,Status,IssueStatus)");
            strSql.Append(" values (");
            strSql.Append("@MergedId,@InvoiceTitle,@DiscountFee,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecv,@BuyerRecvRefund,@GoodsAmount,@GoodsMoney,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@MailnoPosition,@PackageCenterCode,@PackageCenterName,@DlyForm,@GoodsTitle,@RefundStatus,@CodFee,@CodStatus,@Memo1,@Memo2,@IsDelete,@ConsignTime,@LastUpdateTime,@Status,@IssueStatus)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64,8),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
					new MySqlParameter("@PostFee", MySqlDbType.Float),
					new MySqlParameter("@TotalCash", MySqlDbType.Float),
					new MySqlParameter("@SellerRecv", MySqlDbType.Float),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
					new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
					new MySqlParameter("@PrintNo", MySqlDbType.Int64,8),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@GoodsTitle", MySqlDbType.String,255),
					new MySqlParameter("@RefundStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@CodFee", MySqlDbType.Float),
					new MySqlParameter("@CodStatus", MySqlDbType.String,50),
					new MySqlParameter("@Memo1", MySqlDbType.String,255),
					new MySqlParameter("@Memo2", MySqlDbType.String,255),
					new MySqlParameter("@IsDelete", MySqlDbType.Bit,1),
					new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
                    new MySqlParameter("@Status", MySqlDbType.Byte,1),
                    new MySqlParameter("@IssueStatus", MySqlDbType.Byte,1)};
            // The try covers only the value assignments and the execute call; it exists to log the
            // failure before passing it on.
            try
            {
                int i = 0;
                parameters[i++].Value = model.MergedId;
                parameters[i++].Value = model.InvoiceTitle;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.PayFeeTotal;
                parameters[i++].Value = model.PostFee;
                parameters[i++].Value = model.TotalCash;
                parameters[i++].Value = model.SellerRecv;
                parameters[i++].Value = model.BuyerRecvRefund;
                parameters[i++].Value = model.GoodsAmount;
                parameters[i++].Value = model.GoodsMoney;
                parameters[i++].Value = model.PrintNo;
                parameters[i++].Value = model.DlyBillStatus;
                parameters[i++].Value = model.ShipBillStatus;
                parameters[i++].Value = model.ShipStatus;
                parameters[i++].Value = model.DlyCorpCode;
                parameters[i++].Value = model.DlyCorp;
                parameters[i++].Value = model.DlyBillNo;
                parameters[i++].Value = model.MailnoPosition;
                parameters[i++].Value = model.PackageCenterCode;
                parameters[i++].Value = model.PackageCenterName;
                parameters[i++].Value = model.DlyForm;
                parameters[i++].Value = model.GoodsTitle;
                parameters[i++].Value = model.RefundStatus;
                parameters[i++].Value = model.CodFee;
                parameters[i++].Value = model.CodStatus;
                parameters[i++].Value = model.Memo1;
                parameters[i++].Value = model.Memo2;
                parameters[i++].Value = model.IsDelete;
                parameters[i++].Value = model.ConsignTime;
                parameters[i++].Value = model.LastUpdateTime;

                parameters[i++].Value = model.Status;
                parameters[i++].Value = model.IssueStatus;
                strSql.Append(";");

                // Same batched LAST_INSERT_ID() read as the other Add. Here it runs on trans's
                // connection, so the id belongs to this insert even while the transaction is still
                // open.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `package` limit 1;");
                // This overload of ExecuteScalar takes the transaction itself rather than a
                // connection string, so the command runs on the connection that the transaction
                // already holds.
                object obj = MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);

                return Convert.ToInt64(obj);
            }
            catch (Exception ex)
            {
                // The exception is logged here and then rethrown, so callers such as CreatePackage
                // still reach their own rollback path.
                Logger.Error(ex.ToString());
                throw ex;
            }

        }
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(Zenmetra.Models.PackageInfo model)
		{
			// Overwrites every column of one package row, matched by PackageId, with the model's
			// values. Fields the caller left at defaults are written as those defaults, not
			// skipped.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update package set ");
			strSql.Append("MergedId=@MergedId,");
            strSql.Append("InvoiceTitle=@InvoiceTitle,");
			strSql.Append("DiscountFee=@DiscountFee,");
			strSql.Append("PayFeeTotal=@PayFeeTotal,");
			strSql.Append("PostFee=@PostFee,");
			strSql.Append("TotalCash=@TotalCash,");
			strSql.Append("SellerRecv=@SellerRecv,");
			strSql.Append("BuyerRecvRefund=@BuyerRecvRefund,");
			strSql.Append("GoodsAmount=@GoodsAmount,");
			strSql.Append("GoodsMoney=@GoodsMoney,");
			strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("ShipBillStatus=@ShipBillStatus,");
			strSql.Append("ShipStatus=@ShipStatus,");
			strSql.Append("DlyCorpCode=@DlyCorpCode,");
			strSql.Append("DlyCorp=@DlyCorp,");
			strSql.Append("DlyBillNo=@DlyBillNo,");
			strSql.Append("MailnoPosition=@MailnoPosition,");
			strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
			strSql.Append("DlyForm=@DlyForm,");
			strSql.Append("GoodsTitle=@GoodsTitle,");
			strSql.Append("RefundStatus=@RefundStatus,");
			strSql.Append("CodFee=@CodFee,");
			strSql.Append("CodStatus=@CodStatus,");
			strSql.Append("Memo1=@Memo1,");
			strSql.Append("Memo2=@Memo2,");
			strSql.Append("IsDelete=@IsDelete,");
            strSql.Append("ConsignTime=@ConsignTime,");

            strSql.Append("LastUpdateTime=@LastUpdateTime,");
            strSql.Append("Status=@Status,");
            strSql.Append("IssueStatus=@IssueStatus");
			// PackageId appears only in the WHERE clause, which is why its parameter is last in
			// the array below.
			strSql.Append(" where PackageId=@PackageId");
			MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64,8),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
					new MySqlParameter("@PostFee", MySqlDbType.Float),
					new MySqlParameter("@TotalCash", MySqlDbType.Float),
					new MySqlParameter("@SellerRecv", MySqlDbType.Float),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
					new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
					new MySqlParameter("@PrintNo", MySqlDbType.Int64,8),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@ShipStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@GoodsTitle", MySqlDbType.String,255),
					new MySqlParameter("@RefundStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@CodFee", MySqlDbType.Float),
					new MySqlParameter("@CodStatus", MySqlDbType.String,50),
					new MySqlParameter("@Memo1", MySqlDbType.String,255),
					new MySqlParameter("@Memo2", MySqlDbType.String,255),
					new MySqlParameter("@IsDelete", MySqlDbType.Bit,1),
                    new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
                    new MySqlParameter("@Status", MySqlDbType.Byte,1),
                    new MySqlParameter("@IssueStatus", MySqlDbType.Byte,1),
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)};
			// The assignment order must match the parameter array exactly. PackageId is assigned
			// last to line up with its position at the end of the array.
			int i = 0;
			parameters[i++].Value = model.MergedId;
			parameters[i++].Value = model.InvoiceTitle;
			parameters[i++].Value = model.DiscountFee;
			parameters[i++].Value = model.PayFeeTotal;
			parameters[i++].Value = model.PostFee;
			parameters[i++].Value = model.TotalCash;
			parameters[i++].Value = model.SellerRecv;
			parameters[i++].Value = model.BuyerRecvRefund;
			parameters[i++].Value = model.GoodsAmount;
			parameters[i++].Value = model.GoodsMoney;
			parameters[i++].Value = model.PrintNo;
            parameters[i++].Value = model.DlyBillStatus;
            parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.ShipStatus;
			parameters[i++].Value = model.DlyCorpCode;
			parameters[i++].Value = model.DlyCorp;
			parameters[i++].Value = model.DlyBillNo;
            parameters[i++].Value = model.MailnoPosition;
			parameters[i++].Value = model.PackageCenterCode;
            parameters[i++].Value = model.PackageCenterName;
			parameters[i++].Value = model.DlyForm;
			parameters[i++].Value = model.GoodsTitle;
			parameters[i++].Value = model.RefundStatus;
			parameters[i++].Value = model.CodFee;
			parameters[i++].Value = model.CodStatus;
			parameters[i++].Value = model.Memo1;
			parameters[i++].Value = model.Memo2;
			parameters[i++].Value = model.IsDelete;
			parameters[i++].Value = model.ConsignTime;

            parameters[i++].Value = model.LastUpdateTime;
            parameters[i++].Value = model.Status;
            parameters[i++].Value = model.IssueStatus;
			parameters[i++].Value = model.PackageId;

            // Uses a fresh connection and no transaction; the statement commits on its own.
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			// rows is the count reported by the driver. false means no row was reported for this
			// PackageId, for example when the id does not exist. A database error is not caught
			// here and reaches the caller as an exception.
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool UpdateDlyBillNo(Zenmetra.Models.PackageInfo model)
        {
            // Writes only the waybill-related fields (DlyBillNo, MailnoPosition,
            // PackageCenterCode, PackageCenterName) for one PackageId and leaves every other
            // column as it is.
            StringBuilder strSql = new StringBuilder();

            strSql.Append("update package set ");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName");
            strSql.Append(" where PackageId=@PackageId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
                    new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)};
            // Positions 0 to 4 match the order of the SET clause and then the WHERE key, so the
            // indexes must be changed together if a field is added.
            parameters[0].Value = model.DlyBillNo;
            parameters[1].Value = model.MailnoPosition;
            parameters[2].Value = model.PackageCenterCode;
            parameters[3].Value = model.PackageCenterName;
            parameters[4].Value = model.PackageId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Returns true when the driver reports at least one row for the statement; otherwise
            // false.
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool UpdatePrintNo(Zenmetra.Models.PackageInfo model)
        {
            // Writes only PrintNo and DlyForm for one PackageId; the rest of the row is unchanged.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update package set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyForm=@DlyForm");
            strSql.Append(" where PackageId=@PackageId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PrintNo", MySqlDbType.Int64,8),
                    new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)};
            parameters[0].Value = model.PrintNo;
            parameters[1].Value = model.DlyForm;
            parameters[2].Value = model.PackageId;

            // Runs on its own connection without a transaction, like the other single-purpose
            // update methods.
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sets only IssueStatus for one package. With no transaction it runs on a fresh
        /// connection; with one it joins the caller's transaction and connection.
        /// </summary>
        public bool UpdateIssueStatus(long packageId, IssueStatus issueStatus, MySqlTransaction trans = null)
        {
            MySqlParameter[] parameters = {
                                              new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
                                              new MySqlParameter("@PackageId", MySqlDbType.Int64),
                                          };
            // The IssueStatus enum is cast to byte to match the Byte parameter type and the byte
            // stored by the other writers.
            parameters[0].Value = (byte)issueStatus;
            parameters[1].Value = packageId;
            string sqlPackage = "update package set IssueStatus=@IssueStatus where PackageId=@PackageId";
            try
            {
                // The optional trans parameter picks the overload: a connection-string call that
                // commits at once, or a call on the transaction that the caller must still commit.
                if (trans == null)
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sqlPackage, parameters);
                else
                    MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sqlPackage, parameters);
                // true is returned whatever the affected-row count, so a PackageId that matches
                // nothing still reports success. Only an exception gives false.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. A caller running inside a transaction has to
                // check the false result itself to decide whether to roll back.
                Logger.Error(ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Writes only InvoiceTitle, Memo1 and Memo2 for one PackageId, so editing those text
        /// fields does not overwrite status or amount columns that another process may have
        /// changed.
        /// </summary>
        public bool SimpleUpdate(Zenmetra.Models.PackageInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update package set ");
            strSql.Append("InvoiceTitle=@InvoiceTitle,");
            strSql.Append("Memo1=@Memo1,");
            strSql.Append("Memo2=@Memo2");
            strSql.Append(" where PackageId=@PackageId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@Memo1", MySqlDbType.String,255),
					new MySqlParameter("@Memo2", MySqlDbType.String,255),
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)};
            parameters[0].Value = model.InvoiceTitle;
            parameters[1].Value = model.Memo1;
            parameters[2].Value = model.Memo2;
            parameters[3].Value = model.PackageId;

            // Runs on its own connection without a transaction; true means at least one row was
            // reported for the PackageId.
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Full-row update like Update(model), but on the caller's transaction and with no return
        /// value. Failures come back as exceptions so that batch callers (Update(list),
        /// AddTradeToPackage) can abandon the whole transaction.
        /// </summary>
        public void Update(Zenmetra.Models.PackageInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql;
            // The array ends with PackageId at index 32, matching the explicit indexes used below,
            // rather than counting with a running index.
            MySqlParameter[] parameters = {
                    new MySqlParameter("@MergedId", MySqlDbType.Int64,8),
                    new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
                    new MySqlParameter("@DiscountFee", MySqlDbType.Float),
                    new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
                    new MySqlParameter("@PostFee", MySqlDbType.Float),
                    new MySqlParameter("@TotalCash", MySqlDbType.Float),
                    new MySqlParameter("@SellerRecv", MySqlDbType.Float),
                    new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
                    new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
                    new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
                    new MySqlParameter("@PrintNo", MySqlDbType.Int64,8),
                    new MySqlParameter("@DlyBillStatus", MySqlDbType.Byte,1),
                    new MySqlParameter("@ShipBillStatus", MySqlDbType.Byte,1),
                    new MySqlParameter("@ShipStatus", MySqlDbType.Byte,1),
                    new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
                    new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
                    new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
                    new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
                    new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
                    new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
                    new MySqlParameter("@DlyForm", MySqlDbType.String,50),
                    new MySqlParameter("@GoodsTitle", MySqlDbType.String,255),
                    new MySqlParameter("@RefundStatus", MySqlDbType.Byte,1),
                    new MySqlParameter("@CodFee", MySqlDbType.Float),
                    new MySqlParameter("@CodStatus", MySqlDbType.String,50),
                    new MySqlParameter("@Memo1", MySqlDbType.String,255),
                    new MySqlParameter("@Memo2", MySqlDbType.String,255),
                    new MySqlParameter("@IsDelete", MySqlDbType.Bit,1),
                    new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
                    new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
                    new MySqlParameter("@Status", MySqlDbType.Byte,1),
                    new MySqlParameter("@IssueStatus", MySqlDbType.Byte,1),
                    new MySqlParameter("@PackageId", MySqlDbType.Int64,8)
                };

            strSql = new StringBuilder();
            strSql.Append("update package set ");
            strSql.Append("MergedId=@MergedId,");
            strSql.Append("InvoiceTitle=@InvoiceTitle,");
            strSql.Append("DiscountFee=@DiscountFee,");
            strSql.Append("PayFeeTotal=@PayFeeTotal,");
            strSql.Append("PostFee=@PostFee,");
            strSql.Append("TotalCash=@TotalCash,");
            strSql.Append("SellerRecv=@SellerRecv,");
            strSql.Append("BuyerRecvRefund=@BuyerRecvRefund,");
            strSql.Append("GoodsAmount=@GoodsAmount,");
            strSql.Append("GoodsMoney=@GoodsMoney,");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("ShipBillStatus=@ShipBillStatus,");
            strSql.Append("ShipStatus=@ShipStatus,");
            strSql.Append("DlyCorpCode=@DlyCorpCode,");
            strSql.Append("DlyCorp=@DlyCorp,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("DlyForm=@DlyForm,");
            strSql.Append("GoodsTitle=@GoodsTitle,");
            strSql.Append("RefundStatus=@RefundStatus,");
            strSql.Append("CodFee=@CodFee,");
            strSql.Append("CodStatus=@CodStatus,");
            strSql.Append("Memo1=@Memo1,");
            strSql.Append("Memo2=@Memo2,");
            strSql.Append("IsDelete=@IsDelete,");
            strSql.Append("ConsignTime=@ConsignTime,");
            strSql.Append("LastUpdateTime=@LastUpdateTime,");
            strSql.Append("Status=@Status,");
            strSql.Append("IssueStatus=@IssueStatus");
            strSql.Append(" where PackageId=@PackageId");

            // The indexes 0 to 32 are fixed by hand and must follow the array order above. The SET
            // clause itself is matched by parameter name.
            parameters[0].Value = model.MergedId;
            parameters[1].Value = model.InvoiceTitle;
            parameters[2].Value = model.DiscountFee;
            parameters[3].Value = model.PayFeeTotal;
            parameters[4].Value = model.PostFee;
            parameters[5].Value = model.TotalCash;
            parameters[6].Value = model.SellerRecv;
            parameters[7].Value = model.BuyerRecvRefund;
            parameters[8].Value = model.GoodsAmount;
            parameters[9].Value = model.GoodsMoney;
            parameters[10].Value = model.PrintNo;
            parameters[11].Value = model.DlyBillStatus;
            parameters[12].Value = model.ShipBillStatus;
            parameters[13].Value = model.ShipStatus;
            parameters[14].Value = model.DlyCorpCode;
            parameters[15].Value = model.DlyCorp;
            parameters[16].Value = model.DlyBillNo;
            parameters[17].Value = model.MailnoPosition;
            parameters[18].Value = model.PackageCenterCode;
            parameters[19].Value = model.PackageCenterName;
            parameters[20].Value = model.DlyForm;
            parameters[21].Value = model.GoodsTitle;
            parameters[22].Value = model.RefundStatus;
            parameters[23].Value = model.CodFee;
            parameters[24].Value = model.CodStatus;
            parameters[25].Value = model.Memo1;
            parameters[26].Value = model.Memo2;
            parameters[27].Value = model.IsDelete;
            parameters[28].Value = model.ConsignTime;
            parameters[29].Value = model.LastUpdateTime;
            parameters[30].Value = model.Status;
            parameters[31].Value = model.IssueStatus;
            parameters[32].Value = model.PackageId;
            try
            {
                // The affected-row count is ignored, so an id with no matching row passes silently
                // inside the batch.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);

            }
            catch (Exception ex)
            {
                // Logs and then rethrows with a bare throw, which keeps the original stack trace
                // for the caller.
                Logger.Error(ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Applies the full-row update to every package in the list as one transaction, so either
        /// all rows change or, if any update throws, none do.
        /// </summary>
        public bool Update(List<Zenmetra.Models.PackageInfo> list)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();

                    // The transaction belongs to this connection; every Update(model, trans) call
                    // below runs on it.
                    using (MySqlTransaction trans = conn.BeginTransaction())
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // The first exception leaves the loop before Commit. Disposing an
                            // uncommitted MySqlTransaction at the end of the using block rolls it
                            // back, which undoes the updates already made in this call.
                            Update(list[i], trans);
                        }
                        // Commit is reached only after every item has been written. An empty list
                        // commits an empty transaction and returns true.
                        trans.Commit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                // Only the message is logged, not the stack trace, and the failure becomes false.
                Logger.Error(ex.Message);
                return false;
            }
            finally
            {

            }
        }
		/// <summary>
		/// 批量删除数据
		/// </summary>
		public bool DeleteList(string packageIdlist )
		{
			// Expects comma-separated numeric ids. For example "5, 9" becomes two parameters,
			// @PackageId0 = 5 and @PackageId1 = 9, and the clause "in (@PackageId0,@PackageId1)".
			string[] ids = packageIdlist.Split(',');
			// One parameter is created per id, so the values are bound and never spliced into the
			// SQL text.
			MySqlParameter[] parameters = new MySqlParameter[ids.Length];
			StringBuilder names = new StringBuilder();
			for (int i = 0; i < ids.Length; i++)
			{
				string name = "@PackageId" + i;
				parameters[i] = new MySqlParameter(name, MySqlDbType.Int64, 8);
				// Each piece is trimmed and then parsed. A non-numeric or empty piece, including
				// the single empty piece from an empty input string, makes long.Parse throw before
				// any SQL is sent, and that exception is not caught here.
				parameters[i].Value = long.Parse(ids[i].Trim());
				// The comma goes before every name except the first, so the IN list has no
				// trailing separator.
				if (i > 0)
				{
					names.Append(",");
				}
				names.Append(name);
			}
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from package ");
			// Only package rows are deleted here; package items that point to these ids are left
			// in place, unlike Delete(ids, false).
			strSql.Append(" where PackageId in ("+names.ToString() + ")  ");
			// Runs as one statement on its own connection, so all listed rows are deleted together
			// or none are.
			int rows=MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			// true when at least one of the listed rows was reported as deleted, even if others
			// did not exist.
			if (rows > 0) {
				return true;
			} else {
				return false;
			}
		}

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<long> GetPackageIdsByMergedId(long mergedId, MySqlTransaction trans = null)
        {
            // Returns the ids of all packages in one merged trade, in the order the reader yields
            // them. The list is empty when there are none.
            List<long> list = new List<long>();
            MySqlParameter[] parameters = {
					new MySqlParameter("@MergedId", MySqlDbType.Int64,8)	};
            parameters[0].Value = mergedId;

            try
            {
                string sql = "SELECT PackageId FROM `package` WHERE MergedId=@MergedId;";
                MySqlDataReader reader;
                // Without a transaction the reader uses a connection from the connection string.
                // With one it reads through the caller's transaction, so rows the caller inserted
                // but has not committed are visible.
                if (trans == null)
                    reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters);
                else
                    reader = MySqlHelperUtil.ExecuteReader(trans, CommandType.Text, sql, parameters);
                // The using disposes the reader on every path. The explicit Close before it only
                // releases the reader early.
                using (reader)
                {
                    while (reader.Read())
                    {
                        list.Add(MySqlHelperUtil.GetInt64(reader, "PackageId"));
                    }
                    reader.Close();
                }
            }
            catch(Exception exp)
            {
                // A failure is logged and swallowed, so the caller gets whatever ids were read
                // before the error, possibly none, and cannot tell this apart from a merged trade
                // with no packages.
                Logger.Error(exp.ToString());
            }
            return list;
        }
        public List<Zenmetra.Models.PackageInfo> GetByMergedId(long mergedId)
        {
            // Loads every package of one merged trade together with that trade's receiver and shop
            // fields, ready for DataRowToModel.
            List<Zenmetra.Models.PackageInfo> list = new List<Zenmetra.Models.PackageInfo>();

            StringBuilder strSql = new StringBuilder();
            // Columns that exist in both tables (MergedId, Status, IssueStatus) are qualified with
            // the package alias A, while CreateTime, ShopType and Type come from mergedtrade B.
            // DataRowToModel reads them back by these unqualified names.
            strSql.Append(@"select PackageId,A.MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,A.Status,A.IssueStatus, 
ShopId,B.ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,B.CreateTime,B.Type FROM package A 
LEFT JOIN mergedtrade B ON A.MergedId = B.MergedId ");

            // Filtering on B.MergedId rather than A.MergedId means packages whose merged trade row
            // is missing drop out, even though the join is a LEFT JOIN.
            strSql.Append(" where B.MergedId=@MergedId");
            MySqlParameter[] parameters = {
                new MySqlParameter("@MergedId", MySqlDbType.Int64,8)
                                          };
            parameters[0].Value = mergedId;

            try
            {
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(),parameters);
                // Rows are mapped only when the first table has any. Otherwise execution falls
                // through to return the same empty list.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    Zenmetra.Models.PackageInfo model;
                    foreach (DataRow row in dt.Rows)
                    {
                        model = DataRowToModel(row);
                        // DataRowToModel always returns a new model, so this null check never
                        // skips a row.
                        if (model != null)
                        {
                            list.Add(model);
                        }
                    }
                    return list;
                }

            }
            catch (Exception exp)
            {
                // The error is logged and rethrown, unlike GetPackageIdsByMergedId, which swallows
                // it.
                Logger.Error("GetShippedPackages:", exp);
                throw;
            }

            return list;
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.PackageInfo GetModel(long packageId)
        {

            // Selects package columns only. The mergedtrade fields that DataRowToModel also fills
            // are absent from this query.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select PackageId,MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,Status,IssueStatus from package ");
            strSql.Append(" where PackageId=@PackageId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64,8)			};
            parameters[0].Value = packageId;

            Zenmetra.Models.PackageInfo model = new Zenmetra.Models.PackageInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Returns the first row when the id matches and null when it does not, so callers must
            // check for null.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.PackageInfo DataRowToModel(DataRow row)
        {
            // Builds a PackageInfo from a row by column name. A null row yields a model with every
            // field at its default value, never null.
            Zenmetra.Models.PackageInfo model = new Zenmetra.Models.PackageInfo();
            if (row != null)
            {
                // A database NULL arrives as DBNull, whose ToString() is "", so this pattern
                // leaves numeric and date fields at their defaults for NULL instead of failing to
                // parse.
                if (row["PackageId"] != null && row["PackageId"].ToString() != "")
                {
                    // Parsing goes through the text form of the value; a non-empty value that is
                    // not a whole number makes long.Parse throw.
                    model.PackageId = long.Parse(row["PackageId"].ToString());
                }
                if (row["MergedId"] != null && row["MergedId"].ToString() != "")
                {
                    model.MergedId = long.Parse(row["MergedId"].ToString());
                }
                // Text columns have no empty-string check, so a NULL becomes "" on the model, not
                // null.
                if (row["InvoiceTitle"] != null)
                {
                    model.InvoiceTitle = row["InvoiceTitle"].ToString();
                }
                if (row["DiscountFee"] != null && row["DiscountFee"].ToString() != "")
                {
                    // Amounts stored through Float parameters are read back as decimal by parsing
                    // their string form under the current culture.
                    model.DiscountFee = decimal.Parse(row["DiscountFee"].ToString());
                }
                if (row["PayFeeTotal"] != null && row["PayFeeTotal"].ToString() != "")
                {
                    model.PayFeeTotal = decimal.Parse(row["PayFeeTotal"].ToString());
                }
                if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                {
                    model.PostFee = decimal.Parse(row["PostFee"].ToString());
                }
                if (row["TotalCash"] != null && row["TotalCash"].ToString() != "")
                {
                    model.TotalCash = decimal.Parse(row["TotalCash"].ToString());
                }
                if (row["SellerRecv"] != null && row["SellerRecv"].ToString() != "")
                {
                    model.SellerRecv = decimal.Parse(row["SellerRecv"].ToString());
                }
                if (row["BuyerRecvRefund"] != null && row["BuyerRecvRefund"].ToString() != "")
                {
                    model.BuyerRecvRefund = decimal.Parse(row["BuyerRecvRefund"].ToString());
                }
                if (row["GoodsAmount"] != null && row["GoodsAmount"].ToString() != "")
                {
                    model.GoodsAmount = int.Parse(row["GoodsAmount"].ToString());
                }
                if (row["GoodsMoney"] != null && row["GoodsMoney"].ToString() != "")
                {
                    model.GoodsMoney = decimal.Parse(row["GoodsMoney"].ToString());
                }
                if (row["PrintNo"] != null && row["PrintNo"].ToString() != "")
                {
                    model.PrintNo = long.Parse(row["PrintNo"].ToString());
                }

                // The byte-coded status fields go through MySqlHelperUtil.GetByte rather than
                // through the parse-if-not-empty pattern used above.
                model.DlyBillStatus = MySqlHelperUtil.GetByte(row, "DlyBillStatus");
                model.ShipBillStatus = MySqlHelperUtil.GetByte(row, "ShipBillStatus");
                model.ShipStatus = MySqlHelperUtil.GetByte(row, "ShipStatus");
                model.RefundStatus = MySqlHelperUtil.GetByte(row, "RefundStatus");
                
                if (row["DlyCorpCode"] != null)
                {
                    model.DlyCorpCode = row["DlyCorpCode"].ToString();
                }
                if (row["DlyCorp"] != null)
                {
                    model.DlyCorp = row["DlyCorp"].ToString();
                }
                if (row["DlyBillNo"] != null)
                {
                    model.DlyBillNo = row["DlyBillNo"].ToString();
                }
                if (row["MailnoPosition"] != null)
                {
                    model.MailnoPosition = row["MailnoPosition"].ToString();
                }
                if (row["PackageCenterCode"] != null)
                {
                    model.PackageCenterCode = row["PackageCenterCode"].ToString();
                }
                if (row["PackageCenterName"] != null)
                {
                    model.PackageCenterName = row["PackageCenterName"].ToString();
                }
                if (row["DlyForm"] != null)
                {
                    model.DlyForm = row["DlyForm"].ToString();
                }
                if (row["GoodsTitle"] != null)
                {
                    model.GoodsTitle = row["GoodsTitle"].ToString();
                }
                if (row["CodFee"] != null && row["CodFee"].ToString() != "")
                {
                    model.CodFee = decimal.Parse(row["CodFee"].ToString());
                }

                if (row["CodStatus"] != null)
                {
                    model.CodStatus = row["CodStatus"].ToString();
                }
                if (row["Memo1"] != null)
                {
                    model.Memo1 = row["Memo1"].ToString();
                }
                if (row["Memo2"] != null)
                {
                    model.Memo2 = row["Memo2"].ToString();
                }
                // IsDelete is passed false as the explicit fallback to GetBoolean, so the flag
                // reads as not deleted unless the helper finds a set value.
                model.IsDelete = MySqlHelperUtil.GetBoolean(row, "IsDelete", false);
                
                // DateTime.Parse works on the string form of the value, so the result depends on
                // the format the driver produces under the current culture.
                if (row["ConsignTime"] != null && row["ConsignTime"].ToString() != "")
                {
                    model.ConsignTime = DateTime.Parse(row["ConsignTime"].ToString());
                }
                if (row["LastUpdateTime"] != null && row["LastUpdateTime"].ToString() != "")
                {
                    model.LastUpdateTime = DateTime.Parse(row["LastUpdateTime"].ToString());
                }

                model.Status = MySqlHelperUtil.GetByte(row, "Status");
                // SendSMSTimes is a computed column that only the GetList query produces, as "0 AS
                // SendSMSTimes" later overwritten with a real count.
                model.SendSMSTimes = MySqlHelperUtil.GetInt(row, "SendSMSTimes");

                // The shop and receiver fields come from the mergedtrade join present in
                // GetByMergedId, GetList and AdvancedSearch, not from the package table.
                model.ShopId = MySqlHelperUtil.GetInt(row, "ShopId");
                model.ShopType = MySqlHelperUtil.GetString(row, "ShopType");
                model.BuyerIdent = MySqlHelperUtil.GetString(row, "BuyerIdent");
                model.ReceiverName = MySqlHelperUtil.GetString(row, "ReceiverName");
                model.ReceiverState = MySqlHelperUtil.GetString(row, "ReceiverState");
                model.ReceiverCity = MySqlHelperUtil.GetString(row, "ReceiverCity");
                model.ReceiverDistrict = MySqlHelperUtil.GetString(row, "ReceiverDistrict");
                model.ReceiverAddress = MySqlHelperUtil.GetString(row, "ReceiverAddress");
                model.ReceiverZip = MySqlHelperUtil.GetString(row, "ReceiverZip");
                model.ReceiverMobile = MySqlHelperUtil.GetString(row, "ReceiverMobile");
                model.ReceiverPhone = MySqlHelperUtil.GetString(row, "ReceiverPhone");
                model.RegionId = MySqlHelperUtil.GetInt(row, "RegionId");
                // CreateTime falls back to ConstInfo.MySqlMaxDate rather than DateTime.MinValue
                // when the helper has no usable value.
                model.CreateTime = MySqlHelperUtil.GetDateTime(row, "CreateTime", ConstInfo.MySqlMaxDate);
                model.Type = MySqlHelperUtil.GetString(row, "Type");
                // IssueStatus is read as A.IssueStatus in the join queries, so the name here is
                // the package column, not the mergedtrade one.
                model.IssueStatus = MySqlHelperUtil.GetByte(row, "IssueStatus");
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere, SMSType smsType = SMSType.TYPE_UNKNOWN)
        {
            // Returns the joined package rows as a DataSet table named "Package". When smsType is
            // given, each row's SendSMSTimes is filled with the number of SMS sends of that type
            // recorded for the package.
            DataTable result;
            DataTable tableSms = new DataTable();
            DataSet ds = new DataSet();

            // SendSMSTimes starts as a constant 0 in every row so that the table has a writable
            // column for the counts filled in below.
            string strSql = @"select 0 AS `SendSMSTimes`,PackageId,A.MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,A.Status,A.IssueStatus, 
ShopId,B.ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,B.CreateTime,B.Type FROM package A 
LEFT JOIN mergedtrade B ON A.MergedId = B.MergedId ";
            // strWhere is raw SQL appended verbatim. Columns shared by both tables must be
            // qualified with A. or B. there, or MySQL reports them as ambiguous.
            if (strWhere.Trim() != "")
            {
                strSql = strSql + " where " + strWhere;
            }
            try
            {
                // The package query and the SMS query both use this connection; the counting below
                // runs in memory on the DataTables after the connection is closed.
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    result = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, strSql);
                    result.TableName = "Package";

                    // 查询对应发货单的短信发送次数
                    if (result.Rows.Count > 0 && smsType != SMSType.TYPE_UNKNOWN)
                    {
                        // 查询发送短信的对应订单号
                        string sql = string.Format(@"SELECT A.`ShopId`, A.`PackageId`, A.`SendId` FROM `SMSentPackage` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}", (byte)smsType);

                        // 执行查询
                        tableSms = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sql);
                    }
                }

                // When smsType is set and rows exist, every row is recounted, including to 0 when
                // tableSms is empty.
                if(result.Rows.Count > 0 && smsType!=SMSType.TYPE_UNKNOWN && result.Rows.Count>0)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        // DataTable.Select matches ShopId and PackageId as quoted text. For
                        // example, a package with ShopId 3 and PackageId 17 that appears in two
                        // SMSentPackage rows of this type gets SendSMSTimes = 2.
                        row["SendSMSTimes"] = tableSms.Select(string.Format("`ShopId` = '{0}' AND `PackageId` = '{1}'", MySqlHelperUtil.GetInt(row, "ShopId"), MySqlHelperUtil.GetString(row, "PackageId"))).Length;
                    }
                }
                
                // A copy is added because a DataTable can belong to only one DataSet. The copy
                // also carries the SendSMSTimes values written above.
                ds.Tables.Add(result.Copy());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // On any failure the message is logged and an empty DataSet with no tables is
                // returned, so callers that read Tables[0] must check the count first.
                return new DataSet();
            }
            return ds;
        }

        /// <summary>
        /// 获取总计
        /// </summary>
        public int GetPackageCount(string strWhere, bool hasSent, SMSType smsType = SMSType.TYPE_UNKNOWN)
        {
            // Counts the packages matched by strWhere. With an SMS type it counts only those that
            // have (hasSent) or have not been sent that type of SMS.
            DataTable result;
            DataTable tableSms = new DataTable();
            // Same join as GetList minus InvoiceTitle. The full rows are fetched because the count
            // is taken in memory after the SMS matching.
            string strSql = @"select 0 AS `SendSMSTimes`,PackageId,A.MergedId,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,A.Status, A.IssueStatus,
ShopId,B.ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,B.CreateTime,B.Type FROM package A 
LEFT JOIN mergedtrade B ON A.MergedId = B.MergedId ";
            // As in GetList, the condition is appended verbatim after "where", and a blank
            // condition counts every package.
            if (strWhere.Trim() != "")
            {
                strSql = strSql + " where " + strWhere;
            }
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    result = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, strSql);
                    result.TableName = "Trade";

                    // 查询对应发货单的短信发送次数
                    if (result.Rows.Count > 0 && smsType != SMSType.TYPE_UNKNOWN)
                    {
                        // 查询发送短信的对应订单号
                        string sql = string.Format(@"SELECT A.`ShopId`, A.`PackageId`, A.`SendId` FROM `SMSentPackage` A INNER JOIN `SMSent` B ON A.`SendId` = B.`SendId` WHERE B.`Type` = {0}", (byte)smsType);

                        // 执行查询
                        tableSms = MySqlHelperUtil.ExecuteDataTable(conn, CommandType.Text, sql);
                    }
                }

                // Unlike GetList, counting is skipped when tableSms is empty, and every
                // SendSMSTimes then stays at 0.
                if (result.Rows.Count > 0 && smsType != SMSType.TYPE_UNKNOWN && tableSms.Rows.Count > 0)
                {
                    foreach (DataRow row in result.Rows)
                    {
                        // Same ShopId and PackageId text match as GetList. Each row ends up
                        // holding the number of matching SMS records.
                        row["SendSMSTimes"] = tableSms.Select(string.Format("`ShopId` = '{0}' AND `PackageId` = '{1}'", MySqlHelperUtil.GetInt(row, "ShopId"), MySqlHelperUtil.GetString(row, "PackageId"))).Length;
                    }
                }
                
                // Without an SMS type, hasSent is ignored and the plain row count is returned.
                if (smsType == SMSType.TYPE_UNKNOWN)
                {
                    return result.Rows.Count;
                }

                if (hasSent)
                {
                    // hasSent counts rows with at least one send. For example, rows with counts 0,
                    // 2 and 1 give 2 here and 1 for the not-sent case.
                    return result.Select("SendSMSTimes > 0").Length;
                }

                return result.Select("SendSMSTimes = 0").Length;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                // Errors log only the message and report 0, which a caller cannot tell apart from
                // a genuine empty result.
                return 0;
            }
        }

        /// <summary>
        /// Searches packages with a package-level condition and, if one is given, narrows the
        /// result to packages named by an item-level condition against the v_PackageItem view.
        /// </summary>
        public List<PackageInfo> AdvancedSearch(string strWherePackage, string strWherePackageItem)
        {
            List<Zenmetra.Models.PackageInfo> list = new List<Zenmetra.Models.PackageInfo>();
            // With both conditions blank no query runs and an empty list is returned.
            if (string.IsNullOrWhiteSpace(strWherePackage) && string.IsNullOrWhiteSpace(strWherePackageItem))
                return list;
            string strSql = @"
select PackageId,A.MergedId,InvoiceTitle,DiscountFee,PayFeeTotal,PostFee,TotalCash,SellerRecv,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,DlyForm,GoodsTitle,RefundStatus,CodFee,CodStatus,Memo1,Memo2,IsDelete,ConsignTime,LastUpdateTime,A.Status,A.IssueStatus, 
ShopId,B.ShopType,BuyerIdent,ReceiverName,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverZip,ReceiverMobile,ReceiverPhone,RegionId,B.CreateTime,B.Type FROM package A 
LEFT JOIN mergedtrade B ON A.MergedId = B.MergedId ";

            // An empty package condition still runs the join unfiltered, so the item condition
            // alone decides the result from every package row.
            if (strWherePackage.Trim() != "")
            {
                strSql = strSql + " where " + strWherePackage;
            }
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql);
            DataTable dt = ds.Tables[0];
            // No matching packages means the item query is never run.
            if (dt.Rows.Count == 0) return list;

            DataSet dsPackItem;
            DataTable dtPackItem;
            Zenmetra.Models.PackageInfo model;
            if (!string.IsNullOrEmpty(strWherePackageItem))
            {
                // distinct makes each PackageId appear once, even when several of its items match
                // the item condition.
                strSql = @"select distinct `PackageId` FROM v_PackageItem";
                strSql = strSql + " where " + strWherePackageItem.Trim();
                dsPackItem = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                dtPackItem = dsPackItem.Tables[0];
                // The result follows the order of the item query. For example, packages 1, 2 and 3
                // from the first query and item ids 3 and 5 give a list holding only package 3,
                // because 5 has no row in dt.
                foreach (DataRow r in dtPackItem.Rows)
                {
                    long packageId = MySqlHelperUtil.GetInt64(r, "PackageId");
                    // The in-memory Select on the already loaded table is what intersects the two
                    // queries. Only the first matching row is used.
                    DataRow[] dataRows = dt.Select(string.Format("PackageId={0}", packageId));
                    if (dataRows.Length > 0)
                    {
                        model = DataRowToModel(dataRows[0]);
                        if (model != null)
                        {
                            list.Add(model);
                        }
                    }
                }
            }
            else
            {
                // With no item condition, every row from the package query is mapped in the order
                // it was returned.
                foreach (DataRow row in dt.Rows)
                {
                    model = DataRowToModel(row);
                    if (model != null)
                    {
                        list.Add(model);
                    }
                }
            }

            return list;
        }
        #endregion  BasicMethod

        #region  ExtensionMethod
        /// <summary>
        /// Turns each trade into a new mergedtrade row, one package and that package's items. Every
        /// trade in the trade's group is then pointed at the new merged trade. Returns how many
        /// input trades were in batches that committed.
        /// </summary>
        public int CreatePackage(List<Tuple<string,Zenmetra.Models.TradeInfo>> tradeList, Dictionary<int, List<TradeInfo>> dictGroupResults)
        {
            // Data-access helpers for the tables that this method writes besides package. Each
            // receives the same transaction below.
            MergedTrade bllMergedTrade = new MergedTrade();
            PackageItem bllPackageItem = new PackageItem();
            Trade bllTrade = new Trade();
            
            int tradeCount = tradeList.Count;
            // Trades are committed 50 at a time, so a failure rolls back only its own batch and
            // later batches still run.
            int batchSize = 50;
            int nBatchSize;
            int i=0;
            int packagedCount = 0;
            MySqlTransaction trans = null;
            
            try
            {
                // 开启连接
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();

                    // i advances by the size of the batch just handled. For example, 120 trades
                    // give batches starting at 0, 50 and 100, of sizes 50, 50 and 20.
                    for (; i < tradeCount;i+=nBatchSize)
                    {
                        nBatchSize = batchSize;
                        // The last batch is cut to what remains, so GetRange never reads past the
                        // end of the list.
                        if (i + batchSize > tradeCount)
                            nBatchSize = tradeCount - i;

                        List<Tuple<string,TradeInfo>> subTradeList = tradeList.GetRange(i,nBatchSize);

                        try
                        {
                            // A new transaction is started for each batch on the one shared
                            // connection. The finally block below disposes it before the next
                            // batch begins.
                            trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                            foreach (Tuple<string, TradeInfo> item in subTradeList)
                            {
                                Zenmetra.Models.TradeInfo t = item.Item2;

                                // Item1 of each tuple becomes MergedCode; the receiver and shop
                                // fields are copied from the trade, and CreateTime is the current
                                // local time.
                                Zenmetra.Models.MergedTradeInfo mTrade = new Zenmetra.Models.MergedTradeInfo
                                {
                                    ShopId = t.ShopId,
                                    ShopType = t.ShopType,
                                    BuyerIdent = t.BuyerIdent,
                                    ReceiverName = t.ReceiverName,
                                    ReceiverState = t.ReceiverState,
                                    ReceiverCity = t.ReceiverCity,
                                    ReceiverDistrict = t.ReceiverDistrict,
                                    ReceiverAddress = t.ReceiverAddress,
                                    ReceiverZip = t.ReceiverZip,
                                    ReceiverMobile = t.ReceiverMobile,
                                    ReceiverPhone = t.ReceiverPhone,
                                    RegionId = t.RegionId,
                                    CreateTime = DateTime.Now,
                                    Type = t.Type,
                                    MergedCode=item.Item1
                                };


                                // The merged trade is inserted first because its id is needed as
                                // the package's MergedId.
                                int mergedId = bllMergedTrade.Add(mTrade, trans);

                                // New packages start with PrintNo -1, UNKNOWN waybill and
                                // ship-bill status, an UNCHECKED ship status, NOREFUND, empty
                                // carrier and waybill fields, and IsDelete false. SellerRecv is
                                // taken from the trade's SellerRecvRefund.
                                Zenmetra.Models.PackageInfo package = new Zenmetra.Models.PackageInfo
                                {
                                    MergedId = mergedId,
                                    InvoiceTitle = t.InvoiceTitle,
                                    DiscountFee = Convert.ToDecimal(t.DiscountFee),
                                    PayFeeTotal = Convert.ToDecimal(t.PayFeeTotal),
                                    PostFee = Convert.ToDecimal(t.PostFee),
                                    TotalCash = Convert.ToDecimal(t.TotalCash),
                                    SellerRecv = Convert.ToDecimal(t.SellerRecvRefund),
                                    BuyerRecvRefund = Convert.ToDecimal(t.BuyerRecvRefund),
                                    GoodsAmount = t.GoodsAmount,
                                    GoodsMoney = Convert.ToDecimal(t.GoodsMoney),
                                    PrintNo = -1,
                                    DlyBillStatus = (byte)Status.UNKNOWN,
                                    ShipBillStatus = (byte)Status.UNKNOWN,
                                    ShipStatus = (byte)FlagCheck.UNCHECKED,
                                    DlyCorpCode = "",
                                    DlyCorp = "",
                                    DlyBillNo = "",
                                    MailnoPosition = "",
                                    PackageCenterCode = "",
                                    PackageCenterName = "",
                                    DlyForm = "",
                                    GoodsTitle = "",
                                    RefundStatus = (byte)RefundStatus.REFUNDStatus_NOREFUND,
                                    CodFee = Convert.ToDecimal(t.CodFee),
                                    CodStatus = "",
                                    Memo1 = "",
                                    Memo2 = "",
                                    IsDelete = false
                                };

                                // The id comes from the batched LAST_INSERT_ID() in Add and
                                // becomes the PackageId of every item added for this trade's
                                // orders.
                                long pid = Add(package, trans);

                                foreach (Zenmetra.Models.OrderInfo order in t.Orders)
                                {
                                    Zenmetra.Models.PackageItemInfo pi = new Zenmetra.Models.PackageItemInfo
                                    {
                                        PackageId = pid,
                                        TradeId = order.TradeId,
                                        OrderId = order.OrderId,
                                        GoodsId = order.ItemCode,
                                        DealCount = order.DealCount,
                                        AdjustPrice = Convert.ToDecimal(order.AdjustPrice),
                                        DiscountFee = Convert.ToDecimal(order.DiscountFee)
                                    };

                                    // 保存发货单项
                                    bllPackageItem.Add(pi, trans);
                                }

                                // Every trade must have an entry keyed by its TradeId. A missing
                                // key throws KeyNotFoundException, and that rolls back the whole
                                // batch.
                                List<Zenmetra.Models.TradeInfo> tradeGroup = dictGroupResults[t.TradeId];

                                // All trades in the group, not only t, receive the new MergedId,
                                // which ties several trades to the one package built from t.
                                foreach (Zenmetra.Models.TradeInfo x in tradeGroup)
                                {
                                    x.MergedId = mergedId;
                                    bllTrade.UpdateTradeMergedId(x, trans);
                                }
                            }
                            trans.Commit();
                            // Only a committed batch adds to the count, so the return value is a
                            // multiple of 50 plus the size of the last batch if that one
                            // committed.
                            packagedCount += nBatchSize;
                        }
                        catch (Exception exception)
                        {
                            // A failed batch is logged and rolled back, then the loop moves on.
                            // Trades in it are simply left out of the returned count.
                            Logger.Error("Package.CreatePackage", exception);

                            // 回滚
                            if (trans != null)
                                trans.Rollback();
                        }
                        finally
                        {
                            // The transaction is disposed after each batch, whether it committed
                            // or rolled back.
                            if (trans != null)
                                trans.Dispose();
                        }
                    }
                }
                return packagedCount;
            }
            catch (Exception exp)
            {
                Logger.Error("Package.CreatePackage",exp);

                // Reached only for errors outside the per-batch try, such as failing to open the
                // connection, and then reports 0 even if some batches had committed.
                return 0;
            }
        }
        /// <summary>
        /// Attaches one trade to an existing package in one transaction: it adds the trade's orders
        /// as items, rewrites the package row from packageInfo and gives the trade the package's
        /// MergedId.
        /// </summary>
        public bool AddTradeToPackage(Zenmetra.Models.PackageInfo packageInfo, Zenmetra.Models.TradeInfo tradeInfo)
        {
            PackageItem bllPackageItem = new PackageItem();
            Trade bllTrade = new Trade();
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    // This method uses ReadUncommitted, where the other multi-step methods here
                    // use ReadCommitted.
                    using (MySqlTransaction trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted))
                    {
                        try
                        {
                            // Each order becomes a package item under the existing PackageId;
                            // items already in the package are kept.
                            foreach (Zenmetra.Models.OrderInfo order in tradeInfo.Orders)
                            {
                                Zenmetra.Models.PackageItemInfo package = new Zenmetra.Models.PackageItemInfo
                                {
                                    PackageId = packageInfo.PackageId,
                                    TradeId = order.TradeId,
                                    OrderId = order.OrderId,
                                    GoodsId = order.ItemCode,
                                    DealCount = order.DealCount,
                                    AdjustPrice = Convert.ToDecimal(order.AdjustPrice),
                                    DiscountFee = Convert.ToDecimal(order.DiscountFee)
                                };

                                // 保存发货单项
                                bllPackageItem.Add(package, trans);
                            }

                                
                            // The whole package row is overwritten with packageInfo, so the caller
                            // must already have folded the new trade's amounts and counts into it.
                            Update(packageInfo, trans);
                            // The trade joins the package's merged trade rather than getting a new
                            // one.
                            tradeInfo.MergedId = packageInfo.MergedId;
                            bllTrade.UpdateTradeMergedId(tradeInfo, trans);
                            // 提交数据
                            trans.Commit();

                            // Returns true only after Commit, so false means nothing from this
                            // call was kept.
                            return true;
                        }
                        catch (Exception exp)
                        {
                            Logger.Error("Package.AddTradeToPackage:", exp);

                            // 回滚
                            trans.Rollback();
                            return false;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Catches errors from opening the connection or starting the transaction, which
                // happen before the inner try.
                Logger.Error("Package.AddTradeToPackage:", exp);
                return false;
            }
        }

        /// <summary>
        /// Saves one package split into several. The first entry keeps its existing PackageId and
        /// has its items replaced; each later entry is inserted as a new package; every entry's
        /// PackageItems are written under the resulting id. All of it is one transaction.
        /// </summary>
        public bool SaveSplitResult(List<Zenmetra.Models.PackageInfo> list)
        {
            PackageItem bllPackageItem = new PackageItem();
            // A second Package instance is used for Add; with no instance fields it behaves the
            // same as calling Add on this instance.
            Package bllPackage = new Package();
            Trade bllTrade = new Trade();
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    using (MySqlTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        try
                        {
                            for (int i = 0; i < list.Count; i++)
                            {
                                Zenmetra.Models.PackageInfo packageInfo = list[i];
                                long packageId;

                                // The first element must be the original package. For example, a
                                // list of three keeps id 10 for the first, and the other two get
                                // new ids from the insert.
                                if (i == 0)
                                {
                                    packageId = packageInfo.PackageId;

                                    // 删除包里的所有子包裹
                                    bllPackageItem.Delete(packageInfo.PackageId, trans);
                                }
                                else
                                {
                                    // 增加新包裹
                                    packageId = bllPackage.Add(packageInfo, trans);
                                }

                                foreach (Zenmetra.Models.PackageItemInfo item in packageInfo.PackageItems)
                                {
                                    // Each item's PackageId is overwritten in place on the
                                    // caller's objects, so after the call they point to the saved
                                    // package.
                                    item.PackageId = packageId;

                                    // 保存发货单项
                                    bllPackageItem.Add(item, trans);
                                }
                            }

                            // 提交数据
                            trans.Commit();

                            return true;
                        }
                        catch (Exception exp)
                        {
                            // Any failure rolls back the whole split, including the new packages
                            // already inserted.
                            Logger.Error("Package.SaveSplitResult:", exp);

                            // 回滚
                            trans.Rollback();
                            return false;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error("Package.SaveSplitResult:", exp);
                return false;
            }
        }

        /// <summary>
        /// Moves items into mergedPack and removes the absorbed packages, all in one transaction.
        /// mergedPack.PackageItems must hold the full final item set, because the package's
        /// existing items are deleted first.
        /// </summary>
        public bool MergePackages(Zenmetra.Models.PackageInfo mergedPack, List<Zenmetra.Models.PackageInfo> delPacks)
        {
            PackageItem bllPackageItem = new PackageItem();
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    using (MySqlTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        try
                        {
                            //保存合并后的包裹
                            bllPackageItem.Delete(mergedPack.PackageId, trans);
                            // Every item is reassigned to mergedPack's id before insertion,
                            // whatever package it came from.
                            foreach (Zenmetra.Models.PackageItemInfo piInfo in mergedPack.PackageItems)
                            {
                                piInfo.PackageId = mergedPack.PackageId;
                                bllPackageItem.Add(piInfo, trans);
                            }

                            //删除被合并的包裹
                            for (int i = 0; i < delPacks.Count; i++)
                            {
                                // mergedPack's own package row is not updated by this method, only
                                // its items; delPacks should not contain mergedPack, or its new
                                // items would be deleted as well.
                                Zenmetra.Models.PackageInfo packageInfo = delPacks[i];

                                string sql = string.Format("DELETE FROM `PackageItem` WHERE PackageId = {0}", packageInfo.PackageId);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);

                                sql = string.Format("DELETE FROM `Package` WHERE PackageId = {0}", packageInfo.PackageId);
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                            }

                            // 提交数据
                            trans.Commit();
                            return true;
                        }
                        catch (Exception exp)
                        {
                            Logger.Error("Package.MergePackages:",exp);

                            // Rolling back restores the items of mergedPack and of every absorbed
                            // package.
                            trans.Rollback();
                            return false;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Error("Package.MergePackages:",exp);
                return false;
            }
        }

        /// <summary>
        /// Deletes one package. isVirtualDel only sets IsDelete = 1 and keeps the row; otherwise
        /// its items are removed first and then the package row.
        /// </summary>
        public bool Delete(long packageId, bool isVirtualDel)
        {
            try
            {
                string sql;

                if (isVirtualDel)
                {
                    sql = @"UPDATE `Package` SET `IsDelete` = 1 WHERE PackageId = " + packageId;
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);
                }
                else
                {
                    // The two hard-delete statements run on separate connections with no
                    // transaction, so a failure after the first leaves the package with no items.
                    sql = @"DELETE FROM `PackageItem` WHERE PackageId = " + packageId;
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);

                    sql = @"DELETE FROM `Package` WHERE PackageId = " + packageId;
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);
                }
                // true is returned whether or not the id existed; only an exception gives false.
                return true;

            }
            catch (Exception exp)
            {
                Logger.Error("Delete(packageId, isVirtualDel)", exp);
                return false;
            }
        }
        /// <summary>
        /// Bulk form of Delete. It runs one soft or hard delete per id and commits every 500 ids.
        /// For example, 1,200 ids commit after ids 0 to 499, after 500 to 999, and finally after
        /// 1,000 to 1,199.
        /// </summary>
        public bool Delete(long[] packageIds, bool isVirtualDel)
        {
            int batch = 500;
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    MySqlTransaction trans = null;
                    conn.Open();
                    for (int i = 0; i < packageIds.Length; i++)
                    {
                        // At each multiple of 500 the previous batch is committed before the next
                        // transaction is opened, so earlier batches stay committed even if a later
                        // one fails.
                        if (i > 0 && i % batch == 0)
                        {
                            trans.Commit();
                        }
                        // Index 0 opens the first transaction. With an empty array this never
                        // happens, and the final Commit below then runs on a null trans.
                        if (i % batch == 0)
                        {
                            trans = conn.BeginTransaction();
                        }

                        if (isVirtualDel)
                        {
                            // The soft delete sets IsDelete = 1 and leaves the items, so
                            // RevertDelete can restore the package.
                            string sql = @"UPDATE `Package` SET `IsDelete` = 1 WHERE PackageId = " + packageIds[i];
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                        }
                        else
                        {
                            // The hard delete removes items before their package within the same
                            // batch transaction.
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, @"DELETE FROM `PackageItem` WHERE PackageId = " + packageIds[i]);
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, @"DELETE FROM `Package` WHERE PackageId = " + packageIds[i]);
                        }
                    }
                    // Commits the last, possibly partial batch.
                    trans.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure the uncommitted batch is rolled back when the connection is disposed,
                // and only the message is logged.
                Logger.Error(ex.Message);
                return false;
            }
            finally { }
        }

        /// <summary>
        /// Clears IsDelete on each listed package, committing every 500 ids in the same way as
        /// Delete(ids, soft). Hard-deleted packages cannot be restored this way.
        /// </summary>
        public bool RevertDelete(long[] packageIds)
        {
            int batch = 500;

            // The whole revert runs while holding the disposable lock from
            // DbAccess.GetMySqlWriteLock_MainDB(), which is released when the using block ends,
            // including after a failure.
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        MySqlTransaction trans = null;
                        conn.Open();
                        for (int i = 0; i < packageIds.Length; i++)
                        {
                            // Batch commits follow the same rule as Delete: commit at each
                            // multiple of 500, then open a new transaction.
                            if (i > 0 && i % batch == 0)
                            {
                                trans.Commit();
                            }
                            if (i % batch == 0)
                            {
                                trans = conn.BeginTransaction();
                            }

                            string sql = @"UPDATE `Package` SET `IsDelete` = 0 WHERE PackageId = " + packageIds[i];
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, sql);
                        }
                        // Commits the final batch. As in Delete, an empty array leaves trans null
                        // at this point, and the failure is caught below.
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

        /// <summary>
        /// Removes every package whose MergedId is -1, together with its items, in one transaction.
        /// </summary>
        public void CleanPackage()
        {
            string strSql = string.Empty;

            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    using (MySqlTransaction trans = conn.BeginTransaction())
                    {
                        // Items go first, selected by a subquery on the packages still present;
                        // deleting the packages first would leave the subquery with nothing to
                        // match.
                        strSql = "delete from `PackageItem` where `PackageId` in (select PackageId from Package where MergedId=-1)";
                        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
                        strSql = "delete from `Package` where `MergedId`=-1";
                        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

                        // Both deletes commit together. A failure leaves the transaction
                        // uncommitted, and disposing it rolls both back.
                        trans.Commit();
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the method reports nothing to its caller.
                Logger.Error("CleanPackage:" + ex.ToString());
            }
        }

        /// <summary>
        /// Marks as PRINT_SUCCESS every candidate package whose trades are all finished, then marks
        /// as PRINT_SUCCESS each merged trade whose packages all have that status. Returns false
        /// only if an exception occurs.
        /// </summary>
        public bool SyncPackageSuccStatus()
        {
            try
            {
                string strSql = "SELECT PackageId, MergedId FROM `package`";

                // Candidates are packages with ShipStatus 1, 2 or 4 or with Status PRINT_FINISHED.
                strSql += string.Format(" WHERE ShipStatus IN (1,2,4) OR Status={0};", (byte)Status.PRINT_FINISHED);

                List<PackageInfo> packList = new List<PackageInfo>();
                // All candidates are read into memory first, so the reader is closed before the
                // per-package queries open connections of their own.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (reader.Read())
                    {
                        PackageInfo pack = new PackageInfo();
                        pack.PackageId = MySqlHelperUtil.GetInt64(reader, "PackageId");
                        pack.MergedId = MySqlHelperUtil.GetInt64(reader, "MergedId");

                        packList.Add(pack);
                    }

                    reader.Close();
                }

                if (packList.Count > 0)
                {
                    PackageItem bllPackItem = new PackageItem();
                    Trade bllTrade = new Trade();
                    // Trade states are cached by TradeId for this run, so a trade shared by
                    // several packages is queried once.
                    Dictionary<long, TradeInfo> dictTrades = new Dictionary<long, TradeInfo>();

                    foreach (PackageInfo pack in packList)
                    {
                        // Packages with no items are skipped entirely, including the pause at the
                        // end of the loop.
                        List<PackageItemInfo> itemList = bllPackItem.GetByPackageId(pack.PackageId, null);

                        if (itemList.Count > 0)
                        {
                            // tids may repeat a TradeId when a trade has several items; the cache
                            // stops the repeats from querying again.
                            List<long> tids = itemList.Select(c => c.TradeId).ToList();

                            bool isAllTidSucc = true;

                            foreach (long tid in tids)
                            {
                                if (!dictTrades.ContainsKey(tid))
                                {
                                    // Reads only StateInt. A trade id with no row leaves nothing
                                    // in the cache, so the package is then treated as not
                                    // finished.
                                    strSql = string.Format("SELECT StateInt  FROM `Trade` WHERE `TradeId` = {0}", tid);

                                    using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                                    {
                                        if (reader.Read())
                                        {
                                            TradeInfo t = new TradeInfo();
                                            // The long id is cast to int to fit TradeInfo.TradeId.
                                            t.TradeId = (int)tid;
                                            t.StateInt = MySqlHelperUtil.GetInt(reader, "StateInt");

                                            dictTrades.Add(tid, t);
                                        }
                                    }
                                }

                                if (dictTrades.ContainsKey(tid))
                                {
                                    // A trade counts as finished when its StateInt equals
                                    // EnumTradeStatus.Completed or 105. The first unfinished trade
                                    // ends the loop early.
                                    if (dictTrades[tid].StateInt != (int)EnumTradeStatus.Completed && dictTrades[tid].StateInt != 105)
                                    {
                                        isAllTidSucc = false;
                                        
                                        break;
                                    }
                                }
                                else
                                {
                                    // A missing trade clears the flag but does not break, so the
                                    // rest of the ids are still looked up and cached.
                                    isAllTidSucc = false;
                                }
                            }

                            if (isAllTidSucc)
                            {
                                // Only packages with every trade finished are updated. The
                                // affected-row count is not used.
                                strSql = string.Format("UPDATE Package set Status = {0} WHERE `PackageId` = {1}", (byte)Status.PRINT_SUCCESS, pack.PackageId);
                                int result = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                            }

                            // Pauses 100 ms after each package with items, so a run over n such
                            // packages takes at least n × 0.1 seconds.
                            Thread.Sleep(100);
                        }
                    }

                    // 检查合并订单
                    List<long> mids = packList.Select(c => c.MergedId).Distinct().ToList();
                    foreach (long mId in mids)
                    {
                        // All packages of the merged trade are read, not only the candidates, so a
                        // sibling that was not a candidate can hold back the merged status.
                        strSql = string.Format("SELECT PackageId, Status FROM `package` WHERE MergedId={0}", mId);

                        List<PackageInfo> matchPacks = new List<PackageInfo>();
                        using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                        {
                            while (reader.Read())
                            {
                                PackageInfo pack = new PackageInfo();
                                pack.PackageId = MySqlHelperUtil.GetInt64(reader, "PackageId");
                                pack.MergedId = mId;
                                pack.Status = MySqlHelperUtil.GetByte(reader, "Status");

                                matchPacks.Add(pack);
                            }

                            reader.Close();
                        }

                        if (matchPacks != null && matchPacks.Count > 0)
                        {
                            // The merged trade is promoted only when no package in it has any
                            // status other than PRINT_SUCCESS. For example, statuses PRINT_SUCCESS
                            // and PRINT_FINISHED leave it unchanged.
                            if (!matchPacks.Exists(o => o.Status != (byte)Status.PRINT_SUCCESS))
                            {
                                strSql = string.Format("UPDATE MergedTrade Set Status = {0} WHERE MergedId={1}", (byte)Status.PRINT_SUCCESS, mId);
                                int result = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                            }
                        }

                        // A 50 ms pause follows every merged trade checked, whether or not it was
                        // updated.
                        Thread.Sleep(50);
                    }
                }

                return true;
            }
            catch(Exception exp)
            {
                // Any failure stops the run partway. Updates already made stay in place because
                // each ran on its own connection, and the method returns false.
                Logger.Error("GetShippedPackages:", exp);

                return false;
            }
        }
        #endregion  ExtensionMethod
	}
}
