namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// Global sending rules kept in mutable static fields; any assignment changes them for every
    /// reader in the process.
    /// </summary>
    public class SMSFrequencySettingInfo
    {
        /// <summary>
        /// 只能发送的次数
        /// </summary>
        public static int SENDTIMES = 5;
        /// <summary>
        /// 商家发送短信的规则
        /// </summary>
        public static NotSendRuleType NotSendRule = NotSendRuleType.NotSendSameWW;
        /// <summary>
        /// 是否排除商家排除对方在其他商家发送的数据
        /// </summary>
        public static bool EXCEPOTHERSHOP = true;

    }
}
