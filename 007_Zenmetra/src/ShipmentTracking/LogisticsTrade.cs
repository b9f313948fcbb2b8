namespace ShipmentTracking
{
    /// <summary>
    /// One result row of the smart-logistics run (shown in the Trades list; Color is "Red" or "Green").
    /// </summary>
    public class LogisticsTrade
    {
        public string TradeNo { get; set; }
        public string DlyForm { get; set; }
        public string Company { get; set; }
        public string Status { get; set; }
        public string Color { get; set; }
    }
}
