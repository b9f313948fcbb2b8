/*
 * Two seller records kept as plain values. One holds a seller id, nick, expiry and service name;
 * the other adds an int Version and an update time. Neither class checks or converts its numbers,
 * so ExpireTime and UpdateTime are stored as the longs given. The classes are not linked by
 * inheritance, so values move between them only by copying each property.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 高级版用户基本信息
    /// </summary>
    public class AdvanceUserInfo
    {
        /// <summary>
        /// 卖家标识
        /// </summary>
        private long _sellerid;
        /// <summary>
        /// 卖家店铺名
        /// </summary>
        private string _sellernick;
        /// <summary>
        /// 到期时间
        /// </summary>
        private long _expiretime;
        /// <summary>
        /// 专属客服
        /// </summary>
        public string CustomService { set; get; }

        /// <summary>
        /// The doc comments above sit on the private fields, so tooling that shows doc comments for
        /// public members shows nothing for this property or the next two.
        /// </summary>
        public long SellerId
        {
            get { return _sellerid; }
            set { _sellerid = value; }
        }
        public string SellerNick
        {
            get { return _sellernick; }
            set { _sellernick = value; }
        }
        public long ExpireTime
        {
            get { return _expiretime; }
            set { _expiretime = value; }
        }

    }
    /// <summary>
    /// 用户授权版本信息
    /// </summary>
    public class TaobaoUserVersion
    {
        private long _sellerid;
        private string _sellernick;
        private int _version;
        private long _expiretime;
        private long _updatetime;
        public long SellerId
        {
            get { return _sellerid; }
            set { _sellerid = value; }
        }
        public string SellerNick
        {
            get { return _sellernick; }
            set { _sellernick = value; }
        }
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }
        public long ExpireTime
        {
            get { return _expiretime; }
            set { _expiretime = value; }
        }
        public long UpdateTime
        {
            get { return _updatetime; }
            set { _updatetime = value; }
        }
    }
}
