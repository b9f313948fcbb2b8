using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace DalvaVio.Domain
{
	/// <summary>
	/// Deal Data Structure.
	/// </summary>
	[Serializable]
	public class Deal : TopResponse
	{
        /// <summary>
        /// 订单编号
        /// </summary>
        [XmlElement("dealCode")]
        public string DealCode { get; set; }
        /// <summary>
        /// 订单详细页面
        /// </summary>
        [XmlElement("dealDetailLink")]
        public string DealDetailLink { get; set; }
        /// <summary>
        /// 买家备注（定制信息）
        /// </summary>
        [XmlElement("buyerRemark")]
        public string BuyerRemark { get; set; }
        /// <summary>
        /// 预留扩展字段(之前的连接符字段)
        /// </summary>
        [XmlElement("comboInfo")]
        public string ComboInfo { get; set; }
        /// <summary>
        /// 订单描述(之前的连接符字段)
        /// </summary>
        [XmlElement("dealDesc")]
        public string DealDesc { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        [XmlElement("dealType")]
        public string DealType { get; set; }
        /// <summary>
        /// 订单类型描述
        /// </summary>
        [XmlElement("dealTypeDesc")]
        public string DealTypeDesc { get; set; }
        /// <summary>
        /// 付款方式
        /// </summary>
        [XmlElement("dealPayType")]
        public string DealPayType { get; set; }
        /// <summary>
        /// 付款方式描述
        /// </summary>
        [XmlElement("dealPayTypeDesc")]
        public string DealPayTypeDesc { get; set; }
        /// <summary>
        /// 评价状态
        /// </summary>
        [XmlElement("dealRateState")]
        public string DealRateState { get; set; }
        /// <summary>
        /// 评价状态描述
        /// </summary>
        [XmlElement("dealRateStateDesc")]
        public string DealRateStateDesc { get; set; }
        /// <summary>
        /// 财付通交易单号
        /// </summary>
        [XmlElement("tenpayCode")]
        public string TenPayCode { get; set; }
        /// <summary>
        /// 是否需要发票。
        /// (1为需要, 0为不需要。仅卖家可见)
        /// </summary>
        [XmlElement("hasInvoice")]
        public bool HasInvoice { get; set; }
        /// <summary>
        /// 发票内容(仅卖家可见)
        /// </summary>
        [XmlElement("invoiceContent")]
        public string InvoiceContent { get; set; }
        /// <summary>
        /// 发票抬头(仅卖家可见)
        /// </summary>
        [XmlElement("invoiceTitle")]
        public string InvoiceTitle { get; set; }
        /// <summary>
        /// 物流订单ID
        /// </summary>
        [XmlElement("wuliuId")]
        public string WuLiuId { get; set; }
        /// <summary>
        /// 物流公司编号
        /// </summary>
        [XmlElement("ppCodId")]
        public string PPCodId { get; set; }
        /// <summary>
        /// 收货人地址(仅卖家可见)
        /// </summary>
        [XmlElement("receiverAddress")]
        public string ReceiverAddress { get; set; }
        /// <summary>
        /// 收货人手机(仅卖家可见)
        /// </summary>
        [XmlElement("receiverMobile")]
        public string ReceiverMobile { get; set; }
        /// <summary>
        /// 收货人姓名(仅卖家可见)
        /// </summary>
        [XmlElement("receiverName")]
        public string ReceiverName { get; set; }
        /// <summary>
        /// 收货人固话(仅卖家可见)
        /// </summary>
        [XmlElement("receiverPhone")]
        public string ReceiverPhone { get; set; }
        /// <summary>
        /// 收货人邮编(仅卖家可见)
        /// </summary>
        [XmlElement("receiverPostcode")]
        public string ReceiverPostCode { get; set; }
        /// <summary>
        /// 买家昵称
        /// </summary>
        [XmlElement("buyerName")]
        public string BuyerName { get; set; }
        /// <summary>
        /// 买家拍号
        /// </summary>
        [XmlElement("buyerUin")]
        public string BuyerUin { get; set; }
        /// <summary>
        /// 运费金额
        /// </summary>
        [XmlElement("freight")]
        public double Freight { get; set; }
        /// <summary>
        /// 运送方式
        /// </summary>
        [XmlElement("transportType")]
        public string TransportType { get; set; }
        /// <summary>
        /// 运送方式描述
        /// </summary>
        [XmlElement("transportTypeDesc")]
        public string TransportTypeDesc { get; set; }
        /// <summary>
        /// 运费由谁支付（0 卖家，1 买家）
        /// </summary>
        [XmlElement("whoPayShippingfee")]
        public int WhoPayShippingfee { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        [XmlElement("totalCash")]
        public double TotalCash { get; set; }
        /// <summary>
        /// 预留扩展
        /// </summary>
        [XmlElement("comboinfo")]
        public string Comboinfo { get; set; }
        /// <summary>
        /// 卖家实收款
        /// </summary>
        [XmlElement("sellerRecvRefund")]
        public double SellerRecvRefund { get; set; }
        /// <summary>
        /// 买家实付总额
        /// </summary>
        [XmlElement("buyerRecvRefund")]
        public double BuyerRecvRefund { get; set; }
        /// <summary>
        /// 优惠券面额
        /// </summary>
        [XmlElement("couponFee")]
        public double CouponFee { get; set; }
        /// <summary>
        /// 买家支出拍点
        /// </summary>
        [XmlElement("dealPayFeePoint")]
        public double DealPayFeePoint { get; set; }
        /// <summary>
        /// 买家支出拍券
        /// </summary>
        [XmlElement("dealPayFeeTicket")]
        public double DealPayFeeTicket { get; set; }
        /// <summary>
        /// 买家使用总支出
        /// </summary>
        [XmlElement("dealPayFeeTotal")]
        public double DealPayFeeTotal { get; set; }
        /// <summary>
        /// 运费算法模板ID
        /// </summary>
        [XmlElement("shippingfeeCalc")]
        public string ShippingfeeCalc { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        [XmlElement("dealState")]
        public string DealState { get; set; }
        /// <summary>
        /// 订单状态描述
        /// </summary>
        [XmlElement("dealStateDesc")]
        public string DealStateDesc { get; set; }
        /// <summary>
        /// 订单生成时间
        /// </summary>
        [XmlElement("createTime")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 成交时间
        /// </summary>
        [XmlElement("dealEndTime")]
        public string DealEndTime { get; set; }
        /// <summary>
        /// 订单更新时间
        /// </summary>
        [XmlElement("lastUpdateTime")]
        public string LastUpdateTime { get; set; }
        /// <summary>
        /// 买家支付时间
        /// </summary>
        [XmlElement("payTime")]
        public string PayTime { get; set; }
        /// <summary>
        /// 买家支付给财付通时间
        /// </summary>
        [XmlElement("payReturnTime")]
        public string PayReturnTime { get; set; }
        /// <summary>
        /// 买家退款时间
        /// </summary>
        [XmlElement("recvfeeReturnTime")]
        public string RecvfeeReturnTime { get; set; }
        /// <summary>
        /// 卖家收款时间
        /// </summary>
        [XmlElement("recvfeeTime")]
        public string RevefeeTime { get; set; }
        /// <summary>
        /// 卖家发货时间
        /// </summary>
        [XmlElement("sellerConsignmentTime")]
        public string SellerConsignmentTime { get; set; }
        /// <summary>
        /// 卖家QQ号(仅卖家可见)
        /// </summary>
        [XmlElement("sellerCrm")]
        public string SellerCrm { get; set; }
        /// <summary>
        /// 卖家昵称
        /// </summary>
        [XmlElement("sellerName")]
        public string SellerName { get; set; }
        /// <summary>
        /// 卖家拍号
        /// </summary>
        [XmlElement("sellerUin")]
        public string SellerUin { get; set; }
        /// <summary>
        /// 订单备注类型
        /// </summary>
        [XmlElement("dealNoteType")]
        public string DealNoteType { get; set; }
        /// <summary>
        /// 订单备注
        /// </summary>
        [XmlElement("dealNote")]
        public string DealNote { get; set; }
        /// <summary>
        /// 订单旗帜
        /// </summary>
        [XmlElement("dealFlag")]
        public string DealFlag { get; set; }
        /// <summary>
        /// 订单所含操作
        /// </summary>
        [XmlElement("availableAction")]
        public string AvailableAction { get; set; }
        /// <summary>
        /// 商品列表
        /// </summary>
        [XmlArray("itemList"), XmlArrayItem("itemInfo")]
        public List<DealItem> DealItemList { get; set; }
        /// <summary>
        /// 按sku去重后的商品列表
        /// </summary>
        [XmlArray("itemListNew"), XmlArrayItem("itemInfo")]
        public List<DealItem> DealItemListNew { get; set; }
	}
}
