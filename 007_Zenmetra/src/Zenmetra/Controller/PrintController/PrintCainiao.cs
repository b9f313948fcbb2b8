/*
 * Plain data holders for a shipping label's routing, sender and service-option fields. RoutingInfo
 * and Sender create their nested objects on first read, so callers can set a sub-field such as
 * origin.code without creating the parent first. Each service-option class either wraps one string
 * value or has no members at all.
 */
using Zenmetra.Utility;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Web;

namespace Zenmetra.Controller.PrintController
{
    public class Consolidation
        {
        public string name { get; set; }
        public string code { get; set; }
    }
    public class Origin
        {
        public string code { get; set; }
        public string name { get; set; }
    }
    public class Sortation
        {
        public string name { get; set; }
    }
    public class RoutingInfo
        {
        /// <summary>
        /// These backing fields stay null until the matching property is first read or assigned.
        /// </summary>
        private Consolidation _consolidation;
        private Origin _origin;
        private Sortation _sortation;

        /// <summary>
        /// 集包地信息
        /// </summary>
        public Consolidation consolidation
        {
            get
            {
                // A getter never returns null. Assigning null only clears the field, and the next
                // read replaces it with a fresh, empty instance, so any earlier contents are lost.
                if (_consolidation == null)
                    _consolidation = new Consolidation();
                return _consolidation;
            }
            set { _consolidation = value; }
        }
        /// <summary>
        /// 始发地信息
        /// </summary>
        public Origin origin
        {
            get
            {
                if (_origin == null)
                    _origin = new Origin();
                return _origin;
            }
            set { _origin = value; }
        }
        /// <summary>
        /// 分拣信息对象
        /// </summary>
        public Sortation sortation
        {
            get
            {
                if (_sortation == null)
                    _sortation = new Sortation();
                return _sortation;
            }
            set { _sortation = value; }
        }
        /// <summary>
        /// 路区码
        /// </summary>
        public string routeCode { get; set; }
    }
    public class Sender
        {
        private Address _address;

        public Address address
        {
            get
            {
                // Same lazy creation as in RoutingInfo: reading address on a new Sender yields an
                // empty Address built with its parameterless constructor.
                if (_address == null)
                    _address = new Address();
                return _address;
            }
            set { _address = value; }
        }
        public string mobile { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
    }
    /// <summary>
    /// The string value is stored as given, with no parsing or range check.
    /// </summary>
    public class SVC_COD
        {
        public string value { get; set; }
    }
    public class TIMED_DELIVERY
        {
        public string value { get; set; }
    }
    public class PAYMENT_TYPE
        {
        public string value { get; set; }
    }
    public class SVC_INSURE
        {
        public string value { get; set; }
    }
    /// <summary>
    /// With no members, an instance carries nothing beyond its type.
    /// </summary>
    public class DELIVERY_HEAVY
        {
        
    }
    public class SVC_PRIOR_DELIVERY
        {
        
        }
    public class SVC_VIP
        {
       
    }
    public class SVC_RECEIVER_PAY
        {
        public string value { get; set; }
    }
    
}
