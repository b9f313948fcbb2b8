/*
 * Holds one trade record read from JSON with Newtonsoft.Json, including receiver, buyer, seller,
 * payment, shipping and logistics details and a list of its orders. The class has no logic: a
 * serializer fills the properties and other code reads them.
 */
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    public class MgjTrade
    {
        /// <summary>
        /// The JSON key "tid" fills TradeId. Every other property binds to the key matching its own
        /// name, which Json.NET matches case-insensitively by default.
        /// </summary>
        [JsonProperty("tid")]
        public string TradeId { get; set; }
        public string title { get; set; }

        public string created { get; set; }
        public string tradetype { get; set; }

        public string status { get; set; }

        public string pay_status { get; set; }


        public string ship_status { get; set; }


        /// <summary>
        /// Fees stay the strings received, so arithmetic needs parsing first, and a missing key
        /// leaves null rather than zero.
        /// </summary>
        public string total_trade_fee { get; set; }


        public string payed_fee { get; set; }

        public string shipping_type { get; set; }


        public string payment_tid { get; set; }


        public string payment_type { get; set; }

        public string pay_time { get; set; }


        public string lastmodify { get; set; }


        public string end_time { get; set; }

        public string confirm_time { get; set; }


        public string goods_discount_fee { get; set; }


        public string orders_discount_fee { get; set; }


        public string consign_time { get; set; }


        public string receiver_name { get; set; }

        public string receiver_mobile { get; set; }

        public string receiver_email { get; set; }

        public string receiver_state { get; set; }

        public string receiver_city { get; set; }

        public string receiver_district { get; set; }

        public string receiver_address { get; set; }

        public string receiver_zip { get; set; }

        public string receiver_phone { get; set; }

        public string seller_id { get; set; }

        public string seller_uname { get; set; }

        public string buyer_name { get; set; }

        public string buyer_id { get; set; }

        public string buyer_uname { get; set; }

        public string buyer_email { get; set; }

        public string buyer_memo { get; set; }

        /// <summary>
        /// If the key is absent, this bool stays false and orders_number stays 0, so absence can't
        /// be told from a real false or zero.
        /// </summary>
        public bool buyer_rate { get; set; }

        public int orders_number { get; set; }

        public string trade_memo { get; set; }

        /// <summary>
        /// This stays null if the JSON has no orders key. Its count is not checked against
        /// orders_number.
        /// </summary>
        public List<Order> orders { get; set; }

        public string logistics_name { get; set; }

        public string logistics_no { get; set; }

        public string cod_status { get; set; }

        public string step_trade_status { get; set; }

        public string step_paid_fee { get; set; }

        public string mark_desc { get; set; }

        public bool is_errortrade { get; set; }

        /// <summary>
        /// The empty public constructor lets Json.NET create an instance before it sets the
        /// properties.
        /// </summary>
        public MgjTrade()
        {

        }
    }
}
