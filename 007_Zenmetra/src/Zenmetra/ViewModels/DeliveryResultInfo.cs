using System;

namespace Zenmetra.ViewModels
{
    public class DeliveryResultInfo
    {
        /// <summary>
        /// 物流单编码
        /// </summary>
        public String PackageID { get; set; }

        /// <summary>
        /// 淘宝交易号
        /// </summary>
        public String TradeNo { get; set; }

        /// <summary>
        /// 淘宝会员账号
        /// </summary>
        public String BuyerIdent { get; set; }

        /// <summary>
        /// 发货出库结果描述
        /// </summary>
        public String StatusDesc { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public String Reason { get; set; }

        /// <summary>
        /// 成功与否
        /// </summary>
        public Boolean IsSucc { get; set; }

        /// <summary>
        /// Four text fields start as empty strings rather than null; BuyerIdent is left null and
        /// IsSucc false until the caller sets them.
        /// </summary>
        public DeliveryResultInfo()
        {
            this.PackageID = "";
            this.TradeNo = "";
            this.StatusDesc = "";
            this.Reason = "";
        }
    }
}
