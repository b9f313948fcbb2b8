/*
 * XML-serializable configuration: a root GarrorenConfig element holds a Watermark element, whose
 * ExpressWaybill child text is read into a string.
 */
using System;
using System.Xml.Serialization;

namespace Zenmetra.ViewModels
{
    [Serializable]
    [XmlRoot(ElementName = "GarrorenConfig")]
    public class GarrorenConfigInfo
    {
        [XmlElement("Watermark")]
        public Watermark Watermark { get; set; }
    }

    [Serializable]
    [XmlRoot(ElementName = "Watermark")]
    public class Watermark
    {
        [XmlElement("ExpressWaybill")]
        public String ExpressWaybill { get; set; }
    }
}
