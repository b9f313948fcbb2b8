/*
 * Brings the local MySQL database "zenmetra" up to the current schema, then rewrites the MySQL
 * option file and restarts the database service. UpdateDb reads the installed client version,
 * builds a root connection string from the service config and calls ChangeDb first and
 * UpdateMySqlConfig second, so schema changes run while the server is still up. ChangeDb compares
 * the version with a fixed ascending list of thresholds and runs every upgrade method whose
 * threshold is at or above it, so an older install replays each later step in order. All SQL goes
 * through ExecuteSql helpers that log failures as warnings and carry on. UpdateDlyCorp separately
 * loads a sectioned text file of logistics companies into the DlyCorp table.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using log4net;
using System.Reflection;
using Zenmetra.Utility;
using System.Threading;

namespace Zenmetra.UpUtil
{
    /// <summary>
    /// Apart from _clientVer, which UpdateDb sets, instances hold no state of their own; the
    /// connection settings are static and read once per process.
    /// </summary>
    public class DbUpdater
    {
        /// <summary>
        /// Shared logger named after the declaring type; every SQL failure caught by the execute
        /// helpers is reported through it at Warn level, and nothing else signals the failure to
        /// callers.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 加密
        /// </summary>
        private static string pwd = Security.DecryptDES("<encrypted-db-password>", "<des-key>");

        /// <summary>
        /// Database host, read once at type initialization from the DB section of the service
        /// config file; the loopback address is used when the key is missing.
        /// </summary>
        private static readonly string _dbServer = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbServer", "127.0.0.1");

        /// <summary>
        /// Port kept as a string and inserted unchanged into both connection strings; the default
        /// applies only when the DB section has no DbPort key.
        /// </summary>
        private static readonly string _dbPort = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbPort", "3318");

        /// <summary>
        /// Installed client version as text. ChangeDb parses it only after UpdateDb has overwritten
        /// it from the settings file.
        /// </summary>
        private string _clientVer = "4.0.0.0";

        /// <summary>
        /// Entry point for the schema upgrade. The step order matters: ChangeDb talks to the
        /// running server, and only afterwards does UpdateMySqlConfig stop and restart that server.
        /// </summary>
        public void UpdateDb()
        {
            _clientVer = IniAccess.GetString(Path.Combine(SysConfig.RootPath, @"tmp\settings.ini"), // 不要使用SysConfig.SettingFile从服务目录找文件
            "APPLICATION", "version", "4.0.0.0");
            // Connects as root to the "zenmetra" database with the utf8 charset, using the host
            // and port read at type initialization and the password decrypted in the static field.
            string conn = string.Format(
                   @"Server={0};Port={1};Database={2};Uid={3};Pwd={4};Charset={5};",
                   _dbServer,_dbPort, "zenmetra", "root", pwd, "utf8");
            // If the version text cannot be parsed, the exception thrown inside ChangeDb leaves
            // UpdateDb here, and UpdateMySqlConfig on the next line is not reached.
            ChangeDb(conn);
            // Runs even when ChangeDb returned early because the server was unreachable, so the
            // option file is rewritten and the service restarted in that case too.
            UpdateMySqlConfig();
        }

        /// <summary>
        /// Runs the incremental schema upgrade from the installed version up to the newest step.
        /// Every step is an idempotent-by-failure script: statements that were already applied fail
        /// in MySQL and are only logged.
        /// </summary>
        private void ChangeDb(string connString)
        {
            // A blank connection string ends the upgrade without logging anything.
            if (string.IsNullOrWhiteSpace(connString))
            {
                return;
            }

            // If a test connection cannot be opened, no step runs and nothing is logged; the
            // caller cannot tell this apart from a finished upgrade.
            if (!IsDbRunning(connString))
            {
                return;
            }

            #region  增量更新数据库

            // System.Version accepts two to four numeric parts and throws for anything else, so a
            // malformed version in settings.ini stops the upgrade here, before any SQL runs.
            Version clientVer = new Version(_clientVer);

            if (clientVer < new Version("4.0.0.0"))
                return;

            // Each block is a separate if, not an else-if, so the chain works as a cascade.
            // Example: client 4.0.150601.0 fails every test up to 4.0.150525.0 and passes every
            // test from 4.0.150617.0 on, so it runs UpToV4_0_150617 and all later steps in order.
            // A client exactly at a threshold, such as 4.0.140805.0, still runs that step because
            // the test is <=.
            if(clientVer <= new Version("4.0.140805.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.140805.0");
                // First step: turns NULL Shop.IsDeleted values into FALSE and creates
                // DzmdDlyBillNo and CityCodes, tables that the 140819 step converts to MyISAM and
                // the 141029 step adds columns to.
                UpTo_0_140801_0(connString);
            }

            if (clientVer <= new Version("4.0.140811.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.140811.0");
                // Strips bracket characters from SMS templates and creates the SmsSignature table
                // with a unique index on its content.
                UpToV4_0_140811_0(connString);
            }
            if (clientVer <= new Version("4.0.140822.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.140822.0");
                // Creates TradeTraceStatus; the 141029 step later adds its TradeNo column and the
                // 150131 step indexes that column, so this must run before both.
                UpToV4_0_140819_0(connString);
            }
            if (clientVer <= new Version("4.0.140910.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.140910.0");
                // Adds Trade.MergedId and widens remark and name columns; the 141231 step indexes
                // MergedId, so that step relies on this one having run first.
                UpToV4_0_140909_0(connString);
            }
            if (clientVer <= new Version("4.0.140925.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.140925.0");
                // Creates the OpLog table if it does not exist yet.
                UpToV4_0_140925_0(connString);
            }
            if (clientVer <= new Version("4.0.141030.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.141030.0");
                // Renames TradeId to HisTradeId in TradeHistory and orderhistory; the 141202 step
                // indexes OrderHistory.HisTradeId, so it has to run afterwards.
                UpToV4_0_141029(connString);
            }

            if (clientVer <= new Version("4.0.150123.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150123.0");
                // Two steps share one threshold and run in this order: the index on HisTradeId
                // first, then the package and merged-trade tables.
                UpToV4_0_141202(connString);
                // Creates Package, PackageItem and MergedTrade; the 150513 step adds columns to
                // Package, so it depends on this step having run earlier in the cascade.
                UpToV4_0_141231(connString);
            }
            if (clientVer <= new Version("4.0.150211.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150211.0");
                // Indexes TradeTraceStatus.TradeNo, widens Order code columns and renames an
                // appconfig key.
                UpToV4_0_150131(connString);
            }
            if (clientVer <= new Version("4.0.150513.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150513.0");
                // Adds PackageCenter columns to Trade and Package and creates smartwltrades, which
                // the 150617 step then empties.
                UpToV4_0_150513(connString);
            }
            if (clientVer <= new Version("4.0.150525.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150525.0");
                UpToV4_0_150513(connString);
            }
            if (clientVer <= new Version("4.0.150617.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150617.0");
                // Empties the smartwltrades table; it runs only for clients at or below
                // 4.0.150617.0.
                UpToV4_0_150617(connString);
            }

            if (clientVer <= new Version("4.0.150728.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150728.0");
                // Adds two shippingsetting columns and creates printrecords.
                UpToV4_0_150728(connString);
            }

            if (clientVer <= new Version("4.0.150826.1"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.150826.1");
                // Creates the notice table and adds a FontStyle column to shippingsetting.
                UpToV4_0_150826(connString);
            }

            if (clientVer <= new Version("4.0.151015.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.151020.0");
                UpToV4_0_151020(connString);
            }

            if (clientVer <= new Version("4.0.151029.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.0.151029.0");
                // Reruns the 150728 step body; for a client that already ran it, every statement
                // fails and is only logged.
                UpToV4_0_151029(connString);
            }

            if (clientVer <= new Version("4.1.160310.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.1.160310.0");
                // Creates the tradefilter, dlyoperaterecords and importtradeno tables and adds
                // shop.OrderByNo.
                UpToV4_1_160310(connString);
            }

            if (clientVer <= new Version("4.2.160512.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.160512.0");
                // Adds the SellerIdV2 column to shop.
                UpToV4_2_160512(connString);
            }
            if (clientVer <= new Version("4.2.161013.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.161013.0");
                // Adds logo flags to userdlyforms, RouteCode to trade, CustomerCode to shop and
                // creates jdareas.
                UpToV4_2_161013(connString);
            }
            if (clientVer <= new Version("4.2.161031.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.161031.0");
                // Adds two text columns to trade.
                UpToV4_2_161031(connString);
            }
            if (clientVer <= new Version("4.2.170509.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.170509.0");
                // Adds three columns to trade and creates smartrecords.
                UpToV4_2_170509(connString);
            }
            if (clientVer <= new Version("4.2.170802.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.170802.0");
                // Creates the invoice and invoicesetting tables and adds BuyerTaxNo to trade.
                UpToV4_2_170726(connString);
            }
            if (clientVer <= new Version("4.2.171012.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.171012.0");
                // Creates tb_sku.
                UpToV4_2_171012(connString);
            }
            if (clientVer <= new Version("4.2.171102.0"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.171102.0");
                // Adds branchCode to userdlyforms and creates tradeexpand.
                UpToV4_2_171102(connString);
            }
            if (clientVer <= new Version("4.2.180518"))
            {
                Logger.InfoFormat("升级到：{0}", "4.2.180518.0");
                // Creates tradeattr; this is the last step in the cascade.
                UpToV4_2_180518(connString);
            }

            #endregion
        }

        /// <summary>
        /// Runs one command text through MySqlHelper.ExecuteNonQuery, which opens its own
        /// connection for the call. Any exception, such as a duplicate column or existing table on
        /// a repeated run, is logged and swallowed, so callers always continue with their next
        /// statement.
        /// </summary>
        private void ExecuteSql(string connString, string cmdText)
        {
            try
            {
                MySqlHelper.ExecuteNonQuery(connString, cmdText);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the statement, so the log does not
                // show which of a step's commands failed.
                Logger.WarnFormat("Upgrade db error: {0}", ex.Message);
            }
        }


        /// <summary>
        /// Variant for ALTERs on large tables that may run longer than the default command limit;
        /// timeout is in seconds, so 180 allows three minutes. Failures are logged the same way as
        /// in ExecuteSql.
        /// </summary>
        private void ExecuteSqlWithTimeout(string connString, string cmdText, int timeout)
        {
            try
            {
                using (var cmd = new MySqlCommand())
                {
                    var con = new MySqlConnection(connString);
                    con.Open();

                    // MySqlCommand.CommandTimeout is in seconds and replaces the connector's
                    // default of 30 seconds for this one command.
                    cmd.CommandTimeout = timeout;
                    cmd.CommandText = cmdText;
                    cmd.Connection = con;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("Upgrade db error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Runs the statements in array order on separate calls. The loop sits inside one try, so
        /// the first failure stops the rest of the array and only that failure is logged.
        /// </summary>
        private void ExecuteSql(string connString, string[] cmdTexts)
        {
            try
            {
                foreach (var cmd in cmdTexts)
                {
                    MySqlHelper.ExecuteNonQuery(connString, cmd);
                }
            }
            catch (Exception ex)
            {
                Logger.WarnFormat("Upgrade db error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Probes the server by opening and closing a connection; nothing is queried.
        /// </summary>
        private static bool IsDbRunning(string connString)
        {
            try
            {
                // The using block disposes the connection even when Open throws.
                using (var conn = new MySqlConnection(connString))
                {
                    conn.Open();
                    conn.Close();
                }

                return true;
            }
            catch
            {
                // Any failure, whether a wrong host, port or password or a stopped service, is
                // reported as not running.
                return false;
            }
        }

        /// <summary>
        /// 更新物流公司表
        /// </summary>
        public void UpdateDlyCorp()
        {
            // Builds the same root connection as UpdateDb, from the same static host, port and
            // password.
            string conn = string.Format(
                @"Server={0};Port={1};Database={2};Uid={3};Pwd={4};Charset={5}",
                _dbServer,_dbPort, "zenmetra", "root", pwd, "utf8");
            UpdateDlyCorp(conn);
        }

        /// <summary>
        /// Loads logistics company data from dlycorp.txt into DlyCorp using one forward pass over
        /// six sections in fixed order: RENAME, DELETE, recommended-all, recommended-offline,
        /// recommended-online and non-recommended. Each section starts with its header line and
        /// ends at a line beginning with a row of dashes or at end of file.
        /// </summary>
        public void UpdateDlyCorp(string connString)
        {
            // Without the file, the method returns and DlyCorp is left as it is.
            string path = Path.Combine(SysConfig.TmpFolderPath, "dlycorp.txt");
            if (!File.Exists(path))
            {
                return;
            }

            // Field separator for company rows; rename rows use a comma instead.
            string split = "|||";
            // FileShare.ReadWrite lets the file be opened even while another process has it open
            // for writing.
            using (Stream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
            {
                // The reader only moves forward, so sections must appear in the stated order. If a
                // header is never found, the search reads to end of file, and every later section
                // then finds null and is skipped.
                string line = reader.ReadLine();
                #region 重命名

                // The RENAME and DELETE headers must match the whole line exactly; the later
                // headers are matched by prefix.
                while (line != null && !line.Equals("RENAME"))
                {
                    line = reader.ReadLine();
                }

                if (line != null)
                {
                    // Reads the first line after the header; the body runs until a dashed
                    // terminator line or end of file.
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        // Rename rows are "old,new". Fields after the second are ignored, and a
                        // line with no comma is skipped.
                        var data = line.Split(new string[] { "," }, StringSplitOptions.None);
                        if (data.Length < 2)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        string oldName = data[0].Trim();
                        string newName = data[1].Trim();

                        // Example: the row " A , B " yields UPDATE `DlyCorp` SET `Name` = 'B'
                        // WHERE `Name` = 'A'. Both names are trimmed and escaped; a name with no
                        // matching row changes nothing.
                        string sql = string.Format("UPDATE `DlyCorp` SET `Name` = '{0}' WHERE `Name` = '{1}'", MySqlHelper.EscapeString(newName), MySqlHelper.EscapeString(oldName));
                        ExecuteSql(connString, sql);

                        line = reader.ReadLine();
                    }
                }
                #endregion

                #region 删除
                // Reads the line after the RENAME terminator. If that line is already the DELETE
                // header, the search below stops at once.
                line = reader.ReadLine();
                while (line != null && !line.Equals("DELETE"))
                {
                    line = reader.ReadLine();
                }

                if (line != null)
                {
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        // Each body line is one full company name. A blank line gives an empty
                        // name and deletes rows whose Name is ''.
                        string name = line.Trim();
                        string sql = string.Format("DELETE FROM `DlyCorp` WHERE `Name` = '{0}'", MySqlHelper.EscapeString(name));
                        ExecuteSql(connString, sql);

                        line = reader.ReadLine();
                    }
                }
                #endregion

                #region 推荐物流-all
                // Searches forward for the recommended-all header, matched by prefix.
                line = reader.ReadLine();
                while (line != null && !line.StartsWith("推荐物流-all"))
                {
                    line = reader.ReadLine();
                }

                if (line != null)
                {
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        // Company rows are tbId|||tbCode|||name|||regDlyNo; the name is the third
                        // field, not the second.
                        var data = line.Split(new string[] { split }, StringSplitOptions.None);
                        // Rows with fewer than four fields are skipped; fields after the fourth
                        // are ignored.
                        if (data.Length < 4)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        // Example: "12|||X|||Y|||Z" gives tbId "12", tbCode "X", name "Y" and
                        // regDlyNo "Z".
                        string tbId = data[0].Trim();
                        string name = data[2].Trim();
                        string tbCode = data[1].Trim();
                        string regDlyNo = data[3].Trim();

                        // Only a few known names get a non-empty code; see GetPPCode.
                        string ppCode = GetPPCode(name);

                        // Recommended-all rows: recommended, online and offline flags all set.
                        SaveOneDlyCorp(connString,name, tbCode, ppCode, true, true, true, regDlyNo, tbId);
                        line = reader.ReadLine();
                    }
                }
                #endregion

                #region 推荐物流-offline
                line = reader.ReadLine();
                while (line != null && !line.StartsWith("推荐物流-offline"))
                {
                    line = reader.ReadLine();
                }
                if (line != null)
                {
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        var data = line.Split(new string[] { split }, StringSplitOptions.None);
                        if (data.Length < 4)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        string tbId = data[0].Trim();
                        string name = data[2].Trim();
                        string tbCode = data[1].Trim();
                        string regDlyNo = data[3].Trim();

                        string ppCode = GetPPCode(name);

                        // Offline rows: recommended and offline set, online cleared.
                        SaveOneDlyCorp(connString,name, tbCode, ppCode, true, false, true, regDlyNo, tbId);
                        line = reader.ReadLine();
                    }
                }
                #endregion

                #region 推荐物流-online
                line = reader.ReadLine();
                while (line != null && !line.StartsWith("推荐物流-online"))
                {
                    line = reader.ReadLine();
                }
                if (line != null)
                {
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        var data = line.Split(new string[] { split }, StringSplitOptions.None);
                        if (data.Length < 4)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        string tbId = data[0].Trim();
                        string name = data[2].Trim();
                        string tbCode = data[1].Trim();
                        string regDlyNo = data[3].Trim();

                        string ppCode = GetPPCode(name);

                        // Online rows: recommended and online set, offline cleared.
                        SaveOneDlyCorp(connString,name, tbCode, ppCode, true, true, false, regDlyNo, tbId);
                        line = reader.ReadLine();
                    }
                }
                #endregion

                #region 非推荐物流-all
                line = reader.ReadLine();
                // The non-recommended header is matched by prefix.
                while (line != null && !line.StartsWith("非推荐物流公司"))
                {
                    line = reader.ReadLine();
                }
                if (line != null)
                {
                    line = reader.ReadLine();
                    while (line != null && !line.StartsWith("-------------"))
                    {
                        var data = line.Split(new string[] { split }, StringSplitOptions.None);
                        if (data.Length < 4)
                        {
                            line = reader.ReadLine();
                            continue;
                        }

                        string name = data[2].Trim();
                        // The row named 其他 is skipped entirely, so it is neither inserted nor
                        // updated by this section.
                        if (name == "其他")
                        {
                            line = reader.ReadLine();
                            continue;
                        }
                        string tbId = data[0].Trim();
                        string tbCode = data[1].Trim();
                        string regDlyNo = data[3].Trim();

                        string ppCode = GetPPCode(name);

                        // Non-recommended rows: recommended and online cleared, offline set.
                        SaveOneDlyCorp(connString,name, tbCode, ppCode, false, false, true, regDlyNo, tbId);
                        line = reader.ReadLine();
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Maps a company name to the code stored in PPCode. Three names are replaced by another
        /// name, six names map to themselves, and every other name maps to an empty string.
        /// </summary>
        private string GetPPCode(string tbName)
        {
            string ppCode = tbName;
            // Example: "EMS" becomes "邮政EMS", "顺丰速运" is returned unchanged, and any name outside
            // the listed cases returns "".
            switch (ppCode)
            {
                case "申通E物流":
                    {
                        ppCode = "申通快递";
                        break;
                    }
                case "EMS":
                    {
                        ppCode = "邮政EMS";
                        break;
                    }
                case "邮政平邮":
                    {
                        ppCode = "平邮";
                        break;
                    }
                // These six cases fall through to one empty block, so ppCode keeps the input name.
                case "圆通速递":
                case "韵达快运":
                case "宅急送":
                case "天天快递":
                case "顺丰速运":
                case "发网":
                    {
                        break;
                    }
                default:
                    {
                        // The empty string is later written as PPCode '' in SaveOneDlyCorp.
                        ppCode = "";
                        break;
                    }
            }

            return ppCode;
        }

        /// <summary>
        /// Upserts one DlyCorp row keyed by Name. It updates the existing row when the name is
        /// found and inserts otherwise, always marking the row read-only.
        /// </summary>
        private void SaveOneDlyCorp(string connString, string name, string tbCode, string ppCode, bool isRecommendedTB, bool isOnlineTB, bool isOfflineTB, string regDlyNo, string strTbId)
        {
            // The lookup uses the trimmed name, while the UPDATE and INSERT use the name as
            // passed; callers in this class trim it already.
            string cmdText = string.Format(
                "SELECT * FROM `DlyCorp` WHERE `Name` = '{0}'", 
                MySqlHelper.EscapeString(name.Trim()));

            // Single backslashes are doubled so that MySQL, which treats a backslash inside a
            // quoted literal as an escape, stores them as single. Example: a\b becomes a\\b in the
            // SQL text and is read back as a\b. A value that already contains a doubled backslash
            // is left as it is.
            if (!string.IsNullOrWhiteSpace(regDlyNo) && regDlyNo.Contains("\\") && !regDlyNo.Contains("\\\\"))
            {
                regDlyNo = regDlyNo.Replace("\\", "\\\\");
            }

            try
            {
                // tbId stays 0 when the text is blank, and long.TryParse also leaves it 0 when the
                // text is not a valid 64-bit integer.
                long tbId = 0;

                if (!string.IsNullOrWhiteSpace(strTbId))
                {
                    long.TryParse(strTbId, out tbId);
                }

                // Presence of any row with that name decides between UPDATE and INSERT; duplicate
                // names all receive the same update.
                var dt = MySqlHelperUtil.ExecuteDataTable(connString, CommandType.Text, cmdText);
                if (dt.Rows.Count > 0)
                {
                    // The update rewrites every field except Name and sets IsReadOnly to 1; single
                    // quotes in regDlyNo are doubled rather than passed through EscapeString.
                    cmdText = string.Format(
                        "UPDATE `DlyCorp` SET `TBCode` = '{0}', `PPCode` = '{1}', `IsReadOnly` = 1, `IsRecommendedTB` = {2}, `IsOnlineTB` = {3}, `IsOfflineTB` = {4}, `RegDlyNo` = '{5}', `TbId` = {6} WHERE `Name` = '{7}'",
                        MySqlHelper.EscapeString(tbCode),MySqlHelper.EscapeString(ppCode),isRecommendedTB?1:0,isOnlineTB?1:0,isOfflineTB?1:0,regDlyNo.Replace("'","''"),tbId, MySqlHelper.EscapeString(name));
                }
                else
                {
                    // Inserts a new row with IsReadOnly 1; the three flags become 1 or 0 and tbId
                    // is written as a bare number.
                    cmdText = string.Format(
                        "INSERT INTO `DlyCorp` (`Name`, `TBCode`, `PPCode`, `IsReadOnly`, `IsRecommendedTB`, `IsOnlineTB`, `IsOfflineTB`, `RegDlyNo`, `TbId`) VALUES ('{0}', '{1}', '{2}', 1, {3}, {4}, {5}, '{6}', {7})",
                        MySqlHelper.EscapeString(name),MySqlHelper.EscapeString(tbCode),MySqlHelper.EscapeString(ppCode),isRecommendedTB?1:0,isOnlineTB?1:0,isOfflineTB?1:0,regDlyNo.Replace("'","''"),tbId);
                }

                // A failed write is logged by ExecuteSql. Exceptions from the lookup or formatting
                // reach the empty catch below and leave no trace, and the caller moves on to the
                // next row either way.
                ExecuteSql(connString, cmdText);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 更新MySql配置
        /// </summary>
        public void UpdateMySqlConfig()
        {
            // Windows service that hosts the database; it is stopped and started after the option
            // file changes.
            string serviceName = "tdldbsv";
            // Option file under DataRootPath\db; all keys below are written to its [mysqld]
            // section.
            string cfgPath = Path.Combine(SysConfig.DataRootPath, @"db\my.ini");

            // Binary logging settings are removed only when present, so a file without them is not
            // touched for these keys.
            var logBin = IniAccess.GetString(cfgPath, "mysqld", "log-bin", "");
            if (!string.IsNullOrWhiteSpace(logBin))
            {
                IniAccess.DelKey(cfgPath, "mysqld", "log-bin");
            }

            var binlogFormat = IniAccess.GetString(cfgPath, "mysqld", "binlog_format", "");
            if (!string.IsNullOrWhiteSpace(binlogFormat))
            {
                IniAccess.DelKey(cfgPath, "mysqld", "binlog_format");
            }

            // Each WriteString sets one key to a fixed value, overwriting whatever the file held.
            // The server reads the file only at start, hence the restart at the end.
            IniAccess.WriteString(cfgPath, "mysqld", "max_connections", "200");
            IniAccess.WriteString(cfgPath, "mysqld", "innodb_thread_concurrency", "20");
            IniAccess.WriteString(cfgPath, "mysqld", "bind-address", "127.0.0.1");
            IniAccess.WriteString(cfgPath, "mysqld", "performance_schema_max_table_instances", "100");
            IniAccess.WriteString(cfgPath, "mysqld", "table_definition_cache", "400");
            IniAccess.WriteString(cfgPath, "mysqld", "table_open_cache", "128");

            IniAccess.WriteString(cfgPath, "mysqld", "connect_timeout", "120");
            IniAccess.WriteString(cfgPath, "mysqld", "net_read_timeout", "120");
            IniAccess.WriteString(cfgPath, "mysqld", "net_write_timeout", "120");

            IniAccess.WriteString(cfgPath, "mysqld", "tmp_table_size", "256M");
            IniAccess.WriteString(cfgPath, "mysqld", "innodb_log_buffer_size", "2M");            
            IniAccess.WriteString(cfgPath, "mysqld", "innodb_log_file_size", "4M");
            IniAccess.WriteString(cfgPath, "mysqld", "myisam_max_sort_file_size", "2G");


            string rootPath = Path.Combine(SysConfig.DataRootPath, "db");
            string dataPath = Path.Combine(rootPath, "data");
            // Backslashes become forward slashes because MySQL option files treat a backslash as
            // an escape character.
            IniAccess.WriteString(cfgPath, "mysqld", "basedir", rootPath.Replace("\\", "/"));
            IniAccess.WriteString(cfgPath, "mysqld", "datadir", dataPath.Replace("\\", "/"));
            string tmpPath = Path.Combine(dataPath, "tmp");

            // The temp directory is created before tmpdir points to it, so the server can start
            // with that setting.
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
            IniAccess.WriteString(cfgPath, "mysqld", "tmpdir", tmpPath.Replace("\\", "/"));

            // Stop, wait one second, start, wait one and a half seconds. The waits are fixed and
            // do not check whether the service actually stopped or started.
            ServiceHelper.StopService(serviceName);
            Thread.Sleep(1000);
            ServiceHelper.StartService(serviceName);
            Thread.Sleep(1500);        
        }

        /// <summary>
        /// Issues the same CREATE TABLE three times. Once the table exists, later passes fail in
        /// MySQL and are only logged, so the net effect is one table.
        /// </summary>
        public void UpToV4_2_180518(string connString)
        {
            for (var i = 0; i < 3; i++)
            {
                var cmdText =
                    " CREATE TABLE `tradeattr` (\r\n" +
                    "  `TradeNo` bigint(20) NOT NULL COMMENT '订单号',\r\n" +
                    "  `CutoffMinutes` bigint(20) NOT NULL COMMENT '截单的时间到分钟',\r\n" +
                    "  `ThreePlTiming` bit(1) NOT NULL COMMENT '3PL有时效的订单',\r\n" +
                    "  `CollectTime` datetime NOT NULL COMMENT '最晚揽收时间',\r\n" +
                    "  `EsDate` datetime NOT NULL COMMENT '预计送达时间（到天）',\r\n" +
                    "  `DeliveryCps` varchar(100) NOT NULL COMMENT '应派送CP 多个已逗号分隔 ',\r\n" +
                    "  `DeliveryTime` datetime NOT NULL COMMENT '最晚发货时间',\r\n" +
                    "  `SignTime` datetime NOT NULL COMMENT '最晚签收时间',\r\n" +
                    "  `ErpHold` varchar(50) NOT NULL,\r\n" +
                    "  `TmallDelivery` bit(1) NOT NULL COMMENT '是否是天猫直送',\r\n" +
                    "  `EsTime` int(11) NOT NULL COMMENT '相对时间 0:当日达 1:次日达 2:隔日达 3:三日达 4:四日达',\r\n" +
                    "  `CnService` varchar(100) NOT NULL COMMENT '菜鸟服务类型  当日达、次日达，80，当日达、81次日达，84多日达',\r\n" +
                    "  `SendTime` datetime NOT NULL COMMENT '最晚派送时间',\r\n" +
                    "  PRIMARY KEY (`TradeNo`)\r\n" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Each pass runs the ALTER and the CREATE through separate ExecuteSql calls, so a failure
        /// of one does not stop the other.
        /// </summary>
        public void UpToV4_2_171102(string connString)
        {
            for (var i = 0; i < 3; i++)
            {
                var cmdText =
                    " ALTER TABLE `userdlyforms` " +
                    "ADD COLUMN `branchCode`  varchar(100)  NOT NULL DEFAULT '' COMMENT '网点编码';";
                ExecuteSql(connString, cmdText);
                
                cmdText =
                    "CREATE TABLE `tradeexpand` (\r\n" +
                    "  `TradeNo` varchar(100) NOT NULL,\r\n" +
                    "  `Content` mediumtext NOT NULL,\r\n" +
                    "  PRIMARY KEY (`TradeNo`)\r\n" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8;\r\n";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Creates tb_sku with an index on CreateTime; repeat passes fail as the table exists and
        /// are logged.
        /// </summary>
        public void UpToV4_2_171012(string connString)
        {
            for (var i = 0; i < 3; i++)
            {
                var cmdText =
                    " CREATE TABLE `tb_sku` (\r\n" +
                    "  `Oid` bigint(20) NOT NULL,\r\n" +
                    "  `SkuId` bigint(20) NOT NULL,\r\n" +
                    "  `CreateTime` bigint(20) NOT NULL,\r\n" +
                    "  PRIMARY KEY (`Oid`),\r\n" +
                    "  KEY `idx_tb_sku_createtime` (`CreateTime`) USING BTREE\r\n" +
                    ") ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Three independent statements per pass; on later passes all three fail on the existing
        /// tables and column and are only logged.
        /// </summary>
        public void UpToV4_2_170726(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                string sql =
" CREATE TABLE `invoice` (\r\n" +
"  `TradeNo` varchar(150) NOT NULL COMMENT '平台类型+订单号+2位数字',\r\n" +
"  `PlatformTid` varchar(100) NOT NULL COMMENT '订单号',\r\n" +
"  `ShopIdent` varchar(50) NOT NULL,\r\n" +
"  `SerialNo` varchar(100) NOT NULL COMMENT '流水号',\r\n" +
"  `PlatformCode` varchar(50) NOT NULL COMMENT '电商平台代码',\r\n" +
"  `InvoiceDate` bigint(20) NOT NULL COMMENT '开票时间',\r\n" +
"  `FilePath` varchar(300) NOT NULL COMMENT '下载电子发票路径',\r\n" +
"  `PayeeRegisterNo` varchar(500) NOT NULL,\r\n" +
"  `InvoiceNo` varchar(300) NOT NULL COMMENT '发票号码',\r\n" +
"  `PayerRegisterNo` varchar(300) NOT NULL COMMENT '买家税号',\r\n" +
"  `PayerName` varchar(200) NOT NULL COMMENT '买家抬头',\r\n" +
"  `Memo` varchar(300) NOT NULL COMMENT '买家备注',\r\n" +
"  `Status` int(11) NOT NULL COMMENT '开票申请状态，0=已拒绝，1=申请中，2=已同意',\r\n" +
"  `TriggerStatus` varchar(50) NOT NULL COMMENT '开票申请的触发类型，buyer_payed=卖家已付款，sent_goods=卖家已发货，buyer_confirm=买家确认收货，refund_seller_confirm=卖家同意退款，invoice_supply=买家申请补开发票，invoice_change=买家申请改',\r\n" +
"  `IvoiceKind` int(11) NOT NULL,\r\n" +
"  `BusinessType` int(11) NOT NULL,\r\n" +
"  `InvoiceType` int(11) NOT NULL COMMENT '发票(开票)类型，蓝票blue,红票red，默认blue',\r\n" +
"  `InvoiceAmount` decimal(20,0) NOT NULL COMMENT '开票金额',\r\n" +
"  `SumPrice` decimal(20,0) NOT NULL COMMENT '不含税总金额',\r\n" +
"  `SumTax` decimal(20,0) NOT NULL,\r\n" +
"  `LastModify` bigint(20) NOT NULL,\r\n" +
"  `InvoiceItems` varchar(4096) NOT NULL COMMENT 'json并压缩的发票明细',\r\n" +
"  `QrCode` varchar(500) NOT NULL,\r\n" +
"  `DeviceNo` varchar(300) NOT NULL COMMENT '税控设备编号(新版电子发票有)',\r\n" +
"  `AntiFakeCode` varchar(300) NOT NULL COMMENT '防伪码',\r\n" +
"  `InvoiceCode` varchar(300) NOT NULL COMMENT '发票代码',\r\n" +
"  `CipherText` varchar(500) NOT NULL,\r\n" +
"  PRIMARY KEY (`TradeNo`),\r\n" +
"  KEY `PlatformCode_TradeNo_Index` (`PlatformTid`,`PlatformCode`),\r\n" +
"  KEY `SerialNo_Index` (`SerialNo`),\r\n" +
"  KEY `LastModify_Index` (`LastModify`)\r\n" +
") ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, sql);

                sql =
"CREATE TABLE `invoicesetting` (\r\n" +
"  `ShopIdent` varchar(50) NOT NULL,\r\n" +
"  `PlatformCode` varchar(50) NOT NULL COMMENT '电商平台代码。淘宝：taobao，天猫：tmall',\r\n" +
"  `PayeeAddress` varchar(300) NOT NULL COMMENT '开票方地址',\r\n" +
"  `PayeeName` varchar(300) NOT NULL COMMENT '开票方名称(公司名称或店铺名称等)',\r\n" +
"  `PayeeOperator` varchar(100) NOT NULL COMMENT '开票人',\r\n" +
"  `PayeeRegisterNo` varchar(300) NOT NULL COMMENT '税号',\r\n" +
"  `CreateDate` bigint(20) NOT NULL,\r\n" +
"  `LastModify` bigint(20) NOT NULL,\r\n" +
"  `InvoiceShopIdent` varchar(50) NOT NULL,\r\n" +
"  PRIMARY KEY (`ShopIdent`)\r\n" +
") ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, sql);

                // Adds BuyerTaxNo with default '' so existing trade rows receive an empty value.
                sql = " ALTER TABLE `trade` ADD COLUMN `BuyerTaxNo`  varchar(64)  NOT NULL DEFAULT '' COMMENT '发票税号'; ";
                ExecuteSql(connString, sql);
            }
        }

        /// <summary>
        /// Adds three trade columns and creates smartrecords; the loop repeats the four statements,
        /// and repeats fail quietly.
        /// </summary>
        public void UpToV4_2_170509(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " ALTER TABLE `trade` ADD COLUMN `CodeValue`  varchar(100)  NOT NULL DEFAULT '' COMMENT '服务编码'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `trade` ADD COLUMN `CodeTitle`  varchar(100)  NOT NULL DEFAULT '' COMMENT '服务标题'; ";
                ExecuteSql(connString, cmdText);

                // IsSmart is nullable with default 0, unlike the two NOT NULL text columns above.
                cmdText = " ALTER TABLE `trade` ADD COLUMN `IsSmart`  bit(1) DEFAULT b'0' COMMENT '是否是智能发货'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " CREATE TABLE `smartrecords` (\r\n "+
            "                    `Id` bigint(20) NOT NULL,\r\n "+
            "                     `DlyBillNo` varchar(100) NOT NULL,\r\n "+
            "                    `CpCode` varchar(100) NOT NULL,\r\n "+
            "                    `DlyCorp` varchar(100) NOT NULL,\r\n "+
            "                    `TradeNo` varchar(150) NOT NULL,\r\n "+
            "                    `CreateTime` datetime NOT NULL,\r\n "+
            "                     `IsSuccess` bit(1) NOT NULL,\r\n "+
            "                    `Desc` varchar(500) NOT NULL,\r\n "+
            "                    `ShopType` varchar(50) NOT NULL,\r\n "+
            "                    PRIMARY KEY (`Id`),\r\n "+
            "                    KEY `tradeNo_index` (`TradeNo`)\r\n "+
            "                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Adds two NOT NULL text columns to trade with default '', so existing rows get empty
        /// values.
        /// </summary>
        public void UpToV4_2_161031(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " ALTER TABLE `trade` ADD COLUMN `MGJType`  varchar(100)  NOT NULL DEFAULT '' COMMENT '蘑菇街订单类型'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `trade` ADD COLUMN `DataJson`  varchar(500)  NOT NULL DEFAULT '' COMMENT '临时JSON数据'; ";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Four column additions on three tables, then the jdareas table; each statement succeeds
        /// or fails independently.
        /// </summary>
        public void UpToV4_2_161013(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " ALTER TABLE `userdlyforms` ADD COLUMN `IsShowTopLogo`  bit(1) DEFAULT b'0' COMMENT '是否显示顶部Logo'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `userdlyforms` ADD COLUMN `IsShowBottomLogo`  bit(1) DEFAULT b'0' COMMENT '是否显示顶底部Logo'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `trade` ADD COLUMN `RouteCode` varchar(50)  DEFAULT '' COMMENT '分拣码'; ";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `shop` ADD COLUMN `CustomerCode` varchar(255) NOT NULL DEFAULT '' COMMENT 'JD快递授权码'; ";
                ExecuteSql(connString, cmdText);

                cmdText =
                    "CREATE TABLE `jdareas` (\r\n" +
                    "                `AreaId` int(11) NOT NULL,\r\n" +
                    "                `Status` int(11) NOT NULL,\r\n" +
                    "                `AreaName` varchar(100) NOT NULL,\r\n" +
                    "                 `Level` int(11) NOT NULL,\r\n" +
                    "                 `ParentId` int(11) NOT NULL,\r\n" +
                    "                 PRIMARY KEY (`AreaId`),\r\n" +
                    "                KEY `Index_AreaName` (`AreaName`)\r\n" +
                    "                ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }

        }

        /// <summary>
        /// Adds SellerIdV2 with default 0 so existing shop rows get 0.
        /// </summary>
        public void UpToV4_2_160512(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " ALTER TABLE `shop` ADD COLUMN `SellerIdV2` bigint(20) NOT NULL DEFAULT 0 COMMENT '淘宝SellerId'; ";
                ExecuteSql(connString, cmdText);
            }

        }

        /// <summary>
        /// Creates three tables without IF NOT EXISTS and adds shop.OrderByNo; on the second and
        /// third passes each statement fails and is logged.
        /// </summary>
        public void UpToV4_1_160310(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText =
                    " CREATE TABLE `tradefilter` (\r\n" +
                        "  `GroupId` int(10) NOT NULL AUTO_INCREMENT COMMENT '自增组ID',\r\n" +
                        "  `ShopId` int(10) NOT NULL COMMENT '店铺ID',\r\n" +
                        "  `GroupName` varchar(100) NOT NULL DEFAULT '' COMMENT '组名',\r\n" +
                        "  `IsLeafNode` bit(1) NOT NULL COMMENT '是否是叶节点',\r\n" +
                        "  `ParentId` int(10) NOT NULL COMMENT '父节点ID',\r\n" +
                        "  `FilterSql` varchar(2000) NOT NULL DEFAULT '' COMMENT '查询语句条件',\r\n" +
                        "  `Level` int(10) NOT NULL COMMENT '节点层级',\r\n" +
                        "  `IsReadOnly` bit(1) NOT NULL DEFAULT b'0' COMMENT '是否是只读',\r\n" +
                        "  `Desc` varchar(200) NOT NULL DEFAULT '' COMMENT '节点描述',\r\n" +
                        "  PRIMARY KEY (`GroupId`),\r\n" +
                        "  KEY `INDEX_ShopId` (`ShopId`,`ParentId`,`GroupName`) USING BTREE\r\n" +
                        ") ENGINE=InnoDB AUTO_INCREMENT=56 DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);

                cmdText =
                    " CREATE TABLE `dlyoperaterecords` (\r\n" +
                        "  `id` bigint(20) NOT NULL AUTO_INCREMENT,\r\n" +
                        "  `ShopType` varchar(30) NOT NULL COMMENT '店铺类型',\r\n" +
                        "  `ShopIdent` varchar(50) NOT NULL COMMENT '店铺账号',\r\n" +
                        "  `TradeNo` varchar(100) NOT NULL COMMENT '订单号',\r\n" +
                        "  `DlyForm` varchar(100) NOT NULL COMMENT '模板名称',\r\n" +
                        "  `DlyBillNo` varchar(120) NOT NULL COMMENT '面单号',\r\n" +
                        "  `CreateDate` bigint(20) NOT NULL COMMENT '创建日期',\r\n" +
                        "  `OperateType` tinyint(1) NOT NULL COMMENT '操作类型',\r\n" +
                        "  `Status` tinyint(1) NOT NULL COMMENT '操作状态',\r\n" +
                        "  PRIMARY KEY (`id`),\r\n" +
                        "  KEY `Idx_dlyoperaterecords_tradeNo` (`ShopType`,`ShopIdent`,`TradeNo`),\r\n" +
                        "  KEY `Idx_dlyoperaterecords_createDate` (`CreateDate`),\r\n" +
                        "  KEY `Idx__dlyoperaterecords_operate` (`ShopType`,`ShopIdent`,`OperateType`)\r\n" +
                        ") ENGINE=InnoDB AUTO_INCREMENT=312 DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);


                cmdText =
                    "CREATE TABLE `importtradeno` (\r\n" +
                        "  `Id` bigint(30) NOT NULL AUTO_INCREMENT,\r\n" +
                        "  `IsEnable` bit(1) DEFAULT NULL,\r\n" +
                        "  `DlyNo` varchar(100) NOT NULL COMMENT '面单号',\r\n" +
                        "  `DlyForm` varchar(100) NOT NULL COMMENT '模板名称',\r\n" +
                        "  PRIMARY KEY (`Id`)\r\n" +
                        ") ENGINE=InnoDB AUTO_INCREMENT=275 DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);

                cmdText = " ALTER TABLE `shop` ADD COLUMN `OrderByNo` SMALLINT DEFAULT 0; ";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Runs the 150728 body again, three more passes, for clients at or below 4.0.151029.0.
        /// </summary>
        public void UpToV4_0_151029(string connString)
        {
            UpToV4_0_150728(connString);
        }

        /// <summary>
        /// Renames three region rows by RegionId and widens SellCode in goods and orderhistory. The
        /// UPDATEs give the same result on every pass.
        /// </summary>
        public void UpToV4_0_151020(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " UPDATE region set `Name` = '富阳区' where RegionId = 330183 ";
                ExecuteSql(connString, cmdText);

                cmdText = " UPDATE region SET `Name` = '栾城区' WHERE RegionId = 130124 ";
                ExecuteSql(connString, cmdText);

                cmdText = " update region set `Name` = '上虞区' where RegionId = 330682 ";
                ExecuteSql(connString, cmdText);

                // Long-running ALTERs get their own limits: 100 seconds for goods and 180 for
                // orderhistory.
                cmdText = " ALTER TABLE `goods` Modify `SellCode` varchar(100) DEFAULT NULL;  ";
                ExecuteSqlWithTimeout(connString, cmdText, 100);

                cmdText = " ALTER TABLE `orderhistory` Modify `SellCode` varchar(100) DEFAULT NULL; ";
                ExecuteSqlWithTimeout(connString, cmdText, 180);
            }
        }

        /// <summary>
        /// Creates notice, which has a unique key on type, account and message id, and adds a
        /// FontStyle column to shippingsetting.
        /// </summary>
        public void UpToV4_0_150826(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = " CREATE TABLE `notice` (\r\n "+
                        "                        `Id` int(11) NOT NULL AUTO_INCREMENT,\r\n "+
                        "                        `NoticeType` varchar(50) NOT NULL DEFAULT '',\r\n "+
                        "                        `Account` varchar(50) NOT NULL DEFAULT '',\r\n "+
                        "                        `MsgId` bigint(20) NOT NULL,\r\n "+
                        "                        `MsgJson` varchar(4000) DEFAULT '',\r\n "+
                        "                        `IsReader` bit(1) DEFAULT b'0',\r\n "+
                        "                        `ExpireTime` datetime DEFAULT NULL,\r\n "+
                        "                            PRIMARY KEY (`Id`),\r\n "+
                        "                         UNIQUE KEY `idx_notic` (`NoticeType`,`Account`,`MsgId`) USING BTREE\r\n "+
                        "                        ) ENGINE=InnoDB AUTO_INCREMENT=21 DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);

                cmdText = "ALTER TABLE `shippingsetting` ADD COLUMN `FontStyle` varchar(20) DEFAULT'斜体';";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Adds two bit columns to shippingsetting and creates printrecords with an index on
        /// TradeNo.
        /// </summary>
        public void UpToV4_0_150728(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = "ALTER TABLE `shippingsetting` ADD COLUMN `CreateDate` bit DEFAULT b'0';";
                ExecuteSql(connString, cmdText);

                cmdText = "ALTER TABLE `shippingsetting` ADD COLUMN `ProductURL` bit DEFAULT b'0';";
                ExecuteSql(connString, cmdText);

                cmdText = "CREATE TABLE `printrecords` (\r\n" +
                              "  `ID` int(4) NOT NULL AUTO_INCREMENT COMMENT '打印编号(自增)',\r\n" +
                              "  `DlyCorpCode` varchar(20) DEFAULT NULL COMMENT '物流公司编码',\r\n" +
                              "  `DlyCorp` varchar(100) DEFAULT NULL COMMENT '物流公司',\r\n" +
                              "  `DlyBillNo` varchar(100) NOT NULL COMMENT '快递单号',\r\n" +
                              "  `ReceiverAddress` varchar(255) NOT NULL COMMENT '收货地址',\r\n" +
                              "  `BillType` varchar(20) NOT NULL COMMENT '单据类型',\r\n" +
                              "  `MergeBillNo` varchar(500) DEFAULT NULL COMMENT '合单编号',\r\n" +
                              "  `IsMerge` bit(1) NOT NULL COMMENT '是否合单',\r\n" +
                              "  `PrintNo` varchar(255) NOT NULL COMMENT '打印编号',\r\n" +
                              "  `TradeNo` varchar(100) NOT NULL COMMENT '订单号',\r\n" +
                              "  `CreateTime` datetime NOT NULL COMMENT '创建时间',\r\n" +
                              "  PRIMARY KEY (`ID`),\r\n" +
                              "  KEY `Idx_PrintRecord_TradeNo` (`TradeNo`) USING BTREE\r\n" +
                              ") ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Empties smartwltrades; repeating the TRUNCATE leaves the same empty table.
        /// </summary>
        public void UpToV4_0_150617(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                var cmdText = "TRUNCATE TABLE `smartwltrades`";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// Adds PackageCenter code and name columns to Trade and Package and ensures smartwltrades
        /// exists.
        /// </summary>
        public void UpToV4_0_150513(string connString)
        {
            for (int i = 0; i < 3; i++)
            {
                // The Trade ALTERs use a 180-second limit; the Package ALTERs below use the
                // default.
                var cmdText = "ALTER TABLE `Trade` ADD COLUMN `PackageCenterCode` VARCHAR (50);";
                ExecuteSqlWithTimeout(connString, cmdText, 180);

                cmdText = "ALTER TABLE `Trade` ADD COLUMN `PackageCenterName` VARCHAR (50);";
                ExecuteSqlWithTimeout(connString, cmdText, 180);

                cmdText = "ALTER TABLE `Package` ADD COLUMN `PackageCenterCode` VARCHAR (50);";
                ExecuteSql(connString, cmdText);

                cmdText = "ALTER TABLE `Package` ADD COLUMN `PackageCenterName` VARCHAR (50);";
                ExecuteSql(connString, cmdText);

                // IF NOT EXISTS makes the second and third passes succeed without creating
                // anything.
                cmdText =
                    "CREATE TABLE IF NOT EXISTS `smartwltrades` (\r\n" +
                    "  `TradeNo` varchar(60) NOT NULL COMMENT '订单号',\r\n" +
                    "  `IsSubmit` bit(1) NOT NULL COMMENT '是否提交',\r\n" +
                    "  `SmartwlTime` datetime NOT NULL COMMENT '智选物流时间',\r\n" +
                    "  PRIMARY KEY (`TradeNo`),\r\n" +
                    "  KEY `Idx_SmartwlTrades_SmartwlTime` (`SmartwlTime`) USING BTREE\r\n" +
                    ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";
                ExecuteSql(connString, cmdText);
            }
        }

        /// <summary>
        /// 更新索引(解决客户端性能很慢的问题)
        /// </summary>
        public void UpToV4_0_150131(string connString)
        {
            // Indexes the TradeNo column that the 141029 step added; this step runs once, outside
            // any loop.
            string cmdText = "CREATE INDEX `Idx_TradeTraceStatus_TradeNo` ON `TradeTraceStatus` (`TradeNo`);";
            ExecuteSql(connString, cmdText);

            cmdText = "ALTER TABLE `Order` Modify `SellCode` varchar(100) DEFAULT NULL;";
            ExecuteSql(connString, cmdText);

            cmdText = "ALTER TABLE `Order` Modify `StockCode` varchar(100) DEFAULT NULL;";
            ExecuteSql(connString, cmdText);

            //自定义记忆查询
            cmdText = "UPDATE appconfig SET CKey = '__UserSetParams__' WHERE CKey = '_UserSetParams_';";
            // Rows already stored under the new key are not changed; only rows with the old key
            // are renamed.
            ExecuteSql(connString, cmdText);
        }

        /// <summary>
        /// Runs each statement once. Every CREATE INDEX or ADD COLUMN that already exists fails and
        /// is logged without stopping the statements after it.
        /// </summary>
        public void UpToV4_0_141231(string connString)
        {
            // Trade表需要更新，增加字段，更新 大小包 相关表
            string cmdText = "ALTER TABLE `Trade` ADD COLUMN `MailnoPosition` VARCHAR (50);";
            // MailnoPosition is nullable with no default, so existing rows get NULL.
            ExecuteSql(connString, cmdText);

            cmdText = "CREATE INDEX `Idx_Trade_CreateTime` ON `Trade` (`CreateTime`);";
            ExecuteSql(connString, cmdText);

            cmdText = "CREATE INDEX `Idx_Trade_PayTime` ON `Trade` (`PayTime`);";
            ExecuteSql(connString, cmdText);

            cmdText = "CREATE INDEX `Idx_Trade_MergedId` ON `Trade` (`MergedId`);";
            ExecuteSql(connString, cmdText);

            // IF NOT EXISTS leaves an existing MergedTrade untouched, including its columns.
            cmdText =
                "CREATE TABLE IF NOT EXISTS `MergedTrade` (\r\n" +
                "  `MergedId` bigint NOT NULL AUTO_INCREMENT COMMENT '合单ID',\r\n" +
                "  `ShopId` int(11) DEFAULT NULL,\r\n" +
                "  `ShopType` varchar(30) COMMENT '店铺类型',\r\n" +
                "  `BuyerIdent` varchar(50) DEFAULT NULL COMMENT '买家账号（旺旺、QQ）',\r\n" +
                "  `ReceiverName` varchar(50) DEFAULT NULL COMMENT '收货人姓名',\r\n" +
                "  `ReceiverState` varchar(50) DEFAULT NULL COMMENT '收货人省',\r\n" +
                "  `ReceiverCity` varchar(50) DEFAULT NULL COMMENT '收货人市',\r\n" +
                "  `ReceiverDistrict` varchar(50) DEFAULT NULL COMMENT '收货人区',\r\n" +
                "  `ReceiverAddress` varchar(255) DEFAULT NULL COMMENT '收货人详细地址',\r\n" +
                "  `ReceiverZip` varchar(50) DEFAULT NULL COMMENT '邮编',\r\n" +
                "  `ReceiverMobile` varchar(80) DEFAULT NULL COMMENT '手机',\r\n" +
                "  `ReceiverPhone` varchar(30) DEFAULT NULL COMMENT '电话',\r\n" +
                "  `RegionId` int(11) DEFAULT NULL COMMENT '区域ID',\r\n" +
                "  `CreateTime` datetime NOT NULL DEFAULT now() COMMENT '结转时间',\r\n" +
                "  `Type` varchar(50) NOT NULL DEFAULT '' COMMENT '订单类型(cod等)',\r\n" +
                "  `Status` tinyint NOT NULL DEFAULT 0 COMMENT '大包状态',\r\n" +
                "  `MergedCode` varchar(50) NOT NULL DEFAULT '' COMMENT '合单规则识别码',\r\n" +
                "  PRIMARY KEY (`MergedId`),\r\n" +
                "  KEY `Idx_MergedTrade_Type` (`Type`),\r\n" +
                "  KEY `Idx_MergedTrade_ShopId` (`ShopId`),\r\n" +
                "  KEY `Idx_MergedTrade_BuyerIdent` (`BuyerIdent`),\r\n" +
                "  KEY `Idx_MergedTrade_CreateTime` (`CreateTime`)\r\n" +
                ") ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='大包(合并的交易)';";
            ExecuteSql(connString, cmdText);

            cmdText =
                "CREATE TABLE IF NOT EXISTS `Package` (\r\n" +
                "  `PackageId` bigint NOT NULL AUTO_INCREMENT,\r\n" +
                "  `MergedId` bigint NOT NULL COMMENT '合单ID',\r\n" +
                "  `InvoiceTitle` varchar(255) NOT NULL DEFAULT '' COMMENT '发票抬头',\r\n" +
                "  `DiscountFee` float NOT NULL DEFAULT 0 COMMENT '订单折扣',\r\n" +
                "  `PayFeeTotal` float NOT NULL DEFAULT 0 COMMENT '费用合计',\r\n" +
                "  `PostFee` float NOT NULL DEFAULT 0 COMMENT '邮费',\r\n" +
                "  `TotalCash` float NOT NULL DEFAULT 0 COMMENT '实收现金',\r\n" +
                "  `SellerRecv` float NOT NULL DEFAULT 0 COMMENT '实收金额',\r\n" +
                "  `BuyerRecvRefund` float NOT NULL DEFAULT 0 COMMENT '退款金额',\r\n" +
                "  `GoodsAmount` int(11) NOT NULL DEFAULT 0 COMMENT '商品总数量',\r\n" +
                "  `GoodsMoney` float NOT NULL DEFAULT 0 COMMENT '商品总金额',\r\n" +
                "  `PrintNo` bigint NOT NULL DEFAULT -1 COMMENT '打印编号',\r\n" +
                "  `DlyBillStatus` tinyint NOT NULL DEFAULT 0 COMMENT '快递单打印状态',\r\n" +
                "  `ShipBillStatus` tinyint NOT NULL DEFAULT 0 COMMENT '发货单打印状态',\r\n" +
                "  `ShipStatus` tinyint NOT NULL DEFAULT 0 COMMENT '淘打发货状态',\r\n" +
                "  `DlyCorpCode` varchar(20) NOT NULL DEFAULT '' COMMENT '物流公司编号',\r\n" +
                "  `DlyCorp` varchar(50) NOT NULL DEFAULT '' COMMENT '物流公司名称',\r\n" +
                "  `DlyBillNo` varchar(50) NOT NULL DEFAULT '' COMMENT '快递单号',\r\n" +
                "  `MailnoPosition` VARCHAR (50),\r\n" +
                "  `DlyForm` varchar(50) NOT NULL DEFAULT '' COMMENT '快递单面单',\r\n" +
                "  `GoodsTitle` varchar(255) NOT NULL DEFAULT '' COMMENT '商品名',\r\n" +
                "  `RefundStatus` tinyint NOT NULL DEFAULT 0 COMMENT '退款状态',\r\n" +
                "  `CodFee` float NOT NULL DEFAULT 0 COMMENT '货到付款服务费',\r\n" +
                "  `CodStatus` varchar(50) NOT NULL DEFAULT '' COMMENT '货到付款状态',\r\n" +
                "  `Memo1` varchar(255) NOT NULL DEFAULT '' COMMENT '便签1',\r\n" +
                "  `Memo2` varchar(255) NOT NULL DEFAULT '' COMMENT '便签2',\r\n" +
                "  `IsDelete` bit(1) DEFAULT b'0',\r\n" +
                "  `ConsignTime` datetime DEFAULT NULL COMMENT '标记发货时间',\r\n" +
                "  `LastUpdateTime` datetime DEFAULT NULL COMMENT '修改时间',\r\n" +
                "  `Status` tinyint NOT NULL DEFAULT 0 COMMENT '包裹状态',\r\n" +
                "  `IssueStatus` tinyint NOT NULL DEFAULT 0 COMMENT '异常状态',\r\n" +
                "  PRIMARY KEY (`PackageId`),\r\n" +
                "  KEY `Idx_Package_DlyBillStatus` (`DlyBillStatus`),\r\n" +
                "  KEY `Idx_Package_ShipBillStatus` (`ShipBillStatus`),\r\n" +
                "  KEY `Idx_Package_ShipStatus` (`ShipStatus`),\r\n" +
                "  KEY `Idx_Package_MergedId` (`MergedId`)\r\n" +
                ") ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='包裹';";
            // Package is created with MailnoPosition already included.
            ExecuteSql(connString, cmdText);

            // 包裹明细
            cmdText =
                "CREATE TABLE IF NOT EXISTS `PackageItem` (\r\n" +
                "  `ItemId` bigint NOT NULL AUTO_INCREMENT,\r\n" +
                "  `PackageId` bigint NOT NULL,\r\n" +
                "  `TradeId` bigint NOT NULL,\r\n" +
                "  `OrderId` bigint NOT NULL,\r\n" +
                "  `GoodsId` varchar(50) NOT NULL DEFAULT '' COMMENT '商品ID',\r\n" +
                "  `AdjustPrice` float NOT NULL DEFAULT 0 COMMENT '子订单调整价格(负值)',\r\n" +
                "  `DiscountFee` float NOT NULL DEFAULT 0 COMMENT '子订单折扣优惠(正值)',\r\n" +
                "  `DealCount` int(11) NOT NULL DEFAULT 0 COMMENT '商品数量',\r\n" +
                "  PRIMARY KEY (`ItemId`),\r\n" +
                "  KEY `Idx_Order_PackageId` (`PackageId`),\r\n" +
                "  KEY `Idx_Order_GoodsId` (`GoodsId`),\r\n" +
                "  KEY `Idx_Order_OrderGoods` (`TradeId`,`OrderId`,`GoodsId`)\r\n" +
                ") ENGINE=InnoDB AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='包裹明细';";
            ExecuteSql(connString, cmdText);

            // The view joins PackageItem with order and Trade, so it is created only after
            // PackageItem. A second CREATE VIEW fails because the view exists, and that failure is
            // logged.
            cmdText =
                "CREATE VIEW `v_PackageItem` AS\r\n" +
                "SELECT A.`ItemId`,A.`PackageId`,A.`TradeId`,A.`OrderId`,A.`GoodsId`,B.`SellCode`,B.`StockCode`,\r\n" +
                "   A.`AdjustPrice`,A.`DiscountFee`,B.`StockAttr`,B.`DealPrice`,A.`DealCount`,\r\n" +
                "   B.`ItemName` AS `GoodsName`,B.`RefundState`,B.`RefundStateDesc`,B.`OriginalName`,\r\n" +
                "   C.`TradeNo`,C.`BuyerRemark`,C.`SellerRemark`\r\n" +
                "FROM `PackageItem` A\r\n" +
                "INNER JOIN `order` B ON A.`OrderId` = B.`OrderId` AND A.`GoodsId`=B.`ItemCode`\r\n" +
                "INNER JOIN `Trade` C ON A.`TradeId` = C.`TradeId`;";
            ExecuteSql(connString, cmdText);

            // 物流检测
            cmdText =
                "CREATE TABLE `packagereachable` (\r\n" +
                "  `ReachableId` int(11) NOT NULL AUTO_INCREMENT,\r\n" +
                "  `SourceId` bigint(20) NOT NULL,\r\n" +
                "  `TargetId` bigint(20) NOT NULL,\r\n" +
                "  `UpdateTime` datetime NOT NULL,\r\n" +
                "  `CorpId` int(11) NOT NULL,\r\n" +
                "  `PartnerId` bigint(20) NOT NULL,\r\n" +
                "  `Reachable` int(11) NOT NULL,\r\n" +
                "  `ServiceType` bigint(20) NOT NULL,\r\n" +
                "  `ErrorCode` varchar(200) NOT NULL,\r\n" +
                "  PRIMARY KEY (`ReachableId`)\r\n" +
                ") ENGINE=MyISAM AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='包裹物流检测';";
            ExecuteSql(connString, cmdText);

            // 短信关联包裹
            cmdText =
                "CREATE TABLE `SMSentPackage` \r\n" +
                "(\r\n" +
                "	`SendId` BIGINT, \r\n" +
                "	`ShopId` INT,\r\n" +
                "	`PackageId` BIGINT\r\n" +
                ") ENGINE=MYISAM DEFAULT CHARSET=utf8 COMMENT='短信关联包裹';";
            ExecuteSql(connString, cmdText);
        }

        public void UpToV4_0_141202(string connString)
        {
            // Indexes the HisTradeId column produced by the rename in the 141029 step.
            string cmdText = "CREATE INDEX `Idx_OrderHistory_HisTradeId` ON `OrderHistory` (`HisTradeId`);";
            ExecuteSql(connString, cmdText);
        }

        /// <summary>
        /// 2014-10-29相关更新
        /// </summary>
        public void UpToV4_0_141029(string connString)
        {
            // Each statement in this step runs once through ExecuteSql, so one failure does not
            // stop the rest.
            string cmdText = "alter table `ShippingSetting` add column `PackageQRCode` bit DEFAULT 0 COMMENT '包裹二维码';";
            ExecuteSql(connString, cmdText);

            // After this rename, TradeId no longer exists, so rerunning the statement fails and is
            // only logged.
            cmdText = "ALTER TABLE `TradeHistory` CHANGE `TradeId` `HisTradeId` INT NOT NULL AUTO_INCREMENT;";
            ExecuteSql(connString, cmdText);

            cmdText = "ALTER TABLE `orderhistory` CHANGE `TradeId` `HisTradeId` BIGINT;";
            ExecuteSql(connString, cmdText);

            // java需要使用的ID
            cmdText = "ALTER TABLE `dzmddlybillno` ADD COLUMN `ShopID` INT(11) DEFAULT NULL;";
            ExecuteSql(connString, cmdText);

            // java需要使用的ID
            cmdText =
                "ALTER TABLE `dzmddlybillno` ADD COLUMN `IsShipped` BIT(1) DEFAULT b'0';\r\n" +
                "ALTER TABLE `dzmddlybillno` ADD COLUMN `CreateTime` DATETIME DEFAULT NOW();";
            ExecuteSql(connString, cmdText);

            cmdText =
                "ALTER TABLE `dzmddlybillnoguid` ADD COLUMN `ShopID` INT(11) DEFAULT NULL;\r\n" +
                "ALTER TABLE `dzmddlybillnoguid` ADD COLUMN `CreateTime` DATETIME DEFAULT NULL;";
            ExecuteSql(connString, cmdText);

            // 跨境订单需要使用
            cmdText = "alter table `Trade` add column `IssueStatus` tinyint NOT NULL DEFAULT 0 COMMENT '异常状态';";
            ExecuteSql(connString, cmdText);

            cmdText = "alter table `Trade` add column `IsNewAddr` bit(1) DEFAULT b'0' COMMENT '是否新收货地址';";
            ExecuteSql(connString, cmdText);

            // TbId defaults to 0, matching the 0 that SaveOneDlyCorp writes when no id can be
            // parsed.
            cmdText = "alter table `DlyCorp` add column `TbId` bigint NOT NULL DEFAULT 0 COMMENT '物流公司标识(淘宝)';";
            ExecuteSql(connString, cmdText);
            // 修改物流检测结果（必须保证有一个值）
            cmdText = "ALTER TABLE `reachable` modify COLUMN `CompanyId` bigint NOT NULL DEFAULT 0;";
            ExecuteSql(connString, cmdText);

            cmdText = "ALTER TABLE `reachable` modify COLUMN `RegMailNo` varchar(255) NOT NULL DEFAULT '';";
            ExecuteSql(connString, cmdText);

            // 订单列表、订单历史列表需要根据 trade.oid 查询 orderId
            cmdText = "ALTER TABLE `OrderHistory` MODIFY COLUMN `OrderId` BIGINT NOT NULL AUTO_INCREMENT;";
            ExecuteSql(connString, cmdText);

            // 跨境订单需要使用
            cmdText = "ALTER TABLE `TradeTraceStatus` ADD COLUMN `TradeNo` VARCHAR (100);";
            ExecuteSql(connString, cmdText);

            // 修复SellerId没有默认设置0
            cmdText = "UPDATE `Shop` SET `SellerId` = 0 WHERE `SellerId` IS NULL;";
            // NULL SellerId values are set to 0 before the next statement makes the column NOT
            // NULL, so no NULL rows remain when that constraint is applied.
            ExecuteSql(connString, cmdText);

            cmdText = "ALTER TABLE `Shop` MODIFY COLUMN `SellerId` bigint NOT NULL DEFAULT 0 COMMENT '淘宝用户ID';";
            ExecuteSql(connString, cmdText);
        }

        /// <summary>
        /// 2014-09-25相关更新
        /// </summary>
        public void UpToV4_0_140925_0(string connString)
        {
            // package 相关
            string cmdText =
                "CREATE TABLE IF NOT EXISTS `OpLog` (\r\n" +
                "  `OpLogId` bigint NOT NULL AUTO_INCREMENT,\r\n" +
                "  `OpId` bigint NOT NULL COMMENT '操作内容(包裹、订单等)的ID',\r\n" +
                "  `OpType` tinyint NOT NULL DEFAULT 0 COMMENT '操作类型(0：包裹，1：订单)',\r\n" +
                "  `OpDesc` varchar(255) DEFAULT NULL COMMENT '操作描述',\r\n" +
                "  `CreateTime` datetime NOT NULL DEFAULT now() COMMENT '操作时间',\r\n" +
                "  PRIMARY KEY (`OpLogId`)\r\n" +
                ") ENGINE=MyISAM AUTO_INCREMENT=1 DEFAULT CHARSET=utf8 COMMENT='操作日志';";
            // The OpLog table is created only if missing, so repeats succeed without change.
            ExecuteSql(connString, cmdText);
        }

        public void UpToV4_0_140909_0(string connString)
        {
            // trade 相关
            string cmdText = "alter table `Trade` add column `MergedId` bigint NOT NULL DEFAULT -1 COMMENT '合单ID';";
            // Existing trades get MergedId -1; the 141231 step indexes this column.
            ExecuteSql(connString, cmdText);

            // Four MODIFY statements in one command text, widening the Trade remark and invoice
            // columns.
            cmdText =
                "alter table `Trade` modify column `InvoiceContent` varchar(300) NOT NULL DEFAULT '' COMMENT '发票内容';\r\n" +
                "alter table `Trade` modify column `SellerRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '卖家备注';\r\n" +
                "alter table `Trade` modify column `TradeRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '订单备注';\r\n" +
                "alter table `Trade` modify column `BuyerRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '买家留言';";
            ExecuteSql(connString, cmdText);

            // order 相关 
            cmdText = "CREATE INDEX `Idx_Order_ItemCode` ON `order` (`ItemCode`);";
            // Indexes order.ItemCode; the v_PackageItem view joins on this column.
            ExecuteSql(connString, cmdText);

            cmdText =
                "alter table `Order` modify column `OriginalName` varchar(255) NOT NULL DEFAULT '' COMMENT '原商品名称';\r\n" +
                "alter table `Order` modify column `ItemName` varchar(255) NOT NULL DEFAULT '' COMMENT '商品简称';";
            ExecuteSql(connString, cmdText);

            // tradehistory相关
            cmdText =
                "alter table `TradeHistory` modify column `InvoiceContent` varchar(300) NOT NULL DEFAULT '' COMMENT '发票内容';\r\n" +
                "alter table `TradeHistory` modify column `SellerRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '卖家备注';\r\n" +
                "alter table `TradeHistory` modify column `TradeRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '订单备注';\r\n" +
                "alter table `TradeHistory` modify column `BuyerRemark` varchar(1000) NOT NULL DEFAULT '' COMMENT '买家留言';";
            ExecuteSql(connString, cmdText);

            // orderhistory相关
            cmdText =
                "alter table `OrderHistory` modify column `OriginalName` varchar(255) NOT NULL DEFAULT '' COMMENT '原商品名称';\r\n" +
                "alter table `OrderHistory` modify column `ItemName` varchar(255) NOT NULL DEFAULT '' COMMENT '商品简称';";
            ExecuteSql(connString, cmdText);
        }

        /// <summary>
        /// 2014-08-19相关更新
        /// </summary>
        public void UpToV4_0_140819_0(string connString)
        {
            // 监控数据变化

            string cmdText = "CREATE TABLE if not exists `TradeTraceStatus` (\r\n"+
	                            "`ID` bigint NOT NULL AUTO_INCREMENT, \r\n"+
	                            "`TradeId` int,\r\n"+
	                            "`CreateTime` datetime, \r\n"+
	                            "`Status` varchar (100),\r\n"+
	                            "PRIMARY KEY (`ID`)\r\n"+
                            ") ENGINE=MyISAM DEFAULT CHARSET=utf8 COMMENT='订单全链路订单进行状态记录';";
            // IF NOT EXISTS lets a repeated run pass over the creation.
            ExecuteSql(connString, cmdText);

            // A unique index allows at most one status row per TradeId. Creation fails and is
            // logged if the index exists or duplicate TradeIds are present.
            cmdText = "CREATE UNIQUE INDEX `Idx_TradeTraceStatus_TradeId` ON `TradeTraceStatus` (`TradeId`);";
            ExecuteSql(connString, cmdText);

            // 跨境订单需要使用进度查询，因此需要将详情表改成 MyISAM 类型
            cmdText = "ALTER TABLE `TradeTraceStatus` ENGINE=MyISAM;";
            // Converts the table if it exists with another engine; for a table already on MyISAM
            // the statement changes nothing.
            ExecuteSql(connString, cmdText);
            cmdText = "ALTER TABLE `CityCodes` ENGINE=MyISAM;";
            ExecuteSql(connString, cmdText);
            cmdText = "ALTER TABLE `DzmdDlyBillNo` ENGINE=MyISAM;";
            ExecuteSql(connString, cmdText);
            cmdText = "ALTER TABLE `DzmdDlyBillNoGuid` ENGINE=MyISAM;";
            ExecuteSql(connString, cmdText);
        }
        /// <summary>
        /// 2014-08-11相关更新
        /// </summary>
        public void UpToV4_0_140811_0(string connString)
        {
            // 解决【短信签名只包含一个]的问题

            string cmdText = "select SMSTemplateId,Content FROM SMSTemplate;";
            // Reads every template at once; a null or empty table skips the clean-up.
            var dt = MySqlHelperUtil.ExecuteDataTable(connString, CommandType.Text, cmdText.ToString());
            if(dt != null && dt.Rows.Count >0)
            {
                foreach(DataRow row in dt.Rows)
                {
                    var SMSTemplateId = MySqlHelperUtil.GetInt64(row,"SMSTemplateId");
                    var Content = MySqlHelperUtil.GetString(row, "Content");
                    if(!string.IsNullOrEmpty(Content))
                    {
                        // Only templates containing either bracket are rewritten. Example:
                        // "【X】text" becomes "Xtext".
                        if(Content.Contains("【") || Content.Contains("】"))
                        {
                            Content = Content.Replace("【","").Replace("】","");
                            // The new content is escaped and the id written as a number; each row
                            // gets its own UPDATE.
                            cmdText = string.Format("UPDATE `SMSTemplate` SET `Content` = '{0}' WHERE `SMSTemplateId`={1};",MySqlHelper.EscapeString(Content),SMSTemplateId);
                            ExecuteSql(connString, cmdText);
                        }
                    }
                }
            }

            // 创建表【短信签名
            cmdText = "CREATE TABLE if not exists `SmsSignature` (\r\n"+
                "  `SignatureId` int NOT NULL AUTO_INCREMENT ,\r\n"+
                "  `Content` VARCHAR(50) NOT NULL DEFAULT '' COMMENT '签名', \r\n"+
                "  `Review` bit NOT NULL DEFAULT 1 COMMENT '是否通过审核', \r\n"+
                "  `ExtendNo` varchar(30) NOT NULL DEFAULT '' COMMENT '签名标识',\r\n"+
                "  PRIMARY KEY (`SignatureId`)\r\n"+
                ") ENGINE=MyISAM DEFAULT CHARSET=utf8 COMMENT='短信签名';";
            ExecuteSql(connString, cmdText);

            // A unique index on Content, so two signatures with the same text cannot coexist.
            cmdText = "CREATE UNIQUE INDEX `Idx_SmsSignature_Content` ON `SmsSignature` (`Content`);";
            ExecuteSql(connString, cmdText);
        }

        /// <summary>
        /// 升级4.01-->4.02
        /// </summary>
        public void UpTo_0_140801_0(string connString)
        {
            // 解决菜鸟问题导致的 卖家昵称重复
            string cmdText = "UPDATE `Shop` SET `IsDeleted` = FALSE WHERE `IsDeleted` IS NULL;\r\n" +
                            "alter table `Shop` modify column `IsDeleted` bit NOT NULL DEFAULT 0;";
            // Sets NULL IsDeleted to FALSE before making the column NOT NULL with default 0, both
            // in one command text.
            ExecuteSql(connString, cmdText);

            #region java需要的改动
            cmdText = "CREATE TABLE if not exists `DzmdDlyBillNo` (\r\n" +
                      "  `ID` INT(10) NOT NULL AUTO_INCREMENT,\r\n" +
                      "  `DlyBillNo` VARCHAR(50) DEFAULT NULL,\r\n" +
                      "  `TBCode` VARCHAR(100) DEFAULT NULL,\r\n" +
                      "  PRIMARY KEY  (`ID`)\r\n" +
                      ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";
            // The MyISAM table is created only when missing; the 141029 step later adds ShopID,
            // IsShipped and CreateTime.
            ExecuteSql(connString, cmdText);

            cmdText = "CREATE TABLE if not exists `DzmdDlyBillNoGuid` (\r\n" +
                      " `ID` INT(10) NOT NULL AUTO_INCREMENT,\r\n" +
                      " `DlyBillNoGuid` VARCHAR(150) DEFAULT NULL,\r\n" +
                      " `DlyBillNo` VARCHAR(50) DEFAULT NULL,\r\n" +
                      " `TBCode` VARCHAR(100) DEFAULT NULL,\r\n" +
                      " PRIMARY KEY (`ID`)\r\n" +
                      ") ENGINE=MyISAM DEFAULT CHARSET=utf8;";
            // Created only when missing; the 141029 step later adds ShopID and CreateTime.
            ExecuteSql(connString, cmdText);

            cmdText = "CREATE TABLE if not exists `CityCodes` (\r\n" +
             " `ID` int (10) NOT NULL auto_increment,\r\n" +
             " `Province` VARCHAR (50) DEFAULT NULL,\r\n" +
             " `CityName` varchar (50) default NULL,\r\n" +
             " `CityCode` VARCHAR (10) DEFAULT NULL,\r\n" +
             " PRIMARY KEY (`ID`)\r\n" +
             ") ENGINE = MyISAM DEFAULT CHARSET = utf8;";
            // Created only when missing; the 140819 step converts its engine to MyISAM again.
            ExecuteSql(connString, cmdText);

            #endregion

            cmdText = "alter table `UserDlyForms` add column `IndexId` int  DEFAULT 0  COMMENT '排序号';";
            // Adds IndexId with default 0, so existing UserDlyForms rows get 0.
            ExecuteSql(connString, cmdText);
        }
    }
}
