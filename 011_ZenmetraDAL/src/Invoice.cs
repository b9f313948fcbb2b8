/*
 * Reads and writes rows of the invoice table in MySQL through the shared MySqlHelperUtil helper
 * and the DbAccess.BelrariaConnString connection string. Insert and Update bind the same
 * twenty-seven named parameters from an InvoiceInfo, with both date fields turned into Int64
 * values by Ext_ToTimestamp. GetModel and GetLists map result columns back into InvoiceInfo
 * objects, turning those Int64 columns back with Ext_ToDateTime and casting integer columns to
 * enums. Each method catches its own exceptions, logs them through one static logger and returns a
 * fallback (-1, null or a list) instead of throwing. Only Update holds the main-database write
 * lock from DbAccess while its statement runs.
 */
using Zenmetra.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Zenmetra.Models;
using System.Reflection;
using Log = log4net.LogManager;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Common.Models;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Keeps no per-instance state, so one instance can serve any number of calls; only the static
    /// logger is shared.
    /// </summary>
    public class Invoice
    {
        /// <summary>
        /// The logger is named after the declaring type, Invoice, so every log line from these
        /// methods carries that name.
        /// </summary>
        private static readonly ILog Logger = Log.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Adds one invoice row built from every field of the model and returns the helper's
        /// ExecuteNonQuery result, or -1 when any exception is caught.
        /// </summary>
        public int Insert(InvoiceInfo model)
        {
            // Each string field goes through ?? "", so a null property is stored as an empty
            // string rather than passed as a null value. The VarChar sizes set the declared
            // parameter lengths, for example 150 for TradeNo and 4096 for InvoiceItems.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,150){Value = model.TradeNo??""},
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50){Value = model.ShopIdent??""},
					new MySqlParameter("@PlatformTid", MySqlDbType.VarChar,100){Value = model.PlatformTid??""},
					new MySqlParameter("@SerialNo", MySqlDbType.VarChar,100){Value = model.SerialNo??""},
                    new MySqlParameter("@PlatformCode", MySqlDbType.VarChar,50){Value = model.PlatformCode??""},
					new MySqlParameter("@InvoiceDate", MySqlDbType.Int64){Value = model.InvoiceDate.Ext_ToTimestamp()},
					new MySqlParameter("@FilePath", MySqlDbType.VarChar,300){Value = model.FilePath??""},
					new MySqlParameter("@CipherText", MySqlDbType.VarChar,500){Value = model.CipherText??""},
                    new MySqlParameter("@PayeeRegisterNo", MySqlDbType.VarChar,500){Value = model.PayeeRegisterNo??""},
					new MySqlParameter("@InvoiceNo", MySqlDbType.VarChar,300){Value = model.InvoiceNo??""},
					new MySqlParameter("@PayerRegisterNo", MySqlDbType.VarChar,300){Value = model.PayerRegisterNo??""},
					new MySqlParameter("@PayerName", MySqlDbType.VarChar,200){Value = model.PayerName??""},
					new MySqlParameter("@Memo", MySqlDbType.VarChar,300){Value = model.Memo??""},
					new MySqlParameter("@Status", MySqlDbType.Int32){Value = model.Status},
					new MySqlParameter("@TriggerStatus", MySqlDbType.VarChar,50){Value = model.TriggerStatus??""},
					new MySqlParameter("@IvoiceKind", MySqlDbType.Int32){Value = model.IvoiceKind},
					new MySqlParameter("@BusinessType", MySqlDbType.Int32){Value = model.BusinessType},
					new MySqlParameter("@InvoiceType", MySqlDbType.Int32){Value = model.InvoiceType},
					new MySqlParameter("@InvoiceAmount", MySqlDbType.Decimal){Value = model.InvoiceAmount},
					new MySqlParameter("@SumPrice", MySqlDbType.Decimal){Value = model.SumPrice},
					new MySqlParameter("@SumTax", MySqlDbType.Decimal){Value = model.SumTax},
					new MySqlParameter("@LastModify", MySqlDbType.Int64){Value = model.LastModify.Ext_ToTimestamp()},
					new MySqlParameter("@InvoiceItems", MySqlDbType.VarChar,4096){Value = model.InvoiceItems??""},
					new MySqlParameter("@QrCode", MySqlDbType.VarChar,500){Value = model.QrCode??""},
					new MySqlParameter("@DeviceNo", MySqlDbType.VarChar,300){Value = model.DeviceNo??""},
					new MySqlParameter("@AntiFakeCode", MySqlDbType.VarChar,300){Value = model.AntiFakeCode??""},
					new MySqlParameter("@InvoiceCode", MySqlDbType.VarChar,300){Value = model.InvoiceCode??""}
					};
            // The parameter array is built outside the try, so an exception while building it,
            // such as from Ext_ToTimestamp, is not caught here and reaches the caller.
            try
            {
                // The column list and the VALUES list must stay in the same order and name the
                // same twenty-seven parameters; a column added to one list must be added to the
                // other and to the array above.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "INSERT INTO `invoice` (`TradeNo`, `ShopIdent`, `PlatformTid`,`SerialNo`, `PlatformCode`, `InvoiceDate`, `FilePath`, `CipherText`,`PayeeRegisterNo`,`InvoiceNo`,`PayerRegisterNo`,`PayerName`,`Memo`,`Status`,`TriggerStatus`,`IvoiceKind`,`BusinessType`,`InvoiceType`,`InvoiceAmount`,`SumPrice`,`SumTax`,`LastModify`,`InvoiceItems`,`QrCode`,`DeviceNo`,`AntiFakeCode`,`InvoiceCode`) VALUES (@TradeNo, @ShopIdent, @PlatformTid,@SerialNo, @PlatformCode, @InvoiceDate, @FilePath, @CipherText,@PayeeRegisterNo,@InvoiceNo,@PayerRegisterNo,@PayerName,@Memo,@Status,@TriggerStatus,@IvoiceKind,@BusinessType,@InvoiceType,@InvoiceAmount,@SumPrice,@SumTax,@LastModify,@InvoiceItems,@QrCode,@DeviceNo,@AntiFakeCode,@InvoiceCode)", parameters);
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged at error level
                // before the failure is turned into a return value.
                Logger.Error(ex.ToString());
                // Callers can tell a caught failure from a normal result only by this -1.
                return -1;
            }
        }

        /// <summary>
        /// Rewrites every column of the row whose TradeNo equals model.TradeNo and returns the
        /// ExecuteNonQuery result, or -1 when an exception is caught.
        /// </summary>
        public int Update(InvoiceInfo model)
        {
            // Unlike Insert, string properties are bound exactly as they are, with no ?? ""
            // substitution. @TradeNo is bound here but used only in the WHERE clause, so the trade
            // number itself is never changed.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.VarChar,150){Value = model.TradeNo},
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50){Value = model.ShopIdent},
					new MySqlParameter("@PlatformTid", MySqlDbType.VarChar,100){Value = model.PlatformTid},
					new MySqlParameter("@SerialNo", MySqlDbType.VarChar,100){Value = model.SerialNo},
                    new MySqlParameter("@PlatformCode", MySqlDbType.VarChar,50){Value = model.PlatformCode},
					new MySqlParameter("@InvoiceDate", MySqlDbType.Int64){Value = model.InvoiceDate.Ext_ToTimestamp()},
					new MySqlParameter("@FilePath", MySqlDbType.VarChar,300){Value = model.FilePath},
					new MySqlParameter("@CipherText", MySqlDbType.VarChar,500){Value = model.CipherText},
                    new MySqlParameter("@PayeeRegisterNo", MySqlDbType.VarChar,500){Value = model.PayeeRegisterNo},
					new MySqlParameter("@InvoiceNo", MySqlDbType.VarChar,300){Value = model.InvoiceNo},
					new MySqlParameter("@PayerRegisterNo", MySqlDbType.VarChar,300){Value = model.PayerRegisterNo},
					new MySqlParameter("@PayerName", MySqlDbType.VarChar,200){Value = model.PayerName},
					new MySqlParameter("@Memo", MySqlDbType.VarChar,300){Value = model.Memo},
					new MySqlParameter("@Status", MySqlDbType.Int32){Value = model.Status},
					new MySqlParameter("@TriggerStatus", MySqlDbType.VarChar,50){Value = model.TriggerStatus},
					new MySqlParameter("@IvoiceKind", MySqlDbType.Int32){Value = model.IvoiceKind},
					new MySqlParameter("@BusinessType", MySqlDbType.Int32){Value = model.BusinessType},
					new MySqlParameter("@InvoiceType", MySqlDbType.Int32){Value = model.InvoiceType},
					new MySqlParameter("@InvoiceAmount", MySqlDbType.Decimal){Value = model.InvoiceAmount},
					new MySqlParameter("@SumPrice", MySqlDbType.Decimal){Value = model.SumPrice},
					new MySqlParameter("@SumTax", MySqlDbType.Decimal){Value = model.SumTax},
					new MySqlParameter("@LastModify", MySqlDbType.Int64){Value = model.LastModify.Ext_ToTimestamp()},
					new MySqlParameter("@InvoiceItems", MySqlDbType.VarChar,4096){Value = model.InvoiceItems},
					new MySqlParameter("@QrCode", MySqlDbType.VarChar,500){Value = model.QrCode},
					new MySqlParameter("@DeviceNo", MySqlDbType.VarChar,300){Value = model.DeviceNo},
					new MySqlParameter("@AntiFakeCode", MySqlDbType.VarChar,300){Value = model.AntiFakeCode},
					new MySqlParameter("@InvoiceCode", MySqlDbType.VarChar,300){Value = model.InvoiceCode}
					};
            try
            {
                // The write lock from DbAccess is held only while the statement runs and is
                // released by the using block, even when the statement throws.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Every non-key column is overwritten, so a caller changing one field must
                    // first load the full model, for example through GetModel, or the other
                    // columns are replaced with whatever the model holds.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "UPDATE `invoice` SET `ShopIdent` = @ShopIdent, `PlatformTid` = @PlatformTid, `SerialNo` = @SerialNo,`PlatformCode`=@PlatformCode, `InvoiceDate` = @InvoiceDate, `FilePath` = @FilePath, `CipherText` = @CipherText, `PayeeRegisterNo` = @PayeeRegisterNo, `InvoiceNo` = @InvoiceNo, `PayerRegisterNo` = @PayerRegisterNo,`PayerName` = @PayerName, `Memo` = @Memo, `Status` = @Status, `TriggerStatus` = @TriggerStatus, `IvoiceKind` = @IvoiceKind, `BusinessType` = @BusinessType, `InvoiceType` = @InvoiceType, `InvoiceAmount` = @InvoiceAmount, `SumPrice` = @SumPrice, `SumTax` = @SumTax, `LastModify` = @LastModify, `InvoiceItems` = @InvoiceItems, `QrCode` = @QrCode, `DeviceNo` = @DeviceNo, `AntiFakeCode` = @AntiFakeCode, `InvoiceCode` = @InvoiceCode  WHERE `TradeNo` = @TradeNo", parameters);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed here, so a failure inside the locked block
                // still returns instead of throwing.
                Logger.Error(ex.ToString());
                // -1 marks a caught failure, as in Insert.
                return -1;
            }
        }

        /// <summary>
        /// Looks up one invoice by SerialNo and returns it, or null when no row matches or when an
        /// exception is caught and logged.
        /// </summary>
        public InvoiceInfo GetModel(string serialNo)
        {
            InvoiceInfo model = null;
            try
            {
                // SELECT * lets the reader reach every column by name, so the mapping below
                // depends on column names and not on their order.
                string sql = "SELECT * From `Invoice` where `SerialNo` = @SerialNo ";
                MySqlParameter[] parameters = {
                    new MySqlParameter("@SerialNo", MySqlDbType.VarChar,100){Value = serialNo}
                    };
                using (var dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Only the first row read is mapped. If several rows share a SerialNo, the
                    // rest are ignored, and which one comes first depends on the database because
                    // the query has no ORDER BY.
                    if (dr.Read())
                    {
                        // Casting an int to an enum always succeeds in C#, even when the stored
                        // number matches no defined member, so Status, IvoiceKind, BusinessType
                        // and InvoiceType can hold undefined values.
                        model = new InvoiceInfo()
                        {
                            TradeNo = MySqlHelperUtil.GetString(dr, "TradeNo"),
                            ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent"),
                            PlatformTid = MySqlHelperUtil.GetString(dr, "PlatformTid"),
                            SerialNo = MySqlHelperUtil.GetString(dr, "SerialNo"),
                            PlatformCode = MySqlHelperUtil.GetString(dr, "PlatformCode"),
                            InvoiceDate = MySqlHelperUtil.GetInt64(dr, "InvoiceDate").Ext_ToDateTime(),
                            FilePath = MySqlHelperUtil.GetString(dr, "FilePath"),
                            CipherText = MySqlHelperUtil.GetString(dr, "CipherText"),
                            PayeeRegisterNo = MySqlHelperUtil.GetString(dr, "PayeeRegisterNo"),
                            InvoiceNo = MySqlHelperUtil.GetString(dr, "InvoiceNo"),
                            PayerRegisterNo = MySqlHelperUtil.GetString(dr, "PayerRegisterNo"),
                            PayerName = MySqlHelperUtil.GetString(dr, "PayerName"),
                            Memo = MySqlHelperUtil.GetString(dr, "Memo"),
                            Status = (InvoiceStatus)MySqlHelperUtil.GetInt(dr, "Status"),
                            TriggerStatus = MySqlHelperUtil.GetString(dr, "TriggerStatus"),
                            IvoiceKind = (IvoiceKind)MySqlHelperUtil.GetInt(dr, "IvoiceKind"),
                            BusinessType = (BusinessType)MySqlHelperUtil.GetInt(dr, "BusinessType"),
                            InvoiceType = (InvoiceType)MySqlHelperUtil.GetInt(dr, "InvoiceType"),
                            InvoiceAmount = MySqlHelperUtil.GetDecimal(dr, "InvoiceAmount"),
                            SumPrice = MySqlHelperUtil.GetDecimal(dr, "SumPrice"),
                            SumTax = MySqlHelperUtil.GetDecimal(dr, "SumTax"),
                            LastModify = MySqlHelperUtil.GetInt64(dr, "LastModify").Ext_ToDateTime(),
                            InvoiceItems = MySqlHelperUtil.GetString(dr, "InvoiceItems"),
                            QrCode = MySqlHelperUtil.GetString(dr, "QrCode"),
                            DeviceNo = MySqlHelperUtil.GetString(dr, "DeviceNo"),
                            AntiFakeCode = MySqlHelperUtil.GetString(dr, "AntiFakeCode"),
                            InvoiceCode = MySqlHelperUtil.GetString(dr, "InvoiceCode"),
                        };
                    }
                    // The reader is closed here and then disposed by the using block; an exception
                    // skips this call, but disposal still runs.
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers see the same null for a database
                // error as for a serial number that was not found.
                Logger.Error(ex.ToString());
            }
            // model stays null unless a row was read and mapped.
            return model;
        }

        /// <summary>
        /// Returns every invoice whose PlatformTid equals the given value. The column-to-property
        /// mapping repeats GetModel's, so any column change has to be made in both places.
        /// </summary>
        public List<InvoiceInfo> GetLists(string platformTid)
        {
            // The list is created before the query, so the method never returns null; with no
            // matching rows it returns an empty list.
            List<InvoiceInfo> items = new List<InvoiceInfo>();
            try
            {
                string sql = "SELECT * From `Invoice` where `PlatformTid` = @PlatformTid ";
                MySqlParameter[] parameters = {
                    new MySqlParameter("@PlatformTid", MySqlDbType.VarChar,100){Value = platformTid}
                    };
                using (var dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Each row read is mapped and added in the order the reader returns them,
                    // which is not fixed because the query has no ORDER BY.
                    while (dr.Read())
                    {
                        InvoiceInfo model = new InvoiceInfo()
                        {
                            TradeNo = MySqlHelperUtil.GetString(dr, "TradeNo"),
                            ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent"),
                            PlatformTid = MySqlHelperUtil.GetString(dr, "PlatformTid"),
                            SerialNo = MySqlHelperUtil.GetString(dr, "SerialNo"),
                            PlatformCode = MySqlHelperUtil.GetString(dr, "PlatformCode"),
                            InvoiceDate = MySqlHelperUtil.GetInt64(dr, "InvoiceDate").Ext_ToDateTime(),
                            FilePath = MySqlHelperUtil.GetString(dr, "FilePath"),
                            CipherText = MySqlHelperUtil.GetString(dr, "CipherText"),
                            PayeeRegisterNo = MySqlHelperUtil.GetString(dr, "PayeeRegisterNo"),
                            InvoiceNo = MySqlHelperUtil.GetString(dr, "InvoiceNo"),
                            PayerRegisterNo = MySqlHelperUtil.GetString(dr, "PayerRegisterNo"),
                            PayerName = MySqlHelperUtil.GetString(dr, "PayerName"),
                            Memo = MySqlHelperUtil.GetString(dr, "Memo"),
                            Status = (InvoiceStatus)MySqlHelperUtil.GetInt(dr, "Status"),
                            TriggerStatus = MySqlHelperUtil.GetString(dr, "TriggerStatus"),
                            IvoiceKind = (IvoiceKind)MySqlHelperUtil.GetInt(dr, "IvoiceKind"),
                            BusinessType = (BusinessType)MySqlHelperUtil.GetInt(dr, "BusinessType"),
                            InvoiceType = (InvoiceType)MySqlHelperUtil.GetInt(dr, "InvoiceType"),
                            InvoiceAmount = MySqlHelperUtil.GetDecimal(dr, "InvoiceAmount"),
                            SumPrice = MySqlHelperUtil.GetDecimal(dr, "SumPrice"),
                            SumTax = MySqlHelperUtil.GetDecimal(dr, "SumTax"),
                            LastModify = MySqlHelperUtil.GetInt64(dr, "LastModify").Ext_ToDateTime(),
                            InvoiceItems = MySqlHelperUtil.GetString(dr, "InvoiceItems"),
                            QrCode = MySqlHelperUtil.GetString(dr, "QrCode"),
                            DeviceNo = MySqlHelperUtil.GetString(dr, "DeviceNo"),
                            AntiFakeCode = MySqlHelperUtil.GetString(dr, "AntiFakeCode"),
                            InvoiceCode = MySqlHelperUtil.GetString(dr, "InvoiceCode"),
                        };
                        // A row is added only after all its columns map without error. If row
                        // three fails, rows one and two are already in the list.
                        items.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // After an exception the catch returns whatever was added before it, so a partial
                // list looks the same to callers as a complete one.
                Logger.Error(ex.ToString());
            }
            // The result is an empty list when nothing matched or the query failed before any row
            // was read.
            return items;
        }
    }
}
