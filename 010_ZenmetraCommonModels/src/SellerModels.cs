/*
 * Defines a serializable key record, a seller session record and an enum of seller kinds.
 * SellerSession repeats the id and token fields of AccessTokenInfo and adds a Guid, a ShopId and a
 * token expiry held twice, once as a DateTime and once as a long. Every property only reads or
 * writes its field, so nothing keeps the two expiry forms in step or validates any value.
 */
using System;
using Top.Api.Response;

namespace Zenmetra.Common.Models
{
    [Serializable]
    public class TaobaoKey
    {
        /// <summary>
        /// Because the class is [Serializable], these field names and types form its binary
        /// serialized shape; renaming one breaks reading data written earlier.
        /// </summary>
        private int _appkey;
        private string _taobaonick;
        private string _appsecret;
        private bool _isvalid;
        private long _updatetime;

        public TaobaoKey()
        {
        }

        public int AppKey
        {
            set { _appkey = value; }
            get { return _appkey; }
        }

        public string TaobaoNick
        {
            set { _taobaonick = value; }
            get { return _taobaonick; }
        }

        public string AppSecret
        {
            set { _appsecret = value; }
            get { return _appsecret; }
        }

        public bool IsValid
        {
            set { _isvalid = value; }
            get { return _isvalid; }
        }

        public long UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
    }

    public class SellerSession
    {
        /// <summary>
        /// Stored as text; nothing here checks that it is a well-formed GUID.
        /// </summary>
        private string _guid;
        private string _sellernick;
        private long _sessionid;
        private long _shopid;
        private string _accesstoken;
        private string _expiresin;
        private long _userid;
        private string _token;
        /// <summary>
        /// Set independently of _tokenexpiredlong; updating one leaves the other unchanged.
        /// </summary>
        private DateTime _tokenexpired;
        private long _tokenexpiredlong;
        private string _subtaobaousernick;

        public string Guid
        {
            set { _guid = value; }
            get { return _guid; }
        }

        public string SellerNick
        {
            set { _sellernick = value; }
            get { return _sellernick; }
        }

        public long SessionId
        {
            set { _sessionid = value; }
            get { return _sessionid; }
        }

        public long ShopId
        {
            set { _shopid = value; }
            get { return _shopid; }
        }

        public string AccessToken
        {
            set { _accesstoken = value; }
            get { return _accesstoken; }
        }

        public string ExpiresIn
        {
            set { _expiresin = value; }
            get { return _expiresin; }
        }

        public long UserId
        {
            set { _userid = value; }
            get { return _userid; }
        }

        public string Token
        {
            set { _token = value; }
            get { return _token; }
        }

        public DateTime TokenExpired
        {
            set { _tokenexpired = value; }
            get { return _tokenexpired; }
        }

        public long TokenExpiredLong
        {
            set { _tokenexpiredlong = value; }
            get { return _tokenexpiredlong; }
        }

        public string SubTaobaoUserNick
        {
            set { _subtaobaousernick = value; }
            get { return _subtaobaousernick; }
        }
    }

    /// <summary>
    /// Members carry explicit numbers from 0 to 16 and then 255, so stored integers keep their
    /// meaning only while these numbers stay fixed. (SellerType)255 is Other, while a cast from 17
    /// gives a value with no name, for which Enum.IsDefined returns false.
    /// </summary>
    public enum SellerType
    {
        TB = 0,
        JD = 1,
        PP = 2,
        Zhe800 = 3,
        Mogujie = 4,
        Matrix = 5,
        A1688 = 6,
        PDD = 7,
        YL = 8,
        PDD2 = 9,
        YouZan = 10,
        CaiNiao = 11,
        XiaoDian = 12,
        JX = 13,
        Main = 14,
        SINGLE = 15,
        ShopEx = 16,
        Other = 255,
    }
}
