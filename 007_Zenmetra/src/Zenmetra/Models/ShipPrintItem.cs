using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;

namespace Zenmetra.Models
{
    /// <summary>
    /// The tables the hot-print designer (Views.ShipTemplate) can place.
    /// </summary>
    public enum ShipTableField
    {
        Logistics,
        ColumnHeader
    }

    /// <summary>
    /// A cell of a hot-print table: a document table cell (the designer inserts it into its current
    /// TableRow at CellNo) that names its column header, binding path and field.
    /// </summary>
    public class ShipTableCell : TableCell
    {
        public int CellNo { get; set; }
        public string CellName { get; set; }
        public string PropertyName { get; set; }
        public string Binding { get; set; }
        public bool IsShow { get; set; }
    }

    /// <summary>
    /// The cells of each hot-print table. The cell lists are not in the repository, so every table
    /// has no cells (like TextBlockFieldFactory without its SALE/PUR lists).
    /// </summary>
    public static class ShipTableCellsFactory
    {
        public static ObservableCollection<ShipTableCell> GetShipTableCells(ShipTableField field)
        {
            return new ObservableCollection<ShipTableCell>();
        }
    }

    /// <summary>
    /// A field of the hot-print designer's tree (Views.ShipTemplate): dragged onto the paper, its
    /// Field picks what is created there.
    /// </summary>
    public class ShipPrintItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Format { get; set; }
        public string Field { get; set; }
    }

    /// <summary>
    /// A root node of the designer's field tree and the fields under it.
    /// </summary>
    public class GroupShipItem
    {
        public string Name { get; set; }
        public List<ShipPrintItem> ShipPrintItems { get; set; }
    }

    /// <summary>
    /// A sample row of the designer's table preview.
    /// </summary>
    public class ShipTestValue
    {
    }
}
