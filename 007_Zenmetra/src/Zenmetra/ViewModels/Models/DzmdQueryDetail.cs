using System;
using System.Web;

namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 电子面单详情Model
    /// </summary>
    public class DzmdQueryDetail
    {
        /// <summary>
        /// 发件网点编码
        /// </summary>
        public String ShippingBranchCode { get; set; }

        /// <summary>
        /// 打印时间
        /// </summary>
        public String CreateTime { get; set; }

        /// <summary>
        /// 发件人电话
        /// </summary>
        public String SendPhone { get; set; }

        /// <summary>
        /// 收件人名称
        /// </summary>
        public String ConsigneeName { get; set; }

        /// <summary>
        /// 发件人名称
        /// </summary>
        public String SendName { get; set; }

        /// <summary>
        /// 面单状态
        /// </summary>
        public String Status { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public long PrintCount { get; set; }

        /// <summary>
        /// 收件时间
        /// </summary>
        public String PickupTime { get; set; }

        /// <summary>
        /// 快递公司编码
        /// </summary>
        public String CpCode { get; set; }

        /// <summary>
        /// 上次打印时间
        /// </summary>
        public String LastPrintTime { get; set; }

        /// <summary>
        /// 快递单号
        /// </summary>
        public String WayBillCode { get; set; }

        /// <summary>
        /// 收件人市县或地区
        /// </summary>
        public String ShortAddress { get; set; }

        /// <summary>
        /// 签收时间
        /// </summary>
        public String SignTime { get; set; }

        /// <summary>
        /// RealUserID
        /// </summary>
        public long RealUserID { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>
        public String TradeNo { get; set; }

        /// <summary>
        /// 收件人电话
        /// </summary>
        public String ConsigneePhone { get; set; }
        
    }
}
