using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table tb_sku.
    /// </summary>
    public class TbSkuInfo
    {
        public DateTime CreateTime { set; get; }
        public long Oid { set; get; }
        public long SkuId { set; get; }
    }
}
