/*
 * Holds one account row as plain values with no checks: AccountId, Mobile, Pwd and CreateTime are
 * read and written through their backing fields exactly as given.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 账户
    /// </summary>
    public class Account
    {
        private long _accountid;
        private string _mobile;
        private string _pwd;
        private DateTime _createtime;

        public long AccountId
        {
            get { return _accountid; }
            set { _accountid = value; }
        }
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; }
        }
        public string Pwd
        {
            get { return _pwd; }
            set { _pwd = value; }
        }
        /// <summary>
        /// Never null; it reads as DateTime.MinValue until set.
        /// </summary>
        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

    }
}
