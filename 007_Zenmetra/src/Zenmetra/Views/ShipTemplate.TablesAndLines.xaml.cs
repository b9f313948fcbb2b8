/*
 * Places elements on the template's Canvas and wires them for editing. It builds a ship DataGrid
 * either from the plain column headers or shaped by a HotTable layout, and it draws guide lines.
 * RegisterElementEvents hooks every placed element into the shared select, drag and delete
 * handlers. Both grid builders bind rows to shipTestValues and hand the grid's own Columns
 * collection to FlowLayoutControl. Deletion acts on the currentElement field, which is read here
 * but not set.
 */
using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Linq;


using System.Windows;

using System.Windows.Controls;

using System.Windows.Controls.Primitives;

using System.Windows.Data;

using System.Windows.Documents;

using System.Windows.Input;

using System.Windows.Media;



using System.Windows.Shapes;


using Zenmetra.Models;

using Zenmetra.DAL;

namespace Zenmetra.Views

{
    /// <summary>

    /// ShipTemplate.xaml 的交互逻辑

    /// </summary>

    public partial class ShipTemplate : Controls.BasicWindow

    {
        /// <summary>
        /// Allows only one grid: if any DataGrid is already on the Canvas, it shows a message and
        /// adds nothing.
        /// </summary>
        private void RebuildShipColumns(Point c)

        {

            foreach(FrameworkElement i in Canvas.Children)

            {

                if(i is DataGrid)

                {

                    MessageBox.Show("表格已存在");

                    return;

                }

            }

            DataGrid a = new DataGrid();

            a.Name = "ShipDataGrid";

            a.SetValue(Canvas.LeftProperty,c.X);

            a.SetValue(Canvas.TopProperty,c.Y);

            a.Padding = new Thickness(2);

            var b = Zenmetra.Models.ShipTableCellsFactory.GetShipTableCells(ShipTableField.ColumnHeader);

            for(int i3 = 0; i3 < b.Count; i3 += 1)

            {

                DataGridTextColumn a3 = new DataGridTextColumn();

                a3.Header = b[i3].CellName;

                // Hidden still reserves the column's width, unlike the Collapsed used in
                // BuildShipGrid.
                a3.Visibility =  b[i3].IsShow ?  Visibility.Visible :  Visibility.Hidden;

                a3.Binding = new Binding(b[i3].Binding);

                a3.SortMemberPath = b[i3].Binding;

                a.Columns.Add(a3);

            }

            // Without this, the DataGrid would also generate columns from shipTestValues'
            // properties alongside the ones defined above.
            a.AutoGenerateColumns = false;

            a.ItemsSource = shipTestValues;

            // FlowLayoutControl gets the same column objects, not copies, so edits made through it
            // show directly in the grid.
            FlowLayoutControl.ItemsSource = a.Columns;

            Canvas.Children.Add(a);

            RegisterElementEvents(a);
        }

        /// <summary>
        /// Unlike RebuildShipColumns, this does not check for an existing DataGrid, so a second
        /// grid can be placed.
        /// </summary>
        private void BuildShipGrid(Point c, Zenmetra.ViewModels.HotTable d)

