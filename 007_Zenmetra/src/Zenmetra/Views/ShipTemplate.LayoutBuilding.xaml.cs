/*
 * Walks the children of the design canvas and turns each recognised control into an entry of a new
 * HotPrintSetting, then hands that setting to a store to apply and save it. Data grids and stack
 * panels become tables, with columns or rows. Lines become line items, labels become field items,
 * and the three border controls become barcode, QR code and image entries. Each position is built
 * from Canvas.Left/Top plus the rendered ActualWidth/ActualHeight, cut to int, so the canvas must
 * already be laid out. Success or failure is shown in a message box, and an exception raised
 * during the walk or the save is also logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Drawing;
using Zenmetra.BLL;
using Newtonsoft.Json;
using System.Windows.Documents;
using BarcodeLib;
using Zenmetra.Common.Models;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Media;
using Zenmetra.Controls;
using System.Windows.Shapes;
using System.Linq.Expressions;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class ShipTemplate : BasicWindow
    {
        /// <summary>
        /// Event handler that rebuilds hotPrintSetting from nothing on each call, replacing the
        /// object the field held before. A control removed from the canvas therefore drops out of
        /// the next saved layout.
        /// </summary>
        private void BuildPrintLayout(object sender, RoutedEventArgs e)
        {
            // This is assigned before the try, so if the walk fails the field keeps a partly
            // filled setting rather than the previous one.
            hotPrintSetting = new HotPrintSetting();
            hotPrintSetting.PaperHeight = (float)SpinEditToHeight.Value;
            hotPrintSetting.PaperWidth = (float)SpinEditToWidth.Value;
            hotPrintSetting.PrinterName = SelectedFontValue;
            // All six lists start empty so that each branch can Add without a null check. A kind
            // of control that is absent from the canvas is saved as an empty list.
            hotPrintSetting.TableItems = new List<HotTable>();
            hotPrintSetting.LineItems = new List<HotLine>();
            hotPrintSetting.FieldItems = new List<HotFieldItem>();
            hotPrintSetting.BarCodes = new List<HotBarCode>();
            hotPrintSetting.QrCodes = new List<HotQrCode>();
            hotPrintSetting.Images = new List<HotImage>();
            try
            {
                // Controls are visited in Children order, and each list keeps that order. A child
                // whose type matches none of the tests below is skipped without notice.
                foreach (var child in this.Canvas.Children)
                {
                    if (child is DataGrid)
                    {
                        DataGrid grid = child as DataGrid;
                        // The attached double values are cast to int, which drops the fraction
                        // (12.7 becomes 12). ofPt is then reused as the running x of each column.
                        int otPt = (int)Convert.ToDouble(grid.GetValue(Canvas.TopProperty)), ofPt = (int)Convert.ToDouble(grid.GetValue(Canvas.LeftProperty));
                        HotTable table = new HotTable();
                        table.Position = new System.Drawing.Rectangle(new System.Drawing.Point(ofPt, otPt), new System.Drawing.Size((int)grid.ActualWidth, (int)grid.ActualHeight));
                        table.FieldType = (string)GetResourceString(276148);
                        // The grid is typed Header only when its Name equals this literal
                        // exactly. Any other name gives Orders.
                        table.TableType = string.Equals(grid.Name, "配货明细") ? TableType.Header : TableType.Orders;
                        table.Colums = new ObservableCollection<HotColumn>();
                        table.FontFamliy = grid.FontFamily.ToString();
                        table.FontStyle = grid.FontStyle == FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
                        table.FontWeights = grid.FontWeight;
                        table.FontSize = (int)grid.FontSize;
                        // Only visible columns are kept, sorted by DisplayIndex, so the printed
                        // order follows the on-screen order after the user drags columns.
                        var cols = grid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
                        for (int j = 0; j < cols.Count; j++)
                        {
                            // Each visible column must be a DataGridTextColumn. Any other kind
                            // gives null here, the next line throws, and the catch shows the
                            // failure message.
                            var fcol = cols[j] as DataGridTextColumn;
                            if (fcol.Visibility != Visibility.Visible) continue;
                            HotColumn col = new HotColumn();
                            col.Align = (string)GetResourceString(17208);
                            col.FontFamliy = grid.FontFamily.ToString();
                            col.FontSize = (int)grid.FontSize;
                            col.FontStyle = grid.FontStyle == FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
                            col.FontWeights = grid.FontWeight;
                            col.Text = fcol.Header.ToString();
                            col.PropertyName = fcol.SortMemberPath;
                            col.DisplayIndex = fcol.DisplayIndex;
                            Thickness tmargin = grid.Padding;
                            // Column j starts at the grid's left edge plus the widths of columns 0
                            // to j-1. For example, with Left 10 and widths 50 and 80, the columns
                            // start at x 10, 60 and 140. Each width is cut to int on its own, so a
                            // little is lost at each step.
                            if (j > 0)
                            {
                                var pcol = cols[j - 1] as DataGridTextColumn;
                                ofPt += (int)pcol.ActualWidth;
                            }
                            // Every column cell uses the grid's top plus its top padding, and
                            // spans the full grid height.
                            col.Position = new System.Drawing.Rectangle(ofPt, otPt + (int)tmargin.Top, (int)fcol.ActualWidth, (int)grid.ActualHeight);
                            table.Colums.Add(col);
                        }
                        hotPrintSetting.TableItems.Add(table);
                    }
                    else if (child is StackPanel)
                    {
                        var panel = child as StackPanel;
                        int otPt = (int)Convert.ToDouble(panel.GetValue(Canvas.TopProperty)), ofPt = (int)Convert.ToDouble(panel.GetValue(Canvas.LeftProperty));
                        HotTable table = new HotTable();
                        table.FieldType = (string)GetResourceString(276148);
                        // Uses the same name test as the grid branch.
                        table.TableType = string.Equals(panel.Name, "配货明细") ? TableType.Header : TableType.Orders;
                        table.Rows = new ObservableCollection<HotRow>();
                        for (int i = 0; i < panel.Children.Count; i++)
                        {
                            // Each child of the panel must be a TextBlock with a non-null Tag.
                            // Otherwise a null access ends in the catch.
                            var textBlock = panel.Children[i] as TextBlock;
                            HotRow hRow = new HotRow();
                            // The enum name is lowercased, giving for example "left" or "center".
                            hRow.Align = textBlock.TextAlignment.ToString().ToLower();
                            hRow.FontFamliy = textBlock.FontFamily.ToString();
                            hRow.FontStyle = textBlock.FontStyle == FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
                            hRow.FontWeights = textBlock.FontWeight;
                            hRow.FontSize = (int)textBlock.FontSize;
                            hRow.Text = textBlock.Text;
                            hRow.PropertyName = textBlock.Tag.ToString();
                            Thickness tmargin = textBlock.Padding;
                            // The running offset moves along x only, which fits text blocks set
                            // side by side. Example: Left 0 with widths 40 and 60 gives starts at
                            // 0 and 40.
                            if (i > 0)
                            {
                                var prev = panel.Children[i - 1] as TextBlock;
                                ofPt += (int)prev.ActualWidth;
                            }
                            hRow.Position = new System.Drawing.Rectangle(ofPt, otPt + (int)tmargin.Top, (int)textBlock.ActualWidth, (int)textBlock.ActualHeight);
                            table.Rows.Add(hRow);
                        }
                        hotPrintSetting.TableItems.Add(table);
                    }
                    else if (child is Line)
                    {
                        Line line = child as Line;
                        // The start point comes from the attached Left/Top, not from line.X1/Y1.
                        // Y2 adds line.Y2 to Top, while X2 is stored as line.X2 unchanged.
                        // Example: Left 20, Top 30, X2 100, Y2 0 gives (20,30) to (100,30).
                        hotPrintSetting.LineItems.Add(new HotLine { X1 = (float)Canvas.GetLeft(line), Y1 = (float)Canvas.GetTop(line), X2 = (float)line.X2, Y2 = (float)(Canvas.GetTop(line) + line.Y2), DashArray = line.StrokeDashArray, StrokeThickness = line.StrokeThickness });
                    }
                    else if (child is Label)
                    {
                        var label = child as Label;
                        HotFieldItem item = new HotFieldItem();
                        item.Align = label.HorizontalContentAlignment.ToString().ToLower();
                        item.FontFamliy = label.FontFamily.ToString();
                        item.FontStyle = label.FontStyle == FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
                        item.FontWeights = label.FontWeight;
                        item.FontSize = (int)label.FontSize;
                        item.PropertyName = label.Tag.ToString();
                        // A label whose Tag matches resource 19822 stores its whole content as
                        // Value. Any other label must hold a full-width colon '：' between text and
                        // value. For example, "A：B" gives Text "A" and Value "B".
                        if (string.Equals(item.PropertyName, GetResourceString(19822)))
                        {
                            item.Value = label.Content.ToString();
                        }
                        else
                        {
                            // Content without that colon gives a one-element array, so temp[1]
                            // throws and the catch runs. Parts after a second colon are dropped.
                            var temp = label.Content.ToString().Split('：');
                            item.Text = temp[0];
                            item.Value = temp[1];
                        }
                        int ofPt = (int)Convert.ToDouble(label.GetValue(Canvas.LeftProperty)), otPt = (int)Convert.ToDouble(label.GetValue(Canvas.TopProperty));
                        item.Position = new System.Drawing.Rectangle(ofPt, otPt, (int)label.ActualWidth, (int)label.ActualHeight);
                        hotPrintSetting.FieldItems.Add(item);
                    }
                    else if (child is BarCodeBorder)
                    {
                        var img = child as BarCodeBorder;
                        HotBarCode barCode = new HotBarCode();
                        barCode.PropertyName = img.Tag.ToString();
                        int ofPt = (int)Convert.ToDouble(img.GetValue(Canvas.LeftProperty)), otPt = (int)Convert.ToDouble(img.GetValue(Canvas.TopProperty));
                        barCode.Position = new System.Drawing.Rectangle(ofPt, otPt, (int)img.ActualWidth, (int)img.ActualHeight);
                        // The barcode type is fixed to CODE128 for every barcode. Only the Tag and
                        // the position come from the control.
                        barCode.BarCodeType = BarcodeLib.BarCodeType.CODE128;
                        hotPrintSetting.BarCodes.Add(barCode);
                    }
                    else if (child is QrCodeBorder)
                    {
                        var img = child as QrCodeBorder;
                        // A QR code carries only its position, and no property name is read from
                        // the control.
                        HotQrCode qrCode = new HotQrCode();
                        int ofPt = (int)Convert.ToDouble(img.GetValue(Canvas.LeftProperty)), otPt = (int)Convert.ToDouble(img.GetValue(Canvas.TopProperty));
                        qrCode.Position = new System.Drawing.Rectangle(ofPt, otPt, (int)img.ActualWidth, (int)img.ActualHeight);
                        hotPrintSetting.QrCodes.Add(qrCode);
                    }
                    else if (child is ImageBorder)
                    {
                        var img = child as ImageBorder;
                        HotImage hotImage = new HotImage();
                        int ofPt = (int)Convert.ToDouble(img.GetValue(Canvas.LeftProperty)), otPt = (int)Convert.ToDouble(img.GetValue(Canvas.TopProperty));
                        hotImage.Position = new System.Drawing.Rectangle(ofPt, otPt, (int)img.ActualWidth, (int)img.ActualHeight);
                        hotImage.Path = img.Path;
                        hotPrintSetting.Images.Add(hotImage);
                    }
                }
                // ApplyAndSave reports success as a bool, and only true shows the success message.
                // An exception from the store goes to the catch below.
                if (global::App.Printing.HotPrintSettingStore.ApplyAndSave(hotPrintSetting)) { MessageBox.Show("保存打印设置成功！"); }
                else { MessageBox.Show("保存打印设置失败！"); }
            }
            catch (Exception ex)
            {
                // The user sees the same message as for a false return, and the exception is
                // written to the log with its details.
                MessageBox.Show("保存打印设置失败！");
                logger.Error("保存打印设置失败", ex);
            }

        }
    }
}
