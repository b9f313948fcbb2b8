/*
 * Holds the summary fields of one buyer–seller trade record as plain settable properties, with no
 * logic or validation, so any parsing or checking is left to whatever code fills or reads it.
 */
namespace Zenmetra.Services._1688
{
    public class BaseInfo
    {
        public string businessType
        {
            get;
            set;
        }

        public string buyerID
        {
            get;
            set;
        }

        /// <summary>
        /// Timestamps such as this one, modifyTime, payTime, completeTime and allDeliveredTime are
        /// kept as raw strings, so ordering or comparing them needs conversion by the caller.
        /// </summary>
        public string createTime
        {
            get;
            set;
        }

        /// <summary>
        /// Id is the only numeric identifier; buyerID and sellerID are strings.
        /// </summary>
        public long Id
        {
            get;
            set;
        }

        public string modifyTime
        {
            get;
            set;
        }

        /// <summary>
        /// Money fields such as this one, shippingFee, totalAmount and refundPayment are binary
        /// doubles.
        /// </summary>
        public double refund
        {
            get;
            set;
        }

        public string remark
        {
            get;
            set;
        }

        public string sellerID
        {
            get;
            set;
        }

        public double shippingFee
        {
            get;
            set;
        }

        public string status
        {
            get;
            set;
        }

        public double totalAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the other amounts, discount is an int, and its unit is not defined here.
        /// </summary>
        public int discount
        {
            get;
            set;
        }

        /// <summary>
        /// The nested contact objects stay null until assigned, so readers must check them first.
        /// </summary>
        public BuyerContact buyerContact
        {
            get;
            set;
        }

        public SellerContact sellerContact
        {
            get;
            set;
        }

        public string tradeType
        {
            get;
            set;
        }

        public double refundPayment
        {
            get;
            set;
        }

        public string buyerRemarkIcon
        {
            get;
            set;
        }

        public string sellerRemarkIcon
        {
            get;
            set;
        }

        public string payTime
        {
            get;
            set;
        }

        public string buyerMemo
        {
            get;
            set;
        }

        public string refundStatus
        {
            get;
            set;
        }

        public string completeTime
        {
            get;
            set;
        }

        public string allDeliveredTime
        {
            get;
            set;
        }

        public string sellerMemo
        {
            get;
            set;
        }
    }
}
