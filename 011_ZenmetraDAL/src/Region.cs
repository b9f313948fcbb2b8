/*
 * Manages region records in the Region table on DbAccess.RegionConnString, where ParentId links
 * each region to its parent and so forms a tree. Exists, Add, Update, Delete and GetModel handle
 * single rows with bound parameters. GetAll, GetModel, GetByType and GetByParentId read rows
 * through a MySqlDataReader and map each one with the same five MySqlHelperUtil getters. GetList
 * returns a raw DataSet for a condition the caller supplies, and ResetRegions rewrites the whole
 * table in one transaction. The reader-based methods log the full exception and then pass it on to
 * the caller.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using System.Reflection;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public class Region
	{
        static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		public Region()
		{}
		#region BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int RegionId)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from Region");
			strSql.Append(" where RegionId=@RegionId ");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RegionId", MySqlDbType.Int64)			};
			// The int id is widened to the Int64 parameter type used for RegionId throughout this
			// class; the counting query's result is read by MySqlHelperUtil.Exists.
			parameters[0].Value = RegionId;

            return MySqlHelperUtil.Exists(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters);
		}

        /// <summary>
        /// Get all Regions.
        /// </summary>
        /// <returns></returns>
        public List<RegionInfo> GetAll()
        {
            var list = new List<RegionInfo>();
            RegionInfo model = null;            
            try
            {
                // Type and Name are backquoted so MySQL reads them as column names.
                string strSql = "SELECT RegionId,`Type`,`Name`,ParentId,ZipCode FROM `Region`";

                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.RegionConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        model = new RegionInfo();
                        // RegionId and ParentId are read as 64-bit values and Type as int. Every
                        // reader method maps the same five columns in the same way.
                        model.RegionId = MySqlHelperUtil.GetInt64(dr, "RegionId");
                        model.Name = MySqlHelperUtil.GetString(dr, "Name");
                        model.ZipCode = MySqlHelperUtil.GetString(dr, "ZipCode");                        
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.ParentId = MySqlHelperUtil.GetInt64(dr, "ParentId");
                        list.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // The exception is passed on after logging, so callers never receive a partial
                // list.
                throw ex;
            }
            return list;
        }

        /// <summary>
		/// 增加一条数据
		/// </summary>
		public bool Add(RegionInfo model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into `Region`(");
            strSql.Append("RegionId,`Type`,`Name`,ParentId,ZipCode)");
            strSql.Append(" values (");
            strSql.Append("@RegionId,@Type,@Name,@ParentId,@ZipCode)");
            // Type is bound as Int64 although it is read back as int. The values are assigned by
            // position, so this order must follow the column list above.
            MySqlParameter[] parameters = {
					new MySqlParameter("@RegionId", MySqlDbType.Int64),
					new MySqlParameter("@Type", MySqlDbType.Int64),
					new MySqlParameter("@Name", MySqlDbType.String,0),
					new MySqlParameter("@ParentId", MySqlDbType.Int64),
					new MySqlParameter("@ZipCode", MySqlDbType.String,0)};
            int i = 0;            
            parameters[i++].Value = model.RegionId;
            parameters[i++].Value = model.Type;
            parameters[i++].Value = model.Name;
            parameters[i++].Value = model.ParentId;
            // A null ZipCode is stored as an empty string, while Name is passed as it is.
            parameters[i++].Value = model.ZipCode ?? "";

            // True when the insert affected at least one row.
            return MySqlHelperUtil.ExecuteNonQuery(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters) > 0;            
        }

       /// <summary>
       /// Replaces every row with the given list on a connection of its own. If anything fails, the
       /// transaction is rolled back, so the delete is undone and the old rows remain. The error is
       /// logged, and the method then returns normally without reporting it.
       /// </summary>
       public void ResetRegions(List<RegionInfo> list)
        {
            using (MySqlConnection connection = new MySqlConnection(DbAccess.RegionConnString))
            {
                connection.Open();
                // Unlike ProductPos.Reset, no write lock is taken and the default isolation level
                // is used.
                MySqlTransaction transaction = connection.BeginTransaction();               
                string strSql = string.Empty;
                try
                {
                    // An empty list leaves the table empty once committed.
                    strSql = "DELETE FROM `Region`;";
                    MySqlHelperUtil.ExecuteNonQuery(transaction, CommandType.Text, strSql);

                    // The statement text is built once. Each row below gets its own parameter
                    // array, filled in the same order and with the same ZipCode handling as Add.
                    strSql="insert into `Region`(RegionId,`Type`,`Name`,ParentId,ZipCode) values (@RegionId,@Type,@Name,@ParentId,@ZipCode);";

                    foreach(var model in list)
                    {
                        MySqlParameter[] parameters = {
					            new MySqlParameter("@RegionId", MySqlDbType.Int64),
					            new MySqlParameter("@Type", MySqlDbType.Int64),
					            new MySqlParameter("@Name", MySqlDbType.String,0),
					            new MySqlParameter("@ParentId", MySqlDbType.Int64),
					            new MySqlParameter("@ZipCode", MySqlDbType.String,0)};
                        int i = 0;            
                        parameters[i++].Value = model.RegionId;
                        parameters[i++].Value = model.Type;
                        parameters[i++].Value = model.Name;
                        parameters[i++].Value = model.ParentId;
                        parameters[i++].Value = model.ZipCode ?? "";
                        // Every insert runs inside the transaction, so a failure on any row also
                        // undoes the earlier delete.
                        MySqlHelperUtil.ExecuteNonQuery(transaction, CommandType.Text, strSql, parameters);
                    }

                    // Nothing is stored until this commit succeeds.
                    transaction.Commit();
                }
                catch (System.Exception err)
                {
                    transaction.Rollback();
                    Logger.Error("CleanWorkingTrades", err);
                }
                finally
                {
                    connection.Close();
                }
            }           
        }

		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(RegionInfo model)
		{
			StringBuilder strSql =new StringBuilder();

			strSql.Append("update `Region` set ");
			strSql.Append("`Type`=@Type,");
			strSql.Append("`Name`=@Name,");
            strSql.Append("ParentId=@ParentId,");
            strSql.Append("ZipCode=@ZipCode");
			strSql.Append(" where RegionId=@RegionId ");
			// The parameter order follows the SET clause and then the WHERE id, and the
			// assignments below use the same order. Unlike Add, a null ZipCode is passed as it is.
			MySqlParameter[] parameters = {					
					new MySqlParameter("@Type", MySqlDbType.Int64),
					new MySqlParameter("@Name", MySqlDbType.String,0),
					new MySqlParameter("@ParentId", MySqlDbType.Int64),
					new MySqlParameter("@ZipCode", MySqlDbType.String,0),
					new MySqlParameter("@RegionId", MySqlDbType.Int64)};
			
            int i=0;
            parameters[i++].Value = model.Type;
			parameters[i++].Value = model.Name;
            parameters[i++].Value = model.ParentId;
            parameters[i++].Value = model.ZipCode;
			parameters[i++].Value = model.RegionId;

            // False when no row was affected, for example when no row has that RegionId.
            return MySqlHelperUtil.ExecuteNonQuery(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters) > 0;		
		}


		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int RegionId)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from `Region` ");
			strSql.Append(" where RegionId=@RegionId ");
			MySqlParameter[] parameters = {
					new MySqlParameter("@RegionId", MySqlDbType.Int64)			};
            parameters[0].Value = RegionId;

            // The affected-row count is discarded, so deleting an id that does not exist raises no
            // error.
            MySqlHelperUtil.ExecuteNonQuery(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
        public RegionInfo GetModel(int RegionId)
		{
            RegionInfo model = null;
			
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select RegionId,`Type`,`Name`,ParentId,ZipCode from `Region` ");
            strSql.Append(" where RegionId=@RegionId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@RegionId", MySqlDbType.Int64)			};
            parameters[0].Value = RegionId;
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.RegionConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    // At most one row is read. When nothing matches, model stays null and null is
                    // returned.
                    if (dr.Read())
                    {
                        model = new RegionInfo();
                        model.RegionId = MySqlHelperUtil.GetInt64(dr, "RegionId");
                        model.Name = MySqlHelperUtil.GetString(dr, "Name");
                        model.ZipCode = MySqlHelperUtil.GetString(dr, "ZipCode");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.ParentId = MySqlHelperUtil.GetInt64(dr, "ParentId");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
		}

        /// <summary>
        /// 获取指定层级下的省市区
        /// </summary>
        /// <param name="type">层级类型</param>
        /// <returns></returns>
        public List<RegionInfo> GetByType(int type)
        {
            // Only rows with ParentId 1 are considered, so this returns the regions of the given
            // level directly under region 1. For example, type 2 gives the condition Type = 2 AND
            // ParentId=1.
            string strSql = string.Format("SELECT * FROM `Region` WHERE `Type` = {0} AND ParentId=1", type);
            RegionInfo model = null;
            var list = new List<RegionInfo>();
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.RegionConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        model = new RegionInfo();
                        model.RegionId = MySqlHelperUtil.GetInt64(dr, "RegionId");
                        model.Name = MySqlHelperUtil.GetString(dr, "Name");
                        model.ZipCode = MySqlHelperUtil.GetString(dr, "ZipCode");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.ParentId = MySqlHelperUtil.GetInt64(dr, "ParentId");
                        list.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            // Sorted in memory by Name with the default string comparer, which follows the current
            // culture; the order the database returned is discarded.
            list = list.OrderBy(o => o.Name).ToList();
            return list;
        }
        /// <summary>
        /// 获取指定父级Id下子级的省市区
        /// </summary>
        /// <param name="parentId">父级Id</param>
        /// <returns></returns>
        public List<RegionInfo> GetByParentId(long parentId)
        {
            // Returns only the direct children of one node, in the order the database gives them
            // and unsorted. No match gives an empty list.
            string strSql = string.Format("SELECT * FROM `Region` WHERE `ParentId` = {0}", parentId);
            RegionInfo model = null;
            var list = new List<RegionInfo>();
            try
            {
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.RegionConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        model = new RegionInfo();
                        model.RegionId = MySqlHelperUtil.GetInt64(dr, "RegionId");
                        model.Name = MySqlHelperUtil.GetString(dr, "Name");
                        model.ZipCode = MySqlHelperUtil.GetString(dr, "ZipCode");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.ParentId = MySqlHelperUtil.GetInt64(dr, "ParentId");
                        list.Add(model);
                    }
                    dr.Close();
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
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select RegionId,`Type`,`Name`,ParentId,ZipCode ");
            strSql.Append(" FROM `Region` ");
			// strWhere must be a SQL condition. For example, "Type=2" produces "... where Type=2",
			// text that is empty or only spaces returns the whole table, and a null argument
			// throws on Trim.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
            return MySqlHelperUtil.ExecuteDataset(DbAccess.RegionConnString, CommandType.Text, strSql.ToString());
		}






		#endregion  BasicMethod





	}
}
