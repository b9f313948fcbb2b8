/*
 * Builds the designer's visual elements and places them on the window's Canvas: QR code and
 * barcode borders, hot-field labels, customer field labels picked through a dialog, and a
 * horizontal strip of logistics table cells. Every creator follows the same order. It positions
 * the element with the Canvas.Left and Canvas.Top attached properties, adds it to Canvas.Children,
 * and only then calls RegisterElementEvents. AddHotFieldLabels turns stored HotFieldItem
 * rectangles into labels and hands one specific property name to CreateHotFieldLabel. Most
 * elements keep their bound property name in Tag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using ZXing;
using BarcodeLib;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Utility;


namespace Zenmetra.Views
{
    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {
        private void CreateQRCode(Point c, System.Drawing.Size d)
        {
            // The border gets its pixel size from d, and Height and Width are then set from the
            // same d so the laid-out size matches it.
            QrCodeBorder b = new QrCodeBorder(Resources2.ResourceLookup.GetString2(25646), d);
            b.SetValue(Canvas.LeftProperty, c.X);
            b.SetValue(Canvas.TopProperty, c.Y);

            b.Height = d.Height;
            b.Width = d.Width;

            this.Canvas.Children.Add(b);
            RegisterElementEvents(b);
        }


        private void CreateBarCode(Point c, System.Drawing.Size d, string content)
        {
            // The barcode is always CODE128, and the text to encode goes into Tag rather than into
            // the constructor.
            BarCodeBorder b = new BarCodeBorder(Resources2.ResourceLookup.GetString2(19860), true, BarcodeLib.BarCodeType.CODE128);
            b.Tag = content;
            b.SetValue(Canvas.LeftProperty, c.X);
            b.SetValue(Canvas.TopProperty, c.Y);

            b.Width =d.Width;
            b.Height = d.Height;
            this.Canvas.Children.Add(b);
            RegisterElementEvents(b);

        }

        private void CreateHotFieldLabel(Point c,HotFieldItem d)
        {
            // The holder keeps the label and a back reference to this window. Its handler toggles
            // the popup on double-click, while a left-button press goes to the window's handler
            // that hides it.
            FieldLabelHolder holder = new FieldLabelHolder();
            holder.Owner = this;
            holder.label = new Label();

            Label l = holder.label;
            l.Name = Resources2.ResourceLookup.GetString2(309620);
            l.Tag = Resources2.ResourceLookup.GetString2(19822);
            l.Content = Resources2.ResourceLookup.GetString2(309650);
            l.Width = 30;
            l.Padding = new Thickness(2);
            l.ToolTip = Resources2.ResourceLookup.GetString2(309666);
            l.BorderThickness = new Thickness(0.4);
            l.BorderBrush = System.Windows.Media.Brushes.Black;

            // With a null d the label keeps the placeholder defaults set above (width 30, padding
            // 2). Otherwise the item's font, value, padding 5 and the size from Position replace
            // them.
            if (d != null)
            {
                l.FontFamily = new FontFamily(d.FontFamliy);
                l.FontSize = d.FontSize;
                l.FontStyle = (d.FontStyle == System.Drawing.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal);
                l.FontWeight = d.FontWeights;
                l.Content = d.Value;
                l.Padding = new Thickness(5);
                // Only an Align value of exactly "左" gives Left and anything else gives Center. A
                // null Align throws NullReferenceException here.
                l.HorizontalAlignment = d.Align.Equals("左") ? HorizontalAlignment.Left : HorizontalAlignment.Center;
                l.Width = d.Position.Width;
                l.Height = d.Position.Height;
                l.Background = new SolidColorBrush(Colors.White);
            }

            l.MouseLeftButtonDown += HideCustomerPopupOnClick;
            l.MouseDoubleClick += holder.OnCustomerPopupToggle;
            // The position comes from c, not from d.Position. AddHotFieldLabels passes a point
            // built from that same rectangle, so the two agree on that path.
            l.SetValue(Canvas.LeftProperty, c.X);
            l.SetValue(Canvas.TopProperty, c.Y);

            Canvas.Children.Add(l);
            RegisterElementEvents(l);

        }

        private void AddHotFieldLabels(IEnumerable<HotFieldItem> list)
        { 
            foreach (HotFieldItem item in list)
            {
                // Position is an integer System.Drawing.Rectangle. Its X and Y become WPF doubles
                // for both the Point and the Canvas coordinates.
                System.Drawing.Rectangle rect = item.Position;

                Point point = new Point(rect.X, rect.Y);

                // Only the item whose PropertyName equals the looked-up name gets the
                // popup-capable label. Every other item gets a static label reading Text, a colon,
                // then Value, so Text "Weight" with Value "2kg" shows "Weight:2kg".
                if (item.PropertyName.Equals(Resources2.ResourceLookup.GetString2(19822)))
                {
                    this.CreateHotFieldLabel(point,item);
                }
                else
                {
                    Label l = new Label();
                    string content = item.Text + ":" + item.Value;

                    l.Content = content;

                    l.BorderThickness = new Thickness(0.4);
                    l.BorderBrush = System.Windows.Media.Brushes.Black;
                    l.FontFamily = new FontFamily(item.FontFamliy);
                    l.FontSize = item.FontSize;
                    l.FontStyle = (item.FontStyle == System.Drawing.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal);
                    l.FontWeight = item.FontWeights;
                    l.Padding = new Thickness(5);
                    l.HorizontalContentAlignment = item.Align.Equals("左") ? HorizontalAlignment.Left : HorizontalAlignment.Center;
                    l.Background = new SolidColorBrush(Colors.White);
                    l.Tag = item.PropertyName;
                    l.Width = item.Position.Width;
                    l.Height = item.Position.Height;
                    l.SetValue(Canvas.LeftProperty, (Double)rect.X);
                    l.SetValue(Canvas.TopProperty, (Double)rect.Y);

                    Canvas.Children.Add(l);
                    RegisterElementEvents(l);
                }
            }
        }

        public void CreateCustomerElement(Point currentPosition)
        {

            var Select = new SelectShipFieldTemplate(SysDlyTemplateList);

            var result = Select.ShowDialog();

            // Nothing is created when the list is null or the dialog returns false or null. The
            // loop reads SysDlyTemplateList after the dialog has closed, so it uses whatever the
            // list holds at that point.
            var can = SysDlyTemplateList == null;
            if (!can && result == true)
            {

                int i = 0;

                foreach (var item in SysDlyTemplateList)
                {

                    var element = new Label();

                    element.Content = item.DisplayName + ":" + item.DisplayValue;
                    element.BorderThickness=new Thickness(0.4);
                    element.BorderBrush = System.Windows.Media.Brushes.Black;
                    element.Padding = new Thickness(5);
                    element.HorizontalAlignment = HorizontalAlignment.Left;
                    element.Background = new SolidColorBrush(Colors.White);
                    element.Tag = item.PropertyName;
                    // Each label is shifted 10 pixels right of the one before it on the same row,
                    // so the third item (i = 2) sits at X + 20.
                    element.SetValue(Canvas.LeftProperty, currentPosition.X + i * 10);
                    element.SetValue(Canvas.TopProperty, currentPosition.Y);

                    i++;

                    Canvas.Children.Add(element);
                    RegisterElementEvents(element);

                }
            }
            else
            {
                return;
            }

        }

        //创建快捷物流表单
        public void CreateOrdersTable(Point currentPosition)
        {
            // The cells are laid out left to right as TextBlocks inside one StackPanel.
            StackPanel table = new StackPanel();
            table.Name = Resources2.ResourceLookup.GetString2(309698);
            table.Orientation = Orientation.Horizontal;

            ObservableCollection<ShipTableCell> cells = ShipTableCellsFactory.GetShipTableCells(ShipTableField.Logistics);

            for (int i = 0; i < cells.Count; i++)
            {
                TextBlock line = new TextBlock();
                ShipTableCell c = cells[i];
                // The text comes from cellTexts at the same index as the cell, so cellTexts needs
                // at least cells.Count entries or this indexing throws.
                line.Text = cellTexts[i];
                line.Padding = new Thickness(5);
                line.TextAlignment = TextAlignment.Left;
                line.Tag = c.PropertyName;

                table.Children.Add(line);
            }

            table.SetValue(Canvas.LeftProperty, currentPosition.X);
            table.SetValue(Canvas.TopProperty, currentPosition.Y);

            Canvas.Children.Add(table);

            // Only the StackPanel is registered; its child TextBlocks are not registered one by
            // one.
            RegisterElementEvents(table);

        }

    }
}
