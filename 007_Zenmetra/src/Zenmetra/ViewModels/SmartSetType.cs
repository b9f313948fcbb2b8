/*
 * Five smart-setting categories, valued 0 (CpSet) to 4 (WareHouseSearch).
 */
namespace Zenmetra.ViewModels
{
    public enum SmartSetType
    {
        CpSet,
        BuyerRemark,
        SpecialLine,
        WareHouse,
        WareHouseSearch
    }
}
