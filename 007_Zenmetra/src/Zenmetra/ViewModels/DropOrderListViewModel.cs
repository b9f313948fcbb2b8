/*
 * Loads DlyNo values from a UTF-8 text file into an observable list and lets the user drag
 * selected values out of a ListBox. ReadFile opens a .txt file through a dialog, then clears
 * DlyNoList and refills it, skipping empty lines and entries DlyNoList.Contains already reports.
 * Selecting list items starts a Move drag carrying their DlyNo strings. When one value is reported
 * dropped, its item is disabled, recolored and its text reformatted. When the whole drop
 * completes, the list is replaced by a copy sorted descending by DlyNo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using log4net;
using Zenmetra.Common.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 运单拖拽列表页面模型
    /// </summary>
    public class DropOrderListViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 日志对象
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ListBox dropDlyNoListBox;
        private ObservableCollection<DlyNoModel> dropDlyNoList;
        private string txtFile;
        private DelegateCommand openFileCommand;

        /// <summary>
        /// Like DlyNoList and TxtFile, the setter raises its change notification only when a
        /// different value is assigned.
        /// </summary>
        public ListBox DlyNoListBox
        {
            get { return dropDlyNoListBox; }
            set
            {
                if (dropDlyNoListBox != value)
                {
                    dropDlyNoListBox = value;
                    this.RaisePropertyChanged("DlyNoListBox");
                }
            }
        }
        /// <summary>
        /// 运单列表
        /// </summary>
        public ObservableCollection<DlyNoModel> DlyNoList
        {
            get { return dropDlyNoList; }
            set
            {
                if (dropDlyNoList != value)
                {
                    dropDlyNoList = value;
                    this.RaisePropertyChanged("DlyNoList");
                }
            }
        }

        public string TxtFile
        {
            get { return txtFile; }
            set 
            {
                if (txtFile != value)
                {
                    txtFile = value;
                    this.RaisePropertyChanged("TxtFile");
                }
            }
        }
        /// <summary>
        /// 打开文件命令
        /// </summary>
        public DelegateCommand OpenFileCommand
        {
            get { return openFileCommand; }
            set { openFileCommand = value; }
        }

        /// <summary>
        /// 粘贴完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pasteControl_ComplateDropDlyNo(object sender, ComplateDropDlyNoEventArgs e)
        {
            // A new collection is assigned rather than sorting in place, so the DlyNoList setter
            // fires and bindings pick up the new order. Sorting compares strings, not numbers:
            // "99" comes before "100" because '9' sorts after '1'.
            DlyNoList = new ObservableCollection<DlyNoModel>(DlyNoList.OrderByDescending(o => o.DlyNo));
        }
        /// <summary>
        /// 拖拽运单完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void pasteControl_DropDlyNo(object sender, DropDlyNoEventArgs e)
        {
            // Single throws if no item or more than one item has this DlyNo. The lookup must run
            // before the rewrite below, after which DlyNo no longer equals the dropped string.
            var dlyNoModel = DlyNoList.Single(o => o.DlyNo == e.ComplateDropDlyNo);
            dlyNoModel.IsEnable = false;
            dlyNoModel.ComplateColor = "#FFFF0000";
            // The old DlyNo is passed as argument 0 to a format string looked up by number.
            dlyNoModel.DlyNo = string.Format(Resources2.ResourceLookup.GetString2(159502), dlyNoModel.DlyNo);
        }
        /// <summary>
        /// 列表选中事件
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e"></param>
        private void OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Because of the as cast, source is null if the sender is not a ListBox.
            ListBox source = sender as ListBox;
            List<string> copyList = new List<string>();
            foreach (var item in source.SelectedItems)
            {
                copyList.Add(((DlyNoModel)item).DlyNo);
            }
            // The payload is a List<string> of the selected DlyNo values, in SelectedItems order.
            DragDrop.DoDragDrop(source, copyList, DragDropEffects.Move);
        }
        /// <summary>
        /// 读取文件
        /// </summary>
        private void ReadFile()
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "Text(*.txt)|*.txt";
            fileDialog.FilterIndex = 2;
            fileDialog.RestoreDirectory = true;
            if (fileDialog.ShowDialog() == true)
            {
                try
                {
                    // TxtFile is set before the read, so it keeps the chosen path even if reading
                    // fails.
                    TxtFile = fileDialog.FileName;
                    string[] txtStr = System.IO.File.ReadAllLines(TxtFile, Encoding.UTF8);
                    DlyNoModel currentModel;
                    // The list is cleared only after ReadAllLines succeeds, so a read failure
                    // leaves the previous list unchanged.
                    DlyNoList.Clear();
                    for (int i = 0; i < txtStr.Length; i++)
                    {
                        string dlyNo = txtStr[i];
                        currentModel = new DlyNoModel();
                        currentModel.IsEnable = true;
                        currentModel.DlyNo = dlyNo;
                        currentModel.ComplateColor = Resources2.ResourceLookup.GetString2(114832);
                        // Only null or empty lines are skipped, so whitespace-only lines are kept.
                        // The duplicate test depends on how DlyNoModel defines equality.
                        if (DlyNoList.Contains(currentModel) || string.IsNullOrEmpty(dlyNo))
                        {
                            continue;
                        }
                        DlyNoList.Add(currentModel);
                    }
                }
                catch(Exception ex)
                {
                    // Any exception while reading or filling the list ends in this message and a
                    // log entry, and the loop stops.
                    Dialogs.MessageBoxHelper.ShowMessage("请关闭正在使用该文件的程序，或打开其他文件。");
                    logger.ErrorFormat("读取文件失败：{0}", ex);
                }
            }
        }
    }
}
