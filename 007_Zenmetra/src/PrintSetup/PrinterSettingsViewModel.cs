/*
 * Lets the user pick an installed printer and assign it to a list of form records, then saves
 * them. The constructor only stores the records, so Refresh must be called to fill Printers from
 * the installed print queues and preselect the first name. The selected name drives IDataErrorInfo
 * validation, which gates the save command. Saving stamps that name onto each record, inserts it
 * through a shared static business object and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.BLL;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Dialogs;
using PrintQueues;

namespace PrintSetup
{
    // 实现一个简易的viewmodel，符合MVVM规范
    class PrinterSettingsViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private string _TestingPrinterContent = "";
        // 检验对象
        private static readonly UserDlyForms testingPrinterBLL = new UserDlyForms();
        // 用户dlyforms信息
        List<UserDlyFormsInfo> userDlyFormsInfoTestingPrinter;
        // 打印机名集合
        private ObservableCollection<String> _Printers;
        // 构造函数
        public PrinterSettingsViewModel(List<UserDlyFormsInfo> userDlyFormsInfoTestingPrinter)
        {
            Title = _TestingPrinterContent;
            this.userDlyFormsInfoTestingPrinter = userDlyFormsInfoTestingPrinter;
         
        }
      
        /// <summary>
        /// Printers stays empty until this runs, because the constructor does not load printers;
        /// each call builds a fresh collection.
        /// </summary>
        public void Refresh()
        {
            loadPrinters();
        }

        private void loadPrinters()
        {
            try
            {
                // 获取打印机名集合
                List<String> printers = PrintQueueNames.GetInstallPrinter();
                // 集合不为空
                if (printers.Count > 0)
                {
                    // A new collection is created rather than cleared, so the setter raises a
                    // change and bound views rebind; if no printers are found, the previous
                    // collection and selection are kept.
                    Printers = new ObservableCollection<String>();
                    for (int i = 0; i < printers.Count; i++)
                    {
                        // 打印机名
                        String printerName = printers[i].ToString();
                        Printers.Add(printerName);
                    }
                    // 打印机集合不为空，默认display第一个(0);
                    if (Printers.Count > 0)
                    {
                        // Preselecting the first name makes IsValid true at once, so saving is
                        // possible whenever at least one printer exists.
                        PrintersSelectedItem = Printers[0];
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // When the lookup throws with this not-implemented text, a note that no printer
                // exists is appended before the message is shown.
                if (message.Contains("The operation has not been implemented."))
                    message += " There's no printer exists.";
                MessageBoxHelper.ShowMessage(message, "aa", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        
        public ObservableCollection<String> Printers
        {
            get { return _Printers; }
            set
            {
                // This compares references, so only a different collection instance raises the
                // notification.
                if (_Printers != value)
                {
                    _Printers = value;
                    this.RaisePropertyChanged("Printers");
                }
            }
        }

        private String _PrintersSelectedItem;
        public String PrintersSelectedItem
        {
            get { return _PrintersSelectedItem; }
            set
            {
                // Strings compare by value, so assigning the same name again raises no
                // notification.
                if (_PrintersSelectedItem != value)
                {
                    _PrintersSelectedItem = value;
                    this.RaisePropertyChanged("PrintersSelectedItem");
                }
            }
        }
          

        #region 可重载的命令执行

        /// <summary>
        /// Every record gets the same printer name and is inserted one at a time; with an empty
        /// list nothing is inserted but the window still closes.
        /// </summary>
        protected override void SaveCommandExecute(Window p)
        {
            // 遍历每个用户dlyform信息
            foreach (UserDlyFormsInfo userDlyFormsInfo in userDlyFormsInfoTestingPrinter)
            {
                // 设置相应的打印机名
                userDlyFormsInfo.PrinterName = PrintersSelectedItem;
                testingPrinterBLL.Insert(userDlyFormsInfo);
            }
            // If an insert throws, control leaves before this line and the window stays open.
            p.Close();
        }

        protected override bool CanSaveCommandExecute(Window p)
        {
            // Saving is allowed only while a non-empty printer name is selected.
            return IsValid();
        }
        #endregion
        
        #region 实现IDataErrorInfo接口
        /// <summary>
        /// 简易地实现 IDataErrorInfo.Error
        /// </summary>
        public string Error
        {
            // Null means there is no object-level error, since all validation is per property.
            get { return null; }
        }

        /// <summary>
        /// 简易地实现 IDataErrorInfo.this[string columnName]
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get { return error(columnName); }
        }
        /// <summary>
        /// 属性没有错误时返回true， 否则返回false
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Example: before Refresh, or with no printers, the selection is null, so error
            // returns a message and this returns false.
            return string.IsNullOrEmpty(error("PrintersSelectedItem"));
        }
        /// <summary>
        /// 内部方法: 获取对象的错误信息
        /// </summary>
        /// <returns></returns>
        private string error(string columnName)
        {
            string result = null;
            // Only PrintersSelectedItem is checked; any other property name falls to default and
            // returns null, which means no error.
            switch (columnName)
            {
                case "PrintersSelectedItem":
                    if (string.IsNullOrEmpty(PrintersSelectedItem))
                    {
                        result = "Title cannot be empty";
                    }
                    break;
                default:
                    break;
            }

            return result;
        }
        #endregion//IDataErrorInfo
    }
}
