/*
 * Builds one XML element describing a single label element, with every node created in the same
 * namespaceUri. The element's translated text goes into a four-level nested chain, and the extra
 * entries in that chain depend on which of three cases the text matches. The method also reads
 * instance state (ShopName, IsPrintEnabled, Amount, DeliveryDate, Margin, ExtraOffset) and
 * advances two counters, ItemCount and ColumnsPerPage, by one on every call. Successive calls on
 * the same instance therefore give successive rows increasing numbers. The element's position and
 * size values follow, each written as a number plus the same suffix string.
 */
using System.Xml;


namespace App.Reporting
{
    internal partial class ApiWrappers
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// 将底单行添加到XmlNode中
        /// </summary>
        /// <param name="doc">用于创建节点的XmlDocument</param>
        /// <param name="element">底单行信息</param>
        /// <returns>包含底单行信息的节点</returns>
        private XmlNode BuildReportNode(XmlDocument doc, LabelElement element)
        {
            XmlElement rootElement = (XmlElement)CreateElement(doc, ResolveString(63198), namespaceUri);
            // The attribute value joins a fixed prefix with ItemCount as it stands before the
            // increment below, so the first call uses the counter's starting value and each later
            // call uses a value one higher.
            SetElementAttribute(rootElement, ResolveString(62848), ConcatObjects(ResolveString(63216), ItemCount));
            ItemCount++;

            XmlNode childNode = (XmlNode)CreateElement(doc, ResolveString(63234), namespaceUri);
            SetInnerText(childNode, ResolveString(24776));
            AppendChildNode(rootElement, childNode);

            childNode = (XmlNode)CreateElement(doc, ResolveString(63252), namespaceUri);
            SetInnerText(childNode, ResolveString(24776));
            AppendChildNode(rootElement, childNode);

            // All four levels are created up front, but each branch below assembles them
            // innermost-first (fourth into third, third into second, second into first, first into
            // root). A branch that skipped a step would leave the chain detached from the root.
            XmlElement firstLevel = (XmlElement)CreateElement(doc, ResolveString(63280), namespaceUri);
            XmlElement secondLevel = (XmlElement)CreateElement(doc, ResolveString(63304), namespaceUri);
            XmlElement thirdLevel = (XmlElement)CreateElement(doc, ResolveString(63326), namespaceUri);
            XmlElement fourthLevel = (XmlElement)CreateElement(doc, ResolveString(62786), namespaceUri);

            XmlNode innerNode = (XmlNode)CreateElement(doc, ResolveString(63346), namespaceUri);
            // The translated text is appended to the fourth level before branching, so it always
            // precedes the entries each branch adds.
            SetInnerText(innerNode, TranslateLabel((string)GetElementText(element)));
            AppendChildNode(fourthLevel, innerNode);

            // First case, where the text equals one specific string: the inner group gets three
            // entries, or four when printing is enabled, and the second level also gets a sibling
            // group.
            if (StringMethodEquals(GetElementText(element), ResolveString(63576)))
            {
                childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
                innerNode = (XmlNode)CreateElement(doc, ResolveString(63078), namespaceUri);
                SetInnerText(innerNode, ResolveString(16782));
                AppendChildNode(childNode, innerNode);

                innerNode = (XmlNode)CreateElement(doc, ResolveString(63584), namespaceUri);
                SetInnerText(innerNode, ResolveString(63608));
                AppendChildNode(childNode, innerNode);

                innerNode = (XmlNode)CreateElement(doc, ResolveString(62804), namespaceUri);
                // The shop name is concatenated with a fixed suffix string.
                SetInnerText(innerNode, ConcatStrings(ShopName, ResolveString(62824)));
                AppendChildNode(childNode, innerNode);

                // The fourth entry of the inner group exists only when IsPrintEnabled is true.
                if (IsPrintEnabled)
                {
                    innerNode = (XmlNode)CreateElement(doc, ResolveString(63620), namespaceUri);
                    SetInnerText(innerNode, ResolveString(63652));
                    AppendChildNode(childNode, innerNode);
                }

                AppendChildNode(fourthLevel, childNode);
                AppendChildNode(thirdLevel, fourthLevel);
                AppendChildNode(secondLevel, thirdLevel);

                childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
                innerNode = (XmlNode)CreateElement(doc, ResolveString(63674), namespaceUri);
                SetInnerText(innerNode, ResolveString(63696));
                AppendChildNode(childNode, innerNode);
                AppendChildNode(secondLevel, childNode);

                AppendChildNode(firstLevel, secondLevel);
                AppendChildNode(rootElement, firstLevel);
            }
            else if (!StringMethodEquals(GetElementText(element), ResolveString(63712))
                && !StringMethodEquals(GetElementText(element), ResolveString(63728)))
            {
                childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
                innerNode = (XmlNode)CreateElement(doc, ResolveString(63078), namespaceUri);
                SetInnerText(innerNode, ResolveString(16782));
                AppendChildNode(childNode, innerNode);

                AppendChildNode(fourthLevel, childNode);
                AppendChildNode(thirdLevel, fourthLevel);
                AppendChildNode(secondLevel, thirdLevel);

                childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
                innerNode = (XmlNode)CreateElement(doc, ResolveString(63674), namespaceUri);
                SetInnerText(innerNode, ResolveString(63756));
                AppendChildNode(childNode, innerNode);
                AppendChildNode(secondLevel, childNode);

                AppendChildNode(firstLevel, secondLevel);
                AppendChildNode(rootElement, firstLevel);
            }
            else
            {
                childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
                innerNode = (XmlNode)CreateElement(doc, ResolveString(63078), namespaceUri);
                SetInnerText(innerNode, ResolveString(19678));
                AppendChildNode(childNode, innerNode);

                innerNode = (XmlNode)CreateElement(doc, ResolveString(62804), namespaceUri);
                SetInnerText(innerNode, ResolveString(63744));
                AppendChildNode(childNode, innerNode);

                AppendChildNode(fourthLevel, childNode);
                AppendChildNode(thirdLevel, fourthLevel);
                AppendChildNode(secondLevel, thirdLevel);
                AppendChildNode(firstLevel, secondLevel);
                AppendChildNode(rootElement, firstLevel);
            }

            childNode = (XmlNode)CreateElement(doc, ResolveString(63000), namespaceUri);
            // The current ColumnsPerPage value is written, then incremented, so the next call
            // writes the next number.
            SetInnerText(childNode, ColumnsPerPage.ToString());
            AppendChildNode(rootElement, childNode);
            ColumnsPerPage++;

            // Four children, all given the same text.
            childNode = (XmlNode)CreateElement(doc, ResolveString(62772), namespaceUri);
            innerNode = (XmlNode)CreateElement(doc, ResolveString(63360), namespaceUri);
            SetInnerText(innerNode, ResolveString(63386));
            AppendChildNode(childNode, innerNode);

            innerNode = (XmlNode)CreateElement(doc, ResolveString(63396), namespaceUri);
            SetInnerText(innerNode, ResolveString(63386));
            AppendChildNode(childNode, innerNode);

            innerNode = (XmlNode)CreateElement(doc, ResolveString(63424), namespaceUri);
            SetInnerText(innerNode, ResolveString(63386));
            AppendChildNode(childNode, innerNode);

            innerNode = (XmlNode)CreateElement(doc, ResolveString(63448), namespaceUri);
            SetInnerText(innerNode, ResolveString(63386));
            AppendChildNode(childNode, innerNode);
            AppendChildNode(rootElement, childNode);

            childNode = (XmlNode)CreateElement(doc, ResolveString(61838), namespaceUri);
            // Amount is added to the element's top, offsetting every row vertically by the same
            // amount.
            SetInnerText(childNode, ConcatObjects(Amount + GetElementTop(element), ResolveString(61164)));
            AppendChildNode(rootElement, childNode);

            childNode = (XmlNode)CreateElement(doc, ResolveString(61798), namespaceUri);
            double width = GetElementWidth(element);
            // DeliveryDate, parsed as a number, acts as a right-hand limit with a 0.1 gap.
            // Example: limit 100, left 90, width 20 gives 110 > 99.9, so the width written is 100
            // - 0.1 - 90 = 9.9. Otherwise the original width is kept.
            SetInnerText(childNode, GetElementLeft(element) + width > ParseDouble(DeliveryDate) - 0.1
                ? ConcatObjects(ParseDouble(DeliveryDate) - 0.1 - GetElementLeft(element), ResolveString(61164))
                : ConcatObjects(width, ResolveString(61164)));
            AppendChildNode(rootElement, childNode);

            childNode = (XmlNode)CreateElement(doc, ResolveString(63756), namespaceUri);
            // When the element ends before the limit minus Margin, it keeps its left position
            // shifted by ExtraOffset. Otherwise it is moved so its right edge sits on that
            // boundary. Example: limit 100, Margin 5, left 90, width 20 gives 95 > 110 false, so
            // left becomes 95 - 20 = 75.
            if (ParseDouble(DeliveryDate) - Margin > GetElementLeft(element) + GetElementWidth(element))
            {
                SetInnerText(childNode, ConcatObjects(ExtraOffset + GetElementLeft(element), ResolveString(61164)));
            }
            else
            {
                width = ParseDouble(DeliveryDate) - Margin - GetElementWidth(element);
                // A width larger than the limit minus Margin would give a negative left position,
                // so it is clamped to 0. For example, width 120 gives -25, which becomes 0.
                // ExtraOffset is not added in this branch.
                SetInnerText(childNode, width < 0d
                    ? ConcatObjects(0, ResolveString(61164))
                    : ConcatObjects(width, ResolveString(61164)));
            }
            AppendChildNode(rootElement, childNode);

            childNode = (XmlNode)CreateElement(doc, ResolveString(29146), namespaceUri);
            // Height is written unchanged; unlike width, it is not limited.
            SetInnerText(childNode, ConcatObjects(GetElementHeight(element), ResolveString(61164)));
            AppendChildNode(rootElement, childNode);

            return rootElement;
        }
    }
}
