/*
 * Defines two token classes with identical members: an access token, an ExpiresIn text, a string
 * UID and a UName. Every property only reads or writes its own field, so nothing parses ExpiresIn
 * or checks UID. The classes are not related by inheritance, so an instance of one cannot be cast
 * to the other, and converting means copying all four properties.
 */
namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 小店短授权对象
    /// </summary>
    public class XiaoDianAccessTokenInfo
    {
        private string _accesstoken;
        private string _expiresin;
        private string _uid;
        private string _uname;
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
        public string UID
        {
            get { return _uid; }
            set { _uid = value; }
        }
        /// <summary>
        /// 授权的用户昵称
        /// </summary>
        public string UName
        {
            get { return _uname; }
            set { _uname = value; }
        }
    }

    /// <summary>
    /// 通用授权对象
    /// </summary>
    public class AccessInfo
    {
        /// <summary>
        /// These are the same four fields as in XiaoDianAccessTokenInfo. A change to one class is
        /// not carried to the other, so keep them in step by hand wherever both must match.
        /// </summary>
        private string _accesstoken;
        private string _expiresin;
        private string _uid;
        private string _uname;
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
        public string UID
        {
            get { return _uid; }
            set { _uid = value; }
        }
        /// <summary>
        /// 授权的用户昵称
        /// </summary>
        public string UName
        {
            get { return _uname; }
            set { _uname = value; }
        }
    }
}
