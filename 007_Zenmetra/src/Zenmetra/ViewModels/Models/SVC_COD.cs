/*
 * Wraps the cash-on-delivery amount as one string value, so the whole-yuan, at-least-one rule lies
 * with whoever fills it.
 */
namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 代收货款
    /// </summary>
    public class SVC_COD
    {
        /// <summary>
        /// 至少为1，单位元，不能有小数点，用于控制单票金额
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
}
