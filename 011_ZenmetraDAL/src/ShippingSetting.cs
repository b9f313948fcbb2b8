/*
 * Reads and writes per-shop rows of the MySQL `ShippingSetting` table and maps each row to a
 * ShippingSettingInfo, which is mostly on/off flags plus a font style and two sizes. Rows are
 * located by ShopId: GetModel and the model-taking ExsistRecord select by it, UpdateModel rewrites
 * the matching row, and InsertModel adds a new row. InsertModel does not look for an existing row
 * itself; ExsistRecord(model) does that lookup separately. Writes hold a main-database write lock
 * from DbAccess for the length of the statement, and reads do not. Read failures are logged and
 * rethrown, while write failures are logged and returned as -1.
 */
using System;
using System.Linq;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
using MySql.Data.MySqlClient;
using System.Reflection;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Holds no per-instance state. Every call opens its own reader or command through
    /// MySqlHelperUtil against DbAccess.BelrariaConnString, so instances can be created freely and
    /// calls need no set order.
    /// </summary>
    public class ShippingSetting
    {

        /// <summary>
        /// One logger for the type, shared by all instances. Each catch block writes ex.ToString()
        /// to it, so the log gets the message, the inner exceptions and the stack trace.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns the settings row for shopId, or null if the table has no row for it. The int is
        /// formatted straight into the SQL text, so shopId 42 produces "Select * from
        /// `ShippingSetting` where `ShopId` = 42 ".
        /// </summary>
        public ShippingSettingInfo GetModel(int shopId)
        {

            // Stays null unless a row is read. This null is the "not found" result that callers
            // must check for.
            ShippingSettingInfo model = null;
            string sql = string.Empty;
            sql = string.Format("Select * from `ShippingSetting` where `ShopId` = {0} ", shopId);
            try
            {
                // The using block disposes the reader even when mapping a column throws partway
                // through the row.
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, sql))
                {
                    // Only the first matching row is mapped. If several rows share a ShopId, the
                    // rest are ignored, and which one comes first depends on the database.
                    if (reader.Read())
                    {
                        model = new ShippingSettingInfo();
                        // ID and ShopId are read through MySqlHelperUtil.GetInt, while the flag
                        // columns below are converted directly.
                        model.ID = MySqlHelperUtil.GetInt(reader, "ID");
                        // Each Convert.ToBoolean column must be non-NULL, because a DBNull makes
                        // Convert.ToBoolean throw InvalidCastException, which is logged and
                        // rethrown. Numeric values convert as nonzero true, so 1 gives true and 0
                        // gives false.
                        model.OrderNum = Convert.ToBoolean(reader["OrderNum"]);
                        model.SendTime = Convert.ToBoolean(reader["SendTime"]);
                        model.BuyerName = Convert.ToBoolean(reader["BuyerName"]);
                        model.BuyerID = Convert.ToBoolean(reader["BuyerID"]);
                        model.BuyerPhone = Convert.ToBoolean(reader["BuyerPhone"]);
                        model.BuyerTelephone = Convert.ToBoolean(reader["BuyerTelephone"]);
                        model.BuyerAdd = Convert.ToBoolean(reader["BuyerAdd"]);
                        model.BuyerMessage = Convert.ToBoolean(reader["BuyerMessage"]);
                        model.SellerName = Convert.ToBoolean(reader["SellerName"]);
                        model.SellerID = Convert.ToBoolean(reader["SellerID"]);
                        model.SellerPhone = Convert.ToBoolean(reader["SellerPhone"]);
                        model.SellerTelephone = Convert.ToBoolean(reader["SellerTelephone"]);
                        model.SellerAdd = Convert.ToBoolean(reader["SellerAdd"]);
                        model.SellerMessage = Convert.ToBoolean(reader["SellerMessage"]);
                        model.MerchandiseIndex = Convert.ToBoolean(reader["MerchandiseIndex"]);
                        model.MerchandiseNum = Convert.ToBoolean(reader["MerchandiseNum"]);
                        model.MerchandiseCount = Convert.ToBoolean(reader["MerchandiseCount"]);
                        model.MerchandiseName = Convert.ToBoolean(reader["MerchandiseName"]);
                        model.MerchandiseAtt = Convert.ToBoolean(reader["MerchandiseAtt"]);
                        model.MerchandisePrice = Convert.ToBoolean(reader["MerchandisePrice"]);
                        model.MerchandisePostPrice = Convert.ToBoolean(reader["MerchandisePostPrice"]);
                        model.MerchandiseAllPrice = Convert.ToBoolean(reader["MerchandiseAllPrice"]);
                        model.MerchandiseAllCount = Convert.ToBoolean(reader["MerchandiseAllCount"]);
                        model.MerchandiseAllPostPrice = Convert.ToBoolean(reader["MerchandiseAllPostPrice"]);
                        model.MerchandiseAllDisCount = Convert.ToBoolean(reader["MerchandiseAllDisCount"]);
                        model.MerchandiseAllPostAndAllPrice = Convert.ToBoolean(reader["MerchandiseAllPostAndAllPrice"]);
                        model.MerchandiseDiscount = Convert.ToBoolean(reader["MerchandiseDiscount"]);
                        model.MerchandisePic = Convert.ToBoolean(reader["MerchandisePic"]);
                        model.ShopName = Convert.ToBoolean(reader["ShopName"]);
                        model.ShopURL = Convert.ToBoolean(reader["ShopURL"]);
                        model.Destination = Convert.ToBoolean(reader["Destination"]);
                        model.DlyCompany = Convert.ToBoolean(reader["DlyCompany"]);
                        model.DlyNum = Convert.ToBoolean(reader["DlyNum"]);
                        model.CodFee = Convert.ToBoolean(reader["CodFee"]);
                        model.CreateDate = Convert.ToBoolean(reader["CreateDate"]);
                        model.ProductURL = Convert.ToBoolean(reader["ProductURL"]);
                        // DBNull.ToString() returns an empty string, so a NULL FontStyle becomes
                        // "" rather than null.
                        model.FontStyle = reader["FontStyle"].ToString();
                        // A NULL TitleSize keeps whatever value the ShippingSettingInfo instance
                        // already holds instead of throwing. Convert.ToInt32 throws
                        // OverflowException if the stored value is outside the int range.
                        model.TitleSize = reader["TitleSize"] == DBNull.Value ? model.TitleSize : Convert.ToInt32(reader["TitleSize"]);
                        // Handles a NULL ContentSize the same way: the model's existing value is
                        // kept.
                        model.ContentSize = reader["ContentSize"] == DBNull.Value ? model.ContentSize : Convert.ToInt32(reader["ContentSize"]);
                        // These three flags go through MySqlHelperUtil.GetBoolean with false as
                        // the third argument, unlike the Convert.ToBoolean columns above.
                        model.InvoiceTitle = MySqlHelperUtil.GetBoolean(reader, "InvoiceTitle", false);
                        model.QRCode = MySqlHelperUtil.GetBoolean(reader, "QRCode", false);
                        model.PackageQRCode = MySqlHelperUtil.GetBoolean(reader, "PackageQRCode", false);
                        model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                    }
                    // The reader is closed before returning, and the using block disposes it as
                    // well. When no row matched, model is still null here.
                    reader.Close();
                    return model;
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception, then rethrows it to the caller. Unlike the write
                // methods, a read failure is not turned into a return code.
                Logger.Error(ex.ToString());
                throw ex;

            }
        }
        /// <summary>
        /// Adds a new row built from every field of model, including ShopId. Returns the value from
        /// MySqlHelperUtil.ExecuteNonQuery, or -1 if anything throws while building or running the
        /// statement. The new row's ID is not returned.
        /// </summary>
        public int InsertModel(ShippingSettingInfo model)
        {

            // The SQL binds parameters by name, but the values below are assigned by position.
            // This array's order must therefore match the assignment order line for line, though
            // it need not match the column order in the INSERT. TitleSize and ContentSize are
            // Int64, ShopId is Int32, FontStyle is VarChar, and the rest are Bit.
            MySqlParameter[] parameters = new MySqlParameter[]{

                    new MySqlParameter("@OrderNum",MySqlDbType.Bit),
                    new MySqlParameter("@SendTime",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerName",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerID",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerPhone",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerTelephone",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerAdd",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerMessage",MySqlDbType.Bit),
                    new MySqlParameter("@SellerName",MySqlDbType.Bit),
                    new MySqlParameter("@SellerID",MySqlDbType.Bit),
                    new MySqlParameter("@SellerPhone",MySqlDbType.Bit),
                    new MySqlParameter("@SellerTelephone",MySqlDbType.Bit),
                    new MySqlParameter("@SellerAdd",MySqlDbType.Bit),
                    new MySqlParameter("@SellerMessage",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseIndex",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseNum",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseName",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAtt",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePostPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPostPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllDisCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPostAndAllPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseDiscount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePic",MySqlDbType.Bit),
                    new MySqlParameter("@ShopName",MySqlDbType.Bit),
                    new MySqlParameter("@ShopURL",MySqlDbType.Bit),
                    new MySqlParameter("@Destination",MySqlDbType.Bit),
                    new MySqlParameter("@TitleSize",MySqlDbType.Int64),
                    new MySqlParameter("@ContentSize",MySqlDbType.Int64),
                    new MySqlParameter("@DlyCompany",MySqlDbType.Bit),
                    new MySqlParameter("@DlyNum",MySqlDbType.Bit),
                    new MySqlParameter("@CodFee",MySqlDbType.Bit),
                    new MySqlParameter("@ShopId",MySqlDbType.Int32),
                    new MySqlParameter("@InvoiceTitle",MySqlDbType.Bit),
                    new MySqlParameter("@QRCode",MySqlDbType.Bit),
                    new MySqlParameter("@CreateDate",MySqlDbType.Bit),
                    new MySqlParameter("@ProductURL",MySqlDbType.Bit),
                    new MySqlParameter("@PackageQRCode",MySqlDbType.Bit),
                    new MySqlParameter("@FontStyle",MySqlDbType.VarChar)

            
            };
            // index walks the 43 parameters in order. For example, parameters[31] is @TitleSize
            // and receives model.TitleSize. Adding a parameter without an assignment in the same
            // position shifts every later value onto the wrong name.
            int index = 0;
            parameters[index++].Value = model.OrderNum;
            parameters[index++].Value = model.SendTime;
            parameters[index++].Value = model.BuyerName;
            parameters[index++].Value = model.BuyerID;
            parameters[index++].Value = model.BuyerPhone;
            parameters[index++].Value = model.BuyerTelephone;
            parameters[index++].Value = model.BuyerAdd;
            parameters[index++].Value = model.BuyerMessage;
            parameters[index++].Value = model.SellerName;
            parameters[index++].Value = model.SellerID;
            parameters[index++].Value = model.SellerPhone;
            parameters[index++].Value = model.SellerTelephone;
            parameters[index++].Value = model.SellerAdd;
            parameters[index++].Value = model.SellerMessage;
            parameters[index++].Value = model.MerchandiseIndex;
            parameters[index++].Value = model.MerchandiseNum;
            parameters[index++].Value = model.MerchandiseCount;
            parameters[index++].Value = model.MerchandiseName;
            parameters[index++].Value = model.MerchandiseAtt;
            parameters[index++].Value = model.MerchandisePrice;
            parameters[index++].Value = model.MerchandisePostPrice;
            parameters[index++].Value = model.MerchandiseAllPrice;
            parameters[index++].Value = model.MerchandiseAllCount;
            parameters[index++].Value = model.MerchandiseAllPostPrice;
            parameters[index++].Value = model.MerchandiseAllDisCount;
            parameters[index++].Value = model.MerchandiseAllPostAndAllPrice;
            parameters[index++].Value = model.MerchandiseDiscount;
            parameters[index++].Value = model.MerchandisePic;
            parameters[index++].Value = model.ShopName;
            parameters[index++].Value = model.ShopURL;
            parameters[index++].Value = model.Destination;
            // The int sizes are stored into Int64 parameters, a widening that cannot lose a value.
            parameters[index++].Value = model.TitleSize;
            parameters[index++].Value = model.ContentSize;
            parameters[index++].Value = model.DlyCompany;
            parameters[index++].Value = model.DlyNum;
            parameters[index++].Value = model.CodFee;
            // ShopId is written as an ordinary column here, so the new row carries the key that
            // GetModel and UpdateModel later match on.
            parameters[index++].Value = model.ShopId;
            parameters[index++].Value = model.InvoiceTitle;
            parameters[index++].Value = model.QRCode;
            parameters[index++].Value = model.CreateDate;
            parameters[index++].Value = model.ProductURL;
            parameters[index++].Value = model.PackageQRCode;
            // Last assignment: index reaches 43, which equals the array length.
            parameters[index++].Value = model.FontStyle;
            try
            {
                // ID is not in the column list, so its value comes from the table definition.
                // Adding a column means changing three places: the parameter array, the assignment
                // sequence and both lists in this statement.
                string sql = @"INSERT INTO `ShippingSetting` (`OrderNum`, `SendTime`, 
                `BuyerName`, `BuyerID`, `BuyerPhone`, `BuyerTelephone`, `BuyerAdd`, `BuyerMessage`, 
                `SellerName`, `SellerID`, `SellerPhone`, `SellerTelephone`, `SellerAdd`, `SellerMessage`, 
                `MerchandiseIndex`, `MerchandiseNum`, `MerchandiseCount`, `MerchandiseName`, `MerchandiseAtt`, `MerchandisePrice`, `MerchandisePostPrice`, 
                `MerchandiseAllPrice`, `MerchandiseAllCount`, `MerchandiseAllPostPrice`, `MerchandiseAllDisCount`, 
                `MerchandiseAllPostAndAllPrice`, `MerchandiseDiscount`, `MerchandisePic`, `ShopName`, `ShopURL`, `Destination`, `TitleSize`, `ContentSize`, `DlyCompany`, `DlyNum`,`CodFee`,`ShopId`,`InvoiceTitle`,`QRCode`,`CreateDate`,`ProductURL`,`PackageQRCode`,`FontStyle`) 
                VALUES (@OrderNum, @SendTime,@BuyerName, @BuyerID, @BuyerPhone, @BuyerTelephone, @BuyerAdd, @BuyerMessage, @SellerName, 
                @SellerID, @SellerPhone, @SellerTelephone, @SellerAdd, @SellerMessage, 
                @MerchandiseIndex, @MerchandiseNum, @MerchandiseCount, @MerchandiseName, @MerchandiseAtt, @MerchandisePrice, @MerchandisePostPrice,
                @MerchandiseAllPrice, @MerchandiseAllCount, @MerchandiseAllPostPrice, @MerchandiseAllDisCount, 
                @MerchandiseAllPostAndAllPrice, @MerchandiseDiscount, @MerchandisePic, @ShopName, @ShopURL, @Destination, @TitleSize, @ContentSize, @DlyCompany, @DlyNum, @CodFee, @ShopId, @InvoiceTitle,@QRCode,@CreateDate,@ProductURL,@PackageQRCode,@FontStyle)";
                // The write lock is held only while the statement runs. The using block releases
                // it on dispose, including when ExecuteNonQuery throws.
                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Returns the helper's result directly, so a successful insert is reported
                    // with whatever count it gives.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, System.Data.CommandType.Text, sql, parameters);
                }

            }
            catch (Exception ex)
            {
                // Any failure becomes -1 after logging. Callers cannot tell a connection error
                // from a constraint error, but they can distinguish -1 from a zero count.
                Logger.Error(ex.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Overwrites every setting column of the row whose ShopId equals model.ShopId; rows are
        /// not matched by ID. When no row has that ShopId, nothing changes and the helper's result
        /// is returned, not -1. A failure returns -1 as in InsertModel.
        /// </summary>
        public int UpdateModel(ShippingSettingInfo model)
        {
            // ShopId appears only in the WHERE clause and ID not at all, so neither is changed.
            // Every other column is set from model, so a model with only some fields filled
            // replaces the stored flags with that model's values for the rest.
            string sql = @"UPDATE `ShippingSetting` SET `OrderNum` = @OrderNum,`SendTime` = @SendTime ,
`BuyerName` = @BuyerName,`BuyerID` = @BuyerID,`BuyerPhone` = @BuyerPhone,`BuyerTelephone` = @BuyerTelephone,`BuyerAdd` = @BuyerAdd,`BuyerMessage` = @BuyerMessage,
`SellerName` = @SellerName,`SellerID` = @SellerID,`SellerPhone` = @SellerPhone,`SellerTelephone` = @SellerTelephone,`SellerAdd` = @SellerAdd,`SellerMessage` = @SellerMessage,
`MerchandiseIndex` = @MerchandiseIndex,`MerchandiseNum` = @MerchandiseNum,`MerchandiseCount` = @MerchandiseCount,`MerchandiseName` = @MerchandiseName,`MerchandiseAtt` = @MerchandiseAtt,`MerchandisePrice` = @MerchandisePrice,`MerchandisePostPrice` = @MerchandisePostPrice,
`MerchandiseAllPrice` = @MerchandiseAllPrice,`MerchandiseAllCount` = @MerchandiseAllCount,`MerchandiseAllPostPrice` = @MerchandiseAllPostPrice,`MerchandiseAllDisCount` = @MerchandiseAllDisCount,
`MerchandiseAllPostAndAllPrice` = @MerchandiseAllPostAndAllPrice,`MerchandiseDiscount` = @MerchandiseDiscount,`MerchandisePic` = @MerchandisePic,`ShopName` = @ShopName,`ShopURL` = @ShopURL,`Destination` = @Destination,`TitleSize` = @TitleSize,`ContentSize` = @ContentSize ,`DlyCompany` = @DlyCompany, `DlyNum` = @DlyNum, `CodFee`=@CodFee, `InvoiceTitle` = @InvoiceTitle , `QRCode` = @QRCode,`PackageQRCode`=@PackageQRCode ,`CreateDate`=@CreateDate ,`ProductURL`=@ProductURL,`FontStyle`=@FontStyle  
WHERE `ShopId` = @ShopId";

            // The order here differs from InsertModel's: InvoiceTitle, QRCode, PackageQRCode,
            // CreateDate, ProductURL and FontStyle come before ShopId, which is last. The
            // assignments below follow this order, so neither array can be copied from the other.
            MySqlParameter[] parameters = new MySqlParameter[]{

                    new MySqlParameter("@OrderNum",MySqlDbType.Bit),
                    new MySqlParameter("@SendTime",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerName",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerID",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerPhone",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerTelephone",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerAdd",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerMessage",MySqlDbType.Bit),
                    new MySqlParameter("@SellerName",MySqlDbType.Bit),
                    new MySqlParameter("@SellerID",MySqlDbType.Bit),
                    new MySqlParameter("@SellerPhone",MySqlDbType.Bit),
                    new MySqlParameter("@SellerTelephone",MySqlDbType.Bit),
                    new MySqlParameter("@SellerAdd",MySqlDbType.Bit),
                    new MySqlParameter("@SellerMessage",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseIndex",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseNum",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseName",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAtt",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePostPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPostPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllDisCount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseAllPostAndAllPrice",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandiseDiscount",MySqlDbType.Bit),
                    new MySqlParameter("@MerchandisePic",MySqlDbType.Bit),
                    new MySqlParameter("@ShopName",MySqlDbType.Bit),
                    new MySqlParameter("@ShopURL",MySqlDbType.Bit),
                    new MySqlParameter("@Destination",MySqlDbType.Bit),
                    new MySqlParameter("@TitleSize",MySqlDbType.Int64),
                    new MySqlParameter("@ContentSize",MySqlDbType.Int64),
                    new MySqlParameter("@DlyCompany",MySqlDbType.Bit),
                    new MySqlParameter("@DlyNum",MySqlDbType.Bit),
                    new MySqlParameter("@CodFee",MySqlDbType.Bit),
                    new MySqlParameter("@InvoiceTitle",MySqlDbType.Bit),
                    new MySqlParameter("@QRCode",MySqlDbType.Bit),
                    new MySqlParameter("@PackageQRCode",MySqlDbType.Bit),
                    new MySqlParameter("@CreateDate",MySqlDbType.Bit),
                    new MySqlParameter("@ProductURL",MySqlDbType.Bit),
                    new MySqlParameter("@FontStyle",MySqlDbType.VarChar), 

                    new MySqlParameter("@ShopId",MySqlDbType.Int32)

            
            };
            // Same positional assignment as in InsertModel, using this method's own order, so that
            // parameters[42] ends up as @ShopId.
            int index = 0;
            parameters[index++].Value = model.OrderNum;
            parameters[index++].Value = model.SendTime;
            parameters[index++].Value = model.BuyerName;
            parameters[index++].Value = model.BuyerID;
            parameters[index++].Value = model.BuyerPhone;
            parameters[index++].Value = model.BuyerTelephone;
            parameters[index++].Value = model.BuyerAdd;
            parameters[index++].Value = model.BuyerMessage;
            parameters[index++].Value = model.SellerName;
            parameters[index++].Value = model.SellerID;
            parameters[index++].Value = model.SellerPhone;
            parameters[index++].Value = model.SellerTelephone;
            parameters[index++].Value = model.SellerAdd;
            parameters[index++].Value = model.SellerMessage;
            parameters[index++].Value = model.MerchandiseIndex;
            parameters[index++].Value = model.MerchandiseNum;
            parameters[index++].Value = model.MerchandiseCount;
            parameters[index++].Value = model.MerchandiseName;
            parameters[index++].Value = model.MerchandiseAtt;
            parameters[index++].Value = model.MerchandisePrice;
            parameters[index++].Value = model.MerchandisePostPrice;
            parameters[index++].Value = model.MerchandiseAllPrice;
            parameters[index++].Value = model.MerchandiseAllCount;
            parameters[index++].Value = model.MerchandiseAllPostPrice;
            parameters[index++].Value = model.MerchandiseAllDisCount;
            parameters[index++].Value = model.MerchandiseAllPostAndAllPrice;
            parameters[index++].Value = model.MerchandiseDiscount;
            parameters[index++].Value = model.MerchandisePic;
            parameters[index++].Value = model.ShopName;
            parameters[index++].Value = model.ShopURL;
            parameters[index++].Value = model.Destination;
            parameters[index++].Value = model.TitleSize;
            parameters[index++].Value = model.ContentSize;
            parameters[index++].Value = model.DlyCompany;
            parameters[index++].Value = model.DlyNum;
            parameters[index++].Value = model.CodFee;
            parameters[index++].Value = model.InvoiceTitle;
            parameters[index++].Value = model.QRCode;
            // PackageQRCode sits right after QRCode here, whereas in InsertModel it comes after
            // ProductURL.
            parameters[index++].Value = model.PackageQRCode;
            parameters[index++].Value = model.CreateDate;
            parameters[index++].Value = model.ProductURL;
            parameters[index++].Value = model.FontStyle;
            // ShopId is assigned last to match its last place in the array. It feeds only the
            // WHERE clause.
            parameters[index++].Value = model.ShopId;
            try
            {
                // The same main-database write lock as InsertModel, held for this one statement.
                using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, System.Data.CommandType.Text, sql, parameters);
                }

                
            }
            catch (Exception ex)
            {
                // Logs and returns -1, so update and insert failures look the same to callers.
                Logger.Error(ex.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Returns true if the table holds any row at all, for any shop. Returns false if it is
        /// empty, and rethrows after logging if the query fails.
        /// </summary>
        public bool ExsistRecord()
        {

            // The query has no WHERE or LIMIT, but only the first row is read before the reader is
            // closed and disposed.
            string sql = "Select * From `ShippingSetting`";
            try
            {
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, sql))
                {
                    if (reader.Read())
                    {
                        // Closes the reader explicitly before the early return; the using block
                        // would dispose it as well.
                        reader.Close();
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                // Rethrows after logging, so a database error is never reported as false.
                Logger.Error(ex.ToString());
                throw ex;
            }

            // Reached only when the query succeeded and returned no rows.
            return false;
           
        }
        /// <summary>
        /// Returns true when at least one row has model.ShopId, false when none does, and rethrows
        /// after logging on a query error. Only ShopId is read from model.
        /// </summary>
        public bool ExsistRecord(ShippingSettingInfo model)
        {
            string sql = string.Empty;
            // This runs before the try, so a null model throws NullReferenceException without
            // being logged. ShopId is quoted, so 42 gives `ShopId` = '42', and MySQL converts the
            // string for the numeric comparison. GetModel instead leaves the number unquoted.
            sql = string.Format("Select * From `ShippingSetting` where `ShopId` = '{0}'", model.ShopId);
            try
            {
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, sql))
                {
                    // A single row is enough, and any further rows with the same ShopId are not
                    // examined.
                    if (reader.Read())
                    {
                        reader.Close();
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, as the parameterless overload does.
                Logger.Error(ex.ToString());
                throw ex;
            }
            // No row matched the ShopId. Here the reader was disposed by the using block without
            // an explicit Close.
            return false;

         

        }
    }
}
