/*
 * A serializable record pairing a LogId with a token text and a numeric RefreshTime.
 */
using System;

namespace Zenmetra.Common.Models
{
    [Serializable]
    public class AccountTokenInfo
    {
        public long LogId { set; get; }
        public string Token { set; get; }
        public long RefreshTime { set; get; }
    }
}
