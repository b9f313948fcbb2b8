/*
 * Statistic action codes with explicit values 0 to 21; explicit numbering keeps each code fixed
 * even if members are reordered.
 */
namespace Zenmetra.ViewModels.Models
{
    public enum StatisticEnums
    {
        /// <summary>
        /// Value 0 is what default(StatisticEnums) yields.
        /// </summary>
        未知 = 0,
        添加店铺 = 1,
        下载订单 = 2,
        打印快递单 = 3,
        预览快递单 = 4,
        打印发货单 = 5,
        预览发货单 = 6,
        导出发货单 = 7,
        汇总表 = 8,
        配货单 = 9,
        套打 = 10,
        物流检测 = 11,
        标记发货 = 12,
        改运单号 = 13,
        修改高亮 = 14,
        将旗标和备注保存到淘宝 = 15,
        加快递单号到订单备注 = 16,
        刷新 = 17,
        高级查询 = 18,
        预览拣货单 = 19,
        打印拣货单 = 20,
        加买家留言到卖家备注 = 21,
    }
}
