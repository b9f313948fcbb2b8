/*
 * Plain property classes that carry request and response payloads for the trade API calls named in
 * their summaries, with no logic of their own. Property names are lower camel case, so
 * Newtonsoft.Json writes them under exactly those names.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using Zenmetra.Models;

namespace Zenmetra.Services._1688
{
    #region 请求响应实体，简化定义过程，直接在这里定义
    /// <summary>
    /// alibaba.trade.getSellerOrderList 响应
    /// </summary>
    public class SellerOrdersResult
    {
        /// <summary>
        /// If the response has no result key, Newtonsoft.Json leaves this list null, so check it
        /// before iterating.
        /// </summary>
        public List<SellerOrders> result { get; set; }
        public Int32 totalRecord { get; set; }
    }

    /// <summary>
    /// alibaba.ascp.feedback.request 请求参数
    /// </summary>
    public class OpSendGood
    {
        public String sourceId { get; set; }
        /// <summary>
        /// Each entry below belongs to the shipment identified by sourceId.
        /// </summary>
        public List<OpSendGoodEntry> sendGoodEntries { get; set; }
    }
    /// <summary>
    /// alibaba.ascp.feedback.request 请求参数
    /// </summary>
    public class OpSendGoodEntry
    {
        public String sourceEntryId { get; set; }
        public Int64 amount { get; set; }
        public double weight { get; set; }
    }
    /// <summary>
    ///  alibaba.trade.getLogisticsInfos.buyerView 响应
    /// </summary>
    public class LogisticsInfo
    {
        public string noLogisticsBillNo { get; set; }
        public string noLogisticsCondition { get; set; }
        public string noLogisticsName { get; set; }
        public string noLogisticsTel { get; set; }
    }
    /// <summary>
    /// alibaba.ascp.offline.request 响应
    /// </summary>
    public class SendOffilneResult
    {
        /// <summary>
        /// Reuses the request type OpSendGood, so the returned payload has the same shape as the
        /// one sent.
        /// </summary>
        public OpSendGood result { get; set; }
        public bool success { get; set; }
        public String errorCode { get; set; }
        public String errorMessage { get; set; }
    }
    #endregion
}
