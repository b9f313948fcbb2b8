/*
 * Downloads an installer executable from a fixed address into the application's base directory,
 * shows progress through bound properties, and starts the file once it is complete.
 * SaveCommandExecute first sends a request only to read the content length, which sets Maximum and
 * _totalLength, then disables the view and starts the BackgroundWorker. DoWork runs
 * WebClient.DownloadFile on a separate task and polls the file's size on disk every half second,
 * reporting the byte count as the progress value. RunWorkerCompleted re-enables the view and, when
 * the file reached the expected size, starts it and closes the dialog with a true result.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public class DownLoadNewCainiaoViewModel : ZenmetraViewModel
    {
        #region 定义变量
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 线上下载地址
        /// </summary>
        private static readonly string _onlinePath = "http://downloads.example/files/cainiao_services.exe";
        /// <summary>
        /// 保存路径
        /// </summary>
        private string _savePath;
        /// <summary>
        /// 下载文件的目录
        /// </summary>
        private readonly string _downloadDirectory = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// 文件总大小
        /// </summary>
        private int _totalLength;
        /// <summary>
        /// 下载完成
        /// </summary>
        private bool _downloadCompleted;
        /// <summary>
        /// Handlers are attached once in the constructor; RunWorkerAsync throws
        /// InvalidOperationException if called again while a previous run is still busy.
        /// </summary>
        private BackgroundWorker _downloadFileWorker = null;
        /// <summary>
        /// Window whose DialogResult is set to true after the downloaded file is started.
        /// </summary>
        private Window _win;

        #endregion

        public DownLoadNewCainiaoViewModel(Window win)
        {
            _win = win;
            Enable = true;
            _downloadFileWorker = new BackgroundWorker();
            // Without this, the ReportProgress calls in DoWork would throw
            // InvalidOperationException.
            _downloadFileWorker.WorkerReportsProgress = true;
            _downloadFileWorker.DoWork += DownloadFileWorker_DoWork;
            _downloadFileWorker.ProgressChanged += DownloadFileWorker_ProgressChanged;
            _downloadFileWorker.RunWorkerCompleted += DownloadFileWorker_RunWorkerCompleted;
        }

        #region 属性
        private int _maximum;
        /// <summary>
        /// Expected file size in bytes, used as the upper bound for PValue.
        /// </summary>
        public int Maximum
        {
            get { return _maximum; }
            set { if (_maximum != value) { _maximum = value; RaisePropertyChanged("Maximum"); } }
        }
        private bool _enable;
        public bool Enable
        {
            get { return _enable; }
            set { if (_enable != value) { _enable = value; RaisePropertyChanged("Enable"); } }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { if (_title != value) { _title = value; RaisePropertyChanged("Title"); } }
        }
        private string _text;
        public string Text
        {
            get { return _text; }
            set { if (_text != value) { _text = value; RaisePropertyChanged("Text"); } }
        }
        private int _pValue;
        /// <summary>
        /// Holds a byte count, not a percentage: ProgressChanged copies the downloaded file size
        /// into it.
        /// </summary>
        public int PValue
        {
            get { return _pValue; }
            set { if (_pValue != value) { _pValue = value; RaisePropertyChanged("PValue"); } }
        }
        #endregion

        #region 方法
        protected override void SaveCommandExecute(Window win)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_onlinePath);
            request.Method = "GET";
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            // ContentLength is -1 when the server sends no length, so _totalLength becomes -1 and
            // DoWork returns at once; lengths above int.MaxValue make Convert.ToInt32 throw
            // OverflowException.
            _totalLength = Convert.ToInt32(response.ContentLength);
            Maximum = _totalLength;
            // Only the headers are used here; the body is fetched separately by WebClient in
            // DoWork.
            response.Close();

            if (!Directory.Exists(_downloadDirectory))
            {
                Directory.CreateDirectory(_downloadDirectory);
            }

            Enable = false;
            Text = "已经开始下载";
            PValue = 0;
            _downloadFileWorker.RunWorkerAsync();
        }
        #endregion

        #region 后台下载
        private void DownloadFileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bar is filled to the full size whether or not the download succeeded.
            PValue = _totalLength;
            Text = "已经完成下载";
            Enable = true;

            //下载完成，运行安装程序
            if (_downloadCompleted)
            {
                try
                {
                    System.Diagnostics.Process.Start(_savePath);//第三方运行程序
                    // Setting DialogResult closes a window shown with ShowDialog; on a window not
                    // shown that way it throws, which the catch below logs.
                    _win.DialogResult = true;
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("菜鸟升级失败", ex);
                }
            }
        }
        private void DownloadFileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // DoWork passes the downloaded byte count here, not a 0–100 value; zero is skipped so
            // the start message stays until the file appears.
            int percentage = e.ProgressPercentage;
            if (percentage > 0)
            {
                PValue = percentage;
                Text = string.Format("已下载：{0}/{1}", FormateFileSizeToString(percentage), FormateFileSizeToString(_totalLength));
            }
        }
        /// <summary>
        /// 文件下载 后台 方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadFileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Action downloadFile = null;
            // A zero or unknown length skips the download, but RunWorkerCompleted still runs.
            if (_totalLength <= 0)
            {
                return;
            }

            // BaseDirectory ends with a directory separator, so plain concatenation places the
            // file inside it.
            _savePath = _downloadDirectory + "cainiao_services.exe";

            //下载最新文件
            downloadFile = new Action(() =>
            {
                try
                {
                    new WebClient().DownloadFile(_onlinePath, _savePath);
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("菜鸟升级下载失败", ex);
                    _downloadCompleted = false;
                }
            });

            // The download runs on its own task so this worker thread stays free to poll the file
            // size.
            Task downloadTask = Task.Factory.StartNew(downloadFile);
            int tempPercentage = 0;
            // For example, with a total of 3,000,000 bytes the loop stops once the file on disk
            // reaches 3,000,000, or earlier if the task finishes first.
            do
            {
                Thread.Sleep(500);
                tempPercentage = GetFilePercentage(_savePath);
                _downloadFileWorker.ReportProgress(tempPercentage, "");
            }
            while (tempPercentage < _totalLength && !downloadTask.IsCompleted);

            // Success is judged by the size on disk, not by the task's result.
            _downloadCompleted = GetFilePercentage(_savePath) >= _totalLength;
        }

        #endregion

        #region private 方法
        /// <summary>
        /// 获取已下载文件的大小
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        private int GetFilePercentage(string savePath)
        {
            // Any exception while reading the size counts as zero bytes.
            try
            {
                if (File.Exists(savePath))
                {
                    FileInfo file = new FileInfo(savePath);

                    // Sizes above int.MaxValue make Convert.ToInt32 throw, which the catch also
                    // turns into 0.
                    return Convert.ToInt32(file.Length);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// 格式化文件大小至带单位的数据
        /// </summary>
        /// <param name="aSize">文件大小</param>
        /// <returns>格式化后的字符串</returns>
        private string FormateFileSizeToString(double aSize)
        {
            string[] strUnits = new string[6];//大小单位
            strUnits[0] = "b";
            strUnits[1] = "k";
            strUnits[2] = "M";
            strUnits[3] = "G";
            strUnits[4] = "T";
            strUnits[5] = "P";

            int i = 0;
            double tempSize = aSize;
            string fileSize;

            // Divides by 1024 until the value drops below 1024, moving up one unit each time; for
            // example, 1,572,864 becomes 1536 and then 1.5, with i = 2, giving "1.5M".
            while ((tempSize >= 1024))
            {
                tempSize /= 1024;
                i += 1;
            }
            fileSize = Math.Round(tempSize, 2) + strUnits[i];

            return fileSize;
        }

        #endregion
    }
}
