/*
 * Holds one trade record as a flat set of mutable values. Every public property reads and writes
 * its own private backing field directly, with no validation, conversion, defaulting or change
 * notification. Nothing in the type ties fields together, so the fee amounts and the buyer,
 * receiver and seller blocks agree only if callers set them that way. Properties can be assigned
 * in any order. An instance that was never populated returns null for each string property and 0
 * for each of the three decimal properties.
 */
namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// No constructor is declared, so the parameterless constructor the compiler supplies is the
    /// only way to create an instance, and every value must be filled in afterwards through the
    /// setters.
    /// </summary>
    public class FXWTrade
    {
        /// <summary>
        /// Stays null until the setter runs; the getter returns whatever was last stored, including
        /// null or an empty string.
        /// </summary>
        private string _tid;
        /// <summary>
        /// Lower-case, underscore-style names such as this one are exposed exactly as written, so
        /// renaming a property changes the member name that any code or reflection-based tool
        /// looking members up by name will see.
        /// </summary>
        public string tid
        {
            get { return _tid; }
            set { _tid = value; }
        }
        /// <summary>
        /// Declared outside the Model region like _tid, but handled the same way as the fields
        /// inside it.
        /// </summary>
        private string _dealer_order_id;
        /// <summary>
        /// The setter accepts any string without checking format or uniqueness, so two instances
        /// may carry the same value.
        /// </summary>
        public string dealer_order_id
        {
            get { return _dealer_order_id; }
            set { _dealer_order_id = value; }
        }
        #region Model
        /// <summary>
        /// created, modified, lastmodify and pay_time are plain strings that this class never
        /// parses, so any ordering applied to them directly compares text, where "9" sorts after
        /// "10".
        /// </summary>
        private string _created;
        private string _modified;
        private string _lastmodify;
        private string _pay_time;
        /// <summary>
        /// status, pay_status and ship_status are independent strings; nothing here restricts them
        /// to a fixed set of values or checks that they agree with each other.
        /// </summary>
        private string _status;
        private string _pay_status;
        private string _ship_status;
        /// <summary>
        /// Fields ending in _fee are mostly strings, but _total_goods_fee, _orders_discount_fee and
        /// _goods_discount_fee are decimal. Arithmetic across the two kinds needs the string side
        /// parsed first, and a null or non-numeric string makes a strict parse such as
        /// decimal.Parse throw.
        /// </summary>
        private string _payed_fee;
        /// <summary>
        /// As a decimal this can never be null: an instance that was never assigned reports 0,
        /// which cannot be told apart from a real zero amount.
        /// </summary>
        private decimal _total_goods_fee;
        private string _total_trade_fee;
        /// <summary>
        /// _currency and _currency_rate are stored as independent strings; no amount is converted
        /// between currencies in this class.
        /// </summary>
        private string _currency;
        private string _currency_rate;
        private string _buyer_obtain_point_fee;
        /// <summary>
        /// _is_protect, _is_cod and _has_invoice are strings rather than bool, so any text is
        /// accepted and callers must decide which values count as true.
        /// </summary>
        private string _is_protect;
        private string _protect_fee;
        private string _discount_fee;
        private string _pmt_order;
        private string _pmt_goods;
        private string _is_cod;
        /// <summary>
        /// _promotion_details, _orders and _payment_lists each hold a single string; whatever
        /// structure a caller puts inside is kept verbatim and never split or parsed here.
        /// </summary>
        private string _promotion_details;
        private decimal _orders_discount_fee;
        private string _payment_tid;
        private string _payment_type;
        private string _orders_number;
        private string _total_weight;
        /// <summary>
        /// The buyer, receiver and seller fields form three parallel groups of contact and address
        /// strings. Each field is set on its own, so copying one group to another has to be done
        /// field by field by the caller.
        /// </summary>
        private string _buyer_uname;
        private string _buyer_name;
        private string _buyer_phone;
        private string _buyer_mobile;
        private string _buyer_email;
        private string _buyer_zip;
        private string _buyer_address;
        private string _buyer_state;
        private string _buyer_city;
        private string _buyer_district;
        private string _receiver_name;
        private string _receiver_phone;
        private string _receiver_mobile;
        private string _receiver_state;
        private string _receiver_city;
        private string _receiver_district;
        private string _receiver_address;
        private string _receiver_zip;
        private string _receiver_time;
        private string _orders;
        private decimal _goods_discount_fee;
        private string _shipping_tid;
        private string _shipping_type;
        private string _shipping_fee;
        private string _has_invoice;
        private string _invoice_title;
        private string _invoice_fee;
        private string _pay_cost;
        private string _buyer_memo;
        private string _trade_memo;
        private string _seller_name;
        private string _seller_phone;
        private string _seller_mobile;
        private string _seller_address;
        private string _seller_zip;
        private string _seller_email;
        private string _seller_state;
        private string _seller_city;
        private string _seller_district;
        private string _payment_lists;
        private string _order_source;
        private string _logistics_no;
        /// <summary>
        /// Each property from here on exposes the matching field declared above. Setters store the
        /// value as given, so assigning null clears it rather than being rejected.
        /// </summary>
        public string created
        {
            set { _created = value; }
            get { return _created; }
        }
        public string modified
        {
            set { _modified = value; }
            get { return _modified; }
        }
        public string lastmodify
        {
            set { _lastmodify = value; }
            get { return _lastmodify; }
        }
        public string pay_time
        {
            set { _pay_time = value; }
            get { return _pay_time; }
        }
        public string status
        {
            set { _status = value; }
            get { return _status; }
        }
        public string pay_status
        {
            set { _pay_status = value; }
            get { return _pay_status; }
        }
        public string ship_status
        {
            set { _ship_status = value; }
            get { return _ship_status; }
        }
        public string payed_fee
        {
            set { _payed_fee = value; }
            get { return _payed_fee; }
        }
        /// <summary>
        /// Accepts any decimal, including negative values; nothing here enforces a range.
        /// </summary>
        public decimal total_goods_fee
        {
            set { _total_goods_fee = value; }
            get { return _total_goods_fee; }
        }
        /// <summary>
        /// Holds the trade total as text, separate from total_goods_fee, shipping_fee and the
        /// discount fields. No property recomputes it when those change, so a caller updating one
        /// amount must also update this one if the two should agree.
        /// </summary>
        public string total_trade_fee
        {
            set { _total_trade_fee = value; }
            get { return _total_trade_fee; }
        }
        public string currency
        {
            set { _currency = value; }
            get { return _currency; }
        }
        public string currency_rate
        {
            set { _currency_rate = value; }
            get { return _currency_rate; }
        }
        public string buyer_obtain_point_fee
        {
            set { _buyer_obtain_point_fee = value; }
            get { return _buyer_obtain_point_fee; }
        }
        public string is_protect
        {
            set { _is_protect = value; }
            get { return _is_protect; }
        }
        public string protect_fee
        {
            set { _protect_fee = value; }
            get { return _protect_fee; }
        }
        public string discount_fee
        {
            set { _discount_fee = value; }
            get { return _discount_fee; }
        }
        public string pmt_order
        {
            set { _pmt_order = value; }
            get { return _pmt_order; }
        }
        public string pmt_goods
        {
            set { _pmt_goods = value; }
            get { return _pmt_goods; }
        }
        public string is_cod
        {
            set { _is_cod = value; }
            get { return _is_cod; }
        }
        public string promotion_details
        {
            get { return _promotion_details; }
            set { _promotion_details = value; }
        }
        public decimal orders_discount_fee
        {
            set { _orders_discount_fee = value; }
            get { return _orders_discount_fee; }
        }
        public string payment_tid
        {
            set { _payment_tid = value; }
            get { return _payment_tid; }
        }
        public string payment_type
        {
            set { _payment_type = value; }
            get { return _payment_type; }
        }
        /// <summary>
        /// orders_number and total_weight are strings, so counting or summing them needs parsing by
        /// the caller.
        /// </summary>
        public string orders_number
        {
            set { _orders_number = value; }
            get { return _orders_number; }
        }
        public string total_weight
        {
            set { _total_weight = value; }
            get { return _total_weight; }
        }
        public string buyer_uname
        {
            set { _buyer_uname = value; }
            get { return _buyer_uname; }
        }
        public string buyer_name
        {
            set { _buyer_name = value; }
            get { return _buyer_name; }
        }
        public string buyer_phone
        {
            set { _buyer_phone = value; }
            get { return _buyer_phone; }
        }
        public string buyer_mobile
        {
            set { _buyer_mobile = value; }
            get { return _buyer_mobile; }
        }
        public string buyer_email
        {
            set { _buyer_email = value; }
            get { return _buyer_email; }
        }
        public string buyer_zip
        {
            set { _buyer_zip = value; }
            get { return _buyer_zip; }
        }
        public string buyer_address
        {
            set { _buyer_address = value; }
            get { return _buyer_address; }
        }
        public string buyer_state
        {
            set { _buyer_state = value; }
            get { return _buyer_state; }
        }
        public string buyer_city
        {
            set { _buyer_city = value; }
            get { return _buyer_city; }
        }
        public string buyer_district
        {
            set { _buyer_district = value; }
            get { return _buyer_district; }
        }
        public string receiver_name
        {
            set { _receiver_name = value; }
            get { return _receiver_name; }
        }
        public string receiver_phone
        {
            set { _receiver_phone = value; }
            get { return _receiver_phone; }
        }
        public string receiver_mobile
        {
            set { _receiver_mobile = value; }
            get { return _receiver_mobile; }
        }
        public string receiver_state
        {
            set { _receiver_state = value; }
            get { return _receiver_state; }
        }
        public string receiver_city
        {
            set { _receiver_city = value; }
            get { return _receiver_city; }
        }
        public string receiver_district
        {
            set { _receiver_district = value; }
            get { return _receiver_district; }
        }
        public string receiver_address
        {
            set { _receiver_address = value; }
            get { return _receiver_address; }
        }
        public string receiver_zip
        {
            set { _receiver_zip = value; }
            get { return _receiver_zip; }
        }
        public string receiver_time
        {
            set { _receiver_time = value; }
            get { return _receiver_time; }
        }
        public string orders
        {
            get { return _orders; }
            set { _orders = value; }
        }
        /// <summary>
        /// Reads 0 when never set, the same as orders_discount_fee; no difference between the two
        /// decimals is checked here.
        /// </summary>
        public decimal goods_discount_fee
        {
            set { _goods_discount_fee = value; }
            get { return _goods_discount_fee; }
        }

        public string shipping_tid
        {
            set { _shipping_tid = value; }
            get { return _shipping_tid; }
        }
        public string shipping_type
        {
            set { _shipping_type = value; }
            get { return _shipping_type; }
        }
        public string shipping_fee
        {
            set { _shipping_fee = value; }
            get { return _shipping_fee; }
        }
        public string has_invoice
        {
            set { _has_invoice = value; }
            get { return _has_invoice; }
        }
        public string invoice_title
        {
            set { _invoice_title = value; }
            get { return _invoice_title; }
        }
        public string invoice_fee
        {
            set { _invoice_fee = value; }
            get { return _invoice_fee; }
        }
        public string pay_cost
        {
            set { _pay_cost = value; }
            get { return _pay_cost; }
        }
        public string buyer_memo
        {
            set { _buyer_memo = value; }
            get { return _buyer_memo; }
        }
        public string trade_memo
        {
            set { _trade_memo = value; }
            get { return _trade_memo; }
        }
        public string seller_name
        {
            set { _seller_name = value; }
            get { return _seller_name; }
        }
        public string seller_phone
        {
            set { _seller_phone = value; }
            get { return _seller_phone; }
        }
        public string seller_mobile
        {
            set { _seller_mobile = value; }
            get { return _seller_mobile; }
        }
        public string seller_address
        {
            set { _seller_address = value; }
            get { return _seller_address; }
        }
        public string seller_zip
        {
            set { _seller_zip = value; }
            get { return _seller_zip; }
        }
        public string seller_email
        {
            set { _seller_email = value; }
            get { return _seller_email; }
        }
        public string seller_state
        {
            set { _seller_state = value; }
            get { return _seller_state; }
        }
        public string seller_city
        {
            set { _seller_city = value; }
            get { return _seller_city; }
        }
        public string seller_district
        {
            set { _seller_district = value; }
            get { return _seller_district; }
        }
        public string payment_lists
        {
            get { return _payment_lists; }
            set { _payment_lists = value; }
        }
        public string order_source
        {
            get { return _order_source; }
            set { _order_source = value; }
        }

        /// <summary>
        /// Like every other property, this one has no side effects. Repeated reads return the same
        /// value until the setter is called again.
        /// </summary>
        public string logistics_no
        {
            get { return _logistics_no; }
            set { _logistics_no = value; }
        }
        #endregion Model
    }
}
