/*
 * Holds one reply as three unvalidated strings that XmlSerializer reads and writes as lower-case
 * child elements.
 */
using System;
using System.Xml.Serialization;

namespace DalvaVio.Domain
{
    /// <summary>
    /// 评价回复类
    /// </summary>
    [Serializable]
    public class ReplyMessage
    {
        /// <summary>
        /// Formatters that honor [Serializable] store fields by name, so renaming this field breaks
        /// data saved earlier.
        /// </summary>
        private string replyerUin;

        /// <summary>
        /// XML element names come from these attribute strings, not from the property names.
        /// </summary>
        [XmlElement("replyerUin")]
        public string ReplyerUin
        {
            get { return replyerUin; }
            set { replyerUin = value; }

        }

        private string dealCode;
        [XmlElement("dealCode")]
        public string DealCode
        {
            get { return dealCode; }
            set { dealCode = value; }

        }

        private string content;
        [XmlElement("content")]
        public string Content
        {
            get { return content; }
            set { content = value; }

        }

    }


}
