namespace Zenmetra.Models
{
    /// <summary>
    /// How a delivery window ships its orders. The names are the ones the delivery windows use
    /// (several were renamed per file); each is its own value.
    /// </summary>
    public enum DeliveryType
    {
        None, 淘宝普通发货, LocalSend, Online, Offline, ONLINE, Dummy, Logistics, Internet, Both, Cloud,
        Original, Unified, ThreePl, ZENMETRA, ales, MS, HFD
    }
}
