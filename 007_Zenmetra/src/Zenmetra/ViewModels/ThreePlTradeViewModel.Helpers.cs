using System.Windows;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class ThreePlTradeViewModel
    {
        internal static string GetTradeShopType(object c) => ((TradeInfo)c).ShopType;
        internal static void SetSellerFlag(object c, int d) => ((TradeInfo)c).SellerFlag = d;
        internal static int GetDlyBillStatus(object c) => ((TradeInfo)c).DlyBillStatus;
        internal static int GetShipBillStatus(object c) => ((TradeInfo)c).ShipBillStatus;
        internal static string GetPrintNo(object c) => ((TradeInfo)c).PrintNo;
        internal static int GetEsTime(object c) => ((TradeAttrInfo)c).EsTime;
        internal static int GetBillInfoShopId(object c) => ((DzmdDlyBillNoInfo)c).ShopId;
        internal static void SetBillInfoShopId(object c, int d) => ((DzmdDlyBillNoInfo)c).ShopId = d;
        internal static string GetFormName(object c) => ((UserDlyFormsInfo)c).FormName;
        private static Zenmetra.BLL.Trade bllTrade;

        private sealed partial class ProcessScope
        {
            public SelectionState ViewModel;
            public int processCount;
        }

        internal static int ResolveShopValue(object c, int defaultValue) => ObjectConversion.Conversions.ToInt32OrDefault(c, defaultValue);
        internal static int GetTradeShopId(object c) => ((TradeInfo)c).ShopId;
        internal static string GetShopIdentifier(object c) => ((TradeInfo)c).ShopIdent;
        internal static bool TryRecordOperation(object shopType, object shopIdent, object tradeNo, OperateType type, OperateStatus status) => DlyOperateRecordSync.DlyOperateRecordGateway.RecordExists((string)shopType, (string)shopIdent, (string)tradeNo, type, status);
        internal static bool LogOperation(object shopType, object shopIdent, object tradeNo, OperateType type, OperateStatus status) => DlyOperateRecordSync.DlyOperateRecordGateway.RecordExists((string)shopType, (string)shopIdent, (string)tradeNo, type, status);
        internal static void ResetTradeState(object c) => DlyOperateRecordSync.DlyOperateRecordGateway.SaveTradeRecords((TradeInfo)c);
        internal static void LogOperationType(object c, OperateType type) => DlyOperateRecordSync.DlyOperateRecordGateway.SaveTradeRecordsByType((TradeInfo)c, type);
        internal static object ConcatTwoParts(object c, object d) => string.Concat(c, d);
        internal static object ConcatThreeParts(object c, object d, object e) => string.Concat(c, d, e);
        internal static object ConcatFourParts(object c, object d, object e, object f) => string.Concat(c, d, e, f);
        internal static object ConcatTwo(object c, object d) => string.Concat(c, d);
        internal static object FormatArray(object format, object[] args) => string.Format((string)format, args);
        internal static object FormatThree(object format, object c, object d, object e) => string.Format((string)format, c, d, e);
        internal static int GetLoginListCount(object c) => ((System.Collections.Generic.List<LoginInfo>)c).Count;
        internal static bool IsTbfxShop(object c) => ((LoginInfo)c).IsTBFX;
        internal static bool IsDeliveryProcessing(object c) => ((DeliveryTBV2ViewModel)c).IsProcessing;
        internal static object GetDeliveryViewModel(object c) => ((DeliveryTBV2)c).ViewModel;
        internal static object GetTradeAttrModel(object c, long tradeNo) => ((Zenmetra.BLL.TradeAttr)c).GetModel(tradeNo);
        internal static void SetEsTime(object c, int d) => ((TradeInfo)c).EsTime = d;
        internal static bool IsCustomizeShop(object c) => ((LoginInfo)c).IsCustomize;
        internal static bool IsSameText(object c, object d) => (string)c == (string)d;
        internal static object GetShopInfoType(object c) => ((LoginInfo)c).ShopType;
        internal static int GetOrderByNo(object c) => ((LoginInfo)c).OrderByNo;
        internal static int GetFormMdType(object c) => ((UserDlyFormsInfo)c).MdType;
        internal static object GetFormCorpCode(object c) => ((UserDlyFormsInfo)c).DlyCorpTBCode;
        internal static void ShowInfoMessage(object c) => Dialogs.MessageBoxHelper.ShowMessage(c);
        internal static MessageBoxResult ShowMessageBox(object c) => MessageBox.Show((string)c);
        internal static MessageBoxResult ShowMessageBox(object c, object d, MessageBoxButton button, MessageBoxImage image) => MessageBox.Show((string)c, (string)d, button, image);
        internal static object GetSelectedNormalItem(object c) => ((SelDlyViewModel)c).SelectNormalItem;
        internal static object GetSelDlyViewModel(object c) => ((Zenmetra.Views.SelDly)c).ViewModel;
        internal static object GetBoundValue(object c) => TemplatePrinting.PrintTemplateHelper.FindTemplateFile(c);
        internal static object FindDlyFormByName(object c, object d) => ((Zenmetra.BLL.UserDlyForms)c).GetDlyByName((string)d);
        internal static object FindDlyByName(object c, object d) => ((Zenmetra.BLL.UserDlyForms)c).GetDlyByName((string)d);
        internal static object FindBillNoBy(object c, object d) => ((Zenmetra.BLL.DzmdDlyBillNo)c).GetBy((string)d);
        internal static void DeleteBillNo(object c, int id) => ((Zenmetra.BLL.DzmdDlyBillNo)c).Delete(id);
        internal static object GetTradeBillNo(object c) => ((TradeInfo)c).DlyBillNo;
        internal static void SetTradeBillNo(object c, object d) => ((TradeInfo)c).DlyBillNo = (string)d;
        internal static void SetTradeBillStatus(object c, int d) => ((TradeInfo)c).DlyBillStatus = d;
        internal static void SetTradeCorpCode(object c, object d) => ((TradeInfo)c).DlyCorpCode = (string)d;
        internal static void SetTradeCorp(object c, object d) => ((TradeInfo)c).DlyCorp = (string)d;
        internal static void SetTradeIsSmart(object c, bool d) => ((TradeInfo)c).IsSmart = d;
        internal static object GetTradeBillInfo(object c) => ((TradeInfo)c).DzmdDlyBillNoInfo;
        internal static void SetTradeBillInfo(object c, object d) => ((TradeInfo)c).DzmdDlyBillNoInfo = (DzmdDlyBillNoInfo)d;
        internal static int GetBillInfoId(object c) => ((DzmdDlyBillNoInfo)c).ID;
        internal static bool IsTextEmpty(object c) => string.IsNullOrEmpty((string)c);
        internal static int CountTrades(object c) => ((System.Collections.Generic.List<TradeInfo>)c).Count;
        internal static int CountTradeLogins(object c) => ((System.Collections.Generic.Dictionary<TradeInfo, LoginInfo>)c).Count;
        internal static object LoadCurrentUserInfo() => LoginSupport.ShopLoader.LoadShopCollection();
        internal static object GetLoginByShop(object c, int shopId) => ((LoginInfoCollection)c).Get(shopId);
        internal static object RunLookupQuery(object printer, object waybillCode, object cpCode, object sessionKey) => ((WaybillPrinting.WaybillPrinter)printer).DiscardWaybill((string)cpCode, (string)waybillCode, (string)sessionKey);
        internal static bool MatchLongKey(int tradeId, object text) => OpLogging.OpLogFacade.LogPrimaryOp(tradeId, (string)text);
        internal static void LogDebugFormat(object logger, object format, object arg) => ((log4net.ILog)logger).DebugFormat((string)format, arg);
    }
}
