/*
 * Maintains a list of ProductPosInfo entries, each a BN paired with a Pos, that the user edits in
 * a DevExpress grid and saves through the Zenmetra.BLL.ProductPos object. The list in
 * ProductPosItems is the working copy, and every add, delete, import or load rebuilds
 * ProductPosList from it so that the bound grid refreshes. The add, delete and import commands
 * change only that list, and the Index values are renumbered from 1 when rows are loaded or
 * deleted. Saving checks every entry and then hands the whole list to Reset, closing the window
 * only when Reset succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using NPOI.SS.UserModel;
using Zenmetra;
using Zenmetra.Models;
namespace ProductPosEditor {
    internal class ProductPosViewModel : Zenmetra.ViewModels.ZenmetraViewModel {
        /// <summary>
        /// Working list that every edit changes; ProductPosList is only a fresh copy of it built
        /// after each change.
        /// </summary>
        public List<ProductPosInfo> ProductPosItems;
        /// <summary>
        /// Stored as object and cast back to Zenmetra.BLL.ProductPos at each use.
        /// </summary>
        private object _productPosBll;
        /// <summary>
        /// Holds the entry being added or imported; MatchesCurrentBn compares against it, so it
        /// must be set before FindIndex runs.
        /// </summary>
        private ProductPosInfo _currentItem;
        private ObservableCollection<ProductPosInfo> _productPosList;
        private object _selectedItem;
        private bool _delIsEnabled;
        private GridControl _gridTrade;
        private DelegateCommand _addCommand;
        private DelegateCommand _delCommand;
        private DelegateCommand _exportCommand;

        public ProductPosViewModel(BnAndPostion window) {
            _productPosBll = new Zenmetra.BLL.ProductPos();
            GridTrade = window.gcTrade;
            AddCommand = new DelegateCommand(AddItem);
            DelCommand = new DelegateCommand(DeleteSelected);
            // The export command runs the Excel import.
            ExportCommand = new DelegateCommand(ImportFromExcel);
            // Loading runs last, after the grid reference and commands are set.
            LoadProducts();
        }

        public GridControl GridTrade {
            private get {
                return _gridTrade;
            }
            set {
                _gridTrade = value;
            }
        }

        public ObservableCollection<ProductPosInfo> ProductPosList {
            get {
                return _productPosList;
            }
            set {
                if(_productPosList == value) {
                    return;
                }
                _productPosList = value;
                // Raises the change notification with a name from the resource lookup, and only
                // when a different collection instance is assigned.
                RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229816));
            }
        }

        public ProductPosInfo ProductPosSelectedItem {
            get {
                return (ProductPosInfo)_selectedItem;
            }
            set {
                if(_selectedItem == value) {
                    return;
                }
                _selectedItem = value;
                RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229848));
            }
        }

        public bool DelIsEnabled {
            get {
                return _delIsEnabled;
            }
            set {
                if(_delIsEnabled == value) {
                    return;
                }
                _delIsEnabled = value;
                RaisePropertyChanged(Resources2.ResourceLookup.GetString2(229896));
            }
        }

        public DelegateCommand AddCommand {
            get {
                return _addCommand;
            }
            set {
                _addCommand = value;
            }
        }

        public DelegateCommand DelCommand {
            get {
                return _delCommand;
            }
            set {
                _delCommand = value;
            }
        }

        public DelegateCommand ExportCommand {
            get {
                return _exportCommand;
            }
            set {
                _exportCommand = value;
            }
        }

        public void LoadProducts() {
            ProductPosItems = ((Zenmetra.BLL.ProductPos)_productPosBll).GetList();
            // Numbers entries from 1 in list order, so three loaded entries get Index 1, 2 and 3.
            for(int c = 1; c <= ProductPosItems.Count; c++) {
                ProductPosItems[c - 1].Index = c;
            }
            ProductPosList = new ObservableCollection<ProductPosInfo>(ProductPosItems);
            if(ProductPosItems != null && ProductPosItems.Count != 0) {
                DelIsEnabled = true;
            }
            else {
                DelIsEnabled = false;
            }
        }

        private void AddItem() {
            _currentItem = new ProductPosInfo();
            // The new entry takes the next Index after the current count, so it is appended with
            // Index 4 when three entries exist.
            _currentItem.Index = ProductPosItems == null ? 1 : ProductPosItems.Count + 1;
            ProductPosItems.Add(_currentItem);
            ProductPosList = new ObservableCollection<ProductPosInfo>(ProductPosItems);
            DelIsEnabled = true;
        }

        private void DeleteSelected() {
            List<ProductPosInfo> remaining = new List<ProductPosInfo>();
            // Only the rows highlighted in the grid are removed, not the bound selected item.
            List<ProductPosInfo> selected = GridTrade.Ext_GetSelectedHighlight<ProductPosInfo>();
            if(selected != null && selected.Count > 0) {
                foreach(ProductPosInfo item in selected) {
                    ProductPosItems.Remove(item);
                }
            }
            // Renumbers the survivors, so deleting the second of four leaves Index 1, 2 and 3.
            int index = 0;
            foreach(ProductPosInfo item in ProductPosItems) {
                item.Index = ++index;
                remaining.Add(item);
            }
            ProductPosItems = remaining;
            ProductPosList = new ObservableCollection<ProductPosInfo>(ProductPosItems);
            // Delete stays enabled while at least one entry remains.
            if(ProductPosItems == null || ProductPosItems.Count == 0) {
                DelIsEnabled = false;
            }
        }

        protected override void SaveCommandExecute(Window c) {
            List<string> d = new List<string>();
            if(ProductPosItems == null) {
                return;
            }
            // Entries are checked in order and the first failure stops the save and selects that
            // entry. Its BN is recorded before the empty test, so with BNs "A", "B", "A" the third
            // entry fails as a duplicate.
            foreach(ProductPosInfo k in ProductPosItems) {
                if(d.Contains(k.BN)) {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage(Resources2.ResourceLookup.GetString2(229924), Resources2.ResourceLookup.GetString2(110746));
                    ProductPosSelectedItem = k;
                    return;
                }
                d.Add(k.BN);
                if(string.IsNullOrEmpty(k.BN) || string.IsNullOrEmpty(k.Pos)) {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage(Resources2.ResourceLookup.GetString2(229944), Resources2.ResourceLookup.GetString2(110746));
                    ProductPosSelectedItem = k;
                    return;
                }
            }
            // Reset receives the whole list and only reports success or failure; on failure the
            // window stays open with its edits.
            if(!((Zenmetra.BLL.ProductPos)_productPosBll).Reset(ProductPosItems)) {
                Dialogs.MessageBoxHelper.ShowCaptionMessage(Resources2.ResourceLookup.GetString2(230012), Resources2.ResourceLookup.GetString2(110746));
                return;
            }
            Dialogs.MessageBoxHelper.ShowCaptionMessage(Resources2.ResourceLookup.GetString2(229978), Resources2.ResourceLookup.GetString2(110746));
            // Setting DialogResult closes the dialog and reports success to its caller.
            c.DialogResult = true;
        }

        private void ImportFromExcel() {
            IWorkbook workbook = null;
            // The dialog supplies the workbook and the zero-based column numbers for BN and Pos.
            ImportBnAndPosition dialog = new ImportBnAndPosition(workbook);
            bool? result = dialog.ShowDialog();
            if(result != true) {
                return;
            }
            int bnIndex = dialog.model.BnIndex;
            int positionIndex = dialog.model.PositionIndex;
            workbook = dialog.model.HSSFWorkbook;
            try {
                DataTable table = ReadSheet(workbook, bnIndex, positionIndex);
                // An empty table ends the import without rebuilding the grid list.
                if(table.Rows.Count <= 0) {
                    return;
                }
                // Starts at the second row read, so the first row from the sheet is never
                // imported.
                for(int n = 1; n < table.Rows.Count; n++) {
                    _currentItem = new ProductPosInfo();
                    _currentItem.Index = ProductPosItems == null ? 1 : ProductPosItems.Count + 1;
                    _currentItem.BN = table.Rows[n][0].ToString();
                    _currentItem.Pos = table.Rows[n][1].ToString();
                    // A BN already in the list only has its Pos overwritten; a new BN is appended
                    // with the next Index. Importing "X" with Pos "2" when "X" exists keeps the
                    // old Index and sets Pos to "2".
                    int existingIndex = ProductPosItems.FindIndex(MatchesCurrentBn);
                    if(existingIndex == -1) {
                        ProductPosItems.Add(_currentItem);
                    }
                    else {
                        ProductPosItems[existingIndex].Pos = _currentItem.Pos;
                    }
                }
                ProductPosList = new ObservableCollection<ProductPosInfo>(ProductPosItems);
            }
            catch(Exception e) {
                Dialogs.MessageBoxHelper.ShowCaptionMessage(e.Message + Resources2.ResourceLookup.GetString2(230062), Resources2.ResourceLookup.GetString2(110746));
            }
        }

        /// <summary>
        /// Reads only the first sheet into a two-column table whose columns are named A and B,
        /// taking the cell at column d as the BN and the cell at column e as the Pos.
        /// </summary>
        private DataTable ReadSheet(IWorkbook c, int d, int e) {
            ISheet g = c.GetSheetAt(0);
            System.Collections.IEnumerator i = g.GetRowEnumerator();
            DataTable k = new DataTable();
            for(int n = 0; n < 2; n++) {
                k.Columns.Add(Convert.ToChar(65 + n).ToString());
            }
            while(i.MoveNext()) {
                IRow o = (IRow)i.Current;
                DataRow p = k.NewRow();
                object r = o.GetCell(d);
                object s = o.GetCell(e);
                // Rows missing either cell are skipped, so table row numbers need not match sheet
                // row numbers.
                if(r != null && s != null) {
                    p[0] = r.ToString();
                    p[1] = s.ToString();
                    k.Rows.Add(p);
                }
            }
            return k;
        }

        /// <summary>
        /// Compares BNs with ordinal string equality, so BNs differing only in case count as
        /// distinct.
        /// </summary>
        private bool MatchesCurrentBn(ProductPosInfo c) {
            return string.Equals(c.BN, _currentItem.BN);
        }
    }
}
