/*
 * Pairs an expiry flag with a message. IsExpire starts false, so a new instance reads as not
 * expired until it is set.
 */
namespace Zenmetra.Common.Models
{
    public class UserOrderIsExpire
    {
        private bool _isexpire;
        /// <summary>
        /// true为以过期
        /// </summary>
        public bool IsExpire
        {
            get { return _isexpire; }
            set { _isexpire = value; }
        }
        private string _msg;

        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

    }
}
