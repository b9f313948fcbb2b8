/*
 * Maps an integer ServerId to a ServerAddress string. Both are stored as given, with no format
 * check on the address and no default beyond 0 and null.
 */
namespace Zenmetra.Common.Models
{
    /// <summary>
    /// ApiServers对象类
    /// </summary>
    public class ApiServers
    {
        private int _serverid;
        private string _serveraddress;

        /// <summary>
        /// 系统序列ID
        /// </summary>
        public int ServerId
        {
            get { return _serverid; }
            set { _serverid = value; }
        }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string ServerAddress
        {
            get { return _serveraddress; }
            set { _serveraddress = value; }
        }
    }
}
