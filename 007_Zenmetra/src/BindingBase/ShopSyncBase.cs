/*
 * Abstract base for a shop sync job. It holds the login, a date range and a trade list that
 * subclasses fill, and relays progress through five events. RunSync raises the login event, copies
 * the order-taker filter settings from Login, clears the trade list, and then hands OnStarting and
 * OnStopping to the thread pool. Subclasses supply those two steps and use the protected Invoke
 * helpers to notify subscribers.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Callbacks;
using Resources2;
using ShopSessions;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Delegates;
using Zenmetra.ViewModels.OrderDelegates;
using Zenmetra.ViewModels.ShopDelegates;

namespace BindingBase {
    internal abstract class ShopSyncBase {
        /// <summary>
        /// These three are set only by RunSync, from Login, just before the subclass steps are
        /// queued.
        /// </summary>
        protected bool IsOrderTakerFiltered;
        protected string OrderPrefix;
        protected string OrderSuffix;

        public event TradeCallback LoginRaised;
        public event EntryHandler LoginCallback;
        public event ShopChangeHandler ShopChanged;
        public event EventHandler Changed;
        public event OrderHandler TradeListRequested;

        protected ShopSyncBase() {
        }

        protected abstract void OnStarting();

        protected abstract void OnStopping();

        //临时保存TradeInfoList
        List<TradeInfo> _TradeInfoList;
        /// <summary>
        /// RunSync replaces this with a new empty list on every run, so a reference taken earlier
        /// keeps the old list.
        /// </summary>
        public List<TradeInfo> Trades {
            get {
                return _TradeInfoList;
            }
            set {
                _TradeInfoList = value;
            }
        }

        private DateTime _StartDateTime;
        public DateTime FromDate {
            get {
                return _StartDateTime;
            }
            set {
                _StartDateTime = value;
            }
        }

        private DateTime _EndDateTime;
        public DateTime ToDate {
            get {
                return _EndDateTime;
            }
            set {
                _EndDateTime = value;
            }
        }

        /// <summary>
        /// These are method forms of the FromDate and ToDate setters and behave the same.
        /// </summary>
        public void SetFromDate(DateTime value) { FromDate = value; }
        public void SetToDate(DateTime value) { ToDate = value; }

        private LoginInfo _Login;
        public LoginInfo Login {
            get {
                return _Login;
            }
            set {
                _Login = value;
            }
        }

        public virtual void RunSync() {
            ShopInfo shopInfo;
            // Raised synchronously on the caller's thread, before any background work starts.
            this.InvokeLoginHandler(new ShopLoginEventArgs(this.Login, ResourceLookup.GetString2(85446)));

            // Login must be set before RunSync is called, because a null here throws on the next
            // line.
            shopInfo = this.Login;
            this.IsOrderTakerFiltered = shopInfo.FilterOrderTaker;
            this.OrderPrefix = shopInfo.OrderTakerPrefix;
            this.OrderSuffix = shopInfo.OrderTakerSuffix;
            this.Trades = new List<TradeInfo>();
            // The two tasks are independent, so OnStarting and OnStopping may overlap or run in
            // either order, and RunSync returns without waiting for either.
            Task.Factory.StartNew(() => {
                // Pool threads are reused, so the name is set only the first time a thread runs
                // one of these tasks.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = string.Format(ResourceLookup.GetString2(85458), this.Login.ShopType, this.Login.ShopIdent);
                this.OnStarting();
            });
            Task.Factory.StartNew(() => {
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = string.Format(ResourceLookup.GetString2(85494), this.Login.ShopType, this.Login.ShopIdent);
                this.OnStopping();
            });
        }

        protected void InvokeLoginHandler(ShopLoginEventArgs e) {
            if (LoginRaised != null)
                LoginRaised(e);
        }

        protected void InvokeLoginCallback(ShopLoginEventArgs e) {
            if (LoginCallback != null)
                LoginCallback(e);
        }

        /// <summary>
        /// ShopChanged fires first; Changed then fires with null event arguments.
        /// </summary>
        protected void InvokeShopChanged(ShopLoginEventArgs e) {
            if (ShopChanged != null)
                ShopChanged(e);
            if (Changed != null)
                Changed(this, null);
        }

        protected void InvokeTradeListHandler(ShopLoginEventArgs e) {
            if (TradeListRequested != null)
                TradeListRequested(e);
        }
    }
}
