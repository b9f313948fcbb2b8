/*
 * Turns each trade in TradeList into an order number, flag and memo record, then sends those
 * records one at a time to the logged-in shop's platform on a BackgroundWorker. Each result is
 * appended to a per-shop log file, and progress is pushed into bound properties for the UI.
 * SetLoginInfo and TradeList must be set before ExportTrades is called; ExportTrades fills the
 * shop name and log path that the later steps read. The worker runs BatchAddOrderMemo, which calls
 * AddOrderMemo per record. ProgressChanged and RunWorkerCompleted update the status texts, and
 * IsRunning blocks closing while a batch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using Zenmetra.ViewModels;
using Zenmetra.Services._1688;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Gateway;
using AppState;
using LoginSupport;
using TradeSync4;
using Serialization;
using Dialogs;
using Clock;
using App.JdApi;
using Resources2;

using TOPREQ = Top.Api.Request;
using TOPRSP = Top.Api.Response;
using DevExpress.Mvvm;

namespace TradeMemoSync
{
    internal class TradeMemoViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Display name of the shop type, written into every log line and into the final status
        /// text.
        /// </summary>
        private string m_shopType;
        /// <summary>
        /// Set only by ExportTrades, from the shop key folder plus the remark log file name; read
        /// by ViewRecords, WriteLog and CloseCommandExecute.
        /// </summary>
        private string m_logFileName;
        /// <summary>
        /// The success and fail counters are reset at the start of every batch and feed the
        /// progress message.
        /// </summary>
        private int m_successCount;
        private int m_failCount;
        private BackgroundWorker m_workBgWorker;
        /// <summary>
        /// Set true when the worker starts and false when it completes, whether it succeeded or
        /// failed; while true, the window refuses to close.
        /// </summary>
        public bool IsRunning;
        private string m_orderStatusText;
        /// <summary>
        /// Progress bar value as a percentage from 0 to 100.
        /// </summary>
        private int m_proBarDlyValue;
        private string m_counterStatusText;
        private LoginInfo m_loginInfo;

        /// <summary>
        /// Created on first use and then reused for every later export, so handlers must not pile
        /// up on it.
        /// </summary>
        private BackgroundWorker WorkBgWorker
        {
            get
            {
                if (this.m_workBgWorker == null)
                {
                    this.m_workBgWorker = new BackgroundWorker();
                }
                return this.m_workBgWorker;
            }
        }

        public LoginInfo GetLoginInfo()
        {
            return this.m_loginInfo;
        }

        public void SetLoginInfo(LoginInfo loginInfo)
        {
            this.m_loginInfo = loginInfo;
        }

        public List<TradeInfo> TradeList { get; set; }

        public string OrderStatusText
        {
            get { return this.m_orderStatusText; }
            set
            {
                // Equal values return early so no change notification is raised for an unchanged
                // text.
                if (this.m_orderStatusText == value)
                {
                    return;
                }
                this.m_orderStatusText = value;
                RaisePropertyChanged("OrderStatusText");
            }
        }

        public int ProBarDlyValue
        {
            get { return this.m_proBarDlyValue; }
            set
            {
                if (this.m_proBarDlyValue == value)
                {
                    return;
                }
                this.m_proBarDlyValue = value;
                RaisePropertyChanged("ProBarDlyValue");
            }
        }

        public string CounterStatusText
        {
            get { return this.m_counterStatusText; }
            set
            {
                if (this.m_counterStatusText == value)
                {
                    return;
                }
                this.m_counterStatusText = value;
                RaisePropertyChanged("CounterStatusText");
            }
        }

        public TradeMemoViewModel()
        {
            // The command opens the remark log of the last export.
            ViewRecordsCommand = new DelegateCommand(ViewRecords);
        }

        public DelegateCommand ViewRecordsCommand { get; set; }

        public void ExportTrades()
        {
            this.m_shopType = ShopTypeInfo.ShopType2Cn(this.GetLoginInfo().ShopType);
            this.m_logFileName = Path.Combine(ShopLoader.GetShopKey(this.GetLoginInfo()), FileNames.RemarkLog);
            // The counter starts at "0/N", where N is the number of trades, before any record is
            // processed.
            this.CounterStatusText = string.Format("0/{0}", this.TradeList.Count);
            this.ProBarDlyValue = 0;

            this.WorkBgWorker.WorkerReportsProgress = true;
            this.WorkBgWorker.WorkerSupportsCancellation = true;
            // Detaching before attaching leaves exactly one subscription per handler even when
            // ExportTrades runs again on the same worker; detaching a handler that is not attached
            // does nothing.
            this.WorkBgWorker.DoWork -= new DoWorkEventHandler(workBgWorker_DoWork);
            this.WorkBgWorker.ProgressChanged -= new ProgressChangedEventHandler(workBgWorker_ProgressChanged);
            this.WorkBgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(workBgWorker_RunWorkerCompleted);
            this.WorkBgWorker.DoWork += new DoWorkEventHandler(workBgWorker_DoWork);
            this.WorkBgWorker.ProgressChanged += new ProgressChangedEventHandler(workBgWorker_ProgressChanged);
            this.WorkBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workBgWorker_RunWorkerCompleted);

            List<TradeRecord> dataSetLs = new List<TradeRecord>();
            TradeRecord tmpData;
            int flag;
            if (this.GetLoginInfo().IsJD)
            {//京东
                foreach (var tmpTrade in this.TradeList)
                {
                    tmpData = new TradeRecord();
                    tmpData.OrderNo = tmpTrade.TradeNo ?? "";
                    // Both 0 and 206 mean no flag and send flag 0. Any other value has 200 taken
                    // off, so 203 becomes flag 3.
                    if (tmpTrade.SellerFlag.Equals(0) || tmpTrade.SellerFlag.Equals(206))
                    {//旗原来没有标记的,设置为0,即不标旗
                        flag = 0;
                    }
                    else
                    {
                        flag = tmpTrade.SellerFlag - 200;
                    }
                    // For JD, a negative result is clamped to 0; for example, 150 gives -50, which
                    // is sent as 0.
                    if (flag < 0)
                    {
                        flag = 0;
                    }
                    tmpData.Flag = flag.ToString();
                    tmpData.Memo = tmpTrade.SellerRemark ?? "";
                    dataSetLs.Add(tmpData);
                }
            }
            else if (this.GetLoginInfo().IsTaoBao || this.GetLoginInfo().IsA1688)
            {//淘宝 / 1688
                foreach (var tmpTrade in this.TradeList)
                {
                    tmpData = new TradeRecord();
                    tmpData.OrderNo = tmpTrade.TradeNo ?? "";
                    if (tmpTrade.SellerFlag.Equals(0) || tmpTrade.SellerFlag.Equals(206))
                    {//旗原来没有标记的,设置为0,即不标旗
                        flag = 0;
                    }
                    else
                    {
                        flag = tmpTrade.SellerFlag - 200;
                    }
                    if (flag < 0)
                    {
                        flag += 100;
                    }
                    tmpData.Flag = flag.ToString();
                    tmpData.Memo = tmpTrade.SellerRemark ?? "";
                    dataSetLs.Add(tmpData);
                }
            }

            // The list is empty when there are no trades or when the shop is none of JD, Taobao or
            // 1688. In that case a message is shown and no worker starts.
            if (dataSetLs.Count == 0)
            {
                MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(108516), ResourceLookup.GetString2(732));
                return;
            }

            // The online check runs only after the records are built; when offline, nothing is
            // sent.
            if (!this.GetLoginInfo().IsOnline)
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(110840));
                return;
            }

            this.OrderStatusText = ResourceLookup.GetString2(253200);
            // The record list travels to DoWork as e.Argument. RunWorkerAsync throws
            // InvalidOperationException if the worker is still busy.
            this.WorkBgWorker.RunWorkerAsync(dataSetLs);
        }

        private void ViewRecords()
        {
            try
            {
                // Errors from starting Notepad, for example a missing log file name, are shown in
                // a message box rather than thrown.
                Process.Start("notepad.exe", this.m_logFileName);
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowCaptionMessage(e.Message, "查看记录");
            }
        }

        protected override void CloseCommandExecute(Window win)
        {
            // The log is deleted on close. A failed delete is swallowed so the window still
            // closes.
            if (!this.IsRunning)
            {
                try
                {
                    if (File.Exists(this.m_logFileName))
                    {
                        File.Delete(this.m_logFileName);
                    }
                }
                catch { }
                base.CloseCommandExecute(win);
            }
            else
            {
                MessageBoxHelper.ShowMessage("批量添加备注任务还在进行中,请稍后关闭.");
            }
        }

        private void WriteLog(string str)
        {
            // Each call opens, appends and closes the file. FileShare.ReadWrite lets other handles
            // read or write the log meanwhile.
            using (Stream s = File.Open(this.m_logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter writer = new StreamWriter(s))
                {
                    // The local timestamp is joined directly to the message with no separator.
                    writer.WriteLine(string.Concat(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), str));
                    writer.Close();
                }
                s.Close();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the status text and IsRunning are set from off the UI
        /// thread.
        /// </summary>
        private void workBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<TradeRecord> dataSet = e.Argument as List<TradeRecord>;
            this.OrderStatusText = "开启一个新线程ing";
            this.IsRunning = true;


            BatchAddOrderMemo(this.WorkBgWorker, dataSet);
        }

        /// <summary>
        /// Reports progress twice per record: once with the index before the call and once with
        /// index+1 after it. Only the second message contains a '|', so the first message moves
        /// only the bar.
        /// </summary>
        private void BatchAddOrderMemo(BackgroundWorker bw, List<TradeRecord> dataSet)
        {
            this.m_successCount = 0;
            this.m_failCount = 0;
            #region 执行记录
            try
            {
                // The previous batch's log is removed so each batch starts a fresh file. A failed
                // delete is ignored, and new lines are then appended to the old file.
                if (System.IO.File.Exists(this.m_logFileName))
                {
                    System.IO.File.Delete(this.m_logFileName);
                }
            }
            catch { }
            WriteLog("\r\n\r\n================================================================\r\n");
            for (Int32 ii = 0; ii < dataSet.Count; ii++)
            {
                TradeRecord itemData = dataSet[ii];
                bw.ReportProgress(ii, string.Format("开始处理:{0} 第{1}单/共{2}单", itemData.OrderNo, ii + 1, dataSet.Count));
                Boolean isMarkOk = false;
                isMarkOk = AddOrderMemo(itemData);

                string tagMsg = "";
                if (isMarkOk)
                {
                    this.m_successCount++;
                    tagMsg = string.Format("添加成功:{0}", itemData.OrderNo);
                }
                else
                {
                    this.m_failCount++;
                    tagMsg = string.Format("添加失败:{0}", itemData.OrderNo);
                }
                // For the 2nd of 4 records, this sends progress 2 and text ending in "共4|2/4". The
                // part before '|' becomes OrderStatusText and "2/4" becomes CounterStatusText.
                bw.ReportProgress(ii + 1, string.Format("{0}----批量添加备注读单任务统计:成功{1}/失败{2}/共{3}|{4}/{3}", tagMsg, this.m_successCount, this.m_failCount, dataSet.Count, ii + 1));
            }
            WriteLog("\r\n\r\n================================================================\r\n");
            #endregion
        }

        /// <summary>
        /// Returns true only when the platform accepted the update. Each outcome is logged here, so
        /// BatchAddOrderMemo only counts it.
        /// </summary>
        private Boolean AddOrderMemo(TradeRecord data)
        {
            Tuple<bool, string> jdRet; ApiResult<string> aliRet; AliResult r1688;
            TOPREQ.TradeMemoUpdateRequest tbReq;
            TopUseLogParams param;

            // A 100 ms pause before every call spaces out the requests to the platform.
            Thread.Sleep(100);
            if (this.GetLoginInfo().IsJD)
            {
                // The string flag is converted back to an int. Item1 of the reply is the success
                // result and Item2 the failure reason.
                jdRet = JdApiGateway.UpdateOrderVenderRemark(this.GetLoginInfo().SessionKey, data.OrderNo, data.Memo, Convert.ToInt32(data.Flag), null);
                if (jdRet.Item1)
                {
                    WriteLog(string.Format("成功:{0}|Nick:{1}", data.OrderNo, this.m_shopType));
                }
                else
                {
                    WriteLog(string.Format("失败:{0}|Nick:{1},原因:{2}", data.OrderNo, this.m_shopType, jdRet.Item2));
                }
                return jdRet.Item1;
            }
            else if (this.GetLoginInfo().IsA1688)
            {
                // 1688 success needs two checks: the transport result, then the success field of
                // the decoded payload.
                aliRet = AliApiService.SaveCartItem(this.GetLoginInfo().SessionKey, data.OrderNo, data.Memo, Convert.ToInt32(data.Flag));
                if (aliRet.result)
                {
                    r1688 = PayloadDecoder.DeserializePayload<AliResult>(aliRet.data);
                    // A decoded failure returns false at once; decoded success falls through and
                    // returns the transport result, which is true.
                    if (r1688.success)
                    {
                        WriteLog(string.Format("成功:{0}|Nick:{1}", data.OrderNo, this.m_shopType));
                    }
                    else
                    {
                        WriteLog(string.Format("失败:{0}|Nick:{1},原因:{2}", data.OrderNo, this.m_shopType, r1688.errorMsg));
                        return false;
                    }
                }
                else
                {
                    WriteLog(string.Format("失败:{0}|Nick:{1},1688返回:{2}", data.OrderNo, this.m_shopType, aliRet.msg, aliRet.code));
                }
                return aliRet.result;
            }
            else if (!this.GetLoginInfo().IsTaoBao)
            {
                return false;
            }

            #region TOP修改备注
            // Any exception from the TOP call, or from converting the order number or flag, is
            // logged and counted as a failure. A call that returns normally counts as updated.
            try
            {
                tbReq = new TOPREQ.TradeMemoUpdateRequest();
                tbReq.Tid = Convert.ToInt64(data.OrderNo);
                tbReq.Memo = data.Memo;
                tbReq.Flag = Convert.ToInt64(data.Flag);

                param = new TopUseLogParams();
                param.UserID = this.GetLoginInfo().SubTaobaoUserNick;
                param.UserIP = SyncSession.FetchResponseBody();
                param.Ati = (string)TradeSyncService.GetSessionKey();

                ShopSyncService.SharedStore.ExecuteWithSession<TOPRSP.TradeMemoUpdateResponse>(tbReq, this.GetLoginInfo().SessionKey, param);
            }
            catch (Exception ex)
            {
                WriteLog(string.Format("失败:{0}|Nick:{1},原因:{2}", data.OrderNo, this.m_shopType, ex.Message));
                return false;
            }

            WriteLog(string.Format("成功:{0}|Nick:{1}", data.OrderNo, this.m_shopType));
            #endregion
            return true;
        }

        private void workBgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The bar is measured against TradeList.Count, which equals the record count because
            // each trade yields one record. The division is integer, so 3 of 8 gives 37.
            this.ProBarDlyValue = (e.ProgressPercentage * 100) / this.TradeList.Count;
            var result = e.UserState.ToString();
            string[] resultArray;
            // The texts change only when the message splits into exactly two parts. An order
            // number that itself contains '|' leaves both texts as they were.
            if (result.Contains("|"))
            {
                resultArray = result.Split('|');
                if (resultArray.Length == 2)
                {
                    this.OrderStatusText = resultArray[0];
                    this.CounterStatusText = resultArray[1];
                }
            }

        }

        private void workBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On an error the bar stays where it stopped and the status shows the exception
            // message. Only a clean finish sets the bar to 100.
            if (e.Error != null)
            {
                this.OrderStatusText = string.Format("{0}-批量添加记录出错:{1}", this.m_shopType, e.Error.Message);
            }
            else
            {
                this.ProBarDlyValue = 100;
                this.OrderStatusText = string.Format("{0}-批量添加记录完成", this.m_shopType);
            }
            this.IsRunning = false;
        }

        /// <summary>
        /// One outgoing update. Flag is kept as a decimal string and parsed back to a number per
        /// platform in AddOrderMemo.
        /// </summary>
        private class TradeRecord
        {
            public string OrderNo { get; set; }
            public string Memo { get; set; }
            public string Flag { get; set; }
            public String ExtraInfo { get; set; }

            public TradeRecord()
            {
                this.OrderNo = "";
                this.Memo = "";
                this.Flag = "";
            }
        }
    }
}
