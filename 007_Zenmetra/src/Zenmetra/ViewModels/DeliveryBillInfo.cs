using System;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// A shop's delivery-bill settings as the seller-data service returns them: each section is
    /// HTML-encoded JSON text.
    /// </summary>
    public class DeliveryBillInfo
    {
        public string AppConfig { get; set; }
        public string ShippingSetting { get; set; }
        public string DeliverybillSetting { get; set; }
        public string CustomerTemplate { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
