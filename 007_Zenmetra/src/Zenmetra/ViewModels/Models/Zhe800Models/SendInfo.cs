/*
 * Data shapes for a send response: SendResult carries a status and message around one SendInfo,
 * which holds the order id and its outcome.
 */
namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class SendInfo
    {

        public string order_id { get; set; }
        /// <summary>
        /// Success and error are held as long numbers, not booleans.
        /// </summary>
        public long is_success { get; set; }
        public long error { get; set; }
        public string error_description { get; set; }
    }
    public class SendResult
    {
        public int status { get; set; }
        public SendInfo data { get; set; }
        public string message { get; set; }
    }
}
