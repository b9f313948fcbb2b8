/*
 * Nine order status filters, valued 0 (AllPayed) through 8 (Refunding) in declared order.
 */
namespace Zenmetra.ViewModels
{
    public enum OrderStatus
    {
        AllPayed,
        PayCod,
        NotPayed,
        Payed,
        PayReadyAndDeliveryReady,
        Deliveried,
        TradeSuccess,
        Cod,
        Refunding
    }
}
