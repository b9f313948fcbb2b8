/*
 * Five delivery methods declared on one line, valued 0 to 4.
 */
namespace Zenmetra.ViewModels
{
    public enum TBDeliveryType { PlainPost, Dly, EMS, SellerPayPost, NoPost }
}
