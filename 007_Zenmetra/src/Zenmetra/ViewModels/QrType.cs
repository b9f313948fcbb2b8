/*
 * Two QR content kinds: dlyBillNo is 0 and buyerid is 1.
 */
namespace Zenmetra.ViewModels
{
    public enum QrType
    {
        dlyBillNo, buyerid
    }
}
