/*
 * Property-only classes with no logic. One group describes a request: a cp_code plus pairs that
 * each link a shipping address, a consignee address, an order code and a waybill code. The other
 * group wraps one waybill's recipient, routing, sender and shipping option under a single Data
 * property.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models
{

    public class WaybillDistributeInfoR
    {
        public string cp_code { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<Address_Pairs> address_pairs { get; set; }
    }
    /// <summary>
    /// 地址
    /// </summary>
    public class Address_Pairs
    {
        //发货地
        public Shipping_Address shipping_address { get; set; }
        //订单id
        public string trade_order_code { get; set; }
        //收货地
        public Consignee_Address consignee_address { get; set; }
        //物流单号
        public string waybill_code { get; set; }
    }
    /// <summary>
    /// 发货地
    /// </summary>
    public class Shipping_Address
    {
        //区
        public string Area { get; set; }
        //省
        public string province { get; set; }
        //镇
        public string Town { get; set; }
        //市
        public string City { get; set; }
        //详细地址
        public string address_detail { get; set; }
    }
    /// <summary>
    /// 收货地
    /// </summary>
    public class Consignee_Address
    {
        //区
        public string Area { get; set; }
        //省
        public string province { get; set; }
        //镇
        public string Town { get; set; }
        //市
        public string City { get; set; }
        //详细地址
        public string address_detail { get; set; }
    }

    /// <summary>
    /// Outer wrapper whose only content is the Data property.
    /// </summary>
    public class DillData
    {
        public CaiNiaoData Data { get; set; }
    }

    public class CaiNiaoData
    {
        public Recipient recipient { get; set; }
        public Routinginfo routingInfo { get; set; }
        public Sender sender { get; set; }
        public Shippingoption shippingOption { get; set; }
        /// <summary>
        /// The waybill code sits beside the nested recipient, routing, sender and shipping option
        /// objects.
        /// </summary>
        public string waybillCode { get; set; }
    }

    public class Recipient
    {

        /// <summary>
        /// This Address type has city, district, province and detail fields, with no Town field
        /// like the shipping and consignee address classes.
        /// </summary>
        public Address address { get; set; }
        public string mobile { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
    }

    public class Address
    {
        public string city { get; set; }
        public string detail { get; set; }
        public string district { get; set; }
        public string province { get; set; }
    }

    public class Routinginfo
    {
        public Consolidation consolidation { get; set; }
        public Origin origin { get; set; }
        public Sortation sortation { get; set; }

        /// <summary>
        /// routeCode is a plain string, unlike the three nested routing objects above it.
        /// </summary>
        public string routeCode { get; set; }
    }
}
