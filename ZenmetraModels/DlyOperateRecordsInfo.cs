using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table dlyoperaterecords.
    /// </summary>
    public class DlyOperateRecordsInfo
    {
        public DateTime CreateDate { set; get; }
        public string DlyBillNo { set; get; } = "";
        public string DlyForm { set; get; } = "";
        public long Id { set; get; }
        public OperateStatus OperateStatus { set; get; }
        public OperateType OperateType { set; get; }
        public string ShopIdent { set; get; } = "";
        public string ShopType { set; get; } = "";
        public string TradeNo { set; get; } = "";
        public bool IsChecked { set; get; }
        public string OperateMsg { set; get; } = "";
        public object ErrBrush { set; get; }
    }
}
