/*
 * Builds and rearranges XML elements in the namespace held in namespaceUri, with element names and
 * fixed texts drawn from resource lookups. BuildSettingsNode assembles a new tree from instance
 * values such as DeliveryDate, Margin, Amount and ColumnsPerPage, and calls FindSectionNode and
 * FindGroupNode for its nested section. ProcessChildNodes walks an existing subtree and appends a
 * text element under selected nodes. ReplaceChildrenMatching reorders the contents of a collection
 * node to follow a given list. Every created element belongs to the document passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace App.Reporting
{
    internal partial class ApiWrappers
    {
        /// <summary>
        /// Rebuilds the collection child of parent so its children follow the order of matches. For
        /// each match, an XPath formatted with the match's Name selects a node, and that node's
        /// grandparent is kept. If no node is selected, reading node.ParentNode throws a
        /// NullReferenceException.
        /// </summary>
        private void ReplaceChildrenMatching(XmlNode parent, List<XmlNode> matches)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(parent.OwnerDocument.NameTable);
            // The prefix is bound to namespaceUri so that the XPath queries run with this manager
            // can name elements in that namespace.
            manager.AddNamespace(Resources2.ResourceLookup.GetString2(61026), (string)namespaceUri);
            List<XmlNode> ordered = new List<XmlNode>();
            XmlNode collection = FindNodeByName(parent.ChildNodes, Resources2.ResourceLookup.GetString2(62234));
            for (var index = 0; index < matches.Count; index++)
            {
                XmlNode node = collection.SelectSingleNode(string.Format(Resources2.ResourceLookup.GetString2(62650), matches[index].Name), manager);
                ordered.Add(node.ParentNode.ParentNode);
            }
            // The kept grandparents survive only through the ordered list. RemoveAll drops every
            // other child of collection, and an element's attributes too.
            collection.RemoveAll();
            foreach (XmlNode node in ordered)
            {
                collection.AppendChild(node);
            }
        }

        /// <summary>
        /// Recurses depth-first through parent's children. It stops at a child whose name matches
        /// ResolveString(62772) and whose parent matches ResolveString(62786). That is the same
        /// name BuildSettingsNode gives its last element. Such a child gets a new element holding
        /// ItemText plus a suffix.
        /// </summary>
        private void ProcessChildNodes(XmlNode parent, XmlDocument document)
        {
            IEnumerator enumerator = (IEnumerator)GetNodeListEnumerator(GetChildNodes(parent));
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    XmlNode child = (XmlNode)GetEnumeratorCurrent(enumerator);
                    bool recurse = !StringMethodEquals(GetNodeName(child), ResolveString(62772))
                        || !StringMethodEquals(GetNodeName(GetParentNode(child)), ResolveString(62786));
                    if (recurse)
                    {
                        ProcessChildNodes(child, document);
                    }
                    else
                    {
                        XmlNode textNode = (XmlNode)CreateElement(document, ResolveString(62804), namespaceUri);
                        SetInnerText(textNode, ConcatStrings(ItemText, ResolveString(62824)));
                        // The new element goes under child, not parent, so the node list being
                        // enumerated is not changed during the loop.
                        AppendChildNode(child, textNode);
                    }
                }
            }
            finally
            {
                // This disposes the enumerator when it supports IDisposable, which is what foreach
                // would do.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }
        }

        /// <summary>
        /// The root gets one fixed attribute. Its children are added in this order: body, the
        /// entries wrapper, a node with three empty children, and four value nodes.
        /// </summary>
        private XmlNode BuildSettingsNode(XmlDocument document)
        {
            XmlElement root = (XmlElement)CreateElement(document, ResolveString(62832), namespaceUri);
            SetElementAttribute(root, ResolveString(62848), ResolveString(62860));
            XmlNode body = (XmlNode)CreateElement(document, ResolveString(61974), namespaceUri);

            XmlNode columns = (XmlNode)CreateElement(document, ResolveString(62098), namespaceUri);
            // Each of the three columns gets an equal share of the width left after Margin. For
            // example, DeliveryDate parsing to 18 and Margin 3 gives 5 per column, followed by the
            // suffix.
            for (int column = 0; column < 3; column++)
            {
                XmlNode columnNode = (XmlNode)CreateElement(document, ResolveString(62886), namespaceUri);
                XmlNode widthNode = (XmlNode)CreateElement(document, ResolveString(61798), namespaceUri);
                SetInnerText(widthNode, ConcatObjects(ToDouble((ParseDouble(DeliveryDate) - Margin) / 3d), ResolveString(61164)));
                AppendChildNode(columnNode, widthNode);
                AppendChildNode(columns, columnNode);
            }
            AppendChildNode(body, columns);
            AppendChildNode(root, body);

            // Body is already attached to root, so sections added afterwards still land inside
            // root, after the columns.
            XmlNode sections = (XmlNode)CreateElement(document, ResolveString(62074), namespaceUri);
            AppendChildNode(sections, FindSectionNode(document));
            AppendChildNode(body, sections);

            XmlNode entriesParent = (XmlNode)CreateElement(document, ResolveString(61522), namespaceUri);
            XmlNode entries = (XmlNode)CreateElement(document, ResolveString(62044), namespaceUri);
            WriteEntries(entries, document);
            AppendChildNode(entriesParent, entries);
            AppendChildNode(root, entriesParent);

            XmlNode node = (XmlNode)CreateElement(document, ResolveString(61998), namespaceUri);
            XmlNode child = (XmlNode)CreateElement(document, ResolveString(62044), namespaceUri);
            for (int index = 0; index < 3; index++)
            {
                AppendChildNode(child, CreateElement(document, ResolveString(62622), namespaceUri));
            }
            AppendChildNode(node, child);
            AppendChildNode(root, node);

            node = (XmlNode)CreateElement(document, ResolveString(62914), namespaceUri);
            SetInnerText(node, ResolveString(62940));
            AppendChildNode(root, node);

            node = (XmlNode)CreateElement(document, ResolveString(61838), namespaceUri);
            // A fixed 0.21 is added to Amount, so 1.5 becomes 1.71, followed by the same suffix
            // used for the widths.
            SetInnerText(node, ConcatObjects(Amount + 0.21, ResolveString(61164)));
            AppendChildNode(root, node);

            node = (XmlNode)CreateElement(document, ResolveString(63000), namespaceUri);
            SetInnerText(node, ColumnsPerPage.ToString());
            AppendChildNode(root, node);

            node = (XmlNode)CreateElement(document, ResolveString(63016), namespaceUri);
            child = (XmlNode)CreateElement(document, ResolveString(63038), namespaceUri);
            SetInnerText(child, ResolveString(63068));
            AppendChildNode(node, child);
            AppendChildNode(root, node);

            node = (XmlNode)CreateElement(document, ResolveString(62772), namespaceUri);
            child = (XmlNode)CreateElement(document, ResolveString(63078), namespaceUri);
            SetInnerText(child, ResolveString(16782));
            AppendChildNode(node, child);
            AppendChildNode(root, node);

            return root;
        }

        /// <summary>
        /// Creates rather than looks up a section, holding the group built by FindGroupNode
        /// followed by a label with fixed text.
        /// </summary>
        private XmlNode FindSectionNode(XmlDocument document)
        {
            XmlNode section = (XmlNode)CreateElement(document, ResolveString(63102), namespaceUri);
            AppendChildNode(section, FindGroupNode(document));
            XmlNode label = (XmlNode)CreateElement(document, ResolveString(29146), namespaceUri);
            SetInnerText(label, ResolveString(63124));
            AppendChildNode(section, label);
            return section;
        }

        private XmlNode FindGroupNode(XmlDocument document)
        {
            // The group uses the same element name that ReplaceChildrenMatching locates with
            // FindNodeByName.
            XmlElement group = (XmlElement)CreateElement(document, ResolveString(62234), namespaceUri);
            int[] keys = { 63192, 20740, 19572 };
            // Each of the three keys yields one row with one cell, which wraps the node
            // GetOrCreateNode returns for that key's string.
            foreach (int key in keys)
            {
                XmlElement row = (XmlElement)CreateElement(document, ResolveString(63140), namespaceUri);
                XmlElement cell = (XmlElement)CreateElement(document, ResolveString(63164), namespaceUri);
                AppendChildNode(cell, GetOrCreateNode(document, (string)ResolveString(key)));
                AppendChildNode(row, cell);
                AppendChildNode(group, row);
            }
            return group;
        }
    }
}
