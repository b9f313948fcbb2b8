/*
 * Order status filters valued 0 (ALL) through 7 (REFUNDING); ALL is the default.
 */
namespace Zenmetra.ViewModels
{
    public enum TBOrderStatus
    {        
        ALL,
        NOT_PAID,        
        PAID,
        SEND,
        SUCCESS, 
        DROP,
        NOT_SEND,
        REFUNDING
    }
}
