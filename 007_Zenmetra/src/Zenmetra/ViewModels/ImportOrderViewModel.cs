/*
 * Imports trade orders from the first sheet of a user-chosen .xls workbook for a view model behind
 * an import window. The user picks a file through OpenFileCommand, or opens a blank template
 * through OpenExcelCommand. The save command then starts a background thread that reads the
 * workbook with NPOI, checks trade numbers, and builds TradeInfo objects that each hold a list of
 * OrderInfo lines, handing them to a shared Trade instance. Progress, status text, visibility and
 * the OK button are notifying properties, which ViewState switches between idle and processing at
 * every exit of the import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Utility;
using System.Windows;
using NPOI.HSSF.UserModel;
using DevExpress.Mvvm;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Dialogs;
using StringOperations;

namespace Zenmetra.ViewModels
{
    public class ImportOrderViewModel : ZenmetraViewModel
    {

        #region Fields

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string _filePath;
        /// <summary>
        /// Static, so every instance of this view model shares one Trade object; DoProcess passes
        /// the finished trade list to its Add method.
        /// </summary>
        private static readonly Trade _trade = new Trade();
        /// <summary>
        /// True from the start of an import until ViewState returns to idle; it is a plain field,
        /// so changes to it raise no PropertyChanged notification.
        /// </summary>
        public bool IsProcessing;

        #endregion

        #region Properties

        private Visibility _filePathVisibility;
        public Visibility FilePathVisibility
        {
            get { return _filePathVisibility; }
            set
            {
                // Each setter in this region raises PropertyChanged only when the value really
                // changes, and names the property as a string literal, so renaming a property
                // means updating that string too.
                if (_filePathVisibility != value)
                {
                    _filePathVisibility = value;
                    RaisePropertyChanged("FilePathVisibility");
                }
            }
        }

        private Visibility _progressBarVisibility;
        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                if (_progressBarVisibility != value)
                {
                    _progressBarVisibility = value;
                    RaisePropertyChanged("ProgressBarVisibility");
                }
            }
        }

        private bool _btnOKEnabled;
        public bool BtnOKEnabled
        {
            get { return _btnOKEnabled; }
            set
            {
                if (_btnOKEnabled != value)
                {
                    _btnOKEnabled = value;
                    RaisePropertyChanged("BtnOKEnabled");
                }
            }
        }

        /// <summary>
        /// Set by DoProcess after the checking pass to the header row plus the number of rows that
        /// carry a trade number.
        /// </summary>
        private int _progressBarMaximum;
        public int ProgressBarMaximum
        {
            get { return _progressBarMaximum; }
            set
            {
                if (_progressBarMaximum != value)
                {
                    _progressBarMaximum = value;
                    RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }

        private int _progressBarValue;
        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                if (_progressBarValue != value)
                {
                    _progressBarValue = value;
                    RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }

        }

        /// <summary>
        /// Filled by OpenFile; SaveCommandExecute refuses to start an import while it is null or
        /// empty.
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    RaisePropertyChanged("FilePath");
                }
            }
        }
        #endregion

        public ImportOrderViewModel()
        {
            OpenFileCommand = new DelegateCommand(OpenFile);
            OpenExcelCommand = new DelegateCommand(OpenExcel);
        }

        #region Methods
        public void Init()
        {
            // Puts the view into idle mode with the OK button enabled and IsProcessing cleared.
            ViewState(0, false);
        }


        #endregion

        #region Commands

        private DelegateCommand _openFileCommand;
        public DelegateCommand OpenFileCommand
        {
            get { return _openFileCommand; }
            set
            {
                _openFileCommand = value;
            }
        }

        private DelegateCommand _openExcelCommand;
        public DelegateCommand OpenExcelCommand
        {
            get { return _openExcelCommand; }
            set
            {
                _openExcelCommand = value;
            }
        }

        #endregion

        #region Command Methods

        private void OpenFile()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Only .xls is offered because ProcessData parses the file with HSSFWorkbook, which
            // reads the older binary Excel format.
            openFileDialog.Filter = "Excel Files (.xls)|*.xls";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;
            bool? userClickedOK = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; cancelling or closing the dialog leaves FilePath
            // unchanged.
            if (userClickedOK == true)
            {
                FilePath = openFileDialog.FileName;
            }
        }

        private void OpenExcel()
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            string strTempPath = System.IO.Path.GetTempPath();
            string strPath = System.IO.Path.Combine(Utility.SysConfig.DocPath, "订单模板.xls");
            if (File.Exists(strPath))
            {
                string strLocation = Path.Combine(strTempPath, "订单模板.xls");
                // The template is copied only when no temp copy exists yet, so a copy left from an
                // earlier run, edits included, is opened instead of a fresh one.
                if (!File.Exists(strLocation))
                {
                    File.Copy(strPath, strLocation, true);
                }
                processStartInfo.FileName = strLocation;
                // Launch failures are reported in a message box rather than thrown, so the command
                // never propagates an exception.
                try
                {
                    Process.Start(processStartInfo);
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有模板文件, 请检查确定.", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // The import runs on its own thread so the window stays responsive; progress and
                // status are pushed back through properties and the dispatcher.
                if (!string.IsNullOrEmpty(FilePath))
                {
                    ThreadStart start = new ThreadStart(ProcessData);
                    Thread th = new Thread(start);
                    // A background thread does not keep the process alive, so closing the
                    // application mid-import ends it.
                    th.IsBackground = true;
                    th.Start();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请选择订单 Excel文件.", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Concat("导入文件出错!", ex.Message));
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }
        private void ProcessData()
        {
            try
            {
                // Switches to processing mode before the file is opened, so the OK button is
                // already disabled while the workbook loads.
                ViewState(1, false);
                // Opened read-only; the stream stays open until DoProcess returns and is then
                // disposed by the using block.
                using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    HSSFWorkbook wk = new HSSFWorkbook(fs);
                    DoProcess(wk);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(string.Concat("导入文件出错!", ex.Message));
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                SetStatus(ex.Message);
                ViewState(0, false);
            }
        }
        /// <summary>
        /// Runs two passes over the first sheet: the first validates trade numbers and finds
        /// duplicates, the second builds the trades. Any early return resets the view to idle with
        /// OK enabled so the user can retry.
        /// </summary>
        private void DoProcess(HSSFWorkbook wk)
        {
            SetStatus("开始导入,具体结果要看表格...");
            Thread.Sleep(1000);

            HSSFSheet sheet = (HSSFSheet)wk.GetSheetAt(0);
            System.Collections.IEnumerator rows = sheet.GetRowEnumerator();

            // Serves both as a header flag, since the first row the enumerator returns is skipped,
            // and as a counter of rows with a trade number.
            int count = 0;
            List<String> tradeList = new List<String>();
            List<String> repeatList = new List<String>();
            while (rows.MoveNext())
            {
                if (count == 0)
                {
                    count++;
                    continue;
                }
                HSSFRow row = (HSSFRow)rows.Current;
                // A row with no trade number is allowed only when column 1 is also empty, marking
                // it as a continuation line; a row with a buyer but no trade number aborts the
                // whole import.
                if (row.GetCell(0) == null || string.IsNullOrEmpty(row.GetCell(0).ToString()))
                {
                    if (row.GetCell(1) == null || string.IsNullOrEmpty(row.GetCell(1).ToString()))
                    {
                        continue;
                    }
                    MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "订单号不能为空.", "提示", MessageBoxButton.OK, MessageBoxImage.Question);
                    SetStatus("订单号不能为空.");
                    ViewState(0, false);
                    return;
                }
                // Each trade number is recorded once in tradeList; a second sighting puts it in
                // repeatList, which itself never holds duplicates.
                if (tradeList.Contains(row.GetCell(0).ToString()))
                {
                    if (!repeatList.Contains(row.GetCell(0).ToString()))
                    {
                        repeatList.Add(row.GetCell(0).ToString());
                    }
                }
                else
                {
                    tradeList.Add(row.GetCell(0).ToString());
                }
                count++;
            }

            if (repeatList.Count > 0)
            {
                string str = string.Empty;
                foreach (string s in repeatList)
                {
                    // Builds "A,B," and the Substring below drops the trailing comma; repeatList
                    // is non-empty here, so the length is at least two.
                    str = string.Concat(str, s, ",");
                }
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), string.Format("检测到重复记录：{0}", str.Substring(0, str.Length - 1)), "提示", MessageBoxButton.OK, MessageBoxImage.Question);
                SetStatus("导入取消.");
                ViewState(0, false);
                return;
            }

            SetStatus("检查完成,正在导入...");
            Thread.Sleep(500);
            // Example: a header plus two rows with trade numbers and one continuation row gives a
            // maximum of 3.
            ProgressBarMaximum = count;

            List<TradeInfo> xList = new List<TradeInfo>();
            List<OrderInfo> yList = null;
            count = 0;
            TradeInfo x = null;
            OrderInfo y = null;
            // A fresh enumerator is needed because the first pass has exhausted the previous one.
            rows = sheet.GetRowEnumerator();
            SetStatus("正在导入记录...");
            while (rows.MoveNext())
            {
                if (count == 0)
                {
                    count++;
                    continue;
                }
                HSSFRow row = (HSSFRow)rows.Current;
                // A row counts only if it has a trade number, a buyer, or an item title in column
                // 13; fully blank rows are skipped.
                bool hasData;
                if (row.GetCell(0) != null && !string.IsNullOrEmpty(row.GetCell(0).ToString()))
                {
                    hasData = true;
                }
                else if (row.GetCell(1) != null && !string.IsNullOrEmpty(row.GetCell(1).ToString()))
                {
                    hasData = true;
                }
                else
                {
                    hasData = row.GetCell(13) != null && !string.IsNullOrEmpty(row.GetCell(13).ToString());
                }
                if (!hasData)
                {
                    continue;
                }
                // Continuation rows that appear before any trade row has been read have no trade
                // to attach to and are dropped.
                if (x == null && (row.GetCell(0) == null || string.IsNullOrEmpty(row.GetCell(0).ToString())))
                {
                    continue;
                }

                y = new OrderInfo();
                double cash = 0.0;
                // A row without a trade number is a further item line of the current trade. Its
                // money (price × quantity) minus its discount is added to the trade totals.
                // Example: price 10.5, quantity 2 and discount 1 give money 21, which adds 20 to
                // each total.
                if (row.GetCell(0) == null || string.IsNullOrEmpty(row.GetCell(0).ToString()))
                {
                    // If column 13 exists, its text is cut to at most 255 characters and appended
                    // after a comma; a missing cell appends nothing.
                    x.GoodsTitle = string.Concat(x.GoodsTitle, row.GetCell(13) == null ? "" : string.Concat(",", TextHelpers.TruncateText(row.GetCell(13).ToString(), 255, true)));
                    if (row.GetCell(16) != null && !string.IsNullOrEmpty(row.GetCell(16).ToString()))
                    {
                        x.GoodsAmount = x.GoodsAmount + Convert.ToInt32(row.GetCell(16).ToString());
                    }
                    double money = (row.GetCell(15) == null || string.IsNullOrEmpty(row.GetCell(15).ToString()) ? 0.00 : Convert.ToDouble(row.GetCell(15).ToString())) * (row.GetCell(16) == null || string.IsNullOrEmpty(row.GetCell(16).ToString()) ? 0 : Convert.ToInt32(row.GetCell(16).ToString()));
                    x.GoodsMoney = x.GoodsMoney + money;
                    if (row.GetCell(17) != null && !string.IsNullOrEmpty(row.GetCell(17).ToString()))
                    {
                        cash = Convert.ToDouble(row.GetCell(17).ToString());
                    }
                    x.TotalCash = x.TotalCash + (money - cash);
                    x.PayFeeTotal = x.PayFeeTotal + (money - cash);
                    x.SellerRecvRefund = x.SellerRecvRefund + (money - cash);
                }
                else
                {
                    // A new trade number closes the previous trade by attaching its collected
                    // order lines and adding it to xList.
                    if (x != null)
                    {
                        x.Orders = yList;
                        xList.Add(x);
                    }
                    x = new TradeInfo();
                    yList = new List<OrderInfo>();

                    x.TradeNo = row.GetCell(0).ToString();
                    // ShopId -100 and Source 1 are fixed for every imported trade.
                    x.ShopId = -100;
                    x.BuyerIdent = row.GetCell(1) == null ? "" : row.GetCell(1).ToString();
                    if (row.GetCell(2) != null && !string.IsNullOrEmpty(row.GetCell(2).ToString()))
                    {
                        x.PostFee = Convert.ToDouble(row.GetCell(2).ToString());
                    }
                    x.BuyerRemark = row.GetCell(3) == null ? "" : row.GetCell(3).ToString();
                    x.ReceiverName = row.GetCell(4) == null ? "" : row.GetCell(4).ToString();
                    x.ReceiverState = row.GetCell(5) == null ? "" : row.GetCell(5).ToString();
                    x.ReceiverCity = row.GetCell(6) == null ? "" : row.GetCell(6).ToString();
                    x.ReceiverDistrict = row.GetCell(7) == null ? "" : row.GetCell(7).ToString();
                    x.ReceiverAddress = row.GetCell(8) == null ? "" : row.GetCell(8).ToString();
                    x.ReceiverZip = row.GetCell(9) == null ? "" : row.GetCell(9).ToString();
                    x.ReceiverMobile = row.GetCell(10) == null ? "" : row.GetCell(10).ToString();
                    x.ReceiverPhone = row.GetCell(11) == null ? "" : row.GetCell(11).ToString();
                    x.SellerRemark = row.GetCell(12) == null ? "" : row.GetCell(12).ToString();
                    x.GoodsTitle = row.GetCell(13) == null ? "" : row.GetCell(13).ToString();
                    if (row.GetCell(16) != null && !string.IsNullOrEmpty(row.GetCell(16).ToString()))
                    {
                        x.GoodsAmount = Convert.ToInt32(row.GetCell(16).ToString());
                    }
                    // Missing or empty price or quantity count as zero, so the goods money is zero
                    // unless both cells are filled.
                    x.GoodsMoney = (row.GetCell(15) == null || string.IsNullOrEmpty(row.GetCell(15).ToString()) ? 0.00 : Convert.ToDouble(row.GetCell(15).ToString())) * (row.GetCell(16) == null || string.IsNullOrEmpty(row.GetCell(16).ToString()) ? 0 : Convert.ToInt32(row.GetCell(16).ToString()));
                    if (row.GetCell(17) != null && !string.IsNullOrEmpty(row.GetCell(17).ToString()))
                    {
                        cash = Convert.ToDouble(row.GetCell(17).ToString());
                    }
                    // The post fee in column 2 is stored but not included in these totals, which
                    // are goods money minus the first line's discount.
                    x.TotalCash = x.GoodsMoney - cash;
                    x.PayFeeTotal = x.GoodsMoney - cash;
                    x.SellerRecvRefund = x.GoodsMoney - cash;
                    x.Source = 1;
                    x.CreateTime = DateTime.Now;
                }

                y.ItemName = row.GetCell(13) == null ? "" : row.GetCell(13).ToString();
                // OrderNo is derived from the item name alone, so two lines with the same name get
                // the same OrderNo.
                y.OrderNo = Utility.Security.GetMD5String(y.ItemName);
                y.StockAttr = row.GetCell(14) == null ? "" : row.GetCell(14).ToString();
                if (row.GetCell(15) != null && !string.IsNullOrEmpty(row.GetCell(15).ToString()))
                {
                    y.DealPrice = Convert.ToDouble(row.GetCell(15).ToString());
                }
                if (row.GetCell(16) != null && !string.IsNullOrEmpty(row.GetCell(16).ToString()))
                {
                    y.DealCount = Convert.ToInt32(row.GetCell(16).ToString());
                }
                if (row.GetCell(17) != null && !string.IsNullOrEmpty(row.GetCell(17).ToString()))
                {
                    y.DiscountFee = Convert.ToDouble(row.GetCell(17).ToString());
                }
                yList.Add(y);
                // Invoke runs ProgressBarShow on the UI thread and waits for it, so progress
                // updates happen one per imported line.
                MainWindow.GetInstance().Dispatcher.Invoke(new ThreadStart(ProgressBarShow), new object[0]);
            }

            // The last trade has no following trade row to close it, so it is attached and added
            // here.
            if (x != null)
            {
                x.Orders = yList;
                xList.Add(x);
                MainWindow.GetInstance().Dispatcher.Invoke(new ThreadStart(ProgressBarShow), new object[0]);
            }

            if (xList.Count == 0)
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "没有可导入的订单.", "提示", MessageBoxButton.OK, MessageBoxImage.Question);
                SetStatus("没有可导入的订单.");
                ViewState(0, false);
                return;
            }

            // Reached only when at least one trade was built; the whole list is passed in one
            // call.
            _trade.Add(xList);
            // Idle with done set to true leaves the OK button disabled after a successful import.
            this.ViewState(0, true);
            SetStatus("导入成功！");
        }
        /// <summary>
        /// Takes an object and stores its ToString() text, so callers may pass either strings or
        /// exception messages.
        /// </summary>
        void SetStatus(object o)
        {
            this.Status = o.ToString();
        }

        /// <summary>
        /// Any non-zero state enters processing mode: progress is reset, the bar is shown, the file
        /// path is hidden and OK is disabled. State 0 changes only the OK button and IsProcessing
        /// and leaves both visibilities as they were.
        /// </summary>
        private void ViewState(int state, bool done)
        {
            if (state != 0)
            {
                ProgressBarValue = 0;
                ProgressBarVisibility = Visibility.Visible;
                FilePathVisibility = Visibility.Collapsed;
                BtnOKEnabled = false;
                IsProcessing = true;
            }
            else
            {
                // OK is enabled again after failures or cancellations (done false), and stays
                // disabled after a successful import (done true).
                BtnOKEnabled = !done;
                IsProcessing = false;
            }
        }

        void ProgressBarShow()
        {
            // Advances the bar by one per call; it is called once per imported row and once more
            // for the final trade.
            ProgressBarValue += 1;
        }
        #endregion
    }
}
