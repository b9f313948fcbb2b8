namespace Zenmetra.ViewModels
{
    /// <summary>
    /// One row of the upload result list; a plain data holder that does no checking, so any
    /// property may be null.
    /// </summary>
    public class DeliveryMessage
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 买家昵称
        /// </summary>
        public string BuyerNick { get; set; }

        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string DlyName { get; set; }

        /// <summary>
        /// Delivery status text, shown in the colour given by FontForeground.
        /// </summary>
        public string DeliveryStatus { get; set; }

        /// <summary>
        /// 状态字体样式
        /// </summary>
        public string FontForeground { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }

        /// <summary>
        /// 是否上传成功
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}
