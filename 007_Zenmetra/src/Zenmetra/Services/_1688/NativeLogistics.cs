/*
 * Maps one delivery address onto settable properties. Newtonsoft.Json attributes rename only two
 * keys; the rest bind by name.
 */
using Newtonsoft.Json;

namespace Zenmetra.Services._1688
{
    public class NativeLogistics
    {
        public string address
        {
            get;
            set;
        }

        /// <summary>
        /// JSON key "area" is read into District.
        /// </summary>
        [JsonProperty("area")]
        public string District
        {
            get;
            set;
        }

        public string areaCode
        {
            get;
            set;
        }

        /// <summary>
        /// City and Town have no attribute; Newtonsoft's case-insensitive matching binds "city" and
        /// "town" when reading.
        /// </summary>
        public string City
        {
            get;
            set;
        }

        public string contactPerson
        {
            get;
            set;
        }

        public string mobile
        {
            get;
            set;
        }

        public string province
        {
            get;
            set;
        }

        /// <summary>
        /// JSON key "zip" is read into PostalCode.
        /// </summary>
        [JsonProperty("zip")]
        public string PostalCode
        {
            get;
            set;
        }

        public string townCode
        {
            get;
            set;
        }

        public string Town
        {
            get;
            set;
        }

        public string telephone
        {
            get;
            set;
        }
    }
}
