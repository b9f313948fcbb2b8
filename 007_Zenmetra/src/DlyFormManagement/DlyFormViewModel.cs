/*
 * Imports delivery bill numbers from the first sheet of an .xls workbook onto existing trades of
 * the selected shop. Initialize fills the form list with default-type forms and copies the main
 * window's selected shop. OpenExcel sets FileName, and SaveCommandExecute checks the file, form
 * and shop before starting a background task that walks the rows. For each matching trade,
 * ApplyDlyBill writes the bill number and the chosen form's courier fields, then updates the
 * trade. ShowModel copies a sample workbook to the temp folder and opens it.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using NPOI.HSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;

using Zenmetra;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Utility;

using Zenmetra.BLL;
using Zenmetra.Views;
using System.Windows;
using Microsoft.Win32;
using System.Threading.Tasks;
using App.Dashboard;
using App.Excel;
using Dialogs;

namespace DlyFormManagement
{
    /// <summary>
    /// Holds the import settings bound by the view; the import itself runs in the
    /// SaveCommandExecute override.
    /// </summary>
    class DlyFormViewModel : ZenmetraViewModel
    {
        #region 数据定义
        public DelegateCommand OpenCommand { get; set; }

        public DelegateCommand OpenExcelCommand { get; set; }
       
        /// <summary>
        /// 快递单模式变化
        /// </summary>
        public DelegateCommand DlyFormChangedCommand { get; set; }

        /// <summary>
        /// Static, so every instance of this view model shares the same form and trade business
        /// objects.
        /// </summary>
        private static readonly UserDlyForms _bllUserDlyForms = new UserDlyForms();

        private static readonly Trade _bllTrade = new Trade();

        /// <summary>
        /// Workbook path to import; SaveCommandExecute stops with a prompt while it is null or
        /// empty.
        /// </summary>
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }
        private ObservableCollection<string> _dlyFormList;
        /// <summary>
        /// 快递单列表
        /// </summary>
        public ObservableCollection<string> DlyFormList
        {
            get { return _dlyFormList; }
            set
            {
                if (_dlyFormList != value)
                {
                    _dlyFormList = value;
                    RaisePropertyChanged("DlyFormList");
                }
            }
        }

        private string _selectedDlyForm;
        /// <summary>
        /// 已选择快递单
        /// </summary>
        public string SelectedDlyForm
        {
            get
            {
                return _selectedDlyForm;
            }
            set
            {
                if (_selectedDlyForm != value)
                {
                    _selectedDlyForm = value;
                    RaisePropertyChanged("SelectedDlyForm");
                }
            }
        }

        /// <summary>
        /// When true, the import overwrites trades that already have a bill number or whose current
        /// form has MdType.DzMd; when false, those rows are skipped.
        /// </summary>
        private bool _isReplace;

        public bool IsReplace
        {
            get { return _isReplace; }
            set
            {
                if (_isReplace != value)
                {
                    _isReplace = value;
                    RaisePropertyChanged("IsReplace");
                }
            }
        }


        private ShoplistBindingViewModel _shoplistBinding;
        /// <summary>
        /// 店铺列表
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return _shoplistBinding;
            }
            set
            {
                if (_shoplistBinding != value)
                {
                    _shoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        private string _dlyCorpName;
        /// <summary>
        /// 快递公司名称
        /// </summary>
        public string DlyCorpName
        {
            get { return _dlyCorpName; }
            set
            {
                if (_dlyCorpName != value)
                {
                    _dlyCorpName = value;
                    RaisePropertyChanged("DlyCorpName");
                }

            }
        }
        #endregion

        /// <summary>
        /// DlyFormList must be created before LoadDlyForms, which only appends to it.
        /// ShoplistBinding must already be assigned whenever the main window has a selected shop,
        /// because its item is set directly.
        /// </summary>
        public void Initialize()
        {
            DlyFormList = new ObservableCollection<string>();
            LoadDlyForms();

            MainWindowViewModel mainViewModel = MainWindow.GetCurrentViewModel();
            if (mainViewModel.ShopsBinding.ShoplistSelectedItem != null)
            {
                ShoplistBinding.ShoplistSelectedItem = mainViewModel.ShopsBinding.ShoplistSelectedItem;
            }
        }

        /// <summary>
        /// 加载快递单列表
        /// </summary>
        public void LoadDlyForms()
        {
            // Only forms with MdType.Default are listed, so an import can only apply a
            // default-type form. Calling this again without clearing the list adds the names a
            // second time.
            List<UserDlyFormsInfo> list = _bllUserDlyForms.GetList();
            if (list.Count <= 0)
            {
                return;
            }

            foreach (UserDlyFormsInfo item in list)
            {
                if (item.MdType == (int)MdType.Default)
                {
                    DlyFormList.Add(item.FormName);
                }
            }

            return;
        }

        /// <summary>
        /// 已选择的快递单变化
        /// </summary>
        private void DlyFormChanged()
        {
            // Looks up the newly selected form by name and shows its courier company name.
            UserDlyFormsInfo user = _bllUserDlyForms.GetDlyByName(SelectedDlyForm);
            DlyCorpName = user.DlyCorpName;
        }

        /// <summary>
        /// 示例
        /// </summary>
        private void ShowModel()
        {
            ProcessStartInfo pro = new ProcessStartInfo();
            string exl = System.IO.Path.GetTempPath();
            // The sample file must exist under SysConfig.DocPath; otherwise the user is told and
            // nothing is opened.
            string source = System.IO.Path.Combine(SysConfig.DocPath, "订单导入示例2003版.xls");
            if (!System.IO.File.Exists(source))
            {
                MessageBoxHelper.ShowMessage("未找到以下文件:\r\n订单导入示例2003版.xls", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            exl = System.IO.Path.Combine(exl, "订单导入示例2003版.xls");
            // An existing temp copy is reused, not refreshed, so later changes to the source file
            // won't show until that copy is deleted.
            if (!System.IO.File.Exists(exl))
            {
                System.IO.File.Copy(source, exl, true);
            }

            pro.FileName = exl;
            try
            {
                // Any failure to launch the file is shown to the user instead of being thrown.
                Process.Start(pro);
            }
            catch (Exception exp)
            {
                MessageBoxHelper.ShowMessage(exp.Message, "系统提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        private void OpenExcel()
        {
            // Configure open file dialog box
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "EXCEL文件(*.xls)|*.xls"; // Filter files by extension
            dlg.RestoreDirectory = true;
            dlg.FilterIndex = 1;
            // Show open file dialog box
            if (dlg.ShowDialog()==true)
            {
                // Any path containing ".xls" is accepted, including names such as ".xlsx" ones.
                if (dlg.FileName.Contains(".xls"))
                {
                    FileName = dlg.FileName;
                }
                else
                {
                    MessageBox.Show("请选择EXCEL文件");
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                MessageBoxHelper.ShowMessage("请选择EXCEL", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                // Moving the file onto its own path serves as a check; any exception is reported
                // as the file being open in another program, and the import stops.
                File.Move(FileName, FileName);
            }
            catch (Exception)
            {
                MessageBoxHelper.ShowMessage("文件已经打开不能导入，请关闭文件后再试", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (string.IsNullOrEmpty(SelectedDlyForm))
            {
                MessageBoxHelper.ShowMessage("请选择快递单模式", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            LoginInfo shop = ShoplistBinding.ShoplistSelectedItem;
            if (shop == null)
            {
                MessageBoxHelper.ShowMessage("请先添加店铺", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The task is created and started without being awaited, so this method returns at
            // once while the progress window stays open until the task closes it.
            ProgressWindow waitWin = new ProgressWindow("正在导入订单列表...");
            waitWin.Show();

            Task t = new Task(delegate(){
                // rowCount counts every row read, header included; updateCnt counts trades
                // updated; skipCnt counts rows deliberately left alone.
                int rowCount = 0;
                int updateCnt = 0;
                int skipCnt = 0;
                try
                {
                    using (var stream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                    {
                        HSSFWorkbook workbook = new HSSFWorkbook(stream);
                        HSSFSheet sheet = (HSSFSheet)workbook.GetSheetAt(0);
                        IEnumerator rows = sheet.GetRowEnumerator();
                        while (rows.MoveNext())
                        {
                            HSSFRow row = (HSSFRow)rows.Current;
                            // The first row is the header. NPOI's LastCellNum is one past the last
                            // cell index, so 2 means exactly two columns. Any other width closes
                            // the progress window and ends the task before any trade is touched.
                            if (rowCount == 0)
                            {
                                if (row.LastCellNum != 2)
                                {
                                    waitWin.CloseWin();
                                    MessageBoxHelper.ShowMessage(win, "导入文件格式不正确，请参照示例文件", "系统提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    return;
                                }

                                rowCount = rowCount + 1;
                                continue;
                            }

                            // Column 0 holds the trade number and column 1 the bill number. A row
                            // with an empty trade number counts as skipped.
                            string tradeNo = ExcelCellReader.GetCellText(row, 0);
                            string dlyBillNo = ExcelCellReader.GetCellText(row, 1);
                            if (string.IsNullOrEmpty(tradeNo))
                            {
                                rowCount = rowCount + 1;
                                skipCnt = skipCnt + 1;
                                continue;
                            }

                            // Trades are matched within the selected shop by the trimmed trade
                            // number. An unmatched row is counted in the total but neither updated
                            // nor skipped, so it is missing from both figures in the result.
                            TradeInfo data = _bllTrade.GetByTradeNo(shop.ShopId, tradeNo.Trim());
                            if (data == null)
                            {
                                rowCount = rowCount + 1;
                                continue;
                            }

                            // Without replace mode, a trade whose current form resolves to an
                            // MdType.DzMd form is skipped.
                            if (!string.IsNullOrEmpty(data.DlyForm) && !IsReplace)
                            {
                                UserDlyFormsInfo user = _bllUserDlyForms.GetDlyByName(data.DlyForm);
                                if (user != null && user.MdType == (int)MdType.DzMd)
                                {
                                    rowCount = rowCount + 1;
                                    skipCnt = skipCnt + 1;
                                    continue;
                                }
                            }

                            // Without replace mode, any trade that already has a bill number is
                            // skipped; replace mode bypasses both checks.
                            if (!IsReplace)
                            {
                                if (!string.IsNullOrEmpty(data.DlyBillNo))
                                {
                                    rowCount = rowCount + 1;
                                    skipCnt = skipCnt + 1;
                                    continue;
                                }
                            }

                            // The bill number is written as read from the sheet, without trimming,
                            // even when it is empty.
                            ApplyDlyBill(data, dlyBillNo);
                            updateCnt = updateCnt + 1;
                            rowCount = rowCount + 1;
                        }
                        
                        waitWin.CloseWin();
                        string result = "";
                        if (updateCnt > 0)
                        {
                            // rowCount - 1 removes the header from the total. For example, a
                            // header plus 4 rows with 2 updated and 2 skipped gives rowCount 5 and
                            // "共4条，成功导入2条，未导入2条"; the skip message replaces the update-only one.
                            result = string.Format("共{0}条，成功导入{1}条", rowCount - 1, updateCnt);
                        }

                        if (skipCnt > 0)
                        {
                            result = string.Format("共{0}条，成功导入{1}条，未导入{2}条", rowCount - 1, updateCnt, skipCnt);
                        }

                        MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), result, "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                catch (Exception exp)
                {
                    // The error message reports the counts reached before the failure. Rows
                    // already passed to Update are not rolled back here.
                    waitWin.CloseWin();
                    MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), string.Format("导入文件获取数据发生错误,请检查数据是否符合标准\r\n错误消息:{0}\r\n共{1}条，成功导入{2}条",
                                                                          exp.Message, rowCount - 1, updateCnt), "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            });

            t.Start();

        }


        /// <summary>
        /// The selected form is looked up again for every row. If it is not found, the trade is
        /// still passed to Update with its fields unchanged.
        /// </summary>
        private void ApplyDlyBill(TradeInfo data, string dlyBillNo)
        {
            UserDlyFormsInfo user = _bllUserDlyForms.GetDlyByName(SelectedDlyForm);
            if (user != null)
            {
                // Sets the courier name, the bill number, the courier code (DlyCorpTBCode) and the
                // form name together, so the trade always ends up referring to the chosen form.
                data.DlyCorp = user.DlyCorpName;
                data.DlyBillNo = dlyBillNo;
                data.DlyCorpCode = user.DlyCorpTBCode;
                data.DlyForm = SelectedDlyForm;
            }
            _bllTrade.Update(data);
        }
    }
}
