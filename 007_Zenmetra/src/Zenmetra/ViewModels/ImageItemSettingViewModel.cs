/*
 * Edits the image path and original-size flag of a print item through a dialog. The constructor
 * keeps the item, and Init copies its values into the bound properties. The file command can then
 * replace the path. Saving writes both values back and closes the window with a true result. Init
 * must run before the dialog is shown, or the fields start as null and false.
 */
using System.Collections.Generic;
using DevExpress.Mvvm;
using Microsoft.Win32;
using System.Windows;
using Zenmetra.Utility;
using Zenmetra.Controls;
using Printing.Pictures;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 图片设置界面数据模型
    /// </summary>
    public class ImageItemSettingViewModel : ZenmetraViewModel
    {
        public DelegateCommand OpenFileCommand
        {
            get;
            private set;
        }

        private string _image;
        /// <summary>
        /// The setter raises a change notification only when the path differs, so choosing the same
        /// file again sends no update.
        /// </summary>
        public string Image
        {
            get { return _image; }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    RaisePropertyChanged("Image");
                }
            }
        }

        private bool _originalSize;
        public bool OriginalSize
        {
            get { return _originalSize; }
            set
            {
                if (_originalSize != value)
                {
                    _originalSize = value;
                    RaisePropertyChanged("OriginalSize");
                }
            }
        }

        /// <summary>
        /// Only an ImageItem is read or written. Any other item leaves the properties at their
        /// defaults and is not changed on save.
        /// </summary>
        private PrintItem item;

        public ImageItemSettingViewModel(PrintItem item)
        {
            this.item = item;
            OpenFileCommand = new DelegateCommand(OpenFileExcute);
        }

        public void Init()
        {
            if (item is ImageItem)
            {
                Image = (item as ImageItem).ImagePath;
                OriginalSize = (item as ImageItem).OriginalSize;
            }
        }

        private void OpenFileExcute()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "*.*|*.*";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, and GetValueOrDefault treats a null result like
            // cancel, so the path changes only after a file is confirmed.
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                this.Image = fileDialog.FileName;
            }
        }

        protected override void SaveCommandExecute(Window win)
        {
            if (item is ImageItem)
            {
                (item as ImageItem).ImagePath = this.Image;
                (item as ImageItem).OriginalSize = this.OriginalSize;
            }
            // DialogResult is set before Close so the caller sees the dialog as accepted. A
            // non-image item also closes with true.
            win.DialogResult = true;
            win.Close();
        }


    }
}
