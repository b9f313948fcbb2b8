/*
 * Defines the object shapes of a print document for JSON with Newtonsoft.Json. A Document holds a
 * documentID and a list of Content entries, and each entry carries a data object, a signature and
 * a template URL. Data gathers recipient, routing, sender and shipping option objects plus waybill
 * and goods strings. Its object-valued getters create an empty instance on first read, so callers
 * can fill nested fields without null checks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Zenmetra;

namespace Zenmetra.Controller.PrintController
{
    public class services

    {
        /// <summary>
        /// JsonProperty supplies the hyphenated JSON keys, because a C# identifier cannot contain a
        /// hyphen.
        /// </summary>
        [JsonProperty("SVC-COD")]
        public SVC_COD SVC_COD { get; set; }

        [JsonProperty("SVC-PROMISE-DELIVERY")]
        public SVCPROMISEDELIVERY SVCPROMISEDELIVERY { get; set; }

        [JsonProperty("TIMED-DELIVERY")]
        public TIMED_DELIVERY TIMED_DELIVERY { get; set; }

        [JsonProperty("PAYMENT-TYPE")]
        public PAYMENT_TYPE PAYMENT_TYPE { get; set; }

        [JsonProperty("SVC-INSURE")]
        public SVC_INSURE SVC_INSURE { get; set; }

        [JsonProperty("DELIVERY-HEAVY")]
        public DELIVERY_HEAVY DELIVERY_HEAVY { get; set; }

        [JsonProperty("SVC-PRIOR-DELIVERY")]
        public SVC_PRIOR_DELIVERY SVC_PRIOR_DELIVERY { get; set; }

        [JsonProperty("SVC-VIP")]
        public SVC_VIP SVC_VIP { get; set; }

        [JsonProperty("SVC-RECEIVER-PAY")]
        public SVC_RECEIVER_PAY SVC_RECEIVER_PAY { get; set; }

        [JsonProperty("PROMISED-DELIVERY")]
        public PROMISED_DELIVERY PROMISED_DELIVERY { get; set; }
    }

    public class PROMISED_DELIVERY
    {

        [JsonProperty("value")]
        public string value { get; set; }
    }
    public class SVCPROMISEDELIVERY
    {

        [JsonProperty("promise-type")]
        public string promise_type { get; set; }
    }

    public class ShippingOption
    {

        /// <summary>
        /// With no JsonProperty here, the JSON key is the property name exactly as written.
        /// </summary>
        public string code { get; set; }


        public services services { get; set; }

        public string title { get; set; }
    }



    public class Data
    {
        /// <summary>
        /// Backing fields for the lazily created getters below; each stays null until its getter is
        /// first read.
        /// </summary>
        private Recipient _recipient;
        private RoutingInfo _routingInfo;
        private Sender _sender;
        private ShippingOption _shippingOption;

        public Recipient recipient
        {
            get
            {
                // Assigning null through the setter does not stick, because the next read creates
                // a new empty instance. When the serializer reads this getter, an unset member is
                // written as an empty object rather than null.
                if (this._recipient == null) this._recipient = new Recipient();
                return this._recipient;
            }
            set { this._recipient = value; }
        }


        public RoutingInfo routingInfo
        {
            get
            {
                if (this._routingInfo == null) this._routingInfo = new RoutingInfo();
                return this._routingInfo;
            }
            set { this._routingInfo = value; }
        }


        public Sender sender
        {
            get
            {
                if (this._sender == null) this._sender = new Sender();
                return this._sender;
            }
            set { this._sender = value; }
        }



        public ShippingOption shippingOption
        {
            get
            {
                if (this._shippingOption == null) this._shippingOption = new ShippingOption();
                return this._shippingOption;
            }
            set { this._shippingOption = value; }
        }



        public string waybillCode { get; set; }


        public string goodsInfo { get; set; }


        public string goodsName { get; set; }


        public string goodsCount { get; set; }

    }

    public class Content
    {


        /// <summary>
        /// Typed as object so any payload fits, such as a Data instance, which the serializer
        /// writes using its runtime type.
        /// </summary>
        public Object data { get; set; }

        public string signature { get; set; }

        public string templateURL { get; set; }
    }

    public class Document
    {
        private List<Content> _contents;

        public string documentID { get; set; }


        public List<Content> contents
        {
            // Creates an empty list on first read, so callers can Add without first assigning the
            // list.
            get { if (this._contents == null) this._contents = new List<Content>(); return this._contents; }
            set { this._contents = value; }
        }


    }
}
