/*
 * Holds one shop record as plain settable properties. The strings start empty rather than null,
 * and the other values start at their type defaults. A set of read-only flags compares ShopType
 * with fixed codes to tell which platform the shop belongs to.
 */
using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Shop. ShopType and ShopIdent also go into the name of the shop's data file.
    /// </summary>
    public class ShopInfo
    {
        //店铺类型
        public string ShopType { get; set; } = "";

        //店铺标识
        public string ShopIdent { get; set; } = "";

        /// <summary>
        /// An unset DateTime property such as CreateTime or LastDownloadTrade reads as
        /// DateTime.MinValue, and an unset number reads as zero.
        /// </summary>
        public string ApiLicence { get; set; } = "";
        public DateTime CreateTime { get; set; }
        public string CustomerCode { get; set; } = "";
        public bool FilterOrderTaker { get; set; }
        public string FilterWords { get; set; } = "";
        public bool IsCustomize { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime LastDownloadGoods { get; set; }
        public DateTime LastDownloadTrade { get; set; }
        public int OrderByNo { get; set; }
        public string OrderTakerPrefix { get; set; } = "";
        public string OrderTakerSuffix { get; set; } = "";
        public string QRCodeUrl { get; set; } = "";
        public DateTime RefreshTime { get; set; }
        /// <summary>
        /// SellerId, SellerIdV2 and SessionId are long, while ShopId is int.
        /// </summary>
        public long SellerId { get; set; }
        public long SellerIdV2 { get; set; }
        public string SenderMobile { get; set; } = "";
        public string SenderName { get; set; } = "";
        public string SenderPhone { get; set; } = "";
        public string SenderZip { get; set; } = "";
        public long SessionId { get; set; }
        public string ShopAddress { get; set; } = "";
        public string ShopCategory { get; set; } = "";
        public string ShopCity { get; set; } = "";
        public string ShopDistrict { get; set; } = "";
        public int ShopId { get; set; }
        public string ShopName { get; set; } = "";
        public string ShopState { get; set; } = "";
        public string ShopUrl { get; set; } = "";

        // Platform of the shop, from ShopType: the codes the login calls pass for each platform.
        public bool IsTaoBao { get { return ShopType == "TaoBao"; } }
        /// <summary>
        /// Each flag is recomputed on every read with a case-sensitive string equality. At most one
        /// can be true, and none is true while ShopType is empty.
        /// </summary>
        public bool IsJD { get { return ShopType == "JD"; } }
        public bool IsPDD { get { return ShopType == "PDD"; } }
        public bool IsZhe800 { get { return ShopType == "Zhe800"; } }
        public bool IsMGJ { get { return ShopType == "MGJ"; } }
        public bool IsA1688 { get { return ShopType == "1688"; } }
        /// <summary>
        /// The codes differ in case, so "CaiNiao" or "Cainiao" leaves IsCaiNiao false.
        /// </summary>
        public bool IsCaiNiao { get { return ShopType == "cainiao"; } }
        public bool IsYZ { get { return ShopType == "yz"; } }
        public bool IsXiaoDian { get { return ShopType == "xiaodian"; } }
    }
}
