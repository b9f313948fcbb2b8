/*
 * Reads and writes the delivery-bill print layout settings kept in the `DeliveryBillSetting`
 * table, where Update and GetModel address rows by ShopId. Insert and Update fill the same
 * fourteen parameters by position from the model and run under the main-database write lock.
 * GetModel and GetList read without that lock and map each row back onto a
 * DeliveryBillSettingInfo. Every method catches its own exceptions, logs them and returns a
 * fallback: -1 for writes, null or a partly filled model for GetModel, and whatever rows were read
 * so far for GetList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Reflection;
using log4net;
using Zenmetra.Models;
using Zenmetra.Utility;
using MySql.Data.MySqlClient;
namespace Zenmetra.DAL
{
    /// <summary>
    /// 物流单打印设置表数据访问层。
    /// </summary>
    public class DeliveryBillSetting
    {
        /// <summary>
        /// One static logger for the class, named after the declaring type, shared by every
        /// instance and method below.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="model">物流单设置实体</param>
        /// <returns>受影响行数</returns>
        public int Insert(DeliveryBillSettingInfo model)
        {
            // Every setting column is bound as a string with size 0; only ShopId is Int32. Values
            // are assigned by array index below, so this declaration order is the contract the
            // assignment block relies on.
            MySqlParameter[] parameters = {
                   new MySqlParameter("@PrintMode", MySqlDbType.String,0),
                   new MySqlParameter("@PrintPageNo", MySqlDbType.String,0),
                   new MySqlParameter("@PrintBarcode", MySqlDbType.String,0),
                   new MySqlParameter("@OrderNo", MySqlDbType.String,0),
                   new MySqlParameter("@DecimalPosition", MySqlDbType.String,0),
                   new MySqlParameter("@MarginLeft", MySqlDbType.String,0),
                   new MySqlParameter("@MarginTop", MySqlDbType.String,0),
                   new MySqlParameter("@PaperType", MySqlDbType.String,0),
                   new MySqlParameter("@PrintStub", MySqlDbType.String,0),
                   new MySqlParameter("@PageWidth", MySqlDbType.String,0),
                   new MySqlParameter("@PageHeight", MySqlDbType.String,0),
                   new MySqlParameter("@BillCountPerPage", MySqlDbType.String,0),
                   new MySqlParameter("@Orientation", MySqlDbType.String,0),
                   new MySqlParameter("@ShopId",MySqlDbType.Int32)          
                  };
            // i advances once per assignment, so the Nth assignment fills the Nth declared
            // parameter; adding or reordering a column means changing both lists in step, or
            // values land under the wrong name.
            int i = 0;
            parameters[i++].Value = model.PrintMode;
            parameters[i++].Value = model.PrintPageNo;
            parameters[i++].Value = model.PrintBarcode;
            parameters[i++].Value = model.OrderNo;
            parameters[i++].Value = model.DecimalPosition;
            parameters[i++].Value = model.MarginLeft;
            parameters[i++].Value = model.MarginTop;
            parameters[i++].Value = model.PaperType;
            parameters[i++].Value = model.PrintStub;
            parameters[i++].Value = model.PageWidth;
            parameters[i++].Value = model.PageHeight;
            parameters[i++].Value = model.BillCountPerPage;
            parameters[i++].Value = model.Orientation;
            parameters[i++].Value = model.ShopId;
            try
            {
                // ID is not in the column list, so the new row gets whatever the table supplies
                // for it; GetModel later reads it back.
                string sql = "INSERT INTO `DeliveryBillSetting` (`PrintMode`, `PrintPageNo`, `PrintBarcode`,`OrderNo`, `DecimalPosition`, `MarginLeft`, `MarginTop`, `PaperType`, `PrintStub`, `PageWidth`, `PageHeight`, `BillCountPerPage`, `Orientation`, `ShopId`) VALUES (@PrintMode, @PrintPageNo, @PrintBarcode,@OrderNo, @DecimalPosition, @MarginLeft, @MarginTop, @PaperType, @PrintStub, @PageWidth, @PageHeight, @BillCountPerPage, @Orientation, @ShopId)";
                // The write lock is held only while the statement runs and is released when the
                // using block exits, including through the return or an exception.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Returns the affected row count from the helper, which is 1 for a successful
                    // single-row insert.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters);
                }
            }
            catch (System.Exception ex)
            {
                // The full exception text, stack trace included, is logged, and -1 tells the
                // caller the write failed, as opposed to 0 rows affected.
                Logger.Error(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model">物流单设置实体</param>
        /// <returns>受影响行数</returns>
        public int Update(DeliveryBillSettingInfo model)
        {
            // Same parameter layout as Insert; here ShopId is used only in the WHERE clause and is
            // never changed.
            MySqlParameter[] parameters = {
                   new MySqlParameter("@PrintMode", MySqlDbType.String,0),
                   new MySqlParameter("@PrintPageNo", MySqlDbType.String,0),
                   new MySqlParameter("@PrintBarcode", MySqlDbType.String,0),
                   new MySqlParameter("@OrderNo", MySqlDbType.String,0),
                   new MySqlParameter("@DecimalPosition", MySqlDbType.String,0),
                   new MySqlParameter("@MarginLeft", MySqlDbType.String,0),
                   new MySqlParameter("@MarginTop", MySqlDbType.String,0),
                   new MySqlParameter("@PaperType", MySqlDbType.String,0),
                   new MySqlParameter("@PrintStub", MySqlDbType.String,0),
                   new MySqlParameter("@PageWidth", MySqlDbType.String,0),
                   new MySqlParameter("@PageHeight", MySqlDbType.String,0),
                   new MySqlParameter("@BillCountPerPage", MySqlDbType.String,0),
                   new MySqlParameter("@Orientation", MySqlDbType.String,0),
                   new MySqlParameter("@ShopId",MySqlDbType.Int32)
                  };
            int i = 0;
            parameters[i++].Value = model.PrintMode;
            parameters[i++].Value = model.PrintPageNo;
            parameters[i++].Value = model.PrintBarcode;
            parameters[i++].Value = model.OrderNo;
            parameters[i++].Value = model.DecimalPosition;
            parameters[i++].Value = model.MarginLeft;
            parameters[i++].Value = model.MarginTop;
            parameters[i++].Value = model.PaperType;
            parameters[i++].Value = model.PrintStub;
            parameters[i++].Value = model.PageWidth;
            parameters[i++].Value = model.PageHeight;
            parameters[i++].Value = model.BillCountPerPage;
            parameters[i++].Value = model.Orientation;
            parameters[i++].Value = model.ShopId;
            try
            {
                // Every setting column is overwritten from the model, so callers must pass a fully
                // populated model rather than only the changed fields. If no row has this ShopId
                // the result is 0, not -1, and no row is created.
                string sql = "UPDATE `DeliveryBillSetting` SET `PrintMode` = @PrintMode, `PrintPageNo` = @PrintPageNo, `PrintBarcode` = @PrintBarcode,`OrderNo`=@OrderNo, `DecimalPosition` = @DecimalPosition, `MarginLeft` = @MarginLeft, `MarginTop` = @MarginTop, `PaperType` = @PaperType, `PrintStub` = @PrintStub, `PageWidth` = @PageWidth, `PageHeight` = @PageHeight, `BillCountPerPage` = @BillCountPerPage, `Orientation` = @Orientation WHERE `ShopId` = @ShopId";
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Returns the first row found for shopId, or null when there is none; if several rows
        /// share the ShopId, only the first one the reader yields is used.
        /// </summary>
        public  DeliveryBillSettingInfo GetModel(int shopId)
        {
            DeliveryBillSettingInfo model = null;
            try
            {
                string strSql = string.Empty;
                // shopId is an int and is formatted straight into the text, e.g. 42 gives "SELECT
                // * From `DeliveryBillSetting` where `ShopId` = 42 ".
                strSql = string.Format("SELECT * From `DeliveryBillSetting` where `ShopId` = {0} ",shopId);
                // Reads go through the helper without taking the write lock used by Insert and
                // Update.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString,CommandType.Text,strSql))
                {
                    if (reader.Read())
                    {
                        // The model is created before its fields are filled, so an exception
                        // partway through the columns leaves a partly filled object that is still
                        // returned.
                        model = new DeliveryBillSettingInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.PrintMode = MySqlHelperUtil.GetString(reader, "PrintMode");
                        model.PrintPageNo = MySqlHelperUtil.GetString(reader, "PrintPageNo");
                        model.PrintBarcode = MySqlHelperUtil.GetString(reader, "PrintBarcode");
                        model.OrderNo = MySqlHelperUtil.GetString(reader, "OrderNo");
                        model.DecimalPosition = MySqlHelperUtil.GetString(reader, "DecimalPosition");
                        model.MarginLeft = MySqlHelperUtil.GetString(reader, "MarginLeft");
                        model.MarginTop = MySqlHelperUtil.GetString(reader, "MarginTop");
                        model.PaperType = MySqlHelperUtil.GetString(reader, "PaperType");
                        model.PrintStub = MySqlHelperUtil.GetString(reader, "PrintStub");
                        model.PageWidth = MySqlHelperUtil.GetString(reader, "PageWidth");
                        model.PageHeight = MySqlHelperUtil.GetString(reader, "PageHeight");
                        model.BillCountPerPage = MySqlHelperUtil.GetString(reader, "BillCountPerPage");
                        model.Orientation = MySqlHelperUtil.GetString(reader, "Orientation");
                        model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                    }
                    reader.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Only logs; the method then returns model, which is null if the failure came
                // before a row was read.
                Logger.Error(ex.ToString());
            }
            return model;
        }

        /// <summary>
        /// Loads every row of the table with no filter, one new model per row.
        /// </summary>
        public List<DeliveryBillSettingInfo> GetList()
        {
            List<DeliveryBillSettingInfo> list = new List<DeliveryBillSettingInfo>();
            // Declared outside the loop but replaced on each pass, so every list entry is a
            // separate object.
            DeliveryBillSettingInfo model = null;
            try
            {
                string strSql = "SELECT * From `DeliveryBillSetting` ";
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (reader.Read())
                    {
                        model = new DeliveryBillSettingInfo();
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        model.PrintMode = MySqlHelperUtil.GetString(reader, "PrintMode");
                        model.PrintPageNo = MySqlHelperUtil.GetString(reader, "PrintPageNo");
                        model.PrintBarcode = MySqlHelperUtil.GetString(reader, "PrintBarcode");
                        model.OrderNo = MySqlHelperUtil.GetString(reader, "OrderNo");
                        model.DecimalPosition = MySqlHelperUtil.GetString(reader, "DecimalPosition");
                        model.MarginLeft = MySqlHelperUtil.GetString(reader, "MarginLeft");
                        model.MarginTop = MySqlHelperUtil.GetString(reader, "MarginTop");
                        model.PaperType = MySqlHelperUtil.GetString(reader, "PaperType");
                        model.PrintStub = MySqlHelperUtil.GetString(reader, "PrintStub");
                        model.PageWidth = MySqlHelperUtil.GetString(reader, "PageWidth");
                        model.PageHeight = MySqlHelperUtil.GetString(reader, "PageHeight");
                        model.BillCountPerPage = MySqlHelperUtil.GetString(reader, "BillCountPerPage");
                        model.Orientation = MySqlHelperUtil.GetString(reader, "Orientation");
                        model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                        list.Add(model);
                    }
                    reader.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Rows read before an error stay in the list, so a partial list looks the same to
                // the caller as a complete one.
                Logger.Error(ex.ToString());
            }
            return list;
        }
    }   
}
