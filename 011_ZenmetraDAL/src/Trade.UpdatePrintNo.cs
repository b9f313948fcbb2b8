/*
 * Writes waybill printing details back onto one Trade row, using parameterized UPDATE statements
 * keyed by TradeId. UpdatePrintNoV2 sets a wider column set, adding DlyBillStatus, DlyCorpCode,
 * DlyCorp, CodeValue, CodeTitle and IsSmart. The two UpdatePrintNo overloads set only the print
 * number, bill number, position, package-center, route and form fields. One overload runs on its
 * own connection and the other inside a caller-supplied MySqlTransaction. The standalone methods
 * log errors and turn them into a false result, while the transactional one rethrows so the caller
 * decides whether to commit.
 */
using System;
using System.Data;
using System.Text;
using Zenmetra.Models;
using Zenmetra.Utility;
using MySql.Data.MySqlClient;
using log4net;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        /// <summary>
        /// 更新打印状态V2
        /// </summary>
        public bool UpdatePrintNoV2(TradeInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            // The column list ends at IsSmart without a trailing comma, so a column appended after
            // it needs a comma added to the IsSmart fragment or the statement will not parse.
            strSql.Append("update Trade set ");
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
            strSql.Append(" where TradeId=@TradeId ");
            // Values are assigned by position below, so this array's order must match the
            // assignment order. Inserting a parameter here without inserting its assignment at the
            // same spot shifts every later value into the wrong column.
            MySqlParameter[] parameters = {
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@RouteCode", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
                    new MySqlParameter("@DlyBillStatus",MySqlDbType.Int32),
                    new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
                    new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
                    new MySqlParameter("@CodeValue",MySqlDbType.String,100),
                    new MySqlParameter("@CodeTitle",MySqlDbType.String,100),
                    new MySqlParameter("@IsSmart",MySqlDbType.Bit),
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            var index = 0;
            // Null strings are written as empty strings rather than NULL, so a model with PrintNo
            // unset stores "" in that column.
            parameters[index++].Value = model.PrintNo ?? "";
            parameters[index++].Value = model.DlyBillNo ?? "";
            parameters[index++].Value = model.MailnoPosition ?? "";
            parameters[index++].Value = model.PackageCenterCode ?? "";
            parameters[index++].Value = model.PackageCenterName ?? "";
            parameters[index++].Value = model.RouteCode ?? "";
            parameters[index++].Value = model.DlyForm ?? "";
            parameters[index++].Value = model.DlyBillStatus;
            parameters[index++].Value = model.DlyCorpCode;
            parameters[index++].Value = model.DlyCorp;
            parameters[index++].Value = model.CodeValue ?? "";
            parameters[index++].Value = model.CodeTitle ?? "";
            parameters[index++].Value = model.IsSmart;
            // TradeId fills the last parameter and is the only value used in the WHERE clause to
            // pick the row.
            parameters[index++].Value = model.TradeId;
            try
            {
                // Returns true only when the helper reports at least one affected row, so a
                // TradeId that matches no row gives 0 and therefore false.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as false, which callers cannot tell apart
                // from a TradeId that matched no row.
                Logger.Error(ex.ToString());
                return false;
            }

        }
        
        /// <summary>
        /// 更新打印状态
        /// </summary>
        public bool UpdatePrintNo(TradeInfo model)
        {
            // Updates the same seven printing columns as the start of V2 but leaves DlyBillStatus,
            // DlyCorpCode, DlyCorp, CodeValue, CodeTitle and IsSmart unchanged on the row.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Trade set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm");
            strSql.Append(" where TradeId=@TradeId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@RouteCode", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            // Eight assignments fill the eight parameters in array order, ending with TradeId for
            // the WHERE clause.
            var index = 0;
            parameters[index++].Value = model.PrintNo ?? "";
            parameters[index++].Value = model.DlyBillNo ?? "";
            parameters[index++].Value = model.MailnoPosition ?? "";
            parameters[index++].Value = model.PackageCenterCode ?? "";
            parameters[index++].Value = model.PackageCenterName ?? "";
            parameters[index++].Value = model.RouteCode ?? "";
            parameters[index++].Value = model.DlyForm ?? "";
            parameters[index++].Value = model.TradeId;
            try
            {
                // Same result rule as V2: true only when at least one row was affected, false for
                // no match or a logged failure.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// 更新打印状态
        /// </summary>
        public void UpdatePrintNo(TradeInfo model, MySqlTransaction trans)
        {
            // Runs the same seven-column update as the overload above, but on the caller's
            // transaction, so the change stays uncommitted until that transaction commits.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Trade set ");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm");
            strSql.Append(" where TradeId=@TradeId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@RouteCode", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            // The positional assignment order must mirror the parameter array exactly, as in the
            // other two methods.
            var index = 0;
            parameters[index++].Value = model.PrintNo ?? "";
            parameters[index++].Value = model.DlyBillNo ?? "";
            parameters[index++].Value = model.MailnoPosition ?? "";
            parameters[index++].Value = model.PackageCenterCode ?? "";
            parameters[index++].Value = model.PackageCenterName ?? "";
            parameters[index++].Value = model.RouteCode ?? "";
            parameters[index++].Value = model.DlyForm ?? "";
            parameters[index++].Value = model.TradeId;
            try
            {
                // The affected-row count is discarded, so a TradeId that matches no row passes
                // without any signal to the caller.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown so the caller can roll back its transaction.
                // No rollback happens here.
                Logger.Error(ex.ToString());
                // A bare throw keeps the original stack trace of the database exception.
                throw;
            }

        }

    }
}
