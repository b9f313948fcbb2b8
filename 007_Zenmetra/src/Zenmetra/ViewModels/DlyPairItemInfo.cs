/*
 * Holds one Item entry of the DlyPairs list. XmlSerializer reads and writes its three string
 * properties as XML attributes, not child elements, so an entry has the form <Item TName="…"
 * Code="…" Name="…" />.
 */
using System.Xml.Serialization;

namespace Zenmetra.ViewModels
{
    [XmlRoot("Item")]
    public class DlyPairItemInfo
    {
        private string tName;
        private string code;
        private string name;

        /// <summary>
        /// The XML names are fixed by these attribute strings, so renaming a property in code
        /// leaves the file format unchanged unless the string is edited too.
        /// </summary>
        [XmlAttribute("TName")]
        public string TName
        {
            get
            {
                return tName;
            }

            set
            {
                tName = value;
            }
        }

        [XmlAttribute("Code")]
        public string Code
        {
            get
            {
                return code;
            }

            set
            {
                code = value;
            }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

    }
}
