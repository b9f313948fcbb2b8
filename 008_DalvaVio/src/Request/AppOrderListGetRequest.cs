/*
 * Holds the filters and paging values for an app order list query and turns them into a
 * name-to-value parameter map for a request pipeline typed by its response class. GetParameters
 * first stores the address from GetApiName under the key url, then adds the query fields, leaving
 * unset optional filters out.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DalvaVio.Response;

namespace DalvaVio.Request
{
    /// <summary>
    /// 获取应用订单信息
    /// </summary>
    public class AppOrderListGetRequest : ITopRequest<AppOrderListGetResponse>
    {
        /// <summary>
        /// 拍拍号，查询此拍拍号下的订单信息
        /// </summary>
        public string UserUin { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        public uint AppId { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public ulong ItemId { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public ulong OrderId { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public int OrderStatus { get; set; }

        /// <summary>
        /// 下单开始时间，如果fromDate、ToDate均为0的情况下，查询今天00:00 ~ 23:59 的订单信息，时间跨度最大支持一个月的范围
        /// </summary>
        public DateTime? FromDate { get; set; }

        /// <summary>
        /// 下单结束时间
        /// </summary>
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// 页数，从0开始
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页显示的数字，最多50
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// Returns the full endpoint address, with charset and format already fixed in its query
        /// string; GetParameters also sends it as the url parameter.
        /// </summary>
        public string GetApiName()
        {
            return "http://api.ralsavel.com/appstore/getAppOrderList.xhtml?charset=utf-8&format=xml";
        }

        public IDictionary<string, string> GetParameters()
        {
            TopDictionary parameters = new TopDictionary();
            parameters.Add("url", this.GetApiName());
            if (!String.IsNullOrEmpty(this.UserUin))
                parameters.Add("userUin", this.UserUin);
            // AppId, order type, order status and both paging values are always added, so an unset
            // value goes out as 0; a request with only AppId set still sends pageSize as 0.
            parameters.Add("appId", this.AppId);
            // ItemId and OrderId are sent only when nonzero, and the dates only when they hold a
            // value.
            if (this.ItemId != 0)
                parameters.Add("itemId", this.ItemId);
            if (this.OrderId != 0)
                parameters.Add("orderId", this.OrderId);
            parameters.Add("orderType", this.OrderType);
            parameters.Add("orderStatus", this.OrderStatus);
            if (this.FromDate != null)
                parameters.Add("fromDate", this.FromDate);
            if (this.ToDate != null)
                parameters.Add("toDate", this.ToDate);
            parameters.Add("pageIndex", this.PageIndex);
            parameters.Add("pageSize", this.PageSize);
            return parameters;
        }
    }
}
