namespace TDServices.Model
{
    /// <summary>
    /// One refund as the service returns it: the JSON of a TOP refund query,
    /// {"refund_get_response":{"refund":{...}}}. The model assembly it came from is not in the
    /// repository; this holds the fields RefundSyncService reads.
    /// </summary>
    public class RefundResult
    {
        public RefundGetResponse refund_get_response { get; set; }
    }

    public class RefundGetResponse
    {
        public RefundDetail refund { get; set; }
    }

    public class RefundDetail
    {
        public long tid { get; set; }
        public long oid { get; set; }
        public string status { get; set; }
        public string order_status { get; set; }
    }
}
