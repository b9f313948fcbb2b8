/*
 * Turns express-form template definitions into print items and writes them back out as two XML
 * files per form. LoadPrintItems reads a template file from the template folder, and
 * GenerateFormFiles passes the result to CreateXml, which appends item nodes to a copy of log.xml
 * under the data folder, and to CreateXmlForLogistics, which rebuilds a PrintForm document over
 * the template file itself. TryBuildTemplateForm and TryBuildCustomerForm copy a stock template,
 * insert a form record, and call SyncPrintItems, which downloads item XML from a URL (or falls
 * back to log.xml) and converts each node through the Read*Node helpers before writing the same
 * two files. Everything shares static state set up once at type load: the courier list, the data
 * root read from the registry, and the placeholder map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Controls;
using System.IO;
using System.Xml;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Text.RegularExpressions;
using Zenmetra.ViewModels;
using System.Drawing;
using System.Web;
using Top.Api.Util;
using Zenmetra.BLL;
using log4net;
using PrintItemResizing;
using Barcodes;
using Printing.Pictures;
using Printing.Shapes;
using PrintItemShapes;
using DesignerXml;
using MetricsHost;
using Units;
using Resources2;

namespace PrintTemplates
{
    /// <summary>
    /// Every member is static, so the fields below are built once, in textual order, before the
    /// static constructor body runs; an exception in any of them (the registry read or the courier
    /// query) surfaces as a TypeInitializationException on first use.
    /// </summary>
    internal static class TemplateService
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the courier list loaded once at type load, so couriers added later are not seen
        /// until the process restarts; CopyPath and CopyCustomerUrl search it by CorpId.
        /// </summary>
        private static readonly DlyCorp _bll = new DlyCorp();
        private static readonly List<DlyCorpInfo> _dlyCorps = _bll.GetAll();

        /// <summary>
        /// Names matched as case-insensitive substrings of an image path in LoadPrintItems; a
        /// picture whose path contains any of them is dropped. Thirteen entries are listed here and
        /// the static constructor adds three more.
        /// </summary>
        private static List<string> _incompleteTemplates = new List<string> {
                                                        "申通快递",
                                                        "中通快递",
                                                        "天天快递",
                                                        "韵达快递",
                                                        "汇通快递",
                                                        "EMS快递",
                                                        "全峰快递",
                                                        "邮政挂号信",
                                                        "申通发票模板",
                                                        "圆通发票模板",
                                                        "韵达发票模板",
                                                        "宅急送发票模板",
                                                        "EMS发票模板"


        };

        /// <summary>
        /// 发货人信息模板替换
        /// </summary>
        private static Dictionary<string, string> _senderMap = new Dictionary<string, string>();

        /// <summary>
        /// Maps a company or courier name to the suffix that names its stock template file; the
        /// indexer in CopyPath and CopyCustomerUrl throws KeyNotFoundException for any name not
        /// listed, and the Try* wrappers return that message.
        /// </summary>
        private static readonly Dictionary<string, string> _companyTemplates = new Dictionary<string, string> {
             { "邮政挂号信", "邮局" },{ "邮政EMS物流宝", "EMS" }
        };

        /// <summary>
        /// Registry.GetValue gives null when the key is absent and the "" default when the value is
        /// absent, so the test on the next line covers both cases.
        /// </summary>
        private static readonly object _regKey = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SelsaLio\\", "ConfigPath", "");
        /// <summary>
        /// Must stay below _regKey, since static fields initialize in order. A missing or empty
        /// registry value falls back to SysConfig.DataRootPath; otherwise the registry folder is
        /// combined with a resource-supplied subpath.
        /// </summary>
        private static readonly object _dataRoot = (_regKey == null || string.IsNullOrEmpty(_regKey.ToString()))
            ? SysConfig.DataRootPath
            : Path.Combine(_regKey.ToString(), ResourceLookup.GetString2(21374));

        private static UserDlyForms _userDlyFormsBll = new UserDlyForms();

        static TemplateService()
        {
            // These three join the substring filter for picture paths, making sixteen names in
            // all.
            _incompleteTemplates.Add("物流宝快递");
            _incompleteTemplates.Add("物流宝发票");
            _incompleteTemplates.Add("顺风快递");

            //发货人替换
            _senderMap.Add("$DeliverAddress$", "${NAME}");
            // Each $...$ token found in downloaded item text is swapped for the ${...} placeholder
            // on the right; three delivery tokens map to "", so a field built from them gets an
            // empty name.
            _senderMap.Add("$DeliverPhone$", "${TEL}");
            _senderMap.Add("$DeliverProvince$", "${PROV}");
            _senderMap.Add("$DeliverCity$", "${CITY}");
            _senderMap.Add("$DeliverDistrict$", "${DIST}");
            _senderMap.Add("$DeliverName$", "${SENDER}");
            _senderMap.Add("$DeliverPostCode$", "${POST}");
            _senderMap.Add("$DeliverMail$", "");
            _senderMap.Add("$DeliverPhoneA$", "");
            _senderMap.Add("$DeliverPhoneB$", "");

            //客户信息替换信息
            _senderMap.Add("$ReceiverProvinceCity$", "${PROV_CITY}");
            _senderMap.Add("$ReceiverAddress$", "${Q_ADDRESS}");
            _senderMap.Add("$ReceiverTelMobile$", "${Q_TEL}");
            _senderMap.Add("$ReceiverName$", "${Q_NAME}");


        }


        /// <summary>
        /// 模板配置文件转为打印项
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal static List<PrintItem> LoadPrintItems(object c)
        {

            // The path is resolved outside the try, so a name that escapes the template folder
            // throws ArgumentException straight to the caller instead of returning null.
            string itemsPath = GetTemplateFilePath(((UserDlyFormsInfo)c).FormName);
            List<PrintItem> printItems = new List<PrintItem>();
            try
            {
                // A missing file yields an empty list, not null, so GenerateFormFiles still writes
                // both output files with no items.
                if (!File.Exists(itemsPath))
                {
                    return printItems;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(itemsPath);
                // Each child element is matched by lower-cased name; any element not named in the
                // switch is skipped without error.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Font size defaults to 12 and spacing to 0; the bold, italic and underline
                    // flags are true only when the node holds exactly 1.
                    switch (node.Name.ToLower())
                    {
                        case "lbbase":
                            LabelItem labelItem = new LabelItem
                            {
                                Content = KDPrintTemplate.GetChildNodeValue(node, "Context"),
                                FontFamily = KDPrintTemplate.GetChildNodeValue(node, "FontName"),
                                FontSize = XmlHelper.GetInt(node.SelectSingleNode("FontSize"), 12),
                                FontSpace = XmlHelper.GetInt(node.SelectSingleNode("FontSpace"), 0),
                                IsBold = XmlHelper.GetInt(node.SelectSingleNode("IsBold"), 0) == 1,
                                IsItalic = XmlHelper.GetInt(node.SelectSingleNode("IsItalic"), 0) == 1,
                                IsUnderLine = XmlHelper.GetInt(node.SelectSingleNode("IsUnderLine1"), 0) == 1,
                            };
                            // Any value other than center or right, including an empty one, falls
                            // through to left alignment.
                            var aling = KDPrintTemplate.GetChildNodeValue(node, "Align").ToLower();
                            if (aling == "center")
                            {
                                labelItem.Align = TextAlign.Center;
                            }
                            else if (aling == "right")
                            {

                                labelItem.Align = TextAlign.Right;
                            }
                            else
                            {
                                labelItem.Align = TextAlign.Left;
                            }
                            labelItem.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));

                            printItems.Add(labelItem);
                            break;
                        // Same as the label case, but the element also supplies the bound field
                        // name and caption read from FieldName and TitleFieldName.
                        case "dbbase":

                            FieldItem dbLabel = new FieldItem
                            {
                                Name = KDPrintTemplate.GetChildNodeValue(node, "FieldName"),
                                Caption = KDPrintTemplate.GetChildNodeValue(node, "TitleFieldName"),
                                Label = KDPrintTemplate.GetChildNodeValue(node, "Context"),
                                FontFamily = KDPrintTemplate.GetChildNodeValue(node, "FontName"),
                                FontSize = XmlHelper.GetInt(node.SelectSingleNode("FontSize"), 12),
                                FontSpace = XmlHelper.GetInt(node.SelectSingleNode("FontSpace"), 0),
                                IsBold = XmlHelper.GetInt(node.SelectSingleNode("IsBold"), 0) == 1,
                                IsItalic = XmlHelper.GetInt(node.SelectSingleNode("IsItalic"), 0) == 1,
                                IsUnderLine = XmlHelper.GetInt(node.SelectSingleNode("IsUnderLine1"), 0) == 1,
                            };

                            aling = KDPrintTemplate.GetChildNodeValue(node, "Align").ToLower();
                            if (aling == "center")
                            {
                                dbLabel.Align = TextAlign.Center;
                            }
                            else if (aling == "right")
                            {

                                dbLabel.Align = TextAlign.Right;
                            }
                            else
                            {
                                dbLabel.Align = TextAlign.Left;
                            }
                            dbLabel.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));

                            printItems.Add(dbLabel);
                            break;
                        // The flag is set when IsSerialNumber is anything but the exact string
                        // "True"; the comparison is case-sensitive, so "true" also sets it.
                        case "qrcodebase":
                            ResizeHandles qrcode = new ResizeHandles();
                            qrcode.Title = KDPrintTemplate.GetChildNodeValue(node, "TitleFieldName");
                            qrcode.SetCaption(KDPrintTemplate.GetChildNodeValue(node, "FieldName"));
                            qrcode.SetFlag(KDPrintTemplate.GetChildNodeValue(node, "IsSerialNumber") != bool.TrueString);
                            qrcode.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));

                            printItems.Add(qrcode);
                            break;
                        case "barcodebase":
                            ResizableBarcodeItem barCode = new ResizableBarcodeItem();
                            barCode.Title = KDPrintTemplate.GetChildNodeValue(node, "TitleFieldName");
                            barCode.SetCaption(KDPrintTemplate.GetChildNodeValue(node, "FieldName"));
                            barCode.SetFlag(KDPrintTemplate.GetChildNodeValue(node, "IsSerialNumber") != bool.TrueString);
                            // CodeType defaults to 0 when absent and is turned into a symbology by
                            // KDPrintTemplate.GetEnunBarCodeType.
                            barCode.SetSymbology(KDPrintTemplate.GetEnunBarCodeType(XmlHelper.GetInt(node.SelectSingleNode("CodeType"), 0)));

                            barCode.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));

                            printItems.Add(barCode);
                            break;
                        case "picturebase":

                            ImageItem picture = new ImageItem();
                            string imgPath = KDPrintTemplate.GetChildNodeValue(node, "ImageName");
                            // Checked before the file lookup, so a filtered image is dropped even
                            // when its file exists.
                            if (_incompleteTemplates.Any(path => imgPath.IndexOf(path, StringComparison.InvariantCultureIgnoreCase) >= 0))
                            {
                                break;
                            }
                            // The image path is appended straight after "\data", so it is expected
                            // to start with a separator: data root D:\R and path \img\a.png give
                            // D:\R\data\img\a.png.
                            string source = string.Format(@"{0}\data{1}", _dataRoot, imgPath);
                            // A missing source image is skipped quietly and the rest of the
                            // template still loads.
                            if (!File.Exists(source))
                            {
                                break;
                            }
                            // ImagePath keeps the template's own path, while the saved path set
                            // below points at the copy.
                            picture.ImagePath = imgPath;
                            picture.OriginalSize = KDPrintTemplate.GetChildNodeValue(node, "IsOriginalSize") == bool.TrueString;
                            picture.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));

                            //复制外部文件到Data目录下接口
                            string originalDir = Path.Combine((string)_dataRoot, @"Data\templates");
                            // The copy is named by the current tick count plus the original
                            // extension, e.g. a .png image becomes something like
                            // 638000000000000000.png in Data\templates, and an existing file of
                            // that name is overwritten.
                            string fileName = string.Format("{0}{1}", DateTime.Now.Ticks, Path.GetExtension(picture.ImagePath));
                            string destFile = Path.Combine(originalDir, fileName);
                            File.Copy(source, destFile, true);

                            // Saved relative to the data root, which the print path and the
                            // Designer put in front of it.
                            picture.SetSavedPath(string.Format("\\{0}\\{1}", @"Data\templates", fileName));

                            printItems.Add(picture);


                            break;


                        case "linebase":

                            // Line endpoints come from the colon-separated Rectangle value taken
                            // as four integers: "10:20:110:20" gives Left 10, Top 20, Right 110,
                            // Bottom 20. Fewer than four parts or a non-integer part throws and
                            // ends the whole load.
                            StyledBorderItem line = new StyledBorderItem();
                            line.Weight = XmlHelper.GetInt(node.SelectSingleNode("Weight"), 1);
                            line.Style = KDPrintTemplate.GetEnunDashStyle(XmlHelper.GetInt(node.SelectSingleNode("DashStyle"), 0));
                            var lp = KDPrintTemplate.GetChildNodeValue(node, "Rectangle").Split(':');
                            line.Left = Convert.ToInt32(lp[0]);
                            line.Top = Convert.ToInt32(lp[1]);
                            line.Right = Convert.ToInt32(lp[2]);
                            line.Bottom = Convert.ToInt32(lp[3]);

                            printItems.Add(line);
                            break;

                        case "rectanglebase":

                            // The shape takes weight 1 and dash style 0 when those elements are
                            // absent, and its bounds come from the Rectangle value like the text
                            // items.
                            DashedBorderShape elipse = new DashedBorderShape();
                            elipse.Weight = XmlHelper.GetInt(node.SelectSingleNode("Weight"), 1);
                            elipse.Style = KDPrintTemplate.GetEnunDashStyle(XmlHelper.GetInt(node.SelectSingleNode("DashStyle"), 0));

                            elipse.Rect = KDPrintTemplate.ParseRect(KDPrintTemplate.GetChildNodeValue(node, "Rectangle"));
                            printItems.Add(elipse);
                            break;
                    }

                }
            }
            catch (Exception exception)
            {
                // Any exception ends the whole loop. It is logged here, and null is returned so
                // that nothing is written from the items parsed before the failing node.
                log.ErrorFormat("物流宝导出模板自定义模板 模板配置文件转为用户单据xml : {0}", exception);
                return null;
            }

            return printItems;
        }




        /// <summary>
        /// 云打印 添加单据XML
        /// </summary>
        /// <param name="c"></param>
        /// <param name="printItems"></param>
        private static void CreateXml(object c, IEnumerable<PrintItem> printItems)
        {
            // The item list is kept only when the form name matches one of three patterns: a CJK
            // character followed somewhere by 快递, a name ending in 发票模板, or one ending in 固定格式.
            // Any other name writes a file holding just the log.xml content.
            UserDlyFormsInfo form = (UserDlyFormsInfo)c;
            bool hasTemplate = Regex.IsMatch(form.FormName, @"[\u4e00-\u9fa5].*快递") || Regex.IsMatch(form.FormName, @".*发票模板$") || Regex.IsMatch(form.FormName, @".*固定格式$");
            if (!hasTemplate)
            {
                printItems = new List<PrintItem> { };
            }
            // log.xml under the data root serves as the skeleton; every call reloads it, so items
            // never pile up across calls, and a missing log.xml throws to the caller.
            XmlDocument doc = new XmlDocument();
            string xmlDoc = Path.Combine((string)_dataRoot, "log.xml");
            doc.Load(xmlDoc);

            if (printItems != null)
            {
                // 读出数据表的一些字段,写到XML文件中.
                //通过XML文件来读出其中的值。
                foreach (var item in printItems)
                {
                    XmlNode node = DesignerItemRenderer.BuildItemNode(item, doc);
                    //属性值校验不通过，调过
                    if (node == null)
                    {
                        continue;
                    }
                    // With no root element in log.xml, every built node is dropped and the
                    // skeleton is saved unchanged.
                    if (doc.DocumentElement != null)
                    {
                        doc.DocumentElement.AppendChild(node);
                    }
                }
            }

            // Set only after loading, so it governs how the file is written, not how log.xml was
            // read.
            doc.PreserveWhitespace = true;
            string dataPath = Path.Combine((string)_dataRoot, "data");
            // The output is named by UserFormId and overwrites any earlier file for the same form.
            doc.Save(Path.Combine(dataPath, string.Format("{0}.xml", form.UserFormId)));
        }

        /// <summary>
        /// 物流宝 xml模板 写入文件
        /// </summary>
        /// <param name="c"></param>
        /// <param name="printItems"></param>
        private static void CreateXmlForLogistics(object c, IEnumerable<PrintItem> printItems)
        {
            try
            {
                UserDlyFormsInfo form = (UserDlyFormsInfo)c;
                // Same gate as CreateXml except that the third pattern accepts names ending in 打印单
                // instead of 固定格式, so one form can keep its items in one output and get an empty
                // list in the other.
                bool hasTemplate = Regex.IsMatch(form.FormName, @"[\u4e00-\u9fa5].*快递") || Regex.IsMatch(form.FormName, @".*发票模板$") || Regex.IsMatch(form.FormName, @".*打印单$");
                if (!hasTemplate)
                {
                    printItems = new List<PrintItem> { };
                }

                XmlDocument doc = new XmlDocument();

                XmlNode root = null;
                XmlNode att = null;
                // A fresh document is built here rather than loaded, so the PrintForm root carries
                // only the attributes set below plus one content node per item.
                root = doc.CreateElement("PrintForm");
                doc.AppendChild(root);

                att = doc.CreateNode(XmlNodeType.Attribute, "Dpi", null);
                att.Value = 1.ToString();
                root.Attributes.SetNamedItem(att);

                att = doc.CreateNode(XmlNodeType.Attribute, "TemplateName", null);
                att.Value = form.DlyCorpName;
                root.Attributes.SetNamedItem(att);

                att = doc.CreateNode(XmlNodeType.Attribute, "Provider", null);
                att.Value = "TBQGKJ";
                root.Attributes.SetNamedItem(att);

                // The courier code is appended after "0:0:" and every hyphen is then removed, e.g.
                // code "AB-12" gives "0:0:AB12".
                string range = string.Format("0:0:{0}", form.DlyCorpTBCode);
                att = doc.CreateNode(XmlNodeType.Attribute, "Rectangle", null);
                att.Value = range.Replace("-", "");
                root.Attributes.SetNamedItem(att);

                att = doc.CreateNode(XmlNodeType.Attribute, "MdType", null);
                att.Value = "1";
                root.Attributes.SetNamedItem(att);

                att = doc.CreateNode(XmlNodeType.Attribute, "PaperSize", null);
                att.Value = "180mm,105mm";
                root.Attributes.SetNamedItem(att);

                att = doc.CreateNode(XmlNodeType.Attribute, "Customsize", null);
                // Both placeholders take the first argument, so the value is always "0,0".
                att.Value = string.Format("{0},{0}", "0", "0");
                root.Attributes.SetNamedItem(att);


                if (printItems != null)
                {
                    // 读出数据表的一些字段,写到XML文件中.
                    //通过XML文件来读出其中的值。
                    foreach (var item in printItems)
                    {
                        root.AppendChild(DesignerItemRenderer.BuildItemContentNode(item, doc));
                    }
                }

                // Saves over the template file that LoadPrintItems reads, so in GenerateFormFiles
                // the load must run first; the next load of this form will read the PrintForm
                // layout written here.
                string userFromPath = GetTemplateFilePath(form.FormName);
                doc.PreserveWhitespace = true;
                doc.Save(userFromPath);

            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers such as GenerateFormFiles still
                // report success when this file was not written.
                log.ErrorFormat("物流宝模板xml写入文件 : {0}", e);
            }
        }

        /// <summary>
        /// Returns "" on success and also when parsing failed; only an exception thrown outside the
        /// helpers' own catches, such as a bad template name or a missing log.xml, is returned as
        /// its message.
        /// </summary>
        internal static string GenerateFormFiles(object c)
        {

            try
            {
                List<PrintItem> printItems = LoadPrintItems(c);
                // A template that fails to parse is left unwritten, and "" lets the start's sync
                // go on to the other templates.
                if (printItems == null)
                {
                    return "";
                }
                // Must follow LoadPrintItems, because CreateXmlForLogistics overwrites the
                // template file that LoadPrintItems reads.
                CreateXml(c, printItems);
                CreateXmlForLogistics(c, printItems);
                return "";
            }
            catch (Exception e)
            {
                log.ErrorFormat("云打印解析模板 获取循环打印配置 : {0}", e);
                return e.Message;
            }

        }

        /// <summary>
        /// Returns "" on success or when the stock template file is missing, and the exception
        /// message otherwise; by the time SyncPrintItems throws, the template copy and the form
        /// record already exist.
        /// </summary>
        internal static string TryBuildCustomerForm(object c)
        {

            try
            {
                CopyCustomerUrl(c);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Same contract as TryBuildCustomerForm, applied to a CNMyTemplate.
        /// </summary>
        internal static string TryBuildTemplateForm(object c)
        {
            try
            {
                CopyPath(c);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        private static void CopyPath(object c)
        {


            UserDlyFormsInfo item;
            CNMyTemplate cnTemplate = (CNMyTemplate)c;
            // A CodeId with no matching courier leaves corp null, and reading corp.Name below then
            // throws, which TryBuildTemplateForm turns into its message.
            var corp = _dlyCorps.FirstOrDefault(p => p.CorpId.Equals(cnTemplate.CodeId));

            // Both the stock file name here and the destination built by GetTemplateFilePath use
            // the same resource-supplied extension.
            string templateName = ResourceLookup.GetString2(23408) + _companyTemplates[cnTemplate.Company];
            string sourceFile = Path.Combine(SysConfig.TemplateFilePath, templateName + ResourceLookup.GetString2(42100));
            // Resolved before the existence check, so an invalid template name throws even when
            // the stock file is missing.
            string destFile = GetTemplateFilePath(cnTemplate.TemplateName);
            // A missing stock template ends the call quietly, with no record inserted and ""
            // returned by the wrapper.
            if (!File.Exists(sourceFile))
            {
                return;
            }

            item = new UserDlyFormsInfo
            {
                FormName = cnTemplate.TemplateName,
                PrinterName = cnTemplate.Printer,
                DlyCorpName = corp.Name,
                DlyCorpTBCode = cnTemplate.CpCode,
                DlyCorpId = corp.CorpId,
                DeleteStatus = 0,
                MdType = (int)MdType.DzMd,
                IndexID = 0,

            };
            // The stock file replaces any existing template of the same name before the record is
            // inserted.
            File.Copy(sourceFile, destFile, true);
            _userDlyFormsBll.Insert(item);

            string areaUrl = "";
            // Without a custom template URL an empty string is still passed on, and SyncPrintItems
            // then falls back to log.xml if the download fails.
            if (cnTemplate.CNCustomTemplate != null && !string.IsNullOrEmpty(cnTemplate.CNCustomTemplate.CustomAreaUrl))
            {
                areaUrl = cnTemplate.CNCustomTemplate.CustomAreaUrl;
            }
            SyncPrintItems(item, areaUrl);
        }

        private static void CopyCustomerUrl(object c)
        {

            UserDlyFormsInfo item;
            CNCustomerTemplate cnTemplate = (CNCustomerTemplate)c;
            // Matched by CorpId; the courier's Name then picks the stock template, so an unlisted
            // courier throws KeyNotFoundException at the lookup on the next line.
            var corp = _dlyCorps.FirstOrDefault(p => p.CorpId.Equals(cnTemplate.CorpId));

            string templateName = ResourceLookup.GetString2(23408) + _companyTemplates[corp.Name];
            string sourceFile = Path.Combine(SysConfig.TemplateFilePath, templateName + ResourceLookup.GetString2(42100));
            string destFile = GetTemplateFilePath(cnTemplate.TemplateName);
            if (!File.Exists(sourceFile))
            {
                return;
            }

            item = new UserDlyFormsInfo
            {
                FormName = cnTemplate.TemplateName,
                PrinterName = cnTemplate.PrinterName,
                DlyCorpName = corp.Name,
                DlyCorpId = corp.CorpId,
                DlyCorpTBCode = corp.TBCode,
                DeleteStatus = 0,
                MdType = (int)MdType.DzMd,
                IndexID = 0,
            };
            File.Copy(sourceFile, destFile, true);
            _userDlyFormsBll.Insert(item);

            // The URL is a resource-supplied format string filled with TemplateItem, or with ""
            // when that is null or whitespace.
            string areaUrl = string.Format(ResourceLookup.GetString2(42666), string.IsNullOrWhiteSpace(cnTemplate.TemplateItem) ? "" : cnTemplate.TemplateItem);
            SyncPrintItems(item, areaUrl);
        }

        private static string GetTemplateFilePath(string name)
        {
            // An empty template folder setting resolves "." against the process's current
            // directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(SysConfig.TemplateFilePath) ? "." : SysConfig.TemplateFilePath);
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(baseDir, name + ResourceLookup.GetString2(42100)));
            // The prefix always ends with a separator, so a sibling folder such as C:\T2 does not
            // pass as being inside C:\T. For example, with base C:\T, the name "..\x" resolves to
            // C:\x plus the template extension and throws, while "a" gives C:\T\a plus that extension.
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid template name: " + name);
            }
            return path;
        }

        /// <summary>
        /// Both arguments are cast inside: c must be a UserDlyFormsInfo and url a string.
        /// </summary>
        internal static void SyncPrintItems(object c, object url)
        {
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver stops the downloaded XML from fetching external DTDs or
            // entities while it loads.
            doc.XmlResolver = null;
            try
            {
                string data = new WebUtils().DoGet((string)url, null);
                data = HttpUtility.HtmlDecode(data);
                doc.LoadXml(data);
            }
            catch (Exception e)
            {
                // Any download, decode or parse failure switches to the local log.xml; if that
                // load also throws, the exception leaves this method uncaught.
                string xmlDoc = Path.Combine((string)_dataRoot, "log.xml");
                doc.Load(xmlDoc);
                log.ErrorFormat("物流宝最新运单 : {0}", e);
            }

            List<PrintItem> printItems = new List<PrintItem>();
            // Only two node kinds are converted: nodes whose name matches a resource-supplied
            // string, dispatched by the name of their first child, and linebase nodes. Each
            // matched node needs a first child, and all other nodes are ignored.
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.Name.Equals(ResourceLookup.GetString2(24388), StringComparison.OrdinalIgnoreCase))
                {
                    XmlNode child = node.FirstChild;
                    switch (child.Name)
                    {
                        case "Context":
                            // Text with no marker string becomes a fixed label; text containing
                            // the marker becomes a bound field whose name is taken from the text.
                            if (child.InnerText.IndexOf(ResourceLookup.GetString2(43126)) < 0)
                            {
                                printItems.Add(ReadLabelItemNode(node));
                            }
                            else
                            {
                                printItems.Add(ReadFieldItemNode(node));
                            }
                            break;
                        case "barcodebase":
                            // A child named barcodebase whose attribute reads qrcodebase becomes
                            // the same ResizeHandles item that LoadPrintItems uses for QR codes.
                            if (child.Attributes[ResourceLookup.GetString2(25036)].Value.Equals("qrcodebase"))
                            {
                                printItems.Add(ReadCheckBoxItemNode(node));
                            }
                            else
                            {
                                printItems.Add(ReadBarCodeItemNode(node));
                            }
                            break;
                        case "Rectangle":
                            printItems.Add(ReadImageItemNode(node));
                            break;
                    }
                }
                else if (node.Name.Equals("linebase", StringComparison.OrdinalIgnoreCase))
                {
                    printItems.Add(ReadLineItemNode(node));
                }
            }

            // Runs the writers in the opposite order to GenerateFormFiles; since each builds its
            // own document, the order does not change either output.
            CreateXmlForLogistics(c, printItems);
            CreateXml(c, printItems);
        }

        private static FieldItem ReadFieldItemNode(XmlNode node)
        {
            FieldItem item = new FieldItem();
            // TryParse leaves a coordinate at 0 when its text is not a number, but a missing
            // attribute throws when its Value is read.
            float left = 0f, top = 0f, width = 0f, height = 0f;
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(17208)].Value, out left);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24446)].Value, out top);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24456)].Value, out width);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24470)].Value, out height);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            // 140 is added to top before scaling by the screen DPI, so a top of 10 is passed to
            // MultiplyToInt as 150; left, width and height are scaled unchanged.
            item.Rect = new Rectangle(UnitConverter.MultiplyToInt(dpi, left), UnitConverter.MultiplyToInt(dpi, top + 140f), UnitConverter.MultiplyToInt(dpi, width), UnitConverter.MultiplyToInt(dpi, height));

            XmlNode child = node.FirstChild;
            if (child.Attributes != null)
            {
                item.Caption = child.Attributes[ResourceLookup.GetString2(43136)].Value;
                // The style string is split on ';' and each part on ':'; in "a:1;b" the part "b"
                // has no value and is skipped, and keys are compared case-insensitively.
                foreach (string style in child.Attributes["DashStyle"].Value.Split(';'))
                {
                    string[] pair = style.Split(':');
                    if (pair.Length < 2)
                    {
                        continue;
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43176), StringComparison.OrdinalIgnoreCase))
                    {
                        // Unlike the coordinates, a non-numeric font size throws here.
                        item.FontSize = float.Parse(pair[1]);
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43196), StringComparison.OrdinalIgnoreCase))
                    {
                        item.FontFamily = pair[1];
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43220), StringComparison.OrdinalIgnoreCase))
                    {
                        // Bold stays true for any value except one resource string; italic and
                        // underline are compared with a different one.
                        item.IsBold = !pair[1].Equals(ResourceLookup.GetString2(24734));
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43244), StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsItalic = !pair[1].Equals(ResourceLookup.GetString2(24762));
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43270), StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsUnderLine = !pair[1].Equals(ResourceLookup.GetString2(24762));
                    }
                }
            }

            // Regex.Match gives "" when nothing matches, so Name is then "". A match such as
            // $DeliverPhone$ becomes ${TEL}, and a token not in the map is kept as is.
            string value = Regex.Match(child.InnerText, ResourceLookup.GetString2(43300)).Value;
            item.Name = _senderMap.ContainsKey(value) ? _senderMap[value] : value;
            return item;
        }

        private static LabelItem ReadLabelItemNode(XmlNode node)
        {
            LabelItem item = new LabelItem();
            float left = 0f, top = 0f, width = 0f, height = 0f;
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(17208)].Value, out left);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24446)].Value, out top);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24456)].Value, out width);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24470)].Value, out height);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            item.Rect = new Rectangle(UnitConverter.MultiplyToInt(dpi, left), UnitConverter.MultiplyToInt(dpi, top + 140f), UnitConverter.MultiplyToInt(dpi, width), UnitConverter.MultiplyToInt(dpi, height));

            // Same coordinate and style handling as ReadFieldItemNode, but the label keeps the
            // element's whole text as its content, with no token lookup.
            XmlNode child = node.FirstChild;
            if (child.Attributes != null)
            {
                foreach (string style in child.Attributes["DashStyle"].Value.Split(';'))
                {
                    string[] pair = style.Split(':');
                    if (pair.Length < 2)
                    {
                        continue;
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43176), StringComparison.OrdinalIgnoreCase))
                    {
                        item.FontSize = float.Parse(pair[1]);
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43196), StringComparison.OrdinalIgnoreCase))
                    {
                        item.FontFamily = pair[1];
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43220), StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsBold = !pair[1].Equals(ResourceLookup.GetString2(24734));
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43244), StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsItalic = !pair[1].Equals(ResourceLookup.GetString2(24762));
                    }
                    if (pair[0].Equals(ResourceLookup.GetString2(43270), StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsUnderLine = !pair[1].Equals(ResourceLookup.GetString2(24762));
                    }
                }
            }

            item.Content = child.InnerText;
            return item;
        }

        private static ResizeHandles ReadCheckBoxItemNode(XmlNode node)
        {
            ResizeHandles item = new ResizeHandles();
            float left = 0f, top = 0f, width = 0f, height = 0f;
            // The title comes from a resource string, and the geometry is read the same way as in
            // the other Read*Node helpers.
            item.Title = ResourceLookup.GetString2(43348);
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(17208)].Value, out left);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24446)].Value, out top);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24456)].Value, out width);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24470)].Value, out height);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            item.Rect = new Rectangle(UnitConverter.MultiplyToInt(dpi, left), UnitConverter.MultiplyToInt(dpi, top + 140f), UnitConverter.MultiplyToInt(dpi, width), UnitConverter.MultiplyToInt(dpi, height));

            XmlNode child = node.FirstChild;
            if (child.Attributes != null)
            {
                // The flag is only set when the child has an attribute collection; otherwise it
                // keeps whatever value a new ResizeHandles starts with.
                item.SetFlag(child.InnerText.IndexOf(ResourceLookup.GetString2(43126)) < 0);
            }
            // With the flag set, the raw text becomes the caption; otherwise the first token
            // match, mapped through _senderMap, becomes the caption.
            if (item.GetFlag())
            {
                item.SetCaption(child.InnerText);
            }
            else
            {
                string value = Regex.Match(child.InnerText, ResourceLookup.GetString2(43300)).Value;
                item.SetCaption(_senderMap.ContainsKey(value) ? _senderMap[value] : value);
                // Replaces every match of the pattern in the child's text within the loaded
                // document, not just the first one.
                child.InnerText = Regex.Replace(child.InnerText, ResourceLookup.GetString2(43300), item.GetCaption());
            }
            return item;
        }

        private static ResizableBarcodeItem ReadBarCodeItemNode(XmlNode node)
        {
            ResizableBarcodeItem item = new ResizableBarcodeItem();
            float left = 0f, top = 0f, width = 0f, height = 0f;
            // Mirrors ReadCheckBoxItemNode step for step, but builds a barcode item with its own
            // resource-supplied title.
            item.Title = ResourceLookup.GetString2(43358);
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(17208)].Value, out left);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24446)].Value, out top);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24456)].Value, out width);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24470)].Value, out height);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            item.Rect = new Rectangle(UnitConverter.MultiplyToInt(dpi, left), UnitConverter.MultiplyToInt(dpi, top + 140f), UnitConverter.MultiplyToInt(dpi, width), UnitConverter.MultiplyToInt(dpi, height));

            XmlNode child = node.FirstChild;
            if (child.Attributes != null)
            {
                item.SetFlag(child.InnerText.IndexOf(ResourceLookup.GetString2(43126)) < 0);
            }
            if (item.GetFlag())
            {
                item.SetCaption(child.InnerText);
            }
            else
            {
                string value = Regex.Match(child.InnerText, ResourceLookup.GetString2(43300)).Value;
                item.SetCaption(_senderMap.ContainsKey(value) ? _senderMap[value] : value);
                child.InnerText = Regex.Replace(child.InnerText, ResourceLookup.GetString2(43300), item.GetCaption());
            }
            return item;
        }

        private static ImageItem ReadImageItemNode(XmlNode node)
        {
            ImageItem item = new ImageItem();
            float left = 0f, top = 0f, width = 0f, height = 0f;
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(17208)].Value, out left);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24446)].Value, out top);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24456)].Value, out width);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24470)].Value, out height);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            item.Rect = new Rectangle(UnitConverter.MultiplyToInt(dpi, left), UnitConverter.MultiplyToInt(dpi, top + 140f), UnitConverter.MultiplyToInt(dpi, width), UnitConverter.MultiplyToInt(dpi, height));

            XmlNode child = node.FirstChild;
            // The image path is read from an attribute of the first child and used for both
            // ImagePath and the saved path, so no file is copied here, unlike the picturebase case
            // in LoadPrintItems.
            string imagePath = child.Attributes[ResourceLookup.GetString2(25078)].Value;
            item.ImagePath = imagePath;
            item.SetSavedPath(imagePath);
            return item;
        }

        private static StyledBorderItem ReadLineItemNode(XmlNode node)
        {
            StyledBorderItem item = new StyledBorderItem();
            // Endpoints come from four attributes of the node itself rather than a Rectangle
            // value, and a number that fails to parse reads as 0.
            float x1 = 0f, y1 = 0f, x2 = 0f, y2 = 0f;
            if (node.Attributes != null)
            {
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24846)].Value, out x1);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24862)].Value, out y1);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24878)].Value, out x2);
                float.TryParse(node.Attributes[ResourceLookup.GetString2(24890)].Value, out y2);
            }
            int dpi = DeviceCapsReader.GetScreenDpi();
            item.Left = UnitConverter.MultiplyToInt(dpi, x1);
            // Both y values get the same 140 offset as the top edge of the other items, so lines
            // stay aligned with them after scaling.
            item.Top = UnitConverter.MultiplyToInt(dpi, y1 + 140f);
            item.Right = UnitConverter.MultiplyToInt(dpi, x2);
            item.Bottom = UnitConverter.MultiplyToInt(dpi, y2 + 140f);
            return item;
        }
    }
}
