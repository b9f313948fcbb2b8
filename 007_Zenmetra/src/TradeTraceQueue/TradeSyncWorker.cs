/*
 * Queues trade logistics-trace updates as actions in one static queue and runs them one at a time
 * on a background task. It also sends two Qimen requests through the shared Top gateway client.
 * Callers enqueue either a single trade or every trade of a package, deduplicated by trade number.
 * Each entry wraps the trade and status in a TradeTraceContext, whose ExecuteTrace passes them to
 * TradeTraceProcessor. Nothing queued runs until StartWorker has launched ProcessQueue, which then
 * loops forever. Exceptions from queued actions and from Qimen calls are logged, not rethrown.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;

namespace TradeTraceQueue
{
    internal class TradeSyncWorker
    {
        /// <summary>
        /// Held as object and cast back to Zenmetra.BLL.Trade where it is used; here it is only
        /// queried for package trades.
        /// </summary>
        private static readonly object tradeBll; // 声明 Zenmetra.BLL.Trade 类型的实例变量
        private static readonly ConcurrentQueue<Action> taskQueue; // 声明用于存储需要执行的任务的队列
        /// <summary>
        /// An ILog stored as object; LogError and LogErrorFormat cast it back before writing.
        /// </summary>
        private static readonly object logger; // 声明 ILog 类型的实例变量
        /// <summary>
        /// Set to true by ProcessQueue when the loop starts and never cleared, so it blocks a
        /// second loop for the life of the process.
        /// </summary>
        private static bool isRunning; // 声明一个布尔变量 isRunning

        // 初始化队列、Trade实例和日志
        static TradeSyncWorker()
        {
            taskQueue = new ConcurrentQueue<Action>();
            tradeBll = new Zenmetra.BLL.Trade();
            logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); // log4net初始化
            isRunning = false;
        }

        // 队列添加更新物流状态
        internal static void EnqueueTradeTrace(object tradeInfo, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status)
        {
            TradeTraceContext context = new TradeTraceContext();
            context.tradeInfo = (Zenmetra.Models.TradeInfo)tradeInfo;
            context.currentStatus = status;
            // Only the bound ExecuteTrace method is queued, so the trace runs later on the worker
            // task, not on the caller's thread.
            taskQueue.Enqueue(context.ExecuteTrace);
        }

        // 包裹内订单加入物流更新队列
        internal static void EnqueueTradesForPackage(object package, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status)
        {
            // 获取当前包裹的订单
            List<Zenmetra.Models.TradeInfo> tradeInfos = ((Zenmetra.BLL.Trade)tradeBll).GetModelList((string)FormatText("SELECT * FROM t_trade_i WHERE tag < 22 AND merged_id = {0} LIMIT 20", GetMergedId(package)), false, "", Zenmetra.Models.SMSType.None);

            // Trade numbers already enqueued during this call; for rows with numbers A, A and B,
            // only A and B are enqueued.
            List<string> tradeNos = new List<string>();

            // 循环每个订单，更新物流状态
            foreach (Zenmetra.Models.TradeInfo info in tradeInfos)
            {
                string tradeNo = (string)GetTradeNo(info);
                if (tradeNos.Contains(tradeNo)) continue;
                // This goes through EnqueueTradeTrace, so it only queues the update and returns at
                // once.
                TraceTrade(info, status);
                tradeNos.Add(tradeNo); // 防止同一个订单重复发同一个物流
            }

        }


        // 奇门接口
        internal static void SendTradeUserAdd(object memo, object session)
        {
            try
            {
                QimenTradeUserAddRequest request = new QimenTradeUserAddRequest();
                SetMemo(request, memo);
                // The response is not inspected here; only exceptions raised while building or
                // sending the request are logged.
                QimenTradeUserAddResponse response = ((Gateway.TopGatewayClient)GetTopClient()).ExecuteWithSession<QimenTradeUserAddResponse>(request, (string)session, null);
            }
            catch (Exception ex)
            {
                LogError(logger, "输入错误", ex);
            }
        }

        // 奇门接口
        internal static void SendEventProduce(Zenmetra.Models.QiMenStatus status, object tid, Zenmetra.Models.QiMenPlatform platform, long create, object nick, object session)
        {
            try
            {
                QimenEventProduceRequest request = new QimenEventProduceRequest();
                request.Create = create;
                SetNick(request, nick);
                SetTid(request, tid);
                SetStatus(request, status.ToString());
                SetPlatform(request, platform.ToString());
                request.Ext = "扩展字段";

                QimenEventProduceResponse response = ((Gateway.TopGatewayClient)GetTopClient()).ExecuteWithSession<QimenEventProduceResponse>(request, (string)session, null);

                // Logs a failure when the gateway reports an error or when the Qimen result is not
                // successful, so a response with no error but IsSuccess false still logs.
                if (HasError(response) || !IsSuccessful(response))
                {
                    // The argument array holds status, tid, platform, create, nick and the gateway
                    // error message, which is empty when IsError is false.
                    LogErrorFormat(logger, "失败，原因{0}，错误代码{4}", new object[]{ status, tid, platform, create, nick, HasError(response) ? GetErrorMessage(response) : "" });
                }

            }
            catch (Exception ex)
            {
                LogError(logger, "抓tid这种情况发货业务有时差直接推送，订单号{0} id解释{1}", ex);
            }
        }


        // 启动队列处理任务
        public static void StartWorker()
        {
            // 已在运行时不允许重复启动
            if (isRunning)
            {
                // This throws only once the loop has set isRunning; a second call made before that
                // still starts a task, and ProcessQueue's own check makes that task return.
                throw new Exception("执行错误");
            }
            Task.Factory.StartNew(ProcessQueue); // 开始执行
        }

        // 循环执行队列中的任务
        private static void ProcessQueue()
        {
            if (isRunning)
            {
                return;
            }
            isRunning = true;

            while (true)
            {
                // 队列为空时等待
                if (taskQueue.Count == 0)
                {
                    // An empty queue is rechecked only every 60 seconds, so work enqueued during
                    // the wait can sit for up to a minute before it runs.
                    Thread.Sleep(60000);
                    continue;
                }

                Action action;
                // Null actions are skipped; if the dequeue fails, the loop simply iterates again.
                if (taskQueue.TryDequeue(out action) && action != null) // 返回true表示有任务出队
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps one failing trace from ending the loop, which would
                        // stop all later queued work.
                        LogError(logger, "执行队列任务出错：{0}", ex);
                    }
                }
            }
        }

        internal static long GetMergedId(object package)
        {
            return ((Zenmetra.Models.PackageInfo)package).MergedId;
        }

        internal static object FormatText(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        internal static object GetTradeNo(object tradeInfo)
        {
            return ((Zenmetra.Models.TradeInfo)tradeInfo).TradeNo;
        }

        internal static void TraceTrade(object tradeInfo, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status)
        {
            EnqueueTradeTrace(tradeInfo, status);
        }

        internal static void SetMemo(object request, object memo)
        {
            ((QimenTradeUserAddRequest)request).Memo = (string)memo;
        }

        internal static object GetTopClient()
        {
            // Every Qimen call in this class uses this one gateway client taken from AppState.
            return AppState.ShopSyncService.SharedStore;
        }

        internal static bool HasError(object response)
        {
            return ((TopResponse)response).IsError;
        }

        internal static void LogError(object log, object format, object arg)
        {
            ((ILog)log).ErrorFormat((string)format, arg);
        }

        internal static void SetStatus(object request, object status)
        {
            ((QimenEventProduceRequest)request).Status = (string)status;
        }

        internal static void SetTid(object request, object tid)
        {
            ((QimenEventProduceRequest)request).Tid = (string)tid;
        }

        internal static void SetPlatform(object request, object platform)
        {
            ((QimenEventProduceRequest)request).Platform = (string)platform;
        }

        internal static void SetNick(object request, object nick)
        {
            ((QimenEventProduceRequest)request).Nick = (string)nick;
        }

        internal static bool IsSuccessful(object response)
        {
            return ((QimenEventProduceResponse)response).IsSuccess;
        }

        internal static object GetErrorMessage(object response)
        {
            return ((TopResponse)response).ErrMsg;
        }

        internal static void LogErrorFormat(object log, object format, object args)
        {
            ((ILog)log).ErrorFormat((string)format, (object[])args);
        }

        /// <summary>
        /// Carries one trade and its status from enqueue time to execution; each instance is queued
        /// once.
        /// </summary>
        private sealed class TradeTraceContext
        {
            public Zenmetra.Models.TradeInfo tradeInfo;

            public Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus currentStatus;

            public void ExecuteTrace()
            {
                // A new processor is created for every queued trace.
                TradeTraceService.TradeTraceProcessor processor = new TradeTraceService.TradeTraceProcessor();
                InvokeTraceRecord(processor, tradeInfo, currentStatus);
            }

            internal static void InvokeTraceRecord(object processor, object tradeInfo, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status)
            {
                ((TradeTraceService.TradeTraceProcessor)processor).ProcessTradeTrace((Zenmetra.Models.TradeInfo)tradeInfo, status);
            }
        }
    }
}
