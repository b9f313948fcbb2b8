/*
 * Polls Taobao shops on a timer for recently created orders that are not yet stored locally, and
 * pops up a notice on the main window when a shop reaches the configured count. InitTimer reads
 * the reminder settings from configuration, sets the interval of the shared static timer and
 * attaches the tick handler. Stop and Close act on that same timer. Each tick re-reads the
 * settings and calls LoadTrades for each Taobao shop in turn. It then hands the first qualifying
 * shop's message to Popup, which marshals it onto the UI thread.
 */
using log4net;
using Newtonsoft.Json;
using LoginSupport;
using Zenmetra.Common.Models;
using Zenmetra.Models;

using Zenmetra.Utility;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using AppState;
using Clock;
using ConfigAccess;
using TradeSync4;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace Zenmetra.Controller
{
    public class MessageController
    {
        /// <summary>
        /// 用于输出调试信息的
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used by LoadTrades to check whether an order already has a local record, so only orders
        /// not yet saved are counted.
        /// </summary>
        private static Zenmetra.BLL.Trade bllTrade = new BLL.Trade();//订单业务层

        /// <summary>
        /// One timer shared by every static method here; Close releases it, while Stop only pauses
        /// it.
        /// </summary>
        private static Timer Timer = new System.Timers.Timer();

        /// <summary>
        /// 关闭定时器线程
        /// </summary>
        public static void Close()
        {
            Timer.Close();
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        public static void Stop()
        {
            Timer.Stop();
        }

        /// <summary>
        /// 初始化定时器相关
        /// </summary>
        public static void InitTimer()
        {
            try
            {
                // The reminder settings are stored as JSON under a configuration key taken from
                // resources; an empty value leaves tradeRemind null and the timer is closed below.
                string json = AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(22508));
                SetTradeRemindModel tradeRemind = null;
                if (!string.IsNullOrEmpty(json))
                {
                    tradeRemind = JsonConvert.DeserializeObject<SetTradeRemindModel>(json);
                }
                //启动订单提醒,才会进行订单提醒的查询
                bool SetTradeRemindBoo = !string.IsNullOrEmpty(json) && tradeRemind.IsOpen    ;  //是否启动订单提醒的查询

                // A TimeTick of -1 means the reminder is switched off, as do missing settings;
                // both paths close the timer instead of starting it.
                if (tradeRemind == null || tradeRemind.TimeTick == -1)
                {
                    Timer.Close();
                    return;
                }
                if (SetTradeRemindBoo == false)
                {
                    Timer.Close();
                    return;
                }
                // System.Timers intervals are in milliseconds, so a TimeTick of 60000 gives one
                // poll per minute, repeated because AutoReset is true.
                Timer.Interval = tradeRemind.TimeTick;
                Timer.AutoReset = true;
                Timer.Elapsed += new ElapsedEventHandler((sender, e) =>
                {
                    // The settings are re-read on every tick, so switching reminders off takes
                    // effect at the next tick; this overwrites the json and tradeRemind variables
                    // captured from InitTimer.
                    json = AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(22508));
                    TradesMessages message = null;
                    string messgae;
                    bool loginBoo = string.IsNullOrEmpty(json);
                    bool setTradeRemindBoo = false;    //轮询时是否符合启动订单提醒的条件
                    if (!loginBoo)
                        tradeRemind = JsonConvert.DeserializeObject<SetTradeRemindModel>(json);
                    if (loginBoo || tradeRemind.TimeTick == -1)
                        setTradeRemindBoo = false;
                    else
                        setTradeRemindBoo = tradeRemind.IsOpen;

                    // Stop, not Close, is used here, so the timer object stays usable.
                    if (loginBoo || setTradeRemindBoo == false)
                    {
                        Timer.Stop();
                        return;
                    }

                    // A snapshot of the shop list is taken on each tick.
                    ConcurrentQueue<LoginInfo> loginInfos = new ConcurrentQueue<LoginInfo>(ShopLoader.LoadShopCollection().List);
                    foreach (var loginInfo in loginInfos)
                    {
                        try
                        {
                            if (loginInfo.IsTaoBao)
                            {
                                List<Trade> tradesList = LoadTrades(loginInfo);
                                // With Count set to 5, a shop with 5 or more unsaved orders
                                // triggers a message and one with 4 does not; the break means at
                                // most one popup per tick, for the first qualifying shop in list
                                // order.
                                if (tradesList != null && tradesList.Count >= tradeRemind.Count)
                                {
                                    message = new TradesMessages();
                                    messgae = string.Format(Resources2.ResourceLookup.GetString2(331070), loginInfo.ShopName, tradesList.Count);
                                    message.Message = messgae;
                                    message.LoginInfo = loginInfo;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing shop is only logged, and the loop moves on to the next
                            // shop.
                            log.DebugFormat(Resources2.ResourceLookup.GetString2(331126), ex);
                        }
                    }
                    if (message != null)
                        Popup(message);
                });
                Timer.Start();

            }
            catch (Exception ex)
            {
                log.Error(Resources2.ResourceLookup.GetString2(22534) + ex.Message);
                Timer.Stop();
            }
        }


        /// <summary>
        /// 当为淘宝店铺时
        /// </summary>
        /// <param name="c"></param>
        private static List<Trade> LoadTrades(object c)
        {
            var loginInfo = (LoginInfo)c;
            // The work runs in a task, but task.Result below blocks the calling timer thread until
            // every page has been fetched.
            var task = Task.Factory.StartNew(() =>
            {
                var list = new List<Trade>();
                bool hasNext = true;
                int pageNo = 1;
                while (hasNext)
                {
                    try
                    {
                        TradesSoldGetRequest req = new TradesSoldGetRequest();
                        req.Fields = "tid,type,status,payment,orders,created,orders.title,orders.pic_path,orders.num,orders.price";
                        // Pages of 150 orders created in the last 30 minutes; the window is
                        // recomputed for every page, so it shifts slightly as paging goes on.
                        req.PageSize = 150L;
                        req.PageNo = pageNo++;
                        req.StartCreated = DateTime.Now.AddMinutes(-30);
                        req.EndCreated = DateTime.Now.AddMinutes(0);
                        req.Type = null;
                        req.Status = null;
                        req.UseHasNext = true;
                        TopUseLogParams useLogParams = new TopUseLogParams();
                        useLogParams.UserID = loginInfo.SubTaobaoUserNick;
                        useLogParams.UserIP = SyncSession.FetchResponseBody();
                        useLogParams.Ati = TradeSyncService.GetSessionKey();
                        //获取订单
                        TradesSoldGetResponse rsp = ShopSyncService.SharedStore.ExecuteWithSession<TradesSoldGetResponse>(req, loginInfo.SessionKey, useLogParams);
                        // An error response makes the whole call return null, dropping any pages
                        // already collected; the caller treats null as no reminder.
                        if (rsp.IsError)
                        {
                            hasNext = false;
                            return null;
                        }
                        foreach (Trade trade in rsp.Trades)
                        {
                            // Keeps only orders that have no local record under this shop's id and
                            // order number.
                            var model = bllTrade.GetByTradeNo(loginInfo.ShopId, trade.Tid.ToString());
                            if (model == null)
                            {
                                list.Add(trade);
                            }
                        }
                        hasNext = rsp.HasNext;
                    }
                    catch (Exception ex)
                    {
                        log.Error("MessageController.LoadTrades" + ex.Message);
                        // An exception ends paging but keeps the orders gathered so far, which are
                        // still returned.
                        hasNext = false;
                    }
                }
                return list;
            });
            return task.Result;
        }

        /// <summary>
        /// 弹窗口提示
        /// </summary>
        /// <param name="message"></param>
        private static void Popup(object message)
        {
            TradesMessages tradeMessaged = (TradesMessages)message;
            Action action = () =>
            {
                TradeMessage.GetInstance().ShowWin(tradeMessaged);
            };
            // Elapsed fires on a thread-pool thread, so the window must be shown through the main
            // window's dispatcher; Invoke waits until the action has run at Background priority.
            MainWindow.GetCurrentWindow().Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, action);
        }
    }
}
