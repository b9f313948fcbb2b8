/*
 * WPF binding converter that reports how deeply an element sits in a TreeView by walking up the
 * visual tree from the element's parent and counting TreeViewItem ancestors until it reaches the
 * TreeView.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Zenmetra.Converters
{
    internal class TreeLevelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            // Starting at -1 makes an element inside a root-level item give 0 (its one
            // TreeViewItem ancestor is counted) and one inside a child item give 1; non-visual
            // input returns -1.
            var depth = -1;
            if (!(value is DependencyObject)) return depth;
            var item = VisualTreeHelper.GetParent(value as DependencyObject);
            while (item != null)
            {
                // With no TreeView above, the walk runs to the root and counts every TreeViewItem
                // on the way.
                if (item is TreeView) break;

                if (item is TreeViewItem) depth++;

                item = VisualTreeHelper.GetParent(item);
            }

            return depth;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
