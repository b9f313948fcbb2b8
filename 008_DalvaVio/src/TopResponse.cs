using System;
using System.Xml.Serialization;

namespace DalvaVio
{
    /// <summary>
    /// Base of all API responses: the error fields every reply may carry.
    /// </summary>
    [Serializable]
    public abstract class TopResponse
    {
        /// <summary>
        /// 错误码，0 为成功
        /// </summary>
        [XmlElement("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        [XmlElement("errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
