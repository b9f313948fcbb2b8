/*
 * Runs a batch delivery of the loaded trade list on a BackgroundWorker. Init wires the worker's
 * events, loads carriers and restores the saved choices. ProcessTradeBatch validates the input,
 * resets the counters and starts the worker. RunParallelTasks drains a shared queue with five
 * tasks, and progress is sent to the UI thread through the window dispatcher. OnWorkerCompleted
 * writes the final elapsed-time summary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 批量发货
    /// </summary>
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // lastTradeNo is a path built from the shop key; it serves as the INI location for the
            // settings read at the end of Init and written in ProcessTradeBatch.
            lastTradeNo = (string)CombinePath(GetShopKey(_loginInfo), GetResourceString(107834));

            DeliveryTBV2Result = new ObservableCollection<DeliveryAdvancelMessage>();

            this.DeliveryState = "空闲中...";
            ProcessValue = 0;

            String msg = string.Format((string)GetResourceString(111810), tradeList.Count());
            LogMessage(msg);
            DeliveryState = msg;

            CounterStatusText = (string)GetResourceString(107872) + tradeList.Count();

            //允许进度上报
            GetBackgroundWorker().WorkerReportsProgress = true;
            // The handlers below are added with += and never removed, so Init must run once per
            // instance or each event fires several times.
            GetBackgroundWorker().WorkerSupportsCancellation = true;
            //指定执行方法
            GetBackgroundWorker().DoWork += new DoWorkEventHandler(RunParallelTasks);
            //更新进度条
            GetBackgroundWorker().ProgressChanged += new ProgressChangedEventHandler(OnWorkerProgressChanged);
            //发货完成
            GetBackgroundWorker().RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkerCompleted);

            //加载物流公司
            corpInfoList = dlyCorpService.GetAll();

            UpdateTabState(0);
            DlyTypeSelectedIndex = 0;
            // The restored selection defaults to 0 when nothing is stored.
            LogiTypeSelectedIndex = ReadIniInt(lastTradeNo, GetResourceString(118880), GetResourceString(118900), 0);
            // The read default is the same resource value as the comparison, so a missing entry
            // makes RetryIsChecked true.
            RetryIsChecked = (string)ReadIniString(lastTradeNo, GetResourceString(118880), GetResourceString(118934), GetResourceString(20740)) == (string)GetResourceString(20740);
        }

        private void UpdateTabState(int state)
        {
            // Any nonzero state switches to the second tab and disables the batch button, which
            // blocks a second start while the worker runs.
            if (state != 0)
            {
                TabControlSelectedIndex = 1;
                BatchDeliveryIsEnabled = false;
            }
            else
            {
                TabControlSelectedIndex = 0;
                BatchDeliveryIsEnabled = true;
            }
        }

        private void LogMessage(string message)
        {
            // Messages are written at error level through a resource format string, so they appear
            // even when lower log levels are filtered out.
            log.ErrorFormat((string)GetResourceString(118964), message);
        }

        private void CancelWorkerIfBusy(Window window)
        {
            // CancelAsync only sets CancellationPending; nothing is requested when the worker is
            // idle.
            if (GetBackgroundWorker().IsBusy)
            {
                GetBackgroundWorker().CancelAsync();
            }
        }

        /// <summary>
        /// 批量发货
        /// </summary>
        private void ProcessTradeBatch()
        {
            // Delivery type 1 needs an app config entry holding SetParamInfo JSON whose
            // virtual-delivery flag is 1; a blank value, a null result, another flag or a parse
            // exception shows the same message and aborts.
            hasPendingRetry = DlyTypeSelectedIndex == 1;
            if (hasPendingRetry)
            {
                string message = (string)GetResourceString(119038);
                try
                {
                    string paramText = (string)ReadAppConfigValue(GetResourceString(119076));
                    if (string.IsNullOrWhiteSpace(paramText))
                    {
                        MessageBox.Show(Application.Current.MainWindow, message);
                        return;
                    }
                    SetParamInfo paramObj = JsonConvert.DeserializeObject<SetParamInfo>(paramText);
                    if (paramObj == null || GetVirtualDeliveryFlag(paramObj) != 1)
                    {
                        MessageBox.Show(Application.Current.MainWindow, message);
                        return;
                    }
                }
                catch (Exception err)
                {
                    log.Error(string.Concat(GetResourceString(119106), err.Message));
                    MessageBox.Show(Application.Current.MainWindow, message);
                    return;
                }
            }

            // A null or empty trade list aborts before any state is reset or the worker starts.
            if (tradeList == null || tradeList.Count() <= 0)
            {
                MessageBox.Show(Application.Current.MainWindow, (string)GetResourceString(111924));
                return;
            }

            OrderStatistics = "共计-" + tradeList.Count() + "笔订单";

            // The shared counters and the trade cache are reset before the worker starts, because
            // the delivery tasks update them concurrently.
            errorCount = processedCount = 0;

            // isInitialized is true only when the first logistics option (index 0) is selected.
            isInitialized = LogiTypeSelectedIndex == 0;
            cachedTrades.Clear();
            UpdateTabState(1);

            CancelIsEnabled = true;
            // RunWorkerAsync returns at once and DoWork runs on a pool thread; a second call while
            // busy would throw InvalidOperationException, which the disabled button prevents.
            GetBackgroundWorker().RunWorkerAsync();

            // The chosen options are saved after the start, so the next Init restores them.
            TradeManagement.TradeListViewModel.WriteIniInt(lastTradeNo, GetResourceString(118880), GetResourceString(118900), LogiTypeSelectedIndex);
            WriteIniString(lastTradeNo, GetResourceString(118880), GetResourceString(118934), RetryIsChecked ? GetResourceString(20740) : GetResourceString(19572));
        }

        private void RunParallelTasks(object sender, DoWorkEventArgs e)
        {
            DoWorkClosure closure = new DoWorkClosure();
            closure.WorkArgs = e;
            closure.Owner = this;
            try
            {
                DeliveryTaskState cache = new DeliveryTaskState();
                cache.Outer = closure;
                cache.index = 0;
                // All five tasks share one DeliveryTaskState and this ConcurrentQueue, so each
                // trade is dequeued by exactly one task; the loop index i is passed as each task's
                // state object.
                pendingTrades = new ConcurrentQueue<TradeInfo>(tradeList);
                Task[] tasks = new Task[5];
                runStopwatch.Start();

                Action<object> deliveryAction = new Action<object>(cache.ProcessDelivery);
                for (int i = 0; i < tasks.Length; i++)
                {
                    tasks[i] = Task.Factory.StartNew(deliveryAction, i);
                }
                // WaitAll keeps DoWork blocked until every task ends, so RunWorkerCompleted fires
                // only after all trades are processed; task exceptions arrive as an
                // AggregateException and are logged below, not passed on to the completion event.
                Task.WaitAll(tasks);
                log.Info(GetResourceString(119218));
            }
            catch (Exception err)
            {
                log.ErrorFormat((string)GetResourceString(119240), err);
            }
        }

        private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressClosure closure = new ProgressClosure();
            closure.ProgressArgs = e;
            closure.ViewModel = this;
            // Invoke runs the progress workflow synchronously on the window's UI thread, so bound
            // properties are only changed there.
            ownerWindow.Dispatcher.Invoke(new Action(closure.RunProgressWorkflow), new object[0]);
        }

        /// <summary>
        /// Synchronized locks the instance, so concurrent delivery tasks update OperMessage one at
        /// a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReportWaitMessage(TimeSpan elapsed, string text)
        {
            DateTime now = GetSyncedTime();
            // The synced time is formatted with a resource pattern and parsed back, giving a Unix
            // timestamp key; if processedKeys already holds it, the message is not updated.
            long key = ToUnixTimestamp(DateTime.Parse(now.ToString((string)GetResourceString(20976))));
            if (processedKeys.ContainsKey(key))
            {
                return;
            }

            // Milliseconds is only the 0–999 component and the division is integer, so 250 ms
            // gives (750 / 250) * 100 = 300, and 0 ms gives 0.
            int percent = elapsed.Milliseconds != 0 ? (1000 - elapsed.Milliseconds) / elapsed.Milliseconds * 100 : 0;
            if (percent <= 0)
            {
                now = DateTime.Now;
                // Random.Next(1, 20) yields 1 through 19 whenever the computed percent is zero or
                // negative.
                percent = new Random((int)now.Ticks).Next(1, 20);
            }

            string elapsedText = (string)FormatTimeSpan(elapsed);
            OperMessage = string.Format((string)GetResourceString(119342), elapsedText, percent, text);
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsProcessing = false;
            ProcessValue = 100;

            int expected = 1000 * tradeList.Count();
            // The ratio is cast to int before multiplying by 100, so only whole multiples of 100
            // reach the message, or a random 1–19 replaces them.
            int percent = (int)((expected - baselineSeconds) / baselineSeconds) * 100;
            if (percent <= 0)
            {
                DateTime now = DateTime.Now;
                percent = new Random((int)now.Ticks).Next(1, 20);
            }

            // runStopwatch was started in RunParallelTasks, so this is the time the whole batch
            // took.
            string elapsedText = (string)FormatTimeSpan(runStopwatch.Elapsed);
            DeliveryState = string.Format((string)GetResourceString(119422), elapsedText, percent);
            CancelIsEnabled = false;
        }
    }
}