        {

            DataGrid a = new DataGrid();

            a.Name = "ShipDataGrid";

            ObservableCollection<ShipTableCell> b = Zenmetra.Models.ShipTableCellsFactory.GetShipTableCells(ShipTableField.ColumnHeader);

            for(int i3 = 0; i3 < b.Count; i3 += 1)

            {

                ColumnContext a4 = new ColumnContext();

                // When the layout has no column list, the loop stops on its first pass and the
                // grid ends up with no columns at all.
                if(d.Colums == null)

                {

                    break;

                }

                a4.clumn = new DataGridTextColumn();

                a4.clumn.Header = b[i3].CellName;

                a4.clumn.Visibility =  b[i3].IsShow ?  Visibility.Visible :  Visibility.Hidden;

                a4.clumn.SortMemberPath = b[i3].Binding;

                a4.clumn.Binding = new Binding(b[i3].Binding);

                // Header cells with no matching HotColumn, as decided by ColumnContext's
                // predicates, are collapsed. Matched ones take the saved width and display order.
                if(!d.Colums.Any(a4.FilterHotColumnPrimary))

                {

                    a4.clumn.Visibility = Visibility.Collapsed;

                }

                else

                {

                    Zenmetra.ViewModels.HotColumn b4 = d.Colums.First(a4.FilterHotColumnSecondary);

                    System.Drawing.Rectangle c3 = b4.Position;

                    a4.clumn.Width = c3.Width;

                    a4.clumn.DisplayIndex = b4.DisplayIndex;

                }

                a.Columns.Add(a4.clumn);

            }

            FlowLayoutControl.ItemsSource = a.Columns;

            a.AutoGenerateColumns = false;

            a.SetValue(Canvas.LeftProperty,c.X);

            a.SetValue(Canvas.TopProperty,c.Y);

            a.ItemsSource = shipTestValues;

            // Only the height comes from the saved rectangle. The width is left to the columns.
            System.Drawing.Rectangle c2 = d.Position;

            a.Height = c2.Height;

            // A null font family falls back to 微软雅黑.
            a.FontFamily = new System.Windows.Media.FontFamily(d.FontFamliy ?? "微软雅黑");

            a.FontSize = d.FontSize;

            // Only an exact Italic becomes italic. System.Drawing.FontStyle is a flags value, so
            // Bold|Italic fails this equality test and renders Normal.
            a.FontStyle = d.FontStyle == System.Drawing.FontStyle.Italic ? FontStyles.Italic : FontStyles.Normal;

            a.FontWeight = d.FontWeights;

            Canvas.Children.Add(a);

            RegisterElementEvents(a);
        }

        /// <summary>
        /// Draws a horizontal line g units long at point c, with thickness e. A null d leaves the
        /// line solid; otherwise d is its dash pattern.
        /// </summary>
        private void DrawGuideLine(Point c, DoubleCollection d, double e = 1.0, int g = 100)

        {

            Line i = new Line();

            i.X1 = 0.0d;

            i.Y1 = 0.0;

            i.X2 = g;

            i.Y2 = 0.0;

            if(d != null)

            {

                i.StrokeDashArray = d;

            }

            i.Stroke = new SolidColorBrush(Colors.Black);

            i.StrokeThickness = e;

            i.SetValue(Canvas.LeftProperty,c.X);

            i.SetValue(Canvas.TopProperty,c.Y);

            Canvas.Children.Add(i);

            RegisterElementEvents(i);
        }

        /// <summary>
        /// Registered on KeyUp, so it fires when Delete is released. The Canvas itself is excluded
        /// so the drawing surface is never removed.
        /// </summary>
        private void OnDeleteKeyDown(object c, KeyEventArgs d)

        {
            if (d.Key == Key.Delete && currentElement != null && !(currentElement is Canvas) && MessageBox.Show("确定要删除吗?","删除?",MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.Yes)

            {
                Canvas.Children.Remove(currentElement);
            }
        }

        private void OnDeleteClick(object c, System.Windows.RoutedEventArgs d)

        {
            if (currentElement != null && !(currentElement is Canvas) && MessageBox.Show("确定要删除吗?", "删除?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)

            {
                Canvas.Children.Remove(currentElement);
            }
        }
        /// <summary>
        /// Returns c itself if it is a Border, otherwise the nearest Border ancestor. Returns null
        /// if the walk reaches a parent that is not a UIElement.
        /// </summary>
        Border FindParentBorder(UIElement c)

        {

            Border b = null;

            while((c != null))

            {

                b = c as Border;

                if((b != null))

                {

                    break;

                }

                c = VisualTreeHelper.GetParent(c) as UIElement;

            }

            return b;
        }

        /// <summary>
        /// Recursively copies only the headers of the source subtree under the target. The foreach
        /// cast expects every item to be a TreeViewItem.
        /// </summary>
        public void addChild(TreeViewItem _sourceItem, TreeViewItem _targetItem)

        {

            TreeViewItem copy = new TreeViewItem();

            copy.Header = _sourceItem.Header;

            _targetItem.Items.Add(copy);

            foreach(TreeViewItem child in _sourceItem.Items)

            {

                addChild(child, copy);

            }
        }

        private void RegisterElementEvents(FrameworkElement c)

        {

            // Popups get no handlers at all.
            bool a = !(c is Popup);

            if(a)

            {

                c.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectElement), false);

                // Move and up listen even to events already marked handled, so a drag keeps
                // working over controls like DataGrid that handle mouse input themselves.
                c.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(DragElement), true);

                c.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(ReleaseDrag), true);

                c.KeyUp += new KeyEventHandler(OnDeleteKeyDown);

            }

        }
    }

}
