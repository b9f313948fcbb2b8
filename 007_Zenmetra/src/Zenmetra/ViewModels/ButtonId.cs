/*
 * Button identifiers whose implicit values count up from zero in declaration order, so
 * DeliveryPrinter is 0 and ThreePL is 51. Inserting, removing or reordering a member shifts every
 * later value, which matters wherever these numbers are stored or compared instead of the names.
 */
namespace Zenmetra.ViewModels
{
    public enum ButtonId
    {
        DeliveryPrinter,
        PreviewdeliveryPrinter,
        PrintShipBill,
        PreviewPrintShipBill,
        ExportShipBill,
        PreviewPrintPickingBill,
        PrintPrintPickingBill,
        PickDocument,
        PickTable,
        Printing,
        AllTrade,
        MergedTrade,
        SplitTrade,
        SuspendedTrade,
        AllPaidTrade,
        FlagMemoSave,
        AddDlyNoToMemo,
        DeliveryResend,
        SendWeitPaySms,
        DelayRecTime,
        SendDlySms,
        SendOtherSms,
        SMSLog,
        SMSRecharge,
        SMSTemplateCenter,
        AdvancedSearch,
        ImportDlyBillNo,
        DroptDlyBillNo,
        Audit,
        Unaudit,
        RefreshTradeCount,
        CompletelyRemove,
        Unmerge,
        CreatePackage,
        ChooseDate,
        CloseChooseDate,
        ConfirmChooseDate,
        IgnoreIssue,
        ProcessIssue,
        SplitPackage,
        MergePackage,
        AddMsgNoToRemarks,
        CnDeliveryPrinter,
        CnPreviewdeliveryPrinter,
        HqSMS,
        HotPrintShipBill,
        FreePrint,
        ColumnSelecter,
        Balance,
        NewCnPreview,
        Invoice,
        /// <summary>
        /// The last member has value 51; adding new members after it leaves existing values
        /// unchanged.
        /// </summary>
        ThreePL
    }


}
