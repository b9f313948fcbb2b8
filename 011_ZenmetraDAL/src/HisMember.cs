/*
 * Reads and writes rows of the MySQL hismember table through the MySqlHelperUtil helpers and the
 * BelrariaConnString connection string, converting them to and from HisMemberInfo. Single-row
 * writes that have no caller transaction run inside the lock from
 * DbAccess.GetMySqlWriteLock_MainDB. Overloads that take a MySqlTransaction run on that
 * transaction, and the two list updates open their own connection and commit in batches of 1000.
 * The list queries build one nested SELECT that joins members with v_HisMemberExtend, each
 * member's latest SMS time and Shop, and DataRowToModel maps a row of either the plain or the
 * joined shape. GetListByCondition builds its WHERE clause from group conditions, binding values
 * as numbered parameters and accepting only listed comparison operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Data.Common;
using log4net;
using System.Reflection;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:HisMember
    /// </summary>
    public class HisMember
    {
        /// <summary>
        /// 基础日志记录组件
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 构造函数
        /// </summary>
        public HisMember()
        { }
        #region  Method

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int MemberId)
        {
            // Counts the rows with the given MemberId and hands the count query to
            // MySqlHelperUtil.Exists, which produces the returned flag.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from hismember");
            strSql.Append(" where MemberId=@MemberId");
            // The int MemberId is bound to an Int64 parameter, so any int value fits.
            MySqlParameter[] parameters = {
					new MySqlParameter("@MemberId", MySqlDbType.Int64,4)			};
            parameters[0].Value = MemberId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(HisMemberInfo model)
        {
            // Builds a parameterised insert of every column except MemberId, which is not supplied
            // here; the id generated for the new row is read back further down.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into hismember(");
            strSql.Append("ShopId,MemberType,MemberIdent,MemberName,MemberZip,MemberAddr,MemberCity,MemberState,MemberCountry,MemberDistrict,MemberLevel,MemberScore,MemberMobile,MemberTelephone,MemberEmail,MemberDelstate,MemberRemark,MemberBirthday,RankID)");
            strSql.Append(" values (");
            strSql.Append("@ShopId,@MemberType,@MemberIdent,@MemberName,@MemberZip,@MemberAddr,@MemberCity,@MemberState,@MemberCountry,@MemberDistrict,@MemberLevel,@MemberScore,@MemberMobile,@MemberTelephone,@MemberEmail,@MemberDelstate,@MemberRemark,@MemberBirthday,@RankID)");

            // The value assignments below fill this array by position with a running index, not by
            // name. Adding a parameter here without adding its assignment at the same position
            // shifts every later value into the wrong column.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int64),
					new MySqlParameter("@MemberType", MySqlDbType.String,50),
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50),
					new MySqlParameter("@MemberName", MySqlDbType.String,50),
					new MySqlParameter("@MemberZip", MySqlDbType.String,10),
					new MySqlParameter("@MemberAddr", MySqlDbType.String,255),
					new MySqlParameter("@MemberCity", MySqlDbType.String,50),
					new MySqlParameter("@MemberState", MySqlDbType.String,50),
					new MySqlParameter("@MemberCountry", MySqlDbType.String,128),
					new MySqlParameter("@MemberDistrict", MySqlDbType.String,50),
					new MySqlParameter("@MemberLevel", MySqlDbType.Int64),
					new MySqlParameter("@MemberScore", MySqlDbType.Int64),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255),
					new MySqlParameter("@MemberTelephone", MySqlDbType.String,255),
					new MySqlParameter("@MemberEmail", MySqlDbType.String,255),
					new MySqlParameter("@MemberDelstate", MySqlDbType.Int64),
					new MySqlParameter("@MemberRemark", MySqlDbType.Text),
					new MySqlParameter("@MemberBirthday", MySqlDbType.DateTime),
					new MySqlParameter("@RankID", MySqlDbType.Int64)};
            #region
            // Any failure is logged and reported as -1 instead of being thrown, including a null
            // model, which fails at the first property read. Callers must check for a negative id.
            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.MemberType;
                parameters[i++].Value = model.MemberIdent;
                parameters[i++].Value = model.MemberName;
                parameters[i++].Value = model.MemberZip;
                parameters[i++].Value = model.MemberAddr;
                parameters[i++].Value = model.MemberCity;
                parameters[i++].Value = model.MemberState;
                parameters[i++].Value = model.MemberCountry;
                parameters[i++].Value = model.MemberDistrict;
                parameters[i++].Value = model.MemberLevel;
                parameters[i++].Value = model.MemberScore;
                parameters[i++].Value = model.MemberMobile;
                parameters[i++].Value = model.MemberTelephone;
                parameters[i++].Value = model.MemberEmail;
                parameters[i++].Value = model.MemberDelstate;
                parameters[i++].Value = model.MemberRemark;
                parameters[i++].Value = model.MemberBirthday;
                parameters[i++].Value = model.RankID;



                // Appending LAST_INSERT_ID as a second statement in the same command makes the
                // scalar the id generated by this insert. LAST_INSERT_ID is kept per connection,
                // so it has to run on the connection that did the insert.
                strSql.Append(";");
                // The insert returns no rows, so the scalar comes from this SELECT. FROM hismember
                // repeats the value once per table row, and LIMIT 1 trims it to a single row.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `hismember` limit 1;");
                // The lock is held only around the database call, and the using block releases it
                // even when the call throws.
                using (var myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // Convert.ToInt32 throws OverflowException for an id above int.MaxValue
                    // (2147483647), and the catch below turns that into -1.
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, so the stack trace of the failure is not recorded
                // here.
                Logger.Error(ex.Message);
                return -1;
            }
            #endregion
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(HisMemberInfo model, MySqlTransaction trans)
        {
            // Runs the same insert as Add(model) on the caller's transaction. The new row and its
            // id are seen only inside that transaction until the caller commits.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into hismember(");
            strSql.Append("ShopId,MemberType,MemberIdent,MemberName,MemberZip,MemberAddr,MemberCity,MemberState,MemberCountry,MemberDistrict,MemberLevel,MemberScore,MemberMobile,MemberTelephone,MemberEmail,MemberDelstate,MemberRemark,MemberBirthday,RankID)");
            strSql.Append(" values (");
            strSql.Append("@ShopId,@MemberType,@MemberIdent,@MemberName,@MemberZip,@MemberAddr,@MemberCity,@MemberState,@MemberCountry,@MemberDistrict,@MemberLevel,@MemberScore,@MemberMobile,@MemberTelephone,@MemberEmail,@MemberDelstate,@MemberRemark,@MemberBirthday,@RankID)");

            // Same positional layout as the other Add; the assignments below depend on this order.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int64),
					new MySqlParameter("@MemberType", MySqlDbType.String,50),
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50),
					new MySqlParameter("@MemberName", MySqlDbType.String,50),
					new MySqlParameter("@MemberZip", MySqlDbType.String,10),
					new MySqlParameter("@MemberAddr", MySqlDbType.String,255),
					new MySqlParameter("@MemberCity", MySqlDbType.String,50),
					new MySqlParameter("@MemberState", MySqlDbType.String,50),
					new MySqlParameter("@MemberCountry", MySqlDbType.String,128),
					new MySqlParameter("@MemberDistrict", MySqlDbType.String,50),
					new MySqlParameter("@MemberLevel", MySqlDbType.Int64),
					new MySqlParameter("@MemberScore", MySqlDbType.Int64),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255),
					new MySqlParameter("@MemberTelephone", MySqlDbType.String,255),
					new MySqlParameter("@MemberEmail", MySqlDbType.String,255),
					new MySqlParameter("@MemberDelstate", MySqlDbType.Int64),
					new MySqlParameter("@MemberRemark", MySqlDbType.Text),
					new MySqlParameter("@MemberBirthday", MySqlDbType.DateTime),
					new MySqlParameter("@RankID", MySqlDbType.Int64)};
            #region
            // Unlike Add(model), failures here are logged with a prefix and then rethrown, so the
            // caller that owns the transaction can roll it back.
            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.MemberType;
                parameters[i++].Value = model.MemberIdent;
                parameters[i++].Value = model.MemberName;
                parameters[i++].Value = model.MemberZip;
                parameters[i++].Value = model.MemberAddr;
                parameters[i++].Value = model.MemberCity;
                parameters[i++].Value = model.MemberState;
                parameters[i++].Value = model.MemberCountry;
                parameters[i++].Value = model.MemberDistrict;
                parameters[i++].Value = model.MemberLevel;
                parameters[i++].Value = model.MemberScore;
                parameters[i++].Value = model.MemberMobile;
                parameters[i++].Value = model.MemberTelephone;
                parameters[i++].Value = model.MemberEmail;
                parameters[i++].Value = model.MemberDelstate;
                parameters[i++].Value = model.MemberRemark;
                parameters[i++].Value = model.MemberBirthday;
                parameters[i++].Value = model.RankID;


                // The id query runs in the same command on the transaction's connection, so
                // LAST_INSERT_ID refers to this insert.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM `hismember` limit 1;");
                // The main-database write lock is taken here even though the command runs on the
                // caller's already open transaction.
                using (var myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);
                    // Same int conversion as Add(model), but an overflow here passes through the
                    // catch below and is rethrown instead of becoming -1.
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Hismember(Add):" + ex.Message);
                throw ex;
            }
            #endregion
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(HisMemberInfo model)
        {
            // Overwrites every column of the row matched by MemberId with the model's values. Any
            // field the caller did not fill is written with whatever default the model holds.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update hismember set ");
            strSql.Append("ShopId=@ShopId,");
            strSql.Append("MemberType=@MemberType,");
            strSql.Append("MemberIdent=@MemberIdent,");
            strSql.Append("MemberName=@MemberName,");
            strSql.Append("MemberZip=@MemberZip,");
            strSql.Append("MemberAddr=@MemberAddr,");
            strSql.Append("MemberCity=@MemberCity,");
            strSql.Append("MemberState=@MemberState,");
            strSql.Append("MemberCountry=@MemberCountry,");
            strSql.Append("MemberDistrict=@MemberDistrict,");
            strSql.Append("MemberLevel=@MemberLevel,");
            strSql.Append("MemberScore=@MemberScore,");
            strSql.Append("MemberMobile=@MemberMobile,");
            strSql.Append("MemberTelephone=@MemberTelephone,");
            strSql.Append("MemberEmail=@MemberEmail,");
            strSql.Append("MemberDelstate=@MemberDelstate,");
            strSql.Append("MemberRemark=@MemberRemark,");
            strSql.Append("MemberBirthday=@MemberBirthday,");
            strSql.Append("RankID=@RankID");
            strSql.Append(" where MemberId=@MemberId");
            // MemberId comes last because it belongs to the WHERE clause; the positional
            // assignments below must keep it at index 19.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberType", MySqlDbType.String,50),
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50),
					new MySqlParameter("@MemberName", MySqlDbType.String,50),
					new MySqlParameter("@MemberZip", MySqlDbType.String,10),
					new MySqlParameter("@MemberAddr", MySqlDbType.String,255),
					new MySqlParameter("@MemberCity", MySqlDbType.String,50),
					new MySqlParameter("@MemberState", MySqlDbType.String,50),
					new MySqlParameter("@MemberCountry", MySqlDbType.String,128),
					new MySqlParameter("@MemberDistrict", MySqlDbType.String,50),
					new MySqlParameter("@MemberLevel", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberScore", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255),
					new MySqlParameter("@MemberTelephone", MySqlDbType.String,255),
					new MySqlParameter("@MemberEmail", MySqlDbType.String,255),
					new MySqlParameter("@MemberDelstate", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberRemark", MySqlDbType.Text),
					new MySqlParameter("@MemberBirthday", MySqlDbType.DateTime),
					new MySqlParameter("@RankID", MySqlDbType.Int64),
					new MySqlParameter("@MemberId", MySqlDbType.Int64,20)};
            #region
            // A MemberId that matches no row updates nothing and is not treated as an error; only
            // exceptions are logged and rethrown.
            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.MemberType;
                parameters[i++].Value = model.MemberIdent;
                parameters[i++].Value = model.MemberName;
                parameters[i++].Value = model.MemberZip;
                parameters[i++].Value = model.MemberAddr;
                parameters[i++].Value = model.MemberCity;
                parameters[i++].Value = model.MemberState;
                parameters[i++].Value = model.MemberCountry;
                parameters[i++].Value = model.MemberDistrict;
                parameters[i++].Value = model.MemberLevel;
                parameters[i++].Value = model.MemberScore;
                parameters[i++].Value = model.MemberMobile;
                parameters[i++].Value = model.MemberTelephone;
                parameters[i++].Value = model.MemberEmail;
                parameters[i++].Value = model.MemberDelstate;
                parameters[i++].Value = model.MemberRemark;
                parameters[i++].Value = model.MemberBirthday;
                parameters[i++].Value = model.RankID;
                parameters[i++].Value = model.MemberId;
                // The update goes through the connection-string overload of the helper, inside the
                // write lock, so it is not part of any caller transaction.
                using (var myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
            #endregion
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(HisMemberInfo model, MySqlTransaction trans)
        {
            // Same full-row overwrite as Update(model), run on the caller's transaction. Unlike
            // the other single-row writes it does not take the main-database write lock.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update hismember set ");
            strSql.Append("ShopId=@ShopId,");
            strSql.Append("MemberType=@MemberType,");
            strSql.Append("MemberIdent=@MemberIdent,");
            strSql.Append("MemberName=@MemberName,");
            strSql.Append("MemberZip=@MemberZip,");
            strSql.Append("MemberAddr=@MemberAddr,");
            strSql.Append("MemberCity=@MemberCity,");
            strSql.Append("MemberState=@MemberState,");
            strSql.Append("MemberCountry=@MemberCountry,");
            strSql.Append("MemberDistrict=@MemberDistrict,");
            strSql.Append("MemberLevel=@MemberLevel,");
            strSql.Append("MemberScore=@MemberScore,");
            strSql.Append("MemberMobile=@MemberMobile,");
            strSql.Append("MemberTelephone=@MemberTelephone,");
            strSql.Append("MemberEmail=@MemberEmail,");
            strSql.Append("MemberDelstate=@MemberDelstate,");
            strSql.Append("MemberRemark=@MemberRemark,");
            strSql.Append("MemberBirthday=@MemberBirthday,");
            strSql.Append("RankID=@RankID");
            strSql.Append(" where MemberId=@MemberId;");
            // Same positional layout as Update(model), with MemberId last at index 19 for the
            // WHERE clause.
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberType", MySqlDbType.String,50),
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50),
					new MySqlParameter("@MemberName", MySqlDbType.String,50),
					new MySqlParameter("@MemberZip", MySqlDbType.String,10),
					new MySqlParameter("@MemberAddr", MySqlDbType.String,255),
					new MySqlParameter("@MemberCity", MySqlDbType.String,50),
					new MySqlParameter("@MemberState", MySqlDbType.String,50),
					new MySqlParameter("@MemberCountry", MySqlDbType.String,128),
					new MySqlParameter("@MemberDistrict", MySqlDbType.String,50),
					new MySqlParameter("@MemberLevel", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberScore", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberMobile", MySqlDbType.String,255),
					new MySqlParameter("@MemberTelephone", MySqlDbType.String,255),
					new MySqlParameter("@MemberEmail", MySqlDbType.String,255),
					new MySqlParameter("@MemberDelstate", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberRemark", MySqlDbType.Text),
					new MySqlParameter("@MemberBirthday", MySqlDbType.DateTime),
					new MySqlParameter("@RankID", MySqlDbType.Int64),
					new MySqlParameter("@MemberId", MySqlDbType.Int64,20)};
            #region
            try
            {
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.MemberType;
                parameters[i++].Value = model.MemberIdent;
                parameters[i++].Value = model.MemberName;
                parameters[i++].Value = model.MemberZip;
                parameters[i++].Value = model.MemberAddr;
                parameters[i++].Value = model.MemberCity;
                parameters[i++].Value = model.MemberState;
                parameters[i++].Value = model.MemberCountry;
                parameters[i++].Value = model.MemberDistrict;
                parameters[i++].Value = model.MemberLevel;
                parameters[i++].Value = model.MemberScore;
                parameters[i++].Value = model.MemberMobile;
                parameters[i++].Value = model.MemberTelephone;
                parameters[i++].Value = model.MemberEmail;
                parameters[i++].Value = model.MemberDelstate;
                parameters[i++].Value = model.MemberRemark;
                parameters[i++].Value = model.MemberBirthday;
                parameters[i++].Value = model.RankID;
                parameters[i++].Value = model.MemberId;
                // Exceptions are logged and rethrown without a rollback; rolling back is left to
                // the caller that owns the transaction.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw ex;
            }
            #endregion

        }

        /// <summary>
        /// 更新多条数据
        /// </summary>
        public void Update(List<HisMemberInfo> list)
        {
            // Writes only MemberRemark for each item, keyed by MemberId, and ignores the items'
            // other fields; an empty list does nothing. row counts the statements in the current
            // batch and goes back to 0 after each commit.
            int row = 0;
            if (list.Count > 0)
            {
                MySqlTransaction trans = null;
                StringBuilder strSql = new StringBuilder();
                try
                {
                    // A dedicated connection is opened because every statement has to share it for
                    // the transaction to cover them.
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        // With ReadCommitted, each batch's changes become visible to other
                        // sessions as soon as that batch commits, not at the end of the list.
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        for (int i = 0; i < list.Count; i++)
                        {
                            row++;
                            // The builder is cleared and the same SQL is rebuilt for each item,
                            // with new parameter objects for each statement.
                            strSql.Remove(0, strSql.Length);
                            strSql.Append("update HisMember set ");
                            strSql.Append("MemberRemark=@MemberRemark ");
                            strSql.Append(" where memberid=@MemberId ");
                            MySqlParameter[] parameters = {
					new MySqlParameter("@MemberRemark", MySqlDbType.Text),
					new MySqlParameter("@MemberId", MySqlDbType.Int64)};
                            // A null remark is stored as an empty string, not as NULL.
                            parameters[0].Value = list[i].MemberRemark ?? string.Empty;
                            parameters[1].Value = list[i].MemberId;
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
                            // At a batch boundary, after every 1000th statement, the batch is
                            // committed, the connection is closed and reopened, and a new
                            // transaction begins. With 2500 items, commits happen after items 1000
                            // and 2000, and the block below commits the last 500 at the final
                            // index.
                            if (row % 1000 == 0)
                            {
                                // Checks that the transaction's connection is open before calling
                                // Commit.
                                if (trans.Connection.State != ConnectionState.Open)
                                    trans.Connection.Open();

                                trans.Commit();

                                conn.Close();
                                conn.Open();

                                trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                                // Resetting row stops the final-commit test below from firing for
                                // a batch that was just committed. With exactly 2000 items, the
                                // second commit happens here at the last index, row becomes 0, and
                                // the final block is skipped.
                                row = 0;
                            }
                            // Commits the trailing partial batch once the last item has been
                            // written, then closes the connection.
                            if (row > 0 && i == list.Count - 1)
                            {
                                if (trans.Connection.State != ConnectionState.Open)
                                    trans.Connection.Open();
                                trans.Commit();
                                if (trans != null)
                                    if (trans.Connection != null && trans.Connection.State != ConnectionState.Closed)
                                        trans.Connection.Close();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // On failure only the batch in progress is rolled back. Batches committed
                    // earlier in the loop stay in the database, and the exception is rethrown.
                    if (trans.Connection != null)
                        trans.Rollback();
                    throw ex;
                }
                finally
                {
                    // Closes the connection if it is still open and disposes the transaction
                    // object on every path.
                    if (trans != null)
                        if (trans.Connection != null && trans.Connection.State != ConnectionState.Closed)
                            trans.Connection.Close();
                    trans.Dispose();
                }
            }
        }
        /// <summary>
        /// 更新hisMemberDel数据
        /// </summary>
        public void UpdateMemberDelstate(List<HisMemberInfo> list)
        {
            // Sets MemberDelstate on every row that matches each item's MemberIdent and
            // MemberType. ShopId is not part of the condition, so one item can change rows in
            // several shops. Batching and commits work as in the list Update.
            int row = 0;
            if (list.Count > 0)
            {
                MySqlTransaction trans = null;
                StringBuilder strSql = new StringBuilder();
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                        for (int i = 0; i < list.Count; i++)
                        {
                            row++;
                            strSql.Remove(0, strSql.Length);
                            strSql.Append("update HisMember set ");
                            // MemberDelstate is placed into the SQL text through string.Format, so
                            // each item's statement text can differ; the match values go through
                            // parameters.
                            strSql.Append(string.Format("MemberDelstate={0} ", list[i].MemberDelstate));
                            strSql.Append(" where MemberIdent=@MemberIdent and MemberType=@MemberType ");
                            MySqlParameter[] parameters = {
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50),
					new MySqlParameter("@MemberType", MySqlDbType.String,50)};
                            // Null identifiers are matched as empty strings, so in SQL they match
                            // only rows whose column is '' and never rows where it is NULL.
                            parameters[0].Value = list[i].MemberIdent ?? string.Empty;
                            parameters[1].Value = list[i].MemberType ?? string.Empty;
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
                            // Same 1000-row batch boundary as the list Update: commit, reopen the
                            // connection and begin a new transaction.
                            if (row % 1000 == 0)
                            {
                                if (trans.Connection.State != ConnectionState.Open)
                                    trans.Connection.Open();

                                trans.Commit();

                                conn.Close();
                                conn.Open();

                                trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                                row = 0;
                            }
                            // Commits what is left of the last batch after the final item. This is
                            // skipped when the list length is an exact multiple of 1000, because
                            // the boundary above has already committed it.
                            if (row > 0 && i == list.Count - 1)
                            {
                                if (trans.Connection.State != ConnectionState.Open)
                                    trans.Connection.Open();
                                trans.Commit();
                                if (trans != null)
                                    if (trans.Connection != null && trans.Connection.State != ConnectionState.Closed)
                                        trans.Connection.Close();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Rolls back only the uncommitted batch; batches committed earlier remain, and
                    // the exception propagates to the caller.
                    if (trans.Connection != null)
                        trans.Rollback();
                    throw ex;
                }
                finally
                {
                    // Closes the connection if it is still open and disposes the last transaction
                    // object on every path.
                    if (trans != null)
                        if (trans.Connection != null && trans.Connection.State != ConnectionState.Closed)
                            trans.Connection.Close();
                    trans.Dispose();
                }
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int MemberId)
        {

            // Deletes by MemberId inside the write lock. There is no try/catch, so database errors
            // reach the caller, and an id with no row deletes nothing.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from hismember ");
            strSql.Append(" where MemberId=@MemberId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@MemberId", MySqlDbType.Int64,4)			};
            parameters[0].Value = MemberId;
            using (var myWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
        }

        /// <summary>
        /// Finds one member by shop, type and identifier on the caller's transaction, so rows
        /// inserted earlier in that transaction are found. Returns null when nothing matches or
        /// when the query fails, because the error is logged and not rethrown.
        /// </summary>
        public HisMemberInfo GetBy(int shopId, string memberType, string memberIdent, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select MemberId,ShopId,MemberType,MemberIdent,MemberName,MemberZip,MemberAddr,MemberCity,MemberState,MemberCountry,MemberDistrict,MemberLevel,MemberScore,MemberMobile,MemberTelephone,MemberEmail,MemberDelstate,MemberRemark,MemberBirthday,RankID from hismember ");
            strSql.Append(" where ShopId=@ShopId and MemberType=@MemberType and MemberIdent=@MemberIdent;");
            HisMemberInfo model = null;
            MySqlParameter[] parameters = {
					new MySqlParameter("@ShopId", MySqlDbType.Int64,20),
					new MySqlParameter("@MemberType", MySqlDbType.String,50),
					new MySqlParameter("@MemberIdent", MySqlDbType.String,50)				 			};
            parameters[0].Value = shopId;
            parameters[1].Value = memberType;
            parameters[2].Value = memberIdent;
            try
            {
                // Only the first row is read; if several rows share the same shop, type and
                // identifier, the rest are ignored.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(trans, CommandType.Text, strSql.ToString(), parameters))
                {
                    if (dr.Read())
                    {
                        model = new HisMemberInfo();
                        model.MemberId = MySqlHelperUtil.GetInt(dr, "MemberId");
                        model.ShopId = MySqlHelperUtil.GetInt(dr, "ShopId");
                        model.MemberType = MySqlHelperUtil.GetString(dr, "MemberType");
                        model.MemberIdent = MySqlHelperUtil.GetString(dr, "MemberIdent");
                        model.MemberName = MySqlHelperUtil.GetString(dr, "MemberName");
                        model.MemberZip = MySqlHelperUtil.GetString(dr, "MemberZip");
                        model.MemberAddr = MySqlHelperUtil.GetString(dr, "MemberAddr");
                        model.MemberCity = MySqlHelperUtil.GetString(dr, "MemberCity");
                        model.MemberState = MySqlHelperUtil.GetString(dr, "MemberState");
                        model.MemberCountry = MySqlHelperUtil.GetString(dr, "MemberCountry");
                        model.MemberDistrict = MySqlHelperUtil.GetString(dr, "MemberDistrict");
                        model.MemberLevel = MySqlHelperUtil.GetInt(dr, "MemberLevel");
                        model.MemberScore = MySqlHelperUtil.GetInt(dr, "MemberScore");
                        model.MemberMobile = MySqlHelperUtil.GetString(dr, "MemberMobile");
                        model.MemberTelephone = MySqlHelperUtil.GetString(dr, "MemberTelephone");
                        model.MemberEmail = MySqlHelperUtil.GetString(dr, "MemberEmail");
                        model.MemberDelstate = MySqlHelperUtil.GetInt(dr, "MemberDelstate");
                        model.MemberRemark = MySqlHelperUtil.GetString(dr, "MemberRemark");
                        // A NULL birthday becomes DateTime.MinValue through the helper's default
                        // argument.
                        model.MemberBirthday = MySqlHelperUtil.GetDateTime(dr, "MemberBirthday", DateTime.MinValue);
                        model.RankID = MySqlHelperUtil.GetInt(dr, "RankID");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetBy", ex);
            }
            return model;
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public HisMemberInfo GetModel(int MemberId)
        {

            // Reads one member by MemberId and maps it with isGetAll set to true. This SELECT
            // returns only hismember columns and lacks the extension columns that the false branch
            // reads. Returns null when no row matches, and database errors are not caught here.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select MemberId,ShopId,MemberType,MemberIdent,MemberName,MemberZip,MemberAddr,MemberCity,MemberState,MemberCountry,MemberDistrict,MemberLevel,MemberScore,MemberMobile,MemberTelephone,MemberEmail,MemberDelstate,MemberRemark,MemberBirthday,RankID from hismember ");
            strSql.Append(" where MemberId=@MemberId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@MemberId", MySqlDbType.Int64)			};
            parameters[0].Value = MemberId;

            HisMemberInfo model = new HisMemberInfo();
            // The connection-string overload runs outside any caller transaction, so it does not
            // see that transaction's uncommitted rows.
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0], true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAll()
        {
            // Returns every hismember row as a raw DataSet with no filter. On error it logs the
            // exception and returns an empty DataSet that has no tables, so callers that read
            // Tables[0] must check the table count first.
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("select MemberId,ShopId,MemberType,MemberIdent,MemberName,MemberZip,MemberAddr,MemberCity,MemberState,MemberCountry,MemberDistrict,MemberLevel,MemberScore,MemberMobile,MemberTelephone,MemberEmail,MemberDelstate,MemberRemark,MemberBirthday,RankID from hismember ");

                HisMemberInfo model = new HisMemberInfo();
                return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return new DataSet();
            }
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public HisMemberInfo DataRowToModel(DataRow row, bool isGetAll)
        {
            // Builds a model from a DataRow of either shape; a null row gives a model with all
            // defaults. Database NULLs arrive as DBNull, whose ToString() is empty, so numeric and
            // date columns test for "" before parsing. The != null tests are always true for
            // DBNull, so NULL string columns become "" rather than null.
            HisMemberInfo model = new HisMemberInfo();
            if (row != null)
            {
                if (row["MemberId"] != null && row["MemberId"].ToString() != "")
                {
                    // int.Parse throws FormatException or OverflowException for text that is not
                    // an int in range, and nothing in this method catches it.
                    model.MemberId = int.Parse(row["MemberId"].ToString());
                }
                if (row["ShopId"] != null && row["ShopId"].ToString() != "")
                {
                    model.ShopId = int.Parse(row["ShopId"].ToString());
                }
                if (row["MemberType"] != null)
                {
                    model.MemberType = row["MemberType"].ToString();
                }
                if (row["MemberIdent"] != null)
                {
                    model.MemberIdent = row["MemberIdent"].ToString();
                }
                if (row["MemberName"] != null)
                {
                    model.MemberName = row["MemberName"].ToString();
                }
                if (row["MemberZip"] != null)
                {
                    model.MemberZip = row["MemberZip"].ToString();
                }
                if (row["MemberAddr"] != null)
                {
                    model.MemberAddr = row["MemberAddr"].ToString();
                }
                if (row["MemberCity"] != null)
                {
                    model.MemberCity = row["MemberCity"].ToString();
                }
                if (row["MemberState"] != null)
                {
                    model.MemberState = row["MemberState"].ToString();
                }
                if (row["MemberCountry"] != null)
                {
                    model.MemberCountry = row["MemberCountry"].ToString();
                }
                if (row["MemberDistrict"] != null)
                {
                    model.MemberDistrict = row["MemberDistrict"].ToString();
                }
                if (row["MemberLevel"] != null && row["MemberLevel"].ToString() != "")
                {
                    model.MemberLevel = int.Parse(row["MemberLevel"].ToString());
                }
                if (row["MemberScore"] != null && row["MemberScore"].ToString() != "")
                {
                    model.MemberScore = int.Parse(row["MemberScore"].ToString());
                }
                if (row["MemberMobile"] != null)
                {
                    model.MemberMobile = row["MemberMobile"].ToString();
                }
                if (row["MemberTelephone"] != null)
                {
                    model.MemberTelephone = row["MemberTelephone"].ToString();
                }
                if (row["MemberEmail"] != null)
                {
                    model.MemberEmail = row["MemberEmail"].ToString();
                }
                if (row["MemberDelstate"] != null && row["MemberDelstate"].ToString() != "")
                {
                    model.MemberDelstate = int.Parse(row["MemberDelstate"].ToString());
                }
                if (row["MemberRemark"] != null)
                {
                    model.MemberRemark = row["MemberRemark"].ToString();
                }
                if (row["MemberBirthday"] != null && row["MemberBirthday"].ToString() != "")
                {
                    // DateTime.Parse reads the culture-formatted text of the column value, so the
                    // current culture must be able to parse what ToString produced.
                    model.MemberBirthday = DateTime.Parse(row["MemberBirthday"].ToString());
                }
                if (row["RankID"] != null && row["RankID"].ToString() != "")
                {
                    model.RankID = int.Parse(row["RankID"].ToString());
                }
                // When isGetAll is false, the row must contain every one of these extension
                // columns; the DataRow indexer throws ArgumentException for a column the table
                // lacks. Pass false only for rows from GetList or GetListByCondition, whose
                // queries supply them.
                if (!isGetAll)//如果往模型上赋值扩展属性
                {
                    if (row["ShopIdent"] != null)
                        model.ShopIdent = row["ShopIdent"].ToString();
                    if (row["MemberIntegral"] != null && row["MemberIntegral"].ToString() != "")
                        model.MemberIntegral = Convert.ToDouble(row["MemberIntegral"].ToString());
                    if (row["MemberExp"] != null && row["MemberExp"].ToString() != "")
                        model.MemberExp = Convert.ToDouble(row["MemberExp"].ToString());
                    if (row["MemberOrderNum"] != null && row["MemberOrderNum"].ToString() != "")
                        model.MemberOrderNum = Convert.ToInt32(row["MemberOrderNum"].ToString());
                    if (row["MemberGoodsNum"] != null && row["MemberGoodsNum"].ToString() != "")
                        model.MemberGoodsNum = Convert.ToInt32(row["MemberGoodsNum"].ToString());
                    if (row["MemberBuyFrequencyOneWeek"] != null && row["MemberBuyFrequencyOneWeek"].ToString() != "")
                        model.MemberBuyFrequencyOneWeek = Convert.ToInt32(row["MemberBuyFrequencyOneWeek"].ToString());
                    if (row["MemberBuyFrequencyOneMonth"] != null && row["MemberBuyFrequencyOneMonth"].ToString() != "")
                        model.MemberBuyFrequencyOneMonth = Convert.ToInt32(row["MemberBuyFrequencyOneMonth"].ToString());
                    if (row["MemberBuyFrequencyThreeMonth"] != null && row["MemberBuyFrequencyThreeMonth"].ToString() != "")
                        model.MemberBuyFrequencyThreeMonth = Convert.ToInt32(row["MemberBuyFrequencyThreeMonth"].ToString());
                    if (row["MemberLastBuyTime"] != null && row["MemberLastBuyTime"].ToString() != "")
                        model.MemberLastBuyTime = DateTime.Parse(row["MemberLastBuyTime"].ToString());
                    if (row["MemberMessageOneWeek"] != null && row["MemberMessageOneWeek"].ToString() != "")
                        model.MemberMessageOneWeek = Convert.ToInt32(row["MemberMessageOneWeek"].ToString());
                    if (row["MemberMessageOneMonth"] != null && row["MemberMessageOneMonth"].ToString() != "")
                        model.MemberMessageOneMonth = Convert.ToInt32(row["MemberMessageOneMonth"].ToString());
                    if (row["MemberMessageThreeMonth"] != null && row["MemberMessageThreeMonth"].ToString() != "")
                        model.MemberMessageThreeMonth = Convert.ToInt32(row["MemberMessageThreeMonth"].ToString());
                    if (row["MemberFirstBuyTime"] != null && row["MemberFirstBuyTime"].ToString() != "")
                        model.MemberFirstBuyTime = DateTime.Parse(row["MemberFirstBuyTime"].ToString());
                    if (row["MemberLastSMSSendTime"] != null && row["MemberLastSMSSendTime"].ToString() != "")
                        model.MemberLastSMSSendTime = DateTime.Parse(row["MemberLastSMSSendTime"].ToString());
                }
            }
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns members joined with their extension view, their latest SMS send time and
            // their shop's ShopIdent, optionally filtered by strWhere. An error is logged and
            // gives an empty DataSet with no tables.
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The inner SELECT exposes member columns from A, extension figures from B and
                // MemberLastSMSSendTime from the SMS aggregate. The outer SELECT adds ShopIdent
                // from Shop and takes D.* for everything else.
                strSql.Append("select C.ShopIdent,D.* from (");
                strSql.Append("select A.MemberId,A.ShopId,A.MemberRemark,A.MemberType,A.MemberIdent,A.MemberName,A.MemberZip,A.MemberAddr,A.MemberCity,A.MemberState,A.MemberCountry,A.MemberDistrict,A.MemberLevel,A.MemberScore,A.MemberMobile,A.MemberTelephone,A.MemberEmail,A.MemberDelstate,A.MemberBirthday,A.RankId,"
                    + "B.MemberIntegral,B.MemberExp,B.MemberOrderNum,B.MemberGoodsNum,B.MemberBuyFrequencyOneWeek,"
                    + "B.MemberBuyFrequencyOneMonth,B.MemberBuyFrequencyThreeMonth,B.MemberLastBuyTime,"
                    + "B.MemberMessageOneWeek,B.MemberMessageOneMonth,B.MemberMessageThreeMonth,B.MemberFirstBuyTime,C.MemberLastSMSSendTime ");
                strSql.Append("from `HisMember` A left join `v_HisMemberExtend` B on A.MemberId = B.MemberId ");
                // Inside the inner SELECT this subquery has the alias C, so within strWhere C
                // means this SMS aggregate. Shop only gets the alias C in the outer join below.
                strSql.Append("left join (SELECT C.memberid, MAX(D.smssendtime) AS MemberLastSMSSendTime FROM HisMemberSMS C LEFT JOIN SMS D ON D.smsid = C.smsid GROUP BY C.memberid) C ON A.memberid = C.memberid");
                if (!string.IsNullOrEmpty(strWhere))
                {
                    // strWhere is appended as-is inside the inner SELECT, so it must be written
                    // against the aliases A (HisMember), B (v_HisMemberExtend) and C (the SMS
                    // aggregate).
                    strSql.Append(" where " + strWhere);
                }
                // The inner join with Shop drops any member whose ShopId has no matching Shop row.
                strSql.Append(") as D inner join `Shop` C on D.shopid = C.shopid");

                // Prepending after the body is built wraps the whole query as the derived table M,
                // which is then left-joined to N for a second latest-send time.
                strSql.Insert(0, "select M.*,N.LastSendTime From (");
                strSql.Append(") M Left Join (SELECT MAX(J.`SmsSendTime`) AS `LastSendTime`,K.`MemberId` FROM `SMS` J INNER JOIN `HisMemberSMS` K ON J.`SmsID` = K.`SmsID` ");
                // N counts only SMS links with a non-empty mobile number, so LastSendTime can
                // differ from MemberLastSMSSendTime, which uses every link. A member with no such
                // link gets NULL, and DataRowToModel does not read LastSendTime.
                strSql.Append("WHERE K.`MemberMobile` IS NOT NULL AND K.`MemberMobile` <> '' GROUP BY K.`MemberId` ) N ON M.`MemberId` = N.`MemberId`");

                return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return new DataSet();
            }
        }

        /// <summary>
        /// 根据分组条件查询会员
        /// </summary>
        public DataSet GetListByCondition(List<GroupConditionInfo> gcmodellist, int shopid)
        {
            // Builds the same nested query as GetList, but the WHERE clause comes from the group
            // conditions. Each condition adds an AND term to the inner SELECT, so a member must
            // meet all of them.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select C.ShopIdent,D.* from (");
            strSql.Append("select A.MemberId,A.ShopId,A.MemberRemark,A.MemberType,A.MemberIdent,A.MemberName,A.MemberZip,A.MemberAddr,A.MemberCity,A.MemberState,A.MemberCountry,A.MemberDistrict,A.MemberLevel,A.MemberScore,A.MemberMobile,A.MemberTelephone,A.MemberEmail,A.MemberDelstate,A.MemberBirthday,A.RankId,"
                + "B.MemberIntegral,B.MemberExp,B.MemberOrderNum,B.MemberGoodsNum,B.MemberBuyFrequencyOneWeek,"
                + "B.MemberBuyFrequencyOneMonth,B.MemberBuyFrequencyThreeMonth,B.MemberLastBuyTime,"
                + "B.MemberMessageOneWeek,B.MemberMessageOneMonth,B.MemberMessageThreeMonth,B.MemberFirstBuyTime,C.MemberLastSMSSendTime");
            strSql.Append(" from `HisMember` A left join `v_HisMemberExtend` B on A.MemberId = B.MemberId ");
            strSql.Append("left join (SELECT C.memberid, MAX(D.smssendtime) AS MemberLastSMSSendTime FROM HisMemberSMS C LEFT JOIN SMS D ON D.smsid = C.smsid GROUP BY C.memberid) C ON A.memberid = C.memberid");
            strSql.Append(" where 1 = 1 ");
            // A shopid of -1 means all shops; any other value restricts A.ShopId. Both branches
            // exclude MemberDelstate 1, and because NULL <> 1 is not true in SQL, rows with a NULL
            // MemberDelstate are excluded too.
            if (!shopid.Equals(-1))
            {
                strSql.Append(" and A.ShopId = " + shopid + " and (A.`MemberDelstate`<>1)");
            }
            else
            {
                strSql.Append(" and (A.`MemberDelstate` <> 1)");
            }

            string[] strList = null;//值数组
            // Collects the values bound by AddConditionParameter. Their names are numbered by
            // position in this list, so the list must only grow while the SQL is built.
            List<MySqlParameter> parameters = new List<MySqlParameter>();
            if (gcmodellist != null && gcmodellist.Count > 0)
            {
                foreach (GroupConditionInfo gcmodel in gcmodellist)
                {
                    // Province condition: Val holds alternatives separated by '|', joined by OR.
                    // For each value p, if the member's MemberState is NULL or empty, the address
                    // must contain p; otherwise p must contain the state or the state must contain
                    // p. For "A|B" the result is and ( IF(...) or IF(...) ).
                    if (gcmodel.Filed.Equals("MemberState"))//如果为省
                    {
                        strSql.Append(" and (");
                        strList = gcmodel.Val.Split('|');
                        for (int i = 0; i < strList.Length; i++)
                        {
                            string pName = AddConditionParameter(parameters, strList[i]);
                            strSql.Append(" IF(ISNULL(A.`MemberState`) or A.`MemberState` = '', A.`MemberAddr` like CONCAT('%', " + pName + ", '%')");
                            strSql.Append("," + pName + " like CONCAT('%', A.`MemberState`, '%') or  A.`MemberState` like CONCAT('%', " + pName + ", '%')");
                            // Every item except the last closes its IF and adds OR; the last item
                            // closes both its IF and the group opened above.
                            if (i != strList.Length - 1)
                                strSql.Append(") or ");
                            else
                                strSql.Append("))");
                        }
                    }
                    else if (gcmodel.Filed.Equals("MemberBuyFrequencyOneWeek") ||
                        gcmodel.Filed.Equals("MemberBuyFrequencyOneMonth") ||
                        gcmodel.Filed.Equals("MemberBuyFrequencyThreeMonth") ||
                        gcmodel.Filed.Equals("MemberMessageOneWeek") ||
                        gcmodel.Filed.Equals("MemberMessageOneMonth") ||
                        gcmodel.Filed.Equals("MemberMessageThreeMonth"))
                    {
                        // For the frequency and message counts, Val is split on '|', and only part
                        // 1 (the operator) and part 2 (the value) are used; part 0 is ignored. For
                        // x|>=|3 the term is B.`field` >= @gcvN with 3 bound. Fewer than three
                        // parts throws IndexOutOfRangeException before the query runs.
                        strList = gcmodel.Val.Split('|');
                        strSql.Append(" and B.`" + gcmodel.Filed + "` " + ComparisonOperator(strList[1]) + " " + AddConditionParameter(parameters, strList[2]));
                    }
                    else if (gcmodel.Filed.Equals("MemberLastBuyTime"))
                    {
                        // Last-buy-time condition: when part 0 holds a comparison operator, part 1
                        // is the operand. Otherwise parts 0 and 1 are the lower and upper bounds
                        // of a BETWEEN.
                        strList = gcmodel.Val.Split('|');
                        string _temp = strList[1];
                        // Since ">=" contains ">" and "<=" contains "<", this test is true
                        // whenever part 0 contains any of '>', '=' or '<'. ComparisonOperator then
                        // still requires the trimmed text to match a listed operator exactly.
                        if (strList[0].Contains(">") || strList[0].Contains(">=") || strList[0].Contains("=") || strList[0].Contains("<") || strList[0].Contains("<="))
                        {
                            int monthorycount = 0;
                            // An operand containing M, which is checked before Y, becomes a
                            // relative date whose count is the single character at index 2. An
                            // operand whose third character is 3 gives DATE_SUB(CURDATE(),INTERVAL
                            // 3 MONTH). Only one digit is read, and an operand shorter than three
                            // characters throws.
                            if (_temp.Contains("M"))
                            {
                                monthorycount = Convert.ToInt32(_temp.Substring(2, 1));
                                _temp = "DATE_SUB(CURDATE(),INTERVAL " + monthorycount + " MONTH)";
                            }
                            else if (_temp.Contains("Y"))
                            {
                                monthorycount = Convert.ToInt32(_temp.Substring(2, 1));
                                _temp = "DATE_SUB(CURDATE(),INTERVAL " + monthorycount + " YEAR)";
                            }
                            else
                            {
                                // Any other operand is bound as a parameter. The leading space
                                // separates it from the operator; the relative-date branches need
                                // no space because DATE_SUB follows the operator directly.
                                _temp = " " + AddConditionParameter(parameters, _temp);
                            }

                            strSql.Append(" and B.`" + gcmodel.Filed + "` " + ComparisonOperator(strList[0]) + _temp);
                        }
                        else
                        {
                            // In MySQL, BETWEEN includes both ends, with part 0 as the lower bound
                            // and part 1 as the upper.
                            strSql.Append(" and B.`" + gcmodel.Filed + "` Between " + AddConditionParameter(parameters, strList[0]) + " And " + AddConditionParameter(parameters, _temp));
                        }
                    }
                    else if (gcmodel.Filed.Equals("MemberIntegral"))
                    {
                        // Integral range: Val is low|high, bound as two parameters in an inclusive
                        // BETWEEN. For 100|500, the next two @gcv names hold 100 and 500.
                        strList = gcmodel.Val.Split('|');
                        strSql.Append(" and B.`" + gcmodel.Filed + "` between " + AddConditionParameter(parameters, strList[0]) + " and " + AddConditionParameter(parameters, strList[1]));
                    }
                    else if (gcmodel.Filed.Equals("MemberOrderNum"))
                    {
                        // Order count: Val holds one or two op|value pairs separated by '$', and
                        // each pair becomes its own AND term, so >=|2$<|10 means 2 <= count < 10.
                        // With three or more pairs only the first is applied, because the second
                        // is read only when the length is exactly 2.
                        strList = gcmodel.Val.Split('$');
                        string[] firstCondition = strList[0].Split('|');
                        strSql.Append(" and B.`" + gcmodel.Filed + "` " + ComparisonOperator(firstCondition[0]) + " " + AddConditionParameter(parameters, firstCondition[1]));
                        if (strList.Length == 2)
                        {
                            string[] secondCondition = strList[1].Split('|');
                            strSql.Append(" and B.`" + gcmodel.Filed + "` " + ComparisonOperator(secondCondition[0]) + " " + AddConditionParameter(parameters, secondCondition[1]));
                        }
                    }
                    else
                    {
                        // Any other field name is taken from Filed and quoted as a column of B.
                        // Doubling backticks stops a backtick in the name from ending the quoted
                        // identifier. Val here is op|value.
                        strList = gcmodel.Val.Split('|');
                        strSql.Append(" and B.`" + gcmodel.Filed.Replace("`", "``") + "` " + ComparisonOperator(strList[0]) + " " + AddConditionParameter(parameters, strList[1]));
                    }
                }
            }
            // Closes the inner SELECT as D and joins Shop for ShopIdent, as GetList does.
            strSql.Append(") as D inner join `Shop` C on D.shopid = C.shopid");

            strSql.Insert(0, "select M.*,N.LastSendTime From (");
            strSql.Append(") M Left Join (SELECT MAX(J.`SmsSendTime`) AS `LastSendTime`,K.`MemberId` FROM `SMS` J INNER JOIN `HisMemberSMS` K ON J.`SmsID` = K.`SmsID` ");
            strSql.Append("WHERE K.`MemberMobile` IS NOT NULL AND K.`MemberMobile` <> '' GROUP BY K.`MemberId` ) N ON M.`MemberId` = N.`MemberId`");
            // Only the execution is guarded. A bad operator or a malformed Val throws earlier,
            // while the SQL is being built, and reaches the caller instead of producing an empty
            // DataSet.
            try
            {
                return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return new DataSet();
            }
        }

        private static string AddConditionParameter(List<MySqlParameter> parameters, string value)
        {
            string name = "@gcv" + parameters.Count;
            parameters.Add(new MySqlParameter(name, value));
            return name;
        }

        /// <summary>
        /// Returns the trimmed operator when it is one of the seven listed; null is treated as an
        /// empty string. Anything else, including an empty or unknown operator, throws
        /// ArgumentException, which GetListByCondition does not catch.
        /// </summary>
        private static string ComparisonOperator(string op)
        {
            string trimmed = (op ?? string.Empty).Trim();
            switch (trimmed)
            {
                case "=":
                case "<>":
                case "!=":
                case ">":
                case ">=":
                case "<":
                case "<=":
                    return trimmed;
            }
            throw new ArgumentException("Unsupported comparison operator: " + trimmed);
        }
        #endregion  Method
    }
}
