/*
 * Holds one trade record as a flat set of public read-write properties, with nothing computed,
 * checked or linked between them. Money totals are floats, while flags, times and some fees are
 * kept as strings exactly as assigned.
 */
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models
{
    public class MatrixTradesV2
    {
        /// <summary>
        /// Entries are typed only as Object, so callers must cast them; the list is null until
        /// something assigns it.
        /// </summary>
        public List<Object> promotion_details { get; set; }
        public string buyer_name { get; set; }
        public string trade_memo { get; set; }
        public string receiver_email { get; set; }
        /// <summary>
        /// Unset float amounts read as 0, so an amount that was never set looks the same as a real
        /// zero.
        /// </summary>
        public float total_goods_fee { get; set; }
        public string total_weight { get; set; }
        public string pay_time { get; set; }
        public string shipping_type { get; set; }
        public string receiver_address { get; set; }
        /// <summary>
        /// Flags such as has_invoice are strings, not bools, and are never parsed here.
        /// </summary>
        public string has_invoice { get; set; }
        public string is_delivery { get; set; }
        /// <summary>
        /// A single MatrixOrdersV2 rather than a list, and orders_number is a separate int that
        /// nothing keeps in step with it.
        /// </summary>
        public MatrixOrdersV2 orders { get; set; }
        public string is_cod { get; set; }
        public string payment_tid { get; set; }
        public string receiver_district { get; set; }
        public string receiver_city { get; set; }
        public string title { get; set; }
        public string buyer_message { get; set; }
        public float orders_discount_fee { get; set; }
        public string from_type { get; set; }
        public string tid { get; set; }
        /// <summary>
        /// Unlike the float fees, protect_fee and invoice_fee are strings, so they need parsing
        /// before any arithmetic.
        /// </summary>
        public string protect_fee { get; set; }
        public string receiver_phone { get; set; }
        public string pay_status { get; set; }
        public string status { get; set; }
        public float total_trade_fee { get; set; }
        public string buyer_uname { get; set; }
        public string receiver_zip { get; set; }
        public string shipping_tid { get; set; }
        public string receiver_mobile { get; set; }
        public float goods_discount_fee { get; set; }
        public int orders_number { get; set; }
        public string invoice_title { get; set; }
        public string invoice_fee { get; set; }
        public float discount_fee { get; set; }
        public float payed_fee { get; set; }
        /// <summary>
        /// Timestamps such as created, modified and pay_time are plain strings with no date parsing
        /// or format check.
        /// </summary>
        public string created { get; set; }
        public string userid { get; set; }
        public string modified { get; set; }
        public string is_protect { get; set; }
        public string ship_status { get; set; }
        public string payment_type { get; set; }
        public string receiver_state { get; set; }
        public string invoice_desc { get; set; }
        public float trade_discount_fee { get; set; }
        public string receiver_name { get; set; }
        public float shipping_fee { get; set; }
    }
}
