using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table DeliveryBillSetting.
    /// </summary>
    public class DeliveryBillSettingInfo
    {
        public string BillCountPerPage { set; get; } = "";
        public string DecimalPosition { set; get; } = "";
        public int ID { set; get; }
        public string MarginLeft { set; get; } = "";
        public string MarginTop { set; get; } = "";
        public string OrderNo { set; get; } = "";
        public string Orientation { set; get; } = "";
        public string PageHeight { set; get; } = "";
        public string PageWidth { set; get; } = "";
        public string PaperType { set; get; } = "";
        public string PrintBarcode { set; get; } = "";
        public string PrintMode { set; get; } = "";
        public string PrintPageNo { set; get; } = "";
        public string PrintStub { set; get; } = "";
        public int ShopId { set; get; }
    }
}
