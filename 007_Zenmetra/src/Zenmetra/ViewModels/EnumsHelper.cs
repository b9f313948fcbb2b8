namespace Zenmetra.ViewModels
{
    public class EnumsHelper
    {
        /// <summary>
        /// A trade's step in the trade trace, stored as a number (TradeTraceStatus.Status) and sent
        /// in order; the values follow the order in which the program reaches the steps.
        /// </summary>
        public enum TradeTraceStatus
        {
            None = 0, 生成发货单 = 1, 生成发货单和快递单 = 2, YetPrintDelivery = 3, WaitingDelivery = 4,
            验证商品 = 5, SearchDst = 6, Delivering = 7
        }

        public static TradeTraceStatus GetEnunTradeTraceStatus(int value)
        {
            return (TradeTraceStatus)value;
        }

        // Rebuilt from its name and caller (the trade-trace message): the step's name as the enum declares it.
        public static string GetTradeTraceStatusName(TradeTraceStatus status) => status.ToString();

        #region SMS
        /// <summary>
        /// Returns the display name of an SMS template type; types with no case give an empty
        /// string.
        /// </summary>
        public static string GetSMSTypeName(Zenmetra.Models.SMSType smsType)
        {
            string typeName = string.Empty;

            switch (smsType)
            {
                case Zenmetra.Models.SMSType.ACCEPT: typeName = "稍后接单短信模版"; break;
                case Zenmetra.Models.SMSType.SF_PICKED: typeName = "顺丰揽件成功短信模版"; break;
                case Zenmetra.Models.SMSType.ZJS_PICKED: typeName = "宅急送揽件成功短信模版"; break;
                case Zenmetra.Models.SMSType.SF_SENDED: typeName = "顺丰发件成功短信模版"; break;
                case Zenmetra.Models.SMSType.ZJS_SENDED: typeName = "宅急送发件成功短信模版"; break;
                case Zenmetra.Models.SMSType.SIGNED: typeName = "签收短信模版"; break;
                default: break;
            }
            return typeName;
        }
        /// <summary>
        /// Overload for a raw integer value; a value matching no listed type ends in an empty
        /// string.
        /// </summary>
        public static string GetSMSTypeName(int smsTypeValue)
        {
            try
            {
                return GetSMSTypeName((Zenmetra.Models.SMSType)smsTypeValue);
            }
            catch { return string.Empty; }
        }
        #endregion

        /// <summary>
        /// Returns the display name of a waybill logo type; any type not listed gives an empty
        /// string.
        /// </summary>
        public static string GetLOGOPathName(LOGOType logoType)
        {
            string logoName = string.Empty;
            switch (logoType)
            {
                case LOGOType.SFLOGO: logoName = "SF面单打印LOGO"; break;
                case LOGOType.YTOLOGO: logoName = "YTO面单打印LOGO"; break;
                case LOGOType.ZJSLOGO: logoName = "宅急送面单打印LOGO"; break;
                default:
                    break;
            }
            return logoName;
        }
    }
}
