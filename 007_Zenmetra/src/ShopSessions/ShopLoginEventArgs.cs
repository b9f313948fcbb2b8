/*
 * Carries the data for a shop login event: the shop's LoginInfo, a download status string, a trade
 * count and an integer value, each readable and writable after construction.
 */
using System;
using Zenmetra.ViewModels;

namespace ShopSessions
{
    // 事件参数
    internal class ShopLoginEventArgs : EventArgs
    {
        private string downloadStatus;

        private int tradeCount;

        private int value;

        private LoginInfo shopInfo;

        /// <summary>
        /// Leaves every field at its default: ShopInfo and DownloadStatus null, TradeCount and
        /// Value zero.
        /// </summary>
        internal ShopLoginEventArgs()
        {
        }

        /// <summary>
        /// Sets only ShopInfo and DownloadStatus, so TradeCount and Value stay zero until assigned.
        /// </summary>
        internal ShopLoginEventArgs(LoginInfo c, string d)
        {
            this.ShopInfo = c;
            this.DownloadStatus = d;
        }

        internal string DownloadStatus
        {
            get
            {
                return this.downloadStatus;
            }
            set
            {
                this.downloadStatus = value;
            }
        }
        // 交易数量
        internal int TradeCount
        {
            get
            {
                return this.tradeCount;
            }
            set
            {
                this.tradeCount = value;
            }
        }

        internal int Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // The field needs the this qualifier because the setter's implicit value parameter
                // has the same name.
                this.value = value;
            }
        }
        // 店铺信息
        internal LoginInfo ShopInfo
        {
            get
            {
                return this.shopInfo;
            }
            set
            {
                this.shopInfo = value;
            }
        }
    }
}
