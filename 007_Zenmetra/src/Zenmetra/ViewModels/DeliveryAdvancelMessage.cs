/*
 * Holds one delivery result row as plain settable strings for the trade number, buyer, DlyName,
 * delivery status, FontForeground and memo, plus a success flag; the default constructor leaves
 * the strings null.
 */
namespace Zenmetra.ViewModels
{
    public class DeliveryAdvancelMessage
    {
        public string TradeNo
        {
            get;
            set;
        }
        
        public string BuyerNick
        {
            get;
            set;
        }
        
        public string DlyName
        {
            get;
            set;
        }
        
        public string DeliveryStatus
        {
            get;
            set;
        }
        
        public string FontForeground
        {
            get;
            set;
        }
        
        public string Memo
        {
            get;
            set;
        }
        
        /// <summary>
        /// ProgressClosure adds one to errorCount when this is true and to processedCount
        /// otherwise.
        /// </summary>
        public bool IsSuccess
        {
            get;
            set;
        }
        
        public DeliveryAdvancelMessage()
        {
        }
    }
}
