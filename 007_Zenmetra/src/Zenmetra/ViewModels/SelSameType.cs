/*
 * Select-same criteria valued 0 (SameNone) to 8 (SameMD); SameNone is the default.
 */
namespace Zenmetra.ViewModels
{
    public enum SelSameType
    {
        SameNone,
        SameFlag,
        SameCarrier,
        SameDelivery,
        SameDlyBillStatus,
        SameDeliveryStatus,
        SameDeliveryBillStatus,
        CancelAll,
        SameMD
    }
}
