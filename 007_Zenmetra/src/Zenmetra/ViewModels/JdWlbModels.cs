/*
 * Plain data shapes for order and waybill details; member names are snake_case, so Newtonsoft.Json
 * writes them unchanged as JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public class Address
    {
        public string province { get; set; }
        public string city { get; set; }
        public string area { get; set; }
        public string town { get; set; }
        public string division_id { get; set; }
        public string address_detail { get; set; }
    }
    public class TradeOrderInfoCols
    {
        public Address consignee_address { get; set; }
        public string consignee_name { get; set; }
        public string consignee_phone { get; set; }
        public string item_name { get; set; }
        public string order_channels_type { get; set; }
        public List<string> trade_order_list { get; set; }
    }

    public class TradeOrderInfoU : TradeOrderInfoCols
    {
        public string waybill_code { get; set; }
    }



    /// <summary>
    /// Holds public fields, not properties; Newtonsoft.Json serializes both by default. Its address
    /// and order members use the Addressi and TradeOrderInfoColsi types rather than Address and
    /// TradeOrderInfoCols.
    /// </summary>
    public class WlbWayBillGetInfo
    {
        public string cp_code;
        public Addressi shipping_address;
        public TradeOrderInfoColsi trade_order_info_cols;
    }
}
