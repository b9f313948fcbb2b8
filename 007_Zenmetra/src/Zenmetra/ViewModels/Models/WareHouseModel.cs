/*
 * Pairs an int shop id with a long warehouse id.
 */
namespace Zenmetra.ViewModels.Models
{
    public class WareHouseModel
    {
        public int ShopId { get; set; }
        public long WareHouseId { get; set; }
    }
}
