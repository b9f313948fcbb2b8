/*
 * Builds a print template model from an XML file. LoadFromFile reads paper size, margins and a
 * picture position from the root element's attributes. It then walks the root's direct children
 * and turns each recognised element into a label, data item, QR code, barcode, image, line or
 * rectangle, each added to its own list. Small static parsers turn colon-separated text into
 * points, rectangles and enum values, and several element and attribute names come from
 * GetStringResource rather than being written inline. The constructor creates every list, so both
 * new and loaded templates can be filled without null checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印模板实体
    /// </summary>
    public class KDPrintTemplate
    {
        /// <summary>
        /// Backing list for the read-only items property; LoadFromFile adds the data-bound elements
        /// to it.
        /// </summary>
        private List<KDPrintTemplateItem> _items;

        public KDPrintTemplate()
        {
            // All seven lists are created here, which lets LoadFromFile call Add on them directly.
            // PaperWidth and PaperHeight stay at 0 unless the file sets them.
            _items = new List<KDPrintTemplateItem>();
            ImageItems = new List<KDPrintTemplateImage>();
            Labels = new List<KDPrintTemplateLabel>();
            QrCodes = new List<KDPrintTemplateBar>();
            BarCodes = new List<KDPrintTemplateBar>();
            LineItems = new List<KDPrintTemplateLine>();
            RectItems = new List<KDPrintTemplateRect>();
            // Kept at 0 when the file's margin attribute is missing or has only one part.
            LeftMargin = 0f;
            TopMargin = 0f;
        }

        /// <summary>
        /// Has no setter, so callers can change the list's contents but cannot replace the list.
        /// </summary>
        public List<KDPrintTemplateItem> items
        {
            get { return _items; }
        }

        public List<KDPrintTemplateLabel> Labels { get; private set; }

        public List<KDPrintTemplateBar> QrCodes { get; private set; }

        public List<KDPrintTemplateBar> BarCodes { get; private set; }

        public List<KDPrintTemplateImage> ImageItems { get; private set; }

        public List<KDPrintTemplateLine> LineItems { get; private set; }

        public List<KDPrintTemplateRect> RectItems { get; private set; }

        public Point picposition { get; set; }

        public string image { get; set; }

        public float PaperWidth { get; set; }

        public float PaperHeight { get; set; }

        public float LeftMargin { get; set; }

        public float TopMargin { get; set; }

        public string TemplateName { get; set; }

        public string TemplateFileName { get; set; }

        /// <summary>
        /// 通过一个模板文件的路径加载一个模板
        /// </summary>
        /// <param name="templateFile">模板文件路径</param>
        /// <returns></returns>
        public static KDPrintTemplate LoadFromFile(string templateFile)
        {
            // Stays null when the file does not exist, so callers must check the result for null.
            KDPrintTemplate printTemplate = null;
            XmlDocument xmldoc = new XmlDocument();
            XmlNode node;
            string[] value;
            string nodeName;
            XmlNode xmlNode;
            KDPrintTemplateItem item;
            KDPrintTemplateLabel label;
            KDPrintTemplateBar bar;
            KDPrintTemplateBar qrCode;
            KDPrintTemplateImage image;
            KDPrintTemplateLine line;
            string[] highlight;
            KDPrintTemplateRect rect;

            //读取XML
            if (!File.Exists(templateFile))
            {
                return printTemplate;
            }
            printTemplate = new KDPrintTemplate();
            // Clearing the resolver stops Load from fetching external resources such as DTDs or
            // entities that the XML refers to.
            xmldoc.XmlResolver = null;
            // Malformed XML throws here, before any element is parsed.
            xmldoc.Load(templateFile);
            //获取根节点
            XmlElement xe = xmldoc.DocumentElement;
            //打印模板名
            printTemplate.TemplateName = Path.GetFileNameWithoutExtension(templateFile);
            // The picture position and image come from attributes named by resource strings; a
            // missing attribute gives "", which ParsePoint turns into (0,0).
            printTemplate.picposition = ParsePoint(GetAttributeValue(xe.Attributes[GetStringResource(42404)]));
            printTemplate.image = GetAttributeValue(xe.Attributes[GetStringResource(25064)]);
            //读取打印模板节点
            node = xe.Attributes[GetStringResource(42474)];
            if (node != null && node.Value.Length > 0)
            {
                // Convert.ToSingle uses the current culture, so a decimal separator that does not
                // match it throws a FormatException.
                printTemplate.PaperWidth = Convert.ToSingle(node.Value);
            }
            node = xe.Attributes[GetStringResource(42508)];
            if (node != null && node.Value.Length > 0)
            {
                printTemplate.PaperHeight = Convert.ToSingle(node.Value);
            }
            node = xe.Attributes["margin"];
            if (node != null && node.Value.Length > 0)
            {
                // For a value such as "5:8", LeftMargin becomes 5 and TopMargin becomes 8. For
                // "5", the split has one part and both margins keep their default of 0. Any parts
                // after the second are ignored.
                value = node.Value.Split(':');
                if (value.Length > 1)
                {
                    printTemplate.LeftMargin = Convert.ToSingle(value[0]);
                    printTemplate.TopMargin = Convert.ToSingle(value[1]);
                }
            }

            //遍历XML节点
            XmlNodeList nodes = xe.ChildNodes;
            foreach (XmlNode xn in nodes)
            {
                // Element names are lowercased before they are compared, so "Label" and "LABEL"
                // both match. The child lookups below are XPath names and are still
                // case-sensitive. Elements that match no branch are skipped.
                nodeName = xn.Name.ToLower();

                if (nodeName == "label")
                {
                    label = new KDPrintTemplateLabel();

                    label.Text = GetChildNodeValue(xn, "text");

                    label.font = GetChildNodeValue(xn, "font");

                    xmlNode = xn.SelectSingleNode("fontsize");
                    // 12 is the fallback size passed to XmlHelper.GetInt; italic and underline are
                    // switched on only when their value reads as exactly 1.
                    label.fontsize = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 12);

                    xmlNode = xn.SelectSingleNode("fontspace");
                    label.fontspace = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0);

                    xmlNode = xn.SelectSingleNode("border");
                    label.border = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0);

                    xmlNode = xn.SelectSingleNode("italic");
                    label.italic = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0) == 1;

                    xmlNode = xn.SelectSingleNode("underline");
                    label.underline = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0) == 1;

                    label.align = GetChildNodeValue(xn, "textalign");

                    // An empty or malformed position gives an empty rectangle, not an exception.
                    label.position = ParseRect(GetChildNodeValue(xn, "position"));

                    printTemplate.Labels.Add(label);
                }
                else if (nodeName == GetStringResource(25278))
                {
                    // Data items carry the same font and layout fields as labels, plus name, ucode
                    // and a caption, and go into the items list.
                    item = new KDPrintTemplateItem();

                    item.name = GetChildNodeValue(xn, "name");

                    item.ucode = GetChildNodeValue(xn, "ucode");

                    item.Label = GetChildNodeValue(xn, "label");

                    item.font = GetChildNodeValue(xn, "font");

                    xmlNode = xn.SelectSingleNode("fontsize");
                    item.fontsize = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 12);

                    xmlNode = xn.SelectSingleNode("fontspace");
                    item.fontspace = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0);

                    xmlNode = xn.SelectSingleNode("border");
                    item.border = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0);

                    xmlNode = xn.SelectSingleNode("italic");
                    item.italic = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0) == 1;

                    xmlNode = xn.SelectSingleNode("underline");
                    item.underline = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0) == 1;

                    item.align = GetChildNodeValue(xn, "textalign");

                    item.position = ParseRect(GetChildNodeValue(xn, "position"));

                    printTemplate.items.Add(item);
                }
                else if (nodeName == GetStringResource(25048))
                {
                    qrCode = new KDPrintTemplateBar();

                    qrCode.Ucode = GetChildNodeValue(xn, "ucode");

                    // IsFixed is false only when the child's text is exactly "default". A missing
                    // "fixed" child gives "", so IsFixed becomes true.
                    qrCode.IsFixed = GetChildNodeValue(xn, "fixed") != "default";

                    qrCode.position = ParseRect(GetChildNodeValue(xn, "position"));

                    printTemplate.QrCodes.Add(qrCode);
                }
                else if (nodeName == GetStringResource(25018))
                {
                    bar = new KDPrintTemplateBar();

                    bar.Ucode = GetChildNodeValue(xn, "ucode");

                    bar.IsFixed = GetChildNodeValue(xn, "fixed") != "default";

                    bar.position = ParseRect(GetChildNodeValue(xn, "position"));

                    xmlNode = xn.SelectSingleNode("type");
                    // The numeric type is converted through GetEnunBarCodeType; 0 is the fallback
                    // passed when the "type" child is absent.
                    bar.BarCodeType = GetEnunBarCodeType(Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0));

                    printTemplate.BarCodes.Add(bar);
                }
                else if (nodeName == GetStringResource(25374))
                {
                    image = new KDPrintTemplateImage();

                    image.ImagePath = GetChildNodeValue(xn, "url");

                    // Same rule as IsFixed: OriginalSize is true unless the "size" text equals
                    // "default".
                    image.OriginalSize = GetChildNodeValue(xn, "size") != "default";

                    image.position = ParseRect(GetChildNodeValue(xn, "position"));

                    printTemplate.ImageItems.Add(image);
                }
                else if (nodeName == GetStringResource(24834))
                {
                    line = new KDPrintTemplateLine();

                    xmlNode = xn.SelectSingleNode("width");
                    line.Weight = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 1);

                    // Lines and rectangles read their dash style from a child whose name comes
                    // from the same resource string.
                    xmlNode = xn.SelectSingleNode(GetStringResource(24486));
                    line.Style = GetEnunDashStyle(Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0));

                    // Lines use four integer endpoints rather than a rectangle. For example,
                    // "0:0:100:0" gives X1=0, Y1=0, X2=100 and Y2=0. Parts after the fourth are
                    // ignored.
                    highlight = GetChildNodeValue(xn, "position").Split(':');

                    // Unlike ParseRect, this has no fallback. A position with fewer than four
                    // parts throws an IndexOutOfRangeException, and non-integer text such as
                    // "10.5" throws a FormatException.
                    line.X1 = Convert.ToInt32(highlight[0]);
                    line.Y1 = Convert.ToInt32(highlight[1]);
                    line.X2 = Convert.ToInt32(highlight[2]);
                    line.Y2 = Convert.ToInt32(highlight[3]);

                    printTemplate.LineItems.Add(line);
                }
                else if (nodeName == GetStringResource(24966))
                {
                    rect = new KDPrintTemplateRect();

                    xmlNode = xn.SelectSingleNode("width");
                    rect.Weight = Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 1);

                    xmlNode = xn.SelectSingleNode(GetStringResource(24486));
                    rect.Style = GetEnunDashStyle(Zenmetra.Utility.XmlHelper.GetInt(xmlNode, 0));

                    rect.position = ParseRect(GetChildNodeValue(xn, "position"));

                    printTemplate.RectItems.Add(rect);
                }
            }//End For

            // Set only after every element has parsed, so a template returned from this method
            // always records the file it came from.
            printTemplate.TemplateFileName = templateFile;

            return printTemplate;
        }

        /// <summary>
        /// Returns the InnerText of the first child matching the XPath name, which joins the text
        /// of all its descendants. Returns "" when there is no match, so callers can compare or
        /// split the result without a null check.
        /// </summary>
        public static string GetChildNodeValue(XmlNode n, string childNodeName)
        {
            XmlNode cn;
            cn = n.SelectSingleNode(childNodeName);
            if (cn != null)
            {
                return cn.InnerText;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Turns a missing attribute into "" so the parsers only need to check for empty strings.
        /// </summary>
        private static string GetAttributeValue(XmlNode attribute)
        {
            return attribute != null ? attribute.Value : "";
        }

        private static string GetStringResource(int id)
        {
            // The "as string" yields null if the lookup returns something that is not a string;
            // node names compared against null never match.
            return Resources2.ResourceLookup.GetString2(id) as string;
        }

        /// <summary>
        /// 根据字符串解析出一个Point
        /// </summary>
        /// <param name="str">字符串，格式为：10:10</param>
        /// <returns></returns>
        public static Point ParsePoint(string str)
        {
            Point p;

            if (string.IsNullOrEmpty(str))
            {
                p = new Point();
            }
            else
            {
                // For example, "10:10" gives Point(10,10). Anything other than exactly two parts
                // gives (0,0), while two non-integer parts make int.Parse throw.
                string[] value = str.Split(':');

                if (value.Length != 2)
                {
                    p = new Point();
                }
                else
                {
                    p = new Point(int.Parse(value[0]), int.Parse(value[1]));
                }
            }
            
            return p;
        }

        /// <summary>
        /// 根据字符串解析出一个Rectangle
        /// </summary>
        /// <param name="str">字符串，格式为：10:10:33:33</param>
        /// <returns></returns>
        public static Rectangle ParseRect(string str)
        {
            RectangleF o;
            string[] value;

            if (string.IsNullOrEmpty(str))
            {
                o = new RectangleF();
            }
            else
            {
                value = str.Split(':');
                if (value.Length != 4)
                {
                    o = new RectangleF();
                }
                else
                {
                    // Parts are read as X, Y, Width and Height in that order.
                    o = new RectangleF(Convert.ToSingle(value[0]), Convert.ToSingle(value[1]), Convert.ToSingle(value[2]), Convert.ToSingle(value[3]));
                }
            }
            // Each component is rounded separately, so "10.6:10.4:33:33" becomes X=11, Y=10,
            // Width=33, Height=33.
            return Rectangle.Round(o);
        }

        /// <summary>
        /// 将int值转换为DashStyle枚举
        /// </summary>
        /// <param name="dashInt">int型枚举值</param>
        /// <returns></returns>
        public static DashStyle GetEnunDashStyle(int dashInt)
        {
            // Enum.Parse accepts a numeric string even when no DashStyle member has that value, so
            // an undefined number comes back as an unnamed enum value instead of throwing.
            return (DashStyle)Enum.Parse(typeof(DashStyle), dashInt.ToString());
        }

        /// <summary>
        /// 将int值转换为BarCodeType枚举
        /// </summary>
        /// <param name="barCodeInt">int型枚举值</param>
        /// <returns></returns>
        public static BarcodeLib.BarCodeType GetEnunBarCodeType(int barCodeInt)
        {
            // Converts the same way as GetEnunDashStyle, but targets BarcodeLib's BarCodeType; the
            // number in the template must match that enum's underlying values.
            return (BarcodeLib.BarCodeType)Enum.Parse(typeof(BarcodeLib.BarCodeType), barCodeInt.ToString());
        }
    }
}
