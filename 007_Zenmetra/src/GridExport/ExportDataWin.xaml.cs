/*
 * View model for a grid export dialog. Loading fills a fixed list of eight format names and
 * restores two choices from configuration.ini: whether to export only selected rows, and which
 * format to use. The Export command saves both choices back to the ini file and applies the
 * selected-rows flag to the held TableView. It then passes that view to a new export control with
 * the format value matching the chosen name, and closes the dialog window. Cancel closes the
 * window without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Core.Commands;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using Dialogs;
using Zenmetra;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

using log4net;
namespace GridExport
{
    internal class ExportViewModel : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled once by the static constructor. Its order is the order shown in Formats.
        /// </summary>
        private static string[] _DataSource;
        /// <summary>
        /// Passed unchanged as the second argument of every export control this class creates.
        /// </summary>
        private static string defaultExport;
        /// <summary>
        /// Set by LoadSettings. ExecuteExportCommand writes to this path, so it depends on
        /// LoadSettings having run first, which the constructor does.
        /// </summary>
        private string iniFilePath;
        private bool _selectedOnlyIsChecked;
        private ObservableCollection<string> _Formats;
        private object _FormatsSelectedItem;
        private TableView _tableView;

        public bool SelectedOnlyIsChecked
        {
            get { return _selectedOnlyIsChecked; }
            set
            {
                // Skips the change notification when the value is unchanged, so bindings are not
                // refreshed for nothing.
                if (_selectedOnlyIsChecked == value)
                    return;
                this._selectedOnlyIsChecked = value;
                RaisePropertyChanged("SelectedOnlyIsChecked");

            }
        }
        public ObservableCollection<string> Formats
        {
            // Created on first read, so InitListControlItemsSource can Clear and Add without any
            // setter having been called.
            get { return _Formats ?? (_Formats = new ObservableCollection<string>()); }
            set
            {
                if (_Formats == value)
                    return;
                _Formats = value;
                RaisePropertyChanged("Formats");
            }
        }
        /// <summary>
        /// Runs once, before the first instance is built, so _DataSource is always filled when
        /// InitListControlItemsSource reads it.
        /// </summary>
        static ExportViewModel()
        {
            string[] data = new string[8];
            data[0] = "Excel";
            data[1] = "Excel (MHT)";
            data[2] = "Excel 2007+";
            data[3] = "HTML";
            data[4] = "PDF";
            data[5] = "RTF";
            data[6] = "Text";
            data[7] = "XLS";
            _DataSource = data;
            defaultExport = "export";
        }
        public string FormatsSelectedItem
        {
            get
            {
                return (string)_FormatsSelectedItem;
            }
            set
            {
                // Stored as object and read back through a string cast, so a null selection comes
                // back as null.
                if ((string)_FormatsSelectedItem != value)
                {
                    _FormatsSelectedItem = value;
                    RaisePropertyChanged("FormatsSelectedItem");
                }
            }
        }
        public DelegateCommand<Window> CancelCommand
        {
            get;
            set;
        }
        public DelegateCommand<Window> ExportCommand
        {
            get;
            set;
        }
        /// <summary>
        /// The format list is filled before LoadSettings, so the restored selection can match an
        /// existing item.
        /// </summary>
        public ExportViewModel(TableView view)
        {
            SetGridView(view);
            CancelCommand = new DelegateCommand<Window>(ExecuteCancelCommand);
            ExportCommand = new DelegateCommand<Window>(ExecuteExportCommand);
            InitListControlItemsSource();
            LoadSettings();
        }
        public TableView GetGridView()
        {
            return _tableView;
        }
        public void SetGridView(TableView view)
        {
            _tableView = view;
        }
        /// <summary>
        /// Clearing first means calling this again refills the list without duplicating entries.
        /// </summary>
        private void InitListControlItemsSource()
        {
            Formats.Clear();
            for (int i = 0; i < _DataSource.Length; i++)
            {
                Formats.Add(_DataSource[i]);
            }
        }

        public void LoadSettings()
        {
            iniFilePath = Path.Combine(SysConfig.DataRootPath, "configuration.ini");
            string value = IniAccess.GetString(iniFilePath, "Export", "CheckedOnly", "False");
            // Only the exact text "True" turns the flag on, so "true" or a missing key gives
            // false.
            SelectedOnlyIsChecked = value == "True";
            // The stored name is not checked against Formats. A name outside the list reaches the
            // default branch when exporting.
            FormatsSelectedItem = IniAccess.GetString(iniFilePath, "Export", "Format", "Excel (MHT)");
        }
        private void ExecuteExportCommand(Window p)
        {
            string fileName = "";
            try
            {
                // Choices are written before exporting, so they persist even when the export
                // throws or the format is unknown.
                IniAccess.WriteString(iniFilePath, "Export", "CheckedOnly", SelectedOnlyIsChecked ? "True" : "False");
                IniAccess.WriteString(iniFilePath, "Export", "Format", FormatsSelectedItem);
                GetGridView().PrintSelectedRowsOnly = SelectedOnlyIsChecked;
                // Each case builds a fresh export control from the same view and defaultExport.
                // Only the format value passed to its command differs.
                switch (FormatsSelectedItem)
                {
                    case "Excel":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)4);
                        break;
                    case "Excel (MHT)":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)5);
                        break;
                    case "Excel 2007+":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)6);
                        break;
                    case "HTML":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)1);
                        break;
                    case "PDF":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)2);
                        break;
                    case "RTF":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)3);
                        break;
                    case "Text":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute(0);
                        break;
                    case "XLS":
                        new GridDemo.DemoModuleExportControl(GetGridView(), defaultExport, true, true).ExportCommand.Execute((ExportFormat)7);
                        break;
                    // An unknown name shows a message and returns early, so the window stays open.
                    default:
                        MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), string.Format("错误的格式{0}。", FormatsSelectedItem), "error");
                        return;
                }
                // Reached only after one of the known formats has been exported. Closing the
                // window comes last.
                ExportTrades.GetCurrentInstance()._fileName = fileName;
                p.Close();
            }
            catch (System.Exception ex)
            {
                MessageBoxHelper.ShowCaptionMessage(string.Format("导出数据出错：{0}", ex.Message), "error");
            }
        }
        /// <summary>
        /// Closes without writing settings, so choices made in the dialog are lost.
        /// </summary>
        private void ExecuteCancelCommand(Window p)
        {
            p.Close();
        }
    }
}
