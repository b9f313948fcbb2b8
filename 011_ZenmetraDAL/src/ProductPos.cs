/*
 * Reads and rewrites the ProductPos table. GetList and GetModelByBn map rows through the
 * MySqlHelperUtil getters, reading the PosId column into Pos_ID. Reset replaces the whole table in
 * one transaction while holding DbAccess's main-database write lock. Apart from the shared logger,
 * no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Reflection;
using Zenmetra.Models;
using Zenmetra.Utility;


using log4net;

namespace Zenmetra.DAL
{
    /// <summary>
    /// Data access for the ProductPos table on DbAccess.BelrariaConnString. Each row pairs a product
    /// code BN with a storage position Pos.
    /// </summary>
    public class ProductPos
	{
       static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public ProductPos()
        { }

       /// <summary>
       /// 获取列表
       /// </summary>
       /// <returns></returns>
        public List<ProductPosInfo> GetList()
        {
            List<ProductPosInfo> list = new List<ProductPosInfo>();
            ProductPosInfo model = null;

            string strSql = "select * From `ProductPos`";
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        model = new ProductPosInfo();
                        model.Pos_ID = MySqlHelperUtil.GetInt(dr, "PosId");
                        model.BN = MySqlHelperUtil.GetString(dr, "BN");
                        model.Pos = MySqlHelperUtil.GetString(dr, "Pos");
                        list.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The list read so far is still returned, so a failure
                // partway through gives a partial list, or an empty one, with no error reaching
                // the caller.
                Logger.Error(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// 根据商品编码获取仓位信息
        /// </summary>
        /// <param name="bn"></param>
        /// <returns></returns>
        public ProductPosInfo GetModelByBn(string bn)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * From `ProductPos` ");
            strSql.Append(" where BN=@BN");
            MySqlParameter[] parameters = {
					new MySqlParameter("@BN", MySqlDbType.String)			};
            parameters[0].Value = bn;
            ProductPosInfo model = new ProductPosInfo();
            // Nothing is caught here, so query errors reach the caller. Only the first row with
            // that BN is mapped, and no match gives null.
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
        /// Unlike GetModelByBn, which returns null when nothing matches, a null row here gives an
        /// empty ProductPosInfo with default fields.
        /// </summary>
        public ProductPosInfo DataRowToModel(DataRow row)
        {
            ProductPosInfo model = new ProductPosInfo();
            if (row != null)
            {
                model.Pos_ID = MySqlHelperUtil.GetInt(row, "PosId");
                model.BN = MySqlHelperUtil.GetString(row, "BN");
                model.Pos = MySqlHelperUtil.GetString(row, "Pos");
            }
            return model;
        }

        /// <summary>
        /// 重置仓位信息
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool Reset(List<ProductPosInfo> list)
        {
            string strSql = string.Empty;
            bool rst = false;
            try
            {
                // The lock is held for the whole delete-and-insert, and the using block releases
                // it even when an exception escapes.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();

                        // The delete and every insert commit together at Commit. If any statement
                        // throws, the transaction is disposed without Commit, so the rows already
                        // in the table are not lost.
                        using (var trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                        {                            
                            strSql = "Delete From `ProductPos`";
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);

                            // An empty list leaves the table empty after the commit.
                            foreach (var model in list)
                            {
                                // PosId is not supplied, so its value comes from the table, and a
                                // PosId set on a model is ignored. A null BN or Pos is stored as
                                // an empty string.
                                strSql = "Insert into `ProductPos`(BN,Pos) values (@BN,@Pos)";
                                MySqlParameter[] parameters = {
                                        new MySqlParameter("@BN", model.BN ?? ""),
                                        new MySqlParameter("@Pos", model.Pos ?? "")};
                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql, parameters);
                            }

                            trans.Commit();

                            rst = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged by message and reported as false, whether it came from
                // taking the lock, opening the connection or running a statement.
                Logger.Error(ex.Message);
                rst = false;
            }
            finally
            {               
            }
            return rst;
        }

    }
}
