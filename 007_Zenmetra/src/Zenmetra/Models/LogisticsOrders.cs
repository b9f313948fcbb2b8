namespace Zenmetra.Models
{
    /// <summary>
    /// A trade's shipping record as the order service returns it: waybill number and courier name.
    /// </summary>
    public class LogisticsOrders
    {
        public string Sid { get; set; }
        public string CompanyName { get; set; }
    }
}
