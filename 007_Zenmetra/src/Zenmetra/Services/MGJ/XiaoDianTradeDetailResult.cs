/*
 * Declares data-only classes. XiaoDianTradeDetailResult pairs a Status with a result whose data
 * property holds a XiaoDianTrade. XiaoDianTradeDetailData is a flat record of buyer, receiver,
 * seller, shipping, price and promotion fields, and neither of the other two classes here refers
 * to it. None of the classes has logic or validation, so any property that is never set stays at
 * its default: null for strings, lists and objects, 0 for numbers and false for the bool.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenmetra.Services.MGJ
{
    /// <summary>
    /// Times are kept as strings such as createdStr and payTimeStr and are never parsed here, while
    /// prices and promotion amounts are plain ints with no currency or scale attached.
    /// </summary>
    public class XiaoDianTradeDetailData
    {
        public string buyerAccountId {
            get;
            set;
        }

        public string buyerName {
            get;
            set;
        }

        public int buyerUserId {
            get;
            set;
        }

        public string createdStr {
            get;
            set;
        }

        public bool isRate {
            get;
            set;
        }

        public List<ItemOrderInfo> itemOrderInfos {
            get;
            set;
        }

        public int number {
            get;
            set;
        }

        public string orderStatus {
            get;
            set;
        }

        /// <summary>
        /// The elements are untyped objects, so a caller must check each tag's runtime type before
        /// using it.
        /// </summary>
        public List<object> orderTags {
            get;
            set;
        }

        /// <summary>
        /// Order ids are long while the user ids are int, so an order id above Int32's
        /// 2,147,483,647 still fits.
        /// </summary>
        public long payOrderId {
            get;
            set;
        }

        public string payTimeStr {
            get;
            set;
        }

        public int platformPromotionAmount {
            get;
            set;
        }

        public ProcessResponseDTO processResponseDTO {
            get;
            set;
        }

        public int promotionAmount {
            get;
            set;
        }

        public string receiveTimeStr {
            get;
            set;
        }

        public string receiverAddress {
            get;
            set;
        }

        public string receiverArea {
            get;
            set;
        }

        public string receiverCity {
            get;
            set;
        }

        public string receiverMobile {
            get;
            set;
        }

        public string receiverName {
            get;
            set;
        }

        public string receiverPhone {
            get;
            set;
        }

        public string receiverProvince {
            get;
            set;
        }

        public string receiverZip {
            get;
            set;
        }

        public string sellerAccountId {
            get;
            set;
        }

        public string sellerName {
            get;
            set;
        }

        public int sellerUserId {
            get;
            set;
        }

        /// <summary>
        /// Unlike the int amount fields, the shipping cost is a string and must be parsed before
        /// any arithmetic.
        /// </summary>
        public string shipExpense {
            get;
            set;
        }

        public string shipExpressId {
            get;
            set;
        }

        public string shipExpressName {
            get;
            set;
        }

        public string shipTimeStr {
            get;
            set;
        }

        public int shipType {
            get;
            set;
        }

        public long shopOrderId {
            get;
            set;
        }

        public int shopOrderPrice {
            get;
            set;
        }

        public string shopOrderType {
            get;
            set;
        }

        public int shopPromotionAmount {
            get;
            set;
        }

        public string stageStatus {
            get;
            set;
        }
    }

    public class TradeDetailResult
    {
        public XiaoDianTrade data {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Callers reach the trade through result.data, two levels down, and either level may be null
    /// if it was never set.
    /// </summary>
    public class XiaoDianTradeDetailResult
    {
        public TradeDetailResult result {
            get;
            set;
        }

        public Status status {
            get;
            set;
        }
    }
}
