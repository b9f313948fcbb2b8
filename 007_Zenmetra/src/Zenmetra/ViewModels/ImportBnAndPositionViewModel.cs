/*
 * Backs a dialog where the user picks a spreadsheet and chooses which header columns hold the
 * batch and the position. ReadFilePath opens the file through an OpenFileDialog, builds the
 * workbook, and passes it to ReadSNDetail. ReadSNDetail reads the first row of the first sheet and
 * fills BnList and PositionList with the same header entries, each list led by a "未选择"
 * placeholder. Import checks that both choices are made and differ, stores their column positions
 * in BnIndex and PositionIndex, and sets DialogResult to true. Cancel only closes the window.
 */
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpf.Core.Commands;
using Dialogs;
using log4net;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Helper;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 导入商品库存Excel 视图类
    /// </summary>
    public class ImportBnAndPositionViewModel : ZenmetraViewModel
    {
        #region 属性

        /// <summary>
        /// 文件路径文本框内容
        /// </summary>
        string _filePathText;

        /// <summary>
        /// 批次列表
        /// </summary>
        ObservableCollection<CodeNameListItem> _BnList;

        /// <summary>
        /// 批次列表当前选中项
        /// </summary>
        CodeNameListItem _BnSelectedItem;

        /// <summary>
        /// 库位列表
        /// </summary>
        ObservableCollection<CodeNameListItem> _PositionList;

        /// <summary>
        /// 库位列表当前选中项
        /// </summary>
        CodeNameListItem _PositionSelectedItem;

        /// <summary>
        /// 批次列表选择下拉当前选项
        /// </summary>
        int _BnIndex;

        /// <summary>
        /// 批次列表选择下拉当前选项
        /// </summary>
        public int BnIndex
        {
            // Holds the zero-based column position that Import parses from BnSelectedItem.Code;
            // setting it raises no change notification.
            get { return _BnIndex; }
            set { _BnIndex = value; }
        }

        /// <summary>
        /// 库位列表选择下拉当前选项
        /// </summary>
        int _PositionIndex;

        /// <summary>
        /// 库位列表选择下拉当前选项
        /// </summary>
        public int PositionIndex
        {
            // Holds the zero-based column position that Import parses from
            // PositionSelectedItem.Code; it raises no change notification either.
            get { return _PositionIndex; }
            set { _PositionIndex = value; }
        }

        /// <summary>
        /// Excel工作簿
        /// </summary>
        IWorkbook _HSSFWorkbook;

        /// <summary>
        /// Excel工作簿
        /// </summary>
        public IWorkbook HSSFWorkbook
        {
            // Starts as the workbook given to the constructor and is replaced each time
            // ReadFilePath loads a file.
            get { return _HSSFWorkbook; }
            set { _HSSFWorkbook = value; }
        }

        /// <summary>
        /// 文件路径文本框内容
        /// </summary>
        public string FilePathText
        {
            get { return _filePathText; }
            set
            {
                if (value != _filePathText)
                {
                    _filePathText = value;
                    RaisePropertyChanged("FilePathText");
                }
            }
        }

        /// <summary>
        /// 批次列表
        /// </summary>
        public ObservableCollection<CodeNameListItem> BnList
        {
            // Creates an empty collection on first read, so bindings get an empty list rather than
            // null, even after ReadSNDetail sets the field to null.
            get { return _BnList ?? (_BnList = new ObservableCollection<CodeNameListItem>()); }
            set
            {
                // Compares references, so the change notification fires only when a different
                // collection instance is assigned.
                if (_BnList != value)
                {
                    _BnList = value;
                    RaisePropertyChanged("BnList");
                }
            }
        }

        /// <summary>
        /// 批次列表当前选中项
        /// </summary>
        public CodeNameListItem BnSelectedItem
        {
            get { return _BnSelectedItem; }
            set
            {
                if (value != _BnSelectedItem)
                {
                    _BnSelectedItem = value;
                    RaisePropertyChanged("BnSelectedItem");
                }
            }
        }

        /// <summary>
        /// 库位列表
        /// </summary>
        public ObservableCollection<CodeNameListItem> PositionList
        {
            get { return _PositionList ?? (_PositionList = new ObservableCollection<CodeNameListItem>()); }
            set
            {
                if (_PositionList != value)
                {
                    _PositionList = value;
                    RaisePropertyChanged("PositionList");
                }
            }
        }

        /// <summary>
        /// 库位列表当前选中项
        /// </summary>
        public CodeNameListItem PositionSelectedItem
        {
            get { return _PositionSelectedItem; }
            set
            {
                if (value != _PositionSelectedItem)
                {
                    _PositionSelectedItem = value;
                    RaisePropertyChanged("PositionSelectedItem");
                }
            }
        }
        public DelegateCommand<Window> OperFileCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<Window> ImportCommand { get; set; }
        #endregion

        #region 初始化

        /// <summary>
        /// The workbook can be replaced later through ReadFilePath; each command receives the
        /// dialog's Window as its parameter.
        /// </summary>
        public ImportBnAndPositionViewModel(IWorkbook workbook)
        {
            HSSFWorkbook = workbook;
            OperFileCommand = new DelegateCommand<Window>(ReadFilePath);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            ImportCommand = new DelegateCommand<Window>(Import);
        }

        /// <summary>
        /// 窗口初始化
        /// </summary>
        public void Init()
        {

        }
        #endregion

        #region 操作文件
        /// <summary>
        /// 读取路径
        /// </summary>
        /// <param name="window"></param>
        private void ReadFilePath(Window window)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Accepts both .xls and .xlsx, and WorkbookFactory.Create detects the format from the
            // stream content.
            openFileDialog.Filter = "xls文件|*.xls;*.xlsx";
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    // The stream is opened read-only and is disposed once the header row has been
                    // read.
                    using (FileStream fileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                    {
                        HSSFWorkbook = WorkbookFactory.Create(fileStream);
                        ReadSNDetail(HSSFWorkbook);
                    }
                }
                catch (Exception e)
                {
                    // On any failure while opening or parsing, the message is shown and the method
                    // returns before FilePathText is set, so the text box keeps the earlier path.
                    // If ReadSNDetail threw, HSSFWorkbook has already been replaced.
                    MessageBoxHelper.ShowCaptionMessage(e.Message, "保存信息");
                    return;
                }
                FilePathText = openFileDialog.FileName;
            }

        }
        #endregion
        /// <summary>
        /// 读取首行的列名
        /// </summary>
        /// <param name="edit"></param>
        private void ReadSNDetail(IWorkbook edit)
        {
            // Only the first sheet is used, and only its first row is treated as the header.
            ISheet sheet = edit.GetSheetAt(0);
            System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
            // An empty sheet returns here, leaving the earlier lists and selections unchanged.
            if (!rows.MoveNext())
                return;
            IRow row = (IRow)rows.Current;
            // Both lists are set to null and then to new collections, so bound controls get two
            // change notifications.
            this.BnList = null;
            this.PositionList = null;
            List<CodeNameListItem> BnList = new List<CodeNameListItem>();
            List<CodeNameListItem> PositionList = new List<CodeNameListItem>();
            // One placeholder instance goes into both lists and is set as the default selection
            // for each.
            CodeNameListItem SelectNull = new CodeNameListItem("未选择", "未选择");
            BnList.Add(SelectNull);
            PositionList.Add(SelectNull);
            // LastCellNum is one past the last cell index, so every header cell is visited. Empty
            // cells are skipped, but the indexes are kept: headers "A", "", "C" give codes "0" and
            // "2".
            for (int i = 0; i < row.LastCellNum; i++)
            {
                ICell cell = row.GetCell(i);
                if (cell != null && !string.IsNullOrEmpty(cell.ToString()))
                {
                    // Code holds the column index as text and Name holds the header text. Import
                    // parses Code back into a number.
                    BnList.Add(new CodeNameListItem(i.ToString(), cell.ToString()));
                    PositionList.Add(new CodeNameListItem(i.ToString(), cell.ToString()));
                }
            }
            this.BnList = new ObservableCollection<CodeNameListItem>(BnList);
            this.PositionList = new ObservableCollection<CodeNameListItem>(PositionList);
            BnSelectedItem = SelectNull;
            PositionSelectedItem = SelectNull;
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="window"></param>
        private void Cancel(Window window)
        {
            // The window closes without a DialogResult, so a ShowDialog call returns false.
            window.Close();
        }
        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="window"></param>
        private void Import(Window window)
        {
            // A fresh placeholder is created here, so the check compares Code values and not
            // instances.
            CodeNameListItem SelectNull = new CodeNameListItem("未选择", "未选择");
            if (BnSelectedItem == null || PositionSelectedItem == null ||
                BnSelectedItem.Code == SelectNull.Code || PositionSelectedItem.Code == SelectNull.Code)
            {
                MessageBoxHelper.ShowCaptionMessage("请先选择批次和库位", "保存信息");
                return;
            }
            // The check compares header text, not column index, so two different columns with the
            // same header text are also rejected.
            if (BnSelectedItem.Name.Equals(PositionSelectedItem.Name))
            {
                MessageBoxHelper.ShowCaptionMessage("批次列和库位列不能为同一列", "保存信息");
                return;
            }
            if (!(BnSelectedItem == null || BnSelectedItem.Code.Equals("未选择")))
            {
                // Parses the Code stored by ReadSNDetail back into the column position, e.g. "2"
                // becomes 2.
                BnIndex = int.Parse(BnSelectedItem.Code);
            }
            if (!(PositionSelectedItem == null || PositionSelectedItem.Code.Equals("未选择")))
            {
                PositionIndex = int.Parse(PositionSelectedItem.Code);
            }
            // In WPF, setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            window.DialogResult = true;

        }
    }
}
