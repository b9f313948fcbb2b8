/*
 * Holds the values for one coupon: a long id, a double discount fee and six strings. Each value
 * sits in a private field behind a get/set property that stores input as given.
 */
namespace Zenmetra.Services.YouZan
{
    public class UmpTradeCoupon
    {

        long coupon_id_;
        public  long coupon_id
        {
            get { return this.coupon_id_; }
            set { this.coupon_id_ = value; }
        }

        string coupon_name_;
        public string coupon_name
        {
            get { return this.coupon_name_; }
            set { this.coupon_name_ = value; }
        }

        string coupon_type_;
        public string coupon_type
        {
            get { return this.coupon_type_; }
            set { this.coupon_type_ = value; }
        }

        string coupon_content_;
        public string coupon_content
        {
            get { return this.coupon_content_; }
            set { this.coupon_content_ = value; }
        }


        string coupon_description_;
        public  string coupon_description
        {
            get { return this.coupon_description_; }
            set { this.coupon_description_ = value; }
        }


        string coupon_condition_;
        public string coupon_condition
        {
            get { return this.coupon_condition_; }
            set { this.coupon_condition_ = value; }
        }

        /// <summary>
        /// used_at is a plain string, so no date parsing or format check happens here.
        /// </summary>
        string used_at_;
        public string used_at
        {
            get { return this.used_at_; }
            set { this.used_at_ = value; }
        }

        /// <summary>
        /// As a binary double, a fee such as 0.1 is held only approximately, so sums of fees can
        /// carry rounding error.
        /// </summary>
        double discount_fee_;
        public double discount_fee
        {
            get { return this.discount_fee_; }
            set { this.discount_fee_ = value; }
        }
        /// <summary>
        /// A new instance starts with coupon_id and discount_fee at 0 and every string null.
        /// </summary>
        public UmpTradeCoupon() { }
    }
}
