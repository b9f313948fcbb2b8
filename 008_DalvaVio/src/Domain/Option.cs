using System;
using System.Xml.Serialization;

namespace DalvaVio.Domain
{
    /// <summary>
    /// Option Data Structure.
    /// </summary>
    [Serializable]
    public class Option
    {

        /// <summary>
        /// 附加属性ID
        /// </summary>
        [XmlElement("optionId")]
        public string OptionId { get; set; }

        /// <summary>
        /// 附加属性值
        /// </summary>
        [XmlElement("optionValue")]
        public string OptionValue { get; set; }

    }
}
