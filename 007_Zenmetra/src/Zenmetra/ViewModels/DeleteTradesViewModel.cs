/*
 * Deletes trade records one calendar day at a time over a date range the user picks, running the
 * deletion on a background worker so the window stays responsive. DoDelete checks the range and
 * asks for confirmation before it starts the worker. worker_DoWork then walks forward day by day:
 * for each day it looks up the trade ids, deletes them, and advances ProcessValue toward Maximum.
 * DoClear asks the worker to cancel, which the loop checks at the start of each day, and the
 * completion handler restores the enabled state of both buttons.
 */
using DevExpress.Mvvm;
using log4net;
using System.ComponentModel;
using System;
using System.Windows;
using Zenmetra.BLL;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using Dialogs;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 删除交易记录
    /// </summary>
    public class DeleteTradesViewModel : ZenmetraViewModel
    {
        static readonly ILog log = LogManager.GetLogger(typeof(DeliveryTBV2ViewModel));

        /// <summary>
        /// Static, so every instance of this view model shares one Trade object, which both looks
        /// up the ids and deletes them.
        /// </summary>
        static readonly Trade trades = new Trade();
        private BackgroundWorker worker = new BackgroundWorker();
        private DateTime _FromDate;
        private DateTime _FromDateMaxValue;
        private DateTime _FromDateMinValue;
        private bool _CancelIsEnabled = false;
        private bool _DeleteIsEnabled = false;
        private DateTime _ToDate;
        private DateTime _ToDateMaxValue;
        private DateTime _ToDateMinValue;
        private int _ProcessValue = 0;
        private int _Maximum = 0;
        private string _OperMessage;
        public DeleteTradesViewModel()
        {
            // The cancel command is bound to DoClear, which only stops a deletion that is running
            // and does not reset any fields.
            DeleteCommand = new DelegateCommand(DoDelete);
            CancelCommand = new DelegateCommand(DoClear);
            // Both flags must be set before the worker is used, because CancelAsync throws when
            // WorkerSupportsCancellation is false.
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            // The default range is the last month up to today; if today is 15 March, FromDate
            // starts at 15 February. The minimum-date properties are left at DateTime's default
            // value.
            ToDate = ToDateMaxValue = FromDateMaxValue = DateTime.Today;
            FromDate = ToDate.AddMonths(-1);
            DeleteIsEnabled = true;
        }

        /// <summary>
        /// 操作
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }
        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// Returns the shared worker, and creates a new one only when the field is null.
        /// </summary>
        private BackgroundWorker GetWorker() { return worker == null ? worker = new BackgroundWorker() : worker; }
        private void SetWorker(BackgroundWorker value) { worker = value; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime FromDate
        {
            get { return _FromDate; }
            set
            {
                // Returning early when the value is unchanged means no change notification is
                // raised; the other properties use the same pattern.
                if (_FromDate == value) { return; }
                _FromDate = value;
                this.RaisePropertyChanged("FromDate");
            }
        }
        public DateTime FromDateMaxValue
        {
            get { return _FromDateMaxValue; }
            set
            {
                if (_FromDateMaxValue == value) { return; }
                _FromDateMaxValue = value;
                this.RaisePropertyChanged("FromDateMaxValue");
            }
        }
        public DateTime FromDateMinValue
        {
            get { return _FromDateMinValue; }
            set
            {
                if (_FromDateMinValue == value) { return; }
                _FromDateMinValue = value;
                this.RaisePropertyChanged("FromDateMinValue");
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        public bool CancelIsEnabled
        {
            get { return _CancelIsEnabled; }
            set
            {
                if (_CancelIsEnabled == value) { return; }
                _CancelIsEnabled = value;
                this.RaisePropertyChanged("CancelIsEnabled");
            }
        }
        public bool DeleteIsEnabled
        {
            get { return _DeleteIsEnabled; }
            set
            {
                if (_DeleteIsEnabled == value) { return; }
                _DeleteIsEnabled = value;
                this.RaisePropertyChanged("DeleteIsEnabled");
            }
        }
        /// <summary>
        /// 截止日期
        /// </summary>
        public DateTime ToDate
        {
            get { return _ToDate; }
            set
            {
                if (_ToDate == value) { return; }
                _ToDate = value;
                this.RaisePropertyChanged("ToDate");
            }
        }
        public DateTime ToDateMaxValue
        {
            get { return _ToDateMaxValue; }
            set
            {
                if (_ToDateMaxValue == value) { return; }
                _ToDateMaxValue = value;
                this.RaisePropertyChanged("ToDateMaxValue");
            }
        }
        public DateTime ToDateMinValue
        {
            get { return _ToDateMinValue; }
            set
            {
                if (_ToDateMinValue == value) { return; }
                _ToDateMinValue = value;
                this.RaisePropertyChanged("ToDateMinValue");
            }
        }
        /// <summary>
        /// 进度
        /// </summary>
        public int ProcessValue
        {
            get { return _ProcessValue; }
            set
            {
                if (_ProcessValue == value) { return; }
                _ProcessValue = value;
                this.RaisePropertyChanged("ProcessValue");
            }
        }
        public int Maximum
        {
            get { return _Maximum; }
            set
            {
                if (_Maximum == value) { return; }
                _Maximum = value;
                this.RaisePropertyChanged("Maximum");
            }
        }
        /// <summary>
        /// 操作信息
        /// </summary>
        public string OperMessage
        {
            get { return _OperMessage; }
            set
            {
                if (_OperMessage == value) { return; }
                _OperMessage = value;
                this.RaisePropertyChanged("OperMessage");
            }
        }
        /// <summary>
        ///  进度条操作流程
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            CancelIsEnabled = true;
            DeleteIsEnabled = false;
            System.TimeSpan time = this.ToDate - this.FromDate;
            // This is the number of whole days between the two dates. For 1 March 00:00 to 4 March
            // 00:00 it is 3, and the loop below runs for 1, 2 and 3 March, so ProcessValue ends at
            // 3.
            this.Maximum = time.Days;//应删除的天数,用作计算进度条
            ProcessValue = 0;
            DateTime dateTime = FromDate;
            // Each pass starts one day later, and no pass starts at ToDate, so the day that ToDate
            // begins is never deleted.
            while (dateTime < ToDate)
            {
                // Cancellation is only checked between days, so a day whose deletions have begun
                // is always finished first. The return leaves e.Cancel unset.
                if (GetWorker().CancellationPending)
                {
                    OperMessage = "操作已取消";
                    return;
                }
                // The lower bound is inclusive and the upper bound exclusive, so a record stamped
                // exactly at a boundary belongs to one day only. Both bounds are written in the
                // database's own yyyy-MM-dd HH:mm:ss form, whatever the machine's culture.
                List<int> tradeIds = trades.GetTradeIdList(string.Format("InputTime >= '{0}' and InputTime < '{1}'", dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), dateTime.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
                // The count is shown before that day's records are deleted.
                OperMessage = string.Format("正在删除交易日期为{0}的交易,共{1}条交易记录",dateTime.ToString("yyyy-MM-dd"), tradeIds.Count);
                // Each id is deleted with its own Delete call.
                tradeIds.ForEach(t => trades.Delete(t));
                // Adds a 300 ms pause for every day, so a 30-day range takes at least nine
                // seconds.
                Thread.Sleep(300);
                ProcessValue += 1;
                dateTime = dateTime.AddDays(1);
            }
        }
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork ends, whether it finished, returned because of cancellation or
            // threw, so the buttons are always restored.
            CancelIsEnabled = false;
            DeleteIsEnabled = true;
        }
        /// <summary>
        /// 执行操作
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // Equal dates are rejected as well, because the loop would then cover no day at
                // all.
                if (this.FromDate >= this.ToDate)
                {
                    MessageBoxHelper.ShowMessage("开始日期必须小于截止日期");
                    return;
                }
                if (MessageBoxHelper.ShowMessage(String.Empty, "确认要删除吗?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) { return; }
                // RunWorkerAsync throws InvalidOperationException if the worker is already busy;
                // the catch below shows that error to the user.
                this.GetWorker().RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
   
        /// <summary>
        /// 取消操作
        /// </summary>
        private void DoClear()
        {
            // Does nothing when no deletion is running. Cancellation only sets a flag, and the
            // loop reads that flag before it starts the next day.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }
    }
}
