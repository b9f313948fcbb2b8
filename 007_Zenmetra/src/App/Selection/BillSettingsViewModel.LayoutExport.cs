/*
 * Serializes the bill label designer into an XML layout file at shopDataPath and copies the
 * margins and page size into billSetting. TryExportLayout builds the document from the header and
 * footer field items (through CreateElement), the content grid columns and the style checkboxes,
 * then replaces the old file and updates billSetting. Any exception is logged and turns into a
 * false result. While it walks the columns, the SerialNumber column's visibility is also written
 * to the shop's shipping setting. AlignFieldItemsRight keeps designer items inside the designer
 * width, and ToScaledPixels turns typed text into a scaled integer.
 */
#region
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
#endregion

namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        #region 模板设计器
        /// <summary>
        /// 保存模板
        /// </summary>
        /// <returns></returns>
        private bool TryExportLayout()
        {
            // Every step, including the shipping-setting writes and the checkbox lookups, is
            // inside this try, so any failure is caught below and reported as false.
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // The declaration is appended before the root element so it comes first in the
                // saved document.
                XmlNode node = xmlDocument.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDocument.AppendChild(node);

                XmlElement xmlLabel = xmlDocument.CreateElement("BARCODE_LABELS");//创建
                XmlElement xmlHeader = xmlDocument.CreateElement("HEADER");
                xmlLabel.AppendChild(xmlHeader);
                // Header items are written in LabelItems order, one child element each, under
                // HEADER.
                foreach (FieldItem item in this.DesignerHeader.LabelItems)
                {
                    CreateElement(item, xmlHeader, xmlDocument);
                }
                XmlElement xmlFooter = xmlDocument.CreateElement("FOOTER");
                xmlLabel.AppendChild(xmlFooter);
                foreach (FieldItem item in this.DesignerFooter.LabelItems)
                {
                    CreateElement(item, xmlFooter, xmlDocument);
                }
                XmlElement xmlContent = xmlDocument.CreateElement("CONTENT");
                XmlElement xmlCs = null;
                XmlElement xmlCsNode = null;
                for (int i = 0; i < this.GcContent.Columns.Count; i++)
                {
                    // The column's FieldName becomes the element name. A name that is not a valid
                    // XML name makes CreateElement throw XmlException, and the export then returns
                    // false.
                    xmlCs = xmlDocument.CreateElement(this.GcContent.Columns[i].FieldName);
                    xmlCsNode = xmlDocument.CreateElement("CSNODE");
                    // This writes to the service at once, before the file is saved. A later
                    // failure in the export still leaves the shipping setting changed.
                    if (this.GcContent.Columns[i].FieldName == "SerialNumber")
                    {
                        ShippingSettingInfo info = (ShippingSettingInfo)Reporting.ApiWrappers.GetShippingSettingModel(shippingSettingService, Dashboard.MainWindowViewModel.GetShopId(currentShop));
                        // If the shop has no shipping setting yet, a new record is created with
                        // the shop id and inserted. Otherwise only the visibility flag is changed
                        // and the record is updated.
                        if (info == null)
                        {
                            info = new ShippingSettingInfo();
                            SetShippingSettingProductUrl(info, this.GcContent.Columns[i].Visible);
                            SetShippingSettingShopId(info, Dashboard.MainWindowViewModel.GetShopId(currentShop));
                            DeliveryBillSettingViewModel.InsertShippingSetting(shippingSettingService, info);
                        }
                        else
                        {
                            SetShippingSettingProductUrl(info, this.GcContent.Columns[i].Visible);
                            DeliveryBillSettingViewModel.UpdateShippingSetting(shippingSettingService, info);
                        }
                    }

                    // CSNODE holds the column's visibility as "1" or "0".
                    xmlCsNode.InnerText = this.GcContent.Columns[i].Visible ? "1" : "0";
                    xmlCs.AppendChild(xmlCsNode);
                    xmlCsNode = xmlDocument.CreateElement("WIDTH");
                    // The width goes through Units.UnitConverter.ToMillimeters with printScale and
                    // is then divided by 10. It is the same conversion CreateElement uses for item
                    // geometry.
                    xmlCsNode.InnerText = (Units.UnitConverter.ToMillimeters(printScale, (int)this.GcContent.Columns[i].ActualWidth) / 10f).ToString();
                    xmlCs.AppendChild(xmlCsNode);
                    xmlCsNode = xmlDocument.CreateElement("ALIGNMENT");
                    // Despite the element name, ALIGNMENT stores the column's VisibleIndex.
                    xmlCsNode.InnerText = this.GcContent.Columns[i].VisibleIndex.ToString();
                    xmlCs.AppendChild(xmlCsNode);
                    xmlContent.AppendChild(xmlCs);
                }
                XmlAttribute attribute = xmlDocument.CreateAttribute("Count");
                // The Count attribute is "1" when the named checkbox is checked. Otherwise it is
                // the looked-up string, not "0".
                attribute.InnerText = IsCheckBoxChecked(this.ProductInfo, (string)LookupString(275842)) ? "1" : (string)LookupString(19572);
                xmlContent.Attributes.SetNamedItem(attribute);
                xmlLabel.AppendChild(xmlContent);

                XmlElement labelWidth = xmlDocument.CreateElement("LABEL_WIDTH");
                // Falls back to "100" only when the text form of Width is empty or whitespace. The
                // height below falls back to "80" the same way.
                labelWidth.InnerText = string.IsNullOrWhiteSpace(this.Width.ToString()) ? "100" : this.Width.ToString();
                xmlLabel.AppendChild(labelWidth);
                XmlElement labelHigh = xmlDocument.CreateElement("LABEL_HIGH");
                labelHigh.InnerText = string.IsNullOrWhiteSpace(this.Height.ToString()) ? "80" : this.Height.ToString();
                xmlLabel.AppendChild(labelHigh);


                #region  多图样式设计项
                // Writes the raw Width and Height into billSetting before the file is saved. The
                // writes after the save set them again, using the same defaults as the XML.
                ApplyPageSize();


                XmlElement xmlTitleStyle = xmlDocument.CreateElement("TITLEITEM");

                XmlElement xmlTitleStyleFontSize = xmlDocument.CreateElement("TITLEFONTSIZE");
                // An empty or whitespace TitleSize is saved as "9". ContentFontSize below uses the
                // same fallback.
                xmlTitleStyleFontSize.InnerText = string.IsNullOrWhiteSpace(this.TitleSize) ? "9" : this.TitleSize;
                xmlTitleStyle.AppendChild(xmlTitleStyleFontSize);

                XmlElement xmlTitleStyleIsTitleLine = xmlDocument.CreateElement("ISTITLELINE");
                xmlTitleStyleIsTitleLine.InnerText = this.IsTitleLine ? "1" : "0";
                xmlTitleStyle.AppendChild(xmlTitleStyleIsTitleLine);

                xmlLabel.AppendChild(xmlTitleStyle);


                XmlElement xmlIsContentLine = xmlDocument.CreateElement("ISCONTENTLINE");
                xmlIsContentLine.InnerText = this.IsContentLine ? "1" : "0";
                xmlLabel.AppendChild(xmlIsContentLine);

                XmlElement xmlIsPageOne = xmlDocument.CreateElement("ISPAGEONE");
                xmlIsPageOne.InnerText = this.IsPageOne ? "1" : "0";
                xmlLabel.AppendChild(xmlIsPageOne);

                XmlElement xmlContentFontSize = xmlDocument.CreateElement("CONTENTFONTSIZE");
                xmlContentFontSize.InnerText = string.IsNullOrWhiteSpace(this.ContentFontSize) ? "9" : this.ContentFontSize;
                xmlLabel.AppendChild(xmlContentFontSize);

                XmlElement IsShowMone = xmlDocument.CreateElement("PRODUCTIMGISMONEY");
                // Each flag is read from ProductInfo by its exact checkbox name, and the name must
                // exist (see IsCheckBoxChecked).
                IsShowMone.InnerText = IsCheckBoxChecked(this.ProductInfo, "显示金额") ? "1" : "0";
                xmlLabel.AppendChild(IsShowMone);

                XmlElement IsOpenBatteryRemind = xmlDocument.CreateElement("OPENBATTERYREMIND");
                IsOpenBatteryRemind.InnerText = IsCheckBoxChecked(this.ProductInfo, "开启电量提醒") ? "1" : "0";
                xmlLabel.AppendChild(IsOpenBatteryRemind);


                XmlElement allowLabelEdit = xmlDocument.CreateElement("ALLOWLABELEDIT");
                allowLabelEdit.InnerText = (string)LookupString(61164);
                xmlLabel.AppendChild(allowLabelEdit);

                #endregion

                // The root is attached only after all of its children are built, and it follows
                // the declaration.
                xmlDocument.AppendChild(xmlLabel);

                // The old template is deleted only once the new document is built, so a step that
                // throws before here leaves the previous layout in place.
                if (FileExists(shopDataPath))
                {
                    Reporting.ApiWrappers.DeleteFile(shopDataPath);
                }
                // The writer returned by CreateTextFile goes to CloseWriter before SaveXmlDocument
                // writes the document to the same path.
                TradeManagement.TradeListViewModel.CloseWriter(CreateTextFile(shopDataPath));
                Reporting.ApiWrappers.SaveXmlDocument(xmlDocument, shopDataPath);

                // The margins and page size go to billSetting only after the file has been saved
                // without an exception.
                SetBillMarginLeft(billSetting, Convert.ToSingle(LRMargin).ToString());
                // Convert.ToSingle fails on text that is not a number, and that failure is caught
                // like any other.
                SetBillMarginTop(billSetting, Convert.ToSingle(UDMargin).ToString());
                SetBillPageWidth(billSetting, string.IsNullOrWhiteSpace(this.Width.ToString()) ? "100" : this.Width.ToString());
                SetBillPageHeight(billSetting, string.IsNullOrWhiteSpace(this.Height.ToString()) ? "80" : this.Height.ToString());

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged, and the caller only sees false.
                Dashboard.MainWindowViewModel.LogErrorFormat(cachedResource, "设计模板保存失败", ex);
                return false;
            }

        }

        private void ApplyPageSize()
        {
            // Writes the text form of Height and Width with no default, unlike the fallbacks used
            // in TryExportLayout.
            SetBillPageHeight(billSetting, this.Height.ToString());
            SetBillPageWidth(billSetting, this.Width.ToString());
        }

        private bool IsCheckBoxChecked(ObservableCollection<CheckBoxData> sourse, string name)
        {
            // FirstOrDefault returns null when no entry has this name, and reading IsChecked then
            // throws NullReferenceException.
            return sourse.FirstOrDefault(c => c.Name == name).IsChecked;
        }

        private void SetCheckBoxChecked(ObservableCollection<CheckBoxData> sourse, string name, bool IsChcked)
        {
            // Unlike the getter, a missing name is silently ignored here.
            CheckBoxData checkBox = sourse.FirstOrDefault(c => c.Name == name);
            if (checkBox != null)
            {
                checkBox.IsChecked = IsChcked;
            }
        }


        /// <summary>
        /// 获取TextBox输入需要转换的整数
        /// </summary>
        /// <param name="enterText"></param>
        /// <returns></returns>
        public int ToScaledPixels(string enterText)
        {
            // The parsed number is multiplied by 10 and rounded before scaling by printScale. For
            // example, "12.5" becomes 125 and is then passed to ScaleToInt. This is the reverse
            // direction of the divide-by-10 used when exporting.
            return Units.UnitConverter.ScaleToInt(printScale, Units.UnitConverter.RoundToInt(Reporting.ApiWrappers.ParseSingle(enterText) * 10f));
        }

        /// <summary>
        /// 更量设计器大小
        /// </summary>
        public void AlignFieldItemsRight()
        {

            //设置Header
            foreach (FieldItem item in DesignerHeader.LabelItems)
            {
                //如果控件超出边界，则向回挪到边界
                Rectangle r = item.GetBounds();
                // The three checks run in this order, and the bounds are read again before each so
                // the next test sees the new position. Example with a designer width of 300: an
                // item at Left 250 with width 100 ends at 350, so it moves to Left 200.
                if (r.Right > DesignerHeader.Width)
                {
                    item.Left = DesignerHeader.Width - item.GetBounds().Width;
                }

                r = item.GetBounds();
                // This catches an item wider than the designer. At Left 50 with width 400 the
                // first step moves it to -100, and here it is pinned to 0.
                if (r.Left < 0)
                {
                    item.Left = 0;
                }

                r = item.GetBounds();
                // The 400-wide item from the example is then cut to 300, so it fits exactly from
                // 0.
                if (r.Width > DesignerHeader.Width)
                {
                    item.Width = DesignerHeader.Width;
                }
            }

            // The footer items follow the same three steps, checked against the footer's own
            // width.
            foreach (FieldItem item in DesignerFooter.LabelItems)
            {
                Rectangle r = item.GetBounds();
                if (r.Right > DesignerFooter.Width)
                {
                    item.Left = DesignerFooter.Width - item.GetBounds().Width;
                }

                r = item.GetBounds();
                if (r.Left < 0)
                {
                    item.Left = 0;
                }

                r = item.GetBounds();
                if (r.Width > DesignerFooter.Width)
                {
                    item.Width = DesignerFooter.Width;
                }
            }
        }
        #endregion

        private void CreateElement(FieldItem item, XmlElement xmlElement, XmlDocument xmlDoc)
        {
            XmlElement labelItem = null;
            XmlElement labelItemNode = null;

            // Each item becomes one element whose name comes from LookupString. Inside it, TITLE
            // is followed by WIDTH, HEIGHT, X and Y, all in the same millimeter-over-10 units as
            // the column widths.
            labelItem = xmlDoc.CreateElement((string)LookupString(276420));
            XmlElement title = xmlDoc.CreateElement("TITLE");
            title.InnerText = item.Title;
            labelItem.AppendChild(title);

            labelItemNode = xmlDoc.CreateElement("WIDTH");
            // GetBounds is called again for each value, so all four numbers describe the item's
            // current bounds.
            labelItemNode.InnerText = (Units.UnitConverter.ToMillimeters(printScale, item.GetBounds().Width) / 10f).ToString();
            labelItem.AppendChild(labelItemNode);

            labelItemNode = xmlDoc.CreateElement("HEIGHT");
            labelItemNode.InnerText = (Units.UnitConverter.ToMillimeters(printScale, item.GetBounds().Height) / 10f).ToString();
            labelItem.AppendChild(labelItemNode);

            labelItemNode = xmlDoc.CreateElement("X");
            labelItemNode.InnerText = (Units.UnitConverter.ToMillimeters(printScale, item.GetBounds().Left) / 10f).ToString();
            labelItem.AppendChild(labelItemNode);

            labelItemNode = xmlDoc.CreateElement("Y");
            labelItemNode.InnerText = (Units.UnitConverter.ToMillimeters(printScale, item.GetBounds().Top) / 10f).ToString();
            labelItem.AppendChild(labelItemNode);

            // Only an item whose title equals the looked-up string gets the extra child holding
            // CaptionText.
            if ((string)LookupString(61008) == item.Title)
            {
                labelItemNode = xmlDoc.CreateElement((string)LookupString(276012));
                labelItemNode.InnerText = CaptionText;
                labelItem.AppendChild(labelItemNode);
            }

            // The item element is attached to the HEADER or FOOTER parent only after all of its
            // children are added.
            xmlElement.AppendChild(labelItem);

            return;
        }
    }
}
