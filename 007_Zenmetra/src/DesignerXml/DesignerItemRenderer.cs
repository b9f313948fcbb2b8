/*
 * Serializes designer print items to XML and draws barcodes, QR codes, lines and rectangles onto a
 * Graphics surface. BuildItemNode and BuildItemContentNode read each item's ItemType and hand it
 * to a per-type builder. The item builders emit a positioned node in the root element's namespace,
 * with coordinates converted to millimetres at screen DPI. The content builders emit elements with
 * no namespace that hold the item's raw properties and rectangle. Every element name, attribute
 * name, fixed value and format template comes from GetResourceString by numeric id, and the
 * builders only create nodes that the caller must attach.
 */
using System;
using System.Drawing;
using System.Xml;
using BarcodeLib;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace DesignerXml
{
    /// <summary>
    /// The class has no fields, so nothing is kept between calls. The methods share only the
    /// resource lookup and the caller's XmlDocument.
    /// </summary>
    internal static class DesignerItemRenderer
    {
        /// <summary>
        /// Builds the positioned node for a field item. The item must be a PrintItem, a
        /// FieldLabelItemBase and a FieldItem at once, and these casts run before any node is made,
        /// so a wrong type throws InvalidCastException. A null item, which BuildItemNode's
        /// as-conversion yields on a type mismatch, passes the casts and throws
        /// NullReferenceException at the first member read.
        /// </summary>
        private static XmlNode CreateFieldItemNode(object item, object document)
        {
            // The document argument must be an XmlDocument with a root element, because every
            // CreateNode call reads DocumentElement.NamespaceURI.
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            FieldLabelItemBase textItem = (FieldLabelItemBase)item;
            FieldItem field = (FieldItem)item;

            XmlNode attribute = null;
            // The node is owned by this document but not inserted. It can only be appended into
            // this same XmlDocument, since a node from another document needs ImportNode first.
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            // A fresh GUID is made on each call, so exporting the same item twice gives different
            // ids.
            Guid guid = Guid.NewGuid();
            // Substring keeps the first 16 characters of the formatted GUID and throws if the
            // resource format yields a shorter string.
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            // The id attribute is a fixed resource prefix followed by those 16 characters.
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            // Pixel X is converted to millimetres at the current screen DPI. float.ToString uses
            // the current culture, so the decimal separator follows the machine's regional
            // settings.
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            // Only the vertical coordinate gets 140 subtracted after conversion: a top that
            // converts to 150 is written as 10, and one below 140 comes out negative. Every
            // vertical value in the item builders uses the same offset, so changing it means
            // changing it in each place.
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            // Width and Height come from the item's own properties, while X and Y come from Rect.
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            // This fixed type value is shared by the field, label, QR, barcode and image item
            // nodes. The line node and the rectangle's inner shape use other values, and the outer
            // rectangle node has none.
            attribute.Value = GetResourceString(24500);
            itemNode.Attributes.SetNamedItem(attribute);

            // The font element is the only child. It holds the style as an attribute and the text
            // as CDATA.
            XmlNode fontNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(18146), xml.DocumentElement.NamespaceURI);
            XmlAttribute fontAttribute = xml.CreateAttribute(GetResourceString(24486));
            // Size, family and three style tokens are merged into one formatted string. Bold has
            // its own pair of resource values, but italic and underline draw from the same pair,
            // so only their slot in the template tells them apart.
            fontAttribute.Value = string.Format(GetResourceString(24556), new object[]
            {
                textItem.FontSize,
                textItem.FontFamily,
                textItem.IsBold ? GetResourceString(24750) : GetResourceString(24734),
                textItem.IsItalic ? GetResourceString(24776) : GetResourceString(24762),
                textItem.IsUnderLine ? GetResourceString(24776) : GetResourceString(24762)
            });
            fontNode.Attributes.SetNamedItem(fontAttribute);

            // When the type is XmlNodeType.CDATA, CreateNode ignores the name and namespace
            // arguments and returns an empty CDATA section that InnerText then fills.
            XmlNode data = xml.CreateNode(XmlNodeType.CDATA, GetResourceString(24788), xml.DocumentElement.NamespaceURI);
            // The field's Name, not its Caption or Label, is embedded through the 24802 template.
            // The QR and barcode item nodes use the same template for unflagged captions.
            data.InnerText = string.Format(GetResourceString(24802), field.Name);
            fontNode.AppendChild(data);

            // The font element is attached last, after all attributes are set on the outer node.
            itemNode.AppendChild(fontNode);

            return itemNode;
        }

        /// <summary>
        /// Builds a line's node from the StyledBorderItem's four edges. Unlike the other item nodes
        /// it has no id attribute and no children.
        /// </summary>
        private static XmlNode CreateLineItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            Printing.Shapes.StyledBorderItem line = (Printing.Shapes.StyledBorderItem)item;

            XmlNode attribute = null;
            // The line element name is also used as the root name in CreateLineContentNode.
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24834), xml.DocumentElement.NamespaceURI);

            attribute = xml.CreateAttribute(GetResourceString(24846));
            // Left and Right are converted to millimetres with no offset. Only Top and Bottom get
            // the 140 subtraction.
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), line.Left).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24862));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), line.Top) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24878));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), line.Right).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24890));
            // Bottom gets the same offset as Top, so a line with Top 150 and Bottom 160 after
            // conversion is written as 10 and 20.
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), line.Bottom) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            // The line's type value differs from the 24500 value used by the boxed item nodes.
            attribute.Value = GetResourceString(24902);
            itemNode.Attributes.SetNamedItem(attribute);

            return itemNode;
        }

        /// <summary>
        /// Builds a rectangle's node. The outer element carries an id and position like the other
        /// item nodes but has no type attribute, and its size is written twice.
        /// </summary>
        private static XmlNode CreateRectItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;

            XmlNode attribute = null;
            // The outer element uses the same name as the field, label, QR, barcode and image item
            // nodes.
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            Guid guid = Guid.NewGuid();
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            // The outer size comes from Width and Height, but the inner shape's size comes from
            // Rect.Width and Rect.Height. The two match only while the item keeps those properties
            // equal.
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            // The inner shape element reuses the width and height attribute names and adds its own
            // fixed type value.
            XmlNode shapeNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24966), xml.DocumentElement.NamespaceURI);
            XmlAttribute shapeAttribute = null;

            shapeAttribute = xml.CreateAttribute(GetResourceString(24456));
            shapeAttribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Width).ToString();
            shapeNode.Attributes.SetNamedItem(shapeAttribute);

            shapeAttribute = xml.CreateAttribute(GetResourceString(24470));
            shapeAttribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Height).ToString();
            shapeNode.Attributes.SetNamedItem(shapeAttribute);

            shapeAttribute = xml.CreateAttribute(GetResourceString(24486));
            shapeAttribute.Value = GetResourceString(24978);
            shapeNode.Attributes.SetNamedItem(shapeAttribute);

            itemNode.AppendChild(shapeNode);

            return itemNode;
        }

        /// <summary>
        /// Builds a label's node with the same layout as the field item node. Only the CDATA text
        /// differs, and the item must also be a LabelItem.
        /// </summary>
        private static XmlNode CreateLabelItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            FieldLabelItemBase textItem = (FieldLabelItemBase)item;
            LabelItem label = (LabelItem)item;

            XmlNode attribute = null;
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            Guid guid = Guid.NewGuid();
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            attribute.Value = GetResourceString(24500);
            itemNode.Attributes.SetNamedItem(attribute);

            XmlNode fontNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(18146), xml.DocumentElement.NamespaceURI);
            XmlAttribute fontAttribute = xml.CreateAttribute(GetResourceString(24486));
            fontAttribute.Value = string.Format(GetResourceString(24556), new object[]
            {
                textItem.FontSize,
                textItem.FontFamily,
                textItem.IsBold ? GetResourceString(24750) : GetResourceString(24734),
                textItem.IsItalic ? GetResourceString(24776) : GetResourceString(24762),
                textItem.IsUnderLine ? GetResourceString(24776) : GetResourceString(24762)
            });
            fontNode.Attributes.SetNamedItem(fontAttribute);

            XmlNode data = xml.CreateNode(XmlNodeType.CDATA, GetResourceString(24788), xml.DocumentElement.NamespaceURI);
            // Label text goes through template 20818 with label.Content. Field names and unflagged
            // captions use template 24802 instead.
            data.InnerText = string.Format(GetResourceString(20818), label.Content);
            fontNode.AppendChild(data);

            itemNode.AppendChild(fontNode);

            return itemNode;
        }

        /// <summary>
        /// Builds a QR node with the standard id, position and type attributes, plus a code child.
        /// The item must be a PrintItem and a CaptionedPrintItem. BuildItemNode passes it through
        /// `as PrintItemResizing.ResizeHandles`, so an item of any other type arrives as null.
        /// </summary>
        private static XmlNode CreateQrCodeItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Designer.Printing.CaptionedPrintItem captioned = (Designer.Printing.CaptionedPrintItem)item;

            XmlNode attribute = null;
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            Guid guid = Guid.NewGuid();
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            attribute.Value = GetResourceString(24500);
            itemNode.Attributes.SetNamedItem(attribute);

            XmlNode codeNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(25018), xml.DocumentElement.NamespaceURI);
            // The code child's type attribute holds one fixed resource value for every QR item.
            // The barcode builder writes the item's symbology in this slot instead.
            XmlAttribute codeAttribute = xml.CreateAttribute(GetResourceString(25036));
            codeAttribute.Value = GetResourceString(25048);
            codeNode.Attributes.SetNamedItem(codeAttribute);

            XmlNode data = xml.CreateNode(XmlNodeType.CDATA, GetResourceString(24788), xml.DocumentElement.NamespaceURI);
            // When GetFlag() is false, the caption is wrapped in the 24802 template. When it is
            // true, the caption is written unchanged, so a flagged caption "ABC123" is stored as
            // exactly "ABC123".
            if (!captioned.GetFlag())
            {
                data.InnerText = string.Format(GetResourceString(24802), captioned.GetCaption());
            }
            else
            {
                data.InnerText = captioned.GetCaption();
            }
            // Unlike the content builders, this path has no fallback for a null or empty caption.
            codeNode.AppendChild(data);

            itemNode.AppendChild(codeNode);

            return itemNode;
        }

        /// <summary>
        /// Same as the QR node, except the code child's type attribute carries the item's
        /// symbology. The item must also be a Barcodes.ResizableBarcodeItem.
        /// </summary>
        private static XmlNode CreateBarcodeItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Designer.Printing.CaptionedPrintItem captioned = (Designer.Printing.CaptionedPrintItem)item;
            Barcodes.ResizableBarcodeItem barcode = (Barcodes.ResizableBarcodeItem)item;

            XmlNode attribute = null;
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            Guid guid = Guid.NewGuid();
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            attribute.Value = GetResourceString(24500);
            itemNode.Attributes.SetNamedItem(attribute);

            XmlNode codeNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(25018), xml.DocumentElement.NamespaceURI);
            XmlAttribute codeAttribute = xml.CreateAttribute(GetResourceString(25036));
            // The symbology is written here in ToString form, while CreateBarcodeContentNode
            // writes it as its integer value. Readers of each format must expect the matching
            // form.
            codeAttribute.Value = barcode.GetSymbology().ToString();
            codeNode.Attributes.SetNamedItem(codeAttribute);

            XmlNode data = xml.CreateNode(XmlNodeType.CDATA, GetResourceString(24788), xml.DocumentElement.NamespaceURI);
            if (!captioned.GetFlag())
            {
                data.InnerText = string.Format(GetResourceString(24802), captioned.GetCaption());
            }
            else
            {
                data.InnerText = captioned.GetCaption();
            }
            codeNode.AppendChild(data);

            itemNode.AppendChild(codeNode);

            return itemNode;
        }

        /// <summary>
        /// Builds an image node whose child carries one attribute holding the path from
        /// GetSavedPath(). The content node writes ImagePath instead, so the two outputs can name
        /// different paths.
        /// </summary>
        private static XmlNode CreateImageItemNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Printing.Pictures.ImageItem image = (Printing.Pictures.ImageItem)item;

            XmlNode attribute = null;
            XmlNode itemNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(24388), xml.DocumentElement.NamespaceURI);

            Guid guid = Guid.NewGuid();
            string id = guid.ToString(GetResourceString(20746)).Substring(0, 16);

            attribute = xml.CreateAttribute(GetResourceString(24404));
            attribute.Value = GetResourceString(24412) + id;
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(17208));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.X).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24446));
            attribute.Value = (Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Rect.Y) - 140f).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24456));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Width).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24470));
            attribute.Value = Units.UnitConverter.ToMillimeters(MetricsHost.DeviceCapsReader.GetScreenDpi(), printItem.Height).ToString();
            itemNode.Attributes.SetNamedItem(attribute);

            attribute = xml.CreateAttribute(GetResourceString(24486));
            attribute.Value = GetResourceString(24500);
            itemNode.Attributes.SetNamedItem(attribute);

            // The image child is the only child element. It has no text and no size of its own,
            // because size sits on the outer node.
            XmlNode imageNode = xml.CreateNode(XmlNodeType.Element, GetResourceString(25064), xml.DocumentElement.NamespaceURI);
            XmlAttribute imageAttribute = xml.CreateAttribute(GetResourceString(25078));
            imageAttribute.Value = image.GetSavedPath();
            imageNode.Attributes.SetNamedItem(imageAttribute);

            itemNode.AppendChild(imageNode);

            return itemNode;
        }

        /// <summary>
        /// Extension entry point for item nodes. The item is cast to PrintItem to read ItemType, so
        /// a non-PrintItem throws InvalidCastException and null throws NullReferenceException.
        /// </summary>
        public static XmlNode BuildItemNode(this object item, object document)
        {
            XmlNode node = null;

            // ItemType alone picks the builder. The runtime class is never checked beyond each
            // case's as-conversion, which yields null on a mismatch instead of throwing.
            DesignerItemType itemType = ((PrintItem)item).ItemType;

            switch (itemType)
            {
                case DesignerItemType.Field:
                    node = CreateFieldItemNode(item as FieldItem, document);
                    break;
                case DesignerItemType.Rect:
                    node = CreateRectItemNode(item as PrintItemShapes.DashedBorderShape, document);
                    break;
                case DesignerItemType.QrCode:
                    node = CreateQrCodeItemNode(item as PrintItemResizing.ResizeHandles, document);
                    break;
                case DesignerItemType.Barcode:
                    node = CreateBarcodeItemNode(item as Barcodes.ResizableBarcodeItem, document);
                    break;
                case DesignerItemType.Line:
                    node = CreateLineItemNode(item as Printing.Shapes.StyledBorderItem, document);
                    break;
                case DesignerItemType.Image:
                    node = CreateImageItemNode(item as Printing.Pictures.ImageItem, document);
                    break;
                case DesignerItemType.Label:
                    node = CreateLabelItemNode(item as LabelItem, document);
                    break;
                default:
                    // An unlisted ItemType returns null, which the caller must check before
                    // appending.
                    node = null;
                    break;
            }

            return node;
        }

        /// <summary>
        /// Content-node counterpart of BuildItemNode with the same dispatch rules and null result
        /// for unlisted types. Each ItemType matches exactly one case, so the case order has no
        /// effect.
        /// </summary>
        public static XmlNode BuildItemContentNode(this object item, object document)
        {
            XmlNode node = null;

            DesignerItemType itemType = ((PrintItem)item).ItemType;

            switch (itemType)
            {
                case DesignerItemType.Field:
                    node = CreateFieldContentNode(item as FieldItem, document);
                    break;
                case DesignerItemType.Label:
                    node = CreateLabelContentNode(item as LabelItem, document);
                    break;
                case DesignerItemType.Line:
                    node = CreateLineContentNode(item as Printing.Shapes.StyledBorderItem, document);
                    break;
                case DesignerItemType.Rect:
                    node = CreateRectContentNode(item as PrintItemShapes.DashedBorderShape, document);
                    break;
                case DesignerItemType.Image:
                    node = CreateImageContentNode(item as Printing.Pictures.ImageItem, document);
                    break;
                case DesignerItemType.QrCode:
                    node = CreateQrCodeContentNode(item as PrintItemResizing.ResizeHandles, document);
                    break;
                case DesignerItemType.Barcode:
                    node = CreateBarcodeContentNode(item as Barcodes.ResizableBarcodeItem, document);
                    break;
                default:
                    node = null;
                    break;
            }

            return node;
        }

        /// <summary>
        /// Writes a label as child elements holding Content, FontFamily, FontSize, FontSpace, the
        /// three style flags, alignment and the raw rectangle. Nothing is converted to millimetres
        /// and no vertical offset is applied.
        /// </summary>
        private static XmlNode CreateLabelContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            FieldLabelItemBase textItem = (FieldLabelItemBase)item;
            LabelItem label = (LabelItem)item;

            XmlNode element = null;
            // CreateElement with only a name places the element in no namespace, even when the
            // root has one. These nodes therefore differ in namespace from the item builders'
            // output.
            XmlNode labelNode = xml.CreateElement(GetResourceString(25088));

            element = xml.CreateElement(GetResourceString(18146));
            element.InnerText = label.Content;
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25102));
            element.InnerText = textItem.FontFamily;
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25114));
            // FontSize and FontSpace are written with culture-sensitive ToString, so the decimal
            // separator follows the machine's settings.
            element.InnerText = textItem.FontSize.ToString();
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25134));
            element.InnerText = textItem.FontSpace.ToString();
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25156));
            // Flags are written as one of two resource strings, 20740 for true and 19572 for
            // false. Every content builder uses this pair.
            element.InnerText = textItem.IsBold ? GetResourceString(20740) : GetResourceString(19572);
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25172));
            element.InnerText = textItem.IsItalic ? GetResourceString(20740) : GetResourceString(19572);
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25188));
            element.InnerText = textItem.IsUnderLine ? GetResourceString(20740) : GetResourceString(19572);
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25210));
            // Center and Right each get their own value. Every other TextAlign value falls through
            // to 17208, the same resource that names the X attribute in the item nodes.
            if (textItem.Align == TextAlign.Center)
            {
                element.InnerText = GetResourceString(17220);
            }
            else if (textItem.Align == TextAlign.Right)
            {
                element.InnerText = GetResourceString(17236);
            }
            else
            {
                element.InnerText = GetResourceString(17208);
            }
            labelNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            // The rectangle is written unconverted through template 25244 in X, Y, Width, Height
            // order.
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            labelNode.AppendChild(element);

            return labelNode;
        }

        /// <summary>
        /// Same as the label content, but the field's Caption, Name and Label come first in place
        /// of Content. The Label element reuses the name that roots the label content node.
        /// </summary>
        private static XmlNode CreateFieldContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            FieldLabelItemBase textItem = (FieldLabelItemBase)item;
            FieldItem field = (FieldItem)item;

            XmlNode element = null;
            XmlNode fieldNode = xml.CreateElement(GetResourceString(25278));

            element = xml.CreateElement(GetResourceString(25290));
            element.InnerText = field.Caption;
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25302));
            element.InnerText = field.Name;
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25088));
            element.InnerText = field.Label;
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25102));
            element.InnerText = textItem.FontFamily;
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25114));
            element.InnerText = textItem.FontSize.ToString();
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25134));
            element.InnerText = textItem.FontSpace.ToString();
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25156));
            element.InnerText = textItem.IsBold ? GetResourceString(20740) : GetResourceString(19572);
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25172));
            element.InnerText = textItem.IsItalic ? GetResourceString(20740) : GetResourceString(19572);
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25188));
            element.InnerText = textItem.IsUnderLine ? GetResourceString(20740) : GetResourceString(19572);
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25210));
            if (textItem.Align == TextAlign.Center)
            {
                element.InnerText = GetResourceString(17220);
            }
            else if (textItem.Align == TextAlign.Right)
            {
                element.InnerText = GetResourceString(17236);
            }
            else
            {
                element.InnerText = GetResourceString(17208);
            }
            fieldNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            fieldNode.AppendChild(element);

            return fieldNode;
        }

        /// <summary>
        /// Writes a barcode's title, caption flag, caption, integer symbology and raw rectangle.
        /// </summary>
        private static XmlNode CreateBarcodeContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Designer.Printing.CaptionedPrintItem captioned = (Designer.Printing.CaptionedPrintItem)item;
            Barcodes.ResizableBarcodeItem barcode = (Barcodes.ResizableBarcodeItem)item;

            // The element name is the enum member's name lowercased, so DesignerItemType.Barcode
            // becomes "barcode". Renaming that member changes the XML.
            string nodeName = printItem.ItemType.ToString().ToLower();
            XmlNode element = null;
            XmlNode codeNode = xml.CreateElement(nodeName);

            element = xml.CreateElement(GetResourceString(25316));
            element.InnerText = printItem.Title;
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25330));
            // The flag written here is the same GetFlag() that decides, in the item node, whether
            // the caption is wrapped in a template.
            element.InnerText = captioned.GetFlag() ? GetResourceString(20740) : GetResourceString(19572);
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25302));
            string caption = captioned.GetCaption();
            // A null or empty caption is replaced by resource 24372. The barcode and QR item
            // builders have no such fallback.
            if (string.IsNullOrEmpty(caption))
            {
                caption = GetResourceString(24372);
            }
            element.InnerText = caption;
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25348));
            // The cast to int writes the symbology's numeric value, which stays valid only while
            // the underlying enum values don't change.
            element.InnerText = ((int)barcode.GetSymbology()).ToString();
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            codeNode.AppendChild(element);

            return codeNode;
        }

        /// <summary>
        /// Same as the barcode content node without the symbology element. Its name comes from the
        /// lowercased ItemType, here "qrcode".
        /// </summary>
        private static XmlNode CreateQrCodeContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Designer.Printing.CaptionedPrintItem captioned = (Designer.Printing.CaptionedPrintItem)item;

            string nodeName = printItem.ItemType.ToString().ToLower();
            XmlNode element = null;
            XmlNode codeNode = xml.CreateElement(nodeName);

            element = xml.CreateElement(GetResourceString(25316));
            element.InnerText = printItem.Title;
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25330));
            element.InnerText = captioned.GetFlag() ? GetResourceString(20740) : GetResourceString(19572);
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25302));
            string caption = captioned.GetCaption();
            if (string.IsNullOrEmpty(caption))
            {
                caption = GetResourceString(24372);
            }
            element.InnerText = caption;
            codeNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            codeNode.AppendChild(element);

            return codeNode;
        }

        /// <summary>
        /// Writes an image's OriginalSize flag, ImagePath and raw rectangle.
        /// </summary>
        private static XmlNode CreateImageContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Printing.Pictures.ImageItem image = (Printing.Pictures.ImageItem)item;

            XmlNode element = null;
            XmlNode imageNode = xml.CreateElement(GetResourceString(25374));

            element = xml.CreateElement(GetResourceString(25384));
            element.InnerText = image.OriginalSize ? GetResourceString(20740) : GetResourceString(19572);
            imageNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25412));
            // ImagePath is used here, whereas the item node uses GetSavedPath().
            element.InnerText = image.ImagePath;
            imageNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            imageNode.AppendChild(element);

            return imageNode;
        }

        /// <summary>
        /// Writes a line's weight, integer style and edges. The item must be both a
        /// StyledBorderItem and a LineItem, or the second cast throws.
        /// </summary>
        private static XmlNode CreateLineContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            Printing.Shapes.StyledBorderItem border = (Printing.Shapes.StyledBorderItem)item;
            Printing.Lines.LineItem line = (Printing.Lines.LineItem)item;

            XmlNode element = null;
            XmlNode lineNode = xml.CreateElement(GetResourceString(24834));

            element = xml.CreateElement(GetResourceString(25424));
            element.InnerText = line.Weight.ToString();
            lineNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(24486));
            element.InnerText = ((int)line.Style).ToString();
            lineNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            // The rectangle template is reused with Left, Top, Right and Bottom. A line from
            // (10,20) to (110,20) therefore stores 110 and 20 in the slots that hold width and
            // height for other items.
            element.InnerText = string.Format(GetResourceString(25244), new object[] { border.Left, border.Top, border.Right, border.Bottom });
            lineNode.AppendChild(element);

            return lineNode;
        }

        /// <summary>
        /// Reads Weight and Style by casting the item to LineItem and reads the bounds from Rect. A
        /// rectangle must therefore be both a PrintItem and a LineItem, although
        /// BuildItemContentNode passes it through `as DashedBorderShape`.
        /// </summary>
        private static XmlNode CreateRectContentNode(object item, object document)
        {
            XmlDocument xml = (XmlDocument)document;
            PrintItem printItem = (PrintItem)item;
            Printing.Lines.LineItem line = (Printing.Lines.LineItem)item;

            XmlNode element = null;
            XmlNode rectNode = xml.CreateElement(GetResourceString(24966));

            element = xml.CreateElement(GetResourceString(25424));
            element.InnerText = line.Weight.ToString();
            rectNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(24486));
            // The style is written as an integer, the same encoding CreateLineContentNode uses.
            element.InnerText = ((int)line.Style).ToString();
            rectNode.AppendChild(element);

            element = xml.CreateElement(GetResourceString(25224));
            element.InnerText = string.Format(GetResourceString(25244), new object[] { printItem.Rect.X, printItem.Rect.Y, printItem.Rect.Width, printItem.Rect.Height });
            rectNode.AppendChild(element);

            return rectNode;
        }

        /// <summary>
        /// Encodes content at error-correction level M and draws the resulting module matrix with
        /// its top-left corner at position. content must be a string and graphics a Graphics, or
        /// the casts throw.
        /// </summary>
        public static void DrawQrCode(this object graphics, object content, int codeWidth, System.Drawing.Point position)
        {
            QrEncoder encoder = new QrEncoder(ErrorCorrectionLevel.M);
            Gma.QrCodeNet.Encoding.QrCode qrCode;
            encoder.TryEncode((string)content, out qrCode);
            // FixedCodeSize makes codeWidth the total pixel width of the drawn code, and
            // QuietZoneModules.Zero adds no blank border. The caller must leave the margin a
            // scanner needs around it.
            FixedCodeSize codeSize = new FixedCodeSize(codeWidth, QuietZoneModules.Zero);
            GraphicsRenderer renderer = new GraphicsRenderer(codeSize);
            renderer.Draw((Graphics)graphics, qrCode.Matrix, position);
        }

        /// <summary>
        /// Casts the barcode to Code128Rendering and hands the Graphics and bounds to its own
        /// DrawBarcode.
        /// </summary>
        public static void DrawCode128Item(this object graphics, object barcode, System.Drawing.Rectangle bounds)
        {
            ((Code128Rendering)barcode).DrawBarcode((Graphics)graphics, bounds, true);
        }

        /// <summary>
        /// Draws a BarCode the caller has already configured; value, font and text visibility are
        /// whatever was set beforehand.
        /// </summary>
        public static void DrawBarCodeItem(this object graphics, object barcode, System.Drawing.Rectangle bounds)
        {
            ((BarCode)barcode).DrawBarCode((Graphics)graphics, bounds);
        }

        /// <summary>
        /// Gets a BarCode for the requested symbology, sets text visibility, font and value, then
        /// draws it within bounds. All settings are made before DrawBarCode, which draws with
        /// whatever they hold.
        /// </summary>
        public static void DrawBarCodeWithText(this object graphics, object value, System.Drawing.Rectangle bounds, BarcodeLib.BarCodeType type, object font, bool showText)
        {
            BarCode barCode = BarCode.GetBarCode(type);
            barCode.ShowText = showText;
            barCode.Font = (System.Drawing.Font)font;
            barCode.Value = (string)value;
            barCode.DrawBarCode((Graphics)graphics, bounds);
        }

        /// <summary>
        /// Same as DrawBarCodeWithText, except the text is always shown and Font is left at
        /// whatever GetBarCode provides.
        /// </summary>
        public static void DrawBarCodeShowingText(this object graphics, object value, System.Drawing.Rectangle bounds, BarcodeLib.BarCodeType type)
        {
            BarCode barCode = BarCode.GetBarCode(type);
            barCode.ShowText = true;
            barCode.Value = (string)value;
            barCode.DrawBarCode((Graphics)graphics, bounds);
        }

        /// <summary>
        /// Draws with a black pen of the given width and dash style. The using block disposes the
        /// pen's GDI+ handle after each line.
        /// </summary>
        public static void DrawStyledLine(this object graphics, float x1, float y1, float x2, float y2, float width, System.Drawing.Drawing2D.DashStyle style)
        {
            using (Pen pen = new Pen(Color.Black, width))
            {
                pen.DashStyle = style;
                ((Graphics)graphics).DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// DrawRectangle takes a width and height rather than a second corner, so x 10 with width
        /// 50 reaches x 60. The using block disposes the pen.
        /// </summary>
        public static void DrawStyledRectangle(this object graphics, float x, float y, float width, float height, float penWidth, System.Drawing.Drawing2D.DashStyle style)
        {
            using (Pen pen = new Pen(Color.Black, penWidth))
            {
                pen.DashStyle = style;
                ((Graphics)graphics).DrawRectangle(pen, x, y, width, height);
            }
        }

        /// <summary>
        /// Every name, value and template in the class comes through this lookup. Changing an id or
        /// its resource changes the XML that all the builders produce.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
