/*
 * Polls a server for shop notices on a background loop and shows each new notice in a notice
 * window on the UI thread. InitTimer starts the loop, which walks the shop list loaded once at
 * type initialization, asks GetNotice for each qualifying shop and passes any result to Popup.
 * GetNotice keeps only notices whose id is above the id last saved in app configuration, and it
 * saves the new id itself. While the notice window is shown, the loop waits on ResetEvent.
 * UpReader separately marks a stored notice as read through the DAL.
 */
using ConfigAccess;
using Clock;
using LoginSupport;
using PddServices;
using Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace Zenmetra.Controller
{
    public class NoticeV4Controller
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static Zenmetra.DAL.Notice notice = new Zenmetra.DAL.Notice();

        /// <summary>
        /// Notice that UpReader marks as read; UpReader does nothing while this is null.
        /// </summary>
        private static NoticeInfo noticeInfo_delete = null;
        /// <summary>
        /// Created unsignaled; the polling loop blocks on it while the notice window is shown, and
        /// as an AutoResetEvent each Set releases one wait and then resets.
        /// </summary>
        public static AutoResetEvent ResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// One key is shared by every shop, so a given message id is returned by GetNotice only
        /// once, whichever shop it came from.
        /// </summary>
        private const string NoticeMsgIdKey = "NoticeMsgId";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpReader()
        {
            if (noticeInfo_delete != null)
            {
                noticeInfo_delete.IsReader = true;
                notice.Update(noticeInfo_delete);
            }
        }

        /// <summary>
        /// The queue copies the list once at type initialization; shops added to the collection
        /// later are not picked up.
        /// </summary>
        private static readonly ConcurrentQueue<LoginInfo> logins = new ConcurrentQueue<LoginInfo>(ShopLoader.LoadShopCollection().List);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitTimer()
        {
            // This loop never exits: each round sleeps 30 minutes, visits the shops, then rests 10
            // or 30 minutes.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    NoticeBase model = null;
                    LoginInfo info;
                    DateTime dt;
                    bool b;

                    Thread.Sleep(TimeSpan.FromMinutes(30));

                    // Enumerating a ConcurrentQueue works over a snapshot, so concurrent changes
                    // to the queue do not disturb this walk.
                    IEnumerator<LoginInfo> ienmState = logins.GetEnumerator();
                    try
                    {
                        while (ienmState.MoveNext())
                        {
                            info = ienmState.Current;
                            // While the window is open, wait for ResetEvent, pause 3 seconds, then
                            // move on; the current shop gets no request this round.
                            if (NoticeV4Message.IsShown)
                            {
                                ResetEvent.WaitOne();
                                Thread.Sleep(3000);
                                continue;
                            }

                            if (GlobalConfig.MainTaoBaoShopName.Equals(info.ShopName))
                            {
                                continue;
                            }

                            // Only shops with IsTaoBao or IsTBFX set are polled.
                            if (info.IsTaoBao)
                            {
                                b = true;
                            }
                            else
                            {
                                b = info.IsTBFX;
                            }

                            if (!b)
                            {
                                continue;
                            }

                            // Three minutes pass before each request, so with four qualifying
                            // shops a round spends at least 12 minutes here.
                            Thread.Sleep(TimeSpan.FromMinutes(3));
                            model = GetNotice(info);
                            if (model != null)
                            {
                                Popup(model);
                            }
                        }
                    }
                    finally
                    {
                        if (ienmState != null)
                        {
                            ienmState.Dispose();
                        }
                    }

                    Thread.Sleep(TimeSpan.FromMinutes(10));

                    dt = SyncSession.GetLocalNow();
                    // b is false only from 14 October to 15 November. On 20 October the extra 20
                    // minutes are skipped and the rest after the walk is 10 minutes; on 1 December
                    // it is 30.
                    switch (dt.Month)
                    {
                        case 10:
                            b = dt.Day < 14;
                            break;
                        case 11:
                            b = dt.Day > 15;
                            break;
                        default:
                            b = true;
                            break;
                    }
                    if (b)
                    {
                        Thread.Sleep(TimeSpan.FromMinutes(10));
                        Thread.Sleep(TimeSpan.FromMinutes(10));
                    }
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NoticeBase GetNotice(LoginInfo info)
        {
            NoticeBase noticeBase = null;
            bool bol_isNew = false;

            try
            {
                // The shop registration call returns the notice payload in its data field.
                ApiResult<string> result = ZenmetraApiService.RegisterShop(info);

                if (!result.result)
                {
                    log.ErrorFormat("获取公告发生错误：{0}，{1}", result.code, result.msg);
                    return null;
                }

                if (String.IsNullOrWhiteSpace(result.data))
                {
                    return null;
                }

                MsgDetail msg = PayloadDecoder.DeserializePayload<MsgDetail>(result.data);
                if (msg == null)
                {
                    return null;
                }

                string txtMsgId = AppConfigHelper.ReadConfigValue(NoticeMsgIdKey);
                long longMsgID = 0;
                // A missing or unparseable stored id counts as a new notice.
                if (String.IsNullOrEmpty(txtMsgId))
                {
                    bol_isNew = true;
                }
                else
                {
                    bol_isNew = !long.TryParse(txtMsgId, out longMsgID);
                }
                if (!bol_isNew)
                {
                    // Example: a stored 41 and an incoming 42 give a new notice; a stored 42 gives
                    // null.
                    bol_isNew = longMsgID < msg.MsgId;
                }
                if (!bol_isNew)
                {
                    return null;
                }

                noticeBase = new NoticeBase();

                noticeBase.Content = msg.MsgContent;
                noticeBase.LinkUrl = msg.MsgLinkUrl;
                noticeBase.Title = msg.MsgTitle;
                noticeBase.PicUrl = msg.MsgPicUrl;

                // The id is saved before the window is shown, so a popup that fails is not retried
                // for this id.
                AppConfigHelper.SaveConfig(NoticeMsgIdKey, msg.MsgId.ToString(CultureInfo.InvariantCulture));
                return noticeBase;
            }
            catch (Exception ex)
            {
                // Any exception, including one from deserializing, is logged and treated as no
                // notice.
                log.Error("调用接口获取公告发生异常： " + ex.Message);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Popup(object notice)
        {
            Action ac = () =>
            {
                NoticeV4Message noticeMsg = NoticeV4Message.GetOrCreateInstance();
                // The cast throws if notice is not a NoticeBase; InitTimer only passes GetNotice
                // results here.
                noticeMsg.ShowWin((NoticeBase)notice);
            };
            // Invoke is synchronous, so the polling thread waits until the UI thread runs the
            // action at Background priority.
            MainWindow.GetCurrentWindow().Dispatcher.Invoke(DispatcherPriority.Background, ac);
        }
    }
}
