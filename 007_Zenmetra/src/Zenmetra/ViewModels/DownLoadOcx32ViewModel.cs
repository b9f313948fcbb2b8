using System;
using DevExpress.Mvvm;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using log4net;
using System.Reflection;

namespace Zenmetra.ViewModels
{
    public class DownLoadOcx32ViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// OCX文件总大小
        /// </summary>
        private int fileAllSize = 0;

        /// <summary>
        /// 当前日志
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string OcxUrl = "Files/Ocx/ZenmetraClient32.ocx";
        private readonly string OcxFilePath = AppDomain.CurrentDomain.BaseDirectory + "Plugin";
        private BackgroundWorker worker = null;
        //文件路径全称
        private string Filename = "";

        private bool IsSuccess = false;
        private Window _win;

        /// <summary>
        /// 进度条最大
        /// </summary>
        private int _Maximum = 0;
        public int Maximum
        {
            get { return _Maximum; }
            set
            {
                if (_Maximum != value)
                {
                    _Maximum = value;
                    RaisePropertyChanged("Maximum");
                }
            }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        private bool _Enable = false;
        public bool Enable
        {
            get { return _Enable; }
            set
            {
                if (_Enable != value)
                {
                    _Enable = value;
                    RaisePropertyChanged("Enable");
                }
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string _Title = "";
        public string Title
        {
            get { return _Title; }
            set
            {
                if (value != _Title)
                {
                    _Title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 状态内容
        /// </summary>
        private string _Text = "";
        public string Text
        {
            get { return _Text; }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// 初始值
        /// </summary>
        private int _PValue = 0;
        public int PValue
        {
            get { return _PValue; }

            set
            {
                if (_PValue != value)
                {
                    _PValue = value;
                    RaisePropertyChanged("PValue");
                }
            }
        }


        /// <summary>
        /// The download runs on a worker that reports progress; win is closed with true when the
        /// file has been written.
        /// </summary>
        public DownLoadOcx32ViewModel(Window win)
        {
            _win = win;
            worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            Enable = true;
        }

        protected override void SaveCommandExecute(Window win)
        {
            //获取远程服务器ocx文件大小
            HttpWebRequest hwq2;
            HttpWebResponse hwp2;
            hwq2 = (HttpWebRequest)WebRequest.Create(OcxUrl);
            hwq2.Method = "HEAD";
            hwp2 = (HttpWebResponse)hwq2.GetResponse();
            fileAllSize = Convert.ToInt32(hwp2.ContentLength);//文件总大小
            Maximum = fileAllSize;
            hwp2.Close();

            bool isExit = Directory.Exists(OcxFilePath);
            if (!isExit)
            {
                Directory.CreateDirectory(OcxFilePath);
            }

            this.Enable = false;
            this.Text = "";
            this.PValue = 0;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 工作后台线程初始化方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Action action = null;
            int value = 0;
            if (fileAllSize <= 0)
            {
                return;
            }
            Filename = OcxFilePath + "\\ZenmetraClient32.ocx";
            if (action == null)
            {
                action = () =>
                {
                    try
                    {
                        WebClient mywebClient = new WebClient();

                        mywebClient.DownloadFile(OcxUrl, Filename);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("OCX32位启动出现异常,下载OCX失败:", ex);
                        IsSuccess = false;
                    }
                };
            }
            Task.Factory.StartNew(action);
            while (true)
            {
                Thread.Sleep(500);
                //下载进度条
                value = GetFile(Filename);
                worker.ReportProgress(value, "");
                //下载完成，退出线程
                if (value >= fileAllSize)
                {
                    IsSuccess = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 获取已下载文件的大小
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private int GetFile(string filename)
        {
            int value = 0;
            try
            {
                FileInfo myFileInfo = new FileInfo(filename);
                value = 0;
                bool isExit = File.Exists(filename);
                if (isExit)
                {
                    value = Convert.ToInt32(myFileInfo.Length);
                }
            }
            catch (Exception)
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// 返回的文件大小，字符串形式的
        /// </summary>
        /// <param name="tsize"></param>
        /// <returns></returns>
        private string Bit2Capitated(double tsize)
        {
            string[] tdanwei = new string[] { "byte", "K", "M", "G", "KB", "T" };
            double dwVaue = 1024.00;
            int i;
            string result = "";
            for (i = 0; tsize >= dwVaue; i++)
            {
                tsize = tsize / dwVaue;
            }
            result = Math.Round(tsize, 2) + tdanwei[i];
            return result;
        }

        /// <summary>
        /// 当线程工作完成后该方法自动触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.PValue = fileAllSize;
            Text = "加载外挂程序...";
            Enable = true;

            if (!IsSuccess)
            {
                return;
            }

            try
            {
                Process.Start(Filename);
                _win.DialogResult = true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("OCX32位启动出现异常,直接启动Asktao.exe程序异常:", ex);
            }
        }

        /// <summary>
        /// 监测进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int value = e.ProgressPercentage;

            if (value > 0)
            {
                this.PValue = value;
                Text = string.Format("加载:{0}/{1}", Bit2Capitated(value), Bit2Capitated(fileAllSize));
            }

        }

    }
}
