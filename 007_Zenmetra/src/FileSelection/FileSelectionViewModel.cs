/*
 * Holds the state for picking a spreadsheet file: Status, FilePath and BtnIsEnabled each raise a
 * change notification only when the new value differs, so bound controls skip redundant updates.
 * ToSql shows a file dialog and, on confirmation, stores the chosen path in FilePath; Msg turns an
 * object into the Status text.
 */
using Zenmetra.ViewModels;
using DevExpress.Mvvm;
using System.Windows;
using Zenmetra.Common.Models;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using NPOI.SS.UserModel;
namespace FileSelection
{
    class FileSelectionViewModel : ZenmetraViewModel
    {
        public DelegateCommand OpenFileCommand { get; set; }

        private string status;
        private string filePath;

        private BitmapSource imageBitmap;

        public string Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;

                    this.RaisePropertyChanged("Status");
                }
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (filePath != value)
                {
                    filePath = value;

                    this.RaisePropertyChanged("FilePath");
                }
            }
        }
        /// <summary>
        /// Starts true so the bound button is enabled before anything sets it.
        /// </summary>
        private bool btnIsEnabled = true;
        public bool BtnIsEnabled
        {
            get { return btnIsEnabled; }
            set
            {
                if (btnIsEnabled != value)
                {
                    btnIsEnabled = value;
                    this.RaisePropertyChanged("BtnIsEnabled");
                }
            }
        }
        private void ToSql()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel Files|*.xls;*.xlsx|All Files|*.*";
            // FilterIndex is 1-based, so 1 makes the Excel entry the default filter.
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            // ShowDialog returns a nullable bool; a cancelled or closed dialog leaves FilePath
            // unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                FilePath = openFileDialog.FileName;
            }
        }

        private void Msg(object c)
        {
            // c must be non-null, since ToString is called on it directly.
            Status = c.ToString();
        }
    }
}
