/*
 * Builds XML element nodes for a label layout: one method for an image element and one for a
 * summary element, both in the same namespace. Each returns null when Shop is null; otherwise it
 * creates an element whose id attribute joins a resolved name with the running ItemCount, then
 * appends a fixed sequence of child elements holding text, vertical position, size and horizontal
 * position, with numeric values followed by a common suffix string. Both methods increment
 * ItemCount and ColumnsPerPage for each node built. BuildImageNode can also advance Amount, which
 * every later node adds to its vertical offset, so the order of calls changes where nodes land.
 */
using System.Xml;

namespace App.Reporting {
    partial class ApiWrappers {
        /// <summary>
        /// Builds an image node whose text comes from the element's image path and whose position
        /// and size come from the element's own geometry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        XmlNode BuildImageNode(XmlDocument document, LabelElement element) {
            // With no Shop, no node is built and neither counter changes.
            if (Shop == null) {
                return null;
            }

            XmlElement node = (XmlElement)CreateElement(document, ResolveString(26940), namespaceUri);
            // The id uses ItemCount before it is incremented, so consecutive nodes get increasing
            // ids: with ItemCount 3 this node's id ends in 3 and the next one's ends in 4.
            SetElementAttribute(node, ResolveString(62848), ConcatObjects(ResolveString(26940), ItemCount));
            ItemCount++;

            XmlNode child = (XmlNode)CreateElement(document, ResolveString(21386), namespaceUri);
            SetInnerText(child, ResolveString(63768));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63346), namespaceUri);
            string imageText = (string)FormatString(ResolveString(63788), GetElementImagePath(element));
            // Every occurrence of one resolved substring in the formatted path is replaced by
            // another before it becomes the child's text.
            SetInnerText(child, ReplaceString(imageText, ResolveString(23978), ResolveString(63814)));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63822), namespaceUri);
            SetInnerText(child, ResolveString(63838));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(61838), namespaceUri);
            // The vertical offset is Amount plus the element's top, plus 1 more when the Footer
            // flag is set: with Amount 10 and top 2.5 the result is 12.5, or 13.5 with the flag.
            if (!GetProductUrlFlag(Footer)) {
                SetInnerText(child, ConcatObjects(Amount + GetElementTop(element), ResolveString(61164)));
            } else {
                SetInnerText(child, ConcatObjects(Amount + GetElementTop(element) + 1d, ResolveString(61164)));
            }
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(61798), namespaceUri);
            SetInnerText(child, ConcatObjects(GetElementWidth(element), ResolveString(61164)));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(29146), namespaceUri);
            SetInnerText(child, ConcatObjects(GetElementHeight(element), ResolveString(61164)));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63000), namespaceUri);
            SetInnerText(child, ResolveString(63848));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63756), namespaceUri);
            // If the element's right edge (left plus width) lies inside the limit (DeliveryDate
            // parsed minus Margin), the node is placed at ExtraOffset plus left. Otherwise it is
            // aligned to end at the limit, never below 0. For example, a limit of 100, Margin 10,
            // left 80 and width 20 give 90, which is not greater than 100, so left becomes 90
            // minus 20, which is 70.
            if (ParseDouble(DeliveryDate) - Margin > GetElementLeft(element) + GetElementWidth(element)) {
                SetInnerText(child, ConcatObjects(ExtraOffset + GetElementLeft(element), ResolveString(61164)));
            } else {
                double left = ParseDouble(DeliveryDate) - Margin - GetElementWidth(element);
                SetInnerText(child, left < 0d ? ConcatObjects(0, ResolveString(61164)) : ConcatObjects(left, ResolveString(61164)));
            }
            // Amount is advanced only after this node's vertical offset has been written, so only
            // later nodes shift down by top plus 1.
            if (GetProductUrlFlag(Footer)) {
                Amount += GetElementTop(element) + 1d;
            }
            AppendChildNode(node, child);

            ColumnsPerPage++;
            return node;
        }

        /// <summary>
        /// Builds a summary node that follows the same child order as the image node. Its text,
        /// width and one other child depend on whether index is 0, and it never changes Amount.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        XmlNode BuildSummaryNode(XmlDocument document, LabelElement element, int index) {
            if (Shop == null) {
                return null;
            }

            XmlElement node = (XmlElement)CreateElement(document, ResolveString(26940), namespaceUri);
            SetElementAttribute(node, ResolveString(62848), ConcatObjects(ResolveString(26940), ItemCount));
            ItemCount++;

            XmlNode child = (XmlNode)CreateElement(document, ResolveString(21386), namespaceUri);
            SetInnerText(child, ResolveString(63768));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63346), namespaceUri);
            // The text is formatted from ForwardToHelper(Shop) and a string chosen by index: one
            // for index 0 and another for any other index.
            string imageText = (string)FormatString(ResolveString(63858), ForwardToHelper(Shop), index == 0 ? ResolveString(63900) : ResolveString(25048));
            SetInnerText(child, ReplaceString(imageText, ResolveString(23978), ResolveString(63814)));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63822), namespaceUri);
            SetInnerText(child, ResolveString(63838));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(61838), namespaceUri);
            // A fixed 0.2 is added to the vertical offset regardless of the Footer flag.
            SetInnerText(child, ConcatObjects(Amount + GetElementTop(element) + 0.2, ResolveString(61164)));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(61798), namespaceUri);
            // Index 0 gets its own width value; any other index reuses the same value that is
            // always written to the height.
            if (index == 0) {
                SetInnerText(child, ResolveString(63908));
            } else {
                SetInnerText(child, ResolveString(63928));
            }
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(29146), namespaceUri);
            SetInnerText(child, ResolveString(63928));
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63000), namespaceUri);
            if (index == 0) {
                SetInnerText(child, ResolveString(63942));
            } else {
                SetInnerText(child, ResolveString(63848));
            }
            AppendChildNode(node, child);

            child = (XmlNode)CreateElement(document, ResolveString(63756), namespaceUri);
            // Same horizontal clamping as in BuildImageNode.
            if (ParseDouble(DeliveryDate) - Margin > GetElementLeft(element) + GetElementWidth(element)) {
                SetInnerText(child, ConcatObjects(ExtraOffset + GetElementLeft(element), ResolveString(61164)));
            } else {
                double left = ParseDouble(DeliveryDate) - Margin - GetElementWidth(element);
                SetInnerText(child, left < 0d ? ConcatObjects(0, ResolveString(61164)) : ConcatObjects(left, ResolveString(61164)));
            }
            AppendChildNode(node, child);

            // ColumnsPerPage is incremented for each summary node as well as for each image node.
            ColumnsPerPage++;
            return node;
        }
    }
}
