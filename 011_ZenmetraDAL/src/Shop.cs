/*
 * Maps rows of the MySQL Shop table to and from ShopInfo objects: inserts, full and partial
 * updates, hard and soft deletes, lookups by type and identifier or by id, and a free-form list
 * query. Every statement runs against DbAccess.BelrariaConnString through MySqlHelperUtil, with
 * parameter arrays whose order must match the order in which values are assigned by a running
 * index. Writes run inside the scope returned by DbAccess.GetMySqlWriteLock_MainDB, and Add also
 * holds a process-wide monitor lock. Reads come back either through a data reader (the GetBy
 * overloads) or a DataSet (GetModel, GetList), and GetList pairs with DataTableToList to produce
 * ShopInfo lists.
 */
namespace Zenmetra.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Text;
    using log4net;
    using MySql.Data.MySqlClient;
    using Zenmetra.Models;
    using Zenmetra.Utility;

    public class Shop
    {
        /// <summary>
        /// log4net logger keyed to the declaring type. Only Add and the two GetBy overloads use it,
        /// to record the full exception text before returning -1 or rethrowing.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so one monitor is shared by every Shop instance in the process. Add locks on it
        /// so that only one insert-and-read-id sequence from this class runs at a time within the
        /// process.
        /// </summary>
        private static object _objLock = new object();

        public Shop()
        {
        }

        /// <summary>
        /// Returns whether a row with this exact ShopType and ShopIdent pair exists. The count
        /// query has no IsDeleted condition, so a row marked by VirtualDelete still counts as
        /// existing, while a row removed by Delete does not. MySqlHelperUtil.Exists turns the count
        /// result into the bool.
        /// </summary>
        public bool Exists(string shopType, string shopIdent)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select count(1) from Shop");
            sb.Append(" where `ShopType`=@ShopType AND `ShopIdent`=@ShopIdent");
            MySqlParameter[] parameters = new MySqlParameter[] {
                    new MySqlParameter("@ShopType", MySqlDbType.String,0),
                    new MySqlParameter("@ShopIdent", MySqlDbType.String,0)
            };
            parameters[0].Value = shopType;
            parameters[1].Value = shopIdent;
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
        }

        /// <summary>
        /// Inserts one shop and returns the id produced by LAST_INSERT_ID. It returns -1 if
        /// anything in the execution throws; the exception is logged, not rethrown. Callers must
        /// therefore treat -1 as failure and not as an id.
        /// </summary>
        public int Add(ShopInfo model)
        {
            // Holding the static lock for the whole method serializes concurrent Add calls from
            // all Shop instances in this process. It does nothing to coordinate with other
            // processes writing the same table.
            lock (_objLock)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("insert into Shop(");
                // Placeholders bind by name, but values are assigned to the parameter array by a
                // running index. Adding a column therefore means adding it to the column list, the
                // values list, the parameter array and the assignment block, with the array and
                // the assignments kept in the same position.
                sb.Append("ShopType,ShopIdent,ShopName,ShopUrl,ShopState,ShopCity,ShopDistrict,ShopAddress,SenderName,SenderMobile,SenderPhone,SenderZip,ApiLicence,FilterWords,FilterOrderTaker,OrderTakerPrefix,OrderTakerSuffix,LastDownloadTrade,`LastDownloadGoods`,`RefreshTime`,`ShopCategory`,`CreateTime`,`SellerId`,`QRCodeUrl`,`IsDeleted`,`SessionId`,`OrderByNo`,`SellerIdV2`,`CustomerCode`)");
                sb.Append(" values (");
                sb.Append("@ShopType,@ShopIdent,@ShopName,@ShopUrl,@ShopState,@ShopCity,@ShopDistrict,@ShopAddress,@SenderName,@SenderMobile,@SenderPhone,@SenderZip,@ApiLicence,@FilterWords,@FilterOrderTaker,@OrderTakerPrefix,@OrderTakerSuffix,@LastDownloadTrade,@LastDownloadGoods,@RefreshTime,@ShopCategory,@CreateTime,@SellerId,@QRCodeUrl,@IsDeleted,@SessionId,@OrderByNo,@SellerIdV2,@CustomerCode)");
                MySqlParameter[] parameters = new MySqlParameter[] {
                                                new MySqlParameter("@ShopType", MySqlDbType.String,30),
                                                new MySqlParameter("@ShopIdent", MySqlDbType.String,50),
                                                new MySqlParameter("@ShopName", MySqlDbType.String,255),
                                                new MySqlParameter("@ShopUrl", MySqlDbType.String,255),
                                                new MySqlParameter("@ShopState", MySqlDbType.String,50),
                                                new MySqlParameter("@ShopCity", MySqlDbType.String,50),
                                                new MySqlParameter("@ShopDistrict", MySqlDbType.String,50),
                                                new MySqlParameter("@ShopAddress", MySqlDbType.String,255),
                                                new MySqlParameter("@SenderName", MySqlDbType.String,100),
                                                new MySqlParameter("@SenderMobile", MySqlDbType.String,100),
                                                new MySqlParameter("@SenderPhone", MySqlDbType.String,100),
                                                new MySqlParameter("@SenderZip", MySqlDbType.String,20),
                                                new MySqlParameter("@ApiLicence", MySqlDbType.String,0),
                                                new MySqlParameter("@FilterWords", MySqlDbType.String,0),
                                                new MySqlParameter("@FilterOrderTaker", MySqlDbType.Bit,0),
                                                new MySqlParameter("@OrderTakerPrefix", MySqlDbType.String,0),
                                                new MySqlParameter("@OrderTakerSuffix", MySqlDbType.String,0),
                                                new MySqlParameter("@LastDownloadTrade", MySqlDbType.DateTime),
                                                new MySqlParameter("@LastDownloadGoods", MySqlDbType.DateTime),
                                                new MySqlParameter("@RefreshTime", MySqlDbType.DateTime),
                                                new MySqlParameter("@ShopCategory", MySqlDbType.String,0),
                                                new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
                                                new MySqlParameter("@SellerId", MySqlDbType.Int64),
                                                new MySqlParameter("@QRCodeUrl", MySqlDbType.String,255),
                                                new MySqlParameter("@IsDeleted", MySqlDbType.Bit),
                                                new MySqlParameter("@SessionId", MySqlDbType.Int64),
                                                new MySqlParameter("@OrderByNo", MySqlDbType.Int16),
                                                new MySqlParameter("@SellerIdV2", MySqlDbType.Int64),
                                                new MySqlParameter("@CustomerCode", MySqlDbType.String)};
                // index walks the array from 0 to 28, and each assignment consumes one slot. For
                // example, ShopType goes to slot 0, ShopIdent to slot 1, and CustomerCode lands in
                // slot 28, the last of the 29 parameters.
                int index = 0;
                parameters[index++].Value = model.ShopType;
                parameters[index++].Value = model.ShopIdent;
                // Nullable text fields are stored as empty strings rather than NULL. ShopType,
                // ShopIdent, QRCodeUrl and CustomerCode have no such fallback and are sent exactly
                // as the model holds them.
                parameters[index++].Value = model.ShopName ?? "";
                parameters[index++].Value = model.ShopUrl ?? "";
                parameters[index++].Value = model.ShopState ?? "";
                parameters[index++].Value = model.ShopCity ?? "";
                parameters[index++].Value = model.ShopDistrict ?? "";
                parameters[index++].Value = model.ShopAddress ?? "";
                parameters[index++].Value = model.SenderName ?? "";
                parameters[index++].Value = model.SenderMobile ?? "";
                parameters[index++].Value = model.SenderPhone ?? "";
                parameters[index++].Value = model.SenderZip ?? "";
                parameters[index++].Value = (object)(model.ApiLicence ?? "");
                parameters[index++].Value = model.FilterWords ?? "";
                parameters[index++].Value = model.FilterOrderTaker;
                parameters[index++].Value = model.OrderTakerPrefix ?? "";
                parameters[index++].Value = model.OrderTakerSuffix ?? "";
                // The three download and refresh timestamps, and CreateTime below, are not
                // defaulted here. Whatever DateTime the model carries is written.
                parameters[index++].Value = model.LastDownloadTrade;
                parameters[index++].Value = model.LastDownloadGoods;
                parameters[index++].Value = model.RefreshTime;
                parameters[index++].Value = model.ShopCategory ?? "";
                parameters[index++].Value = model.CreateTime;
                parameters[index++].Value = model.SellerId;
                parameters[index++].Value = model.QRCodeUrl;
                parameters[index++].Value = model.IsDeleted;
                parameters[index++].Value = model.SessionId;
                parameters[index++].Value = model.OrderByNo;
                parameters[index++].Value = model.SellerIdV2;
                parameters[index++].Value = model.CustomerCode;
                try
                {
                    // The id query is appended to the same command text, so both statements travel
                    // in one call on one connection. MySQL's LAST_INSERT_ID is per connection, so
                    // the id is read on the same connection that ran the insert.
                    sb.Append(";");
                    // With a FROM clause the SELECT produces one row per table row, each carrying
                    // the same LAST_INSERT_ID value, and limit 1 keeps just one of them. The table
                    // cannot be empty right after a successful insert, so a row is always there to
                    // read the id from.
                    sb.Append("SELECT LAST_INSERT_ID() FROM `Shop` limit 1;");
                    using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
                        // LAST_INSERT_ID is a 64-bit value and Convert.ToInt32 narrows it. An id
                        // above int.MaxValue would raise OverflowException, which the catch below
                        // turns into -1.
                        return Convert.ToInt32(obj);
                    }
                }
                catch (Exception ex)
                {
                    // Every failure is reduced to -1 after logging, so the caller cannot tell one
                    // kind of database error from another without reading the log.
                    Logger.Error(ex.ToString());
                    return -1;
                }
            }
        }

        /// <summary>
        /// Overwrites every stored column of the row whose ShopId equals model.ShopId, including
        /// CreateTime, IsDeleted and OrderByNo. The model must therefore be fully populated, for
        /// example one read via GetModel; a freshly constructed ShopInfo would write its default
        /// values into all of those columns. If no row matches, nothing changes and no error or
        /// count is reported.
        /// </summary>
        public void Update(ShopInfo model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update Shop set ");
            sb.Append("ShopType=@ShopType,");
            sb.Append("ShopIdent=@ShopIdent,");
            sb.Append("ShopName=@ShopName,");
            sb.Append("ShopUrl=@ShopUrl,");
            sb.Append("ShopState=@ShopState,");
            sb.Append("ShopCity=@ShopCity,");
            sb.Append("ShopDistrict=@ShopDistrict,");
            sb.Append("ShopAddress=@ShopAddress,");
            sb.Append("SenderName=@SenderName,");
            sb.Append("SenderMobile=@SenderMobile,");
            sb.Append("SenderPhone=@SenderPhone,");
            sb.Append("SenderZip=@SenderZip,");
            sb.Append("ApiLicence=@ApiLicence,");
            sb.Append("FilterWords=@FilterWords,");
            sb.Append("FilterOrderTaker=@FilterOrderTaker,");
            sb.Append("OrderTakerPrefix=@OrderTakerPrefix,");
            sb.Append("OrderTakerSuffix=@OrderTakerSuffix,");
            sb.Append("LastDownloadTrade=@LastDownloadTrade,");
            sb.Append("LastDownloadGoods=@LastDownloadGoods,");
            sb.Append("RefreshTime=@RefreshTime,");
            sb.Append("ShopCategory=@ShopCategory,");
            sb.Append("CreateTime=@CreateTime,");
            sb.Append("SellerId=@SellerId,");
            sb.Append("QRCodeUrl=@QRCodeUrl,");
            sb.Append("IsDeleted=@IsDeleted,");
            sb.Append("SessionId=@SessionId,");
            sb.Append("OrderByNo=@OrderByNo,");
            sb.Append("SellerIdV2=@SellerIdV2,");
            sb.Append("CustomerCode=@CustomerCode");
            sb.Append(" where ShopId=@ShopId ");
            // Same 29 parameters as Add, in the same order, plus @ShopId appended as the 30th, so
            // its value is assigned last.
            MySqlParameter[] parameters = new MySqlParameter[] {
            new MySqlParameter("@ShopType", MySqlDbType.String,30),
            new MySqlParameter("@ShopIdent", MySqlDbType.String,50),
            new MySqlParameter("@ShopName", MySqlDbType.String,255),
            new MySqlParameter("@ShopUrl", MySqlDbType.String,255),
            new MySqlParameter("@ShopState", MySqlDbType.String,50),
            new MySqlParameter("@ShopCity", MySqlDbType.String,50),
            new MySqlParameter("@ShopDistrict", MySqlDbType.String,50),
            new MySqlParameter("@ShopAddress", MySqlDbType.String,255),
            new MySqlParameter("@SenderName", MySqlDbType.String,100),
            new MySqlParameter("@SenderMobile", MySqlDbType.String,100),
            new MySqlParameter("@SenderPhone", MySqlDbType.String,100),
            new MySqlParameter("@SenderZip", MySqlDbType.String,20),
            new MySqlParameter("@ApiLicence", MySqlDbType.String,0),
            new MySqlParameter("@FilterWords", MySqlDbType.String,0),
            new MySqlParameter("@FilterOrderTaker", MySqlDbType.Bit,0),
            new MySqlParameter("@OrderTakerPrefix", MySqlDbType.String,0),
            new MySqlParameter("@OrderTakerSuffix", MySqlDbType.String,0),
            new MySqlParameter("@LastDownloadTrade", MySqlDbType.DateTime),
            new MySqlParameter("@LastDownloadGoods", MySqlDbType.DateTime),
            new MySqlParameter("@RefreshTime", MySqlDbType.DateTime),
            new MySqlParameter("@ShopCategory", MySqlDbType.String,0),
            new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
            new MySqlParameter("@SellerId", MySqlDbType.Int64),
            new MySqlParameter("@QRCodeUrl", MySqlDbType.String,255),
            new MySqlParameter("@IsDeleted", MySqlDbType.Bit),
            new MySqlParameter("@SessionId", MySqlDbType.Int64),
            new MySqlParameter("@OrderByNo", MySqlDbType.Int16),
            new MySqlParameter("@SellerIdV2", MySqlDbType.Int64),
            new MySqlParameter("@CustomerCode", MySqlDbType.String),
            new MySqlParameter("@ShopId", MySqlDbType.Int64)};
            int index = 0;
            parameters[index++].Value = model.ShopType;
            parameters[index++].Value = model.ShopIdent;
            parameters[index++].Value = model.ShopName ?? "";
            parameters[index++].Value = model.ShopUrl ?? "";
            parameters[index++].Value = model.ShopState ?? "";
            parameters[index++].Value = model.ShopCity ?? "";
            parameters[index++].Value = model.ShopDistrict ?? "";
            parameters[index++].Value = model.ShopAddress ?? "";
            parameters[index++].Value = model.SenderName ?? "";
            parameters[index++].Value = model.SenderMobile ?? "";
            parameters[index++].Value = model.SenderPhone ?? "";
            parameters[index++].Value = model.SenderZip ?? "";
            // Unlike Add, ApiLicence here and ShopCategory below get no empty-string fallback. A
            // null in the model is handed to the parameter as null.
            parameters[index++].Value = (object)model.ApiLicence;
            parameters[index++].Value = model.FilterWords ?? "";
            parameters[index++].Value = model.FilterOrderTaker;
            parameters[index++].Value = model.OrderTakerPrefix ?? "";
            parameters[index++].Value = model.OrderTakerSuffix ?? "";
            parameters[index++].Value = model.LastDownloadTrade;
            parameters[index++].Value = model.LastDownloadGoods;
            parameters[index++].Value = model.RefreshTime;
            parameters[index++].Value = model.ShopCategory;
            parameters[index++].Value = model.CreateTime;
            parameters[index++].Value = model.SellerId;
            parameters[index++].Value = model.QRCodeUrl;
            parameters[index++].Value = model.IsDeleted;
            parameters[index++].Value = model.SessionId;
            parameters[index++].Value = model.OrderByNo;
            parameters[index++].Value = model.SellerIdV2;
            parameters[index++].Value = model.CustomerCode;
            // The last slot, index 29, holds the WHERE key. It must stay at the end of both the
            // array and the assignment sequence.
            parameters[index++].Value = model.ShopId;
            // The update runs inside the main-database write-lock scope, and the using statement
            // disposes that object whether ExecuteNonQuery returns or throws. Exceptions are not
            // caught here and reach the caller.
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
        }

        /// <summary>
        /// Writes only LastDownloadTrade for the given ShopId and leaves every other column
        /// untouched. It reads only model.LastDownloadTrade and model.ShopId, so a partially filled
        /// model is enough.
        /// </summary>
        public void UpdateByTime(ShopInfo model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update Shop set ");
            sb.Append("LastDownloadTrade=@LastDownloadTrade ");
            sb.Append(" where ShopId=@ShopId ");
            MySqlParameter[] parameters = new MySqlParameter[] {
                    new MySqlParameter("@LastDownloadTrade", MySqlDbType.DateTime),
                    new MySqlParameter("@ShopId", MySqlDbType.Int64)
            };
            int index = 0;
            parameters[index++].Value = model.LastDownloadTrade;
            parameters[index++].Value = model.ShopId;
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
        }

        /// <summary>
        /// Physically removes the row, after which Exists and GetBy no longer find it.
        /// VirtualDelete, by contrast, keeps the row. The int id is passed in an Int64 parameter.
        /// </summary>
        public void Delete(int shopId)
        {
            string cmdText = "delete from Shop where ShopId=@ShopId";
            MySqlParameter[] parameters = new MySqlParameter[] {
                    new MySqlParameter("@ShopId", MySqlDbType.Int64)
            };
            parameters[0].Value = shopId;
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters);
        }

        /// <summary>
        /// Soft delete that sets IsDeleted to 1 and keeps the row. No read in this class filters on
        /// IsDeleted, so the row is still returned by Exists, both GetBy overloads, GetModel and an
        /// unfiltered GetList. Callers must check ShopInfo.IsDeleted themselves.
        /// </summary>
        public void VirtualDelete(int shopId)
        {
            string cmdText = "UPDATE `Shop` SET `IsDeleted` = 1 WHERE ShopId=@ShopId";
            MySqlParameter[] parameters = new MySqlParameter[] {
                    new MySqlParameter("@ShopId", MySqlDbType.Int64)
            };
            parameters[0].Value = shopId;
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters);
        }

        /// <summary>
        /// Same soft delete as VirtualDelete, but it also blanks CustomerCode to an empty string.
        /// Both changes are made in the same single statement.
        /// </summary>
        public void VirtualDeleteForYl(int shopId)
        {
            string cmdText = "UPDATE `Shop` SET `IsDeleted` = 1,CustomerCode=''  WHERE ShopId=@ShopId";
            MySqlParameter[] parameters = new MySqlParameter[] {
                    new MySqlParameter("@ShopId", MySqlDbType.Int64)
            };
            parameters[0].Value = shopId;
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters);
        }

        /// <summary>
        /// Loads the shop identified by the ShopType and ShopIdent pair, or returns null when no
        /// row matches. Only the first row read is mapped. If several rows share the pair, the
        /// query has no ORDER BY, so which one comes first is up to MySQL.
        /// </summary>
        public ShopInfo GetBy(string shopType, string shopIdent)
        {
            ShopInfo shopInfo = null;
            MySqlParameter[] parameters = new MySqlParameter[] {
            new MySqlParameter("@ShopType", MySqlDbType.String,0),
            new MySqlParameter("@ShopIdent", MySqlDbType.String,0)
            };
            parameters[0].Value = shopType;
            parameters[1].Value = shopIdent;
            try
            {
                string cmdText = "SELECT ShopId,ShopType,ShopIdent,ShopName,ShopUrl,ShopState,ShopCity,ShopDistrict,ShopAddress,SenderName,SenderMobile,SenderPhone,SenderZip,ApiLicence,FilterWords,FilterOrderTaker,OrderTakerPrefix,OrderTakerSuffix,LastDownloadTrade,`LastDownloadGoods`,`RefreshTime`,`ShopCategory`,`CreateTime`,`SellerId`,`QRCodeUrl`,`IsDeleted`,`SessionId`,`OrderByNo`,`SellerIdV2`,`CustomerCode`  FROM `Shop` WHERE `ShopType` = @ShopType AND `ShopIdent` = @ShopIdent";
                using (MySqlDataReader mySqlDataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters))
                {
                    // This is an if and not a while: a single match is taken, and any further rows
                    // are ignored.
                    if (mySqlDataReader.Read())
                    {
                        shopInfo = new ShopInfo();
                        shopInfo.ShopId = MySqlHelperUtil.GetInt(mySqlDataReader, "ShopId");
                        shopInfo.ShopType = MySqlHelperUtil.GetString(mySqlDataReader, "ShopType");
                        shopInfo.ShopIdent = MySqlHelperUtil.GetString(mySqlDataReader, "ShopIdent");
                        shopInfo.ShopName = MySqlHelperUtil.GetString(mySqlDataReader, "ShopName");
                        shopInfo.ShopUrl = MySqlHelperUtil.GetString(mySqlDataReader, "ShopUrl");
                        shopInfo.ShopState = MySqlHelperUtil.GetString(mySqlDataReader, "ShopState");
                        shopInfo.ShopCity = MySqlHelperUtil.GetString(mySqlDataReader, "ShopCity");
                        shopInfo.ShopDistrict = MySqlHelperUtil.GetString(mySqlDataReader, "ShopDistrict");
                        shopInfo.ShopAddress = MySqlHelperUtil.GetString(mySqlDataReader, "ShopAddress");
                        shopInfo.SenderName = MySqlHelperUtil.GetString(mySqlDataReader, "SenderName");
                        shopInfo.SenderMobile = MySqlHelperUtil.GetString(mySqlDataReader, "SenderMobile");
                        shopInfo.SenderPhone = MySqlHelperUtil.GetString(mySqlDataReader, "SenderPhone");
                        shopInfo.SenderZip = MySqlHelperUtil.GetString(mySqlDataReader, "SenderZip");
                        shopInfo.ApiLicence = MySqlHelperUtil.GetString(mySqlDataReader, "ApiLicence");
                        shopInfo.FilterWords = MySqlHelperUtil.GetString(mySqlDataReader, "FilterWords");
                        // FilterOrderTaker is converted directly instead of through a helper, so
                        // the column must hold a non-NULL value. Convert.ToBoolean on DBNull
                        // throws InvalidCastException, which the catch below logs and rethrows.
                        shopInfo.FilterOrderTaker = Convert.ToBoolean(mySqlDataReader["FilterOrderTaker"]);
                        shopInfo.OrderTakerPrefix = MySqlHelperUtil.GetString(mySqlDataReader, "OrderTakerPrefix");
                        shopInfo.OrderTakerSuffix = MySqlHelperUtil.GetString(mySqlDataReader, "OrderTakerSuffix");
                        // The date helpers receive DateTime.MinValue as their fallback value. Code
                        // that compares these fields with DateTime.MinValue is testing for that
                        // fallback.
                        shopInfo.LastDownloadTrade = MySqlHelperUtil.GetDateTime(mySqlDataReader, "LastDownloadTrade", DateTime.MinValue);
                        shopInfo.LastDownloadGoods = MySqlHelperUtil.GetDateTime(mySqlDataReader, "LastDownloadGoods", DateTime.MinValue);
                        shopInfo.RefreshTime = MySqlHelperUtil.GetDateTime(mySqlDataReader, "RefreshTime", DateTime.MinValue);
                        shopInfo.ShopCategory = MySqlHelperUtil.GetString(mySqlDataReader, "ShopCategory");
                        shopInfo.CreateTime = MySqlHelperUtil.GetDateTime(mySqlDataReader, "CreateTime", DateTime.MinValue);
                        shopInfo.SellerId = MySqlHelperUtil.GetInt64(mySqlDataReader, "SellerId");
                        shopInfo.QRCodeUrl = MySqlHelperUtil.GetString(mySqlDataReader, "QRCodeUrl");
                        shopInfo.IsDeleted = MySqlHelperUtil.GetBoolean(mySqlDataReader, "IsDeleted", false);
                        shopInfo.SessionId = MySqlHelperUtil.GetInt64(mySqlDataReader, "SessionId");
                        shopInfo.OrderByNo = MySqlHelperUtil.GetInt16(mySqlDataReader, "OrderByNo");
                        shopInfo.SellerIdV2 = MySqlHelperUtil.GetInt64(mySqlDataReader, "SellerIdV2");
                        shopInfo.CustomerCode = MySqlHelperUtil.GetString(mySqlDataReader, "CustomerCode");
                    }
                    // Closes the reader explicitly before the using block disposes it; disposal at
                    // the end of the block would close it as well.
                    mySqlDataReader.Close();
                }
            }
            catch (Exception ex)
            {
                // Logs and then rethrows, so the caller gets the exception instead of a result,
                // and the log keeps a copy of the text.
                Logger.Error(ex.ToString());
                throw ex;
            }
            return shopInfo;
        }

        /// <summary>
        /// Returns every shop of the given ShopType as a list, or an empty list when none match.
        /// Soft-deleted shops are included. With no ORDER BY, rows come in whatever order MySQL
        /// produces. Exceptions are logged and rethrown as in the single-row overload.
        /// </summary>
        public List<ShopInfo> GetBy(string shopType)
        {
            List<ShopInfo> shopInfoList = new List<ShopInfo>();
            ShopInfo shopInfo = null;
            MySqlParameter[] parameters = new MySqlParameter[]{
                    new MySqlParameter("@ShopType", MySqlDbType.String,0)};
            parameters[0].Value = shopType;
            try
            {
                string cmdText = "SELECT ShopId,ShopType,ShopIdent,ShopName,ShopUrl,ShopState,ShopCity,ShopDistrict,ShopAddress,SenderName,SenderMobile,SenderPhone,SenderZip,ApiLicence,FilterWords,FilterOrderTaker,OrderTakerPrefix,OrderTakerSuffix,LastDownloadTrade,`LastDownloadGoods`,`RefreshTime`,`ShopCategory`,`CreateTime`,`SellerId`,`QRCodeUrl`,`IsDeleted`,`SessionId`,`OrderByNo`,`SellerIdV2`,`CustomerCode` FROM `Shop` WHERE `ShopType` = @ShopType";
                using (MySqlDataReader mySqlDataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters))
                {
                    // shopInfo is assigned a new object for every row. Each list entry is
                    // therefore a distinct instance, even though the variable is declared once
                    // outside the loop.
                    while (mySqlDataReader.Read())
                    {
                        shopInfo = new ShopInfo();
                        shopInfo.ShopId = MySqlHelperUtil.GetInt(mySqlDataReader, "ShopId");
                        shopInfo.ShopType = MySqlHelperUtil.GetString(mySqlDataReader, "ShopType");
                        shopInfo.ShopIdent = MySqlHelperUtil.GetString(mySqlDataReader, "ShopIdent");
                        shopInfo.ShopName = MySqlHelperUtil.GetString(mySqlDataReader, "ShopName");
                        shopInfo.ShopUrl = MySqlHelperUtil.GetString(mySqlDataReader, "ShopUrl");
                        shopInfo.ShopState = MySqlHelperUtil.GetString(mySqlDataReader, "ShopState");
                        shopInfo.ShopCity = MySqlHelperUtil.GetString(mySqlDataReader, "ShopCity");
                        shopInfo.ShopDistrict = MySqlHelperUtil.GetString(mySqlDataReader, "ShopDistrict");
                        shopInfo.ShopAddress = MySqlHelperUtil.GetString(mySqlDataReader, "ShopAddress");
                        shopInfo.SenderName = MySqlHelperUtil.GetString(mySqlDataReader, "SenderName");
                        shopInfo.SenderMobile = MySqlHelperUtil.GetString(mySqlDataReader, "SenderMobile");
                        shopInfo.SenderPhone = MySqlHelperUtil.GetString(mySqlDataReader, "SenderPhone");
                        shopInfo.SenderZip = MySqlHelperUtil.GetString(mySqlDataReader, "SenderZip");
                        shopInfo.ApiLicence = MySqlHelperUtil.GetString(mySqlDataReader, "ApiLicence");
                        shopInfo.FilterWords = MySqlHelperUtil.GetString(mySqlDataReader, "FilterWords");
                        // Same non-NULL requirement on FilterOrderTaker as in the single-row
                        // overload; a DBNull here throws and is logged and rethrown.
                        shopInfo.FilterOrderTaker = Convert.ToBoolean(mySqlDataReader["FilterOrderTaker"]);
                        shopInfo.OrderTakerPrefix = MySqlHelperUtil.GetString(mySqlDataReader, "OrderTakerPrefix");
                        shopInfo.OrderTakerSuffix = MySqlHelperUtil.GetString(mySqlDataReader, "OrderTakerSuffix");
                        shopInfo.LastDownloadTrade = MySqlHelperUtil.GetDateTime(mySqlDataReader, "LastDownloadTrade", DateTime.MinValue);
                        shopInfo.LastDownloadGoods = MySqlHelperUtil.GetDateTime(mySqlDataReader, "LastDownloadGoods", DateTime.MinValue);
                        shopInfo.RefreshTime = MySqlHelperUtil.GetDateTime(mySqlDataReader, "RefreshTime", DateTime.MinValue);
                        shopInfo.ShopCategory = MySqlHelperUtil.GetString(mySqlDataReader, "ShopCategory");
                        shopInfo.CreateTime = MySqlHelperUtil.GetDateTime(mySqlDataReader, "CreateTime", DateTime.MinValue);
                        shopInfo.SellerId = MySqlHelperUtil.GetInt64(mySqlDataReader, "SellerId");
                        shopInfo.QRCodeUrl = MySqlHelperUtil.GetString(mySqlDataReader, "QRCodeUrl");
                        shopInfo.IsDeleted = MySqlHelperUtil.GetBoolean(mySqlDataReader, "IsDeleted", false);
                        shopInfo.SessionId = MySqlHelperUtil.GetInt64(mySqlDataReader, "SessionId");
                        shopInfo.OrderByNo = MySqlHelperUtil.GetInt16(mySqlDataReader, "OrderByNo");
                        shopInfo.SellerIdV2 = MySqlHelperUtil.GetInt64(mySqlDataReader, "SellerIdV2");
                        shopInfo.CustomerCode = MySqlHelperUtil.GetString(mySqlDataReader, "CustomerCode");
                        shopInfoList.Add(shopInfo);
                    }
                    mySqlDataReader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return shopInfoList;
        }

        /// <summary>
        /// Loads one shop by ShopId through a DataSet instead of a reader, returning null when no
        /// row matches. There is no try/catch, so database and conversion errors reach the caller
        /// without being logged. The int id is sent in an Int64 parameter.
        /// </summary>
        public ShopInfo GetModel(int ShopId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select ShopId,ShopType,ShopIdent,ShopName,ShopUrl,ShopState,ShopCity,ShopDistrict,ShopAddress,SenderName,SenderMobile,SenderPhone,SenderZip,ApiLicence,FilterWords,FilterOrderTaker,OrderTakerPrefix,OrderTakerSuffix,LastDownloadTrade,`LastDownloadGoods`,`RefreshTime`,`ShopCategory`,`CreateTime`,`SellerId`,`QRCodeUrl`,`IsDeleted`,`SessionId`,`OrderByNo`,`SellerIdV2`,`CustomerCode` from Shop ");
            sb.Append(" where ShopId=@ShopId ");
            MySqlParameter[] parameters = new MySqlParameter[] {
                new MySqlParameter("@ShopId", MySqlDbType.Int64)
            };
            parameters[0].Value = ShopId;
            // The ShopInfo is created before the row-count check but is returned only when a row
            // exists. With zero rows the method returns null, not this empty object.
            ShopInfo shopInfo = new ShopInfo();
            DataSet dataSet = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // ShopId is parsed from its text form and keeps the ShopInfo default when that
                // text is empty. For example, a stored 42 becomes "42" and parses back to 42.
                if (dataSet.Tables[0].Rows[0]["ShopId"].ToString() != "")
                {
                    shopInfo.ShopId = int.Parse(dataSet.Tables[0].Rows[0]["ShopId"].ToString());
                }
                // These fields call ToString on the raw cell, and DBNull.ToString() gives an empty
                // string, so NULL columns become "" here. The helper-based fields further down
                // follow MySqlHelperUtil's handling instead.
                shopInfo.ShopType = dataSet.Tables[0].Rows[0]["ShopType"].ToString();
                shopInfo.ShopIdent = dataSet.Tables[0].Rows[0]["ShopIdent"].ToString();
                shopInfo.ShopName = dataSet.Tables[0].Rows[0]["ShopName"].ToString();
                shopInfo.ShopUrl = dataSet.Tables[0].Rows[0]["ShopUrl"].ToString();
                shopInfo.ShopState = dataSet.Tables[0].Rows[0]["ShopState"].ToString();
                shopInfo.ShopCity = dataSet.Tables[0].Rows[0]["ShopCity"].ToString();
                shopInfo.ShopDistrict = dataSet.Tables[0].Rows[0]["ShopDistrict"].ToString();
                shopInfo.ShopAddress = dataSet.Tables[0].Rows[0]["ShopAddress"].ToString();
                shopInfo.SenderName = dataSet.Tables[0].Rows[0]["SenderName"].ToString();
                shopInfo.SenderMobile = dataSet.Tables[0].Rows[0]["SenderMobile"].ToString();
                shopInfo.SenderPhone = dataSet.Tables[0].Rows[0]["SenderPhone"].ToString();
                shopInfo.SenderZip = dataSet.Tables[0].Rows[0]["SenderZip"].ToString();
                shopInfo.ApiLicence = dataSet.Tables[0].Rows[0]["ApiLicence"].ToString();
                shopInfo.FilterWords = MySqlHelperUtil.GetString(dataSet.Tables[0].Rows[0], "FilterWords");
                // As in the reader paths, FilterOrderTaker is converted directly, and a DBNull in
                // that column throws.
                shopInfo.FilterOrderTaker = Convert.ToBoolean(dataSet.Tables[0].Rows[0]["FilterOrderTaker"]);
                shopInfo.OrderTakerPrefix = MySqlHelperUtil.GetString(dataSet.Tables[0].Rows[0], "OrderTakerPrefix");
                shopInfo.OrderTakerSuffix = MySqlHelperUtil.GetString(dataSet.Tables[0].Rows[0], "OrderTakerSuffix");
                shopInfo.LastDownloadTrade = MySqlHelperUtil.GetDateTime(dataSet.Tables[0].Rows[0], "LastDownloadTrade", DateTime.MinValue);
                shopInfo.LastDownloadGoods = MySqlHelperUtil.GetDateTime(dataSet.Tables[0].Rows[0], "LastDownloadGoods", DateTime.MinValue);
                shopInfo.RefreshTime = MySqlHelperUtil.GetDateTime(dataSet.Tables[0].Rows[0], "RefreshTime", DateTime.MinValue);
                shopInfo.ShopCategory = MySqlHelperUtil.GetString(dataSet.Tables[0].Rows[0], "ShopCategory");
                shopInfo.CreateTime = MySqlHelperUtil.GetDateTime(dataSet.Tables[0].Rows[0], "CreateTime", DateTime.MinValue);
                shopInfo.SellerId = MySqlHelperUtil.GetInt64(dataSet.Tables[0].Rows[0], "SellerId");
                shopInfo.QRCodeUrl = dataSet.Tables[0].Rows[0]["QRCodeUrl"].ToString();
                shopInfo.IsDeleted = MySqlHelperUtil.GetBoolean(dataSet.Tables[0].Rows[0], "IsDeleted", false);
                shopInfo.SessionId = MySqlHelperUtil.GetInt64(dataSet.Tables[0].Rows[0], "SessionId");
                shopInfo.OrderByNo = MySqlHelperUtil.GetInt16(dataSet.Tables[0].Rows[0], "OrderByNo");
                shopInfo.SellerIdV2 = MySqlHelperUtil.GetInt64(dataSet.Tables[0].Rows[0], "SellerIdV2");
                shopInfo.CustomerCode = MySqlHelperUtil.GetString(dataSet.Tables[0].Rows[0], "CustomerCode");
                return shopInfo;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the full column set for every Shop row when strWhere is null or empty,
        /// soft-deleted rows included. Otherwise strWhere is appended verbatim after "where", so it
        /// has to be a complete MySQL predicate such as "ShopType='x' AND IsDeleted=0". No
        /// parameters are passed. Tables[0] of the result has the shape DataTableToList expects.
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select ShopId,ShopType,ShopIdent,ShopName,ShopUrl,ShopState,ShopCity,ShopDistrict,ShopAddress,SenderName,SenderMobile,SenderPhone,SenderZip,ApiLicence,FilterWords,FilterOrderTaker,OrderTakerPrefix,OrderTakerSuffix,LastDownloadTrade,`LastDownloadGoods`,`RefreshTime`,`ShopCategory`,`CreateTime`,`SellerId`,`QRCodeUrl`,`IsDeleted`,`SessionId`,`OrderByNo`,`SellerIdV2`,`CustomerCode` ");
            sb.Append(" FROM Shop ");
            if (!string.IsNullOrEmpty(strWhere))
            {
                sb.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString());
        }

        /// <summary>
        /// Swaps the OrderByNo values of two shops and saves both. For example, if newModel has 3
        /// and oldModel has 7, then afterwards newModel holds 7 and oldModel holds 3, and newModel
        /// is saved first. The swap is made on the passed objects before any database call, so they
        /// stay swapped in memory even if a save returns false.
        /// </summary>
        public bool UpdateOrderNo(ShopInfo newModel, ShopInfo oldModel)
        {
            // orderNo keeps oldModel's original value, because the next line overwrites it.
            int orderNo = oldModel.OrderByNo;
            oldModel.OrderByNo = newModel.OrderByNo;
            newModel.OrderByNo = orderNo;
            // && short-circuits: if the first save returns false, the second save never runs and
            // false is returned. Each save runs in its own write-lock scope; the two statements
            // are not combined into one transaction here.
            return UpdateOrderNo(newModel) && UpdateOrderNo(oldModel);
        }

        /// <summary>
        /// Writes only OrderByNo for model.ShopId. It returns true when the helper reports at least
        /// one affected row and false when it reports zero, for example when no row has that
        /// ShopId.
        /// </summary>
        public bool UpdateOrderNo(ShopInfo model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update Shop set ");
            sb.Append("OrderByNo=@OrderByNo where ShopId=@ShopId");
            MySqlParameter[] parameters = new MySqlParameter[]
            {
                    new MySqlParameter("@OrderByNo", MySqlDbType.Int16),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)
            };
            parameters[0].Value = model.OrderByNo;
            parameters[1].Value = model.ShopId;
            using (MySqlWriteLock mySqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters) > 0;
        }

        /// <summary>
        /// Converts a DataTable shaped like GetList's result into ShopInfo objects, in row order.
        /// An empty table gives an empty list. Every column named below must be present, since the
        /// DataRow indexer throws ArgumentException for an unknown column name.
        /// </summary>
        public List<ShopInfo> DataTableToList(DataTable dt)
        {
            List<ShopInfo> ShopInfoList = new List<ShopInfo>();
            int rowCount = dt.Rows.Count;
            if (rowCount > 0)
            {
                ShopInfo shopInfo;
                for (int i = 0; i < rowCount; i++)
                {
                    shopInfo = new ShopInfo();
                    // Same empty-text guard as in GetModel: an empty ShopId leaves the ShopInfo
                    // default in place. For example, a cell holding 15 becomes "15" and parses to
                    // 15.
                    if (dt.Rows[i]["ShopId"].ToString() != "")
                    {
                        shopInfo.ShopId = int.Parse(dt.Rows[i]["ShopId"].ToString());
                    }
                    shopInfo.ShopType = dt.Rows[i]["ShopType"].ToString();
                    shopInfo.ShopIdent = dt.Rows[i]["ShopIdent"].ToString();
                    shopInfo.ShopName = dt.Rows[i]["ShopName"].ToString();
                    shopInfo.ShopUrl = dt.Rows[i]["ShopUrl"].ToString();
                    shopInfo.ShopState = dt.Rows[i]["ShopState"].ToString();
                    shopInfo.ShopCity = dt.Rows[i]["ShopCity"].ToString();
                    shopInfo.ShopDistrict = dt.Rows[i]["ShopDistrict"].ToString();
                    shopInfo.ShopAddress = dt.Rows[i]["ShopAddress"].ToString();
                    shopInfo.SenderName = dt.Rows[i]["SenderName"].ToString();
                    shopInfo.SenderMobile = dt.Rows[i]["SenderMobile"].ToString();
                    shopInfo.SenderPhone = dt.Rows[i]["SenderPhone"].ToString();
                    shopInfo.SenderZip = dt.Rows[i]["SenderZip"].ToString();
                    shopInfo.ApiLicence = dt.Rows[i]["ApiLicence"].ToString();
                    // These four columns are copied only when non-NULL, so a NULL leaves whatever
                    // value the new ShopInfo starts with. Unlike GetModel and the reader paths, a
                    // NULL FilterOrderTaker does not throw here.
                    if (dt.Rows[i]["FilterWords"] != DBNull.Value)
                        shopInfo.FilterWords = dt.Rows[i]["FilterWords"].ToString();
                    if (dt.Rows[i]["FilterOrderTaker"] != DBNull.Value)
                        shopInfo.FilterOrderTaker = Convert.ToBoolean(dt.Rows[i]["FilterOrderTaker"]);
                    if (dt.Rows[i]["OrderTakerPrefix"] != DBNull.Value)
                        shopInfo.OrderTakerPrefix = dt.Rows[i]["OrderTakerPrefix"].ToString();
                    if (dt.Rows[i]["OrderTakerSuffix"] != DBNull.Value)
                        shopInfo.OrderTakerSuffix = dt.Rows[i]["OrderTakerSuffix"].ToString();
                    // The remaining columns go through the same MySqlHelperUtil row helpers
                    // GetModel uses. Each value is looked up by column name, so the assignment
                    // order here need not match the SELECT order in GetList.
                    shopInfo.LastDownloadTrade = MySqlHelperUtil.GetDateTime(dt.Rows[i], "LastDownloadTrade", DateTime.MinValue);
                    shopInfo.LastDownloadGoods = MySqlHelperUtil.GetDateTime(dt.Rows[i], "LastDownloadGoods", DateTime.MinValue);
                    shopInfo.RefreshTime = MySqlHelperUtil.GetDateTime(dt.Rows[i], "RefreshTime", DateTime.MinValue);
                    shopInfo.ShopCategory = MySqlHelperUtil.GetString(dt.Rows[i], "ShopCategory");
                    shopInfo.CreateTime = MySqlHelperUtil.GetDateTime(dt.Rows[i], "CreateTime", DateTime.MinValue);
                    shopInfo.IsDeleted = MySqlHelperUtil.GetBoolean(dt.Rows[i], "IsDeleted", false);
                    shopInfo.SessionId = MySqlHelperUtil.GetInt64(dt.Rows[i], "SessionId");
                    shopInfo.QRCodeUrl = MySqlHelperUtil.GetString(dt.Rows[i], "QRCodeUrl");
                    shopInfo.OrderByNo = MySqlHelperUtil.GetInt16(dt.Rows[i], "OrderByNo");
                    shopInfo.SellerId = MySqlHelperUtil.GetInt64(dt.Rows[i], "SellerId");
                    shopInfo.SellerIdV2 = MySqlHelperUtil.GetInt64(dt.Rows[i], "SellerIdV2");
                    shopInfo.CustomerCode = MySqlHelperUtil.GetString(dt.Rows[i], "CustomerCode");
                    ShopInfoList.Add(shopInfo);
                }
            }
            return ShopInfoList;
        }
    }
}
