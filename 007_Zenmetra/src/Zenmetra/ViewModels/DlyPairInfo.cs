/*
 * Maps XML whose Root element holds a DlyPairs list, and each Item child of that list is
 * deserialized into a DlyPairItemInfo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenmetra.ViewModels
{
    [XmlRoot("Root")]
    public class DlyPairInfo
    {
        private List<DlyPairItemInfo> dlyPairList;

        [XmlArray("DlyPairs"), XmlArrayItem("Item")]
        public List<DlyPairItemInfo> DlyPairList
        {
            get
            {
                return dlyPairList;
            }

            set
            {
                dlyPairList = value;
            }
        }
    }
}
