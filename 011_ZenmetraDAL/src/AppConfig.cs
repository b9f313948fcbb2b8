/*
 * Reads and writes rows of the AppConfig table, which holds key/value settings (CKey, CValue) tied
 * to a ShopId and identified by ConfigId, over the connection string DbAccess.BelrariaConnString.
 * Every method builds its own parameterized SQL and runs it through MySqlHelperUtil, and the class
 * keeps no state besides the static logger. Delete, DeleteByKey, Insert and Update each run their
 * statement inside a using block that holds the write lock from DbAccess.GetMySqlWriteLock_MainDB,
 * so the lock is released when the block exits, on an exception as well, while the lookups run
 * without it.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Reflection;
using System.Text;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public class AppConfig
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public AppConfig()
		{
		}

		/// <summary>
		/// Runs a count(1) query for the given ConfigId and lets MySqlHelperUtil.Exists turn the
		/// result into a bool.
		/// </summary>
		public bool Exists(int ConfigId)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select count(1) from AppConfig");
			strSql.Append(" where ConfigId=@ConfigId ");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@ConfigId", MySqlDbType.Int64, 4) };
			parameters[0].Value = ConfigId;
			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
		}

		public void Delete(int ConfigId)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("delete from AppConfig ");
			strSql.Append(" where ConfigId=@ConfigId ");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@ConfigId", MySqlDbType.Int64, 4) };
			parameters[0].Value = ConfigId;
			using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
			{
				MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			}
		}

		/// <summary>
		/// Removes every row with this key whatever its ShopId, and returns true when at least one
		/// row was deleted, false when none matched.
		/// </summary>
		public bool DeleteByKey(string ConfigKey)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("delete from AppConfig ");
			strSql.Append(" where CKey=@CKey ");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@CKey", MySqlDbType.String) };
			parameters[0].Value = ConfigKey;
			using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
			{
				return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
			}
		}

		/// <summary>
		/// Returns null when no row has this ConfigId; otherwise it fills the model from the first
		/// row of the first result table.
		/// </summary>
		public AppConfigInfo GetModel(int ConfigId)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ConfigId,CKey,CValue,ShopId from AppConfig ");
			strSql.Append(" where ConfigId=@ConfigId ");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@ConfigId", MySqlDbType.Int32) };
			parameters[0].Value = ConfigId;
			new AppConfigInfo();
			DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			if (ds.Tables[0].Rows.Count > 0)
			{
				AppConfigInfo configInfo = new AppConfigInfo();
				configInfo.ConfigId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ConfigId");
				configInfo.CKey = ds.Tables[0].Rows[0]["CKey"].ToString();
				configInfo.CValue = ds.Tables[0].Rows[0]["CValue"].ToString();
				configInfo.ShopId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ShopId");
				return configInfo;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// strWhere is appended verbatim after "where", so it must be a complete SQL condition;
		/// null or empty returns the whole table.
		/// </summary>
		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ConfigId,CKey,CValue,ShopId ");
			strSql.Append(" FROM `AppConfig` ");
			if (!string.IsNullOrEmpty(strWhere))
			{
				strSql.Append(" where " + strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}

		#region ExtenedMethods

		/// <summary>
		/// ConfigId is not in the column list, so the insert supplies only key, value and shop; any
		/// database error is logged and then rethrown.
		/// </summary>
		public void Insert(AppConfigInfo configInfo)
		{
			MySqlParameter[] parameters = new MySqlParameter[]{
                         new MySqlParameter("@CKey",MySqlDbType.String,0),
					     new MySqlParameter("@CValue",MySqlDbType.String,0),
					     new MySqlParameter("@ShopId",MySqlDbType.Int32)};
			// Values are assigned by position, so their order must match the order of the
			// parameters declared above.
			int m = 0;
			parameters[m++].Value = configInfo.CKey;
			parameters[m++].Value = configInfo.CValue;
			parameters[m++].Value = configInfo.ShopId;

			try
			{
				string cmdText = "INSERT INTO `AppConfig` (`CKey`, `CValue`, `ShopId`) VALUES (@CKey, @CValue, @ShopId)";
				using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
				{
					MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				throw e;
			}
		}

		/// <summary>
		/// Changes only CValue, on rows whose CKey and ShopId both match; if none match, nothing is
		/// written, no row is added, and the void result gives the caller no sign of it.
		/// </summary>
		public void Update(AppConfigInfo configInfo)
		{
			MySqlParameter[] parameters = new MySqlParameter[]{
					     new MySqlParameter("@CValue",MySqlDbType.String,0),
                         new MySqlParameter("@CKey",MySqlDbType.String,0),
					     new MySqlParameter("@ShopId",MySqlDbType.Int32)};

			int m = 0;
			parameters[m++].Value = configInfo.CValue;
			parameters[m++].Value = configInfo.CKey;
			parameters[m++].Value = configInfo.ShopId;

			try
			{
				string cmdText = "UPDATE `AppConfig` SET `CValue` = @CValue WHERE `CKey` = @CKey And `ShopId` = @ShopId";
				using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
				{
					MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				throw e;
			}
		}

		/// <summary>
		/// Looks up the setting for one key within one shop; when no row matches it returns a new
		/// empty AppConfigInfo instead of null, so callers cannot use a null check to detect a
		/// missing key.
		/// </summary>
		public AppConfigInfo GetByKey(string key, int shopId)
		{
			AppConfigInfo model = null;

			MySqlParameter[] parameters = new MySqlParameter[]{
                         new MySqlParameter("@CKey",MySqlDbType.String,0),
					     new MySqlParameter("@ShopId",MySqlDbType.Int32)};
			parameters[0].Value = key;
			parameters[1].Value = shopId;
			try
			{
				string cmdText = "SELECT `ConfigId`,`CKey`,`CValue`,`ShopId` FROM `AppConfig` WHERE `CKey` = @CKey And `ShopId` = @ShopId";
				using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters))
				{
					if (reader.Read())
					{
						model = new AppConfigInfo();
						model.ConfigId = MySqlHelperUtil.GetInt(reader, "ConfigId");
						// CKey and ShopId come from the arguments rather than the row; only
						// ConfigId and CValue are read back.
						model.CKey = key;
						model.CValue = MySqlHelperUtil.GetString(reader, "CValue");
						model.ShopId = shopId;
					}
					reader.Close();
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				throw e;
			}
			return model ?? new AppConfigInfo();
		}
		/// <summary>
		/// Matches the key in any shop; if several shops hold it, only the first row the reader
		/// yields is used, and the query sets no order. Unlike the shop-specific overload, it
		/// returns null when nothing matches.
		/// </summary>
		public AppConfigInfo GetByKey(string key)
		{
			AppConfigInfo model = null;

			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@CKey", MySqlDbType.String, 0) };
			parameters[0].Value = key;
			try
			{
				string cmdText = "SELECT `ConfigId`,`CKey`,`CValue`,`ShopId` FROM `AppConfig` WHERE `CKey` = @CKey";
				using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, cmdText, parameters))
				{
					if (reader.Read())
					{
						model = new AppConfigInfo();
						model.ConfigId = MySqlHelperUtil.GetInt(reader, "ConfigId");
						model.CKey = key;
						model.CValue = MySqlHelperUtil.GetString(reader, "CValue");
						model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
					}
					reader.Close();
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				throw e;
			}
			return model;
		}
		#endregion
	}
}
