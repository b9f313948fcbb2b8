using System;
using System.Xml.Serialization;

namespace DalvaVio.Domain
{
    /// <summary>
    /// ShopCategoryList Data Structure.
    /// </summary>
    [Serializable]
    public class ShopCategoryList
    {
        /// <summary>
        /// 自身ID
        /// </summary>
        [XmlElement("categoryId")]
        public string CategoryId { get; set; }

        /// <summary>
        /// 店铺商品类目 ID
        /// </summary>
        [XmlElement("categoryCode")]
        public string CategoryCode { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        [XmlElement("parentId")]
        public string ParentId { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [XmlElement("sequence")]
        public string Sequence { get; set; }

        /// <summary>
        /// 小图连接
        /// </summary>
        [XmlElement("picLink")]
        public string PicLink { get; set; }

        /// <summary>
        /// 商品数
        /// </summary>
        [XmlElement("itemCount")]
        public int ItemCount { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        [XmlElement("level")]
        public string Level { get; set; }

        /// <summary>
        /// 是否为叶子(0为否；1 为是)
        /// </summary>
        [XmlElement("hasLeaf")]
        public bool HasLeaf { get; set; }

        /// <summary>
        /// 类目链接
        /// </summary>
        [XmlElement("categoryLink")]
        public string CategoryLink { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [XmlElement("desc")]
        public string Desc { get; set; }

    }
}
