namespace Zenmetra.Models
{
    /// <summary>
    /// The order event sent to the QiMen event service; the name is sent as the status text.
    /// </summary>
    public enum QiMenStatus
    {
        Print, Send, Consign, Remark, FHPass
    }

    /// <summary>
    /// The platform named in a QiMen event; the name is sent as the platform text.
    /// </summary>
    public enum QiMenPlatform
    {
        Taobao, PlatformTaoBao, TradeRemark
    }
}
