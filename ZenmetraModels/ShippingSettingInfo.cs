using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table ShippingSetting.
    /// </summary>
    public class ShippingSettingInfo
    {
        public bool BuyerAdd { set; get; }
        public bool BuyerID { set; get; }
        public bool BuyerMessage { set; get; }
        public bool BuyerName { set; get; }
        public bool BuyerPhone { set; get; }
        public bool BuyerTelephone { set; get; }
        public bool CodFee { set; get; }
        public long ContentSize { set; get; }
        public bool CreateDate { set; get; }
        public bool Destination { set; get; }
        public bool DlyCompany { set; get; }
        public bool DlyNum { set; get; }
        public string FontStyle { set; get; } = "";
        public int ID { set; get; }
        public bool InvoiceTitle { set; get; }
        public bool MerchandiseAllCount { set; get; }
        public bool MerchandiseAllDisCount { set; get; }
        public bool MerchandiseAllPostAndAllPrice { set; get; }
        public bool MerchandiseAllPostPrice { set; get; }
        public bool MerchandiseAllPrice { set; get; }
        public bool MerchandiseAtt { set; get; }
        public bool MerchandiseCount { set; get; }
        public bool MerchandiseDiscount { set; get; }
        public bool MerchandiseIndex { set; get; }
        public bool MerchandiseName { set; get; }
        public bool MerchandiseNum { set; get; }
        public bool MerchandisePic { set; get; }
        public bool MerchandisePostPrice { set; get; }
        public bool MerchandisePrice { set; get; }
        public bool OrderNum { set; get; }
        public bool PackageQRCode { set; get; }
        public bool ProductURL { set; get; }
        public bool QRCode { set; get; }
        public bool SellerAdd { set; get; }
        public bool SellerID { set; get; }
        public bool SellerMessage { set; get; }
        public bool SellerName { set; get; }
        public bool SellerPhone { set; get; }
        public bool SellerTelephone { set; get; }
        public bool SendTime { set; get; }
        public int ShopId { set; get; }
        public bool ShopName { set; get; }
        public bool ShopURL { set; get; }
        public long TitleSize { set; get; }
    }
}
