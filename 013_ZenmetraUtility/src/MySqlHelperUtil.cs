/*
 * Runs SQL text or stored procedures against MySQL from a connection string, a caller-owned
 * connection or a transaction. It returns affected-row counts, scalars, readers, DataSets,
 * DataTables or an existence flag. Every execution path goes through PrepareCommand, which opens
 * the connection when it is not open, sets a 120-second timeout, attaches any transaction and
 * appends the parameters; the parameter collection is cleared after each successful run. All
 * ExecuteNonQuery and ExecuteScalar variants retry a MySqlException up to three attempts in total,
 * pausing 500 ms between attempts and logging through one shared log4net logger. A synchronized
 * Hashtable stores parameter arrays by key, and the remaining helpers read typed values from a
 * DataRow or a positioned MySqlDataReader, substituting a default for DBNull.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace Zenmetra.Utility
{

    /// <summary>
    /// Holds no instance state: every member is static, and the logger and the parameter cache are
    /// the only data shared between calls.
    /// </summary>
    public class MySqlHelperUtil
    {
        /// <summary>
        /// The logger is named after the declaring type of the static initializer, which is this
        /// class; every retry, late success and final failure is written to it.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps a caller-chosen key to a MySqlParameter array. Hashtable.Synchronized serializes
        /// individual reads and writes, but the stored arrays themselves are handed in by
        /// reference, which is why GetCachedParameters returns clones.
        /// </summary>
        private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// 指定一个数据连接，执行指定Sql语句，相应参数默认为『null』
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        public static int ExecuteNonQuery(string connString, CommandType cmdType, string cmdText) {
            // A bare null binds to the params array itself rather than to a one-element array, so
            // cmdParms arrives as null and PrepareCommand attaches no parameters.
            return ExecuteNonQuery(connString, cmdType, cmdText, null);
        }

        /// <summary> 
        /// 指定一个数据连接，执行指定Sql语句，相应参数默认为『null』
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        public static int ExecuteNonQuery(MySqlConnection conn, CommandType cmdType, string cmdText) {
            // Same null-for-params forwarding; the overload it reaches closes the caller's
            // connection after a successful run.
            return ExecuteNonQuery(conn, cmdType, cmdText, null);
        }

        /// <summary> 
        /// 指定一个数据库事务，执行指定Sql语句，相应参数默认为『null』
        /// </summary>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        public static int ExecuteNonQuery(MySqlTransaction trans, CommandType cmdType, string cmdText) {
            // Same null-for-params forwarding into the transactional retry chain.
            return ExecuteNonQuery(trans, cmdType, cmdText, null);
        }

        /// <summary>
        /// 指定一个数据连接，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Starts the retry chain at attempt 1; the overload taking times counts attempts and
            // gives up after the third.
            return ExecuteNonQuery(1, connString, cmdType, cmdText, cmdParms);
        }

        /// <summary>
        /// 指定一个数据连接，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="connString">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(int times, string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Each attempt builds a new command and a new connection from the string, so a failed
            // attempt's connection is disposed by the using block before the catch runs and the
            // retry opens a fresh one. Only MySqlException is caught; any other exception type
            // escapes on the first attempt with no retry and no log entry.
            try
            {
                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();

                using (MySqlConnection conn = new MySqlConnection(connString))
                {

                    // 准备执行对象
                    PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                    // 执行得到返回值
                    int val = cmd.ExecuteNonQuery();
                    // Detaches the caller's parameter objects from this command once it has run;
                    // on a failed attempt this line is skipped and the next attempt adds the same
                    // objects to a new command.
                    cmd.Parameters.Clear();
                    // 如果连接处于打开状态，则关闭连接以释放资源
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    // A debug line is written only when an earlier attempt failed, e.g. success on
                    // attempt 2 logs that the database operation succeeded on attempt 2.
                    if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                    // 返回受影响记录行数
                    return val;
                }
            }
            catch (MySqlException e)
            {
                // Attempt budget: times 1 and 2 are retried, while 3 or more gives up. Traced:
                // failure at 1, sleep 500 ms, failure at 2, sleep 500 ms, failure at 3, error log
                // and rethrow, so a persistent failure costs three executions and about one second
                // of sleeping. A caller passing times = 3 directly gets no retry at all.
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    // The caller receives only the last attempt's exception; the earlier failures
                    // exist only in the debug log.
                    throw e;
                }
                else
                {
                    // Earlier failures are logged at Debug level, so they stay invisible unless
                    // debug logging is enabled for this logger.
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }

                // Blocks the calling thread for a fixed 500 ms; the delay does not grow between
                // attempts.
                System.Threading.Thread.Sleep(500);
                // Recursion is bounded by the attempt check above, so at most three nested calls
                // sit on the stack.
                return ExecuteNonQuery(times + 1, connString, cmdType, cmdText, cmdParms);
            }

        }

        /// <summary> 
        /// 指定一个数据连接，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(MySqlConnection conn, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Enters the retry chain for a caller-supplied connection at attempt 1.
            return ExecuteNonQuery(1, conn, cmdType, cmdText, cmdParms);
        }

        /// <summary> 
        /// 指定一个数据连接，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(int times, MySqlConnection conn, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Reuses the caller's connection on every attempt; PrepareCommand opens it whenever
            // its state is not Open, which also lets a later call work on a connection this method
            // closed.
            try
            {
                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();

                // 准备执行对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // 如果连接处于打开状态，则关闭连接以释放资源
                if (conn.State == ConnectionState.Open)
                {
                    // After success the caller's connection is closed here, so it comes back
                    // closed even if it was open before the call.
                    conn.Close();
                }

                if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                // 返回受影响记录行数
                return val;
            }
            catch (MySqlException e)
            {
                // Same three-attempt budget and fixed 500 ms pause as the connection-string
                // variant.
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    throw e;
                }
                else
                {
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }
                System.Threading.Thread.Sleep(500);
                return ExecuteNonQuery(times + 1, conn, cmdType, cmdText, cmdParms);
            }

        }

        /// <summary> 
        /// 指定一个数据库事务，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Enters the transactional retry chain at attempt 1.
            return ExecuteNonQuery(1, trans, cmdType, cmdText, cmdParms);
        }

        /// <summary> 
        /// 指定一个数据库事务，执行指定Sql语句，以及相应参数，返回受影响记录行数。
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static int ExecuteNonQuery(int times, MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // The command runs on the transaction's own connection and is enlisted in it, so its
            // changes become permanent only when the caller commits. Retries reuse the same
            // transaction object, and the connection is left open so later statements and the
            // commit or rollback can still run on it.
            try
            {
                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();

                // 准备执行对象
                PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                // 释放资源
                cmd.Dispose();

                // Logged only when at least one earlier attempt inside this transaction failed.
                if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                // 返回受影响记录行数
                return val;
            }
            catch (MySqlException e)
            {
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    throw e;
                }
                else
                {
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }
                System.Threading.Thread.Sleep(500);
                return ExecuteNonQuery(times + 1, trans, cmdType, cmdText, cmdParms);
            }

        }

        /// <summary> 
        /// 执行Sql语句，生成一个MySqlDataReader对象
        /// </summary>
        /// <param name="connectionString">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        public static MySqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText)
        {
            // Null binds to the params array, so no parameters are attached; the caller owns the
            // returned reader and must close it.
            return ExecuteReader(connectionString, commandType, commandText, null);
        }

        /// <summary>
        /// 指定一个数据连接，执行指定Sql语句，以及相应参数，生成一个MySqlDataReader对象。
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static MySqlDataReader ExecuteReader(string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // 创建执行Sql语句对象
            MySqlCommand cmd = new MySqlCommand();
            // 创建连接
            MySqlConnection conn = new MySqlConnection(connString);

            // The connection is not in a using block because it must outlive this method:
            // CommandBehavior.CloseConnection ties it to the reader, so closing or disposing the
            // reader also closes the connection, and a reader left unclosed keeps the connection
            // open. There is no retry on this path.
            try
            {
                // 准备执行对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                MySqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection); //conn关闭则reader也关闭  防止 connection还有datareader打开
                cmd.Parameters.Clear();
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // 返回MySqlDataReader对象
                return reader;
            }
            catch
            {
                // 关闭连接
                conn.Close();
                // Any exception type, not only MySqlException, closes the new connection and is
                // rethrown with throw;, which keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// 指定一个数据库事务，执行指定Sql语句，以及相应参数，生成一个MySqlDataReader对象。
        /// </summary>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static MySqlDataReader ExecuteReader(MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // 创建执行Sql语句对象
            MySqlCommand cmd = new MySqlCommand();
            // 获取事务的连接
            MySqlConnection conn = trans.Connection;

            // Opened without CloseConnection, so closing the reader leaves the transaction's
            // connection open for further work. MySQL allows only one open reader per connection,
            // so the caller must close this reader before running another command in the same
            // transaction.
            try
            {
                // 准备执行对象
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                MySqlDataReader reader = cmd.ExecuteReader();
                cmd.Parameters.Clear();
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                // 返回MySqlDataReader对象
                return reader;
            }
            catch
            {
                // 关闭连接
                conn.Close();
                // On failure the transaction's connection is closed before the exception is
                // rethrown.
                throw;
            }
        }

        #region ExecuteDataset

        /// <summary>
        /// 执行Sql语句生成一个DataSet对象
        /// </summary>
        /// <param name="connectionString">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            // Null binds to the params array, so the query runs without parameters.
            return ExecuteDataset(connectionString, commandType, commandText, null);
        }

        /// <summary>
        /// 生成一个DataSet对象
        /// </summary>
        /// <param name="connectionString">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        /// <param name="commandParameters">MySqlParameter参数数组</param>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params MySqlParameter[] commandParameters)
        {
            // The connection lives only for this call: the connection overload closes it after
            // filling, and the using block disposes it on both success and exception.
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                return ExecuteDataset(conn, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 生成一个DataSet对象
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        public static DataSet ExecuteDataset(MySqlConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteDataset(connection, commandType, commandText, null);
        }

        /// <summary>
        /// 生成一个DataSet对象
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        /// <param name="commandParameters">MySqlParameter参数数组</param>
        public static DataSet ExecuteDataset(MySqlConnection connection, CommandType commandType, string commandText, params MySqlParameter[] commandParameters)
        {
            // No retry on this path; a MySqlException thrown by Fill propagates straight to the
            // caller.
            MySqlCommand cmd = new MySqlCommand();

            PrepareCommand(cmd, connection, null, commandType, commandText, commandParameters);
            // The adapter takes cmd as its SelectCommand. Because PrepareCommand has already
            // opened the connection, Fill leaves it open, and the explicit close below is what
            // closes it.
            MySqlDataAdapter da = new MySqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            // Fill adds one DataTable per result set, named Table, Table1 and so on; a batch of
            // two SELECT statements yields two tables.
            da.Fill(ds);
            cmd.Parameters.Clear();
            // Closes the caller's connection even if it was open on entry.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
            }
            return ds;
        }

        #endregion ExecuteDataset

        #region ExecuteDataTable

        /// <summary>
        /// 执行Sql语句生成一个DataTable对象
        /// </summary>
        /// <param name="connectionString">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        public static DataTable ExecuteDataTable(string connectionString, CommandType commandType, string commandText)
        {
            // Null binds to the params array, so no parameters are attached.
            return ExecuteDataTable(connectionString, commandType, commandText, null);
        }

        /// <summary>
        /// 生成一个DataTable对象
        /// </summary>
        /// <param name="connectionString">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        /// <param name="commandParameters">MySqlParameter参数数组</param>
        public static DataTable ExecuteDataTable(string connectionString, CommandType commandType, string commandText, params MySqlParameter[] commandParameters)
        {
            // Same short-lived connection pattern as ExecuteDataset: opened here, closed by the
            // connection overload, disposed by the using block.
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                return ExecuteDataTable(conn, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 生成一个DataTable对象
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        public static DataTable ExecuteDataTable(MySqlConnection connection, CommandType commandType, string commandText)
        {
            // Null binds to the params array, so no parameters are attached.
            return ExecuteDataTable(connection, commandType, commandText, null);
        }

        /// <summary>
        /// 生成一个DataTable对象
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="commandType">数据库命令类型</param>
        /// <param name="commandText">Sql语句</param>
        /// <param name="commandParameters">MySqlParameter参数数组</param>
        public static DataTable ExecuteDataTable(MySqlConnection connection, CommandType commandType, string commandText, params MySqlParameter[] commandParameters)
        {
            // Fills a whole DataSet and keeps only its first table; there is no retry on this
            // path.
            MySqlCommand cmd = new MySqlCommand();

            PrepareCommand(cmd, connection, null, commandType, commandText, commandParameters);
            MySqlDataAdapter da = new MySqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            cmd.Parameters.Clear();
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
            }
            // Later result sets are dropped. A statement that produces no result set, such as an
            // UPDATE, leaves Tables empty, and Tables[0] then throws IndexOutOfRangeException.
            return ds.Tables[0];
        }
        #endregion ExecuteDataTable

        /// <summary>
        /// 指定数据库连接字符串执行指定Sql语句，相应参数默认值为『null』
        /// </summary>
        /// <param name="connString">数据库声明语句</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        public static object ExecuteScalar(string connString, CommandType cmdType, string cmdText)
        {
            // Null binds to the params array, so no parameters are attached.
            return ExecuteScalar(connString, cmdType, cmdText, null);
        }

        /// <summary>
        /// 指定数据库连接字符串执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="connString">数据库声明语句</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Starts the scalar retry chain at attempt 1.
            return ExecuteScalar(1, connString, cmdType, cmdText, cmdParms);
        }

        /// <summary>
        /// 指定数据库连接字符串执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="connString">数据库声明语句</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(int times, string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // ExecuteScalar returns the first column of the first row. A query with no rows gives
            // null, while a SQL NULL in that cell gives DBNull.Value, so callers must tell the two
            // apart. Retry follows the same three-attempt rule, with a new connection per attempt.
            try
            {
                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();

                using (MySqlConnection conn = new MySqlConnection(connString))
                {

                    // 准备执行对象
                    PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                    // 执行得到返回值
                    object val = cmd.ExecuteScalar();
                    cmd.Parameters.Clear();
                    // 如果连接处于打开状态，则关闭连接以释放资源
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                    return val;
                }
            }
            catch (MySqlException e)
            {
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    throw e;
                }
                else
                {
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }
                System.Threading.Thread.Sleep(500);
                // Re-runs the whole query after the 500 ms pause; attempt 3 is the last.
                return ExecuteScalar(times + 1, connString, cmdType, cmdText, cmdParms);
            }
        }

        /// <summary>
        /// 指定数据库连接执行指定Sql语句，相应参数默认值为『null』
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        public static object ExecuteScalar(MySqlConnection conn, CommandType cmdType, string cmdText)
        {
            // Null binds to the params array, so no parameters are attached.
            return ExecuteScalar(conn, cmdType, cmdText, null);
        }

        /// <summary>
        /// 指定数据库连接执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(MySqlConnection conn, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Enters the scalar retry chain for a caller-supplied connection at attempt 1.
            return ExecuteScalar(1, conn, cmdType, cmdText, cmdParms);
        }

        /// <summary>
        /// 指定数据库连接执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="conn">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(int times, MySqlConnection conn, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {

            // Reuses the caller's connection across attempts and closes it after success, so it
            // comes back closed even if it arrived open.
            try
            {
                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();
                // 准备执行对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                // 如果连接处于打开状态，则关闭连接以释放资源
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                return val;
            }
            catch (MySqlException e)
            {
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    throw e;
                }
                else
                {
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }
                System.Threading.Thread.Sleep(500);
                return ExecuteScalar(times + 1, conn, cmdType, cmdText, cmdParms);
            }
        }

        /// <summary>
        /// 指定数据库事务执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // Enters the transactional scalar retry chain at attempt 1.
            return ExecuteScalar(1, trans, cmdType, cmdText, cmdParms);
        }

        /// <summary>
        /// 指定数据库事务执行指定Sql语句，以及相应参数
        /// </summary>
        /// <param name="times">当前是第几次执行</param>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">相应参数</param>
        public static object ExecuteScalar(int times, MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {

            // Runs enlisted in the caller's transaction on its connection, which is left open
            // afterwards; retries reuse the same transaction.
            try
            {

                // 创建执行Sql语句对象
                MySqlCommand cmd = new MySqlCommand();
                // 准备执行对象
                PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();


                if (times > 1) Logger.Debug(String.Format("第{0}次操作数据库成功。", times));

                return val;
            }
            catch (MySqlException e)
            {
                if (times >= 3)
                {
                    Logger.Error(String.Format("第{0}次操作数据库出错。", times), e);
                    throw e;
                }
                else
                {
                    Logger.Debug(String.Format("第{0}次操作数据库出错。", times), e);
                }
                System.Threading.Thread.Sleep(500);
                return ExecuteScalar(times + 1, trans, cmdType, cmdText, cmdParms);
            }
        }

        /// <summary>
        /// 执行Sql 语句(如果记录存在, 返回真;否则, 返回假)
        /// </summary>
        /// <param name="connString">数据库连接</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static bool Exists(string connString, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // 创建执行Sql语句对象
            MySqlCommand cmd = new MySqlCommand();

            // There is no retry and no catch here, so any exception propagates, while the using
            // block still disposes the connection.
            using (MySqlConnection conn = new MySqlConnection(connString))
            {

                // 准备执行对象
                PrepareCommand(cmd, conn, null, cmdType, cmdText, cmdParms);
                // 执行得到返回值
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                // 如果连接处于打开状态，则关闭连接以释放资源
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                // The scalar is read as an integer. Null from an empty result becomes 0 and gives
                // false, a COUNT(*) of 0 gives false, and 4 or -1 gives true. A non-numeric string
                // throws FormatException, and a DBNull cell throws InvalidCastException.
                if (Convert.ToInt32(val) == 0) return false;
                return true;
            }

        }

        /// <summary>
        /// 执行Sql 语句(如果记录存在, 返回真;否则, 返回假)
        /// </summary>
        /// <param name="trans">数据库事务</param>
        /// <param name="cmdType">Sql语句类型</param>
        /// <param name="cmdText">Sql语句</param>
        /// <param name="cmdParms">参数</param>
        public static bool Exists(MySqlTransaction trans, CommandType cmdType, string cmdText, params MySqlParameter[] cmdParms)
        {
            // 创建执行Sql语句对象
            MySqlCommand cmd = new MySqlCommand();

            // 准备执行对象
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, cmdParms);
            // 执行得到返回值
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();

            // Same integer test as the connection-string overload, but the transaction's
            // connection stays open.
            if (Convert.ToInt32(val) == 0) return false;
            return true;


        }

        /// <summary>
        /// 指定一个MySqlParameter[]数组参数集合，缓存指定Key
        /// </summary>
        /// <param name="cacheKey">SQL语句Key</param>
        /// <param name="cmdParms">一个MySqlParameter[]数组参数集合</param>
        public static void CacheParameters(string cacheKey, params MySqlParameter[] cmdParms)
        {
            // Stores the array reference as given. A later call with the same key replaces the
            // earlier entry, and a null cacheKey makes the Hashtable throw ArgumentNullException.
            parmCache[cacheKey] = cmdParms;
        }

        /// <summary>
        /// 返回一个带有Parameters的MySqlParameter[]数组
        /// </summary>
        /// <param name="cacheKey">SQl语句Key</param>
        public static MySqlParameter[] GetCachedParameters(string cacheKey)
        {
            // 获取缓存中的MySqlParameter[]
            MySqlParameter[] cachedParms = (MySqlParameter[])parmCache[cacheKey];

            // 如果为空, 返回空
            if (cachedParms == null)
                return null;

            // 新建一个临时MySqlParameter数组, 长度和缓存中MySqlParameter数组相同
            MySqlParameter[] clonedParms = new MySqlParameter[cachedParms.Length];

            // 克隆
            for (int i = 0, j = cachedParms.Length; i < j; i++)
                clonedParms[i] = (MySqlParameter)((ICloneable)cachedParms[i]).Clone();

            // Each call builds a new array filled with Clone() results instead of handing out the
            // cached array, so callers can assign values without writing into the stored entry. An
            // unknown key returns null rather than throwing.
            return clonedParms;
        }

        /// <summary>
        /// 指定初始化MySqlCommand参数
        /// </summary>
        /// <param name="cmd">MySqlCommand对象</param>
        /// <param name="conn">数据库连接</param>
        /// <param name="trans">数据库事物</param>
        /// <param name="cmdType">Sql语言类型</param>
        /// <param name="cmdText">MySqlComman语言</param>
        /// <param name="cmdParms">相应参数</param>
        public static void PrepareCommand(MySqlCommand cmd, MySqlConnection conn, MySqlTransaction trans, CommandType cmdType, string cmdText, MySqlParameter[] cmdParms)
        {
            // 检查Sql链接状态, 如果处于关闭, 则进行打开
            if (conn.State != ConnectionState.Open)
                conn.Open();

            // 设置请求执行超时时间
            cmd.CommandTimeout = 120;
            // 关联Sql链接
            cmd.Connection = conn;
            // 设置要执行的Sql语句
            cmd.CommandText = cmdText;

            // 如果为是数据库事务
            if (trans != null)
                cmd.Transaction = trans;

            // 设置命令类型
            cmd.CommandType = cmdType;

            // 如果有新参数, 追加
            if (cmdParms != null)
            {
                // Parameters are added in array order after the connection has been opened, the
                // 120-second timeout set and any transaction attached. They are appended rather
                // than replacing existing ones, and every caller in this class passes a newly
                // created command.
                foreach (MySqlParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }

        #region 扩展
        /// <summary>
        /// 获取字串[不会弹出异常]
        /// </summary>
        public static string GetString(DataRow row, string field)
        {
            // The Columns.Contains test comes first and short-circuits, so a name absent from the
            // table yields the fallback instead of an ArgumentException from the row indexer. A
            // SQL NULL stored as DBNull.Value also yields the fallback, here the empty string.
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // Uses the value's own ToString, e.g. an int 42 gives "42", while a DateTime is
                // formatted in the current culture.
                return row[field].ToString();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取字串[不会弹出异常]
        /// </summary>
        public static string GetString(DataRow row, string field, string defValue)
        {
            // Same guard as above, but the caller chooses the fallback, which may itself be null.
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                return row[field].ToString();
            }
            else
            {
                return defValue;
            }
        }
        /// <summary>
        /// 获取字串[不会弹出异常]
        /// </summary>
        public static string GetString(MySqlDataReader rdr, string field)
        {
            // There is no column check here, so a name missing from the result set goes straight
            // to the reader's indexer. The reader must already be positioned on a row by a
            // successful Read.
            if (null != rdr[field] && DBNull.Value != rdr[field])
            {
                return rdr[field].ToString();
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 获取字串[不会弹出异常]
        /// </summary>
        public static string GetString(MySqlDataReader rdr, string field, string defValue)
        {
            // Same as the reader overload above, returning the caller's fallback for DBNull.
            if (null != rdr[field] && DBNull.Value != rdr[field])
            {
                return rdr[field].ToString();
            }
            else
            {
                return defValue;
            }
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static int GetInt(MySqlDataReader rdr, string field)
        {
            // Only DBNull maps to 0. Other values go through Convert.ToInt32, which rounds
            // fractions half to even (2.5 becomes 2, 3.5 becomes 4) and throws OverflowException
            // above 2147483647, e.g. for a BIGINT holding 3000000000.
            if (DBNull.Value == rdr[field])
            {
                return 0;
            }
            return Convert.ToInt32(rdr[field]);
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static int GetInt(MySqlDataReader rdr, string field, int defValue)
        {
            // Same conversion rules as GetInt above; only DBNull yields defValue.
            if (DBNull.Value == rdr[field])
            {
                return defValue;
            }
            return Convert.ToInt32(rdr[field]);
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static System.Int16 GetInt16(MySqlDataReader rdr, string field)
        {
            // Range is -32768 to 32767, so a stored 40000 throws OverflowException instead of
            // returning.
            if (DBNull.Value == rdr[field])
            {
                return 0;
            }
            return Convert.ToInt16(rdr[field]);
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static System.Int16 GetInt16(MySqlDataReader rdr, string field, System.Int16 defValue)
        {
            if (DBNull.Value == rdr[field])
            {
                return defValue;
            }
            return Convert.ToInt16(rdr[field]);
        }
        /// <summary>
        /// 获取浮点数[不会弹出异常]
        /// </summary>
        public static double GetDouble(MySqlDataReader rdr, string field)
        {
            if (DBNull.Value == rdr[field])
            {
                return 0;
            }
            // Converts through text: the value is formatted with ToString and parsed back using
            // the current culture, e.g. decimal 12.75 becomes "12.75" and then 12.75. A value
            // whose text is not numeric throws FormatException.
            return Convert.ToDouble(rdr[field].ToString());
        }
        /// <summary>
        /// 获取小数[不会弹出异常]
        /// </summary>
        public static decimal GetDecimal(MySqlDataReader rdr, string field)
        {
            if (DBNull.Value == rdr[field])
            {
                return 0;
            }
            // Integer and decimal columns convert directly; a double outside the decimal range,
            // such as 1e30, throws OverflowException.
            return Convert.ToDecimal(rdr[field]);
        }
        /// <summary>
        /// 获取日期[不会弹出异常]
        /// </summary>
        public static DateTime GetDateTime(MySqlDataReader rdr, string field, DateTime defValue)
        {
            if (DBNull.Value == rdr[field])
            {
                return defValue;
            }
            // Non-null values go through Convert.ToDateTime, so a string column is parsed with the
            // current culture.
            return Convert.ToDateTime(rdr[field]);
        }
        /// <summary>
        /// 获取布尔值[不会弹出异常]，NULL 时为 false
        /// </summary>
        public static bool GetBoolean(MySqlDataReader rdr, string field)
        {
            // Only DBNull gets the false default; the conversion rules of the overload below still
            // apply.
            return GetBoolean(rdr, field, false);
        }
        /// <summary>
        /// 获取布尔值[不会弹出异常]
        /// </summary>
        public static bool GetBoolean(MySqlDataReader rdr, string field, bool defValue)
        {
            if (DBNull.Value == rdr[field])
            {
                return defValue;
            }
            // Numbers map by a zero test (0 gives false, 1 or -1 gives true). Strings are accepted
            // only as "True" or "False" in any letter case, so a string "1" throws
            // FormatException.
            return Convert.ToBoolean(rdr[field]);
        }

        /// <summary>
        /// 获取字节[不会弹出异常]
        /// </summary>
        public static byte GetByte(MySqlDataReader rdr, string field)
        {
            if (DBNull.Value == rdr[field])
            {
                return 0;
            }
            // Accepts 0 to 255; -1 or 256 throws OverflowException.
            return Convert.ToByte(rdr[field]);
        }

        // DATAROW

        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static int GetInt(DataRow row, string field)
        {
            // The DataRow numeric readers share the column-exists and DBNull guard, returning 0 or
            // defValue for both a missing column and a NULL. Convert.ToInt32 rounding and overflow
            // still apply, so 2.5 becomes 2.
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                return Convert.ToInt32(row[field]);
            }
            return 0;
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static int GetInt(DataRow row, string field, int defValue)
        {
            // Same guard and conversion as above, with the caller's fallback for a missing column
            // or NULL.
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                return Convert.ToInt32(row[field]);
            }
            return defValue;
        }

        /// <summary>
        /// Widened to 64 bits: 3000000000, which overflows GetInt, fits here, while an unsigned
        /// value above 9223372036854775807 throws OverflowException.
        /// </summary>
        public static long GetInt64(DataRow row, string field)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                return Convert.ToInt64(row[field]);
            }
            return 0;
        }

        /// <summary>
        /// Has only the DBNull guard, returning 0 for NULL; a missing column still reaches the
        /// reader's indexer.
        /// </summary>
        public static long GetInt64(MySqlDataReader row, string field)
        {
            if (DBNull.Value != row[field])
            {
                return Convert.ToInt64(row[field]);
            }
            return 0;
        }
        /// <summary>
        /// 获取整数[不会弹出异常]
        /// </summary>
        public static System.Int16 GetInt16(DataRow row, string field)
        {
            // Range is -32768 to 32767; a missing column or NULL returns 0.
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                return Convert.ToInt16(row[field]);
            }
            return 0;
        }

        /// <summary>
        /// 获取浮点数[不会弹出异常]
        /// </summary>
        public static double GetDouble(DataRow row, string field)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // Same text round-trip as the reader's GetDouble, after the column-exists and
                // DBNull guard.
                return Convert.ToDouble(row[field].ToString());
            }
            return 0;
        }
        /// <summary>
        /// 获取小数[不会弹出异常]
        /// </summary>
        public static decimal GetDecimal(DataRow row, string field)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // Returns 0 for a missing column or NULL; Convert.ToDecimal range rules otherwise
                // apply.
                return Convert.ToDecimal(row[field]);
            }
            return 0;
        }
        /// <summary>
        /// 获取日期[不会弹出异常]
        /// </summary>
        public static DateTime GetDateTime(DataRow row, string field, DateTime defValue)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // A missing column and a NULL both yield defValue; strings are parsed with the
                // current culture.
                return Convert.ToDateTime(row[field]);
            }
            return defValue;
        }
        /// <summary>
        /// 获取布尔值[不会弹出异常]
        /// </summary>
        public static bool GetBoolean(DataRow row, string field, bool defValue)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // Same zero test and "True"/"False" string rule as the reader's GetBoolean.
                return Convert.ToBoolean(row[field]);
            }
            return defValue;
        }
        /// <summary>
        /// 获取字节[不会弹出异常]
        /// </summary>
        public static byte GetByte(DataRow row, string field)
        {
            if (row.Table.Columns.Contains(field) && null != row[field] && DBNull.Value != row[field])
            {
                // Returns 0 for a missing column or NULL; values outside 0 to 255 throw
                // OverflowException.
                return Convert.ToByte(row[field]);
            }
            return 0;
        }

        #endregion
    }
}
