/*
 * Small transport models: an expiry flag, a server time string, and a trade list made of Tid/App
 * pairs with a separate count. TradeCount is not derived from TradeList, so the two can disagree
 * unless whoever fills the object sets both.
 */
using System;
using System.Collections.Generic;

namespace Zenmetra.Common.Models
{
    public class SessionExpired
    {
        /// <summary>
        /// Starts true, so a new instance reports expired until something sets it to false.
        /// </summary>
        private bool _isr2expired = true;

        public bool IsR2Expired
        {
            get { return _isr2expired; }
            set { _isr2expired = value; }
        }
    }
    /// <summary>
    /// 服务器时间
    /// </summary>
    public class ServerTime
    {
        private string _time;
        public string Time
        {
            get { return _time; }
            set { _time = value; }
        }
    }

    /// <summary>
    /// 订单列表 服务器返回给客户端字段
    /// </summary>
    [Serializable]
    public class MatrixTrade
    {
        /// <summary>
        /// Because of [Serializable], these private field names are part of the binary serialized
        /// form; renaming them breaks reading data written earlier.
        /// </summary>
        private String _tid;
        private String _app;
        public MatrixTrade()
        { }
        public String Tid
        {
            get { return _tid; }
            set { _tid = value; }
        }
        public String App
        {
            get { return _app; }
            set { _app = value; }
        }
    }

    /// <summary>
    /// 订单列表返回结果
    /// </summary>
    public class MatrixTradeListResponse
    {
        private int _tradecount;
        private List<MatrixTrade> _tradelist;
        public int TradeCount
        {
            get { return _tradecount; }
            set { _tradecount = value; }
        }
        public List<MatrixTrade> TradeList
        {
            get { return _tradelist; }
            set { _tradelist = value; }
        }
    }
}
