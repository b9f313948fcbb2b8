namespace AccountModels
{
    /// <summary>
    /// 账号设置信息
    /// </summary>
    internal class AccountRecord
    {
        /// <summary>
        /// 系统账号
        /// </summary>
        public string SysAccount { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The dialog never sets this, so saved JSON holds 0.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 交货要求
        /// </summary>
        public string DeliveryClaim { get; set; }

        /// <summary>
        /// 是否打印产品明细的标记
        /// </summary>
        public string PrintItemsThatFlagIcon { get; set; }

        public AccountRecord()
        {
            // A new record reads as printing enabled.
            PrintItemsThatFlagIcon = "25A9";
        }
    }
}
