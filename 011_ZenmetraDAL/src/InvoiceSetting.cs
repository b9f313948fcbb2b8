/*
 * Stores the payee settings used for invoicing, one record per ShopIdent, in a MySQL table through
 * MySqlHelperUtil and DbAccess.BelrariaConnString. Insert and Update fill their nine parameters by
 * position from an InvoiceSettingInfo, converting CreateDate and LastModify to Int64 values with
 * Ext_ToTimestamp, and GetModel converts them back with Ext_ToDateTime. Exists counts rows for a
 * ShopIdent so a caller can choose between Insert and Update. Insert, Update and GetModel catch
 * and log their exceptions and return -1 or null, while Exists lets exceptions reach the caller.
 * Only Update holds the main-database write lock while its statement runs.
 */
using Zenmetra.Utility;
using System;
using System.Data;
using System.Text;
using Zenmetra.Models;
using System.Reflection;
using Log = log4net.LogManager;
using log4net;
using MySql.Data.MySqlClient;

namespace Zenmetra.DAL
{
    public class InvoiceSetting
    {
        /// <summary>
        /// The logger is named after InvoiceSetting and shared by every instance.
        /// </summary>
        private static readonly ILog Logger = Log.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 发票开票参数
        /**
         * 发票开票参数
         */
        public int Insert(InvoiceSettingInfo model)
        {
            // The parameters are created without values and filled by index below, so the order of
            // this array and the order of the assignments must stay the same.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50),
					new MySqlParameter("@PlatformCode", MySqlDbType.VarChar,50),
					new MySqlParameter("@PayeeAddress", MySqlDbType.VarChar,300),
					new MySqlParameter("@PayeeName", MySqlDbType.VarChar,300),
					new MySqlParameter("@PayeeOperator", MySqlDbType.VarChar,100),
					new MySqlParameter("@PayeeRegisterNo", MySqlDbType.VarChar,300),
					new MySqlParameter("@CreateDate", MySqlDbType.Int64),
					new MySqlParameter("@LastModify", MySqlDbType.Int64),
                    new MySqlParameter("@InvoiceShopIdent", MySqlDbType.VarChar,50)
					};
            // i walks the array from 0 to 8, so each assignment below goes to the parameter at the
            // matching position.
            int i = 0;
            parameters[i++].Value = model.ShopIdent;
            parameters[i++].Value = model.PlatformCode;
            parameters[i++].Value = model.PayeeAddress;
            parameters[i++].Value = model.PayeeName;
            parameters[i++].Value = model.PayeeOperator;
            parameters[i++].Value = model.PayeeRegisterNo;
            parameters[i++].Value = model.CreateDate.Ext_ToTimestamp();
            parameters[i++].Value = model.LastModify.Ext_ToTimestamp();
            // The last assignment uses i without incrementing it, which leaves i at 8, the index
            // of @InvoiceShopIdent.
            parameters[i].Value = model.InvoiceShopIdent;
            try
            {
                // Returns the ExecuteNonQuery result on success. A caught failure, such as the
                // database rejecting the row, logs the exception and returns -1.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "INSERT INTO `InvoiceSetting` (`ShopIdent`, `PlatformCode`, `PayeeAddress`,`PayeeName`, `PayeeOperator`, `PayeeRegisterNo`, `CreateDate`, `LastModify`,`InvoiceShopIdent`) VALUES (@ShopIdent, @PlatformCode, @PayeeAddress,@PayeeName, @PayeeOperator, @PayeeRegisterNo, @CreateDate, @LastModify,@InvoiceShopIdent)", parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// Returns true when at least one row has the given ShopIdent. Here count(0) counts every
        /// matching row, and Convert.ToInt32 turns the scalar result into an int.
        /// </summary>
        public bool Exists(string shopIdent)
        {
            string sql = "SELECT  count(0)  From `InvoiceSetting` where `ShopIdent` = @ShopIdent ";
            MySqlParameter[] parameters = {
                new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50){Value = shopIdent}
                };
            // This call is not wrapped in try/catch, so a database error throws to the caller
            // instead of being logged and turned into false.
            var count = Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters));
            return count > 0;
        }

        /// <summary>
        /// Overwrites every other column of the row keyed by model.ShopIdent, including CreateDate,
        /// and returns the ExecuteNonQuery result, or -1 when an exception is caught.
        /// </summary>
        public int Update(InvoiceSettingInfo model)
        {
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50),
					new MySqlParameter("@PlatformCode", MySqlDbType.VarChar,50),
					new MySqlParameter("@PayeeAddress", MySqlDbType.VarChar,300),
					new MySqlParameter("@PayeeName", MySqlDbType.VarChar,300),
					new MySqlParameter("@PayeeOperator", MySqlDbType.VarChar,100),
					new MySqlParameter("@PayeeRegisterNo", MySqlDbType.VarChar,300),
					new MySqlParameter("@CreateDate", MySqlDbType.Int64),
					new MySqlParameter("@LastModify", MySqlDbType.Int64),
                    new MySqlParameter("@InvoiceShopIdent", MySqlDbType.VarChar,50)
					};
            // Fills the parameters in the same positional order as Insert, and the array above
            // must keep that order.
            int i = 0;
            parameters[i++].Value = model.ShopIdent;
            parameters[i++].Value = model.PlatformCode;
            parameters[i++].Value = model.PayeeAddress;
            parameters[i++].Value = model.PayeeName;
            parameters[i++].Value = model.PayeeOperator;
            parameters[i++].Value = model.PayeeRegisterNo;
            parameters[i++].Value = model.CreateDate.Ext_ToTimestamp();
            parameters[i++].Value = model.LastModify.Ext_ToTimestamp();
            parameters[i].Value = model.InvoiceShopIdent;
            try
            {
                // The DbAccess write lock is held only for the UPDATE and released by the using
                // block.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, "UPDATE `invoicesetting` SET `PlatformCode` = @PlatformCode, `PayeeAddress` = @PayeeAddress, `PayeeName` = @PayeeName,`PayeeOperator`=@PayeeOperator, `PayeeRegisterNo` = @PayeeRegisterNo, `CreateDate` = @CreateDate, `LastModify` = @LastModify,`InvoiceShopIdent`=@InvoiceShopIdent  WHERE `ShopIdent` = @ShopIdent", parameters);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed update returns -1 to the
                // caller.
                Logger.Error(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Returns the settings row for a ShopIdent, or null when none exists or an exception is
        /// caught and logged.
        /// </summary>
        public InvoiceSettingInfo GetModel(string shopIdent)
        {
            InvoiceSettingInfo model = null;
            try
            {
                string sql = "SELECT * From `invoicesetting` where `shopIdent` = @ShopIdent ";
                MySqlParameter[] parameters = {
                    new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,50){Value = shopIdent}
                    };
                using (var dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    // Only the first matching row is mapped into the model.
                    if (dr.Read())
                    {
                        model = new InvoiceSettingInfo()
                        {
                            ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent"),
                            PlatformCode = MySqlHelperUtil.GetString(dr, "PlatformCode"),
                            PayeeAddress = MySqlHelperUtil.GetString(dr, "PayeeAddress"),
                            PayeeName = MySqlHelperUtil.GetString(dr, "PayeeName"),
                            PayeeOperator = MySqlHelperUtil.GetString(dr, "PayeeOperator"),
                            PayeeRegisterNo = MySqlHelperUtil.GetString(dr, "PayeeRegisterNo"),
                            CreateDate = MySqlHelperUtil.GetInt64(dr, "CreateDate").Ext_ToDateTime(),
                            LastModify = MySqlHelperUtil.GetInt64(dr, "LastModify").Ext_ToDateTime(),
                            InvoiceShopIdent = MySqlHelperUtil.GetString(dr, "InvoiceShopIdent")
                        };
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            // A null result covers both a missing row and a caught error.
            return model;
        }
    }
}
