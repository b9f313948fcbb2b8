/*
 * Checks which logistics companies can deliver the checked trades from the selected shop's region
 * to each receiver's region, and marks each trade accordingly. CheckReachability validates the
 * shop and selection, resolves the source region, and calls QueryLogisticsPartners for each trade.
 * QueryLogisticsPartners reads partner rows for a source/target region pair from a Reachable
 * store, and on a miss fills that store from a logistics-partners gateway request.
 * ExecuteTradeAction runs a trade upsert on the grid's dispatcher thread.
 */
namespace TradeManagement {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Runtime.CompilerServices;
    using DevExpress.Xpf.Grid;
    using Zenmetra;
    using Zenmetra.BLL;
    using Zenmetra.Models;
    using Zenmetra.Utility;
    using Zenmetra.ViewModels;
    using Zenmetra.Views;

    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter {

        /// <summary>
        /// Runs its checks in a fixed order, each showing a message and returning early: sync
        /// enabled, single selected shop, shop address, checked trades. The return value of each
        /// per-trade query is ignored, so a trade that fails lookup is skipped silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckReachability(DevExpress.Xpf.Grid.GridControl grid) {
            if (!AppState.ShopSyncService.isSyncEnabled) {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }
            // The config holds the last cleanup stamp, and an empty default counts as a mismatch.
            // So when the current time formatted with the same format differs from the stored
            // value, the new stamp is written and DeleteReachable runs with 10, once per distinct
            // formatted value.
            string lastCleanDate = (string)ReadIniString(GetConfigFilePath(), GetResourceText(75336), GetResourceText(268892), "");
            DateTime now = GetNow();
            if (StringNotEquals(lastCleanDate, now.ToString((string)GetResourceText(210430)))) {
                now = GetNow();
                DeliveryTBAdvanceViewModel.WriteIniString(GetConfigFilePath(), GetResourceText(75336), GetResourceText(268892), now.ToString((string)GetResourceText(210430)));
                Reachable reachable = new Reachable();
                DeleteReachable(reachable, 10);
            }
            LoginInfo shop = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (shop == null) {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }
            // A single selected shop is required because it supplies the source region and the
            // gateway user for every trade.
            if (GetLoginInfoCount(((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1) {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }
            // A missing state or city opens the shop editor as a modal dialog, then returns
            // without rechecking, so the user must start the check again after saving.
            if (IsNullOrEmptyString(GetShopState(shop)) || IsNullOrEmptyString(GetShopCity(shop))) {
                ShowMessageBox(GetResourceText(268788), GetResourceText(732));
                ShopEdit shopEdit = new ShopEdit(ActionType.Edit, shop);
                shopEdit.ShowDialog();
                return;
            }
            long sourceRegionId = ResolveRegionId(GetShopState(shop), GetShopCity(shop), GetShopDistrict(shop));
            List<TradeInfo> trades = grid.Ext_GetSelectedChecked<TradeInfo>(false);
            if (CountTrades(trades) <= 0) {
                ShowMessageBox(GetResourceText(268974), GetResourceText(732));
                return;
            }
            // Each trade is queried in turn, so region IDs resolved here are stored on the trades
            // before the grid refresh that follows.
            foreach (TradeInfo trade in trades) {
                QueryLogisticsPartners(sourceRegionId, trade, shop);
            }
            RefreshGridData(grid);
            ShowMessageWithButtons(GetResourceText(268924), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.物流检测);
        }

        // Rebuilt from its callers: the mark (1 reachable, 2 unreachable, 3 unknown) has no field on TradeInfo and nothing
        // reads it back, so it is not kept; does nothing visible.
        private static void SetTradeReachable(TradeInfo trade, int mark) { }

        /// <summary>
        /// Returns false when the receiver region can't be resolved, the trade has no delivery form
        /// name, the form is not found or has no company code, or the gateway reports an error.
        /// Returns true once a match was attempted, whatever reachability mark results.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool QueryLogisticsPartners(long sourceRegionId, TradeInfo trade, LoginInfo shop) {
            // A region ID of zero or less means unresolved, so it is resolved from the receiver
            // address and stored on the trade for later calls.
            if (GetRegionId(trade) <= 0L) {
                SetTradeRegionId(trade, ResolveRegionId(GetReceiverState(trade), GetReceiverCity(trade), GetReceiverDistrict(trade)));
                if (GetRegionId(trade) <= 0L) {
                    return false;
                }
            }
            Reachable reachable = new Reachable();
            string companyCode = "";
            // A null form name is treated as empty.
            string formName = (string)(GetDlyForm(trade) ?? "");
            if (GetTextLength(formName) == 0) {
                return false;
            }
            // When no form matches the name, companyCode stays empty and the method returns false
            // with the trade's company fields unchanged.
            UserDlyFormsInfo form = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, formName);
            if (form != null) {
                SetTradeDlyCorp(trade, GetUserDlyCorpName(form));
                SetTradeDlyCorpCode(trade, GetUserDlyCorpTbCode(form));
                companyCode = GetUserDlyCorpTbCode(form);
                if (IsNullOrEmptyString(companyCode)) {
                    SetTradeReachable(trade, 3);
                }
            }
            if (IsNullOrEmptyString(companyCode)) {
                return false;
            }
            // Partner rows are looked up by source and target region IDs; a non-empty result skips
            // the network call.
            List<ReachableInfo> reachables = reachable.GetBy(sourceRegionId, GetRegionId(trade));
            if (GetReachableCount(reachables) == 0) {
                reachables = new List<ReachableInfo>();
                // Built only on a cache miss; an error response returns false before anything is
                // stored.
                Top.Api.Request.LogisticsPartnersGetRequest request = new Top.Api.Request.LogisticsPartnersGetRequest();
                SetLogisticsRequestServiceType(request, GetResourceText(186784));
                SetLogisticsRequestSourceId(request, sourceRegionId.ToString());
                long targetRegionId = GetRegionId(trade);
                SetLogisticsRequestTargetId(request, targetRegionId.ToString());
                // Carriage data is not requested.
                request.IsNeedCarriage = false;
                TopUseLogParams logParams = new TopUseLogParams();
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserId(logParams, TaobaoTradeSync.DeliveryFormFilter.GetSubTaobaoUserNick(shop));
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserIp(logParams, TaobaoTradeSync.DeliveryFormFilter.ResolveDefaultValue());
                TaobaoTradeSync.DeliveryFormFilter.SetLogAti(logParams, TaobaoTradeSync.DeliveryFormFilter.GetSharedInstance());
                Top.Api.Response.LogisticsPartnersGetResponse response = ((Gateway.TopGatewayClient)TaobaoTradeSync.DeliveryFormFilter.GetDefaultProvider()).Execute<Top.Api.Response.LogisticsPartnersGetResponse>(request, logParams);
                if (IsResponseError(response)) {
                    LogError(logger, ConcatStrings(new string[] { (string)GetResourceText(269008), GetResponseErrCode(response), GetResponseErrMsg(response), GetResponseSubErrCode(response), (string)GetResponseSubErrMsg(response) }));
                    return false;
                }
                List<Top.Api.Domain.LogisticsPartner> partners = response.LogisticsPartners;
                // One timestamp is shared by every row of the batch.
                DateTime updateTime = GetNow();
                foreach (Top.Api.Domain.LogisticsPartner partner in partners) {
                    ReachableInfo info = new ReachableInfo();
                    // Each partner field is read from the object returned by
                    // GetLogisticsPartnerName; the registered mail number is always stored as
                    // empty.
                    SetReachableAccountNo(info, GetPartnerDetailAccountNo(GetLogisticsPartnerName(partner)));
                    SetReachableCompanyCode(info, GetPartnerDetailCompanyCode(GetLogisticsPartnerName(partner)));
                    SetReachableCompanyId(info, GetPartnerDetailCompanyId(GetLogisticsPartnerName(partner)));
                    SetReachableCompanyName(info, GetPartnerDetailCompanyName(GetLogisticsPartnerName(partner)));
                    SetReachableFullName(info, GetPartnerDetailFullName(GetLogisticsPartnerName(partner)));
                    SetReachableRegMailNo(info, "");
                    SetReachableSourceId(info, sourceRegionId);
                    SetReachableTargetId(info, GetRegionId(trade));
                    SetReachableUpdateTime(info, updateTime);
                    SetReachableWangwangId(info, GetPartnerDetailWangwangId(GetLogisticsPartnerName(partner)));
                    SetReachableCoverRemark(info, GetLogisticsPartnerCoverRemark(partner));
                    SetReachableUncoverRemark(info, GetLogisticsPartnerUncoverRemark(partner));
                    reachables.Add(info);
                }
                // Storing the batch lets the next trade with the same region pair use the stored
                // rows; an empty partner list stores nothing, so that pair is queried again.
                reachable.Add(reachables);
            }
            // Only the first row whose company code equals the form's code, ignoring case, decides
            // the mark.
            bool found = false;
            foreach (ReachableInfo info in reachables) {
                if (!EqualsWithComparison(companyCode, GetReachableCompanyCode(info), StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }
                bool unreachable;
                // A null cover remark means unreachable. A cover remark containing either of two
                // resource texts means reachable if the uncover remark is null or blank, else
                // reachable only on an exact match with a third text. Any other cover remark means
                // unreachable. Example: the cover remark holds the first text and the uncover
                // remark is "  ", which trims to length 0, giving mark 1.
                if (GetCoverRemark(info) == null) {
                    unreachable = true;
                } else if (ContainsText(GetCoverRemark(info), GetResourceText(264588)) || ContainsText(GetCoverRemark(info), GetResourceText(239918))) {
                    if (GetUncoverRemark(info) == null || GetTextLength(TrimText(GetUncoverRemark(info))) == 0) {
                        unreachable = false;
                    } else {
                        unreachable = !StringEquals(GetUncoverRemark(info), GetResourceText(264596));
                    }
                } else {
                    unreachable = true;
                }
                if (unreachable) {
                    SetTradeReachable(trade, 2);
                } else {
                    SetTradeReachable(trade, 1);
                }
                found = true;
                break;
            }
            // No row for the trade's company gives mark 3, and the method still returns true.
            if (!found) {
                SetTradeReachable(trade, 3);
            }
            return true;
        }

        /// <summary>
        /// Wraps the trade and flag in a RefundTradeAction so the upsert can run later on the
        /// grid's dispatcher thread when the caller is on another thread. Otherwise it upserts
        /// directly. Exceptions raised here are logged at debug level and swallowed, but a queued
        /// callback runs outside this try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExecuteTradeAction(TradeInfo trade, bool isRefund) {
            TradeListViewModel.RefundTradeAction action = new TradeListViewModel.RefundTradeAction();
            action.tradeInfo = trade;
            action.isRefund = isRefund;
            action.ViewModel = this;
            try {
                if (!PrintDlyAndInvoiceViewModel.CheckDispatcherAccess(GridTrade)) {
                    Action callback = new Action(action.ExecuteAction);
                    BeginDispatcherInvoke(global::App.Orders.TradeFieldAccessors.GetDispatcher(GridTrade), callback, new object[0]);
                } else {
                    UpsertTrade(action.tradeInfo, action.isRefund);
                }
            } catch (Exception ex) {
                global::App.Reporting.ApiWrappers.LogDebug(logger, ConcatStrings(GetResourceText(269118), ex.ToString()));
            }
        }
    }
}
