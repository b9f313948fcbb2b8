/*
 * Groups a seller's id, nickname and token into one plain record.
 */
namespace Zenmetra.ViewModels.Models
{
    public class OtherShopInfo
    {
        public int SellerId { get; set; }
        public string SellerNick { get; set; }
        public string Token { get; set; }
    }
}
