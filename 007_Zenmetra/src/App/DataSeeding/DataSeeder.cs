/*
 * Prepares local data and database seed content: it resolves a data directory from a registry root
 * path or a configured fallback, encrypts files there in place, and runs decrypted SQL files
 * against the MySQL database. It also inserts default delivery company rows when rows with the
 * same name are absent. Each database method catches its own exceptions and returns an empty
 * string on success or an error message otherwise, so callers check the returned string rather
 * than catching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;

using log4net;
using Newtonsoft.Json;

using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using DlyCorp = Zenmetra.BLL.DlyCorp;
using DbAccess = Zenmetra.DAL.DbAccess;
// ReSharper disable once CheckNamespace
namespace App.DataSeeding
{
    /// <summary>
    /// Holds only static state and methods, so no instance is ever needed.
    /// </summary>
    class DataSeeder
    {
        #region 运行参数
        /// <summary>
        /// Convert.ToString turns a null registry result (missing key) into an empty string, which
        /// sends the next field to the configured fallback.
        /// </summary>
        private static readonly string AppRootPath = Convert.ToString(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRARELOR_BELRARIA", "_RootPath_", ""));

        /// <summary>
        /// Static initializers run in textual order, so this must stay below AppRootPath or it
        /// would read that field while it is still null.
        /// </summary>
        private static readonly string LocalDataRootPath = string.IsNullOrEmpty(AppRootPath)
            ? SysConfig.DataRootPath
            : Path.Combine(AppRootPath, LookupString(21374));
        /// <summary>
        /// Every file method below works against this single directory, derived once when the class
        /// is first touched.
        /// </summary>
        private static readonly string DataDirPath = Path.Combine(LocalDataRootPath, LookupString(60474));
        /// <summary>
        /// Inside a static initializer, GetCurrentMethod().DeclaringType is this class, so log
        /// entries are tagged with DataSeeder.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly DlyCorp DlyCorpBll = new DlyCorp();
        #endregion

        /// <summary>
        /// Resolves path fragments and message templates by numeric id so the literals stay out of
        /// this file.
        /// </summary>
        private static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        #region 初始换功能
        /// <summary>
        /// Overwrites each file in the data directory with its encrypted text and does not look in
        /// subdirectories; the input must be plaintext, since a second run would encrypt the
        /// already encrypted content again.
        /// </summary>
        internal static void ReencryptDataFiles()  //加密数据目录中的文件
        {
            string[] dataFiles = Directory.GetFiles(DataDirPath);
            for (var i = 0; i < dataFiles.Length; i++)
            {
                var dataFile = dataFiles[i];
                string content = File.ReadAllText(dataFile, Encoding.UTF8);
                // Uses the same key and IV as ImportDataFile's decrypt call, which is what lets
                // imports read these files back.
                var enJson = Security.Encrypt(content, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
                File.WriteAllText(dataFile, enJson, Encoding.UTF8);
            }
        }
        #endregion 初始换功能

        #region 文件加密
        /// <summary>
        /// 加密指定文件
        /// </summary>
        /// <param name="obj">文件路径</param>
        internal static void ReencryptFile(object obj)
        {
            // A non-string argument throws InvalidCastException here, and a null argument fails in
            // ReadAllText.
            var filePath = (string)obj;
            var content = File.ReadAllText(filePath, Encoding.UTF8);
            var encrypted = Security.Encrypt(content, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
            File.WriteAllText(filePath, encrypted, Encoding.UTF8);
        }
        #endregion 文件加密

        #region 插入SQl语句
        /// <summary>
        /// Idempotent: the insert only runs when the count query finds no row with this name, so
        /// repeated calls add at most one row.
        /// </summary>
        internal static string EnsureDefaultDlyCorp()
        {
            try
            {
                //执行MySql语句
                string commandText = @"select count(*) from DlyCorp where Name='Zenmetra5.2'";
                var aaa = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, commandText);

                // ExecuteScalar returns the count as an object; a value of 0, or a negative one,
                // triggers the insert.
                if (Convert.ToInt32(aaa) <= 0)
                {
                    //添加操作数据库
                    commandText = @"insert into DlyCorp(Name,IsOnlineWork,IsOfflineWork,IsOnlineTB,IsOfflineTB,TBCode,IsReadOnly) values ('Zenmetra5.2',1,1,1,1,'test',1)";
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, commandText);
                }
            }
            catch (Exception ex)
            {
                //防止系统异常
                Logger.ErrorFormat("执行sql语句出现异常：{0}", ex);
                return ex.Message;
            }
            return "";
        }
        #endregion

        #region 导入数据文件
        /// <summary>
        /// Builds the path from the data directory, the given name and a suffix from the lookup,
        /// then runs the whole decrypted file as one command.
        /// </summary>
        internal static string ImportDataFile(object fileName)
        {
            try
            {
                string path = Path.Combine(DataDirPath, fileName + LookupString(60302));

                if (File.Exists(path))
                {
                    var data = File.ReadAllText(path);
                    if (!string.IsNullOrEmpty(data))
                    {
                        // Removing CR and LF joins all lines with no separator, so statements must
                        // not rely on a line break as whitespace between tokens.
                        data = Security.Decrypt(data, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER").Replace("\r", "").Replace("\n", "");
                        MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, data);
                        return "";
                    }
                }
                // Reached when the file is missing or empty; both cases return the same formatted
                // message containing the name.
                return string.Format(LookupString(60314), fileName);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(LookupString(60376), ex);
                return ex.Message;
            }
        }
        #endregion 导入数据文件


        #region 创建默认物流公司
        /// <summary>
        /// Builds three fixed records and adds each one whose name is not already stored, so reruns
        /// skip the rows that exist.
        /// </summary>
        internal static string SeedDlyCorpRecords()
        {
            try
            {
                DlyCorpInfo objNew;
                var list = new List<DlyCorpInfo>();
                objNew = new DlyCorpInfo();
                objNew.Name = "可携带的京东快递1";
                objNew.IsReadOnly = true;
                objNew.IsOfflineTB = true;
                objNew.IsOnlineTB = true;
                objNew.IsRecommendedTB = true;
                objNew.TBCode = "1234567890";
                objNew.PPCode = "";
                objNew.TbId = 100004928;
                objNew.RegDlyNo = "";
                list.Add(objNew);
                objNew = new DlyCorpInfo();
                objNew.Name = "不可携带EMS1";
                objNew.IsReadOnly = true;
                objNew.IsOfflineTB = true;
                objNew.IsOnlineTB = true;
                objNew.IsRecommendedTB = true;
                objNew.TBCode = "EMS";
                objNew.PPCode = "";
                objNew.TbId = 5000000007756;
                objNew.RegDlyNo = "";
                list.Add(objNew);
                objNew = new DlyCorpInfo();
                objNew.Name = "良品铺子1";
                objNew.IsReadOnly = true;
                objNew.IsOfflineTB = true;
                objNew.IsOnlineTB = true;
                objNew.IsRecommendedTB = true;
                objNew.TBCode = "free";     //物流公司代码
                objNew.PPCode = "";
                objNew.TbId = 2608021499235;
                objNew.RegDlyNo = "";
                list.Add(objNew);


                // Rows are added one at a time, so an exception partway leaves the earlier
                // additions in place.
                foreach (DlyCorpInfo item in list)
                {
                    if (!DlyCorpBll.Exists(item.Name))
                    {
                        DlyCorpBll.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the failure is returned without being logged.
                return ex.Message;
            }
            return "";

        }


        #endregion
    }
}
