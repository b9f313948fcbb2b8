/*
 * Extends the receive-time deadline of a list of trades by a chosen number of days through the
 * Taobao TOP trade receive-time delay request, reporting progress to a WPF view and to a text log.
 * Running the save command clears the log file and starts a background thread, which marshals
 * every progress and status update back to the window's dispatcher. Each trade from a Taobao shop
 * type is sent in one request, and the result is counted as a success or a failure and written to
 * the log. The delay length comes from a selected index that DelaytimeGroup maps to a day count,
 * and the OK button is enabled or disabled through SetBusy.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Collections.Generic;
using Top.Api.Request;
using Top.Api.Response;

using DevExpress.Mvvm;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace TradeDelay
{
    class TradeDelayViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Keeps the trade list and login details for the worker thread, and binds the view-log
        /// link command to opening the log in Notepad.
        /// </summary>
        public TradeDelayViewModel(List<TradeInfo> trades, LoginInfo loginInfo)
        {
            this.Title = (string)title;

            this.loginInfo = loginInfo;
            this.trades = trades;
            LnkViewLogNewCommand = new DelegateCommand(LnkViewLogNew);
        }

        public DelegateCommand LnkViewLogNewCommand { get; set; }

        /// <summary>
        /// Set to false while ProcessTrades is looping and back to true once every trade has been
        /// visited.
        /// </summary>
        public bool IsReady = true;
        /// <summary>
        /// Restores the idle view: it hides the progress area and re-enables the OK button through
        /// SetBusy(0).
        /// </summary>
        public void HideProgress()
        {
            ProgressVisibility = Visibility.Collapsed;
            SetBusy(0);
        }


        object title = "修改单据提醒时间";

        List<TradeInfo> trades = null;

        public object loginInfo = null;
        int processedCount = 0;

        /// <summary>
        /// The log lives under SysConfig.RootPath, is deleted at the start of each run, and is
        /// appended to by every Writelogtxtfile call.
        /// </summary>
        string logFilePath = Path.Combine(SysConfig.RootPath, "修改备注日志.txt");

        /// <summary>
        /// Index into the fixed day choices that DelaytimeGroup maps to 3, 5, 7 or 10 days.
        /// </summary>
        public int DelaytimeGroupSelectedIndex
        {
            get { return delaytimeGroupSelectedIndex; }
            set
            {
                if (delaytimeGroupSelectedIndex == value)
                    return;

                delaytimeGroupSelectedIndex = value;
                RaisePropertyChanged("DelaytimeGroup");
            }
        }


        /// <summary>
        /// Only decides which completion text is shown at the end of ProcessTrades. It does not
        /// change how trades are processed.
        /// </summary>
        bool isSMS = true;
        public bool IsSMS
        {
            get { return isSMS; }
            set
            {
                if (isSMS == value)
                    return;

                isSMS = value;
                RaisePropertyChanged("IsSMS");
            }

        }
        public string Status
        {
            get { return (string)status; }
            set
            {
                if ((string)status != value)
                {
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        object status;

        public int ProgressBarMaximum
        {
            get { return progressBarMaximum; }
            set
            {
                if (progressBarMaximum != value)
                {
                    progressBarMaximum = value;
                    RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }

        int progressBarMaximum;

        public int ProgressBarValue
        {

            get { return progressBarValue; }
            set
            {
                if (progressBarValue != value)
                {
                    progressBarValue = value;
                    RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        int progressBarValue;

        public System.Windows.Visibility DelayoptionVisibility
        {
            get { return delayoptionVisibility; }
            set
            {
                if (delayoptionVisibility == value)
                    return;
                delayoptionVisibility = value;
                RaisePropertyChanged("DelayoptionVisibility");
            }
        }


        Visibility delayoptionVisibility;        public System.Windows.Visibility ProgressVisibility
        {
            get { return progressVisibility; }
            set
            {
                if (progressVisibility == value)
                    return;
                progressVisibility = value;
                RaisePropertyChanged("ProgressVisibility");
            }
        }


        Visibility progressVisibility;

        bool btnOKEnabled;

        public bool BtnOKEnabled
        {
            get { return btnOKEnabled; }
            set
            {
                if (btnOKEnabled == value)
                    return;
                btnOKEnabled = value;
                RaisePropertyChanged("BtnOKEnabled");
            }
        }

        /// <summary>
        /// Runs ProcessTrades off the UI thread so the window stays responsive. The window is
        /// passed along so the worker can reach its dispatcher.
        /// </summary>
        private void StartWorker(Window win)
        {

            Thread workthread;
            ThreadStart threadstart;
            threadstart = new ThreadStart(delegate
            {
                this.ProcessTrades(win);
            });
            workthread = new Thread(threadstart);
            // As a background thread, it does not keep the process alive if the window is closed
            // mid-run.
            workthread.IsBackground = true;
            workthread.Start();

        }



        /// <summary>
        /// Walks the trades in order and only sends requests for Taobao shop types. Every trade
        /// still advances the progress bar, so the bar ends at trades.Count even when some trades
        /// were skipped.
        /// </summary>
        private void ProcessTrades(Window win)
        {
            Zenmetra.Models.TradeInfo item;
            string buyername;

            string msg;



            ThreadStart threadstart;
            int i = 0;
            int successCount = 0;
            int failCount = 0;

            this.ProgressVisibility = System.Windows.Visibility.Visible;
            DelayoptionVisibility = System.Windows.Visibility.Collapsed;
            // delayDays only feeds the log text. The request itself reads the current selection
            // again through DelaytimeGroup().
            this.delayDays = DelaytimeGroup();
            this.IsReady = false;

            // InitProgress sets bound properties, so it is invoked synchronously on the UI thread
            // before the loop starts.
            threadstart = new ThreadStart(this.InitProgress);
            win.Dispatcher.Invoke(threadstart);

            this.Writelogtxtfile("开始修改单据时间");
            SetBusy(1);

            while (i < trades.Count)
            {
                item = trades[i];
                buyername = item.BuyerName;

                // Trades from other shop types count as neither success nor failure. This is why
                // the success and failure totals can add up to less than the total shown.
                if (ShopTypeInfo.IsTaoBao(item.ShopType))
                {
                    if (Receivetimedelay(item.TradeNo, DelaytimeGroup()))
                        successCount++;
                    else
                        failCount++;
                }

                // Dispatcher.Invoke blocks the worker until this delegate has run, so the captured
                // buyername and counters still hold this iteration's values when they are read.
                threadstart = new System.Threading.ThreadStart(delegate
                {
                    this.ProgressBarValue += 1;
                    this.Status = string.Format("正在处理客户:{0},成功:{1},失败:{2},共：{3}", buyername, successCount, failCount, trades.Count);
                });
                win.Dispatcher.Invoke(threadstart);
                this.processedCount++;
                i++;
            }

            this.IsReady = true;
            this.Writelogtxtfile("修改单据时间结束");

            msg = "修改客户单据完成.";
            // With IsSMS true (its default), the final status also points the user to the log.
            if (IsSMS)
            {
                msg = "修改客户单据完成,请查看日志.";
            }

            threadstart = new ThreadStart(delegate
            {
                this.Status = string.Format(msg);
            });
            win.Dispatcher.Invoke(threadstart);
        }

        /// <summary>
        /// Returns true only when the call neither throws nor reports IsError. Both failure paths
        /// write the trade id and the error message to the log and return false.
        /// </summary>
        bool Receivetimedelay(string tradeid, int day)
        {


            bool ret = false;

            Top.Api.Request.TradeReceivetimeDelayRequest req = new TradeReceivetimeDelayRequest();
            req.Tid = long.Parse(tradeid);
            req.Days = day;


            try
            {
                TopUseLogParams TopLogParams = new TopUseLogParams();
                // loginInfo is stored as object, so it is cast back to LoginInfo to read the
                // sub-account nick.
                TopLogParams.UserID = ((LoginInfo)this.loginInfo).SubTaobaoUserNick;
                TopLogParams.UserIP = Clock.SyncSession.FetchResponseBody();
                TopLogParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();
                TradeReceivetimeDelayResponse response = AppState.ShopSyncService.SharedStore.Execute<TradeReceivetimeDelayResponse>(req, TopLogParams);

                if (response.IsError == true)
                {
                    this.Writelogtxtfile(string.Format("修改单据时间出错,交易编号:{0},子账号：{1}。", tradeid, response.ErrMsg));
                    ret = false;
                    return ret;
                }


            }
            catch (Exception e)
            {
                this.Writelogtxtfile(string.Format("修改单据时间出错,交易编号:{0},子账号：{1}。", tradeid, e.Message));
                ret = false;
                return ret;
            }

            // The logged day count is delayDays, captured at the start of the run, while the
            // request uses the day argument passed by the caller.
            this.Writelogtxtfile(string.Format("修改单据时间成功,交易编号:{0},延迟天数：{1}。", tradeid, this.delayDays));
            ret = true;
            return ret;
        }

        /// <summary>
        /// Deleting the old log first means the log only holds entries from this run, because
        /// Writelogtxtfile then creates it afresh on its first append.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {


            if (File.Exists(logFilePath))
                File.Delete(logFilePath);

            this.StartWorker(win);

        }

        /// <summary>
        /// 0 enables the OK button, and any other value disables it.
        /// </summary>
        private void SetBusy(int busy)
        {
            if (busy == 0)
            {
                BtnOKEnabled = true;
            }
            else
            {
                BtnOKEnabled = false;
            }


        }






        int delayDays = 0;

        int delaytimeGroupSelectedIndex = 0;

        /// <summary>
        /// Maps the selected index to days. For example, index 2 gives 7. Any index outside 0–3
        /// keeps the default of 3.
        /// </summary>
        int DelaytimeGroup()
        {
            int days = 3;

            int dindex = DelaytimeGroupSelectedIndex;


            switch (dindex)
            {
                case 0:
                    days = 3;
                    break;
                case 1:
                    days = 5;
                    break;
                case 2:
                    days = 7;
                    break;
                case 3:
                    days = 10;
                    break;
            }
            return days;

        }

        /// <summary>
        /// If Notepad cannot be started, the exception message is shown in an error message box
        /// instead of being thrown.
        /// </summary>
        private void LnkViewLogNew()
        {
            try
            {
                System.Diagnostics.Process.Start("notepad.exe", logFilePath);
            }
            catch (Exception ex)
            {
                Dialogs.MessageBoxHelper.ShowMessage(ex.Message, "查看备注修改失败客户日志", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens and closes the file on every call, so each line is on disk straight away.
        /// </summary>
        private void Writelogtxtfile(string str)
        {
            // FileShare.ReadWrite lets the log stay open in Notepad through the view-log link
            // while the worker keeps appending. FileMode.Append creates the file if it is missing.
            using (Stream myStream = File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter myWriter = new StreamWriter(myStream))
                {
                    // The timestamp is joined directly to the message, with no separator between
                    // them.
                    myWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + str);

                    myWriter.Close();
                }
                myStream.Close();
            }

        }

        /// <summary>
        /// Must run on the UI thread. It sizes the progress bar to the number of trades before any
        /// item is processed.
        /// </summary>
        private void InitProgress()
        {
            ProgressBarMaximum = trades.Count;
            Status = "客户数:" + trades.Count + ",总成功：" + delayDays + "，单据不支持推迟，请选择插旗。";
        }
    }
}
