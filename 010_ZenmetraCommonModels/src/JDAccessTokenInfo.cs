/*
 * Holds a token string, its validity as an ExpiresIn string and a numeric UserId, all stored as
 * given. ExpiresIn is never parsed here, so callers must convert it before comparing times.
 */
namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 京东短授权对象
    /// </summary>
    public class JDAccessTokenInfo
    {
        private string _accesstoken;
        private string _expiresin;
        /// <summary>
        /// Unlike the string UID in some other token classes, this id is a long and reads 0 until
        /// set.
        /// </summary>
        private long _userid;

        /// <summary>
        /// 授权Token
        /// </summary>
        public string AccessToken
        {
            get { return _accesstoken; }
            set { _accesstoken = value; }
        }

        /// <summary>
        /// 授权有效期
        /// </summary>
        public string ExpiresIn
        {
            get { return _expiresin; }
            set { _expiresin = value; }
        }

        /// <summary>
        /// 授权的ID
        /// </summary>
        public long UserId
        {
            get { return _userid; }
            set { _userid = value; }
        }
    }
}
