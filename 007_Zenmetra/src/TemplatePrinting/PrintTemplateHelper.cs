/*
 * Lists print-template files from the folder in SysConfig.TemplateFilePath, looks one up by name,
 * prints trades through a chosen template and maps a code to a template name. GetTemplateFiles and
 * FindTemplateFile apply the same extension filter, so a name can only be found if the list would
 * also show it. The KDPrintTemplateFile they return is what PrintTrades expects as its item, and
 * PrintTrades loads the template from its Filename for LabelPrinter. GetTemplateNameByKDtype
 * builds a code table once, caches it in StringIndexTables.KdTypeIndex and turns the looked-up
 * index into a resource string through a switch.
 */
namespace TemplatePrinting
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Zenmetra.ViewModels;
    using Zenmetra.Models;
    using Zenmetra.Common.Models;
    using Zenmetra.Utility;
    using System.Windows;
    using Zenmetra.BLL;
    using System.IO;
    using LabelPrinting;

    /// <summary>
    /// All members are static and the class has no fields of its own; the only shared state is the
    /// table cached in StringIndexTables.KdTypeIndex and the configured template folder.
    /// </summary>
    internal class PrintTemplateHelper
    {
        /// <summary>
        /// 获取模板文件列表
        /// </summary>
        /// <returns></returns>
        public static List<KDPrintTemplateFile> GetTemplateFiles()
        {
            // The folder is read on each call, so files added or removed on disk show up the next
            // time the list is built.
            List<KDPrintTemplateFile> fileList = new List<KDPrintTemplateFile>();
            // Only files with the template extension are listed. An empty folder gives an empty list, and a missing
            // folder makes Directory.GetFiles throw.
            string[] files = Directory.GetFiles(SysConfig.TemplateFilePath, "*" + Resources2.ResourceLookup.GetString2(42100));
            foreach (var file in files)
            {
                KDPrintTemplateFile template = new KDPrintTemplateFile();
                // Filename holds the path as Directory.GetFiles returns it, which is the
                // configured folder joined with the file name.
                template.Filename = file;
                fileList.Add(template);
            }

            // Two passes make a stable partition: names without the 自定义模板 prefix come first, then
            // names with it, each group in the order GetFiles gave. For example, A, 自定义模板1, B
            // becomes A, B, 自定义模板1.
            List<KDPrintTemplateFile> templateSortList = new List<KDPrintTemplateFile>();

            foreach (var file in fileList)
            {
                // StartsWith(string) compares using the current culture, and the two loops test
                // opposite conditions, so each file lands in exactly one group.
                if (!file.Name.StartsWith("自定义模板"))
                {
                    templateSortList.Add(file);
                }
            }

            foreach (var file in fileList)
            {
                if (file.Name.StartsWith("自定义模板"))
                {
                    templateSortList.Add(file);
                }
            }
            return templateSortList;
        }

        /// <summary>
        /// 根据文件名称获取模板
        /// </summary>
        /// <param name="Filename"></param>
        /// <returns></returns>
        public static KDPrintTemplateFile FindTemplateFile(object Filename)
        {
            // Stays null when no file matches, so callers get null rather than an exception for an
            // unknown name.
            KDPrintTemplateFile template = null;
            // The folder is scanned again on every call and nothing is cached; a missing folder
            // throws here just as it does in GetTemplateFiles.
            string[] files = Directory.GetFiles(SysConfig.TemplateFilePath, "*" + Resources2.ResourceLookup.GetString2(42100));
            foreach (var file in files)
            {
                KDPrintTemplateFile temp = new KDPrintTemplateFile();
                temp.Filename = file;

                // The cast throws InvalidCastException if Filename is not a string, and
                // string.Equals is ordinal and case-sensitive. A null Filename matches nothing and
                // gives null. The first match in GetFiles order wins.
                if (temp.Name.Equals((string)Filename))
                {
                    template = temp;
                    break;
                }
            }
            return template;
        }

        /// <summary>
        /// 使用模板打印订单
        /// </summary>
        public static void PrintTrades(object item, List<TradeInfo> tradeList, int size, int count)
        {
            // item must be a KDPrintTemplateFile, for example one from GetTemplateFiles or
            // FindTemplateFile. A null item throws NullReferenceException and any other type
            // throws InvalidCastException.
            KDPrintTemplate template = KDPrintTemplate.LoadFromFile(((KDPrintTemplateFile)item).Filename);
            // size and count are passed to LabelPrinter unchanged, and this method does no
            // checking on them.
            LabelPrinter printer = new LabelPrinter(template, size, count);
            // The whole trade list goes to PreviewTrades in a single call with the template loaded
            // above.
            printer.PreviewTrades(tradeList);
        }

        // Rebuilt from its name and callers (template field 53, the receiver's province): the province
        // is passed on unchanged, as the field that prints the province alone does.
        public static string ConvertText(object text)
        {
            // A null argument comes back as null, and a value that is not a string throws
            // InvalidCastException.
            return (string)text;
        }

        /// <summary>
        /// 根据快递编码获取模板名称
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetTemplateNameByKDtype(object code)
        {
            // Every path with no match returns this empty string: a null or empty code, a code not
            // in the table, or an index without a case.
            string templateName = string.Empty;
            // The cast throws InvalidCastException for a non-string code, and this check runs
            // before the table is touched.
            bool emptyCode = string.IsNullOrEmpty((string)code);
            if (emptyCode)
            {
                return templateName;
            }

            // The code-to-index table is built on the first call with a usable code and cached in
            // StringIndexTables.KdTypeIndex. Later calls reuse it, so edits to it take effect
            // only in a new process. Keys must be distinct, since a duplicate makes the
            // initializer throw ArgumentException.
            if (StringIndexTables.KdTypeIndex == null)
            {
                // The capacity of 34 equals the number of entries, and the values 0 to 33 each
                // have a case in the switch below.
                Dictionary<string, int> kdTypes = new Dictionary<string, int>(34)
                {
                    {Resources2.ResourceLookup.GetString2(19592), 0},
                    {Resources2.ResourceLookup.GetString2(19628), 1},
                    {Resources2.ResourceLookup.GetString2(23420), 2},
                    {Resources2.ResourceLookup.GetString2(23430), 3},
                    {Resources2.ResourceLookup.GetString2(23440), 4},
                    {Resources2.ResourceLookup.GetString2(23456), 5},
                    {Resources2.ResourceLookup.GetString2(23466), 6},
                    {Resources2.ResourceLookup.GetString2(23476), 7},
                    {Resources2.ResourceLookup.GetString2(19610), 8},
                    {Resources2.ResourceLookup.GetString2(23488), 9},
                    {Resources2.ResourceLookup.GetString2(23498), 10},
                    {Resources2.ResourceLookup.GetString2(23508), 11},
                    {Resources2.ResourceLookup.GetString2(23518), 12},
                    {Resources2.ResourceLookup.GetString2(23528), 13},
                    {Resources2.ResourceLookup.GetString2(23538), 14},
                    {Resources2.ResourceLookup.GetString2(23548), 15},
                    {Resources2.ResourceLookup.GetString2(23558), 16},
                    {Resources2.ResourceLookup.GetString2(23568), 17},
                    {Resources2.ResourceLookup.GetString2(23578), 18},
                    {Resources2.ResourceLookup.GetString2(23588), 19},
                    {Resources2.ResourceLookup.GetString2(23606), 20},
                    {Resources2.ResourceLookup.GetString2(19646), 21},
                    {Resources2.ResourceLookup.GetString2(23616), 22},
                    {Resources2.ResourceLookup.GetString2(23626), 23},
                    {Resources2.ResourceLookup.GetString2(23636), 24},
                    {Resources2.ResourceLookup.GetString2(23646), 25},
                    {Resources2.ResourceLookup.GetString2(23660), 26},
                    {Resources2.ResourceLookup.GetString2(23670), 27},
                    {Resources2.ResourceLookup.GetString2(23680), 28},
                    {Resources2.ResourceLookup.GetString2(23690), 29},
                    {Resources2.ResourceLookup.GetString2(23708), 30},
                    {Resources2.ResourceLookup.GetString2(23728), 31},
                    {Resources2.ResourceLookup.GetString2(23746), 32},
                    {Resources2.ResourceLookup.GetString2(23764), 33}
                };
                // The cache is set only after the whole initializer has run, so if it throws, the
                // cache stays null and the next call tries again. Two first calls running at once
                // could each build a table; whichever assignment comes last is kept.
                StringIndexTables.KdTypeIndex = kdTypes;
            }
            int kdtype;
            // The dictionary uses the default string comparer, so lookup is ordinal and
            // case-sensitive, and a code that differs only in case is not found.
            if (!StringIndexTables.KdTypeIndex.TryGetValue((string)code, out kdtype))
            {
                return templateName;
            }

            // The index selects the resource for the name. For example, a code whose entry maps to
            // 8 lands in case 8 and returns GetString2(23822).
            switch (kdtype)
            {
                case 0:
                    templateName = Resources2.ResourceLookup.GetString2(23774);
                    break;
                case 1:
                    templateName = Resources2.ResourceLookup.GetString2(23780);
                    break;
                case 2:
                    templateName = Resources2.ResourceLookup.GetString2(23786);
                    break;
                case 3:
                    templateName = Resources2.ResourceLookup.GetString2(23792);
                    break;
                case 4:
                    templateName = Resources2.ResourceLookup.GetString2(23798);
                    break;
                case 5:
                    templateName = Resources2.ResourceLookup.GetString2(23804);
                    break;
                case 6:
                    templateName = Resources2.ResourceLookup.GetString2(23810);
                    break;
                case 7:
                    templateName = Resources2.ResourceLookup.GetString2(23816);
                    break;
                case 8:
                    templateName = Resources2.ResourceLookup.GetString2(23822);
                    break;
                case 9:
                    templateName = Resources2.ResourceLookup.GetString2(23828);
                    break;
                case 10:
                    templateName = Resources2.ResourceLookup.GetString2(23834);
                    break;
                case 11:
                    templateName = Resources2.ResourceLookup.GetString2(23840);
                    break;
                case 12:
                    templateName = Resources2.ResourceLookup.GetString2(23846);
                    break;
                case 13:
                    templateName = Resources2.ResourceLookup.GetString2(23852);
                    break;
                case 14:
                    templateName = Resources2.ResourceLookup.GetString2(23858);
                    break;
                case 15:
                    templateName = Resources2.ResourceLookup.GetString2(23864);
                    break;
                case 16:
                    templateName = Resources2.ResourceLookup.GetString2(23870);
                    break;
                case 17:
                    templateName = Resources2.ResourceLookup.GetString2(23876);
                    break;
                case 18:
                    templateName = Resources2.ResourceLookup.GetString2(23882);
                    break;
                case 19:
                    templateName = Resources2.ResourceLookup.GetString2(23888);
                    break;
                case 20:
                    templateName = Resources2.ResourceLookup.GetString2(23894);
                    break;
                case 21:
                    templateName = Resources2.ResourceLookup.GetString2(23900);
                    break;
                case 22:
                    templateName = Resources2.ResourceLookup.GetString2(23906);
                    break;
                case 23:
                    templateName = Resources2.ResourceLookup.GetString2(23912);
                    break;
                case 24:
                    templateName = Resources2.ResourceLookup.GetString2(23918);
                    break;
                case 25:
                    templateName = Resources2.ResourceLookup.GetString2(23924);
                    break;
                case 26:
                    templateName = Resources2.ResourceLookup.GetString2(23930);
                    break;
                case 27:
                    templateName = Resources2.ResourceLookup.GetString2(23936);
                    break;
                case 28:
                    templateName = Resources2.ResourceLookup.GetString2(23942);
                    break;
                case 29:
                    templateName = Resources2.ResourceLookup.GetString2(23948);
                    break;
                case 30:
                    templateName = Resources2.ResourceLookup.GetString2(23954);
                    break;
                case 31:
                    templateName = Resources2.ResourceLookup.GetString2(23960);
                    break;
                case 32:
                    templateName = Resources2.ResourceLookup.GetString2(23966);
                    break;
                case 33:
                    templateName = Resources2.ResourceLookup.GetString2(23972);
                    break;
            }
            // Only the switch writes a non-empty value here, so any new table index needs its own
            // case or it quietly returns the empty string.
            return templateName;
        }
    }
}
