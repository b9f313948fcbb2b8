/*
 * Holds a token, its ExpiresIn text, a UID and a UName, all strings stored as given with no
 * parsing or checks. The shape matches XiaoDianAccessTokenInfo and AccessInfo, but the types are
 * unrelated, so converting between them means copying each property.
 */
namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 蘑菇街授权对象
    /// </summary>
    public class MogujieAccessTokenInfo
    {
        private string _accesstoken;
        private string _expiresin;
        /// <summary>
        /// Kept as text, so a non-numeric id is accepted.
        /// </summary>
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
