using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 智能面单类
    /// </summary>
    public class SmartRecordsInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public long Id { set; get; }
        /// <summary>
        /// 电子面单号
        /// </summary>
        public string DlyBillNo { set; get; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string CpCode { set; get; }
        /// <summary>
        /// 物流公司物流商名称
        /// </summary>
        public string DlyCorp { set; get; }
        /// <summary>
        /// 交易编号
        /// </summary>
        public string TradeNo { set; get; }
        /// <summary>
        /// 创送时间
        /// </summary>
        public DateTime CreateTime { set; get; }
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { set; get; }
        /// <summary>
        /// 描述信息
        /// </summary>
        public string Desc { set; get; }
        /// <summary>
        /// 淘宝还是天猫
        /// </summary>
        public string ShopType { set; get; }
    }
}
