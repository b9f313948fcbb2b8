/*
 * Reads a per-shop XML settings file into fields when the object is built, and later fills a
 * template XML with those values and saves it. The constructor walks the settings root's children
 * by position and turns each child of the two area nodes into a LabelElement through ParseArea. It
 * also copies the margin, barcode and order values from the supplied setting object. TrySaveBill
 * must run after construction because it reads the fields the constructor set. It writes bill
 * number, date, margins and a derived width into namespace-qualified template nodes, saves the
 * file to TemplatePath, and returns UpdateDocument's result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
namespace App.Reporting {
    internal partial class ApiWrappers {
        /// <summary>
        /// These five paths share the same base: LoadDefaultValue combined with one fixed folder
        /// segment. TrySaveBill loads TemplateXml and writes its output to TemplatePath.
        /// </summary>
        private object TemplatePath;
        private object TemplateXml;
        private object ExportDirectory;
        private object LogDirectory;
        private object ErrorDirectory;
        /// <summary>
        /// This starts as the base folder. The constructor then appends a file name built from the
        /// shop's type and ident, and loads the settings from that file.
        /// </summary>
        private object TemplateText;
        private static readonly object Logger;
        private object Shop;
        /// <summary>
        /// Both keep fixed defaults until the settings file supplies inner text. TrySaveBill parses
        /// DeliveryDate as a number, so its text must be numeric.
        /// </summary>
        private object DeliveryDate;
        private object BillNumber;
        /// <summary>
        /// Each list stays null, not empty, unless its node exists and has at least one child, so
        /// readers must check for null.
        /// </summary>
        private List<LabelElement> ShippingAreas;
        private List<LabelElement> ExcludedAreas;
        /// <summary>
        /// ParseArea overwrites this on every call, so after construction it holds the last area
        /// parsed.
        /// </summary>
        private object CurrentArea;
        private object ShopName;
        private bool IsPrintEnabled;
        private bool IsPrintPrice;
        private object SourceName;
        private object Carrier;
        private object ServiceName;
        private bool IsAreaHidden;
        private object ItemText;
        private object SettingNode;
        private bool IsAttributeSet;
        private object Setting;
        private object ShippingSetting;
        /// <summary>
        /// Set to twice the setting's left margin and subtracted from the numeric date value in
        /// TrySaveBill.
        /// </summary>
        private double Margin;
        internal double Amount;
        internal double ExtraOffset;
        private object Footer;
        private object namespaceUri;
        private int ItemCount;
        private int ColumnsPerPage;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ApiWrappers(string sourceName, Zenmetra.Models.DeliveryBillSettingInfo setting, Zenmetra.Models.ShopInfo shop) {
            InitializeDependencies();
            TemplatePath = CombinePath(CombinePath(LoadDefaultValue(), ResolveString(21994)), ResolveString(60498));
            TemplateXml = CombinePath(CombinePath(LoadDefaultValue(), ResolveString(21994)), ResolveString(60548));
            ExportDirectory = CombinePath(CombinePath(LoadDefaultValue(), ResolveString(21994)), ResolveString(60596));
            LogDirectory = CombinePath(CombinePath(LoadDefaultValue(), ResolveString(21994)), ResolveString(60638));
            ErrorDirectory = CombinePath(CombinePath(LoadDefaultValue(), ResolveString(21994)), ResolveString(60678));
            TemplateText = CombinePath(LoadDefaultValue(), ResolveString(21994));
            DeliveryDate = ResolveString(26890);
            BillNumber = ResolveString(26898);
            ShippingAreas = null;
            ExcludedAreas = null;
            CurrentArea = null;
            ShopName = ResolveString(60720);
            IsPrintEnabled = true;
            IsPrintPrice = true;
            SourceName = string.Empty;
            Carrier = string.Empty;
            ServiceName = string.Empty;
            IsAreaHidden = false;
            ItemText = ResolveString(60728);
            SettingNode = null;
            IsAttributeSet = false;
            ShippingSetting = new Zenmetra.BLL.ShippingSetting();
            Margin = 0d;
            Amount = 0d;
            ExtraOffset = 0d;
            Footer = null;
            namespaceUri = ResolveString(60736);
            ItemCount = 50;
            ColumnsPerPage = 50;
            // Any exception in this block is logged and swallowed. Fields assigned before the
            // failing step keep their new values, and the rest keep the defaults above.
            try {
                Shop = shop;
                // The file name comes from a format string filled with the shop type and ident, so
                // each shop reads its own settings file.
                TemplateText = CombinePath(TemplateText, FormatString(ResolveString(22020), GetShopType(shop), GetShopIdent(shop)));
                XmlDocument document = new XmlDocument();
                LoadXmlDocument(document, TemplateText);
                // The code expects the root element at child index 1 of the document, not index 0.
                XmlNode root = (XmlNode)GetNodeListItem(GetChildNodes(document), 1);
                // Root children are read strictly by position: 0 areas, 1 excluded areas, 2
                // setting node, 3 date, 4 bill number, 5 shop node, 6 price flag, 7 hidden flag, 8
                // item text. Reordering elements in the XML shifts every field.
                int index = 0;
                XmlNode areasNode = (XmlNode)GetNodeListItem(GetChildNodes(root), index++);
                XmlNode excludedNode = (XmlNode)GetNodeListItem(GetChildNodes(root), index++);
                SettingNode = GetNodeListItem(GetChildNodes(root), index++);
                // This guard lets a file without a setting node skip the attribute check, so
                // IsAttributeSet stays false.
                if (SettingNode != null) {
                    XmlAttribute attribute = (XmlAttribute)GetAttributeByName(GetAttributes(SettingNode), ResolveString(60886));
                    // True only when the attribute exists and its text equals one fixed value. A
                    // missing attribute or any other text gives false.
                    IsAttributeSet = attribute != null && StringValueEquals(GetInnerText(attribute), ResolveString(20740));
                }
                DeliveryDate = GetInnerText(GetNodeListItem(GetChildNodes(root), index++));
                BillNumber = GetInnerText(GetNodeListItem(GetChildNodes(root), index++));
                // Child 5 holds two values: its first child is the shop name and its second the
                // print flag. The index advances only on the second read, so both reads use the
                // same node.
                ShopName = GetInnerText(GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(root), index)), 0));
                // Each flag compares inner text with the same fixed string. Any other text,
                // including empty, gives false.
                IsPrintEnabled = StringMethodEquals(GetInnerText(GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(root), index++)), 1)), ResolveString(24776));
                IsPrintPrice = StringMethodEquals(GetInnerText(GetNodeListItem(GetChildNodes(root), index++)), ResolveString(24776));
                IsAreaHidden = StringMethodEquals(GetInnerText(GetNodeListItem(GetChildNodes(root), index++)), ResolveString(24776));
                ItemText = GetInnerText(GetNodeListItem(GetChildNodes(root), index++));
                IEnumerator enumerator;
                IDisposable disposable;
                if (areasNode != null && GetNodeListCount(GetChildNodes(areasNode)) > 0) {
                    ShippingAreas = new List<LabelElement>();
                    enumerator = (IEnumerator)GetNodeListEnumerator(GetChildNodes(areasNode));
                    try {
                        while (MoveNextEnumerator(enumerator)) {
                            XmlNode child = (XmlNode)GetEnumeratorCurrent(enumerator);
                            ShippingAreas.Add(ParseArea(child));
                        }
                    } finally {
                        // Disposes the enumerator if it supports IDisposable, matching what a
                        // foreach loop would do.
                        disposable = enumerator as IDisposable;
                        if (disposable != null) {
                            DisposeObject(disposable);
                        }
                    }
                }
                // Fetches child 1 of the document's child 1 again. This is the same position read
                // into excludedNode earlier.
                excludedNode = (XmlNode)GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(document), 1)), 1);
                if (excludedNode != null && GetNodeListCount(GetChildNodes(excludedNode)) > 0) {
                    ExcludedAreas = new List<LabelElement>();
                    enumerator = (IEnumerator)GetNodeListEnumerator(GetChildNodes(excludedNode));
                    try {
                        while (MoveNextEnumerator(enumerator)) {
                            XmlNode child = (XmlNode)GetEnumeratorCurrent(enumerator);
                            ExcludedAreas.Add(ParseArea(child));
                        }
                    } finally {
                        disposable = enumerator as IDisposable;
                        if (disposable != null) {
                            DisposeObject(disposable);
                        }
                    }
                }
                // These are assigned only after all XML parsing succeeds. A failure above leaves
                // Setting unset, and SourceName, Carrier and ServiceName stay empty strings.
                Setting = setting;
                SourceName = sourceName;
                Carrier = GetPrintBarcode(setting);
                ServiceName = GetOrderNo(setting);
                // For example, a left margin of "5" gives a Margin of 10.
                Margin = ParseDouble(GetMarginLeft(setting)) * 2d;
            } catch (Exception ex) {
                LogDebug(Logger, ConcatStrings(ResolveString(60922), GetExceptionMessage(ex)));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LabelElement ParseArea(XmlNode node) {
            CurrentArea = new LabelElement();
            SetElementText(CurrentArea, GetInnerText(GetNodeListItem(GetChildNodes(node), 0)));
            SetElementWidth(CurrentArea, ParseSingle(GetInnerText(GetNodeListItem(GetChildNodes(node), 1))));
            SetElementHeight(CurrentArea, ParseSingle(GetInnerText(GetNodeListItem(GetChildNodes(node), 2))));
            SetElementTop(CurrentArea, ParseSingle(GetInnerText(GetNodeListItem(GetChildNodes(node), 4))));
            SetElementLeft(CurrentArea, ParseSingle(GetInnerText(GetNodeListItem(GetChildNodes(node), 3))));
            // Child 5 is read as the image path only when the text is non-empty and equals one
            // fixed marker. For every other area the image path is left unset.
            bool skipImage = IsNullOrEmptyString(GetElementText(CurrentArea)) || !StringMethodEquals(ResolveString(61008), GetElementText(CurrentArea));
            if (!skipImage) {
                SetElementImagePath(CurrentArea, GetInnerText(GetNodeListItem(GetChildNodes(node), 5)));
            }
            return (LabelElement)CurrentArea;
        }
        /// <summary>
        /// Loads the template, writes bill, date, margin and width values into it, replaces the
        /// title text unless areas are hidden, and saves it to TemplatePath. It returns
        /// UpdateDocument's result, or false if anything outside the save step throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TrySaveBill() {
            XmlDocument document = new XmlDocument();
            XmlNode amountNode = null;
            XmlNode billNode = null;
            XmlNode dateNode = null;
            bool result;
            try {
                LoadXmlDocument(document, TemplateXml);
                // Registers a prefix for namespaceUri so the prefixed XPath expressions below can
                // match nodes in that namespace.
                XmlNamespaceManager manager = new XmlNamespaceManager((XmlNameTable)GetNameTable(document));
                AddNamespace(manager, ResolveString(61026), namespaceUri);
                // The page node is found by name among the root's children, and its first child is
                // used as the body for every later query.
                XmlNode page = FindNodeByName((XmlNodeList)GetChildNodes(GetNodeListItem(GetChildNodes(document), 1)), (string)ResolveString(61032));
                XmlNode body = (XmlNode)GetNodeListItem(GetChildNodes(page), 0);
                billNode = (XmlNode)SelectSingleNode(body, ResolveString(61064), manager);
                dateNode = (XmlNode)SelectSingleNode(body, ResolveString(61106), manager);
                amountNode = (XmlNode)SelectSingleNode(body, ResolveString(61146), manager);
                // Every value written to the template gets the same fixed suffix appended.
                SetInnerText(billNode, ConcatStrings(BillNumber, ResolveString(61164)));
                SetInnerText(dateNode, ConcatStrings(DeliveryDate, ResolveString(61164)));
                SetInnerText(amountNode, ConcatStrings(DeliveryDate, ResolveString(61164)));
                XmlNode lineNode = null;
                lineNode = (XmlNode)SelectSingleNode(body, ResolveString(61172), manager);
                // The left margin fills two nodes here, and the top margin fills the next two.
                SetInnerText(lineNode, ConcatStrings(GetMarginLeft(Setting), ResolveString(61164)));
                lineNode = (XmlNode)SelectSingleNode(body, ResolveString(61216), manager);
                SetInnerText(lineNode, ConcatStrings(GetMarginLeft(Setting), ResolveString(61164)));
                lineNode = (XmlNode)SelectSingleNode(body, ResolveString(61258), manager);
                SetInnerText(lineNode, ConcatStrings(GetMarginTop(Setting), ResolveString(61164)));
                lineNode = (XmlNode)SelectSingleNode(body, ResolveString(61298), manager);
                SetInnerText(lineNode, ConcatStrings(GetMarginTop(Setting), ResolveString(61164)));
                // For example, a date value of "100" and a Margin of 10 give a total of 90. Each
                // node matched below then receives 30.
                double total = ParseDouble(DeliveryDate) - Margin;
                // The amount node is selected again with the same expression, so the total
                // replaces the text written to it earlier.
                lineNode = (XmlNode)SelectSingleNode(body, ResolveString(61146), manager);
                SetInnerText(lineNode, ConcatObjects(total, ResolveString(61164)));
                XmlNodeList nodes = (XmlNodeList)SelectNodes(body, ResolveString(61344), manager);
                IEnumerator enumerator = (IEnumerator)GetNodeListEnumerator(nodes);
                try {
                    while (MoveNextEnumerator(enumerator)) {
                        XmlNode item = (XmlNode)GetEnumeratorCurrent(enumerator);
                        SetInnerText(item, ConcatObjects(total / 3d, ResolveString(61164)));
                    }
                } finally {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null) {
                        DisposeObject(disposable);
                    }
                }
                // The title is only rewritten when areas are not hidden. The path descends through
                // a named node and then a chain of first children, so it depends on the template's
                // exact nesting.
                if (!IsAreaHidden) {
                    XmlNode titleNode = FindNodeByName((XmlNodeList)GetChildNodes(body), (string)ResolveString(61510));
                    XmlNode titleBody = (XmlNode)GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(titleNode), 0)), 0);
                    XmlNode textNode = FindNodeByName((XmlNodeList)GetChildNodes(titleBody), (string)ResolveString(61522));
                    XmlNode innerNode = (XmlNode)GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(GetNodeListItem(GetChildNodes(textNode), 0)), 0)), 0)), 0)), 0);
                    SetInnerText(innerNode, ResolveString(61562));
                }
                // Save failures are only logged, so UpdateDocument still runs. The old file is
                // deleted before the new one is written.
                try {
                    DeleteFile(TemplatePath);
                    SaveXmlDocument(document, TemplatePath);
                } catch (Exception inner) {
                    LogErrorFormat(Logger, ResolveString(61574), TemplatePath, inner);
                }
                // The method's success is decided by UpdateDocument, not by whether the save above
                // worked.
                result = UpdateDocument();
            } catch (Exception ex) {
                // Any other failure, such as a missing template or node, is logged and reported as
                // false.
                LogError(Logger, ConcatObjects(ResolveString(61694), ex));
                result = false;
            }
            return result;
        }
    }
}
