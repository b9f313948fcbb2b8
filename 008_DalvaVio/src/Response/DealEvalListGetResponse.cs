using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DalvaVio.Domain;

namespace DalvaVio.Response
{
    /// <summary>
    /// 订单评价列表
    /// </summary>
    [Serializable]
    [XmlRoot("DealEvalListGetResponse")]
    public class DealEvalListGetResponse : TopResponse
    {
        /// <summary>
        /// 评价总数
        /// </summary>
        [XmlElement("totalNum")]
        public int TotalNum { get; set; }

        /// <summary>
        /// 评价列表
        /// </summary>
        [XmlArray("evalList"), XmlArrayItem("eval")]
        public List<ReplyMessage> EvalList { get; set; }
    }
}
