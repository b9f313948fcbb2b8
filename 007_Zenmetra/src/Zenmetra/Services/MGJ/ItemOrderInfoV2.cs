using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace Zenmetra.Services.MGJ
{
    /// <summary>
    /// One line of a marketplace order. Property names match the JSON field names, so renaming one
    /// stops it binding unless a JsonProperty attribute keeps the name. Fields missing from the
    /// response stay null, or 0 for the numbers. Prices are whole ints. refundStatus is a raw
    /// string, so codes beyond the listed ones still load. skuAttributes elements are untyped and
    /// need casting.
    /// </summary>
    public class ItemOrderInfoV2
    {

        /// <summary>
        /// 商品图标ID
        /// </summary>
        public String img { get; set; }
        /// <summary>
        /// 商品图片地址
        /// </summary>
        public String imgUrl { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public String itemCode { get; set; }
        /// <summary>
        /// 商品系统id
        /// </summary>
        public String itemId { get; set; }
        /// <summary>
        /// 子单ID
        /// </summary>
        public long itemOrderId { get; set; }
        /// <summary>
        /// 实际支付价格
        /// </summary>
        public int nowPrice { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public int number { get; set; }
        /// <summary>
        /// 商品现价
        /// </summary>
        public int price { get; set; }
        /// <summary>
        /// 商品售后状态
        ///             退款关闭:RETURN_CLOSED
        ///             退款成功:RETURN_SUCCESS
        ///             买家已退货，待卖家确认收货：RETURN_GOODS_RECEIVED
        ///             卖家拒绝退款申请：RETURN_FAILURE
        ///             退款中(整单未发货):RETURN_INIT
        ///             退款中（整单已发货）:RETURN_INIT_BUYER_RECVD
        ///             等待买家退货：REFUSE_REFUND_WAIT_INPUT
        ///             卖家拒绝退款退货：REFUSE_REFUND
        ///             退款修改后等待买家退货：REFUND_INPUT_RETURN_WAIT_INPUT
        ///             等待买家修改退单：WAIT_MODIFY
        /// </summary>
        public String refundStatus { get; set; }
        /// <summary>
        /// 商品sku规格
        /// </summary>
        public List<object> skuAttributes { get; set; }
        /// <summary>
        /// 商品sku的编码
        /// </summary>
        public String skuCode { get; set; }
        /// <summary>
        /// 商品sku的系统id
        /// </summary>
        public String skuId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public String title { get; set; }
    }
}
