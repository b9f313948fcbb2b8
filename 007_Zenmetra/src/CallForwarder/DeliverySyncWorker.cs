/*
 * Queues deferred jobs on one shared static queue and runs them in order on a single background
 * loop. QueueDeliverySubmission queues a call to ZenmetraApiService.SubmitOrderForm.
 * QueuePrintRecord and AddPrintRecords queue jobs that build a PrintRecordsInfo and store it
 * through the shared PrintRecords instance. Jobs can be queued before StartWorker is called, but
 * none run until StartWorker launches the loop. The loop then runs one job at a time, first in,
 * first out, and sleeps a minute whenever the queue is empty.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Filtering;
using PddServices;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;

#endregion

// ReSharper disable once CheckNamespace
namespace CallForwarder
{
    internal class DeliverySyncWorker
    {
        /// <summary>
        /// Producers are the three queue methods and the only consumer is the StartWorker loop;
        /// ConcurrentQueue lets callers on any thread enqueue while the loop dequeues.
        /// </summary>
        private static readonly ConcurrentQueue<Action> Queues = new ConcurrentQueue<Action>();
     
        /// <summary>
        /// Set to true by the worker task when its loop begins and never reset, so any later
        /// StartWorker call throws.
        /// </summary>
        private static bool _isInPool = false;
        private static Zenmetra.BLL.SmartwlTrades _Trades = new Zenmetra.BLL.SmartwlTrades();

        /// <summary>
        /// Shared by every queued job; the loop runs jobs one at a time, so these instances are
        /// used by one job at a time.
        /// </summary>
        private static Zenmetra.BLL.PrintRecords _PrintRecords = new Zenmetra.BLL.PrintRecords();
        private static Zenmetra.BLL.UserDlyForms _UserDlyForms = new Zenmetra.BLL.UserDlyForms();
        private static readonly log4net.ILog _Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// 添加打印电子面单日志
        /// </summary>
        /// <param name="TID"></param>
        /// <param name="totalFee"></param>
        /// <param name="sendTime"></param>
        /// <param name="sendRegion"></param>
        /// <param name="recRegion"></param>
        /// <param name="dlyCorp"></param>
        /// <param name="shopPlatform"></param>
        /// <param name="ShopIdent"></param>
        /// <param name="mdType"></param>
        /// <param name="dlyCode"></param>
        /// <param name="sendAddress"></param>
        /// <param name="recAddress"></param>
        internal static void QueueDeliverySubmission(string TID, string totalFee, DateTime sendTime, int sendRegion, int recRegion, string dlyCorp, SellerType shopPlatform, string ShopIdent, int mdType, string dlyCode, string sendAddress, string recAddress)
        {
            // The arguments are captured now but only sent when the worker runs this job; the two
            // zero arguments are the same for every submission.
            Queues.Enqueue(() =>
            {
                var ret = ZenmetraApiService.SubmitOrderForm(TID, totalFee, sendTime, sendRegion, recRegion, dlyCorp,
                                                             shopPlatform, ShopIdent, 0, 0, mdType, dlyCode,
                                                             sendAddress, recAddress);



            });


        }



        /// <summary>
        /// 添加打印订单记录
        /// </summary>
        /// <param name="DlyCorpCode"></param>
        /// <param name="DlyCorp"></param>
        /// <param name="DlyBillNo"></param>
        /// <param name="IsMerge"></param>
        /// <param name="MergeBillNo"></param>
        /// <param name="ReceiverAddress"></param>
        /// <param name="PrintNo"></param>
        /// <param name="TradeNo"></param>
        internal static void QueuePrintRecord(string DlyCorpCode, string DlyCorp, string DlyBillNo, string ReceiverAddress, string MergeBillNo, bool IsMerge, string PrintNo, string TradeNo)
        {
            Queues.Enqueue(() =>
            {
                // Errors while building or saving the record are logged here, so the worker loop
                // carries on with the next job.
                try
                {
                    PrintRecordsInfo PrintRecord = new PrintRecordsInfo();
                    // Every record from this method gets an empty BillType.
                    PrintRecord.BillType = "";

                    PrintRecord.DlyCorpCode = DlyCorpCode;
                    PrintRecord.DlyCorp = DlyCorp;
                    PrintRecord.DlyBillNo = DlyBillNo;
                    PrintRecord.ReceiverAddress = ReceiverAddress;
                    PrintRecord.MergeBillNo = MergeBillNo;
                    PrintRecord.IsMerge = IsMerge;
                    PrintRecord.PrintNo = PrintNo;
                    PrintRecord.TradeNo = TradeNo;
                    // Stamped when the worker runs the job, not when it was queued. If the queue
                    // was empty, this can be up to one minute plus the time taken by earlier jobs.
                    PrintRecord.CreateTime = DateTime.Now;
                    _PrintRecords.Add(PrintRecord);
                }
                catch(Exception ex)
                {
                    _Log.ErrorFormat("error:{0}", ex);
                }
                

            });

        }



        /// <summary>
        /// 添加打印订单记录
        /// </summary>
        /// <param name="row"></param>
        /// <param name="MergeBillNo"></param>
        /// <param name="IsMerge"></param>
        internal static void AddPrintRecords(TradeInfo row, string MergeBillNo, bool IsMerge)
        {
            // The row object is captured, so its fields are read when the worker runs the job, not
            // when this method is called.
            Queues.Enqueue(() =>
            {
                try
                {
                   
                    PrintRecordsInfo PrintRecord = new PrintRecordsInfo();


                    PrintRecord.BillType = "";

                    // Courier code and name start as empty strings and are filled from the
                    // delivery form found by row.DlyForm; if no form is found they stay empty.
                    PrintRecord.DlyCorpCode = "";
                    PrintRecord.DlyCorp = "";
                    UserDlyFormsInfo model = _UserDlyForms.GetDlyByName(row.DlyForm);
                    if (model != null)
                    {
                        PrintRecord.DlyCorpCode = model.DlyCorpTBCode??"";
                        PrintRecord.DlyCorp = model.DlyCorpName ?? "";
                    }
                    // Null values on the row are stored as empty strings.
                    PrintRecord.PrintNo = row.PrintNo ?? "";
                    PrintRecord.TradeNo = row.TradeNo ?? "";
                    PrintRecord.DlyBillNo = row.DlyBillNo ?? "";

                    // Every occurrence of the text "null" is removed from the address built by
                    // TradeMerger.BuildFullAddress.
                    PrintRecord.ReceiverAddress = TradeMerger.BuildFullAddress(row, "").Replace("null", "");
                    PrintRecord.MergeBillNo = MergeBillNo;
                    PrintRecord.IsMerge = IsMerge;
                    PrintRecord.CreateTime = DateTime.Now;
                    _PrintRecords.Add(PrintRecord);
                }
                catch (Exception ex)
                {
                    _Log.ErrorFormat("error:{0}", ex);
                }
              

            });


        }



        /// <summary>
        /// All state is static, so instances carry nothing.
        /// </summary>
        public DeliverySyncWorker()
        {
        }


        internal static void StartWorker()
        {
            // Fails fast once a worker loop has set the flag.
            if (_isInPool)
            {
                throw new Exception("PrintProcesses is runing!");
            }
            var t = Task.Factory.StartNew(() =>
            {
                // Second check inside the task: if another worker task has already set the flag,
                // this task ends without looping.
                if (_isInPool)
                {
                    return;
                }
                _isInPool = true;

                // The loop never exits, so this task keeps running for the life of the process.
                while (true)
                {
                    if (Queues.Count == 0)
                    {
                        // Waits 60,000 ms (1000 * 60) before checking again, so a job added to an
                        // empty queue can wait up to a minute before it runs.
                        Thread.Sleep(1000 * 60);
                    }
                    else
                    {
                        Action act;
                        // TryDequeue returns false if the queue is empty, and null actions are
                        // skipped; each pass runs at most one job.
                        if (Queues.TryDequeue(out act) && act != null)
                        {
                            act.Invoke();
                        }
                    }
                }


            });
        }
    }
}
