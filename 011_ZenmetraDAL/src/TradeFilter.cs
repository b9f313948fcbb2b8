/*
 * Reads and writes rows of the tradeFilter table, where each row is a named filter group for a
 * shop that holds a SQL fragment and points to a parent row through ParentId, forming a tree with
 * a Level and a leaf flag. Add, Update and Delete run inside the write lock object obtained from
 * DbAccess, while the reads do not take it. Both Get overloads map columns onto TradeFilterInfo
 * the same way, and the single-row Get and Exists identify a row by parent, group name and shop.
 * All statements go through MySqlHelperUtil on the BelrariaConnString connection.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Collections.Generic;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:TradeFilterInfo
    /// </summary>
    public class TradeFilter
    {
        /// <summary>
        /// Logger named after this class; the catch blocks log only the exception message, not the
        /// stack trace.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.TradeFilterInfo model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into tradeFilter(");
            // Desc is quoted with backticks because DESC is a reserved word in MySQL; GroupId is
            // left out so the database assigns it.
            sb.Append("ShopId,GroupName,IsLeafNode,ParentId,FilterSql,IsReadOnly,Level,`Desc`)");
            sb.Append(" values (");
            sb.Append("@ShopId,@GroupName,@IsLeafNode,@ParentId,@FilterSql,@IsReadOnly,@Level,@Desc)");
            // The array order must match the i++ assignments below, index 0 being ShopId through
            // index 7 being Desc; reordering one list without the other puts values into the wrong
            // parameters.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupName", MySqlDbType.String,100),
					new MySqlParameter("@IsLeafNode", MySqlDbType.Bit,1),
					new MySqlParameter("@ParentId", MySqlDbType.Int32,10),
					new MySqlParameter("@FilterSql", MySqlDbType.String,2000),
					new MySqlParameter("@IsReadOnly", MySqlDbType.Bit,1),
					new MySqlParameter("@Level", MySqlDbType.Int32,10),
					new MySqlParameter("@Desc", MySqlDbType.String,200)};
            try{
            int i = 0;
            parameters[i++].Value = model.ShopId;
            parameters[i++].Value = model.GroupName;
            parameters[i++].Value = model.IsLeafNode;
            parameters[i++].Value = model.ParentId;
            parameters[i++].Value = model.FilterSql;
            parameters[i++].Value = model.IsReadOnly;
            parameters[i++].Value = model.Level;
            parameters[i++].Value = model.Desc;
            // The identity query is appended to the same command text so it runs on the same
            // connection as the insert, since LAST_INSERT_ID is kept per connection and a separate
            // connection would not see this insert's id.
            sb.Append(";");
            sb.Append("SELECT LAST_INSERT_ID() FROM `tradeFilter` limit 1;");

            using(var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                // The insert itself yields no rows, so the scalar read back is the value from the
                // appended select, converted to the new GroupId.
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters);
                return Convert.ToInt32(obj);
            }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                // Any failure here returns -1 instead of throwing, so callers must check for -1;
                // Update and the list Get rethrow instead.
                return -1;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public TradeFilterInfo Get(int parentId, string groupName, int shopid)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from tradeFilter");
            // Same three-column key as Exists; nothing in this query limits the match to one row,
            // so if several match only the first one read is returned.
            strSql.Append(" where ParentId=@ParentId and GroupName=@GroupName and ShopId=@ShopId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ParentId", MySqlDbType.Int32,10),
                    new MySqlParameter("@GroupName", MySqlDbType.String,100),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10)
};
            parameters[0].Value = parentId;
            parameters[1].Value = groupName;
            parameters[2].Value = shopid;

            TradeFilterInfo tradeFilter = null;
            using (MySqlDataReader dataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
            {
            // Only one row is read, and tradeFilter stays null when nothing matches.
            if (dataReader.Read())
            {
                // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column, while ToString
                // turns a DBNull text column into an empty string.
                tradeFilter = new TradeFilterInfo
                                {
                                    ShopId = Convert.ToInt32(dataReader["ShopId"]),
                                    GroupId = Convert.ToInt32(dataReader["GroupId"]),
                                    ParentId = Convert.ToInt32(dataReader["ParentId"]),
                                    FilterSql = dataReader["FilterSql"].ToString(),
                                    GroupName = dataReader["GroupName"].ToString(),
                                    IsLeafNode = Convert.ToBoolean(dataReader["IsLeafNode"]),
                                    IsReadOnly = Convert.ToBoolean(dataReader["IsReadOnly"]),
                                    Level = Convert.ToInt32(dataReader["Level"]),
                                    Desc = dataReader["Desc"].ToString()
                                };
            }
            }
            return tradeFilter;
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int parentId, string groupName, int shopid)
        {
            StringBuilder strSql = new StringBuilder();
            // Counts rows with the same key as the single-row Get; turning the count into a bool
            // is left to MySqlHelperUtil.Exists.
            strSql.Append("select count(0) from tradeFilter");
            strSql.Append(" where ParentId=@ParentId and GroupName=@GroupName and ShopId=@ShopId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ParentId", MySqlDbType.Int32,10),
                    new MySqlParameter("@GroupName", MySqlDbType.String,100),
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10)
};
            parameters[0].Value = parentId;
            parameters[1].Value = groupName;
            parameters[2].Value = shopid;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<TradeFilterInfo> Get(string filter)
        {
            try
            {
                StringBuilder strSql = new StringBuilder("select * from tradeFilter ");
                // A null or empty filter returns every row; otherwise the text is placed verbatim
                // after " where ", so it must be a complete MySQL condition, e.g. "ShopId=5 and
                // Level=1" gives "select * from tradeFilter  where ShopId=5 and Level=1".
                if (!string.IsNullOrEmpty(filter))
                {
                    strSql.Append(string.Format(" where {0}", filter));
                }
                // Stays empty when no rows match, so callers get an empty list rather than null.
                List<TradeFilterInfo> list = new List<TradeFilterInfo>();
                using (MySqlDataReader dataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString()))
                {
                while (dataReader.Read())
                {
                    TradeFilterInfo tradeFilter = new TradeFilterInfo
                    {
                        ShopId = Convert.ToInt32(dataReader["ShopId"]),
                        GroupId = Convert.ToInt32(dataReader["GroupId"]),
                        ParentId = Convert.ToInt32(dataReader["ParentId"]),
                        FilterSql = dataReader["FilterSql"].ToString(),
                        GroupName = dataReader["GroupName"].ToString(),
                        IsLeafNode = Convert.ToBoolean(dataReader["IsLeafNode"]),
                        IsReadOnly = Convert.ToBoolean(dataReader["IsReadOnly"]),
                        Level = Convert.ToInt32(dataReader["Level"]),
                        Desc = dataReader["Desc"].ToString()
                    };
                    list.Add(tradeFilter);
                }
                }
                return list;
            }
            catch (Exception e)
            {
                // Logs and rethrows, unlike Add, so errors still reach the caller.
                Logger.Error(e.Message);
                throw;
            }
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.TradeFilterInfo model)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update tradeFilter set ");
            sb.Append("ShopId=@ShopId,");
            sb.Append("GroupName=@GroupName,");
            sb.Append("IsLeafNode=@IsLeafNode,");
            sb.Append("ParentId=@ParentId,");
            sb.Append("FilterSql=@FilterSql,");
            sb.Append("IsReadOnly=@IsReadOnly,");
            // Desc is not in the set list, so the model's Desc is not written and the stored value
            // stays as it is.
            sb.Append("Level=@Level");
            // The row is chosen by GroupId only; ShopId and ParentId are overwritten too, so an
            // update can move a node under another parent or shop.
            sb.Append(" where GroupId=@GroupId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupName", MySqlDbType.String,100),
					new MySqlParameter("@IsLeafNode", MySqlDbType.Bit),
					new MySqlParameter("@ParentId", MySqlDbType.Int32,10),
					new MySqlParameter("@FilterSql", MySqlDbType.String,2000),
					new MySqlParameter("@IsReadOnly", MySqlDbType.Bit),
					new MySqlParameter("@Level", MySqlDbType.Int32,10),
					new MySqlParameter("@GroupId", MySqlDbType.Int32,10)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.GroupName;
                parameters[i++].Value = model.IsLeafNode;
                parameters[i++].Value = model.ParentId;
                parameters[i++].Value = model.FilterSql;
                parameters[i++].Value = model.IsReadOnly;
                parameters[i++].Value = model.Level;
                parameters[i++].Value = model.GroupId;

                using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Returns true when the helper reports at least one affected row, false when
                    // no row has this GroupId.
                    return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sb.ToString(), parameters) > 0;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                throw;
            }
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int groupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from tradeFilter ");
            // Removes the group and its direct children in one statement; rows below a child are
            // not matched, e.g. deleting 3 removes rows with GroupId 3 or ParentId 3, but a row
            // whose ParentId is 7, a child of 3, remains.
            strSql.Append(" where GroupId=@GroupId or ParentId=@GroupId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@GroupId", MySqlDbType.Int32)			};
            parameters[0].Value = groupId;

            // There is no try/catch here, so database errors propagate to the caller without being
            // logged.
            using(var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
            }
        }

    }
}
