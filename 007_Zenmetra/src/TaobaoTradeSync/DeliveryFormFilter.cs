/*
 * Runs a shop trade sync. When the base class starts it, OnStarting walks the page URL list in
 * order and calls SyncSoldTrades once per URL, or once with null if the list is empty, then marks
 * the filter enabled. The list must be set through SetPageUrls before start, because OnStarting
 * reads its Count. BuildPageUrl turns a page type into a URL: a fixed string for three known
 * types, a formatted one otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Top.Api.Domain;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : BindingBase.ShopSyncBase
    {
        #region 变量定义
        private static readonly object Logger;
        private object pendingState;

        private readonly object queueLock;

        private ConcurrentQueue<Trade> tradeQueue;
        private long lastSyncTicks;
        private long pageCount;

        private bool isEnabled;
        private object userFormsCache;
        private object tradeCache;
        private object cache;
        private object errorState;
        private object outputState;

        private List<string> pageUrls;

        private int failureCount;
        private int retryCount, maxRetries;
        private object configState;

        private Dictionary<string, string> goodsNameCache;

        private bool isRunning;
        private object pauseLock;

        private object clientState;

        private int pageIndex;
        private int currentPage;
        private DateTime lastUpdated;
        private bool isForceUpdateValue;
        private bool isDownloadMjs;
        private string cacheKey;
        #endregion

        /// <summary>
        /// Fields not set here keep their defaults: pageUrls stays null, counters zero, flags
        /// false. pageIndex starts at 1 because it is used as a 1-based page number.
        /// </summary>
        internal DeliveryFormFilter()
        {
            queueLock = new Zenmetra.DAL.TbSku();
            tradeQueue = new ConcurrentQueue<Trade>();
            lastSyncTicks = 100;
            userFormsCache = new Zenmetra.BLL.UserDlyForms();
            tradeCache = new Zenmetra.BLL.TradeAttr();
            cache = new Zenmetra.BLL.Trade();
            errorState = new Zenmetra.BLL.Order();
            maxRetries = 3;
            configState = new Random();
            goodsNameCache = new Dictionary<string, string>();
            // The AutoResetEvent is created unsignaled, so a first wait on it blocks until Set is
            // called.
            pauseLock = new System.Threading.AutoResetEvent(false);
            clientState = new string[0];
            pageIndex = 1;
        }

        internal bool IsForceUpdate
        {
            get { return isForceUpdateValue; }
            set { isForceUpdateValue = value; }
        }

        internal bool IsDownloadMJS
        {
            get { return isDownloadMjs; }
            set { isDownloadMjs = value; }
        }

        internal string GetCacheKey()
        {
            return cacheKey;
        }

        internal void SetCacheKey(string value)
        {
            cacheKey = value;
        }

        internal List<string> GetPageUrls()
        {
            return pageUrls;
        }

        internal void SetPageUrls(List<string> value)
        {
            pageUrls = value;
        }

        protected override void OnStarting()
        {
            // With URLs, each page is synced in turn; with an empty list, SyncSoldTrades gets null
            // instead.
            if (GetPageUrls().Count != 0)
            {
                // pageIndex is 1-based, so the list is read at pageIndex - 1. With 3 URLs it reads
                // indices 0, 1 and 2 and leaves pageIndex at 4. It is not reset here, so a later
                // run on the same instance starts after the last page reached.
                while (pageIndex <= GetPageUrls().Count)
                {
                    SyncSoldTrades(GetPageUrls()[pageIndex - 1]);
                    pageIndex++;
                }
            }
            else
            {
                SyncSoldTrades(null);
            }
            // isEnabled is set only after every page call has returned.
            isEnabled = true;
        }

        private string BuildPageUrl(string first, string second, string pageType, string last)
        {
            // A null or empty type skips the switch, where Trim would fail on null. It goes
            // straight to the same formatted URL the default case builds.
            if (string.IsNullOrEmpty(pageType))
            {
                return string.Format("page-url-format", first, second, pageType, last);
            }

            string url = "";
            // Trimming first lets a type with surrounding spaces still match one of the three
            // known cases.
            switch (pageType.Trim())
            {
                case "page-type-1":
                    url = "page-url-1";
                    break;
                case "page-type-2":
                    url = "page-url-2";
                    break;
                case "page-type-3":
                    url = "page-url-3";
                    break;
                default:
                    url = string.Format("page-url-format", first, second, pageType, last);
                    break;
            }
            return url;
        }
    }
}
