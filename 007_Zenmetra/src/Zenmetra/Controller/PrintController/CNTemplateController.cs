/*
 * Keeps three in-memory template caches: a standard list and an "sl" list, both searched by
 * CpCode, plus a custom template collection. The static constructor first reads both lists from
 * JSON files under SysConfig.DataRootPath and the custom set from zipped JSON in app config. It
 * then replaces the standard list with a cloud copy or a cached copy, downloading at most about
 * once a day. RefreshMyTemplate replaces the custom set from the cloud loader, carries printer
 * choices over by TemplateId, and saves the result back to config. Failures are logged, and each
 * field keeps whatever value it had already been given.
 */
namespace Zenmetra.Controller.PrintController
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    using Clock;

    using ConfigAccess;

    using DevExpress.Xpf.Editors.Helpers;

    using log4net;

    using Newtonsoft.Json;

    using Zenmetra.BLL;
    using Zenmetra.Models;
    using Zenmetra.Utility;

    #endregion

    /// <summary>
    /// 菜鸟自定义模板加载类
    /// </summary>
    public static class CNTemplateController
    {
        #region DBmanager

        /// <summary>
        /// 定义日志
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Fields

        /// <summary>
        /// 获取或设置自定义模板
        /// </summary>
        public static ObservableCollection<CNMyTemplate> CNMyTemplate;

        /// <summary>
        /// 获取或设置菜鸟自定义打印机数组
        /// </summary>
        private static ObservableCollection<NewCNPrinter> newCNPrinters;

        /// <summary>
        /// 定义本地物流公司
        /// </summary>
        private static DlyCorp dlyCorp = new DlyCorp();

        /// <summary>
        /// 标准模板数组加载
        /// </summary>
        private static List<CNTemplate> standardCNTemplates;

        /// <summary>
        /// 自动配置模板数组加载
        /// </summary>
        private static List<CNTemplate> slCNTemplates;

        /// <summary>
        /// 标准模板初始数据
        /// </summary>
        private static string myCnTemplateFileName = @"CNMyTemplate.txt";

        /// <summary>
        /// 自动配置模板初始数据
        /// </summary>
        private static string slCnTemplateFileName = @"slCnTemplate.txt";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// 初始化时加载自定义模板
        /// </summary>
        static CNTemplateController()
        {
            // The static constructor runs LoadMyTemplate, then RefreshStandardTemplate, before any
            // member is used. Their errors are caught inside, so type initialization does not fail.
            LoadMyTemplate();
            // Runs second so that a downloaded or cached standard list overrides the one just read
            // from file; if that yields null, the file list stays.
            RefreshStandardTemplate();
        }

        /// <summary>
        /// 获取一个物流公司的模板打印格式
        /// </summary>
        /// <param name="cpcode">
        /// The cpcode.
        /// </param>
        /// <returns>
        /// The <see cref="CNTemplate"/>.
        /// </returns>
        public static CNTemplate GeTemplate(string cpcode)
        {
            // Returns the first entry whose CpCode equals cpcode by ordinal, case-sensitive
            // comparison, or null when none matches; it relies on the list having been loaded.
            var cntemplate = standardCNTemplates.FirstOrDefault(r => r.CpCode.Equals(cpcode));
            return cntemplate;
        }

        /// <summary>
        /// 获取一个物流公司的模板打印格式
        /// </summary>
        /// <param name="cpcode">
        /// The cpcode.
        /// </param>
        /// <returns>
        /// The <see cref="CNTemplate"/>.
        /// </returns>
        public static CNTemplate GetSlTemplate(string cpcode)
        {
            // Same lookup as GeTemplate, but against the list read from slCnTemplate.txt, which no
            // refresh replaces.
            var cntemplate = slCNTemplates.FirstOrDefault(r => r.CpCode.Equals(cpcode));
            return cntemplate;
        }

        /// <summary>
        /// 加载自定义模板类
        /// </summary>
        public static void LoadMyTemplate()
        {
            try
            {
                // The steps run in order inside one try, so if this file or the next is missing,
                // later fields keep their previous values, possibly null.
                standardCNTemplates = JsonConvert.DeserializeObject<List<CNTemplate>>(File.ReadAllText(Path.Combine(SysConfig.DataRootPath, myCnTemplateFileName)));
                slCNTemplates = JsonConvert.DeserializeObject<List<CNTemplate>>(File.ReadAllText(Path.Combine(SysConfig.DataRootPath, slCnTemplateFileName)));
                var fileContent = AppConfigHelper.ReadConfigValue("CNMyTemplate");
                if (string.IsNullOrWhiteSpace(fileContent))
                {
                    CNMyTemplate = new ObservableCollection<CNMyTemplate>();
                }
                else
                {
                    // Config holds zipped JSON, written by RefreshMyTemplate, so it is unzipped
                    // before deserializing.
                    CNMyTemplate =
                        JsonConvert.DeserializeObject<ObservableCollection<CNMyTemplate>>(
                            UtilHelper.StringUnZip(fileContent));
                    if (CNMyTemplate != null)
                    {
                        // Marks each loaded name once; see JT_MyTemplateTz.
                        CNMyTemplate.ForEach(JT_MyTemplateTz);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(@"自动加载自定义模板发生异常", ex);
            }
        }

        /// <summary>
        /// 刷新自定义模板
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string RefreshMyTemplate()
        {
            // Starts empty, so an empty string is returned if the loader fails or supplies
            // nothing.
            string localCNMyTemplate = string.Empty;
            try
            {
                // 加载自定义模板
                var clouddy = CloudPrintTemplates.TemplateLoader.GetCNMyTemplate(out localCNMyTemplate);

                if (clouddy == null || clouddy.Count <= 0)
                {
                    // Clears only the in-memory set; the saved config is left as is, so a later
                    // LoadMyTemplate brings back the last saved templates.
                    CNMyTemplate = new ObservableCollection<CNMyTemplate>();
                }
                else
                {
                    if (CNMyTemplate != null && CNMyTemplate.Count > 0)
                    {
                        // Must run before the field is replaced at 182, because SyncPrinter reads
                        // the old collection to find each template's printer.
                        clouddy.ForEach(SyncPrinter);
                    }

                    CNMyTemplate = new ObservableCollection<CNMyTemplate>(clouddy);

                    var te = UtilHelper.StringZip(JsonConvert.SerializeObject(clouddy));
                    // Persists the merged list, printers included, in the zipped form
                    // LoadMyTemplate expects.
                    AppConfigHelper.SaveConfig("CNMyTemplate", te);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(@"自动加载自定义模板发生异常", ex);
            }

            return localCNMyTemplate;
        }

        /// <summary>
        /// 刷新标准模板类
        /// </summary>
        public static void RefreshStandardTemplate()
        {
            try
            {
                var downloadTime = AppConfigHelper.ReadConfigValue("CnTemplateDownloadTime");
                List<CNTemplate> templates = null;
                DateTime lastDownloadTime;
                if (!string.IsNullOrEmpty(downloadTime))
                {
                    lastDownloadTime = DateTime.Parse(downloadTime);
                }
                else
                {
                    // With no stored time, now is saved, so ts is about zero and a download
                    // happens only if the "MyTemplate" cache is empty.
                    lastDownloadTime = SyncSession.GetLocalNow();
                    AppConfigHelper.SaveConfig("CnTemplateDownloadTime", lastDownloadTime.ToString());
                }

                var templateContent = AppConfigHelper.ReadConfigValue("MyTemplate");
                // ts.Days counts whole days: after 23h59m it is 0 (use cache), after 25h it is 1
                // (download); a clock moved backwards gives a negative span and no download.
                var ts = SyncSession.GetLocalNow() - lastDownloadTime;

                //// 超过一天或本地缓存中不存在时，从远程下载
                if (ts.Days > 0 || string.IsNullOrEmpty(templateContent))
                {
                    templates = CloudPrintTemplates.TemplateLoader.GetStandardTemplates();
                    if (templates != null && templates.Count > 0)
                    {
                        AppConfigHelper.SaveConfig("MyTemplate", UtilHelper.StringZip(JsonConvert.SerializeObject(templates)));
                        // The timestamp is reset only after a non-empty download, so an empty or
                        // failed download is retried on the next call.
                        AppConfigHelper.SaveConfig("CnTemplateDownloadTime", SyncSession.GetLocalNow().ToString());
                    }
                }
                else
                {
                    templates = JsonConvert.DeserializeObject<List<CNTemplate>>(
                        UtilHelper.StringUnZip(AppConfigHelper.ReadConfigValue("MyTemplate")));
                }
                // A null result keeps the file-loaded list; any non-null list, even an empty
                // download, replaces it.
                standardCNTemplates = templates ?? standardCNTemplates;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(@"自动加载标准模板发生异常", ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 为自定义模板名称追加标识
        /// </summary>
        /// <param name="c">
        /// The c.
        /// </param>
        private static void JT_MyTemplateTz(CNMyTemplate c)
        {
            // [{0}] is a character class, so this matches any name containing '{', '0' or '}';
            // such names are left unchanged.
            if (Regex.IsMatch(c.TemplateName, @".*?[{0}].*?$"))
            {
                return;
            }

            // The appended text itself contains those characters, so calling this again on the
            // same template does nothing.
            c.TemplateName = c.TemplateName + @".*?[{0}].*?$";
        }

        /// <summary>
        /// 同步菜鸟自定义模板打印机
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        private static void SyncPrinter(CNMyTemplate template)
        {
            // Looks the template up in the collection still held in the field, matching by
            // TemplateId; templates that are new from the cloud are skipped.
            var temp = CNMyTemplate.FirstOrDefault(r => r.TemplateId == template.TemplateId);
            if (temp == null)
            {
                return;
            }

            // On a match the old printer always wins, with null stored as an empty string,
            // overwriting any printer the fetched template carried.
            template.Printer = temp.Printer ?? "";
        }

        #endregion
    }
}
