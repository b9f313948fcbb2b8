/*
 * Fills an XML report template for one bill and saves the result to the export directory.
 * UpdateDocument picks the template from a flag on the shipping setting and walks fixed, named
 * nodes down to the page and body. It writes sizes taken from BillNumber, DeliveryDate and Margin,
 * then rebuilds the item container from ShippingAreas, the item table and ExcludedAreas. Amount
 * carries a running vertical offset through these steps. FillRateTable reorders and rescales the
 * table columns from SettingNode through ReorderNodesByName, ReorderNodesStrict and
 * ScaleNodeValues; exceptions are logged, and UpdateDocument then returns false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace App.Reporting
{
    partial class ApiWrappers
    {
        /// <summary>
        /// 更新文档
        /// </summary>
        /// <returns>执行结果</returns>
        private bool UpdateDocument()
        {
            try
            {
                // Both lists are sorted first because the later Amount updates treat the last
                // element of each list as its bottom edge.
                this.ShippingAreas = SortByTop(this.ShippingAreas);
                this.ExcludedAreas = SortByTop(this.ExcludedAreas);
                // If no setting model is found, a default instance stands in, so GetProductUrlFlag
                // always gets an object.
                this.Footer = GetShippingSettingModel(this.ShippingSetting, GetShopId(this.Shop));
                if (this.Footer == null)
                {
                    this.Footer = new Zenmetra.Models.ShippingSettingInfo();
                }
                // The flag picks one of two template paths; if the file is missing, the method
                // returns false and no output is written.
                var templatePath = (string)(GetProductUrlFlag(this.Footer) ? this.ErrorDirectory : this.LogDirectory);
                if (!FileExists(templatePath))
                {
                    return false;
                }
                XmlDocument document = new XmlDocument();
                LoadXmlDocument(document, templatePath);
                XmlNode rootNode = FindNodeByName((XmlNodeList)GetChildNodes(document), (string)ResolveString(61770));
                XmlNode sectionsNode = FindNodeByName((XmlNodeList)GetChildNodes(rootNode), (string)ResolveString(61032));
                // The first child of the sections node is taken as the only section that is
                // edited.
                XmlNode sectionNode = (XmlNode)GetNodeListItem(GetChildNodes(sectionsNode), 0);
                XmlNode pageNode = FindNodeByName((XmlNodeList)GetChildNodes(sectionNode), (string)ResolveString(61786));
                XmlNode headNode = FindNodeByName((XmlNodeList)GetChildNodes(pageNode), (string)ResolveString(21608));
                // Every size written in this file gets the same suffix string appended to it.
                SetInnerText(headNode, ConcatStrings(this.BillNumber, ResolveString(61164)));
                XmlNode pageLengthNode = FindNodeByName((XmlNodeList)GetChildNodes(pageNode), (string)ResolveString(21586));
                SetInnerText(pageLengthNode, ConcatStrings(this.DeliveryDate, ResolveString(61164)));
                XmlNode widthNode = FindNodeByName((XmlNodeList)GetChildNodes(sectionNode), (string)ResolveString(61798));
                // Width is DeliveryDate parsed as a number minus Margin; for example, "21" with a
                // margin of 2 writes 19 plus the suffix.
                SetInnerText(widthNode, ConcatObjects(ParseDouble(this.DeliveryDate) - this.Margin, ResolveString(61164)));
                XmlNode bodyNode = FindNodeByName((XmlNodeList)GetChildNodes(sectionNode), (string)ResolveString(61510));
                XmlNode bodyChildNode = FindNodeByName((XmlNodeList)GetChildNodes(bodyNode), (string)ResolveString(29146));
                XmlNode itemsNode = FindNodeByName((XmlNodeList)GetChildNodes(bodyNode), (string)ResolveString(61812));
                // The table is taken as the fifth child before the container is cleared, so it
                // survives detached and is re-appended after the shipping items.
                XmlNode tableNode = (XmlNode)GetNodeListItem(GetChildNodes(itemsNode), 4);
                RemoveAllChildren(itemsNode);
                XmlNode itemNode = null;
                foreach (LabelElement element in this.ShippingAreas)
                {
                    itemNode = BuildReportNode(document, element);
                    AppendChildNode(itemsNode, itemNode);
                }

                // Adds the bottom edge (top plus height) of the last shipping element; an empty
                // list throws here and the catch returns false.
                this.Amount += GetElementTop(this.ShippingAreas[GetElementListCount(this.ShippingAreas) - 1]) + GetElementHeight(this.ShippingAreas[GetElementListCount(this.ShippingAreas) - 1]);
                SetInnerText(FindNodeByName((XmlNodeList)GetChildNodes(tableNode), (string)ResolveString(61838)), ConcatObjects(this.Amount + 0.2, ResolveString(61164)));
                // When SourceName matches, the table is one unit narrower and a shop node sits 0.3
                // to its right; for example, 21 and a margin of 2 give width 18 and position 18.3,
                // otherwise width 18.7.
                if (StringMethodEquals(this.SourceName, ResolveString(20746)))
                {
                    SetInnerText(FindNodeByName((XmlNodeList)GetChildNodes(tableNode), (string)ResolveString(61798)), ConcatObjects(ParseDouble(this.DeliveryDate) - this.Margin - 1, ResolveString(61164)));
                    AppendChildNode(itemsNode, BuildShopNode(document, ParseDouble(this.DeliveryDate) - this.Margin - 1 + 0.3));
                }
                else
                {
                    SetInnerText(FindNodeByName((XmlNodeList)GetChildNodes(tableNode), (string)ResolveString(61798)), ConcatObjects(ParseDouble(this.DeliveryDate) - this.Margin - 0.3, ResolveString(61164)));
                }
                // Must run after the table width is written above, because FillRateTable reads
                // that width node as the total to spread across the columns.
                FillRateTable(tableNode, document);
                if (!StringMethodEquals(this.ItemText, ResolveString(60728)))
                {
                    ProcessChildNodes(tableNode, document);
                }

                AppendChildNode(itemsNode, tableNode);
                // The table height added depends on IsAttributeSet, which also decides whether
                // FillRateTable keeps the table's third row; for example, Amount 5 becomes 7.2 or
                // 6.6.
                if (this.IsAttributeSet)
                {
                    this.Amount += 2.0;
                }
                else
                {
                    this.Amount += 1.6;
                }

                if (GetProductUrlFlag(this.Footer))
                {
                    this.Amount += 1.4;
                }

                // Each excluded element is built by matching its text: two summary variants, an
                // image, or a plain report node as the fallback.
                foreach (LabelElement element in this.ExcludedAreas)
                {
                    if (StringMethodEquals(GetElementText(element), ResolveString(61848)))
                    {
                        itemNode = BuildSummaryNode(document, element, 0);
                    }
                    else if (StringMethodEquals(GetElementText(element), ResolveString(61862)))
                    {
                        itemNode = BuildSummaryNode(document, element, 1);
                    }
                    else if (StringMethodEquals(GetElementText(element), ResolveString(61008)))
                    {
                        itemNode = BuildImageNode(document, element);
                    }
                    else
                    {
                        itemNode = BuildReportNode(document, element);
                    }
                    AppendChildNode(itemsNode, itemNode);
                }
                // Same bottom-edge rule as for the shipping list; an empty ExcludedAreas throws
                // and the method returns false.
                this.Amount += GetElementTop(this.ExcludedAreas[GetElementListCount(this.ExcludedAreas) - 1]) + GetElementHeight(this.ExcludedAreas[GetElementListCount(this.ExcludedAreas) - 1]);
                if (this.IsPrintPrice)
                {
                    AppendChildNode(itemsNode, BuildSummaryNode(document));
                }

                // Saving happens only at the end of the success path, so any exception leaves the
                // export file unwritten.
                SaveXmlDocument(document, this.ExportDirectory);
                return true;
            }
            catch (System.Exception ex)
            {
                LogErrorFormatSingle(ApiWrappers.Logger, ResolveString(61876), ex);
                return false;
            }
        }

        /// <summary>
        /// 根据配置项调整商品表格的列
        /// </summary>
        /// <param name="xmldoc">表格节点</param>
        /// <param name="createdoc">用于创建节点的文档</param>
        private void FillRateTable(XmlNode xmldoc, XmlDocument createdoc)
        {
            try
            {
                XmlNode widthNode = FindNodeByName((XmlNodeList)GetChildNodes(xmldoc), (string)ResolveString(61798));
                // Reads back the width written by UpdateDocument, after trimming trailing 'c' and
                // 'm' characters, so it can be parsed as a number.
                double totalWidth = ParseDouble(TrimEndChars(GetInnerText(widthNode), new char[] { 'c', 'm' }));
                XmlNode bodyNode = FindNodeByName((XmlNodeList)GetChildNodes(xmldoc), (string)ResolveString(61974));
                XmlNode groupNode = FindNodeByName((XmlNodeList)GetChildNodes(xmldoc), (string)ResolveString(61998));
                XmlNode groupMembers = FindNodeByName((XmlNodeList)GetChildNodes(groupNode), (string)ResolveString(62044));
                XmlNode otherGroupNode = FindNodeByName((XmlNodeList)GetChildNodes(xmldoc), (string)ResolveString(61522));
                XmlNode otherGroupMembers = FindNodeByName((XmlNodeList)GetChildNodes(otherGroupNode), (string)ResolveString(62044));
                XmlNode rowsNode = FindNodeByName((XmlNodeList)GetChildNodes(bodyNode), (string)ResolveString(62074));
                XmlNode secondRow = (XmlNode)GetNodeListItem(GetChildNodes(rowsNode), 1);
                XmlNode firstRow = (XmlNode)GetNodeListItem(GetChildNodes(rowsNode), 0);
                XmlNode columnsNode = FindNodeByName((XmlNodeList)GetChildNodes(bodyNode), (string)ResolveString(62098));
                XmlNode thirdRow = (XmlNode)GetNodeListItem(GetChildNodes(rowsNode), 2);
                float columnWidth = 0f;
                float totalColumnWidth = 0f;
                int columnIndex = 0;
                Dictionary<int, XmlNode> columns = new Dictionary<int, XmlNode>();
                List<XmlNode> orderedColumns = new List<XmlNode>();
                // Only setting items whose first child matches the marker string count; the second
                // child is the width (empty gives 0) and the third is the column index (empty
                // gives -1).
                for (int settingIndex = 0; settingIndex < GetNodeListCount(GetChildNodes(this.SettingNode)); settingIndex++)
                {
                    XmlNode settingItem = (XmlNode)GetNodeListItem(GetChildNodes(this.SettingNode), settingIndex);
                    if (!StringMethodEquals(GetInnerText(GetNodeListItem(GetChildNodes(settingItem), 0)), ResolveString(24776)))
                    {
                        continue;
                    }
                    columnWidth = IsNullOrEmptyString(GetInnerText(GetNodeListItem(GetChildNodes(settingItem), 1))) ? 0f : ParseSingle(GetInnerText(GetNodeListItem(GetChildNodes(settingItem), 1)));
                    // Widths are summed even for items whose index is already taken, while the
                    // dictionary keeps the first item for each index.
                    totalColumnWidth += columnWidth;
                    columnIndex = IsNullOrEmptyString(GetInnerText(GetNodeListItem(GetChildNodes(settingItem), 2))) ? -1 : ParseInt(GetInnerText(GetNodeListItem(GetChildNodes(settingItem), 2)));
                    if (!columns.ContainsKey(columnIndex))
                    {
                        columns.Add(columnIndex, settingItem);
                    }
                }
                // With no columns enabled, the table is left untouched.
                if (GetNodeDictionaryCount(columns) <= 0)
                {
                    return;
                }
                // Indexes must run 0..n-1 without gaps; for example, {0,2} looks up key 1, throws,
                // and is logged before any node has changed.
                for (int orderIndex = 0; orderIndex < GetNodeDictionaryCount(columns); orderIndex++)
                {
                    orderedColumns.Add(columns[orderIndex]);
                }
                ReorderNodesByName(secondRow, orderedColumns);
                ReorderNodesStrict(firstRow, orderedColumns);
                ScaleNodeValues(columnsNode, groupMembers, createdoc, orderedColumns, totalWidth, totalColumnWidth);
                // Without the attribute set, the third row and the matching third member of the
                // other group are removed together, so rows and members stay in step.
                if (!this.IsAttributeSet)
                {
                    RemoveChildNode(rowsNode, thirdRow);
                    RemoveChildNode(otherGroupMembers, GetNodeListItem(GetChildNodes(otherGroupMembers), 2));
                }
                else
                {
                    ReplaceChildrenMatching(thirdRow, orderedColumns);
                }
            }
            catch (System.Exception ex)
            {
                LogErrorFormatSingle(ApiWrappers.Logger, ResolveString(62128), ex);
            }
        }

        /// <summary>
        /// 按列配置重新排列商品明细行中的单元格
        /// </summary>
        /// <param name="node">外部模板容器节点</param>
        /// <param name="mappings">按顺序排列的列配置节点</param>
        private void ReorderNodesByName(XmlNode node, List<XmlNode> mappings)
        {
            // XPath lookups need the template namespace bound to a prefix on this document's name
            // table.
            XmlNamespaceManager nsp = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            nsp.AddNamespace(Resources2.ResourceLookup.GetString2(61026), (string)namespaceUri);
            List<XmlNode> xreferencesList = new List<XmlNode>();
            XmlNode witness = FindNodeByName(node.ChildNodes, Resources2.ResourceLookup.GetString2(62234));
            for (int i = 0; i < mappings.Count; ++i)
            {
                XmlNode postSectionNode = null;
                // One mapping name uses a different XPath template from all the others.
                if (Resources2.ResourceLookup.GetString2(30496).Equals(mappings[i].Name))
                {
                    postSectionNode = witness.SelectSingleNode(string.Format(Resources2.ResourceLookup.GetString2(62260), mappings[i].Name), nsp);
                }
                else
                {
                    postSectionNode = witness.SelectSingleNode(string.Format(Resources2.ResourceLookup.GetString2(62366), mappings[i].Name), nsp);
                }
                // The grandparent of the matched node is the cell that is moved; a mapping with no
                // match throws, and FillRateTable's catch logs it.
                xreferencesList.Add(postSectionNode.ParentNode.ParentNode);
            }
            // RemoveAll also clears the container's attributes; cells that no mapping matched are
            // dropped, and the rest are re-appended in mapping order.
            witness.RemoveAll();
            foreach (XmlNode node2 in xreferencesList)
            {
                witness.AppendChild(node2);
            }
        }

        /// <summary>
        /// 按列配置重新排列表头行中的单元格
        /// </summary>
        /// <param name="node">外部模板容器节点</param>
        /// <param name="mappings">按顺序排列的列配置节点</param>
        private void ReorderNodesStrict(XmlNode node, List<XmlNode> mappings)
        {
            XmlNamespaceManager nsp = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            nsp.AddNamespace(Resources2.ResourceLookup.GetString2(61026), (string)namespaceUri);
            List<XmlNode> xreferencesList = new List<XmlNode>();
            XmlNode witness = FindNodeByName(node.ChildNodes, Resources2.ResourceLookup.GetString2(62234));
            for (int i = 0; i < mappings.Count; ++i)
            {
                // Same reordering as ReorderNodesByName, but with a single XPath template for
                // every mapping.
                XmlNode postSectionNode = witness.SelectSingleNode(string.Format(Resources2.ResourceLookup.GetString2(62476), mappings[i].Name), nsp);
                xreferencesList.Add(postSectionNode.ParentNode.ParentNode);
            }
            witness.RemoveAll();
            foreach (XmlNode node2 in xreferencesList)
            {
                witness.AppendChild(node2);
            }
        }

        /// <summary>
        /// 按比例重新计算列宽
        /// </summary>
        /// <param name="node">容器节点</param>
        /// <param name="container">容器</param>
        /// <param name="xdoc">生成文档</param>
        /// <param name="mappings">按顺序排列的列配置节点</param>
        /// <param name="diff">容器宽度</param>
        /// <param name="pix">配置列宽合计</param>
        private void ScaleNodeValues(XmlNode node, XmlNode container, XmlDocument xdoc, List<XmlNode> mappings, double diff, float pix)
        {
            float orgAmount = 0;
            double realAmount = 0.0d;
            XmlNamespaceManager nsp = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            nsp.AddNamespace(Resources2.ResourceLookup.GetString2(61026), (string)namespaceUri);
            List<XmlNode> xreferencesList = new List<XmlNode>();
            for (int i = 0; i < mappings.Count; ++i)
            {
                // Cells are taken by position in their existing order, not looked up by name; if
                // there are fewer cells than mappings, the indexer gives null and the next line
                // throws.
                XmlNode cellNode = node.ChildNodes[i];
                XmlNode nameNode = cellNode.SelectSingleNode(Resources2.ResourceLookup.GetString2(61146), nsp);
                XmlNode amountNode = mappings[i].SelectSingleNode(Resources2.ResourceLookup.GetString2(61798));
                orgAmount = string.IsNullOrEmpty(amountNode.InnerText) ? 0 : System.Convert.ToSingle(amountNode.InnerText);
                // Scales each configured width to the container width; for example, widths 2, 3
                // and 5 (sum 10) in 18 give 3.6, 5.4 and 9.0. A sum of zero yields NaN or
                // Infinity.
                realAmount = orgAmount * diff / pix;
                nameNode.InnerText = realAmount.ToString(Resources2.ResourceLookup.GetString2(62598)) + Resources2.ResourceLookup.GetString2(61164);
                xreferencesList.Add(cellNode);
            }
            // Cells beyond the mapping count are dropped, and the container is rebuilt with one
            // new empty element per kept cell, so both lists have the same count.
            node.RemoveAll();
            container.RemoveAll();
            foreach (XmlNode cellNode in xreferencesList)
            {
                node.AppendChild(cellNode);
                container.AppendChild(xdoc.CreateElement(Resources2.ResourceLookup.GetString2(62622), (string)namespaceUri));
            }
        }
    }
}
