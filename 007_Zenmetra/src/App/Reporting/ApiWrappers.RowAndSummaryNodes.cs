namespace App.Reporting {
    using System.Xml;
    
    internal partial class ApiWrappers {
        
        /// <summary>
        /// Every call builds and returns a new row, and the caller attaches it. Row children are
        /// appended in output order: two fixed cells, a nested block, the caller's text, then a
        /// cell with four children.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Xml.XmlNode GetOrCreateNode(System.Xml.XmlDocument document, string text) {
            System.Xml.XmlElement row = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63198), namespaceUri)));
            // The id takes the counter before it is incremented, so with ItemCount at 3 the id
            // ends in "3" and the next element gets 4.
            SetElementAttribute(row, ResolveString(62848), ConcatObjects(ResolveString(63216), ItemCount));
            // BuildSummaryNode increments this same counter, so a row and a summary never get the
            // same number from one run of it.
            ItemCount = (ItemCount + 1);
            System.Xml.XmlNode cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63234), namespaceUri)));
            SetInnerText(cell, ResolveString(24776));
            AppendChildNode(row, cell);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63252), namespaceUri)));
            SetInnerText(cell, ResolveString(24776));
            AppendChildNode(row, cell);
            // The four wrappers are nested innermost-up before the outer one is appended to the
            // row.
            System.Xml.XmlElement outer = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63280), namespaceUri)));
            System.Xml.XmlElement middle = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63304), namespaceUri)));
            System.Xml.XmlElement inner = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63326), namespaceUri)));
            System.Xml.XmlElement innermost = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(62786), namespaceUri)));
            System.Xml.XmlNode child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63346), namespaceUri)));
            AppendChildNode(innermost, child);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(62772), namespaceUri)));
            child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63078), namespaceUri)));
            SetInnerText(child, ResolveString(16782));
            AppendChildNode(cell, child);
            AppendChildNode(innermost, cell);
            AppendChildNode(inner, innermost);
            AppendChildNode(middle, inner);
            AppendChildNode(outer, middle);
            AppendChildNode(row, outer);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63000), namespaceUri)));
            SetInnerText(cell, text);
            AppendChildNode(row, cell);
            // This uses the same element name as the cell inside the nested block, but here it
            // holds four children.
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(62772), namespaceUri)));
            child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63360), namespaceUri)));
            // All four children get the same text.
            SetInnerText(child, ResolveString(63386));
            AppendChildNode(cell, child);
            child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63396), namespaceUri)));
            SetInnerText(child, ResolveString(63386));
            AppendChildNode(cell, child);
            child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63424), namespaceUri)));
            SetInnerText(child, ResolveString(63386));
            AppendChildNode(cell, child);
            child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63448), namespaceUri)));
            SetInnerText(child, ResolveString(63386));
            AppendChildNode(cell, child);
            AppendChildNode(row, cell);
            return row;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteEntries(System.Xml.XmlNode parent, System.Xml.XmlDocument document) {
            // Each call appends one more entry to parent, with no check for an existing one. The
            // value element matches the second fixed cell of a row in name and text.
            System.Xml.XmlElement entry = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(62622), namespaceUri)));
            System.Xml.XmlElement label = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63478), namespaceUri)));
            SetInnerText(label, ResolveString(63508));
            AppendChildNode(entry, label);
            System.Xml.XmlElement value = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63252), namespaceUri)));
            SetInnerText(value, ResolveString(24776));
            AppendChildNode(entry, value);
            AppendChildNode(parent, entry);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Xml.XmlNode BuildSummaryNode(System.Xml.XmlDocument document) {
            System.Xml.XmlElement summary = ((System.Xml.XmlElement)(CreateElement(document, ResolveString(63522), namespaceUri)));
            // The summary uses a different id prefix from rows but the same counter.
            SetElementAttribute(summary, ResolveString(62848), ConcatObjects(ResolveString(24834), ItemCount));
            ItemCount = (ItemCount + 1);
            System.Xml.XmlNode cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(61838), namespaceUri)));
            // With Amount at 12.5 this writes 12.7 followed by the same suffix as the next cell.
            SetInnerText(cell, ConcatObjects((Amount + 0.2), ResolveString(61164)));
            AppendChildNode(summary, cell);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(61798), namespaceUri)));
            // With DeliveryDate "10" and Margin 2 this writes 7 (10 - 2 - 1).
            SetInnerText(cell, ConcatObjects(((ParseDouble(DeliveryDate) - Margin) - 1), ResolveString(61164)));
            AppendChildNode(summary, cell);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(62772), namespaceUri)));
            System.Xml.XmlNode group = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63534), namespaceUri)));
            System.Xml.XmlNode child = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(62772), namespaceUri)));
            SetInnerText(child, ResolveString(63550));
            AppendChildNode(group, child);
            AppendChildNode(cell, group);
            AppendChildNode(summary, cell);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(63000), namespaceUri)));
            // The value is written before the increment, so with ColumnsPerPage at 1 this writes
            // "1" and leaves 2 for the next summary.
            SetInnerText(cell, ColumnsPerPage.ToString());
            AppendChildNode(summary, cell);
            ColumnsPerPage = (ColumnsPerPage + 1);
            cell = ((System.Xml.XmlNode)(CreateElement(document, ResolveString(29146), namespaceUri)));
            SetInnerText(cell, ResolveString(63566));
            AppendChildNode(summary, cell);
            AppendChildNode(summary, cell);
            return summary;
        }
    }
}
