using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The closure fields and one-line wrappers that the other pieces of this class use.
    partial class JDPrintDlyAndInvoiceViewModel
    {
        private List<TradeInfo> printableTrades;

        private sealed partial class PrintClosure
        {
            public Window win;
            public JDPrintDlyAndInvoiceViewModel Owner;
            private static Func<TradeInfo, bool> MatchingTypePredicate;
            private static Func<TradeInfo, bool> NonMatchingTypePredicate;
            private static Func<TradeInfo, bool> NonMatchingTypeFilter;
        }

        internal static int CountTrades(object trades) => ((List<TradeInfo>)trades).Count;
        internal static int CountStrings(object list) => ((List<string>)list).Count;
        internal static object FormatSingle(object format, object arg) => string.Format((string)format, arg);
        internal static object FormatPair(object format, object c, object d) => string.Format((string)format, c, d);
        internal static object GetBillNo(object c) => ((TradeInfo)c).DlyBillNo;
        internal static void CloseWindow(object window) => ((Window)window).Close();
        internal static MessageBoxResult ShowMessageBoxWithOptions(object owner, object text, object caption) => MessageBox.Show((Window)owner, (string)text, (string)caption);
        internal static int GetFormMdType(object c) => ((UserDlyFormsInfo)c).MdType;
        internal static string GetCustomerCode(object c) => ((LoginInfo)c).CustomerCode;
        private int fileIndex = 0;
        private static Func<string, TradeInfo, string> JoinBillNos;

        internal static bool TradeHasDlyBillNo(object c, object where) => ((Zenmetra.BLL.Trade)c).ExistsDlyBillNo((string)where);
        internal static int GetResultCode(object c) => ((JdSdk.Response.delivery.ResultInfo)c).ResultCode;
        internal static object GetResultMessage(object c) => ((JdSdk.Response.delivery.ResultInfo)c).ResultMessage;
        internal static object GetDtoCode(object c) => ((JdSdk.Domain.Delivery.OrderInfoJosService.GetResultInfoDTO)c).Code;
        internal static object GetDtoMessage(object c) => ((JdSdk.Domain.Delivery.OrderInfoJosService.GetResultInfoDTO)c).Message;
        internal static int GetSiteId(object c) => ((JdSdk.Response.delivery.ResultInfo)c).SiteId;
        internal static string GetSiteName(object c) => ((JdSdk.Response.delivery.ResultInfo)c).SiteName;
        internal static string GetRoad(object c) => ((JdSdk.Response.delivery.ResultInfo)c).Road;
        internal static int GetSourceSortCenterId(object c) => ((JdSdk.Response.delivery.ResultInfo)c).SourceSortCenterId;
        internal static string GetSourceSortCenterName(object c) => ((JdSdk.Response.delivery.ResultInfo)c).SourceSortCenterName;
        internal static string GetOriginalCrossCode(object c) => ((JdSdk.Response.delivery.ResultInfo)c).OriginalCrossCode;
        internal static string GetOriginalTabletrolleyCode(object c) => ((JdSdk.Response.delivery.ResultInfo)c).OriginalTabletrolleyCode;
        internal static int GetTargetSortCenterId(object c) => ((JdSdk.Response.delivery.ResultInfo)c).TargetSortCenterId;
        internal static string GetTargetSortCenterName(object c) => ((JdSdk.Response.delivery.ResultInfo)c).TargetSortCenterName;
        internal static string GetDestinationCrossCode(object c) => ((JdSdk.Response.delivery.ResultInfo)c).DestinationCrossCode;
        internal static string GetDestinationTabletrolleyCode(object c) => ((JdSdk.Response.delivery.ResultInfo)c).DestinationTabletrolleyCode;
        internal static int GetAging(object c) => ((JdSdk.Response.delivery.ResultInfo)c).Aging;
        internal static string GetAgingName(object c) => ((JdSdk.Response.delivery.ResultInfo)c).AgingName;
        internal static void SetSiteId(object c, int d) => ((TradeInfo)c).SiteId = d;
        internal static void SetSiteName(object c, string d) => ((TradeInfo)c).SiteName = d;
        internal static void SetRoad(object c, string d) => ((TradeInfo)c).Road = d;
        internal static void SetSourceSortCenterId(object c, int d) => ((TradeInfo)c).SourceSortCenterId = d;
        internal static void SetSourceSortCenterName(object c, string d) => ((TradeInfo)c).SourcetSortCenterName = d;
        internal static void SetOriginalCrossCode(object c, string d) => ((TradeInfo)c).OriginalCrossCode = d;
        internal static void SetOriginalTabletrolleyCode(object c, string d) => ((TradeInfo)c).OriginalTabletrolleyCode = d;
        internal static void SetTargetSortCenterId(object c, int d) => ((TradeInfo)c).TargetSortCenterId = d;
        internal static void SetTargetSortCenterName(object c, string d) => ((TradeInfo)c).TargetSortCenterName = d;
        internal static void SetDestinationCrossCode(object c, string d) => ((TradeInfo)c).DestinationCrossCode = d;
        internal static void SetDestinationTabletrolleyCode(object c, string d) => ((TradeInfo)c).DestinationTabletrolleyCode = d;
        internal static void SetAging(object c, int d) => ((TradeInfo)c).Aging = d;
        internal static void SetAgingName(object c, string d) => ((TradeInfo)c).AgingName = d;
    }
}
