/*
 * Statistic codes with explicit values 0 to 11; zero is the enum's default.
 */
namespace Zenmetra.ViewModels.Models
{
    public enum StatisticStayEnum
    {
        未知 = 0,
        设置 = 1,
        店铺信息 = 2,
        发货单设置 = 3,
        自定义发货单 = 4,
        快递单设置 = 5,
        我的模板管理 = 6,
        快递单模板编辑器 = 7,
        初始化向导 = 8,
        商品简称 = 9,
        高级查询 = 10,
        智能发货 = 11
}
}
