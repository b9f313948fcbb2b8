using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table invoicesetting.
    /// </summary>
    public class InvoiceSettingInfo
    {
        public DateTime CreateDate { set; get; }
        public string InvoiceShopIdent { set; get; } = "";
        public DateTime LastModify { set; get; }
        public string PayeeAddress { set; get; } = "";
        public string PayeeName { set; get; } = "";
        public string PayeeOperator { set; get; } = "";
        public string PayeeRegisterNo { set; get; } = "";
        public string PlatformCode { set; get; } = "";
        public string ShopIdent { set; get; } = "";
    }
}
