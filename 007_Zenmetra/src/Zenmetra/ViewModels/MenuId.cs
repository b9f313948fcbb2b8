/*
 * Menu command identifiers with implicit values from About (0) to DeleteTrades (46), forty-seven
 * members in all; any number stored or compared elsewhere depends on this exact order.
 */
namespace Zenmetra.ViewModels
{
    public enum MenuId
    {
        About,
        ShortcutHelp,
        Feedback,
        DownNewVersion,
        OnlineUpdate,
        DlySearch,
        Calculator,
        ZipSearch,
        TelAreaSearch,
        ShopSetting,
        Profile,
        GoodsShortName,
        DlyCorp,
        ShowRules,
        ClearHistoryTrades,
        LockPrinter,
        PrintTestPage,
        EmsPrintSetting,
        DlyBillSetting,
        TemplateManage,
        DzmdDlyBillNo,
        DzmdDlyBillNoInfo,
        DzmdDlyBillNoCancelCloseOrder,
        Designer,
        DeliveryBillSetting,
        /// <summary>
        /// Logout is 25, so adding a member above it changes that number.
        /// </summary>
        Logout,
        DownloadTrade,
        ExportTrade,
        ImportTrade,
        SMSTemplateCenter,
        ImportOldHistoryTrade,
        DzmdService,
        ImportOriginalSetting,
        CheckPrintRecords,
        CaiNiaoDlyDesigner,
        UpdateArea,
        JDUpdateArea,
        BackupDb,
        BackupDlyNo,
        Environment,
        HotDeliveryBillSetting,
        SearchTrade,
        TdHelper,
        Invoice,
        CreateUrl,
        WareHouse,
        /// <summary>
        /// Appending members after DeleteTrades leaves every existing value unchanged.
        /// </summary>
        DeleteTrades
    }
}
