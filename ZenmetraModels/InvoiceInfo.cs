using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table invoice.
    /// </summary>
    public class InvoiceInfo
    {
        public string AntiFakeCode { set; get; } = "";
        public BusinessType BusinessType { set; get; }
        public string CipherText { set; get; } = "";
        public string DeviceNo { set; get; } = "";
        public string FilePath { set; get; } = "";
        public decimal InvoiceAmount { set; get; }
        public string InvoiceCode { set; get; } = "";
        public DateTime InvoiceDate { set; get; }
        public string InvoiceItems { set; get; } = "";
        public string InvoiceNo { set; get; } = "";
        public InvoiceType InvoiceType { set; get; }
        public IvoiceKind IvoiceKind { set; get; }
        public DateTime LastModify { set; get; }
        public string Memo { set; get; } = "";
        public string PayeeRegisterNo { set; get; } = "";
        public string PayerName { set; get; } = "";
        public string PayerRegisterNo { set; get; } = "";
        public string PlatformCode { set; get; } = "";
        public string PlatformTid { set; get; } = "";
        public string QrCode { set; get; } = "";
        public string SerialNo { set; get; } = "";
        public string ShopIdent { set; get; } = "";
        public InvoiceStatus Status { set; get; }
        public decimal SumPrice { set; get; }
        public decimal SumTax { set; get; }
        public string TradeNo { set; get; } = "";
        public string TriggerStatus { set; get; } = "";
    }
}
