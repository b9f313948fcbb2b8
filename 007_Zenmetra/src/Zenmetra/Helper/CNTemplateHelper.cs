/*
 * Keeps a list of custom print templates in memory, stores it as JSON in a file under the user
 * data folder, and turns it into UserDlyFormsInfo records for display. The static constructor
 * loads or creates that file before any member is used. Every method that changes the list calls
 * Save, which rewrites the whole file. CreateTemplate copies a source template XML, adds a form
 * record through UserDlyForms, and writes a per-form XML file. The two Converter methods map known
 * template codes to display names.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
using Newtonsoft.Json;
using Zenmetra.BLL;
using DevExpress.Xpf.Editors.Helpers;

namespace Zenmetra.Helper {
    /// <summary>
    /// 客户模版帮助类
    /// </summary>
    public class CNTemplateHelper {
        /// <summary>
        /// 日志对象
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);
        /// <summary>
        /// 自定义模版文件路径
        /// </summary>
        static private string filePath = Path.Combine (Path.Combine (PrintTools.PrintCheckHelper.GetRootPath (), @"Userdata\"), "cnCustomerTemplates.json");
        /// <summary>
        /// 客户模版集合
        /// </summary>
        static private ObservableCollection<CNCustomerTemplate> cnCustomerTemplateCollection;

        /// <summary>
        /// One shared instance serves every corp lookup by id, in both ConvertToUserDlyFormsInfo
        /// and CreateTemplate.
        /// </summary>
        static Zenmetra.BLL.DlyCorp newCorp = new Zenmetra.BLL.DlyCorp ();
        static private readonly UserDlyForms userDlyFormsBLL = new UserDlyForms ();
        /// <summary>
        /// Registry value looked up with resource-string keys, with "" as the default. Static
        /// fields start in the order they are declared, so this is ready before userDataPath uses
        /// it.
        /// </summary>
        static private readonly object strUserInfo = global::App.Dashboard.MainWindowViewModel.ReadRegistryValue (LookupString (21268), LookupString (21340), "");
        /// <summary>
        /// If the registry value is null or empty, SysConfig.DataRootPath is used as is; otherwise
        /// a looked-up folder name is appended to the registry path.
        /// </summary>
        static readonly string userDataPath = strUserInfo == null || string.IsNullOrEmpty (strUserInfo.ToString ()) ? SysConfig.DataRootPath : Path.Combine (strUserInfo.ToString (), LookupString (21374)); //用户数据路径

        /// <summary>
        /// Builds a new list on every call, one entry per stored template in collection order. If
        /// GetBy finds no corp, an empty DlyCorpInfo takes its place, so DlyCorpName and
        /// DlyCorpTBCode fall back to "". MdType is always 1 here.
        /// </summary>
        public static List<UserDlyFormsInfo> ConvertToUserDlyFormsInfo () {
            var list = new List<UserDlyFormsInfo> ();
            foreach (var template in cnCustomerTemplateCollection) {
                var info = new UserDlyFormsInfo ();
                var corp = newCorp.GetBy (template.CorpId) ?? new DlyCorpInfo ();
                info.DlyCorpId = template.CorpId;
                info.DeleteStatus = 0;
                info.DlyCorpName = corp.Name ?? "";
                info.DlyCorpTBCode = corp.TBCode ?? "";
                info.FormName = template.TemplateName;
                info.PrinterName = template.PrinterName;
                info.MdType = 1;
                info.IndexID = template.IndexID;
                list.Add (info);
            }
            return list;
        }
        /// <summary>
        /// 创建自定义模版
        /// </summary>
        /// <param name="newtemplateName">自定义模版名称</param>
        /// <param name="printerName">打印机名称</param>
        /// <exception cref="IOException"></exception>
        public static void CreateTemplate (string newtemplateName, string printerName, ViewModels.MdType mdType) {
            // A form that already exists under this name makes the call do nothing, so no file is
            // copied and no record is inserted.
            var existUserDlyForms = userDlyFormsBLL.GetDlyByName (newtemplateName);
            if (existUserDlyForms != null) {
                return;
            }
            // The source file name is the new name with a looked-up prefix. Both paths use the
            // same looked-up extension and live in SysConfig.TemplateFilePath.
            string sourceTemplateName = LookupString (23408) + newtemplateName;
            string userFormsdefaultPath = Path.Combine (SysConfig.TemplateFilePath, sourceTemplateName + LookupString (42100));
            string userFormsPath = Path.Combine (SysConfig.TemplateFilePath, newtemplateName + LookupString (42100));
            // Without the prefixed source file there is nothing to copy, so the method returns
            // without any changes.
            if (!File.Exists (userFormsdefaultPath)) {
                return;
            }
            string corpName = "";
            int corpId = 0;
            XmlDocument userFormsDoc = new XmlDocument ();
            userFormsDoc.Load (userFormsdefaultPath);
            var rootNode = userFormsDoc.DocumentElement;
            // The corp comes from the root element's CorpID attribute. If the attribute is missing
            // or empty, or no corp matches it, corpName stays "" and corpId stays 0.
            if (rootNode != null) {
                XmlNode existCorpIdNode = rootNode.Attributes.GetNamedItem ("CorpID");
                if (existCorpIdNode != null && !string.IsNullOrEmpty (existCorpIdNode.Value)) {
                    var corpCode = newCorp.GetBy (existCorpIdNode.Value);
                    if (corpCode != null) {
                        corpName = corpCode.Name;
                        corpId = corpCode.CorpId;
                    }
                }
            }
            var userForms = new UserDlyFormsInfo ();
            userForms.FormName = newtemplateName;
            userForms.PrinterName = printerName;
            userForms.DlyCorpName = corpName;
            userForms.DlyCorpId = corpId;
            userForms.DeleteStatus = 0;
            userForms.MdType = (int) mdType;
            // The copy overwrites any existing target and runs before Insert. If the copy throws,
            // no record is added; if Insert throws, the copied file stays behind. Load, Copy and
            // Save are not wrapped in try/catch here, so their exceptions reach the caller.
            File.Copy (userFormsdefaultPath, userFormsPath, true);
            userDlyFormsBLL.Insert (userForms);

            XmlDocument userFormsDoc1 = new XmlDocument ();
            userFormsDoc1.Load (Path.Combine (userDataPath, LookupString (42306)));
            userFormsDoc1.PreserveWhitespace = true;
            string userDataFormsPath = Path.Combine (userDataPath, LookupString (20580));
            // The output file name is built by formatting a looked-up pattern with
            // userForms.UserFormId, which is read after Insert has been called.
            userFormsDoc1.Save (Path.Combine (userDataFormsPath, string.Format (LookupString (42330), userForms.UserFormId)));
            userForms.IndexID = 0;
        }

        /// <summary>
        /// 转换模版的汉字名称
        /// </summary>
        /// <param name="cpCode">原始的模版名称</param>
        /// <returns>返回对应的汉字名称</returns>
        public static string ConverterTemplateName (string cpCode) {
            // Codes are matched exactly against PostFormConsts constants. Any other code,
            // including null, falls to default and returns "". For example,
            // PostFormConsts.PRINT_LIST yields "打印清单".
            string templateName;
            switch (cpCode) {
                case PostFormConsts.EMS_REDUCED_LABEL_TEMPLATE:
                    templateName = "EMS 小标签";
                    break;
                case PostFormConsts.EMS_STANDARD_LABEL_TEMPLATE:
                    templateName = "EMS 标准标签";
                    break;
                case PostFormConsts.EMS_STANDARD_PLUS_LABEL_TEMPLATE:
                    templateName = "EMS 标准扩充";
                    break;
                case PostFormConsts.EMS_STANDARD_PLUS_OPENRECORD_LABEL_TEMPLATE:
                    templateName = "EMS 标准开箱标签";
                    break;
                case PostFormConsts.FBA_THREE_IN_ONE_BAR_GPRINTER_48_22MM:
                    templateName = "亚马逊FBA标签三合一";
                    break;
                case PostFormConsts.FBA_BAR_GPRINTER_48_22MM:
                    templateName = "亚马逊FBA标签";
                    break;
                case PostFormConsts.FBA_GPRINTER_148x100MM:
                    templateName = "亚马逊FBA标签100x148";
                    break;
                case PostFormConsts.LabelTempalte_eub_210_95MM:
                    templateName = "E邮宝210x95MM";
                    break;
                case PostFormConsts.LabelTemplate_E_98BARGPRI:
                    templateName = "国际小包98";
                    break;
                case PostFormConsts.LabelTempalte_eub_227_95MM:
                    templateName = "E邮宝227x95MM";
                    break;
                case PostFormConsts.PRINT_LIST:
                    templateName = "打印清单";
                    break;
                case PostFormConsts.POSTMARK_LIST:
                    templateName = "邮件单" + "";
                    break;
                case PostFormConsts.LETTER_LIST:
                    templateName = "国际小包清单";
                    break;
                case PostFormConsts.LetterFormP_E_B2I:
                    templateName = "国际小包10x15面单";
                    break;
                default:
                    templateName = "";
                    break;
            }
            return templateName;
        }

        /// <summary>
        /// 转换模版的汉字名称
        /// </summary>
        /// <param name="cpCode">原始的模版名称</param>
        /// <returns>返回对应的汉字名称</returns>
        public static string ConverterJdTemplateName (string cpCode) {
            // Same lookup pattern as ConverterTemplateName, but over JDPostFormConsts. An
            // unmatched or null code returns "".
            string templateName;
            switch (cpCode) {
                case JDPostFormConsts.JPlabel_4XA6_PostMark:
                    templateName = "京邮标签4x6";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS2:
                    templateName = "京邮标签S2";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS3:
                    templateName = "京邮标签S3";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS4:
                    templateName = "京邮标签S4";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS5:
                    templateName = "京邮标签S5";
                    break;
                case JDPostFormConsts.JPlabel_RARE_ZP_BG198100_1:
                    templateName = "京邮标签199x100";
                    break;
                case JDPostFormConsts.JPlabel_RARE_ZP_BG105x175_1:
                    templateName = "京邮标签105x175";
                    break;
                case JDPostFormConsts.JPlabel_GPRINTER_98x210MM:
                    templateName = "京邮标签98x210";
                    break;
                case JDPostFormConsts.JPlabel_GPRINTER_10x15MM:
                    templateName = "京邮标签10x15";
                    break;
                case JDPostFormConsts.JPlabel_GPRINTER_10x10MM:
                    templateName = "京邮标签10x10";
                    break;
                case JDPostFormConsts.JPlabel_E_98BARGPRI:
                    templateName = "京东国际小包";
                    break;
                case JDPostFormConsts.JPlabel_MZ_Postmark_160X228:
                    templateName = "京邮标签160x228";
                    break;
                case JDPostFormConsts.JPlabel_G_BaL_LS130x100MM:
                    templateName = "京东保价标签";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS3_MC_MZ:
                    templateName = "京东S3半夹半模";
                    break;
                case JDPostFormConsts.JPlabel_OrRLabelS1_MC_MZ:
                    templateName = "京东S1半夹半模";
                    break;
                default:
                    templateName = "";
                    break;
            }
            return templateName;
        }

        /// <summary>
        /// 显示信息的时候，获取模版的名称
        /// </summary>
        /// <param name="fromName"></param>
        /// <returns></returns>
        public static UserDlyFormsInfo GetDlyFormsInfoToCNTemplate (string fromName) {
            // Rebuilds the whole list, with one corp lookup per template, on every call.
            // SingleOrDefault returns null when no FormName matches and throws when two or more
            // match.
            var list = ConvertToUserDlyFormsInfo ();
            var dlyform = list.SingleOrDefault (r => (r.FormName).Equals (fromName));
            return dlyform;
        }

        /// <summary>
        /// 数据默认化和数据初始化
        /// </summary>
        static CNTemplateHelper () {
            // Runs once, before the first use of any static member, and after all static field
            // initializers. A missing file is created empty, together with its folder.
            if (!File.Exists (filePath)) {
                Directory.CreateDirectory (Path.Combine (PrintTools.PrintCheckHelper.GetRootPath (), @"Userdata\"));
                FileStream fileData = File.Create (filePath);
                fileData.Close ();
            }
            string content = File.ReadAllText (filePath);
            // An empty file gets an empty collection, and Save then writes it back as a JSON
            // array, so later loads take the deserialize branch.
            if (string.IsNullOrEmpty (content)) {
                cnCustomerTemplateCollection = new ObservableCollection<CNCustomerTemplate> ();
                Save ();
            } else {
                cnCustomerTemplateCollection = JsonConvert.DeserializeObject<ObservableCollection<CNCustomerTemplate>> (content);
            }
        }
        /// <summary>
        /// 更新自定义模版
        /// </summary>
        /// <param name="proviousUserDlyForms">自定义模版</param>
        /// <param name="newUserDlyForms">自定义模版</param>
        public static void Update (UserDlyFormsInfo proviousUserDlyForms, UserDlyFormsInfo newUserDlyForms) {
            try {
                // Swaps the positions of two templates, both looked up by FormName; for example
                // indexes 2 and 5 become 5 and 2.
                var previousIndex = proviousUserDlyForms.IndexID;
                // If either name is not found, GetCustomerTemplate returns null. Setting IndexID
                // then throws, the catch below logs it, and nothing is saved.
                var proviousCNCustomerTemplate = GetCustomerTemplate (proviousUserDlyForms.FormName);
                var newCNCustomerTemplate = GetCustomerTemplate (newUserDlyForms.FormName);
                proviousCNCustomerTemplate.IndexID = newCNCustomerTemplate.IndexID;
                newCNCustomerTemplate.IndexID = previousIndex;
                Save ();
            } catch (Exception ex) {
                LOG.ErrorFormat ("微声窗口销毁释放异常", ex);
            }
        }

        /// <summary>
        /// 更新自定义模版
        /// </summary>
        /// <param name="proviousUserDlyForms">自定义模版</param>
        public static void Update (UserDlyFormsInfo proviousUserDlyForms) {
            // This is the live shared collection, not a copy, so the assignments below change the
            // stored templates directly.
            var CNCustomerTemplate = cnCustomerTemplateCollection;
            try {
                // Every template whose name matches gets the new IndexID, not only the first one.
                // A null TemplateName in the collection throws, and the exception is logged below.
                CNCustomerTemplate.ForEach (c => {
                    if (c.TemplateName.Equals (proviousUserDlyForms.FormName)) {
                        c.IndexID = proviousUserDlyForms.IndexID;
                    }
                });
                Save ();
            } catch (Exception ex) {
                LOG.ErrorFormat ("微声窗口销毁释放异常", ex);
            }
        }

        /// <summary>
        /// 添加自定义模版
        /// </summary>
        /// <param name="cnCustomerTemplate">自定义模版</param>
        public static void AddCustomerTemplate (CNCustomerTemplate cnCustomerTemplate) {
            // Duplicate names are not checked here, so ContainsTemplate is the caller's way to
            // avoid adding a name twice.
            cnCustomerTemplateCollection.Add (cnCustomerTemplate);
            Save ();
        }
        /// <summary>
        /// 保存自定义模版
        /// </summary>
        public static void Save () {
            try {
                // The static constructor creates the file, so this early return only happens if
                // the file was removed afterwards. In that case changes stay in memory only.
                if (!File.Exists (filePath)) {
                    return;
                }
                // The whole collection is written out each time, replacing the file contents.
                // Exceptions are logged and not rethrown, so callers cannot tell whether the write
                // succeeded.
                string result = JsonConvert.SerializeObject (cnCustomerTemplateCollection);

                File.WriteAllText (filePath, result);
            } catch (Exception ex) {
                LOG.ErrorFormat ("微声窗口销毁释放异常", ex);
            }
        }

        /// <summary>
        /// 重写自定义模板序号
        /// </summary>
        /// <param name="index"></param>
        public static void UpdateIndex (int index) {
            // Closes the gap left by a removed position. For example, with indexes 1, 2, 3, 4 and
            // index 2, the entries at 3 and 4 become 2 and 3, and entries at or below 2 stay the
            // same.
            cnCustomerTemplateCollection.Where (r => r.IndexID > index).ForEach (c => c.IndexID = c.IndexID - 1);
            Save ();
        }

        /// <summary>
        /// 移除自定义模版
        /// </summary>
        /// <param name="templateName">模版名</param>
        public static void RemoveCustomerTemplate (string templateName) {
            // Only the first match is removed. The loop breaks right after Remove because going on
            // to enumerate the changed collection would throw.
            foreach (var item in cnCustomerTemplateCollection) {
                if (item.TemplateName.Equals (templateName)) {
                    cnCustomerTemplateCollection.Remove (item);
                    break;
                }
            }
            Save ();
        }
        /// <summary>
        /// 查询自定义模版集合
        /// </summary>
        /// <returns></returns>
        static public ObservableCollection<CNCustomerTemplate> GetCustomerTemplates () {
            // Returns the shared instance itself. A caller that changes it changes what the next
            // Save writes.
            return cnCustomerTemplateCollection;
        }
        /// <summary>
        /// 是否包含相同的自定义模版名字
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns>true:包含</returns>
        static public bool ContainsTemplate (string templateName) {
            return cnCustomerTemplateCollection.Contains (templateName);
        }
        /// <summary>
        /// 查询自定义模版
        /// </summary>
        /// <param name="templateName">模版名</param>
        /// <returns></returns>
        static public CNCustomerTemplate GetCustomerTemplate (string templateName) {
            // The name check runs before FirstOrDefault, and null is returned when no template has
            // the name.
            if (cnCustomerTemplateCollection.Contains (templateName)) {
                return cnCustomerTemplateCollection.FirstOrDefault (r => r.TemplateName.Equals (templateName));
            }
            return null;
        }

        /// <summary>
        /// Resolves a numeric id through Resources2.ResourceLookup.GetString2. Several paths, file
        /// names and registry keys in this class are built from these ids.
        /// </summary>
        private static string LookupString (int id) {
            return Resources2.ResourceLookup.GetString2 (id);
        }
    }
}
