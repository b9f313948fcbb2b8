using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DalvaVio.Domain;

namespace DalvaVio.Response
{
    /// <summary>
    /// 应用订单列表
    /// </summary>
    [Serializable]
    [XmlRoot("AppOrderListGetResponse")]
    public class AppOrderListGetResponse : TopResponse
    {
        /// <summary>
        /// 订单总数
        /// </summary>
        [XmlElement("totalNum")]
        public int TotalNum { get; set; }

        /// <summary>
        /// 订单列表
        /// </summary>
        [XmlArray("orderList"), XmlArrayItem("order")]
        public List<Deal> OrderList { get; set; }
    }
}
