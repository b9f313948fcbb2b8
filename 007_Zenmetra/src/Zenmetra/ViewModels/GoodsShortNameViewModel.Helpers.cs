using System;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class GoodsShortNameViewModel
    {
        internal static string GetLoginStatus(object c) => ((LoginInfo)c).Status;
        internal static bool GetIsOnline(object c) => ((LoginInfo)c).IsOnline;
        internal static void SetGoodsShortName(object c, object d) => ((GoodsInfo)c).ShortName = (string)d;
        internal static string GetGoodsShortName(object c) => ((GoodsInfo)c).ShortName;
        internal static void SetGoodsState(object c, int d) => ((GoodsInfo)c).State = d;
        private LoginInfo currentLoginInfo;
        private static JdSdk.DefaultJdClient JdClient => AppConfigProvider.JdAuthHelper.GetJdClient();

        private void SetCurrentLoginInfo(LoginInfo loginInfo) => CurrentLoginInfo = loginInfo;
        internal static object GetProgressViewModel(object c) => ((Views.ProgressWindow)c).ViewModel;
        internal static void SetProgressMessage(object c, object d) => ((ProgressWindowViewModel)c).SetMsg((string)d);
        internal static object GetShopFilterWords(object c) => ((LoginInfo)c).FilterWords;
        internal static DateTime GetLastDownloadTime(object c) => ((LoginInfo)c).LastDownloadGoods;
        internal static object GetShopName(object c) => ((LoginInfo)c).ShopName;
        internal static bool IsPddShop(object c) => ((LoginInfo)c).IsPDD;
        internal static bool IsCustomizeShop(object c) => ((LoginInfo)c).IsCustomize;
        internal static MySql.Data.MySqlClient.MySqlTransaction BeginDbTransaction() => Zenmetra.BLL.DbAccess.GetDbTransaction();
        internal static long GetPddGoodsId(object c) => ((PddGoods)c).goods_id;
        internal static string GetPddGoodsName(object c) => ((PddGoods)c).goods_name;
        internal static int GetPddGoodsIsOnsale(object c) => ((PddGoods)c).is_onsale;
        internal static string GetPddGoodsImageUrl(object c) => ((PddGoods)c).image_url;
        internal static GoodsInfo LoadGoodsModel(object c, int shopId, object itemCode) => ((Zenmetra.BLL.Goods)c).GetModel(shopId, (string)itemCode);
        internal static string ForwardToHelper(object tokens, object text) => StringOperations.TextHelpers.ExtractTokenValue(tokens, text);
        internal static void SetGoodsImageUrl(object c, object d) => ((GoodsInfo)c).PicUrl = (string)d;
        internal static void SetGoodsPicture(object c, object d) => ((GoodsInfo)c).PicUrl = (string)d;
        internal static void AddGoodsInTransaction(object c, object goods, object trans) => ((Zenmetra.BLL.Goods)c).Add((GoodsInfo)goods, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static void UpdateGoodsInTransaction(object c, object goods, object trans) => ((Zenmetra.BLL.Goods)c).Update((GoodsInfo)goods, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static bool IsJdResponseError(object c) => ((JdSdk.JdResponse)c).IsError;
        internal static object GetJdErrorCode(object c) => ((JdSdk.JdResponse)c).ErrCode;
        internal static object GetJdErrorMessage(object c) => ((JdSdk.JdResponse)c).ZhErrMsg;
        internal static bool GetApiResultSuccess(object c) => ((Zenmetra.Common.Models.ApiResult<string>)c).result;
        internal static string GetUserIdentity() => Clock.SyncSession.FetchResponseBody();
        internal static string GetClientIp() => TradeSync4.TradeSyncService.GetSessionKey();
        internal static Gateway.TopGatewayClient GetCurrentSession() => AppState.ShopSyncService.SharedStore;
        internal static bool IsTaskCompleted(object c) => ((System.Threading.Tasks.Task)c).IsCompleted;
    }
}
