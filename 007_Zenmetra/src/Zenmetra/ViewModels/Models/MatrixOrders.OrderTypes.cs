/*
 * Plain data shapes for orders and their item lists, with no logic: a wrapper holds a list of
 * orders, each order holds an items wrapper, and that wrapper holds a list of MatrixOrderItem. Two
 * parallel order shapes differ in id types and in the items list's property name.
 */
using System;
using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models
{
    public class MatrixEcshopOrders
    {
        public List<MatrixEcshopOrder> order { get; set; }
    }

    /// <summary>
    /// Same fields as MatrixOrder, except oid and iid are numeric, orders_bn is added, and items
    /// sit under item rather than order_item.
    /// </summary>
    public class MatrixEcshopOrder
    {
        public string status { get; set; }
        public string logistics_company { get; set; }
        /// <summary>
        /// Fees, prices and weight are strings; nothing here parses or checks them.
        /// </summary>
        public string total_order_fee { get; set; }
        public string weight { get; set; }
        public string title { get; set; }
        public string discount_fee { get; set; }
        public string type { get; set; }
        public string bn { get; set; }
        public long oid { get; set; }
        public string logistics_code { get; set; }
        public MatrixEcshopOrderItems order_items { get; set; }
        public string price { get; set; }
        public bool is_oversold { get; set; }
        public string cid { get; set; }
        public string type_alias { get; set; }
        public string sale_price { get; set; }
        public int items_num { get; set; }
        public Int64 iid { get; set; }
        public string orders_bn { get; set; }
    }

    public class MatrixOrder
    {
        public string status { get; set; }
        public string logistics_company { get; set; }
        public string total_order_fee { get; set; }
        public string weight { get; set; }
        public string title { get; set; }
        public string discount_fee { get; set; }
        public string type { get; set; }
        public string bn { get; set; }
        /// <summary>
        /// Here oid and iid are strings, so they need conversion to match the numeric ids of
        /// MatrixEcshopOrder.
        /// </summary>
        public string oid { get; set; }
        public string logistics_code { get; set; }
        public MatrixOrderItems order_items { get; set; }
        public string price { get; set; }
        public bool is_oversold { get; set; }
        public string cid { get; set; }
        public string type_alias { get; set; }
        public string sale_price { get; set; }
        public int items_num { get; set; }
        public string iid { get; set; }
    }

    public class MatrixOrderItems
    {
        public List<MatrixOrderItem> order_item { get; set; }

    }

    public class MatrixEcshopOrderItems
    {
        public List<MatrixOrderItem> item { get; set; } 
    }
}
