using System;
using System.Xml.Serialization;

namespace DalvaVio.Domain
{
    /// <summary>
    /// DealItem Data Structure.
    /// </summary>
    [Serializable]
    public class DealItem
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [XmlElement("itemCode")]
        public string ItemCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [XmlElement("itemName")]
        public string ItemName { get; set; }
        /// <summary>
        /// 成交单价
        /// </summary>
        [XmlElement("itemDealPrice")]
        public double ItemDealPrice { get; set; }
        /// <summary>
        /// 购买数量
        /// </summary>
        [XmlElement("itemDealCount")]
        public int ItemDealCount { get; set; }
    }
}
