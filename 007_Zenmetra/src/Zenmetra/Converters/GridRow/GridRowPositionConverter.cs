/*
 * Builds a position label such as "5[12]" for a grid row from a multi-binding. The first bound
 * value is the grid control and the second is a boxed int row handle.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Globalization;

namespace Zenmetra.Converters.GridRow
{
    class GridRowPositionConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            GridControl grid = values[0] as GridControl;
            int rowHandleSource = (int)values[1];
            object result;

            if (grid.IsValidRowHandle(rowHandleSource))
            {
                // The handle is mapped to its list index and back, and the result is shown
                // 1-based. A returned handle of 4 with 12 visible source rows gives "5[12]".
                var viceIndex = grid.GetRowHandleByListIndex(grid.GetListIndexByRowHandle(rowHandleSource));
                int grantTotal = grid.DataController.VisibleListSourceRowCount;
                result = String.Format("{0}[{1}]", viceIndex + 1, grantTotal);
            }
            else
            {
                // Handles the grid reports as invalid get a fixed text instead of a position.
                result = "NodataResult";
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
