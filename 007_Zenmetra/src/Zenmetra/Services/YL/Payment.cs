/*
 * Carries one payment record as a flat set of string properties. Amounts, times and identifiers
 * are all stored as text, and the class does no parsing or validation.
 */
namespace Zenmetra.Services.YL
{
    public class Payment
    {
        public string buyer_account { get; set; }
        public string modified { get; set; }
        public string outer_no { get; set; }
        /// <summary>
        /// Because the fee is a string, a caller must parse it before doing any arithmetic.
        /// </summary>
        public string pay_fee { get; set; }
        public string pay_time { get; set; }
        public string payment_code { get; set; }
        public string payment_id { get; set; }
        public string seller_account { get; set; }
        public string status { get; set; }
        public string supplier_id { get; set; }
        public string t_begin { get; set; }
        public string tid { get; set; }
    }

}
