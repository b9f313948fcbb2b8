/*
 * Runs the shop sign-in dialog. After a confirmed sign-in whose shop is stored, it starts
 * background trade and refund sync, then checks the subscription tier on a worker task. The three
 * short LoginTaoBao overloads all call the full one with a null loginInfo. ValidateSubscribe
 * writes the expiry timestamp onto loginInfo and may set the static ShopSyncService.isSyncEnabled
 * flag, which then decides whether SwitchFreeAndBusiness runs on the main window's dispatcher. The
 * rest loads navigation settings from config, fetches shop details through the Top API and maps a
 * seller credit score to an image name.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using AppState;
using ConfigAccess;
using PddServices;
using RefundSync;
using Serialization;
using Clock;

namespace Zenmetra.Services
{
    public class TBShopReptile
    {
        private readonly static log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static System.Text.Encoding TaobaoEncoding = System.Text.Encoding.GetEncoding("UTF-8");
        /// <summary>
        /// 打开登录页面
        /// </summary>
        public static bool LoginTaoBao()
        {
            string loginNickname;
            Zenmetra.ViewModels.LoginInfo loginInfo = null;
            // Only the boolean survives; the LoginInfo and nickname set by a successful sign-in
            // are dropped here.
            var isLogin = TBShopReptile.LoginTaoBao(ref loginInfo, out loginNickname, "TaoBao");
            return isLogin;
        }
        /// <summary>
        /// 打开登录页面
        /// </summary>
        public static bool LoginTaoBao(out string loginNickname)
        {
            Zenmetra.ViewModels.LoginInfo loginInfo = null;
            // The nickname is passed back to the caller, but the LoginInfo filled in by the
            // sign-in is dropped.
            var isLogin = TBShopReptile.LoginTaoBao(ref loginInfo, out loginNickname, "TaoBao");
            return isLogin;
        }
        /// <summary>
        /// 打开登录页面(指定登陆渠道)
        /// </summary>
        public static bool LoginTaoBao(string shopType)
        {
            string loginNickname;
            Zenmetra.ViewModels.LoginInfo loginInfo = null;
            // Same as the parameterless overload, except the caller picks the channel that the
            // dialog and the shop lookup use.
            var isLogin = TBShopReptile.LoginTaoBao(ref loginInfo, out loginNickname, shopType);
            return isLogin;
        }
        /// <summary>
        /// Returns true only when the dialog is confirmed and the signed-in shop is stored under
        /// shopType and not deleted, as the other platforms' sign-ins do. Only then are loginInfo
        /// and loginNickname replaced; otherwise loginInfo stays as passed in and loginNickname is
        /// null.
        /// </summary>
        public static Boolean LoginTaoBao(ref Zenmetra.ViewModels.LoginInfo loginInfo, out String loginNickname, string shopType = "TaoBao")
        {
            Boolean isLogin = false;
            loginNickname = null;
            string shopIdent = null;
            var isExistsShop = false;
            // The dialog receives the caller's current loginInfo, which may be null, together with
            // the channel.
            var loginWindows = new Zenmetra.Views.LoginTaoBaoV2(loginInfo,shopType);
            loginWindows.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? loginResult = loginWindows.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null count as not confirmed.
            if (loginResult==true)
            {
                shopIdent = loginWindows.ViewModel.LoginInfo.ShopIdent;

                //旺铺信息
                var shop = new Zenmetra.BLL.Shop();
                // The stored shop is looked up by channel plus the ShopIdent the dialog's view
                // model ended with.
                var shopInfo = shop.GetBy(shopType, shopIdent);
                // The sign-in has already added or updated the record, so a missing or deleted
                // one means it did not store this shop.
                if (shopInfo != null && !shopInfo.IsDeleted)
                {
                    isExistsShop = true;
                }
                if (isExistsShop)
                {
                    loginInfo = loginWindows.ViewModel.LoginInfo;
                    loginNickname = shopIdent;
                    loginInfo.Status = "1";//默认添加后，设置为状态为生效中
                    // The order is: refresh the shop list, start the sync workers, then queue the
                    // subscription check. The check runs on another task, so true is returned
                    // without waiting for it.
                    MainWindow.GetInstance().RefreshShopList();
                    StartupCheckTrade(loginInfo);
                    ValidateSubscribeAsync(loginInfo);
                    isLogin = true;
                }
            }
            return isLogin;
        }
        /// <summary>
        /// 启动订阅进程
        /// </summary>
        /// <param name="loginInfo"></param>
        public static void StartupCheckTrade(Zenmetra.ViewModels.LoginInfo loginInfo)
        {
            // Each call creates and starts new worker instances, and none of them is kept in a
            // field here.
            var taobaoMessageValidate = new TaobaoChangedTradeSync.TradeSyncWorker(loginInfo);
            taobaoMessageValidate.Start();

            var pddMessageService = new RefundSyncService(loginInfo);
            pddMessageService.StartBackgroundSync();
        }

        /// <summary>
        /// 异步验证是否订阅
        /// </summary>
        /// <param name="loginInfo"></param>
        public static void ValidateSubscribeAsync(Zenmetra.ViewModels.LoginInfo loginInfo)
        {
            // The task is started and not awaited; ValidateSubscribe catches exceptions from the
            // service call and decoding itself.
            Task.Factory.StartNew(() =>
            {
                ValidateSubscribe(loginInfo);
            });
        }
        /// <summary>
        /// 验证是否订阅
        /// </summary>
        /// <param name="loginInfo"></param>
        public static void ValidateSubscribe(Zenmetra.ViewModels.LoginInfo loginInfo)
        {
            // A null loginInfo returns before any service call or field change.
            if (loginInfo == null)
            {
                return;
            }
            DateTime subScribeTime = DateTime.MinValue;
            try
            {
                // Both the app session token and the shop's own token go to the promotion query.
                var result = ZenmetraApiService.GetPromotionList(SyncSession.Token, loginInfo.Token);

                TaobaoUserVersion taobaoUserVersion = null;
                bool isBusiness = false;
                // On an unsuccessful result the error is logged and the method returns early, so
                // ExprieTime keeps its previous value.
                if (result.result)
                {
                    taobaoUserVersion = PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.TaobaoUserVersion>(result.data);
                }
                else
                {
                    log.ErrorFormat("请求授权失败：【{0}】", result.code + result.msg);
                    return;
                }
                //存在授权记录
                if (taobaoUserVersion != null)
                {
                    // Version 0 or a missing record counts as free; version 1 or higher counts as
                    // business.
                    isBusiness = taobaoUserVersion.Version >= 1 ? true : false;
                }

                // The free path also returns before ExprieTime is written, so that field is only
                // updated for business shops or after an exception.
                if (!isBusiness)
                {
                    return;
                }

                // Worked cases: Version 5 sets the expiry but leaves the sync flag alone. Version
                // 10 or above also turns on shop sync.
                subScribeTime = Zenmetra.Utility.Extensions.Ext_ToDateTime(taobaoUserVersion.ExpireTime);
                if (taobaoUserVersion.Version >= 10)
                {
                    // The flag is static and shared; this method only ever sets it to true.
                    ShopSyncService.isSyncEnabled = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("访问授权服务异常：" + ex.ToString());
            }

            // Also reached after an exception. ExprieTime is then the timestamp of
            // DateTime.MinValue unless the expiry had already been parsed.
            loginInfo.ExprieTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(subScribeTime);

            // This reads the shared flag, not this call's result, so a flag left true by an
            // earlier call also triggers the switch.
            if (ShopSyncService.isSyncEnabled)
            {
                SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
            }
        }

        public static void LoadSetting()
        {
            Zenmetra.Models.SetParamInfo info = null;
            try
            {
                // The LineSet value is a JSON string. If it is blank or fails to parse, info stays
                // null, the error is only logged, and null is still handed to SetLeftNav.
                string jsonInfo = AppConfigHelper.ReadConfigValue(ConfigKey.LineSet);
                if(!string.IsNullOrWhiteSpace(jsonInfo))
                {
                    info = JsonConvert.DeserializeObject<Zenmetra.Models.SetParamInfo>(jsonInfo);
                }
            }
            catch (System.Exception ex)
            {
                log.Error(string.Format("读取设置文件发生异常：{0}", ex.Message));
            }


            if (MainWindow.GetInstance() != null)
            {
                Action action = null;
                action = delegate
                {
                    MainWindow.GetViewModel().SetLeftNav(info);
                };
                // Invoke is synchronous, so the caller waits until the UI thread has applied the
                // navigation settings.
                MainWindow.GetInstance().Dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }

        /// <summary>
        /// This is built on first use and reused for every later switch.
        /// </summary>
        private static ThreadStart showAdCallback = null;
        /// <summary>
        /// 切换免费版和商业版
        /// </summary>
        /// <param name="isBusiness"></param>
        public static void SwitchFreeAndBusiness(bool isBusiness)
        {
            // A false argument does nothing; only the business path has an action.
            if (!isBusiness)
            {
                return;
            }
            if (MainWindow.GetInstance() != null)
            {
                if (showAdCallback == null)
                {
                    showAdCallback = new ThreadStart(delegate
                    {
                        // The check is repeated on the UI thread because the window may be gone by
                        // the time the queued delegate runs.
                        if (MainWindow.GetInstance() == null)
                        {
                            return;
                        }
                        MainWindow.GetInstance().ShowAd();
                    });
                }
                ThreadStart callback = showAdCallback;
                // Invoke blocks the caller, which here is usually the background task from
                // ValidateSubscribeAsync, until ShowAd has finished on the UI thread.
                MainWindow.GetInstance().Dispatcher.Invoke(callback, new object[0]);
            }
        }

        /// <summary>
        /// 获取淘宝店铺的经营信息
        /// </summary>
        public static Top.Api.Domain.Shop GetTaoBaoShopInfo(string ShopIdent, int AppKey, string AppSecret, long UpdateTime)
        {
            Top.Api.Response.ShopGetResponse shop = null;
            try
            {
                Top.Api.Request.ShopGetRequest request = new ShopGetRequest();
                // Only these five shop fields are requested, so the rest of the returned Shop is
                // left unfilled.
                request.Fields = "sid,cid,title,pic_path,created";
                request.Nick = ShopIdent;
                // The request runs through the shared client in ShopSyncService with a null
                // session.
                shop = ShopSyncService.SharedStore.Execute<Top.Api.Response.ShopGetResponse>(request, null);
                if (shop != null)
                {
                    // An error response falls through and yields null, just like a null response.
                    if (!shop.IsError)
                    {
                        return shop.Shop;
                    }

                }
            }
            catch
            {

            }


            // Null is returned on an error response, a null response, or any exception, since the
            // catch swallows it without logging.
            return null;

        }
        /// <summary>
        /// 获取淘宝信用等级
        /// </summary>
        /// <param name="seller_credit"></param>
        public static string GetTaoBaoRank(int seller_credit)
        {
            // Thresholds are strict "greater than", checked from the highest down. For example,
            // 10000001 gives goldcrown.gif but 10000000 gives goldcrown_1.gif, and 150 skips
            // diamond_5.gif and gives crown.gif.
            string rank = "";
            if (seller_credit > 10000000)
            {
                return "goldcrown.gif";
            }
            else if (seller_credit > 5000000)
            {
                return "goldcrown_1.gif";
            }
            else if (seller_credit > 2000000)
            {
                return "goldcrown_2.gif";
            }
            else if (seller_credit > 1000000)
            {
                return "goldcrown_3.gif";
            }
            else if (seller_credit > 500000)
            {
                return "heart.gif";
            }
            else if (seller_credit > 200000)
            {
                return "heart_1.gif";
            }
            // This is a plain if rather than else if, but every earlier branch returns, so the
            // chain behaves the same.
            if (seller_credit > 100000)
            {
                return "heart_2.gif";
            }
            else if (seller_credit > 50000)
            {
                return "heart_3.gif";
            }
            else if (seller_credit > 20000)
            {
                return "heart_4.gif";
            }
            else if (seller_credit > 10000)
            {
                return "heart_5.gif";
            }
            else if (seller_credit > 5000)
            {
                return "diamond.gif";
            }
            else if (seller_credit > 2000)
            {
                return "diamond_1.gif";
            }
            else if (seller_credit > 1000)
            {
                return "diamond_2.gif";
            }
            else if (seller_credit > 500)
            {
                return "diamond_3.gif";
            }
            else if (seller_credit > 250)
            {
                return "diamond_4.gif";
            }
            else if (seller_credit > 150)
            {
                return "diamond_5.gif";
            }
            else if (seller_credit > 90)
            {
                return "crown.gif";
            }
            else if (seller_credit > 40)
            {
                return "crown_1.gif";
            }
            else if (seller_credit > 10)
            {
                // Scores from 11 to 40 land here.
                return "crown_3.gif";
            }
            else if (seller_credit >= 4)
            {
                return "crown_4.gif";
            }
            return rank;
        }
    }
}
