// Stand-in for DevExpress's WPF grid (DevExpress.Xpf.Grid): a plain selector over its items, with
// row handles as item positions, columns, views, sort info and format conditions, without the grid's rendering.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode { None }
    public enum MultiSelectMode { None, Row, MultipleRow, Cell }
    public enum ShowFilterPanelMode { Never }
    public enum GroupRowDisplayMode { Default, CompleteCheckInfo }
    public enum GridMenuType { RowCell }

    public abstract class ColumnBase : FrameworkContentElement
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
        public bool Visible { get; set; } = true;
        public DefaultBoolean AllowEditing { get; set; } = DefaultBoolean.Default;
        public bool ReadOnly { get; set; }
        public int VisibleIndex { get; set; }
        public GridLength Width { get; set; }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        // Without a layout pass, the width set in pixels, or the minimum width for a star width.
        public double ActualWidth { get { return Width.IsAbsolute ? Width.Value : MinWidth; } }
        public string DisplayFormat { get; set; }
        public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }
        public DataTemplate HeaderCustomizationAreaTemplate { get; set; }
        public BaseEditSettings EditSettings { get; set; }
    }

    public class GridColumn : ColumnBase
    {
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn this[string fieldName] { get { return this.FirstOrDefault(c => c.FieldName == fieldName); } }
    }

    public class GridSortInfo
    {
        public GridSortInfo() { }
        public GridSortInfo(string fieldName, ListSortDirection sortOrder) { FieldName = fieldName; SortOrder = sortOrder; }
        public string FieldName { get; set; }
        public ListSortDirection SortOrder { get; set; }
    }

    public class GridSortInfoCollection : ObservableCollection<GridSortInfo>
    {
    }

    [ContentProperty("DataControl")]
    public class DataControlDetailDescriptor
    {
        public BindingBase ItemsSourceBinding { get; set; }
        public DataControlBase DataControl { get; set; }
    }

    [ContentProperty("Columns")]
    public abstract class DataControlBase : MultiSelector
    {
        DataViewBase view;

        protected DataControlBase()
        {
            CanSelectMultipleItems = true;
            DataController = new DXGridDataController(this);
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridSortInfoCollection SortInfo { get; } = new GridSortInfoCollection();
        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public DataControlDetailDescriptor DetailDescriptor { get; set; }
        public DXGridDataController DataController { get; private set; }
        public string FilterString { get; set; }
        public CriteriaOperatorInfo ActiveFilterInfo { get { return string.IsNullOrEmpty(FilterString) ? null : new CriteriaOperatorInfo(FilterString); } }

        public DataViewBase View
        {
            get { return view; }
            set { view = value; if (value != null) value.DataControl = this; }
        }

        public int VisibleRowCount { get { return Items.Count; } }
        public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < Items.Count; }
        public object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? Items[rowHandle] : null; }
        public int GetRowHandleByListIndex(int listIndex) { return listIndex; }
        public int GetListIndexByRowHandle(int rowHandle) { return rowHandle; }
        public int GetRowHandleByVisibleIndex(int visibleIndex) { return visibleIndex; }
        public int[] GetSelectedRowHandles() { return SelectedItems.Cast<object>().Select(Items.IndexOf).ToArray(); }
        public void SelectItem(int rowHandle) { if (IsValidRowHandle(rowHandle) && !SelectedItems.Contains(GetRow(rowHandle))) SelectedItems.Add(GetRow(rowHandle)); }
        public void UnselectItem(int rowHandle) { if (IsValidRowHandle(rowHandle)) SelectedItems.Remove(GetRow(rowHandle)); }
        public void SelectRange(int startRowHandle, int endRowHandle)
        {
            for (int i = Math.Min(startRowHandle, endRowHandle); i <= Math.Max(startRowHandle, endRowHandle); i++) SelectItem(i);
        }
        public void RefreshData() { Items.Refresh(); }

        public int FindRowByValue(string fieldName, object value)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var property = TypeDescriptor.GetProperties(Items[i])[fieldName];
                if (property != null && Equals(property.GetValue(Items[i]), value)) return i;
            }
            return -1;
        }

        // The stand-in keeps no column layout, so there is nothing to save or restore.
        public void SaveLayoutToXml(string path) { }
        public void RestoreLayoutFromXml(string path) { }
    }

    public class GridControl : DataControlBase
    {
        public bool EnableSmartColumnsGeneration { get; set; }
        public MultiSelectMode SelectionMode { get; set; }

        // The stand-in doesn't sort, so this is never raised.
        public event RoutedEventHandler StartSorting;
    }

    public class TableViewHitInfo
    {
        public TableViewHitInfo(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; private set; }
        public bool InRow { get { return RowHandle >= 0; } }
        public bool InRowCell { get { return RowHandle >= 0; } }
    }

    public abstract class DataViewBase : Control
    {
        // The focused row is the grid's selected item, both ways.
        public static readonly DependencyProperty FocusedRowProperty = DependencyProperty.Register("FocusedRow", typeof(object), typeof(DataViewBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => { var view = (DataViewBase)d; if (view.DataControl != null) view.DataControl.SelectedItem = e.NewValue; }));
        DataControlBase dataControl;

        public DataControlBase DataControl
        {
            get { return dataControl; }
            internal set { dataControl = value; value.SelectionChanged += (s, e) => FocusedRow = value.SelectedItem; }
        }
        public object FocusedRow { get { return GetValue(FocusedRowProperty); } set { SetValue(FocusedRowProperty, value); } }
        public int FocusedRowHandle
        {
            get { return DataControl == null ? -1 : DataControl.Items.IndexOf(DataControl.SelectedItem); }
            set { if (DataControl != null) DataControl.SelectedItem = DataControl.GetRow(value); }
        }
        public IList SelectedRows { get { return DataControl == null ? new object[0] : DataControl.SelectedItems; } }
        // The stand-in edits no cells in place, so no editor is ever active.
        public IBaseEdit ActiveEditor { get { return null; } }

        public event GridMenuEventHandler ShowGridMenu;

        public void MovePrevRow() { if (DataControl != null && DataControl.IsValidRowHandle(FocusedRowHandle - 1)) FocusedRowHandle--; }
        public void MoveNextRow() { if (DataControl != null && DataControl.IsValidRowHandle(FocusedRowHandle + 1)) FocusedRowHandle++; }
        public void MoveLastRow() { if (DataControl != null) FocusedRowHandle = DataControl.VisibleRowCount - 1; }
        public void CancelRowEdit() { }
    }

    public abstract class GridViewBase : DataViewBase
    {
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event ShowingEditorEventHandler ShowingEditor;
        public event EditorEventHandler ShownEditor;
        public event FilterPopupEventHandler ShowFilterPopup;
    }

    public class FormatConditionCollection : ObservableCollection<FormatConditionBase>
    {
    }

    public abstract class FormatConditionBase
    {
        public string FieldName { get; set; }
        public string Expression { get; set; }
        public string PredefinedFormatName { get; set; }
        public bool ApplyToRow { get; set; }
    }

    [ContentProperty("Format")]
    public class FormatCondition : FormatConditionBase
    {
        public Format Format { get; set; }
    }

    public class TableView : GridViewBase
    {
        // Raised when a row is double-clicked.
        public event RowDoubleClickEventHandler RowDoubleClick;

        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (RowDoubleClick != null) RowDoubleClick(this, new RowDoubleClickEventArgs(this));
        }

        // Adds a row to a bound list that can make one; the grid edits no cells.
        public void AddNewRow()
        {
            var list = DataControl == null ? null : DataControl.ItemsSource as System.ComponentModel.IBindingList;
            if (list != null && list.AllowNew) list.AddNew();
        }
        public FormatConditionCollection FormatConditions { get; } = new FormatConditionCollection();
        public bool AllowSorting { get; set; } = true;
        public bool AllowColumnFiltering { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
        public bool AutoWidth { get; set; }
        public bool ShowAutoFilterButtons { get; set; }
        public bool ShowCheckBoxSelectorColumn { get; set; }
        public bool PrintSelectedRowsOnly { get; set; }
        public GroupRowDisplayMode GroupRowDisplayMode { get; set; }
        public ScrollBarVisibility VerticalScrollbarVisibility { get; set; }

        public void AddFormatCondition(FormatConditionBase condition) { FormatConditions.Add(condition); }

        // The row under an element is the item its data context holds.
        public TableViewHitInfo CalcHitInfo(DependencyObject d)
        {
            var element = d as FrameworkElement;
            return new TableViewHitInfo(element == null || DataControl == null ? -1 : DataControl.Items.IndexOf(element.DataContext));
        }

        // The stand-in exports the rows it holds (only the selected ones with PrintSelectedRowsOnly) under a
        // header row, one column per visible column with a field name: xlsx and xls through NPOI, csv as text.
        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options) { ExportToWorkbook(new NPOI.XSSF.UserModel.XSSFWorkbook(), filePath); }
        public void ExportToXls(string filePath, XlsExportOptionsEx options) { ExportToWorkbook(new NPOI.HSSF.UserModel.HSSFWorkbook(), filePath); }
        public void ExportToCsv(string filePath, CsvExportOptionsEx options)
        {
            System.IO.File.WriteAllLines(filePath, ExportRows().Select(r => string.Join(",", r.Select(v => "\"" + Convert.ToString(v).Replace("\"", "\"\"") + "\""))), System.Text.Encoding.UTF8);
        }

        void ExportToWorkbook(NPOI.SS.UserModel.IWorkbook workbook, string filePath)
        {
            var sheet = workbook.CreateSheet("Sheet1");
            int rowIndex = 0;
            foreach (var values in ExportRows())
            {
                var row = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < values.Length; i++)
                {
                    var cell = row.CreateCell(i);
                    if (values[i] is string || values[i] == null || !(values[i] is IConvertible) || values[i] is bool || values[i] is DateTime) cell.SetCellValue(Convert.ToString(values[i]));
                    else cell.SetCellValue(Convert.ToDouble(values[i]));
                }
            }
            using (var stream = System.IO.File.Create(filePath)) workbook.Write(stream);
        }

        System.Collections.Generic.IEnumerable<object[]> ExportRows()
        {
            var columns = DataControl.Columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).OrderBy(c => c.VisibleIndex).ToList();
            yield return columns.Select(c => (object)Convert.ToString(c.Header ?? c.FieldName)).ToArray();
            foreach (var item in PrintSelectedRowsOnly ? (IEnumerable)DataControl.SelectedItems : DataControl.Items)
            {
                var properties = TypeDescriptor.GetProperties(item);
                yield return columns.Select(c => properties[c.FieldName] == null ? null : properties[c.FieldName].GetValue(item)).ToArray();
            }
        }
    }

    public class GridRowValidationError : DevExpress.Xpf.Editors.Validation.BaseValidationError
    {
    }

    public class RowEventArgs : RoutedEventArgs
    {
        public RowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; private set; }
    }

    public class CellValueEventArgs : RowEventArgs
    {
        public CellValueEventArgs(int rowHandle, GridColumn column, object value) : base(rowHandle) { Column = column; Value = value; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public class CellValueChangedEventArgs : CellValueEventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) : base(rowHandle, column, value) { }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class EditorEventArgsBase : RoutedEventArgs
    {
        public EditorEventArgsBase(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
    }

    public class EditorEventArgs : EditorEventArgsBase
    {
        public EditorEventArgs(int rowHandle, GridColumn column, IBaseEdit editor) : base(rowHandle, column) { Editor = editor; }
        public IBaseEdit Editor { get; private set; }
    }

    public delegate void EditorEventHandler(object sender, EditorEventArgs e);

    public class ShowingEditorEventArgs : EditorEventArgsBase
    {
        public ShowingEditorEventArgs(int rowHandle, GridColumn column) : base(rowHandle, column) { }
    }

    public delegate void ShowingEditorEventHandler(object sender, ShowingEditorEventArgs e);

    public class FilterPopupEventArgs : RoutedEventArgs
    {
        public FilterPopupEventArgs(GridColumn column, ComboBoxEdit comboBoxEdit) { Column = column; ComboBoxEdit = comboBoxEdit; }
        public GridColumn Column { get; private set; }
        public ComboBoxEdit ComboBoxEdit { get; private set; }
    }

    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);

    public class GridMenuEventArgs : RoutedEventArgs
    {
        public GridMenuEventArgs(GridMenuType? menuType) { MenuType = menuType; }
        public GridMenuType? MenuType { get; private set; }
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(DataViewBase source) : base(null, source) { }
        public new DataViewBase Source { get { return (DataViewBase)base.Source; } }
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
}
