using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Goods.
    /// </summary>
    public class GoodsInfo : Selectable
    {
        public int GoodId { set; get; }
        public string ItemCode { set; get; } = "";
        public string OriginalName { set; get; } = "";
        public string PicUrl { set; get; } = "";
        public string SellCode { set; get; } = "";
        public int ShopId { set; get; }
        public string ShopIdent { set; get; } = "";
        public string ShortName { set; get; } = "";
        public int State { set; get; }
        public string StockCode { set; get; } = "";
    }
}
