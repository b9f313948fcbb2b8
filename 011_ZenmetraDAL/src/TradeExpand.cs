/*
 * Stores and reads one text Content value per trade number in the TradeExpand table. Each method
 * builds parameterized SQL, binds the trade number as a string parameter of size 100, and runs it
 * against the same connection string through MySqlHelperUtil. Insert, update and delete run while
 * holding the write lock object returned by DbAccess, which the using block disposes after the
 * statement. Get and Exists take no lock. Add performs no existence check, so callers choose
 * between Add and Update, for example by calling Exists first.
 */
namespace Zenmetra.DAL
{
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Text;
    using Zenmetra.Models;
    using Zenmetra.Utility;

    public class TradeExpand
    {
        /// <summary>
        /// Returns null when no row matches. Otherwise only the first row is read, and TradeNo is
        /// copied from the argument rather than read from the column.
        /// </summary>
        public TradeExpandInfo Get(string tradeNo)
        {
            StringBuilder builder = new StringBuilder("SELECT * FROM TradeExpand where tradeNo = @TradeNo");
            MySqlParameter[] parameterValues = new MySqlParameter[] { new MySqlParameter("@TradeNo", MySqlDbType.String, 100) };
            parameterValues[0].Value = tradeNo;
            using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameterValues))
            {
                TradeExpandInfo info = null;
                if (reader.Read())
                {
                    info = new TradeExpandInfo();
                    info.TradeNo = tradeNo;
                    info.Content = MySqlHelperUtil.GetString(reader, "Content");
                }
                reader.Close();
                return info;
            }
        }

        public bool Exists(string tradeNo)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select count(1) from TradeExpand");
            builder.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameterValues = new MySqlParameter[] { new MySqlParameter("@TradeNo", MySqlDbType.String, 100) };
            parameterValues[0].Value = tradeNo;
            // Takes no write lock, so a write made between this call and a later Add or Update can
            // change the answer it gave.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameterValues);
        }

        public void Add(TradeExpandInfo model)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("insert into TradeExpand(");
            builder.Append("TradeNo,Content)");
            builder.Append(" values (");
            builder.Append("@TradeNo,@Content)");
            MySqlParameter[] parameterValues = new MySqlParameter[] { new MySqlParameter("@TradeNo", MySqlDbType.String, 100), new MySqlParameter("@Content", MySqlDbType.MediumText) };
            // num++ fills the array in the order the parameters were created on the line above, so
            // the two assignments below must stay in that same order.
            int num = 0;
            parameterValues[num++].Value = model.TradeNo;
            parameterValues[num++].Value = model.Content;
            using (MySqlWriteLock writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameterValues);
            }
        }

        public bool Update(TradeExpandInfo model)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("update TradeExpand set ");
            builder.Append("Content=@Content");
            builder.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameterValues = new MySqlParameter[] { new MySqlParameter("@Content", MySqlDbType.MediumText), new MySqlParameter("@TradeNo", MySqlDbType.String, 100) };
            int num = 0;
            parameterValues[num++].Value = model.Content;
            parameterValues[num++].Value = model.TradeNo;
            using (MySqlWriteLock writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                // Returns true when at least one row was affected. For example, a TradeNo with no
                // row gives 0 rows and false, and nothing is inserted in its place.
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameterValues);
                if (rows > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool Delete(string tradeNo)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("delete from TradeExpand ");
            builder.Append(" where TradeNo=@TradeNo");
            MySqlParameter[] parameterValues = new MySqlParameter[] { new MySqlParameter("@TradeNo", MySqlDbType.String, 100) };
            parameterValues[0].Value = tradeNo;
            using (MySqlWriteLock writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                // Same rule as Update: false means no row with this trade number was deleted.
                int num = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameterValues);
                if (num > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
