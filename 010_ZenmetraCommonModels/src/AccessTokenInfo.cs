/*
 * Holds one access grant as plain get/set values: a session id, seller and user ids, the token
 * text and two expiry values kept as strings. Nothing here parses, compares or checks expiry. No
 * property depends on another, and each starts at 0 or null until set.
 */
namespace Zenmetra.Common.Models
{
    public class AccessTokenInfo
    {
        private long _sessionid;
        private long _sellerid;
        private string _accesstoken;
        private string _r2expiretime;
        private string _expiresin;
        private long _userid;

        public long SessionId
        {
            get { return _sessionid; }
            set { _sessionid = value; }
        }
        public string AccessToken
        {
            get { return _accesstoken; }
            set { _accesstoken = value; }
        }
        public string R2ExpiresTime
        {
            get { return _r2expiretime; }
            set { _r2expiretime = value; }
        }
        public string ExpiresIn
        {
            get { return _expiresin; }
            set { _expiresin = value; }
        }

        public long UserId
        {
            get { return _userid; }
            set { _userid = value; }
        }
        public long SellerId
        {
            get { return _sellerid; }
            set { _sellerid = value; }
        }

        /// <summary>
        /// An auto-property, unlike the others, which go through explicit private fields.
        /// </summary>
        public string SubTaobaoUserNick  {  set; get; }
    }
}
