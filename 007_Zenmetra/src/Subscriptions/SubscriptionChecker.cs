/*
 * Checks at most once a day per shop whether the user's subscription has expired, and shows a
 * popup if it has. The stored last-check date is compared with today's date. Today's date is saved
 * only after a successful remote reply, so a failed call is retried on the next run. args must
 * cast to both ShopInfo and LoginInfo.
 */
using System;
using log4net;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using ConfigAccess;
using Serialization;
using PddServices;
using Clock;
using Resources2;

namespace Subscriptions
{
    internal class SubscriptionChecker
    {
        static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void CheckSubscription(object args)
        {
            while (true)
            {
                string dateFormat = (string)ResourceLookup.GetString2(106);
                string lastCheckDate = (string)AppConfigHelper.GetConfigValueForShop(ResourceLookup.GetString2(126), (global::Zenmetra.Models.ShopInfo)args);
                // Both dates use the same resource format, so equal strings mean today's check has
                // already run.
                if (lastCheckDate == DateTime.Today.ToString(dateFormat))
                {
                    break;
                }

                var info = ZenmetraApiService.GetItemPromotion(SyncSession.Token, ((LoginInfo)args).Token);
                if (!info.result)
                {
                    LOG.ErrorFormat((string)ResourceLookup.GetString2(154), string.Concat(info.code, info.msg));
                    // If the failure message contains either text, the login is marked offline. No
                    // date is saved on any failure.
                    if (info.msg.Contains("请输入域信息")
                        || info.msg.Contains((string)ResourceLookup.GetString2(286)))
                    {
                        ((LoginInfo)args).IsOnline = false;
                    }
                    break;
                }

                UserOrderIsExpire result = PayloadDecoder.DeserializePayload<UserOrderIsExpire>(info.data);
                // The date is saved before the expiry branch, so an expiry notice appears at most
                // once a day.
                AppConfigHelper.SetConfigValue(ResourceLookup.GetString2(126), DateTime.Today.ToString(dateFormat), (global::Zenmetra.Models.ShopInfo)args);

                if (result.IsExpire)
                {
                    Zenmetra.Controller.NoticeController
                        .Popup(false, "过期提示", result.Msg, "知道了", 0L);
                    break;
                }
                break;
            }

        }

    }
}
