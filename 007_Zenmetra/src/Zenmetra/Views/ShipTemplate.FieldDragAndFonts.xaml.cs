/*
 * Handles the editing interactions of the ship template window. A pointer drag on a Border item,
 * measured against DragStartPoint relative to tvParameters, starts a WPF drag that carries the
 * Border's Tag, and the drag-over and drag-leave handlers pick the offered effect from the stored
 * source Border and the Border that FindParentBorder returns for the pointer's target. The font
 * handlers apply the family, size and colour chosen in three combo boxes to currentElement, and
 * ticking or unticking a checkbox adds or removes its ShipTableCell in CurrentRow.Cells in CellNo
 * order.
 */
#pragma warning disable 1591

namespace Zenmetra.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Zenmetra.Controls;
    using Zenmetra.Models;

    public partial class ShipTemplate : BasicWindow
    {
        /// <summary>
        /// 鼠标移动开始拖拽
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">鼠标移动事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleMouseMoveDrag(object sender, MouseEventArgs e)
        {
            try
            {
                // Moves made without the left button held never start a drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var point = e.GetPosition(this.tvParameters);

                    // A drag starts only once the pointer is more than 10 units from
                    // DragStartPoint on either axis; from (100, 50) to (105, 62) the Y distance of
                    // 12 passes, while (108, 58) is below the limit on both axes and does nothing.
                    if (Math.Abs(point.X - this.DragStartPoint.X) > 10 || Math.Abs(point.Y - this.DragStartPoint.Y) > 10)
                    {
                        // The Border is kept in a field so that DragOver and DragLeave, which run
                        // while DoDragDrop is still in progress, can see the source of the drag.
                        this.dragSourceBorder = (Border)sender;
                        if (this.dragSourceBorder != null)
                        {
                            // 开始拖放操作 
                            DragDrop.DoDragDrop(this.dragSourceBorder, this.dragSourceBorder.Tag, DragDropEffects.Move);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure here, including a sender that is not a Border and so fails the cast,
                // is caught and logged rather than propagated.
                logger.ErrorFormat("MouseMove异常", exception);
            }
        }

        /// <summary>
        /// 可拖动对象位置改变
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">鼠标拖放事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point currentPoint = e.GetPosition(tvParameters);
                // This uses the same 10-unit test as the mouse-move handler, so positions close to
                // the start point leave Effects as WPF supplied them.
                if ((Math.Abs(currentPoint.X - this.DragStartPoint.X) > 10) || (Math.Abs(currentPoint.Y - this.DragStartPoint.Y) > 10))
                {
                    var targetControl = this.FindParentBorder(e.OriginalSource as UIElement);
                    // IsDropAllowed returns false for every pair, so any position past the
                    // threshold is given None here.
                    e.Effects = this.IsDropAllowed(this.dragSourceBorder, targetControl) ? DragDropEffects.Move : DragDropEffects.None;
                }

                // The event is marked handled whether or not the threshold was passed.
                e.Handled = true;
            }
            catch (Exception exception)
            {
                // On failure the drop is refused rather than keeping whatever effect was already
                // set.
                e.Effects = DragDropEffects.None;
                logger.ErrorFormat("DragOver异常", exception);
            }
        }

        /// <summary>
        /// 放下拖拽对象
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">鼠标拖放事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDragLeave(object sender, DragEventArgs e)
        {
            try
            {
                // The effect starts as None and becomes Move only when both a target Border and a
                // stored source Border exist. Any exception is swallowed with the event already
                // handled.
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                var targetContainer = this.FindParentBorder(e.OriginalSource as UIElement);
                if (targetContainer != null && this.dragSourceBorder != null)
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch (Exception)
            {
                // no-op
            }
        }

        /// <summary>
        /// 移动行的状态
        /// </summary>
        /// <param name="source">拖动的控件</param>
        /// <param name="target">目标控件</param>
        /// <returns>是否需要重新排序</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsDropAllowed(Border source, Border target)
        {
            // Returns false for every source and target, nulls included, so no position is
            // reported as a valid move target.
            return false;
        }

        /// <summary>
        /// 选择字体显示
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">选择事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFontComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var fontFamly = sender as ComboBox;
            if (fontFamly != null)
            {
                // SelectedFontValue becomes null when nothing is selected or the item is not a
                // string.
                this.SelectedFontValue = fontFamly.SelectedItem as string;
            }
        }

        /// <summary>
        /// 更改字体
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">选择事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFontFamilyChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.currentElement != null)
            {
                // Only a StackPanel, a Label or a DataGrid is handled; any other element type
                // keeps its font.
                if (this.currentElement is StackPanel)
                {
                    StackPanel panel = this.currentElement as StackPanel;
                    // Only direct TextBlock children of the StackPanel change; other children and
                    // nested text are left as they are.
                    foreach (var item in panel.Children)
                    {
                        if (item is TextBlock)
                        {
                            var texBlock = item as TextBlock;
                            if (this.ComboBoxFontFamliy.SelectedItem != null)
                            {
                                // The item's ToString() is used as the family name, and a new
                                // FontFamily is built for each TextBlock.
                                texBlock.FontFamily = new FontFamily(this.ComboBoxFontFamliy.SelectedItem.ToString());
                            }
                        }
                    }
                }
                else if (this.currentElement is Label)
                {
                    var label = this.currentElement as Label;
                    if (this.ComboBoxFontFamliy.SelectedItem != null)
                    {
                        label.FontFamily = new FontFamily(this.ComboBoxFontFamliy.SelectedItem.ToString());
                    }
                }
                else if (this.currentElement is DataGrid)
                {
                    var dataGrid = this.currentElement as DataGrid;
                    if (this.ComboBoxFontFamliy.SelectedItem != null)
                    {
                        dataGrid.FontFamily = new FontFamily(this.ComboBoxFontFamliy.SelectedItem.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 选择字号显示
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">选择事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFontSizeChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both a current element and a selected size are required, and the same three element
            // kinds as in the family handler are handled.
            if (this.currentElement != null && this.ComboBoxFontSize.SelectedItem != null)
            {
                if (this.currentElement is StackPanel)
                {
                    StackPanel panel = this.currentElement as StackPanel;
                    foreach (var item in panel.Children)
                    {
                        if (item is TextBlock)
                        {
                            var texBlock = item as TextBlock;
                            texBlock.FontSize = Convert.ToDouble(this.ComboBoxFontSize.SelectedItem);
                        }
                    }
                }
                else if (this.currentElement is Label)
                {
                    var label = this.currentElement as Label;
                    label.FontSize = Convert.ToDouble(this.ComboBoxFontSize.SelectedItem);
                }
                else if (this.currentElement is DataGrid)
                {
                    var dataGrid = this.currentElement as DataGrid;
                    dataGrid.FontSize = Convert.ToDouble(this.ComboBoxFontSize.SelectedItem);
                }
            }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">选择事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFontColorChanged(object sender, SelectionChangedEventArgs e)
        {
            if(this.currentElement != null)
            {
            // The colour list holds PropertyInfo items. GetValue(null, null) reads the static
            // property's value, which is then unboxed as a Color.
            var color = this.ComboBoxFontColor.SelectedItem as System.Reflection.PropertyInfo;

            if (this.ComboBoxFontColor.SelectedItem != null)
            {
                if (this.currentElement is StackPanel)
                {
                    StackPanel panel = this.currentElement as StackPanel;
                    foreach(var item in panel.Children)
                    {
                        if (item is TextBlock)
                        {
                            var text = item as TextBlock;
                            // A new SolidColorBrush is built for each TextBlock, so the children
                            // do not share one brush.
                            text.Foreground = new SolidColorBrush((Color)color.GetValue(null, null));
                        }
                    }
                }
                else if (this.currentElement is Label)
                {
                    var lable = this.currentElement as Label;
                    lable.Foreground = new SolidColorBrush((Color)color.GetValue(null, null));
                }
                else if (this.currentElement is DataGrid)
                {
                    var dataGrid = this.currentElement as DataGrid;
                    dataGrid.Foreground = new SolidColorBrush((Color)color.GetValue(null, null));
                }
            }
            }
        }

        /// <summary>
        /// 选择单元格
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">单击事件参数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnCheckBoxChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var checkBox = sender as CheckBox;
                // Only checkboxes whose Tag holds a ShipTableCell take part; all others are
                // ignored.
                if (checkBox != null && checkBox.Tag is ShipTableCell)
                {
                    var shipTableCell = checkBox.Tag as ShipTableCell;
                    if (checkBox.IsChecked == true)
                    {
                        // Inserting before the first cell with a higher CellNo puts it back in
                        // its place in the row, whichever other cells are unticked.
                        var index = 0;
                        // The scan stops at the first cell whose CellNo is not lower. With CellNos
                        // 1, 2 and 5, ticking cell 3 stops at index 2 and gives 1, 2, 3, 5; if no
                        // cell is higher, index reaches Count and the cell is appended.
                        while (index < this.CurrentRow.Cells.Count && ((ShipTableCell)this.CurrentRow.Cells[index]).CellNo < shipTableCell.CellNo)
                        {
                            index++;
                        }

                        this.CurrentRow.Cells.Insert(index, shipTableCell);
                    }
                    else
                    {
                        // Unticking removes the same ShipTableCell instance from the row.
                        this.CurrentRow.Cells.Remove(shipTableCell);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from the row update are logged and not rethrown.
                logger.ErrorFormat("选择单元格异常", exception);
            }
        }
    }
}
