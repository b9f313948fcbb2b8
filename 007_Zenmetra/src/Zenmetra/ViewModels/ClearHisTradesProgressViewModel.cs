/*
 * Deletes history trades between two dates on a background thread, one day-sized slice per step,
 * and reports progress to a bound progress window. The constructor stores the range and sets the
 * step count. Init starts the worker, which clears each slice, advances m_BeginDate and updates
 * MessageInfo and ProgressBarValue. When the worker stops, it closes the window through the main
 * window's dispatcher and sets isFinished for pollers.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace Zenmetra.ViewModels
{
    public class ClearHisTradesProgressViewModel : ZenmetraViewModel
    {
        #region Private Fileds

        private String m_MessageInfo;
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so every instance shares it; in this class only the worker thread calls it.
        /// </summary>
        private static readonly BLL.TradeHistory BllTradeHistroy = new BLL.TradeHistory();

        #endregion Private Fileds

        #region Interface Properties


        private DateTime m_BeginDate;
        private DateTime m_EndDate;

        /// <summary>
        /// For a range from day 0 00:00 to day 2 12:00, TotalDays is 2.5 and the maximum becomes 3;
        /// an equal or reversed range gives 0 or less, so the worker only closes the window.
        /// </summary>
        public ClearHisTradesProgressViewModel(DateTime beginDate, DateTime endDate)
        {
            m_BeginDate = beginDate;
            m_EndDate = endDate;
            // One slice per started day; the last slice ends at endDate.
            ProgressBarMaximum = (int)Math.Ceiling((endDate - beginDate).TotalDays);
        }

        public String MessageInfo
        {
            get
            {
                return this.m_MessageInfo;
            }

            set
            {
                if (this.m_MessageInfo != value)
                {
                    this.m_MessageInfo = value;
                    this.RaisePropertyChanged("MessageInfo");
                }
            }
        }

        private int m_ProgressBarMaximum;
        public int ProgressBarMaximum
        {
            get
            {
                return this.m_ProgressBarMaximum;
            }

            set
            {
                if (this.m_ProgressBarMaximum != value)
                {
                    this.m_ProgressBarMaximum = value;
                    this.RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }

        private int m_ProgressBarValue;
        public int ProgressBarValue
        {
            get
            {
                return this.m_ProgressBarValue;
            }

            set
            {
                if (this.m_ProgressBarValue != value)
                {
                    this.m_ProgressBarValue = value;
                    this.RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        public Boolean isFinished = false;

        #endregion Interface Properties

        #region Interface Method

        public void Init()
        {
            // Cleared before the thread starts, so pollers don't see a true left over from an
            // earlier run.
            isFinished = false;
            Thread thread = new Thread (new ThreadStart (StartClearHis));
            // As a background thread, it doesn't keep the process alive if the application exits
            // mid-run.
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion Interface Method

        #region Private Methods


        /// <summary>
        /// 开始清除历史订单
        /// </summary>
        private void StartClearHis()
        {
            DateTime endTime;
            try
            {
                for (int index = 0; index < ProgressBarMaximum; index++)
                {
                    // m_BeginDate moves forward after each pass, so this is one day past the
                    // current slice's start; with the example range the slices are 0–1, 1–2 and 2
                    // to day 2 12:00.
                    endTime = m_BeginDate.AddDays(1);
                    if (index == (ProgressBarMaximum - 1))
                    {
                        endTime = this.m_EndDate;
                    }

                    // Set before the delete runs, so it shows the start date of the slice being
                    // processed.
                    this.MessageInfo = string.Format("导出{0}数据完成", string.Concat(m_BeginDate.Year, "-", m_BeginDate.Month, "-", m_BeginDate.Day));
                    BllTradeHistroy.ClearHistoryTrades(m_BeginDate, endTime);
                    m_BeginDate = endTime;
                    // Counted only after the delete returns, so an exception leaves the bar at the
                    // last completed slice.
                    ProgressBarValue += 1;
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the loop and the remaining slices are skipped, but the window
                // is still closed below.
                Logger.Error("Clearing history trades failed", ex);
            }

            CloseWindow();
        }

        private void CloseWindow()
        {
            // The worker thread arrives here first; Invoke re-runs this method synchronously on
            // the UI thread, where the else branch closes the window, and the worker waits until
            // that returns.
            if (!MainWindow.GetSingleMainWindowObj().CheckAccess())
            {
                MainWindow.GetSingleMainWindowObj().Dispatcher.Invoke(new ThreadStart(CloseWindow));
            }
            else 
            {
                // Becomes true once the run has ended, after the last slice or at the first one
                // that failed.
                isFinished = true;
                Views.ClearHisTradesProgress.GetInstance().Close();
            }
        }

        private void UpdateProgressBar(int count)
        {
            ThreadStart updateAction = null;
            for (int index = 0; index < count; index++)
            {
                if (updateAction == null)
                {
                    updateAction = new ThreadStart(UpdateProgressBar);
                }

                MainWindow.GetSingleMainWindowObj().Dispatcher.Invoke(updateAction);
            }
        }

        private void UpdateProgressBar()
        {
            ProgressBarValue += 1;
        }

        #endregion Private Methods
    }
}
