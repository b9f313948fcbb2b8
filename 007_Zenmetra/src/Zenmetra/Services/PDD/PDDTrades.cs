/*
 * Plain data holders for order records: PDDTrade carries one order's buyer, address, payment,
 * discount, shipping and status fields, and PDDTrades wraps a list of such orders with a separate
 * total count. Each public property is a bare get/set over its own private field, with no
 * validation, conversion or defaulting, so a value reads back exactly as it was written. The
 * lowercase underscore property names are the only public surface, so renaming one changes the
 * name every caller and any name-based mapping sees.
 */
namespace Zenmetra.Services.PDD
{
    using System.Collections.Generic;

    public class PDDTrade
    {
        /// <summary>
        /// None of these fields gets a value from the constructor, so strings and the list start as
        /// null and numbers start at 0 until a setter runs.
        /// </summary>
        private string orderSn;
        /// <summary>
        /// Times are kept as strings; nothing here parses or checks their format, so comparing or
        /// ordering them is left to callers.
        /// </summary>
        private string confirmTime;
        private string receiverName;
        private string createdTime;
        private string countryName;
        private string provinceName;
        private string cityName;
        private string townName;
        private string addressText;
        private string receiverPhone;
        /// <summary>
        /// Money is held as double; nothing in this class links pay, goods and discount amounts or
        /// checks that the three discount parts add up to discountAmount.
        /// </summary>
        private double payAmount;
        private double goodsAmount;
        private double discountAmount;
        /// <summary>
        /// Unlike the other amounts this is an int, so a fractional postage value needs an explicit
        /// cast and loses its fractional part.
        /// </summary>
        private int postageAmount;
        private string payNo;
        private string payType;
        private string idCardNum;
        private string idCardName;
        private long logisticsId;
        private string trackingNumber;
        private string shippingTime;
        /// <summary>
        /// Status and flag values are stored as raw ints; their meanings are not defined in this
        /// class.
        /// </summary>
        private int orderStatus;
        private int isLuckyFlag;
        private int refundStatus;
        private string updatedAt;
        private string lastShipTime;
        private string remarkText;
        /// <summary>
        /// The setter stores the list reference it is given, so later changes to that list show
        /// through item_list, and item_list stays null unless a list is assigned.
        /// </summary>
        private List<PDDOrder> itemList;
        private double platformDiscount;
        private double sellerDiscount;
        private double capitalFreeDiscount;



        public string order_sn
        {
            get { return this.orderSn; }
            set { this.orderSn = value; }
        }

        public string confirm_time
        {
            get { return this.confirmTime; }
            set { this.confirmTime = value; }
        }

        public string receiver_name
        {
            get { return this.receiverName; }
            set { this.receiverName = value; }
        }

        public string created_time
        {
            get { return this.createdTime; }
            set { this.createdTime = value; }
        }

        /// <summary>
        /// Here the public name is shorter than its backing field, as with address, postage and
        /// remark; only the property name is visible outside the class.
        /// </summary>
        public string country
        {
            get { return this.countryName; }
            set { this.countryName = value; }
        }

        public string province
        {
            get { return this.provinceName; }
            set { this.provinceName = value; }
        }

        public string city
        {
            get { return this.cityName; }
            set { this.cityName = value; }
        }

        public string town
        {
            get { return this.townName; }
            set { this.townName = value; }
        }

        public string address
        {
            get { return this.addressText; }
            set { this.addressText = value; }
        }

        public string receiver_phone
        {
            get { return this.receiverPhone; }
            set { this.receiverPhone = value; }
        }

        public double pay_amount
        {
            get { return this.payAmount; }
            set { this.payAmount = value; }
        }

        public double goods_amount
        {
            get { return this.goodsAmount; }
            set { this.goodsAmount = value; }
        }

        public double discount_amount
        {
            get { return this.discountAmount; }
            set { this.discountAmount = value; }
        }

        public int postage
        {
            get { return this.postageAmount; }
            set { this.postageAmount = value; }
        }

        public string pay_no
        {
            get { return this.payNo; }
            set { this.payNo = value; }
        }

        public string pay_type
        {
            get { return this.payType; }
            set { this.payType = value; }
        }

        public string id_card_num
        {
            get { return this.idCardNum; }
            set { this.idCardNum = value; }
        }

        public string id_card_name
        {
            get { return this.idCardName; }
            set { this.idCardName = value; }
        }

        public long logistics_id
        {
            get { return this.logisticsId; }
            set { this.logisticsId = value; }
        }

        public string tracking_number
        {
            get { return this.trackingNumber; }
            set { this.trackingNumber = value; }
        }

        public string shipping_time
        {
            get { return this.shippingTime; }
            set { this.shippingTime = value; }
        }

        public int order_status
        {
            get { return this.orderStatus; }
            set { this.orderStatus = value; }
        }

        public int is_lucky_flag
        {
            get { return this.isLuckyFlag; }
            set { this.isLuckyFlag = value; }
        }

        public int refund_status
        {
            get { return this.refundStatus; }
            set { this.refundStatus = value; }
        }

        public string updated_at
        {
            get { return this.updatedAt; }
            set { this.updatedAt = value; }
        }

        public string last_ship_time
        {
            get { return this.lastShipTime; }
            set { this.lastShipTime = value; }
        }

        public string remark
        {
            get { return this.remarkText; }
            set { this.remarkText = value; }
        }

        public List<PDDOrder> item_list
        {
            get { return this.itemList; }
            set { this.itemList = value; }
        }

        public double platform_discount
        {
            get { return this.platformDiscount; }
            set { this.platformDiscount = value; }
        }

        public double seller_discount
        {
            get { return this.sellerDiscount; }
            set { this.sellerDiscount = value; }
        }

        public double capital_free_discount
        {
            get { return this.capitalFreeDiscount; }
            set { this.capitalFreeDiscount = value; }
        }
        /// <summary>
        /// The empty constructor leaves every field at its default, so a new PDDTrade has a null
        /// item_list and zero amounts.
        /// </summary>
        public PDDTrade()

        {

        }
    }

    /// <summary>
    /// Wraps one result set of trades: total_count and trade_info are set independently.
    /// </summary>
    public class PDDTrades

    {
        /// <summary>
        /// Nothing ties totalCount to tradeInfo.Count, so the count can differ from the number of
        /// trades in the list, for example 50 against a list of 20.
        /// </summary>
        private int totalCount;
        private List<PDDTrade> tradeInfo;
        public int total_count
        {
            get { return this.totalCount; }
            set { this.totalCount = value; }
        }

        public List<PDDTrade> trade_info
        {
            get { return this.tradeInfo; }
            set { this.tradeInfo = value; }
        }

        /// <summary>
        /// As with PDDTrade, nothing is initialised, so trade_info is null and total_count is 0
        /// until they are assigned.
        /// </summary>
        public PDDTrades()

        {
        }
    }
}
