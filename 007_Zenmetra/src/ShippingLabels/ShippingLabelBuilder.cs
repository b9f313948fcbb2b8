using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;
using LoginSupport;
using PrintTools;
using Resources2;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace ShippingLabels
{
    internal class ShippingLabelBuilder
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string baseOutputFile;
        private string baseTemplateFile;
        private string printFile;
        private string standardTemplateFile;
        private string productUrlTemplateFile;
        private string paperSetting;
        private bool omitLeadLine;
        private string printMode;
        private ShopInfo shopInfo;
        private string titleSize;
        private string prefix;
        private Dictionary<int, string[]> orderSections;
        private Dictionary<int, string[]> sellerSections;
        private Dictionary<int, string[]> amountSections;
        private int elementCounter;
        private string foNamespace;
        private bool appendRows;
        private ShippingSetting shippingSettingBll;

        internal ShippingLabelBuilder(ShopInfo shopInfo)
        {
            baseOutputFile = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), ResourceLookup.GetString2(21994)), ResourceLookup.GetString2(60498));
            baseTemplateFile = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), ResourceLookup.GetString2(21994)), ResourceLookup.GetString2(60548));
            printFile = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), ResourceLookup.GetString2(21994)), ResourceLookup.GetString2(60596));
            standardTemplateFile = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), ResourceLookup.GetString2(21994)), ResourceLookup.GetString2(60638));
            productUrlTemplateFile = Path.Combine(Path.Combine(PrintCheckHelper.GetRootPath(), ResourceLookup.GetString2(21994)), ResourceLookup.GetString2(60678));
            // If the key is absent from the configuration file, the given default is returned.
            // Later checks compare against that same default to detect the standard paper setting.
            paperSetting = IniAccess.GetString(SysConfig.FXConfigFile, ResourceLookup.GetString2(75336), ResourceLookup.GetString2(75354), ResourceLookup.GetString2(75386));
            omitLeadLine = true;
            printMode = string.Empty;
            titleSize = ResourceLookup.GetString2(60720);
            prefix = ResourceLookup.GetString2(60728);
            orderSections = new Dictionary<int, string[]>();
            sellerSections = new Dictionary<int, string[]>();
            amountSections = new Dictionary<int, string[]>();
            // This is the first number used for generated field keys.
            elementCounter = 50;
            foNamespace = ResourceLookup.GetString2(60736);
            appendRows = false;
            shippingSettingBll = new ShippingSetting();
            this.shopInfo = shopInfo;
        }

        internal string TitleSize
        {
            get { return titleSize; }
            set { titleSize = value; }
        }

        internal string GetPrefix()
        {
            return prefix;
        }

        internal void SetPrefix(string value)
        {
            prefix = value;
        }

        internal bool GenerateShippingLabels(string templateKind, string paperType, string carrierType, bool omitLeadLine, string printMode)
        {
            this.omitLeadLine = omitLeadLine;
            this.printMode = printMode;
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            try
            {
                doc.Load(baseTemplateFile);
                XmlNode root = FindChild(doc.ChildNodes[1].ChildNodes, ResourceLookup.GetString2(61032));
                XmlNode page = root.ChildNodes[0];
                XmlNode pageSetup = FindChild(page.ChildNodes, ResourceLookup.GetString2(61786));
                XmlNode content = FindChild(page.ChildNodes, ResourceLookup.GetString2(61510));
                XmlNode table = content.ChildNodes[0].ChildNodes[0];
                XmlNode tableBody = FindChild(table.ChildNodes, ResourceLookup.GetString2(61522));
                XmlNode innerNode = tableBody.ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0];
                XmlNode firstField = FindChild(pageSetup.ChildNodes, ResourceLookup.GetString2(21586));
                XmlNode secondField = FindChild(pageSetup.ChildNodes, ResourceLookup.GetString2(21608));

                if (paperType.Equals(ResourceLookup.GetString2(20740)))
                {
                    if (carrierType.Equals(ResourceLookup.GetString2(75402)))
                    {
                        firstField.InnerText = ResourceLookup.GetString2(75412);
                        secondField.InnerText = ResourceLookup.GetString2(75424);
                    }
                    else
                    {
                        innerNode.InnerText = ResourceLookup.GetString2(61562);
                        firstField.InnerText = ResourceLookup.GetString2(75412);
                        secondField.InnerText = ResourceLookup.GetString2(75424);
                    }
                }
                else
                {
                    if (paperType.Equals(ResourceLookup.GetString2(63192)))
                    {
                        firstField.InnerText = ResourceLookup.GetString2(75412);
                        secondField.InnerText = ResourceLookup.GetString2(75440);
                    }
                    else
                    {
                        firstField.InnerText = ResourceLookup.GetString2(75458);
                        secondField.InnerText = ResourceLookup.GetString2(75474);
                    }
                }

                // A failed delete or save of the base file is only logged, and print file
                // generation still runs. File.Delete does not throw when the file is absent.
                try
                {
                    File.Delete(baseOutputFile);
                    doc.Save(baseOutputFile);
                }
                catch (Exception saveError)
                {
                    Log.ErrorFormat(ResourceLookup.GetString2(75490), baseOutputFile, saveError);
                }
                return GeneratePrintFile(templateKind, paperType, carrierType);
            }
            catch (Exception error)
            {
                Log.ErrorFormat(ResourceLookup.GetString2(75588), error);
                return false;
            }
        }

        private bool GeneratePrintFile(string templateKind, string paperType, string carrierType)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // The dictionaries are cleared for each run because AddSection uses Dictionary.Add. A
            // second run on this instance would otherwise throw on duplicate keys.
            orderSections.Clear();
            sellerSections.Clear();
            amountSections.Clear();
            try
            {
                // If no stored setting exists for the shop, a default instance is used, so labels
                // are still built.
                ShippingSettingInfo setting = shippingSettingBll.GetModel(shopInfo.ShopId);
                if (setting == null)
                {
                    setting = new ShippingSettingInfo();
                }
                BuildSections(templateKind, setting);
                doc.Load(setting.ProductURL ? productUrlTemplateFile : standardTemplateFile);
                Log.ErrorFormat(ResourceLookup.GetString2(75654), setting.ProductURL ? productUrlTemplateFile : standardTemplateFile);

                // The document's second child must be the root element, with the declaration
                // first. A missing element makes FindChild return null, and the next access throws
                // into the catch below, which returns false.
                XmlNode root = FindChild(doc.ChildNodes[1].ChildNodes, ResourceLookup.GetString2(61032));
                XmlNode page = root.ChildNodes[0];
                XmlNode content = FindChild(page.ChildNodes, ResourceLookup.GetString2(61510));
                XmlNode bodyCell = FindChild(content.ChildNodes, ResourceLookup.GetString2(29146));
                XmlNode rows = FindChild(content.ChildNodes, ResourceLookup.GetString2(61812));
                double offset = 0d;
                // Rows are taken by fixed child position 1 to 8. The template must keep that
                // order, and any extra node such as a comment before them would shift every index.
                XmlNode detailRow = rows.ChildNodes[6];
                double detailHeight;
                FillSection(doc, detailRow, ResourceLookup.GetString2(24446), orderSections, 3, out detailHeight);
                offset += detailHeight;
                XmlNode bottomRow = rows.ChildNodes[8];
                double sectionHeight;
                // The amount and seller blocks share the bottom row. The amount block must run
                // first, with appendRows false, so it clears the old rows.
                FillSection(doc, bottomRow, ResourceLookup.GetString2(75726), amountSections, 5, out sectionHeight);
                offset += sectionHeight;
                // This is set only around the seller call so that it appends after the amount rows
                // instead of clearing them. It is reset right after, so later calls clear again.
                appendRows = true;
                // This reuses sectionHeight, so from here on it holds only the seller height,
                // which is what row 5 is shifted by.
                FillSection(doc, bottomRow, ResourceLookup.GetString2(75742), sellerSections, 5, out sectionHeight);
                offset += sectionHeight;
                appendRows = false;

                // Prefix nodes are added only when the prefix differs from the value the
                // constructor assigns.
                if (!prefix.Equals(ResourceLookup.GetString2(60728)))
                {
                    AppendPrefixNodes(rows.ChildNodes[4], doc);
                }

                XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);
                nsManager.AddNamespace(ResourceLookup.GetString2(61026), foNamespace);
                XmlNode row4 = rows.ChildNodes[4];
                XmlNode row2 = rows.ChildNodes[2];
                XmlNode row1 = rows.ChildNodes[1];
                XmlNode row3 = rows.ChildNodes[3];
                XmlNode row5 = rows.ChildNodes[5];
                XmlNode titleNode = rows.SelectSingleNode(ResourceLookup.GetString2(75754), nsManager);

                XmlNode row2Height = FindChild(row2.ChildNodes, ResourceLookup.GetString2(61838));
                // Rows 1 and 2 are shifted before any QR allowance is added to offset, so they
                // never include it. Row 3 is shifted later and does. For example, offset 3.3 adds
                // 3.3 - 1.26984 = 2.03016.
                ShiftLength(row2Height, offset - 0.63492 - 0.63492);
                XmlNode row1Height = FindChild(row1.ChildNodes, ResourceLookup.GetString2(61838));
                ShiftLength(row1Height, offset - 0.63492 - 0.63492);
                XmlNode row5Height = FindChild(row5.ChildNodes, ResourceLookup.GetString2(61838));
                ShiftLength(row5Height, sectionHeight);

                if (!setting.FontStyle.Equals(ResourceLookup.GetString2(29500)))
                {
                    XmlNode styleNode = rows.SelectSingleNode(ResourceLookup.GetString2(75814), nsManager);
                    styleNode.RemoveAll();
                    string elementName = "";
                    string elementText = "";
                    if (!setting.FontStyle.Equals(ResourceLookup.GetString2(29492)))
                    {
                        elementName = ResourceLookup.GetString2(63620);
                        elementText = ResourceLookup.GetString2(63652);
                    }
                    else
                    {
                        elementName = ResourceLookup.GetString2(63584);
                        elementText = ResourceLookup.GetString2(63608);
                    }
                    XmlElement styleElement = doc.CreateElement(elementName, foNamespace);
                    styleElement.InnerText = elementText;
                    styleNode.AppendChild(styleElement);
                    XmlNode spacing = doc.CreateElement(ResourceLookup.GetString2(63078), foNamespace);
                    spacing.InnerText = ResourceLookup.GetString2(16782);
                    styleNode.AppendChild(spacing);
                }

                // These two conditions cannot both hold, because the second requires QRCode off.
                // At most 2.5 is ever added for QR blocks.
                if (setting.QRCode && !templateKind.Equals(ResourceLookup.GetString2(75882)) && paperSetting.Equals(ResourceLookup.GetString2(75386)))
                {
                    offset += 2.5;
                }
                if (setting.PackageQRCode && !templateKind.Equals(ResourceLookup.GetString2(75882)) && !setting.QRCode)
                {
                    offset += 2.5;
                }

                XmlNode row3Height = FindChild(row3.ChildNodes, ResourceLookup.GetString2(61838));
                // Row 3 reads offset after the QR allowance. The QR margins below are derived from
                // its resulting length.
                ShiftLength(row3Height, offset - 0.63492 - 0.63492);
                XmlNode row4Height = FindChild(row4.ChildNodes, ResourceLookup.GetString2(61838));
                ShiftLength(row4Height, detailHeight - 0.63492);
                XmlNode bottomHeight = FindChild(bottomRow.ChildNodes, ResourceLookup.GetString2(61838));
                ShiftLength(bottomHeight, detailHeight - 0.63492);

                string margin;
                string height;
                double currentHeight;
                if (setting.QRCode && !templateKind.Equals(ResourceLookup.GetString2(75882)))
                {
                    margin = string.Empty;
                    height = ResourceLookup.GetString2(63928);
                    currentHeight = ReadLength(row3Height);
                    if (!paperSetting.Equals(ResourceLookup.GetString2(75386)))
                    {
                        // The margin is the row 3 length minus 0.3 and the QR height allowance,
                        // floored at 0.2 when negative. For example, row 3 at 12 gives 12 - 0.3 -
                        // 10.5 = 1.2, and row 3 at 5 gives 0.2.
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 10.5 < 0d ? 0.2 : currentHeight - 0.3 - 10.5));
                        height = ResourceLookup.GetString2(75912);
                    }
                    else if (!templateKind.Equals(ResourceLookup.GetString2(75882)))
                    {
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 2.5 < 0d ? 0.2 : currentHeight - 0.3 - 2.5));
                    }
                    else
                    {
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 3.7 < 0d ? 0.2 : currentHeight - 0.3 - 3.7));
                    }
                    rows.AppendChild(CreateShopQrBlock(doc, foNamespace, null, margin, height));
                }

                if (setting.PackageQRCode && !templateKind.Equals(ResourceLookup.GetString2(75882)))
                {
                    margin = string.Empty;
                    height = ResourceLookup.GetString2(63928);
                    currentHeight = ReadLength(row3Height);
                    if (!paperSetting.Equals(ResourceLookup.GetString2(75386)))
                    {
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 10.5 < 0d ? 0.2 : currentHeight - 0.3 - 10.5));
                        height = ResourceLookup.GetString2(75912);
                    }
                    else if (!templateKind.Equals(ResourceLookup.GetString2(75882)))
                    {
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 2.5 < 0d ? 0.2 : currentHeight - 0.3 - 2.5));
                    }
                    else
                    {
                        margin = string.Format(ResourceLookup.GetString2(75898), (currentHeight - 0.3 - 3.7 < 0d ? 0.2 : currentHeight - 0.3 - 3.7));
                    }
                    rows.AppendChild(CreatePackageQrBlock(doc, foNamespace, null, margin, height));
                }

                ShiftLength(bodyCell, offset - 0.63492);
                XmlNode pageSetup = FindChild(page.ChildNodes, ResourceLookup.GetString2(61786));
                XmlNode secondField = FindChild(pageSetup.ChildNodes, ResourceLookup.GetString2(21608));
                XmlNode firstField = FindChild(pageSetup.ChildNodes, ResourceLookup.GetString2(21586));
                titleNode.SelectSingleNode(ResourceLookup.GetString2(75922), nsManager).InnerText = titleSize + ResourceLookup.GetString2(62824);

                // Once removed, row 5 is detached. row5Height still points into it, so later
                // shifts of row5Height do not reach the saved file.
                if (printMode.Equals(ResourceLookup.GetString2(23066)) && row5 != null)
                {
                    rows.RemoveChild(row5);
                }

                // This template kind trims 1.25 from each tracked length. Row 3 loses 2.1 instead
                // when ShopURL is off.
                if (templateKind.Equals(ResourceLookup.GetString2(75882)))
                {
                    if (row2 != null)
                    {
                        ShiftLength(row2Height, -1.25);
                        XmlNode extraNode = row2.SelectSingleNode(ResourceLookup.GetString2(76054), nsManager);
                        if (extraNode != null)
                        {
                            extraNode.InnerText = "";
                        }
                    }
                    if (titleNode != null)
                    {
                        rows.RemoveChild(titleNode);
                    }
                    if (row1 != null)
                    {
                        FindChild(row1.ChildNodes, ResourceLookup.GetString2(63756)).InnerText = ResourceLookup.GetString2(76164);
                    }
                    XmlNode detailRowHeight = FindChild(detailRow.ChildNodes, ResourceLookup.GetString2(61838));
                    ShiftLength(detailRowHeight, -1.25);
                    ShiftLength(row4Height, -1.25);
                    ShiftLength(bottomHeight, -1.25);
                    if (setting.ShopURL)
                    {
                        ShiftLength(row3Height, -1.25);
                    }
                    else
                    {
                        ShiftLength(row3Height, -2.1);
                    }
                    ShiftLength(row1Height, -1.25);
                    ShiftLength(row5Height, -1.25);
                    ShiftLength(bodyCell, -1.25);
                }

                // The page fields are set again here because this document is loaded from a
                // different template than the base output. Only the one paper and carrier
                // combination adds 0.25 to the body cell.
                if (paperType.Equals(ResourceLookup.GetString2(20740)))
                {
                    if (carrierType.Equals(ResourceLookup.GetString2(75402)))
                    {
                        ShiftLength(bodyCell, 0.25);
                    }
                    firstField.InnerText = ResourceLookup.GetString2(75412);
                    secondField.InnerText = ResourceLookup.GetString2(75424);
                }
                else if (paperType.Equals(ResourceLookup.GetString2(63192)))
                {
                    firstField.InnerText = ResourceLookup.GetString2(75412);
                    secondField.InnerText = ResourceLookup.GetString2(75440);
                }
                else
                {
                    firstField.InnerText = ResourceLookup.GetString2(75458);
                    secondField.InnerText = ResourceLookup.GetString2(75474);
                }

                doc.Save(printFile);
                // The result stays true here, and a missing file is only logged.
                if (!File.Exists(printFile))
                {
                    Log.ErrorFormat(ResourceLookup.GetString2(76182), printFile);
                }
                return true;
            }
            catch (Exception error)
            {
                Log.ErrorFormat(ResourceLookup.GetString2(76258), error.Message);
                return false;
            }
        }

        private void AppendPrefixNodes(XmlNode parent, XmlDocument doc)
        {
            // Recursion stops at a matching child, so nodes added there are never revisited. New
            // nodes go into the child rather than into the parent being enumerated, so the loop's
            // collection is not changed while iterating.
            foreach (XmlNode child in parent.ChildNodes)
            {
                // A node matches only when its own name and its parent's name both equal the
                // expected names. Every other node is searched deeper.
                if (!child.Name.Equals(ResourceLookup.GetString2(62772)) || !child.ParentNode.Name.Equals(ResourceLookup.GetString2(62786)))
                {
                    AppendPrefixNodes(child, doc);
                }
                else
                {
                    XmlNode prefixNode = doc.CreateElement(ResourceLookup.GetString2(62804), foNamespace);
                    prefixNode.InnerText = prefix + ResourceLookup.GetString2(62824);
                    child.AppendChild(prefixNode);
                }
            }
        }

        private bool FillSection(XmlDocument doc, XmlNode container, string sectionType, Dictionary<int, string[]> sections, int span, out double height)
        {
            // Height is set before the try block, so a failure part way still reports the rows
            // counted so far. The callers ignore the bool result.
            height = 0d;
            int rowIndex = 0;
            XmlElement row = null;
            XmlElement cell = null;
            try
            {
                XmlNode footer = FindChild(container.ChildNodes, ResourceLookup.GetString2(61974));
                XmlNode footerRows = FindChild(footer.ChildNodes, ResourceLookup.GetString2(62074));
                XmlNode body = FindChild(container.ChildNodes, ResourceLookup.GetString2(61522));
                XmlNode bodyRows = FindChild(body.ChildNodes, ResourceLookup.GetString2(62044));
                // An empty dictionary leaves the container untouched and reports height 0.
                if (sections.Count > 0)
                {
                    // When appendRows is set, rows already written into this container are kept.
                    // This lets the seller block follow the amount block inside the same bottom
                    // row.
                    if (!appendRows)
                    {
                        footerRows.RemoveAll();
                        bodyRows.RemoveAll();
                    }
                    int used = 0;
                    string[] pair = null;

                    if (sectionType == ResourceLookup.GetString2(24446))
                    {
                        // Computes the highest row index for the order block. The index counts
                        // down by one per field written, and CreateField writes it only when it is
                        // nonzero. Section 0 reserves span slots, section 1 one slot per line, and
                        // sections 2 to 5 one slot each if non-empty. For example, with span 3,
                        // two lines in section 1 and two of sections 2 to 5 filled, this gives 3 +
                        // 2 + 2 - 1 = 6. A result of -1 means every section is empty, and nothing
                        // is written.
                        rowIndex = (sections[0].Length == 0 ? 0 : span)
                            + (sections[1].Length == 0 ? 0 : sections[1].Length)
                            + (sections[2].Length == 0 ? 0 : 1)
                            + (sections[3].Length == 0 ? 0 : 1)
                            + (sections[4].Length == 0 ? 0 : 1)
                            + (sections[5].Length == 0 ? 0 : 1) - 1;
                        if (rowIndex != -1)
                        {
                            // The countdown expects sections in key order 0 to 5, the order
                            // BuildSections adds them. Each non-empty section becomes one row and
                            // adds 0.55 to the height, so four filled sections report 2.2.
                            foreach (KeyValuePair<int, string[]> section in sections)
                            {
                                if (section.Value.Length <= 0)
                                {
                                    continue;
                                }
                                row = doc.CreateElement(ResourceLookup.GetString2(63102), foNamespace);
                                cell = doc.CreateElement(ResourceLookup.GetString2(62234), foNamespace);
                                // BuildSections puts at most one line into sections 2 to 5. Only
                                // the first value is read, and it spans the whole row.
                                if (section.Key == 5 || section.Key == 4 || section.Key == 3 || section.Key == 2)
                                {
                                    pair = SplitPair(section.Value[0]);
                                    AddCells(cell, doc, pair[0], pair[1], rowIndex, span, "");
                                    rowIndex--;
                                }
                                else if (section.Key == 1)
                                {
                                    // Section 1 holds one to three lines, and each layout fills
                                    // exactly three columns: 3, or 1 + 2, or 1 + 1 + 1. Those
                                    // widths only add up to the row when span is 3, as the order
                                    // call passes.
                                    if (section.Value.Length == 1)
                                    {
                                        pair = SplitPair(section.Value[0]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, span, "");
                                        rowIndex--;
                                    }
                                    else if (section.Value.Length == 2)
                                    {
                                        pair = SplitPair(section.Value[0]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                        rowIndex--;
                                        pair = SplitPair(section.Value[1]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, 2, "");
                                        rowIndex--;
                                    }
                                    else
                                    {
                                        pair = SplitPair(section.Value[0]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                        rowIndex--;
                                        pair = SplitPair(section.Value[1]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                        rowIndex--;
                                        pair = SplitPair(section.Value[2]);
                                        AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                        rowIndex--;
                                    }
                                }
                                else
                                {
                                    if (section.Value.Length == 3)
                                    {
                                        foreach (string value in section.Value)
                                        {
                                            pair = SplitPair(value);
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                            rowIndex--;
                                        }
                                    }
                                    else
                                    {
                                        int remaining = 3;
                                        int position = 1;
                                        foreach (string value in section.Value)
                                        {
                                            pair = SplitPair(value);
                                            if (position == section.Value.Length)
                                            {
                                                AddCells(cell, doc, pair[0], pair[1], rowIndex, remaining, "");
                                            }
                                            else
                                            {
                                                AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, "");
                                            }
                                            rowIndex--;
                                            remaining--;
                                            position++;
                                        }
                                    }
                                }
                                CompleteRow(doc, row, cell, footerRows, bodyRows);
                                height = height + 0.55;
                            }
                        }
                    }
                    else if (sectionType == ResourceLookup.GetString2(75726))
                    {
                        if (sections[0].Length != 0)
                        {
                            // Amount fields count down from span - 1. With span 5 the indices run
                            // 4 to 0 across the row.
                            rowIndex = span - 1;
                            foreach (KeyValuePair<int, string[]> section in sections)
                            {
                                if (section.Value.Length <= 0)
                                {
                                    continue;
                                }
                                row = doc.CreateElement(ResourceLookup.GetString2(63102), foNamespace);
                                cell = doc.CreateElement(ResourceLookup.GetString2(62234), foNamespace);
                                used = section.Value.Length;
                                // Blank cells are written first so the values sit in the rightmost
                                // columns. With three values and span 5, two blanks take indices 4
                                // and 3 and the values take 2, 1 and 0. BuildSections yields at
                                // most five amount lines, so the count never exceeds span.
                                if (used < span)
                                {
                                    for (int blank = used; blank < span; blank++)
                                    {
                                        AddCells(cell, doc, "", "", rowIndex, 1, ResourceLookup.GetString2(76354));
                                        rowIndex--;
                                    }
                                }
                                foreach (string value in section.Value)
                                {
                                    pair = SplitPair(value);
                                    AddCells(cell, doc, pair[0], pair[1], rowIndex, 1, ResourceLookup.GetString2(76354));
                                    rowIndex--;
                                }
                                CompleteRow(doc, row, cell, footerRows, bodyRows);
                                height = height + 0.55;
                            }
                        }
                    }
                    else if (sectionType == ResourceLookup.GetString2(75742))
                    {
                        // Sections 0 and 1 each reserve span slots and section 2 one slot. With
                        // span 5 and all three filled, this gives 5 + 5 + 1 - 1 = 10.
                        rowIndex = (sections[0].Length == 0 ? 0 : span)
                            + (sections[1].Length == 0 ? 0 : span)
                            + (sections[2].Length == 0 ? 0 : 1) - 1;
                        if (rowIndex != -1)
                        {
                            foreach (KeyValuePair<int, string[]> section in sections)
                            {
                                used = 0;
                                if (section.Value.Length <= 0)
                                {
                                    continue;
                                }
                                row = doc.CreateElement(ResourceLookup.GetString2(63102), foNamespace);
                                cell = doc.CreateElement(ResourceLookup.GetString2(62234), foNamespace);
                                if (section.Key == 2)
                                {
                                    pair = SplitPair(section.Value[0]);
                                    AddCells(cell, doc, pair[0], pair[1], rowIndex, span, "");
                                    rowIndex--;
                                }
                                else if (section.Key == 0)
                                {
                                    int position = 1;
                                    foreach (string value in section.Value)
                                    {
                                        pair = SplitPair(value);
                                        // An ordinary value takes one column, and the last one
                                        // stretches to fill the row. The expression equals span -
                                        // used. With span 5 and two ordinary values, the first
                                        // takes 1 and the last takes 4.
                                        if (!pair[0].Equals(ResourceLookup.GetString2(76368)))
                                        {
                                            int columns = 1;
                                            if (position == section.Value.Length && used + 1 < span)
                                            {
                                                columns = span - (used + 1) + 1;
                                            }
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, columns, "");
                                            rowIndex--;
                                            used++;
                                        }
                                        else if (section.Value.Length == 1)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 5, "");
                                            rowIndex--;
                                            used += 5;
                                        }
                                        else if (section.Value.Length == 2)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 4, "");
                                            rowIndex--;
                                            used += 4;
                                        }
                                        else if (section.Value.Length == 3)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 3, "");
                                            rowIndex--;
                                            used += 3;
                                        }
                                        else
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 2, "");
                                            rowIndex--;
                                            used += 2;
                                        }
                                        position++;
                                    }
                                }
                                else
                                {
                                    int position = 1;
                                    foreach (string value in section.Value)
                                    {
                                        pair = SplitPair(value);
                                        // The key-matched value widens the same way for one to
                                        // three values, so the row still totals span columns.
                                        // Every other value follows the stretch-to-fill rule
                                        // below.
                                        if (pair[0].Equals(ResourceLookup.GetString2(30624)) && section.Value.Length == 3)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 3, "");
                                            rowIndex--;
                                            used += 3;
                                        }
                                        else if (pair[0].Equals(ResourceLookup.GetString2(30624)) && section.Value.Length == 2)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 4, "");
                                            rowIndex--;
                                            used += 4;
                                        }
                                        else if (pair[0].Equals(ResourceLookup.GetString2(30624)) && section.Value.Length == 1)
                                        {
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, 5, "");
                                            rowIndex--;
                                            used += 5;
                                        }
                                        else
                                        {
                                            int columns = 1;
                                            if (position == section.Value.Length && used + 1 < span)
                                            {
                                                columns = span - (used + 1) + 1;
                                            }
                                            AddCells(cell, doc, pair[0], pair[1], rowIndex, columns, "");
                                            rowIndex--;
                                            used++;
                                        }
                                        position++;
                                    }
                                }
                                CompleteRow(doc, row, cell, footerRows, bodyRows);
                                height = height + 0.55;
                            }
                        }
                    }
                    else
                    {
                        // An unknown section type writes nothing and returns false.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception error)
            {
                Log.Debug(ResourceLookup.GetString2(76388) + error.Message);
                return false;
            }
        }

        /// <summary>
        /// Each filled row goes to the first target, and every row also adds one spacer to the
        /// second. The two collections therefore grow in step.
        /// </summary>
        private void CompleteRow(XmlDocument doc, XmlElement row, XmlElement cell, XmlNode targetRows, XmlNode spacerRows)
        {
            row.AppendChild(cell);
            XmlElement marker = doc.CreateElement(ResourceLookup.GetString2(29146), foNamespace);
            marker.InnerText = ResourceLookup.GetString2(76338);
            row.AppendChild(marker);
            targetRows.AppendChild(row);
            AppendSpacer(spacerRows, doc);
        }

        private void AppendSpacer(XmlNode parent, XmlDocument doc)
        {
            XmlElement spacer = doc.CreateElement(ResourceLookup.GetString2(62622), foNamespace);
            XmlElement line = doc.CreateElement(ResourceLookup.GetString2(63478), foNamespace);
            line.InnerText = ResourceLookup.GetString2(63508);
            spacer.AppendChild(line);
            XmlElement filler = doc.CreateElement(ResourceLookup.GetString2(63252), foNamespace);
            filler.InnerText = ResourceLookup.GetString2(24776);
            spacer.AppendChild(filler);
            parent.AppendChild(spacer);
        }

        private void AddCells(XmlElement container, XmlDocument doc, string key, string text, int rowIndex, int columnSpan, string style)
        {
            XmlElement cell = doc.CreateElement(ResourceLookup.GetString2(63140), foNamespace);
            XmlElement block = doc.CreateElement(ResourceLookup.GetString2(63164), foNamespace);
            cell.AppendChild(block);
            block.AppendChild(CreateField(doc, key, text, rowIndex, style));
            XmlElement spanNode = doc.CreateElement(ResourceLookup.GetString2(76444), foNamespace);
            spanNode.InnerText = columnSpan.ToString();
            block.AppendChild(spanNode);
            cell.AppendChild(block);
            container.AppendChild(cell);
            // Cells after the first are empty placeholders, so a span of 4 writes one filled cell
            // and three empty ones. This keeps the cell count per row equal to the column total.
            if (columnSpan > 1)
            {
                for (int extra = 0; extra < columnSpan - 1; extra++)
                {
                    XmlElement emptyCell = doc.CreateElement(ResourceLookup.GetString2(63140), foNamespace);
                    container.AppendChild(emptyCell);
                }
            }
        }

        private XmlNode CreateShopQrBlock(XmlDocument doc, string ns, string unused, string margin = "0.15cm", string height = "2.5cm")
        {
            XmlElement block = doc.CreateElement(ResourceLookup.GetString2(26940), foNamespace);
            block.SetAttribute(ResourceLookup.GetString2(62848), ResourceLookup.GetString2(76462));
            XmlNode node = doc.CreateElement(ResourceLookup.GetString2(21386), foNamespace);
            node.InnerText = ResourceLookup.GetString2(63768);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63346), foNamespace);
            string content = string.Format(ResourceLookup.GetString2(76488), ShopLoader.GetShopKey(shopInfo));
            node.InnerText = content.Replace(ResourceLookup.GetString2(23978), ResourceLookup.GetString2(63814));
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63822), foNamespace);
            node.InnerText = ResourceLookup.GetString2(63838);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(61838), foNamespace);
            node.InnerText = margin;
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63756), foNamespace);
            node.InnerText = ResourceLookup.GetString2(76536);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(29146), foNamespace);
            node.InnerText = height;
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(61798), foNamespace);
            node.InnerText = height;
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63000), foNamespace);
            node.InnerText = ResourceLookup.GetString2(60728);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(62772), foNamespace);
            XmlNode spacing = doc.CreateElement(ResourceLookup.GetString2(63078), foNamespace);
            spacing.InnerText = ResourceLookup.GetString2(16782);
            node.AppendChild(spacing);
            block.AppendChild(node);
            return block;
        }

        private XmlNode CreatePackageQrBlock(XmlDocument doc, string ns, string unused, string margin = "0.15cm", string height = "2.5cm")
        {
            XmlElement block = doc.CreateElement(ResourceLookup.GetString2(26940), foNamespace);
            block.SetAttribute(ResourceLookup.GetString2(62848), ResourceLookup.GetString2(76548));
            XmlNode node = doc.CreateElement(ResourceLookup.GetString2(21386), foNamespace);
            node.InnerText = ResourceLookup.GetString2(63768);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63346), foNamespace);
            string content = string.Format(ResourceLookup.GetString2(76588), ShopLoader.GetShopKey(shopInfo));
            node.InnerText = content.Replace(ResourceLookup.GetString2(23978), ResourceLookup.GetString2(63814));
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63822), foNamespace);
            node.InnerText = ResourceLookup.GetString2(63838);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(61838), foNamespace);
            node.InnerText = margin;
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63756), foNamespace);
            node.InnerText = ResourceLookup.GetString2(76628);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(29146), foNamespace);
            node.InnerText = height;
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(61798), foNamespace);
            // The second dimension is the height times 0.826, with the unit suffix stripped and
            // then put back. A height of 2.5 becomes 2.065. decimal.Parse follows the current
            // culture, and a non-numeric height throws here.
            node.InnerText = (decimal.Parse(height.Replace(ResourceLookup.GetString2(61164), "")) * 0.826m) + ResourceLookup.GetString2(61164);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63000), foNamespace);
            node.InnerText = ResourceLookup.GetString2(76640);
            block.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(62772), foNamespace);
            XmlNode spacing = doc.CreateElement(ResourceLookup.GetString2(63078), foNamespace);
            spacing.InnerText = ResourceLookup.GetString2(16782);
            node.AppendChild(spacing);
            block.AppendChild(node);
            return block;
        }

        private XmlNode CreateField(XmlDocument doc, string key, string text, int rowIndex, string style)
        {
            XmlElement field = doc.CreateElement(ResourceLookup.GetString2(63198), foNamespace);
            // Generated keys use an instance counter that starts at 50 and is never reset. Keys
            // stay distinct across every section and every run on this instance.
            if (string.IsNullOrEmpty(key))
            {
                key = ResourceLookup.GetString2(63216) + elementCounter;
                elementCounter++;
            }
            field.SetAttribute(ResourceLookup.GetString2(62848), key);

            XmlNode node = doc.CreateElement(ResourceLookup.GetString2(63234), foNamespace);
            node.InnerText = ResourceLookup.GetString2(24776);
            field.AppendChild(node);
            node = doc.CreateElement(ResourceLookup.GetString2(63252), foNamespace);
            node.InnerText = ResourceLookup.GetString2(24776);
            field.AppendChild(node);

            XmlElement outer = doc.CreateElement(ResourceLookup.GetString2(63280), foNamespace);
            XmlElement inner = doc.CreateElement(ResourceLookup.GetString2(63304), foNamespace);
            XmlElement group = doc.CreateElement(ResourceLookup.GetString2(63326), foNamespace);
            XmlElement item = doc.CreateElement(ResourceLookup.GetString2(62786), foNamespace);

            XmlNode child = doc.CreateElement(ResourceLookup.GetString2(63346), foNamespace);
            child.InnerText = text;
            item.AppendChild(child);
            node = doc.CreateElement(ResourceLookup.GetString2(62772), foNamespace);
            child = doc.CreateElement(ResourceLookup.GetString2(63078), foNamespace);
            child.InnerText = ResourceLookup.GetString2(16782);
            node.AppendChild(child);
            item.AppendChild(node);
            group.AppendChild(item);
            inner.AppendChild(group);

            node = doc.CreateElement(ResourceLookup.GetString2(62772), foNamespace);
            child = doc.CreateElement(ResourceLookup.GetString2(63674), foNamespace);
            if (string.IsNullOrEmpty(style))
            {
                child.InnerText = ResourceLookup.GetString2(63756);
            }
            else
            {
                child.InnerText = style;
            }
            node.AppendChild(child);
            inner.AppendChild(node);
            outer.AppendChild(inner);
            field.AppendChild(outer);

            // Index 0 is written by omitting the element, not as a literal 0.
            if (rowIndex != 0)
            {
                node = doc.CreateElement(ResourceLookup.GetString2(63000), foNamespace);
                node.InnerText = rowIndex.ToString();
                field.AppendChild(node);
            }

            node = doc.CreateElement(ResourceLookup.GetString2(62772), foNamespace);
            child = doc.CreateElement(ResourceLookup.GetString2(63360), foNamespace);
            child.InnerText = ResourceLookup.GetString2(63386);
            node.AppendChild(child);
            child = doc.CreateElement(ResourceLookup.GetString2(63396), foNamespace);
            child.InnerText = ResourceLookup.GetString2(63386);
            node.AppendChild(child);
            child = doc.CreateElement(ResourceLookup.GetString2(63424), foNamespace);
            child.InnerText = ResourceLookup.GetString2(63386);
            node.AppendChild(child);
            child = doc.CreateElement(ResourceLookup.GetString2(63448), foNamespace);
            child.InnerText = ResourceLookup.GetString2(63386);
            node.AppendChild(child);
            field.AppendChild(node);
            return field;
        }

        /// <summary>
        /// Order sections always get keys 0 to 5, amount key 0, and seller keys 0 to 2, including
        /// empty ones. FillSection indexes these keys directly and would throw on a missing key.
        /// </summary>
        private void BuildSections(string templateKind, ShippingSettingInfo setting)
        {
            List<string> lines = new List<string>();
            int index = 0;

            if (!omitLeadLine)
                lines.Add(ResourceLookup.GetString2(76648));
            if (setting.SendTime)
                lines.Add(ResourceLookup.GetString2(76794));
            // This line is unconditional, so order section 0 is never empty.
            lines.Add(ResourceLookup.GetString2(76858));
            AddSection(orderSections, lines, ref index);

            if (setting.BuyerName)
                lines.Add(ResourceLookup.GetString2(77000));
            // Either phone flag adds the same single line, so enabling both does not add a second
            // one.
            if (setting.BuyerPhone || setting.BuyerTelephone)
                lines.Add(ResourceLookup.GetString2(77146));
            if (setting.CreateDate)
                lines.Add(ResourceLookup.GetString2(77294));
            AddSection(orderSections, lines, ref index);

            if (setting.BuyerAdd)
                lines.Add(ResourceLookup.GetString2(77446));
            AddSection(orderSections, lines, ref index);

            if (setting.InvoiceTitle)
                lines.Add(ResourceLookup.GetString2(77590));
            AddSection(orderSections, lines, ref index);

            if (setting.SellerMessage)
                lines.Add(ResourceLookup.GetString2(77750));
            AddSection(orderSections, lines, ref index);

            if (setting.OrderNum)
                lines.Add(ResourceLookup.GetString2(77906));
            AddSection(orderSections, lines, ref index);

            // Each group restarts its keys at 0 in its own dictionary.
            index = 0;
            lines.Clear();
            if (setting.MerchandiseAllCount)
                lines.Add(ResourceLookup.GetString2(78050));
            if (setting.MerchandiseAllPostPrice)
                lines.Add(ResourceLookup.GetString2(78252));
            if (setting.MerchandiseAllDisCount)
                lines.Add(ResourceLookup.GetString2(78552));
            // This line is unconditional, so amount section 0 is never empty and the amount block
            // always writes a row.
            lines.Add(ResourceLookup.GetString2(78846));
            if (setting.CodFee)
                lines.Add(ResourceLookup.GetString2(79148));
            AddSection(amountSections, lines, ref index);

            index = 0;
            lines.Clear();
            if (setting.SellerName)
                lines.Add(ResourceLookup.GetString2(79398));
            if (setting.SellerID)
                lines.Add(ResourceLookup.GetString2(79550));
            if (setting.SellerPhone)
                lines.Add(ResourceLookup.GetString2(79694));
            if (setting.SellerTelephone)
                lines.Add(ResourceLookup.GetString2(79852));
            AddSection(sellerSections, lines, ref index);

            if (setting.ShopName)
                lines.Add(ResourceLookup.GetString2(80014));
            if (setting.DlyCompany)
                lines.Add(ResourceLookup.GetString2(80158));
            if (setting.DlyNum)
                lines.Add(ResourceLookup.GetString2(80310));
            AddSection(sellerSections, lines, ref index);

            if (setting.SellerAdd)
                lines.Add(ResourceLookup.GetString2(80446));
            AddSection(sellerSections, lines, ref index);
        }

        private static void AddSection(Dictionary<int, string[]> sections, List<string> lines, ref int index)
        {
            // ToArray copies the lines, so clearing the list afterwards leaves the stored section
            // intact.
            sections.Add(index, lines.ToArray());
            index++;
            lines.Clear();
        }

        /// <summary>
        /// The match is on the qualified name, ordinal and case-sensitive, and the first match
        /// wins. Null is returned when nothing matches.
        /// </summary>
        private XmlNode FindChild(XmlNodeList nodes, string name)
        {
            foreach (XmlNode node in nodes)
            {
                if (node.Name.Equals(name))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Every section line must contain the separator. Callers read element 1, and a line
        /// without it throws IndexOutOfRangeException.
        /// </summary>
        private static string[] SplitPair(string value)
        {
            return value.Split(new string[] { ResourceLookup.GetString2(19578) }, StringSplitOptions.None);
        }

        /// <summary>
        /// The unit suffix is stripped before parsing with the current culture. Text that is not a
        /// number throws FormatException.
        /// </summary>
        private static double ReadLength(XmlNode node)
        {
            return Convert.ToDouble(node.InnerText.Replace(ResourceLookup.GetString2(61164), ""));
        }

        /// <summary>
        /// Adds delta to the stored number and writes it back with the unit suffix. A negative
        /// delta shortens the length.
        /// </summary>
        private static void ShiftLength(XmlNode node, double delta)
        {
            node.InnerText = (ReadLength(node) + delta) + ResourceLookup.GetString2(61164);
        }
    }
}
