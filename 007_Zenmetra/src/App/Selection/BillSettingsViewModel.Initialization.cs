/*
 * Refreshes a bill layout designer and loads its saved settings from an XML template. Refresh
 * first rebuilds the designer item lists. It then reads margins, page size, font sizes and line
 * flags, header and footer label items, grid column settings and checkbox states. The template
 * path comes from xmlUrl, or otherwise from the value resolved from currentShop. A missing file
 * gives fixed defaults. A parse failure is logged, and whatever was applied before it stays in
 * place. The three popup and grid properties notify the view only on a real change.
 */
using System;



using System.IO;

using System.Linq;



using System.Xml;



using Zenmetra.ViewModels;



namespace App.Selection

{
    internal partial class BillSettingsViewModel : ZenmetraViewModel

    {

        /// <summary>
        /// The setter raises a change notification only when the value differs, so assigning the
        /// same value again causes no UI update; the next two properties follow the same pattern.
        /// </summary>
        public bool ContentPopupIsOpen

        {

            get { return this.contentPopupOpen; }

            set

            {

                if (this.contentPopupOpen != value)

                {

                    this.contentPopupOpen = value;

                    this.RaisePropertyChanged("ContentPopupIsOpen");

                }

            }

        }

        public bool FooterPopupIsOpen

        {

            get { return this.footerPopupOpen; }

            set

            {

                if (this.footerPopupOpen != value)

                {

                    this.footerPopupOpen = value;

                    this.RaisePropertyChanged("FooterPopupIsOpen");

                }

            }

        }



        public bool IsShowGrid

        {

            get { return this.isShowGrid; }

            set

            {

                if (this.isShowGrid != value)

                {

                    this.isShowGrid = value;

                    RaisePropertyChanged("IsShowGrid");

                }

            }

        }

        /// <summary>
        /// The order matters: the designer lists are built before the template is read, because the
        /// template step adds header and footer items to DesignerHeader and DesignerFooter and
        /// ticks checkboxes in RecInfo, SendInfo and ProductInfo.
        /// </summary>
        public void Refresh()

        {

            InitializeDesigner();

            InitFormattedText();

        }

        private void InitializeDesigner()

        {

            BuildReceiveItems();

            BuildSendItems();

            BuildProductItems();

        }

        private void InitFormattedText()

