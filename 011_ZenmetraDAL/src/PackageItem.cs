/*
 * Reads and writes package line items in MySQL: inserts, updates and deletes target the
 * packageitem table, while every read selects from the v_packageitem view, which also returns
 * columns such as SellCode, DealPrice, GoodsName and the refund state that these writes never set.
 * Database methods open their own connection through DbAccess.BelrariaConnString unless they take
 * a MySqlTransaction; in that case the caller owns the connection and decides on commit or
 * rollback. Comma-separated id lists are turned into numbered Int64 parameters by
 * BuildIdParameters before being placed in IN clauses. Rows become PackageItemInfo objects either
 * through DataRowToModel for DataSet results or field by field from a data reader.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;
using System.Reflection;

namespace Zenmetra.DAL
{
    public class PackageItem
    {
        /// <summary>
        /// One log4net logger shared by all instances; the catch blocks below write the full
        /// exception text to it before the error reaches the caller.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PackageItem()
        { }
        /// <summary>
        /// 是否存在该记录
        /// </summary>       
        public bool Exists(long ItemId)
        {
            // Counts rows with this ItemId; the shared helper receives the count query and
            // supplies the boolean that is returned.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from packageitem");
            strSql.Append(" where ItemId=@ItemId");
            MySqlParameter[] parameters = {		
					new MySqlParameter("@ItemId", MySqlDbType.Int64)			};
            parameters[0].Value = ItemId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Zenmetra.Models.PackageItemInfo model)
        {
            // ItemId is not in the column list, so this insert neither writes the model's ItemId
            // nor sets it on the model afterwards.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into packageitem(");
            strSql.Append("PackageId,TradeId,OrderId,GoodsId,AdjustPrice,DiscountFee,DealCount)");
            strSql.Append(" values (");
            strSql.Append("@PackageId,@TradeId,@OrderId,@GoodsId,@AdjustPrice,@DiscountFee,@DealCount)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64),
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderId", MySqlDbType.Int64),
					new MySqlParameter("@GoodsId", MySqlDbType.String,50),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Float),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@DealCount", MySqlDbType.Int32)};
            parameters[0].Value = model.PackageId;
            parameters[1].Value = model.TradeId;
            parameters[2].Value = model.OrderId;
            parameters[3].Value = model.GoodsId;
            parameters[4].Value = model.AdjustPrice;
            parameters[5].Value = model.DiscountFee;
            parameters[6].Value = model.DealCount;
            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // A single-row insert reports 1 affected row on success, so true means the row was
            // written and 0 gives false.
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
        /// Transactional variant for callers that insert several items as one unit. It runs on the
        /// transaction's connection, returns nothing, and leaves commit or rollback to the caller.
        /// </summary>
        public void Add(Zenmetra.Models.PackageItemInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into packageitem(");
            strSql.Append("PackageId,TradeId,OrderId,GoodsId,AdjustPrice,DiscountFee,DealCount)");
            strSql.Append(" values (");
            strSql.Append("@PackageId,@TradeId,@OrderId,@GoodsId,@AdjustPrice,@DiscountFee,@DealCount)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64),
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderId", MySqlDbType.Int64),
					new MySqlParameter("@GoodsId", MySqlDbType.String,50),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Float),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@DealCount", MySqlDbType.Int32)};
            // Errors from setting values or executing the insert are logged here and then passed
            // on, so the caller can still roll back its transaction.
            try
            {
                parameters[0].Value = model.PackageId;
                parameters[1].Value = model.TradeId;
                parameters[2].Value = model.OrderId;
                parameters[3].Value = model.GoodsId;
                parameters[4].Value = model.AdjustPrice;
                parameters[5].Value = model.DiscountFee;
                parameters[6].Value = model.DealCount;

                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.PackageItemInfo model)
        {
            // Overwrites all seven stored columns of the row whose ItemId equals model.ItemId.
            // Fields the caller left at their defaults are written as those defaults.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update packageitem set ");
            strSql.Append("PackageId=@PackageId,");
            strSql.Append("TradeId=@TradeId,");
            strSql.Append("OrderId=@OrderId,");
            strSql.Append("GoodsId=@GoodsId,");
            strSql.Append("AdjustPrice=@AdjustPrice,");
            strSql.Append("DiscountFee=@DiscountFee,");
            strSql.Append("DealCount=@DealCount");
            strSql.Append(" where ItemId=@ItemId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64),
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderId", MySqlDbType.Int64),
					new MySqlParameter("@GoodsId", MySqlDbType.String,50),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Float),
					new MySqlParameter("@DiscountFee", MySqlDbType.Float),
					new MySqlParameter("@DealCount", MySqlDbType.Int32),
					new MySqlParameter("@ItemId", MySqlDbType.Int64)};
            parameters[0].Value = model.PackageId;
            parameters[1].Value = model.TradeId;
            parameters[2].Value = model.OrderId;
            parameters[3].Value = model.GoodsId;
            parameters[4].Value = model.AdjustPrice;
            parameters[5].Value = model.DiscountFee;
            parameters[6].Value = model.DealCount;
            parameters[7].Value = model.ItemId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // False when no row has the given ItemId.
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
        /// 删除一条数据
        /// </summary>
        public bool Delete(long packageId, MySqlTransaction trans)
        {

            // Removes every item of the package on the caller's transaction, not a single item.
            // For example, a package with 3 items gives rows = 3 and true, while a package with no
            // items gives false.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from packageitem ");
            strSql.Append(" where PackageId=@PackageId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@PackageId", MySqlDbType.Int64)			};
            parameters[0].Value = packageId;

            int rows = MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Delete(long itemId)
        {

            // Removes one item by its key on its own connection; returns false when that id is not
            // present.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from packageitem ");
            strSql.Append(" where ItemId=@ItemId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ItemId", MySqlDbType.Int64)			};
            parameters[0].Value = itemId;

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
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string itemIdlist)
        {
            // Ids arrive as one comma-separated string and are bound as parameters. For input
            // "4,9" the statement ends with ItemId in (@ItemId0,@ItemId1). With no parsable id the
            // clause is in (NULL), which matches nothing, so the method returns false.
            StringBuilder strSql = new StringBuilder();
            MySqlParameter[] parameters;
            strSql.Append("delete from packageitem ");
            strSql.Append(" where ItemId in (" + BuildIdParameters(itemIdlist, "ItemId", out parameters) + ")  ");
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
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.PackageItemInfo GetModel(long itemId)
        {
            // Reads from the view rather than the table, so the model also carries the columns
            // that only the view provides. Returns null when no row has the id.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ItemId,PackageId,TradeId,OrderId,GoodsId,SellCode,StockCode,AdjustPrice,DiscountFee,StockAttr,DealPrice,DealCount,GoodsName,RefundState,RefundStateDesc,OriginalName,TradeNo,BuyerRemark,SellerRemark from v_packageitem ");
            strSql.Append(" where ItemId=@ItemId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ItemId", MySqlDbType.Int64)			};
            parameters[0].Value = itemId;

            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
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
        /// 获得包裹的明细列表
        /// </summary>
        public List<PackageItemInfo> GetByPackageId(long packageId, MySqlTransaction trans = null)
        {
            // Fills the same fields as DataRowToModel, but straight from a reader. An unknown
            // package gives an empty list, not null.
            List<PackageItemInfo> list = new List<PackageItemInfo>();
            PackageItemInfo item = null;

            MySqlParameter[] parameters = {		
					new MySqlParameter("@PackageId", MySqlDbType.Int64)			};
            parameters[0].Value = packageId;
            try
            {
                string sql = "SELECT ItemId,PackageId,TradeId,OrderId,GoodsId,SellCode,StockCode," +
                    "AdjustPrice,DiscountFee,StockAttr,DealPrice,DealCount,GoodsName,RefundState," +
                    "RefundStateDesc,OriginalName,TradeNo,BuyerRemark,SellerRemark " +
                    "from v_packageitem WHERE `PackageId` = @PackageId";

                // With a transaction, the query runs on that transaction's connection, so it sees
                // rows inserted earlier in the same uncommitted transaction. Without one, the
                // helper works from the connection string.
                MySqlDataReader reader = trans == null ? MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString,
                    CommandType.Text, sql,
                    parameters) : MySqlHelperUtil.ExecuteReader(trans, CommandType.Text,
                    sql,
                    parameters);
                // The reader must be disposed before returning. On a shared transaction connection
                // it has to be closed before that connection can run another command.
                using (reader)
                {
                    while (reader.Read())
                    {
                        item = new PackageItemInfo();
                        item.ItemId = MySqlHelperUtil.GetInt64(reader, "ItemId");
                        item.PackageId = MySqlHelperUtil.GetInt64(reader, "PackageId");
                        item.TradeId = MySqlHelperUtil.GetInt64(reader, "TradeId");
                        item.OrderId = MySqlHelperUtil.GetInt64(reader, "OrderId");
                        item.GoodsId = MySqlHelperUtil.GetString(reader, "GoodsId");
                        item.AdjustPrice = MySqlHelperUtil.GetDecimal(reader, "AdjustPrice");
                        item.DiscountFee = MySqlHelperUtil.GetDecimal(reader, "DiscountFee");
                        item.SellCode = MySqlHelperUtil.GetString(reader, "SellCode");
                        item.StockCode = MySqlHelperUtil.GetString(reader, "StockCode");
                        item.StockAttr = MySqlHelperUtil.GetString(reader, "StockAttr");
                        item.DealPrice = MySqlHelperUtil.GetDecimal(reader, "DealPrice");
                        item.DealCount = MySqlHelperUtil.GetInt(reader, "DealCount");
                        item.GoodsName = MySqlHelperUtil.GetString(reader, "GoodsName");
                        item.TradeNo = MySqlHelperUtil.GetString(reader, "TradeNo");
                        item.BuyerRemark = MySqlHelperUtil.GetString(reader, "BuyerRemark");
                        item.SellerRemark = MySqlHelperUtil.GetString(reader, "SellerRemark");
                        item.RefundState = MySqlHelperUtil.GetString(reader, "RefundState");
                        item.RefundStateDesc = MySqlHelperUtil.GetString(reader, "RefundStateDesc");
                        item.OriginalName = MySqlHelperUtil.GetString(reader, "OriginalName");
                        list.Add(item);
                    }

                    reader.Close();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return list;
        }


        /// <summary>
        /// 获得多个包裹的明细，按包裹分组
        /// </summary>
        public Dictionary<long, List<PackageItemInfo>> GetByPackageIds(string packageIds)
        {
            // Returns a light projection of six columns: only PackageId and five text columns are
            // read, so ids, prices and counts in these items keep their default values.
            Dictionary<long, List<PackageItemInfo>> dict = new Dictionary<long, List<PackageItemInfo>>();
            PackageItemInfo item = null;
            try
            {
                MySqlParameter[] parameters;
                // Package ids go through BuildIdParameters, so "12,15" becomes `PackageId` in
                // (@PackageId0,@PackageId1).
                string sql = string.Format("SELECT PackageId,SellCode,StockAttr,GoodsName,BuyerRemark,SellerRemark " +
                    "from v_packageitem WHERE `PackageId` in ({0})", BuildIdParameters(packageIds, "PackageId", out parameters));
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString,
                    CommandType.Text, sql, parameters))
                {
                    while (reader.Read())
                    {
                        item = new PackageItemInfo();
                        item.PackageId = MySqlHelperUtil.GetInt64(reader, "PackageId");
                        item.SellCode = MySqlHelperUtil.GetString(reader, "SellCode");
                        item.StockAttr = MySqlHelperUtil.GetString(reader, "StockAttr");
                        item.GoodsName = MySqlHelperUtil.GetString(reader, "GoodsName");
                        item.BuyerRemark = MySqlHelperUtil.GetString(reader, "BuyerRemark");
                        item.SellerRemark = MySqlHelperUtil.GetString(reader, "SellerRemark");
                        // Groups rows by package: the first row of a package creates its list and
                        // later rows append to it in reader order. Packages with no items get no
                        // key, so callers must check whether a key is present before indexing.
                        if (dict.ContainsKey(item.PackageId))
                        {
                            var list = dict[item.PackageId];
                            list.Add(item);
                        }
                        else
                        {
                            var list = new List<PackageItemInfo>();
                            list.Add(item);
                            dict.Add(item.PackageId, list);
                        }
                    }

                    reader.Close();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return dict;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.PackageItemInfo DataRowToModel(DataRow row)
        {
            // A null row yields an empty model with default values rather than null. The column
            // names read here must stay in step with the select lists in GetModel and GetList.
            Zenmetra.Models.PackageItemInfo model = new Zenmetra.Models.PackageItemInfo();
            if (row != null)
            {
                model.ItemId = MySqlHelperUtil.GetInt64(row, "ItemId");
                model.PackageId = MySqlHelperUtil.GetInt64(row, "PackageId");
                model.TradeId = MySqlHelperUtil.GetInt64(row, "TradeId");
                model.OrderId = MySqlHelperUtil.GetInt64(row, "OrderId");
                model.GoodsId = MySqlHelperUtil.GetString(row, "GoodsId");
                model.AdjustPrice = MySqlHelperUtil.GetDecimal(row, "AdjustPrice");
                model.DiscountFee = MySqlHelperUtil.GetDecimal(row, "DiscountFee");
                model.SellCode = MySqlHelperUtil.GetString(row, "SellCode");
                model.StockCode = MySqlHelperUtil.GetString(row, "StockCode");
                model.StockAttr = MySqlHelperUtil.GetString(row, "StockAttr");
                model.DealPrice = MySqlHelperUtil.GetDecimal(row, "DealPrice");
                model.DealCount = MySqlHelperUtil.GetInt(row, "DealCount");
                model.GoodsName = MySqlHelperUtil.GetString(row, "GoodsName");
                model.TradeNo = MySqlHelperUtil.GetString(row, "TradeNo");
                model.BuyerRemark = MySqlHelperUtil.GetString(row, "BuyerRemark");
                model.SellerRemark = MySqlHelperUtil.GetString(row, "SellerRemark");
                model.RefundState = MySqlHelperUtil.GetString(row, "RefundState");
                model.RefundStateDesc = MySqlHelperUtil.GetString(row, "RefundStateDesc");
                model.OriginalName = MySqlHelperUtil.GetString(row, "OriginalName");
            }
            return model;
        }




        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // The filter text is appended verbatim after "where". A blank or whitespace-only
            // filter returns every row of the view.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ItemId,PackageId,TradeId,OrderId,GoodsId,SellCode,StockCode,AdjustPrice,DiscountFee,StockAttr,DealPrice,DealCount,GoodsName,RefundState,RefundStateDesc,OriginalName,TradeNo,BuyerRemark,SellerRemark from v_packageitem ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 将逗号分隔的Id列表转为参数
        /// </summary>
        private static string BuildIdParameters(string idList, string prefix, out MySqlParameter[] parameters)
        {
            // Splits on commas, trims spaces and then surrounding single or double quotes, and
            // keeps only parts that parse as long. Each kept id gets a parameter named "@" +
            // prefix + its position among kept ids. For example, " 3 ,abc,'8'" with prefix ItemId
            // gives "@ItemId0,@ItemId1" bound to 3 and 8, because "abc" is dropped and numbering
            // counts only kept ids.
            List<string> names = new List<string>();
            List<MySqlParameter> list = new List<MySqlParameter>();
            if (!string.IsNullOrEmpty(idList))
            {
                foreach (string part in idList.Split(','))
                {
                    long id;
                    if (long.TryParse(part.Trim().Trim('\'', '"'), out id))
                    {
                        string name = "@" + prefix + list.Count;
                        MySqlParameter parameter = new MySqlParameter(name, MySqlDbType.Int64);
                        parameter.Value = id;
                        list.Add(parameter);
                        names.Add(name);
                    }
                }
            }
            parameters = list.ToArray();
            // When nothing is kept, the literal NULL is returned so the caller's in (...) stays
            // valid SQL and matches no rows; parameters is then an empty array. Duplicate ids each
            // get their own parameter.
            return names.Count > 0 ? string.Join(",", names.ToArray()) : "NULL";
        }

    }
}
