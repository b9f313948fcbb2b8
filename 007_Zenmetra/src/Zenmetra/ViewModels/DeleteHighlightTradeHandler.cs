namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 删除所属组前检测组内是否有未完成订单
    /// </summary>
    public delegate void DeleteHighlightTradeHandler();

}
