namespace Zenmetra.Models
{
    /// <summary>
    /// The order-line settings saved as JSON by the settings window (0 = off, 1 = on).
    /// </summary>
    public class SetParamInfo
    {
        public int PrepaidDeposit { get; set; }
        public int COD { get; set; }
        public int VirtualDelivery { get; set; }
    }
}