        {

            // A margin is overwritten only when its getter returns a non-empty string; null or ""
            // keeps the current LRMargin or UDMargin. This conversion sits outside the try block
            // below, so a conversion exception reaches the caller of Refresh.
            if (GetMarginLeft(billSetting) != null && ((string)GetMarginLeft(billSetting)).Length > 0)

            {

                LRMargin = Convert.ToDouble(GetMarginLeft(billSetting));

            }

            if (GetMarginTop(billSetting) != null && ((string)GetMarginTop(billSetting)).Length > 0)

            {

                UDMargin = Convert.ToDouble(GetMarginTop(billSetting));

            }

            // shopDataPath is stored even when xmlUrl is chosen as the template below.
            shopDataPath = ResolveValue(currentShop);

            // The template path is xmlUrl when it is non-empty, and otherwise the value
            // resolved from currentShop just above.
            string template = string.Empty;
            if (!string.IsNullOrEmpty((string)xmlUrl))
            {
                template = (string)xmlUrl;
            }
            else
            {
                template = (string)shopDataPath;
            }

            // With no template file, every grid column is made visible and the same defaults apply
            // that the XML branch falls back to when a node is missing.
            if (!File.Exists(template))

            {

                for (int i = 0; i < GcContent.Columns.Count; i++)

                {

                    GcContent.Columns[i].Visible = true;

                }

                Width = 21;

                Height = 29.7;

                TitleSize = (string)LookupString(60720);

                ContentFontSize = (string)LookupString(60728);

                IsTitleLine = true;

                IsContentLine = true;

                IsPageOne = false;

            }

            else

            {

                // Any exception inside this block is logged and not rethrown. Steps completed
                // before the failure stay applied; for example, Width may already be set while
                // only some header items have been added.
                try
                {
                    var doc = new XmlDocument();
                    doc.Load(template);
                    XmlNode rootNode = doc.DocumentElement;
                    XmlNode headerItemsNode = rootNode.SelectSingleNode("HeaderItems");
                    XmlNode footerItemsNode = rootNode.SelectSingleNode("FooterItems");
                    XmlNode gridNode = rootNode.SelectSingleNode("Grid");
                    // Without a Grid node, all columns are shown and gridNode stays null. The
                    // hasHeaderExp attribute then counts as absent, which unchecks its checkbox,
                    // and the column block further down is skipped.
                    if (gridNode == null || !string.Equals(gridNode.Name, "Grid"))
                    {
                        gridNode = null;
                        for (var i = 0; i < GcContent.Columns.Count; i++)
                        {
                            GcContent.Columns[i].Visible = true;
                        }
                    }
                    XmlAttribute hasExpNode = gridNode == null ? null : gridNode.Attributes["hasHeaderExp"];
                    // The checkbox is checked only when the attribute exists and its text exactly
                    // equals the looked-up string.
                    SetCheckBoxChecked(ProductInfo, (string)LookupString(275842), hasExpNode != null && hasExpNode.InnerText == (string)LookupString(20740));
                    XmlNode firstOptionNode = rootNode.SelectSingleNode((string)LookupString(275864));
                    XmlNode secondOptionNode = rootNode.SelectSingleNode((string)LookupString(30474));
                    XmlNode w = rootNode.SelectSingleNode("Width");
                    XmlNode hl = rootNode.SelectSingleNode("Height");
                    // A missing Width or Height node falls back to 21 or 29.7. Text that is
                    // present but non-numeric throws, and that exception is caught and logged
                    // below.
                    Width = w == null ? 21 : Convert.ToDouble(w.InnerText);
                    Height = hl == null ? 29.7 : Convert.ToDouble(hl.InnerText);
                    XmlNode titleSize = rootNode.SelectSingleNode("TitleSize");
                    XmlNode istitleline = rootNode.SelectSingleNode("IsTitleLine");
                    TitleSize = titleSize == null ? (string)LookupString(60720) : titleSize.InnerText;
                    // The flags default to true, true and false for IsTitleLine, IsContentLine and
                    // IsPageOne when their node is absent. When the node is present, a flag is
                    // true only if its text equals LookupString(24776) under ordinal,
                    // case-sensitive comparison. For example, an absent IsPageOne node gives
                    // false.
                    IsTitleLine = istitleline == null ? true : string.Equals(istitleline.InnerText, (string)LookupString(24776));
                    XmlNode contentline = rootNode.SelectSingleNode("IsContentLine");
                    XmlNode contentpageone = rootNode.SelectSingleNode("IsPageOne");
                    XmlNode fontsize = rootNode.SelectSingleNode("FontSize");
                    ContentFontSize = fontsize == null ? (string)LookupString(60728) : fontsize.InnerText;
                    IsContentLine = contentline == null ? true : string.Equals(contentline.InnerText, (string)LookupString(24776));
                    IsPageOne = contentpageone == null ? false : string.Equals(contentpageone.InnerText, (string)LookupString(24776));
                    // Each child must contain FieldValue, Left, Top, Width and Height. If one is
                    // missing, SelectSingleNode returns null and the InnerText access throws; that
                    // exception is logged, and the remaining items are not added.
                    if (headerItemsNode != null && headerItemsNode.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode node in headerItemsNode.ChildNodes)             
                        {
                            var item = new Zenmetra.Controls.FieldItem();

                            item.IsFixHeight = true;

                            item.Caption = node.SelectSingleNode("FieldValue").InnerText;

                            item.Rect = new System.Drawing.Rectangle(ToScaledPixels(node.SelectSingleNode("Left").InnerText),

                                ToScaledPixels(node.SelectSingleNode("Top").InnerText),

                                ToScaledPixels(node.SelectSingleNode("Width").InnerText),

                                ToScaledPixels(node.SelectSingleNode("Height").InnerText));

                            DesignerHeader.LabelItems.Add(item);

                            // The RecInfo checkbox whose caption matches this item is ticked, so
                            // the checkbox list mirrors the header items in the template.
                            SetCheckBoxChecked(RecInfo, item.Caption, true);

                        }

                    }



                    if (footerItemsNode != null && footerItemsNode.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode node in footerItemsNode.ChildNodes)
                        {
                            var item = new Zenmetra.Controls.FieldItem();
                            item.IsFixHeight = true;
                            item.Caption = node.SelectSingleNode("FieldValue").InnerText;
                            // For this caption, the FieldServName text is passed to
                            // SetFooterCaption and also used as the image path. The item is drawn
                            // as an image, with IsFixHeight switched back to false.
                            if (string.Equals(item.Caption, (string)LookupString(61008)))
                            {
                                SetFooterCaption(node.SelectSingleNode("FieldServName").InnerText);
                                item.ImagePath = node.SelectSingleNode("FieldServName").InnerText;
                                item.IsDrawing = true;
                                item.IsFixHeight = false;
                            }

                            // These two captions get fixed pixel sizes, 74 by 90 and 90 by 90.
                            // Only Left and Top go through ToScaledPixels, and their Width and
                            // Height nodes are not read.
                            if (string.Equals(item.Caption, (string)LookupString(61848)))
                            {
                                item.Rect = new System.Drawing.Rectangle(ToScaledPixels(node.SelectSingleNode("Left").InnerText),

                                    ToScaledPixels(node.SelectSingleNode("Top").InnerText),

                                    74, 90);
                            }
                            else if (string.Equals(item.Caption, (string)LookupString(61862)))
                            {
                                item.Rect = new System.Drawing.Rectangle(ToScaledPixels(node.SelectSingleNode("Left").InnerText),

                                    ToScaledPixels(node.SelectSingleNode("Top").InnerText),

                                    90, 90);
                            }
                            else
                            {
                                item.Rect = new System.Drawing.Rectangle(ToScaledPixels(node.SelectSingleNode("Left").InnerText),

                                    ToScaledPixels(node.SelectSingleNode("Top").InnerText),

                                    ToScaledPixels(node.SelectSingleNode("Width").InnerText),

                                    ToScaledPixels(node.SelectSingleNode("Height").InnerText));
                            }

                            DesignerFooter.LabelItems.Add(item);

                            // Each footer item ticks the SendInfo checkbox that carries its
                            // caption.
                            SetCheckBoxChecked(SendInfo, item.Caption, true);

                        }

                    }



                    // This block runs only when the Grid node has children. Each of the seven
                    // columns is looked up with the same string both as the XML child name and as
                    // the GcContent column key.
                    if (gridNode != null && gridNode.ChildNodes.Count > 0)
                    {
                        XmlNode columnNode = gridNode.SelectSingleNode((string)LookupString(72444));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(72444)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(30496));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(30496)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(106820));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(106820)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(276034));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(276034)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(276044));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(276044)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(30430));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(30430)]);
                        columnNode = gridNode.SelectSingleNode((string)LookupString(30450));
                        ApplyColumnSettings(columnNode, GcContent.Columns[(string)LookupString(30450)]);

                        // These option nodes were selected from the root element earlier, but they
                        // are read only here, inside the grid block. If the Grid node is absent or
                        // empty, both checkboxes keep their previous state.
                        SetCheckBoxChecked(ProductInfo, (string)LookupString(276058), string.Equals(firstOptionNode.InnerText, (string)LookupString(24776)));
                        SetCheckBoxChecked(ProductInfo, (string)LookupString(276068), string.Equals(secondOptionNode.InnerText, (string)LookupString(24776)));
                    }
                }
                catch (Exception ex)
                {
                    // The logged message is a looked-up prefix followed by the exception text.
                    Orders.TradeFieldAccessors.LogError(cachedResource, string.Concat((string)LookupString(276086), ex.Message));
                }
            }

        }
        /// <summary>
        /// CaptionText is read-only and returns the footerCaption field; no property change
        /// notification is raised for it in this code.
        /// </summary>
        public string CaptionText
        {
            get { return footerCaption; }
        }
    }
}
