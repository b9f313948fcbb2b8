/*
 * Two members, All as 0 and Current as 1, in declaration order.
 */
namespace Zenmetra.ViewModels
{
    public enum ExportShopType
    {
        All,
        Current
    }; // 导出 全部展示的订单、当前页的订单

}
