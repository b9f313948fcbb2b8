/*
 * Checks trades for missing receiver and delivery data, marks them with colour codes, picks
 * delivery forms and totals postage. Five check methods test one trade each and return false with
 * a localized message when a field is empty. MergeSameBuyerOrders sets ColorMark on every trade in
 * a list: incomplete receivers, shipped status and buyers whose trades point at different
 * receivers each get their own code. AssignDeliveryForms fills in empty DlyForm values, first from
 * seller-remark keywords and then from region rules through MatchRegionRule.
 * SetTotalPostFeeByBuyer writes a summed PostFee to each trade in a group.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using RegionLookup;
using Resources2;
using Filtering;

namespace App.Trading {
    internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor
    {
        /// <summary>
        /// Built from HasMatchKeyword on the first AssignDeliveryForms call, then reused. Being
        /// static, it is shared by every instance.
        /// </summary>
        private static Predicate<UserDlyFormsInfo> activeFormFilter;
        /// <summary>
        /// The five Check methods share one pattern: message is "" on success, and on failure it
        /// holds a localized text with the result false. This one fails only when the receiver
        /// district is empty.
        /// </summary>
        private bool CheckReceiverFields(TradeInfo trade, out string message)
        {
            message = "";
            if (IsNullOrEmptyText(GetReceiverDistrict(trade)))
            {
                message = (string)GetLocalizedText(248768);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes if either the mobile or the phone is present, so only both being empty fails.
        /// </summary>
        private bool CheckDeliveryForm(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyText(GetReceiverMobile(trade)) || !IsNullOrEmptyText(GetReceiverPhone(trade)))
            {
                return true;
            }
            message = (string)GetLocalizedText(248788);
            return false;
        }

        private bool CheckShipment(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyText(GetTradeDlyForm(trade)))
            {
                return true;
            }
            message = (string)GetLocalizedText(248812);
            return false;
        }

        private bool CheckSellerNote(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyText(GetDeliveryBillNo(trade)))
            {
                return true;
            }
            message = (string)GetLocalizedText(248834);
            return false;
        }

        private bool CheckBuyerInfo(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyText(GetReceiverName(trade)))
            {
                return true;
            }
            message = (string)GetLocalizedText(248864);
            return false;
        }

        /// <summary>
        /// The setter returns early when the value is unchanged, so no change notification is
        /// raised. The property name passed to RaisePropertyChangedOn comes from GetLocalizedText.
        /// The next two properties follow the same rule.
        /// </summary>
        public bool PopupIsOpen
        {
            get
            {
                return popupIsOpen;
            }
            set
            {
                if (popupIsOpen == value)
                {
                    return;
                }
                popupIsOpen = value;
                RaisePropertyChangedOn(this, GetLocalizedText(249354));
            }
        }

        public bool SyncDeliveryAddrIsEnabled
        {
            get
            {
                return syncDeliveryAddrIsEnabled;
            }
            set
            {
                if (syncDeliveryAddrIsEnabled == value)
                {
                    return;
                }
                syncDeliveryAddrIsEnabled = value;
                RaisePropertyChangedOn(this, GetLocalizedText(249380));
            }
        }

        public Visibility AuditVisibility
        {
            get
            {
                return auditVisibility;
            }
            set
            {
                if (auditVisibility == value)
                {
                    return;
                }
                auditVisibility = value;
                RaisePropertyChangedOn(this, GetLocalizedText(249434));
            }
        }

        /// <summary>
        /// Merges nothing and removes nothing: it only sets ColorMark on the trades in place and
        /// returns the same list. A null or empty list comes back unchanged.
        /// </summary>
        private List<TradeInfo> MergeSameBuyerOrders(List<TradeInfo> trades)
        {
            if (trades == null || trades.Count == 0)
            {
                return trades;
            }

            var firstByBuyer = new Dictionary<string, TradeInfo>();
            var conflictBuyers = new List<string>();
            foreach (var trade in trades)
            {
                // The marks are applied in a fixed order within each pass: 201 for every trade,
                // 205 if the receiver is incomplete, then 203 when ShipStatus is 3. A later mark
                // replaces an earlier one.
                trade.ColorMark = 201;
                bool complete = !string.IsNullOrEmpty(trade.ReceiverState) &&
                                !string.IsNullOrEmpty(trade.ReceiverCity) &&
                                !string.IsNullOrEmpty(trade.ReceiverDistrict) &&
                                !string.IsNullOrEmpty(trade.ReceiverAddress) &&
                                !string.IsNullOrEmpty(trade.ReceiverName) &&
                                (!string.IsNullOrEmpty(trade.ReceiverPhone) || !string.IsNullOrEmpty(trade.ReceiverMobile));
                if (!complete)
                {
                    trade.ColorMark = 205;
                }

                // Trades with an empty BuyerIdent are never compared. For each buyer, the first
                // trade seen is the reference, and each later trade is compared only with it, not
                // with the others.
                if (!string.IsNullOrEmpty(trade.BuyerIdent))
                {
                    if (firstByBuyer.ContainsKey(trade.BuyerIdent))
                    {
                        var first = firstByBuyer[trade.BuyerIdent];
                        // State and City count as equal when either side is empty. District,
                        // Address and Name must match ignoring case. For example, districts "East"
                        // and "east" match, but an empty district against "East" does not.
                        bool sameReceiver = (string.IsNullOrEmpty(trade.ReceiverState) ||
                                             string.IsNullOrEmpty(first.ReceiverState) ||
                                             trade.ReceiverState == first.ReceiverState) &&
                                            (string.IsNullOrEmpty(trade.ReceiverCity) ||
                                             string.IsNullOrEmpty(first.ReceiverCity) ||
                                             trade.ReceiverCity == first.ReceiverCity) &&
                                            string.Compare(trade.ReceiverDistrict, first.ReceiverDistrict,
                                                StringComparison.OrdinalIgnoreCase) == 0 &&
                                            string.Compare(trade.ReceiverAddress, first.ReceiverAddress,
                                                StringComparison.OrdinalIgnoreCase) == 0 &&
                                            string.Compare(trade.ReceiverName, first.ReceiverName,
                                                StringComparison.OrdinalIgnoreCase) == 0;
                        // The Contains check keeps each conflicting buyer in the list only once,
                        // even when several of its trades differ.
                        if (!sameReceiver && !conflictBuyers.Contains(trade.BuyerIdent))
                        {
                            conflictBuyers.Add(trade.BuyerIdent);
                        }
                    }
                    else
                    {
                        firstByBuyer.Add(trade.BuyerIdent, trade);
                    }
                }

                if (trade.ShipStatus == 3)
                {
                    trade.ColorMark = 203;
                }
            }

            // Second pass, run after all trades are scanned so that earlier trades of a buyer are
            // marked too. Example: buyer X has three trades and the second has another address, so
            // all three get 204, except any trade already marked 203. This can replace a 205 mark.
            foreach (var buyer in conflictBuyers)
            {
                var currentBuyer = buyer;
                // BuyerIdent is matched here with ordinal, case-sensitive equality.
                foreach (var trade in trades.FindAll(t => t.BuyerIdent == currentBuyer))
                {
                    if (trade.ColorMark != 203)
                    {
                        trade.ColorMark = 204;
                    }
                }
            }

            return trades;
        }

        /// <summary>
        /// Rules and user forms are loaded again on every call. When there are no rule rows and no
        /// forms pass the keyword filter, the list is returned untouched.
        /// </summary>
        private List<TradeInfo> AssignDeliveryForms(List<TradeInfo> trades)
        {
            var rules = new Rules();
            var bllUserDlyForms = new UserDlyForms();
            var ruleTable = rules.GetDataTable();
            var allForms = bllUserDlyForms.GetList();
            if (activeFormFilter == null)
            {
                activeFormFilter = new Predicate<UserDlyFormsInfo>(HasMatchKeyword);
            }
            var keywordForms = allForms.FindAll(activeFormFilter);
            var hasRules = ruleTable != null && ruleTable.Rows.Count > 0;
            var hasKeywordForms = keywordForms.Count > 0;
            if (!hasRules && !hasKeywordForms)
            {
                return trades;
            }

            logger.Debug(ResourceLookup.GetString2(248884));
            foreach (var trade in trades)
            {
                // A trade that already has a delivery form keeps it.
                if (!string.IsNullOrEmpty(trade.DlyForm))
                {
                    continue;
                }

                var assigned = false;
                // Forms are tried in list order, and the first whose MatchKeyword occurs in
                // SellerRemark wins. The Contains check is case-sensitive.
                if (hasKeywordForms && !string.IsNullOrEmpty(trade.SellerRemark))
                {
                    foreach (var userDlyFormsInfo in keywordForms)
                    {
                        if (trade.SellerRemark.Contains(userDlyFormsInfo.MatchKeyword))
                        {
                            trade.DlyForm = userDlyFormsInfo.FormName;
                            assigned = true;
                            break;
                        }
                    }
                }

                // Region rules are used only when no keyword matched, rules exist and
                // ReceiverState is set.
                if (assigned || !hasRules)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(trade.ReceiverState))
                {
                    continue;
                }

                // Three tiers are tried from narrowest to widest: state, city and district, then
                // state and city, then state alone. Each uses the same sort expression, and the
                // search stops at the first tier that assigns a form. A null city or district
                // becomes "" before formatting.
                var state = RegionResolver.TranslateRegionCode(trade.ReceiverState);
                var city = trade.ReceiverCity ?? "";
                var district = trade.ReceiverDistrict ?? "";
                assigned = MatchRegionRule(trade,
                    ruleTable.Select(
                        string.Format(ResourceLookup.GetString2(248936), state, city, district),
                        ResourceLookup.GetString2(249052)));
                if (!assigned)
                {
                    assigned = MatchRegionRule(trade,
                        ruleTable.Select(
                            string.Format(ResourceLookup.GetString2(249080), state, city),
                            ResourceLookup.GetString2(249052)));
                }
                if (!assigned)
                {
                    assigned = MatchRegionRule(trade,
                        ruleTable.Select(
                            string.Format(ResourceLookup.GetString2(249194), state),
                            ResourceLookup.GetString2(249052)));
                }
            }

            logger.Debug(ResourceLookup.GetString2(249302));
            return trades;
        }

        /// <summary>
        /// Goes through the rows in the order given. A row with an empty keyword column assigns its
        /// form at once. Otherwise the keywords are split on two separators, and the row is skipped
        /// if any non-blank part occurs in the trimmed receiver address. The first row not skipped
        /// assigns its form. Rows whose split gives no parts are skipped. The result is false when
        /// no row assigns a form.
        /// </summary>
        private bool MatchRegionRule(TradeInfo trade, DataRow[] rows)
        {
            if (rows == null || rows.Length == 0)
            {
                return false;
            }

            // A null receiver address is treated as "", so no keyword part can be found in it.
            string address = (string)(GetReceiverAddress(trade) ?? "");
            bool excluded = false;
            foreach (DataRow row in rows)
            {
                // Reset for each row, so a skip caused by one row does not carry over to the next.
                excluded = false;
                object value = GetRowValue(row, GetLocalizedText(72812));
                string keywords = value == DBNull.Value ? "" : value.ToString();
                if (IsNullOrEmptyText(keywords))
                {
                    SetDeliveryForm(trade, GetRowString(row, GetLocalizedText(72772)));
                    return true;
                }

                string[] parts = (string[])SplitText(keywords,
                    new string[] { (string)GetLocalizedText(23388), (string)GetLocalizedText(190106) },
                    StringSplitOptions.RemoveEmptyEntries);
                if (parts == null || parts.Length <= 0)
                {
                    continue;
                }

                foreach (string part in parts)
                {
                    if (!TradeStatusLookup.TradeStatusResolver.IsBlankString(part) && StringOperations.TextHelpers.StringContains(TrimText(address), TrimText(part)))
                    {
                        excluded = true;
                        break;
                    }
                }

                if (excluded)
                {
                    continue;
                }

                SetDeliveryForm(trade, GetRowString(row, GetLocalizedText(72772)));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Trades are grouped by the key from TradeMerger.BuildGroupKey, and each group's PostFee
        /// values are summed into TotalPostFee on every member. Example: fees 5.0 and 0.0 give both
        /// trades 5.0. Fees 0.0 and 0.0 give 0.0, and both trades get ColorMark 205.
        /// </summary>
        private void SetTotalPostFeeByBuyer(List<TradeInfo> trades)
        {
            var groups = new Dictionary<string, List<TradeInfo>>();
            foreach (var trade in trades)
            {
                var key = TradeMerger.BuildGroupKey(trade);
                List<TradeInfo> group;
                if (groups.ContainsKey(key))
                {
                    group = groups[key];
                }
                else
                {
                    group = new List<TradeInfo>();
                    groups.Add(key, group);
                }

                group.Add(trade);
            }

            foreach (var group in groups.Values)
            {
                var total = 0.0;
                foreach (var trade in group)
                {
                    total += trade.PostFee;
                }

                foreach (var trade in group)
                {
                    trade.TotalPostFee = total;
                    // This is an exact comparison with zero, so a total near but not equal to zero
                    // leaves ColorMark unchanged.
                    if (total == 0.0)
                    {
                        trade.ColorMark = 205;
                    }
                }
            }
        }
    }
}
