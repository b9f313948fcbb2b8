/*
 * Five label targets, valued 0 (Dly) to 4 (ShipStatus).
 */
namespace Zenmetra.ViewModels
{
    public enum OperaterLabel
    {
        Dly,
        Flag,
        DlyBill,
        ShipBill,
        ShipStatus
    }
}
