/*
 * Models the reply to a delivery call, whose response carries only a success flag.
 */
namespace Zenmetra.Services.YouZan
{
    public class YZDeliveryResult
    {
        public DeliveryResponse response { get; set; }
    }

    public class DeliveryResponse
    {
        public bool is_success { get; set; }
    }
}
