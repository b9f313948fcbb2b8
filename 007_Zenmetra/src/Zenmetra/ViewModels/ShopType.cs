namespace Zenmetra.ViewModels
{
    public enum ShopType
    {
        /// <summary>
        /// All is 0 and so is the default. The single and multi members come in pairs, and
        /// inserting one renumbers every member after it.
        /// </summary>
        All,
        /// <summary>
        /// 单拍拍
        /// </summary>
        SingleRalsaVel,
        /// <summary>
        /// 多拍拍
        /// </summary>
        MultiRalsaVel,
        /// <summary>
        /// 单淘宝
        /// </summary>
        SingleTaoBao,
        /// <summary>
        /// 多淘宝
        /// </summary>
        MultiTaoBao,
        SingleQQBuy,
        MultiQQBuy,        
        /// <summary>
        /// 单自定义
        /// </summary>
        SingleCustomize,
        /// <summary>
        /// 多自定义
        /// </summary>
        MultiCustomize
    }
}
