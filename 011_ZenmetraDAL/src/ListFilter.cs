/*
 * Stores saved filter strings for lists in the MySQL ListFilter table, where a row is identified
 * by the pair of a list number (ListIdent) and a caption. Add, Update and Delete each hold the
 * main database write lock from DbAccess around their command and release it by disposing it at
 * the end of the using block. Exists and GetListBy read without that lock. The write methods have
 * no catch, so database errors reach the caller, while GetListBy logs them and returns whatever
 * rows it had collected.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;//下载驱动后会自动添加这个命名空间的
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;

namespace Zenmetra.DAL
{
    public class ListFilter
    {
        /// <summary>
        /// 日志处理类
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ListFilter()
        {
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int listIdent,string caption)
        {
            // Counts rows that have both the given ListIdent and Caption. How that count becomes a
            // bool is decided inside MySqlHelperUtil.Exists.
            string sql = "select count(1) from ListFilter WHERE ListIdent=@ListIdent AND Caption=@Caption";
            MySqlParameter[] _parameters ={ 
                                   new MySqlParameter("@ListIdent", MySqlDbType.Int32),
                                  new MySqlParameter("@Caption", MySqlDbType.String,0) };
            _parameters[0].Value = listIdent;
            _parameters[1].Value = caption;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, sql, _parameters);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(ListFilterInfo model)
        {
            // No Exists check runs here, so whether a second row with the same ListIdent and
            // Caption is accepted depends on the table itself.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into ListFilter(");
            strSql.Append("ListIdent,Caption,FilterString)");
            strSql.Append(" values (");
            strSql.Append("@ListIdent,@Caption,@FilterString)");
            MySqlParameter[] parameters ={
					     new MySqlParameter("@ListIdent", MySqlDbType.Int32),
						  new MySqlParameter("@Caption", MySqlDbType.String,255),
						  new MySqlParameter("@FilterString", MySqlDbType.String,0)
                                          };
            parameters[0].Value = model.ListIdent;
            parameters[1].Value = model.Caption;
            parameters[2].Value = model.FilterString;
            // The write lock covers only the command. It is released by Dispose even when
            // ExecuteNonQuery throws, since the using block ends either way.
            using (MySqlWriteLock MySqlLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    // True when at least one row was inserted, and false when the command reported
                    // zero rows.
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(ListFilterInfo model)
        {
            // Only FilterString changes, and ListIdent and Caption select the row, so a caption
            // cannot be renamed through this method.
            string sql = "UPDATE `ListFilter` SET FilterString=@FilterString " +
            " WHERE ListIdent=@ListIdent AND Caption=@Caption";
            MySqlParameter[] parameters ={
					    new MySqlParameter("@FilterString", MySqlDbType.String,0),
						new MySqlParameter("@ListIdent", MySqlDbType.Int32),
						new MySqlParameter("@Caption", MySqlDbType.String,255)
                                       };
            // Values are set by array position in the order FilterString, ListIdent, Caption. This
            // follows the parameter array, not the order in which the names appear in the SQL.
            int i=0;
            parameters[i++].Value = model.FilterString;
            parameters[i++].Value = model.ListIdent;
            parameters[i++].Value = model.Caption; 
            // Takes the same main database write lock as Add and Delete, so these writes wait on
            // one another through DbAccess.
            using (MySqlWriteLock MySqlLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString(), parameters);
                // Returns false when no row matches the ListIdent and Caption pair.
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int listIdent,string caption)
        {
            // Removes every row with the given pair, and the result is true whenever at least one
            // row was deleted.
            string sql = "delete from ListFilter where ListIdent=@ListIdent AND Caption=@Caption";
            MySqlParameter[] parameters ={
					            new MySqlParameter("@ListIdent", MySqlDbType.Int32),
                                new MySqlParameter("@Caption", MySqlDbType.String,255)
                                     };
            parameters[0].Value = listIdent;
            parameters[1].Value = caption;
            using (MySqlWriteLock MySqlLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql.ToString(), parameters);
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns all saved filters for one list. For example, listIdent 3 yields one
        /// ListFilterInfo per row stored under 3, and an empty list when there are none.
        /// </summary>
        public List<ListFilterInfo> GetListBy(int listIdent)
        {
            List<ListFilterInfo> list = new List<ListFilterInfo>();
            ListFilterInfo info = null;
            MySqlParameter[] parameters =
            { 
                  new MySqlParameter("@ListIdent",MySqlDbType.Int32)
            };
            parameters[0].Value = listIdent;
            string sql = "SELECT * FROM  ListFilter WHERE `ListIdent` = @ListIdent";
            try
            {
                // The using block disposes the reader even if mapping a row throws, and the catch
                // below then takes over.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    while (dr.Read())
                    {
                        info = new ListFilterInfo();
                        info.ListIdent = MySqlHelperUtil.GetInt(dr, "ListIdent");
                        info.FilterString = MySqlHelperUtil.GetString(dr, "FilterString");
                        info.Caption = MySqlHelperUtil.GetString(dr, "Caption");
                        list.Add(info);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {

                // A failure is only logged. The caller gets the rows gathered before the error, or
                // an empty list, with no sign that the read failed.
                Logger.Error(ex.ToString());
            }
            return list;
        }
    }
}
