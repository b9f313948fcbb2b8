namespace Zenmetra.Models
{
    /// <summary>
    /// Both values go into the name of the shop's data file.
    /// </summary>
    public class ShopInfo
    {
        //店铺类型
        public string ShopType { get; set; }

        //店铺标识
        public string ShopIdent { get; set; }
    }
}
