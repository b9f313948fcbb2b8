/*
 * Shows notices to the user, both ones fetched from the server and ones queued locally, through a
 * single shared static queue. InitTimer starts a background loop that wakes every five minutes,
 * skips the round if a notice window is already showing, and otherwise asks GetNotice for the next
 * item. GetNotice fetches the server notice, drops it if its NoticeId matches the one stored in
 * AppConfig, and otherwise records that id and enqueues it. It then dequeues one item in FIFO
 * order. After showing a notice, the loop blocks on _resetEvent until something signals it.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Views;
using Zenmetra.BLL;
using Clock;
using PddServices;
using Serialization;
using Notice = Zenmetra.Common.Models.Notice;
namespace Zenmetra.Controller
{
    public class NoticeController
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
        /// <summary>
        /// Static, so every instance and the static AddQueue/Popup helpers share one FIFO queue.
        /// </summary>
        static readonly ConcurrentQueue<Notice> queue = new ConcurrentQueue<Notice>();//充当消息服务的队列
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne in the polling loop.
        /// </summary>
        public static AutoResetEvent _resetEvent = new AutoResetEvent(false);
        private int NoticeTimer = 3;
        string NoticeAPI;
        private AppConfig bllAppConfig;
        /// <summary>
        /// Created lazily on first access and then reused.
        /// </summary>
        AppConfig appconfig { get { return bllAppConfig ?? (bllAppConfig = new AppConfig()); } }
      
        /// <summary>
        /// 构造函数
        /// </summary>
        public NoticeController()
        {
            // Used as the AppConfig key under which the last seen server NoticeId is stored.
            NoticeAPI = "Notice/GetNotice";
        }

        /// <summary>
        /// 定时请求服务端消息
        /// </summary>
        public void InitTimer()
        {
            // Each call starts another independent polling loop over the same static queue.
            Task task = new Task(new Action(Notice));
            task.Start();
        }  

        //获取服务器的Notice
        private Notice GetNotice()
        {
            Notice notice = null;
            Notice outVar = null;
            try
            {
                #region 获取服务器端记录
                AppConfigInfo appconfigInfo = appconfig.GetByKey(NoticeAPI);
                var respon = ZenmetraApiService.GetRefundList(SyncSession.Token);
                if (respon.result)
                {
                    // Returning here skips the dequeue below, so locally queued notices wait for a
                    // later round.
                    if (string.IsNullOrEmpty(respon.data))
                    {
                        return null;
                    }
                    notice = PayloadDecoder.DeserializePayload<Notice>(respon.data);
                    if (appconfigInfo != null)
                    {
                        // Duplicate check, e.g. stored "42" and server NoticeId 42 returns null,
                        // so the same notice never pops up twice.
                        if (appconfigInfo.CValue.Equals(notice.NoticeId.ToString()))
                        {
                            return null;
                        }
                        appconfigInfo.CValue = notice.NoticeId.ToString();
                        appconfig.Update(appconfigInfo);
                    }
                    else
                    {
                        appconfigInfo = new AppConfigInfo();
                        appconfigInfo.CKey = NoticeAPI;
                        appconfigInfo.CValue = notice.NoticeId.ToString();
                        appconfig.Add(appconfigInfo);
                    }
                    notice.IsServerNotice = true;
                    queue.Enqueue(notice);
                }
                // Runs even when the server call fails, so local notices still get delivered.
                // Being FIFO, it may return an earlier local notice rather than the server one
                // just added.
                queue.TryDequeue(out outVar);//出队
                #endregion

            }
            catch (Exception ex)
            {
                log.Error("获取服务端的Notice" + ex.Message);
                // On any failure nothing is shown this round, and items already queued stay in the
                // queue.
                outVar = null;
            }

            return outVar;
        }

        /// <summary>
        ///弹出消息框(类静态方法 可以访问静态变量)
        /// </summary>
        /// <param name="IsServerNotice">是不是服务端消息</param>
        public static void Popup(bool IsServerNotice, string Title, string Summary, string Link = "", long NoticeId = 0)
        {
            Notice notice = new Notice();
            notice.NoticeId = NoticeId;
            notice.Title = Title;
            notice.Summary = Summary;
            notice.Link = Link;
            notice.IsServerNotice = IsServerNotice;
            Popup(notice);
        }
        /// <summary>
        /// Same as the overload above, but also sets IsShowImg.
        /// </summary>
        public static void Popup(bool IsServerNotice, string Title, string Summary,bool isShowImg, string Link = "", long NoticeId = 0)
        {
            Notice notice = new Notice();
            notice.NoticeId = NoticeId;
            notice.Title = Title;
            notice.Summary = Summary;
            notice.Link = Link;
            notice.IsServerNotice = IsServerNotice;
            notice.IsShowImg = isShowImg;
            Popup(notice);
        }
        /// <summary>
        /// 添加到队列
        /// </summary>
        /// <param name="NoticeId"></param>
        /// <param name="Title"></param>
        /// <param name="Summary"></param>
        /// <param name="Link"></param>
        public static void AddQueue(bool IsServerNotice, string Title, string Summary, string Link = "",long NoticeId=0)
        {
            Notice notice = new Notice();
            notice.NoticeId = NoticeId;
            notice.Title = Title;
            notice.Summary = Summary;
            notice.Link = Link;
            notice.IsServerNotice = IsServerNotice;
            AddQueue(notice);
        }

        /// <summary>
        /// Only queues the notice; it is shown when the polling loop next reaches it.
        /// </summary>
        public static void AddQueue(Notice notice)
        {
            queue.Enqueue(notice);
        }

        private static void Popup(object notice)
        {
            Notice obj = (Notice)notice;
            // Invoke runs the window call synchronously on the UI thread at Background priority.
            MainWindow.GetInstance().Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                NoticeMessage.GetInstance().ShowWin(obj);
            }));
        }

        /// <summary>
        /// 获取系统公告
        /// </summary>
        void Notice()
        {
            Notice temp = null;
            while (true)
            {
                // The sleep comes first, so the first check happens five minutes after InitTimer.
                Thread.Sleep(TimeSpan.FromMinutes(5));
                //如果已经有Notice弹出 等下一轮
                if (Zenmetra.Views.NoticeMessage.IsShown)
                {
                    continue;
                }
                temp = GetNotice();
                if (temp != null)
                {
                    Popup(temp);
                    // Blocks this loop until _resetEvent is signalled, so only one notice shown
                    // here is pending at a time.
                    _resetEvent.WaitOne();
                }
            }

        }
    }
}
