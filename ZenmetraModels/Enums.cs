namespace Zenmetra.Models
{
    /// <summary>
    /// SMSent.Type of the sent SMS a trade/package list counts (SendSMSTimes). Each DAL/BLL file
    /// names the "no SMS filter" value differently; all those names are the one value 0.
    /// </summary>
    public enum SMSType
    {
        None = 0,
        Null = None,
        All = None,
        TYPE_UNKNOWN = None,
        UnSend = None,
        MangoHetong = None
    }

    /// <summary>
    /// oplog.OpType (0: 包裹, 1: 订单).
    /// </summary>
    public enum OpType
    {
        Package = 0,
        Trade = 1
    }

    /// <summary>
    /// dlyoperaterecords.OperateType.
    /// </summary>
    public enum OperateType
    {
    }

    /// <summary>
    /// dlyoperaterecords.Status.
    /// </summary>
    public enum OperateStatus
    {
    }

    /// <summary>
    /// package.IssueStatus.
    /// </summary>
    public enum IssueStatus
    {
    }

    /// <summary>
    /// Trade/threepltrade.IssueStatus.
    /// </summary>
    public enum TradeIssueStatus
    {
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
        REFUNDStatus_NOREFUND = 0
    }

    /// <summary>
    /// invoice.Status.
    /// </summary>
    public enum InvoiceStatus
    {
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
}
