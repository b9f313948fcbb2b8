/*
 * Describes, as plain settable properties with no logic, one sold shop order (buyer, receiver,
 * shipping, amounts, status and item lines) and a page of such orders. XiaoDianTradeSoldData wraps
 * a list of XiaoDianTrade with a next-page flag and a total count. Unset properties keep C#
 * defaults: null for strings and lists, 0 for numbers and false for booleans.
 */
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.Models;
using log4net;
using Zenmetra.Common.Models;

namespace Zenmetra.Services.MGJ
{
    /// <summary>
    /// 订单明细
    /// </summary>
    public class XiaoDianTrade
    {
        
        /// <summary>
        /// buyerAccountId is a string while buyerUserId is an int, so the two buyer identifiers do
        /// not share a type.
        /// </summary>
        public string buyerAccountId { get; set; }
        public string buyerName { get; set; }
        public int buyerUserId { get; set; }
        
        
        /// <summary>
        /// createdStr, payTimeStr, receiveTimeStr and shipTimeStr are kept as raw strings, so
        /// callers must parse them before comparing or sorting.
        /// </summary>
        public  string createdStr { get; set; }
        public bool isRate { get; set; }
        /// <summary>
        /// This list stays null until it is assigned, so enumerating it needs a null check.
        /// </summary>
        public List<ItemOrderInfoV2> itemOrderInfos { get; set; }
        public int number    { get; set; }
        public  string orderStatus    { get; set; }
        public List<string> orderTags { get; set; }
        /// <summary>
        /// payOrderId and shopOrderId are long, unlike the int user ids.
        /// </summary>
        public long payOrderId { get; set; }
        public string payTimeStr { get; set; }
        public int platformPromotionAmount    { get; set; }
        public ProcessResponseDTOV2 processResponseDTO { get; set; }
        public int promotionAmount { get; set; }
        public string receiveTimeStr { get; set; }
        public string receiverAddress { get; set; }
        public string receiverArea    { get; set; }
        public string receiverCity { get; set; }
        public string receiverMobile    { get; set; }
        public string receiverName    { get; set; }
        public string receiverPhone    { get; set; }
        public string receiverProvince { get; set; }
        public string receiverZip
        {
            get; set;
        }
        public string    sellerAccountId    { get; set; }
        public string    sellerName    { get; set; }
        public int    sellerUserId    { get; set; }
        /// <summary>
        /// shipExpense is a string, unlike int amounts such as shopOrderPrice, so it must be parsed
        /// before any arithmetic with them.
        /// </summary>
        public string shipExpense { get; set; }
        public string    shipExpressId { get; set; }
        public string    shipExpressName { get; set; }
        public string shipTimeStr { get; set; }
        public int    shipType    { get; set; }
        public long    shopOrderId    { get; set; }
        public int    shopOrderPrice    { get; set; }
        public string shopOrderType    { get; set; }
        public int    shopPromotionAmount    { get; set; }
        /// <summary>
        /// orderStatus and stageStatus are free strings with no validation here.
        /// </summary>
        public string stageStatus    { get; set; }
        public string    sellerComment    { get; set; }
        public string buyerComment { get; set; }
       
      
        
    }
    /// <summary>
    /// 销售订单信息 存储类
    /// </summary>
    public class XiaoDianTradeSoldData 
    {
        /// <summary>
        /// 是否有下一页
        /// </summary>
        public bool hasNext        { get; set; }
        /// <summary>
        /// 小店订单详情底层列表
        /// </summary>
        public List<XiaoDianTrade> openApiOrderDetailResDtos        { get; set; }
        /// <summary>
        /// 总数
        /// </summary>
        public int totalNum { get; set; }
    }
}
