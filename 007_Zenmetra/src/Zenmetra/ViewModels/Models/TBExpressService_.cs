/*
 * Models the value-added services block of an express order for JSON through Newtonsoft.Json.
 * TBExpressService holds one object per service, and JsonProperty maps each property to a
 * hyphenated key such as TIMED-DELIVERY, which a C# name cannot contain. Most service classes
 * carry one string value, while the empty ones mark a service only by being present. A service
 * left null is still written as a null key unless serializer settings drop nulls.
 */
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// Every property is null until assigned, so a fresh instance names no services and the caller
    /// adds only the objects it needs.
    /// </summary>
    public class TBExpressService
    {
        /// <summary>
        /// 定时派送
        /// </summary>
        [JsonProperty("TIMED-DELIVERY")]
        public TIMED_DELIVERY TIMED_DELIVERY
        {
            get
            {
                return _timedDelivery;
            }
            set
            {
                _timedDelivery = value;
            }
        } private TIMED_DELIVERY _timedDelivery;
        /// <summary>
        /// 付款方式
        /// </summary>
        [JsonProperty("PAYMENT-TYPE")]
        public PAYMENT_TYPE PAYMENT_TYPE
        {
            get
            {
                return _paymentType;
            }
            set
            {
                _paymentType = value;
            }
        } private PAYMENT_TYPE _paymentType;
        /// <summary>
        /// 代收货款
        /// </summary>
        [JsonProperty("SVC-COD")]
        public SVC_COD SVC_COD
        {
            // By default this is written under SVC-COD as an object with a lowercase value key,
            // for example {"value":"100"} for 100 yuan.
            get
            {
                return _svcCod;
            }
            set
            {
                _svcCod = value;
            }
        } private SVC_COD _svcCod;
        /// <summary>
        /// 超长超重
        /// </summary>
        [JsonProperty("DELIVERY-HEAVY")]
        public DELIVERY_HEAVY DELIVERY_HEAVY
        {
            get
            {
                return _deliveryHeavy;
            }
            set
            {
                _deliveryHeavy = value;
            }
        } private DELIVERY_HEAVY _deliveryHeavy;
        /// <summary>
        /// 优先派送
        /// </summary>
        [JsonProperty("SVC-PRIOR-DELIVERY")]
        public SVC_PRIOR_DELIVERY SVC_PRIOR_DELIVERY
        {
            get
            {
                return _svcPriorDelivery;
            }
            set
            {
                _svcPriorDelivery = value;
            }
        } private SVC_PRIOR_DELIVERY _svcPriorDelivery;
        /// <summary>
        /// VIP服务
        /// </summary>
        [JsonProperty("SVC-VIP")]
        public SVC_VIP SVC_VIP
        {
            get
            {
                return _svcVip;
            }
            set
            {
                _svcVip = value;
            }
        } private SVC_VIP _svcVip;
        /// <summary>
        /// 收方付费
        /// </summary>
        [JsonProperty("SVC-RECEIVER-PAY")]
        public SVC_RECEIVER_PAY SVC_RECEIVER_PAY
        {
            get
            {
                return _svcReceiverPay;
            }
            set
            {
                _svcReceiverPay = value;
            }
        } private SVC_RECEIVER_PAY _svcReceiverPay;
    }
    /// <summary>
    /// Carries only the string flag; the summary gives Y as the expected content, but the setter
    /// accepts any string.
    /// </summary>
    public class TIMED_DELIVERY
    {
        /// <summary>
        /// "Y"
        /// </summary>
        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        } private string _value;
    }
    /// <summary>
    /// The value is a free string whose allowed codes come from the payment-type element named in
    /// the summary, not from this class.
    /// </summary>
    public class PAYMENT_TYPE
    {
        /// <summary>
        /// 参考付款方式业务元素
        /// </summary>
        public string value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        } private string _value;
    }
    /// <summary>
    /// 保价，若此服务中value为0，表示取消该服务
    /// </summary>
    public class SVC_INSURE
    {
        /// <summary>
        /// 保价金额 大于等于0 不能有小数点
        /// </summary>
        public string value
        {
            get
            {
                return _value;
            }
            // Because 0 cancels insurance and decimals are not allowed, write whole-number strings
            // such as "0" or "500" rather than "0.00".
            set
            {
                _value = value;
            }
        } private string _value;
    }
    /// <summary>
    /// 超长超重
    /// </summary>
    public class DELIVERY_HEAVY
    {
    }

    /// <summary>
    /// 优先派送
    /// </summary>
    public class SVC_PRIOR_DELIVERY
    {
    }

    /// <summary>
    /// VIP服务
    /// </summary>
    public class SVC_VIP
    {
    }
    
    /// <summary>
    /// 收方付费
    /// </summary>
    public class SVC_RECEIVER_PAY
    {
        /// <summary>
        /// “1”代表用户是陆运时效快递 或者 陆运经济快递（只做200KG以下，40KG折算31500立方时间）
        /// </summary>
        public string value
        {
            // Kept as a string, so it is serialized as the JSON text "1" rather than the number 1,
            // matching the summary.
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        } private string _value;
    }
}
