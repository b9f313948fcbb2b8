namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 删除选择订单前检测组内是否有未完成订单
    /// </summary>
    public delegate void DeleteCheckedTradeHandler();
}
