/*
 * Maintains the BlackWords table, a list of words each with an ID, through MySqlHelperUtil on
 * DbAccess.BelrariaConnString. Add, Update and Delete work on one row, return whether any row was
 * affected, and hold the write lock from DbAccess.GetMySqlWriteLock_MainDB. ResetBlackWords
 * replaces the whole table inside one transaction under that lock, while GetAll and GetList read
 * without it.
 */
using log4net;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
	public class BlackWords
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public BlackWords()
		{ }

		public bool Exists(int ID)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select count(1) from BlackWords");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@ID", MySqlDbType.Int64) };
			parameters[0].Value = ID;

			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
		}

		/// <summary>
		/// Only BlackWord is inserted; the result is true when the statement affected at least one
		/// row.
		/// </summary>
		public bool Add(BlackWordsInfo model)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("insert into BlackWords(");
			strSql.Append("BlackWord)");
			strSql.Append(" values (");
			strSql.Append("@BlackWord)");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@BlackWord", MySqlDbType.String, 255) };
			parameters[0].Value = model.BlackWord;

			using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
			{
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
		}

		/// <summary>
		/// Returns false when no row has model.ID, so nothing was changed.
		/// </summary>
		public bool Update(BlackWordsInfo model)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("update BlackWords set ");
			strSql.Append("BlackWord=@BlackWord");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = new MySqlParameter[] { 
                    new MySqlParameter("@BlackWord", MySqlDbType.String,255),            
                    new MySqlParameter("@ID", MySqlDbType.Int64)
            };
			parameters[0].Value = model.BlackWord;
			parameters[1].Value = model.ID;

			using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
			{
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
		}

		/// <summary>
		/// Replaces the whole word list. A null or empty list returns false and leaves the table as
		/// it is, so this method cannot empty it. Any failure is logged and reported as false
		/// instead of being thrown.
		/// </summary>
		public bool ResetBlackWords(List<string> list)
		{
			if (list == null || list.Count == 0) return false;

			try
			{
				using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
				{
					using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
					{
						conn.Open();
						// The delete and all inserts share this transaction, so they are committed
						// together; on any failure they are rolled back together and the old rows
						// stay in place.
						using (MySqlTransaction trans = conn.BeginTransaction())
						{
							try
							{
								string cmdText = "DELETE FROM `BlackWords`";
								MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, cmdText);

								// One row is inserted per entry, duplicates included; for example
								// ["a", "b"] gives one DELETE, two INSERTs and a commit, and the
								// method returns true.
								foreach (var item in list)
								{
									cmdText = "INSERT INTO `BlackWords` (`BlackWord`) VALUES (@BlackWord)";
									using (MySqlCommand cmd = new MySqlCommand(cmdText, conn, trans))
									{
										cmd.Parameters.AddWithValue("@BlackWord", item);
										cmd.ExecuteNonQuery();
									}
								}
								trans.Commit();
							}
							catch
							{
								trans.Rollback();
								// Rethrowing after the rollback sends the error to the outer
								// catch, which logs it and returns false.
								throw;
							}
						}
						conn.Close();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.Error("ResetBlackWords:" + ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Returns false when no row has this ID.
		/// </summary>
		public bool Delete(int ID)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("delete from BlackWords ");
			strSql.Append(" where ID=@ID");
			MySqlParameter[] parameters = new MySqlParameter[] { new MySqlParameter("@ID", MySqlDbType.Int64) };
			parameters[0].Value = ID;

			using (MySqlWriteLock _write_lock = DbAccess.GetMySqlWriteLock_MainDB())
			{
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
		}

		#region ExtenedMethods

		/// <summary>
		/// Reads every row into a new list, which is empty when the table is; errors are logged and
		/// rethrown.
		/// </summary>
		public List<BlackWordsInfo> GetAll()
		{
			List<BlackWordsInfo> list = new List<BlackWordsInfo>();
			BlackWordsInfo model = null;
			try
			{
				string cmdText = "SELECT `ID`, `BlackWord` FROM `BlackWords`";
				using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, cmdText))
				{
					while (reader.Read())
					{
						model = new BlackWordsInfo();
						model.ID = MySqlHelperUtil.GetInt(reader, "ID");
						model.BlackWord = MySqlHelperUtil.GetString(reader, "BlackWord");
						list.Add(model);
					}
					reader.Close();
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.ToString());
				throw e;
			}
			return list;
		}
		#endregion

		public DataSet GetList(string strWhere)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ID,BlackWord ");
			strSql.Append(" FROM BlackWords ");
			// Trim is called on strWhere, so it must not be null; blank or whitespace-only text
			// means no filter, and any other text is appended verbatim as the SQL condition.
			if (strWhere.Trim() != "")
			{
				strSql.Append(" where " + strWhere);
			}
			return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
		}
	}
}
