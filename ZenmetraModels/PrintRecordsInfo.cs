using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table printrecords.
    /// </summary>
    public class PrintRecordsInfo
    {
        public string BillType { set; get; } = "";
        public DateTime CreateTime { set; get; }
        public string DlyBillNo { set; get; } = "";
        public string DlyCorp { set; get; } = "";
        public string DlyCorpCode { set; get; } = "";
        public int ID { set; get; }
        public bool IsMerge { set; get; }
        public string MergeBillNo { set; get; } = "";
        public string PrintNo { set; get; } = "";
        public string ReceiverAddress { set; get; } = "";
        public string TradeNo { set; get; } = "";
        public string OldDlyCorp { set; get; } = "";
        public string OldReceiverAddress { set; get; } = "";
    }
}
