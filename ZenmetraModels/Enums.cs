namespace Zenmetra.Models
{
    /// <summary>
    /// SMSent.Type of the sent SMS a trade/package list counts (SendSMSTimes). Each DAL/BLL file
    /// names the "no SMS filter" value differently; all those names are the one value 0.
    /// The other values are the SMS template types (logistics notices, reminders, and the
    /// template groups whose blocked words SmsTemplateCatalog lists).
    /// </summary>
    public enum SMSType
    {
        None = 0,
        Null = None,
        All = None,
        TYPE_UNKNOWN = None,
        UnSend = None,
        MangoHetong = None,
        无SMS = None,
        卖家支出 = None,
        ACCEPT = 1,
        SF_PICKED = 2,
        ZJS_PICKED = 3,
        SF_SENDED = 4,
        ZJS_SENDED = 5,
        SIGNED = 6,
        Remind = 7,
        Global = 8,
        Common = 9,
        ServiceStaff = 10,
        ServiceManage = 11,
        Agent = 12,
        Member = 13
    }

    /// <summary>
    /// oplog.OpType (0: 包裹, 1: 订单). 007 writes trade logs as 开单/订单 and package logs as 充值.
    /// </summary>
    public enum OpType
    {
        Package = 0,
        Trade = 1,
        订单 = Trade,
        开单 = Trade,
        充值 = Package
    }

    /// <summary>
    /// dlyoperaterecords.OperateType. 发货 is the shipping record that
    /// DlyOperateRecordGateway.SaveTradeRecords writes (named DlyLose there).
    /// </summary>
    public enum OperateType
    {
        Print = 0,
        发货 = 1,
        DlyLose = 发货,
        CancelDlyBill = 2,
        PlatformDistribution = 3
    }

    /// <summary>
    /// dlyoperaterecords.Status. Records are written as Unchanged and looked up as
    /// Success/Succeed/成功 before writing, so these are one value.
    /// </summary>
    public enum OperateStatus
    {
        Unchanged = 0,
        Success = Unchanged,
        Succeed = Unchanged,
        成功 = Unchanged,
        Faile = 1
    }

    /// <summary>
    /// package.IssueStatus.
    /// </summary>
    public enum IssueStatus
    {
        NoIssue = 0,
        Issue = 1
    }

    /// <summary>
    /// Trade/threepltrade.IssueStatus (0: 未提出问题, 1: 已提出问题, as the trade grid lists them).
    /// </summary>
    public enum TradeIssueStatus
    {
        NoIssue = 0,
        Issue = 1,
        IgnoreIssue = 2
    }

    /// <summary>
    /// package.Status / MergedTrade.Status, also DlyBillStatus and ShipBillStatus (column default 0).
    /// </summary>
    public enum Status
    {
        UNKNOWN = 0,
        PRINT_FINISHED = 1,
        PRINT_SUCCESS = 2
    }

    /// <summary>
    /// Trade.DlyBillStatus/ShipBillStatus of a downloaded trade: 1 marks it for waybill sync
    /// (as the grids test "ShipBillStatus == 1").
    /// </summary>
    public enum EDlyBillSynState
    {
        NONE = 0,
        MUST_SYN = 1
    }

    /// <summary>
    /// Trade.ShipStatus of a downloaded trade: 1 marks it as shipped/for ship sync.
    /// </summary>
    public enum EShipSynState
    {
        NONE = 0,
        MUST_SYN_SHIP = 1
    }

    /// <summary>
    /// package.ShipStatus (column default 0).
    /// </summary>
    public enum FlagCheck
    {
        UNCHECKED = 0
    }

    /// <summary>
    /// package.RefundStatus (column default 0).
    /// </summary>
    public enum RefundStatus
    {
        REFUNDStatus_NOREFUND = 0,
        UNREFUND = REFUNDStatus_NOREFUND,
        REFUND_SUCCSESS = 1
    }

    /// <summary>
    /// invoice.Status: created locally, requested from the platform ("processing"), then success,
    /// fail or invalid.
    /// </summary>
    public enum InvoiceStatus
    {
        Created = 0,
        Requested = 1,
        Success = 2,
        Failed = 3,
        Invalid = 4
    }

    /// <summary>
    /// invoice.IvoiceKind.
    /// </summary>
    public enum IvoiceKind
    {
    }

    /// <summary>
    /// invoice.BusinessType.
    /// </summary>
    public enum BusinessType
    {
    }

    /// <summary>
    /// invoice.InvoiceType.
    /// </summary>
    public enum InvoiceType
    {
    }

    /// <summary>
    /// Trade.StateInt.
    /// </summary>
    public enum EnumTradeStatus
    {
        Completed = 5
    }

    /// <summary>
    /// Trade.StateInt as the order downloads map each platform's status (the same column as
    /// EnumTradeStatus: 0 imported/unknown, 2 waiting to ship, 3 shipped, 5 finished). Each
    /// mapping names these values its own way; those names are aliases.
    /// </summary>
    public enum TradeStatus
    {
        None = 0,
        All = None, ALL_TRADES = None, Unknown = None, Gxp_Unknown = None, UNSYNCED = None, ThereIsRfundApply = None,
        WaitPay = 1,
        WAIT_BUYER_PAY = WaitPay, WaitBuyerPay = WaitPay, WaitPaying = WaitPay, NotPaid = WaitPay, Gxp_WaitBuyerPay = WaitPay, StepWaitFinalPay = WaitPay,
        WaitSend = 2,
        WAIT_SELLER_SEND_GOODS = WaitSend, WaitSellerSendGoods = WaitSend, WaitSellerSend = WaitSend, Gxp_WaitSellerSend = WaitSend, Paid = WaitSend,
        CodWaitSend = WaitSend, WaitPickUp = WaitSend, StepWaitPickUp = WaitSend,
        WaitConfirm = 3,
        WAIT_BUYER_CONFIRM_GOODS = WaitConfirm, WaitBuyerConfirmGoods = WaitConfirm, WaitBuyerConfirm = WaitConfirm, Gxp_WaitBuyerConfirm = WaitConfirm,
        Sent = WaitConfirm, Shipped = WaitConfirm, Deliver = WaitConfirm, Issued = WaitConfirm, StepIssued = WaitConfirm, CodWaitConfirm = WaitConfirm,
        Signed = 4,
        Yiqianshou = Signed,
        Finished = 5,
        TRADE_FINISHED = Finished, TradeFinished = Finished, Finish = Finished, Success = Finished, TradeSuccess = Finished, Gxp_TradeFinished = Finished,
        CodSuccess = Finished, StepSuccess = Finished,
        Closed = 6,
        TRADE_CLOSED = Closed, TradeClosed = Closed, Close = Closed, Cancel = Closed, Gxp_TradeClosed = Closed, CodClosed = Closed, StepClose = Closed,
        Refunding = 7,
        TRADE_REFUNDING = Refunding
    }
}
