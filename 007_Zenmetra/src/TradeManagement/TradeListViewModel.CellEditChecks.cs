/*
 * Decides the background colour mark of trades in the grid and whether one grid cell can be
 * edited. Per-trade marks come from a short-circuit chain of field checks: 201 when every check
 * passes, 205 otherwise. Related trades that disagree on their group key are all marked 204.
 * MarkDuplicateReceivers does the same across a whole list in one pass. It keys trades by buyer
 * ident, collects buyers whose receiver details conflict, and then marks their trades 204 unless a
 * shipped status already set 203.
 */
using System.Collections.Generic;
using System;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System.Net.Http;
using DevExpress.Xpf.Grid;
using System.Linq;

namespace TradeManagement
{
    partial class TradeListViewModel : ZenmetraViewModel,
        Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler,
        Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener,
        Zenmetra.ViewModels.NavigationEvents.INavigationListener,
        Zenmetra.ViewModels.TradeEditing.ITradeEditor,
        ReportExport.IReportExporter
    {

        private void HandleGridCellEdit(object parameter, EditorEventArgs e)
        {
            // Stop unless the row handle is valid and the column's field name matches resource
            // text 19352; only that column can be locked.
            if (!IsValidRowHandle(GridTrade, GetEditorEventRowHandle(e)))
                return;
            if (!StringEquals(GetColumnFieldName(GetEditorEventColumn(e)), GetResourceText(19352)))
                return;
            TradeInfo trade = GetRowAt(GridTrade, GetEditorEventRowHandle(e)) as TradeInfo;
            // The trade's delivery form value is the name used to look up the user's delivery form
            // settings; an unknown name leaves the editor unchanged.
            string key = (string)GetDlyForm(trade);
            UserDlyFormsInfo info = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, key);
            if (info == null)
                return;
            // The editor is made read-only only when the form's type is 1; any other type leaves
            // the cell editable.
            if (GetDlyFormMdType(info) != 1)
                return;
            SetEditorReadOnly(GetEditorEventEditor(e), true);
        }
        private void RefreshRelatedColorMarks(TradeInfo t)
        {
            // The matcher holds the edited trade so its MatchesTradeRule can be passed to Where as
            // a predicate over TradeList.
            TradeRuleMatcher matcher = new TradeRuleMatcher();
            matcher.trade = t;
            // A trade with a delivery company code and ship status 3 keeps its current mark, and
            // no related trades are touched.
            if (!IsNullOrEmptyString(GetDlyCorpCode(matcher.trade)) && GetTradeShipStatus(matcher.trade) == 3)
                return;

            List<TradeInfo> list = TradeList.Where(new Func<TradeInfo, bool>(matcher.MatchesTradeRule)).ToList();
            // With no related trades, only the edited trade's own completeness decides its mark.
            if (CountTrades(list) == 0)
            {
                UpdateTradeColorMark(matcher.trade);
                return;
            }

            bool differs = false;
            foreach (TradeInfo temp in list)
            {
                // A single group key that differs from the edited trade's is enough to flag the
                // whole set, so the loop stops there.
                if (StringNotEquals(BuildGroupKey(matcher.trade), BuildGroupKey(temp)))
                {
                    differs = true;
                    break;
                }
            }
            if (!differs)
            {
                UpdateTradeColorMark(matcher.trade);
                foreach (TradeInfo temp in list)
                    UpdateTradeColorMark(temp);
            }
            else
            {
                // On a conflict the edited trade and every related trade get 204, replacing any
                // completeness mark they had.
                SetColorMark(matcher.trade, 204);
                foreach (TradeInfo temp in list)
                    SetColorMark(temp, 204);
            }
        }
        private void UpdateTradeColorMark(TradeInfo trade)
        {
            string message;
            // The && chain stops at the first failing check, so message ends up holding that
            // check's text. Every check must pass for 201.
            bool complete = CheckReceiverState(trade, out message) && CheckReceiverCity(trade, out message)
                && CheckReceiverAddress(trade, out message) && CheckReceiverDistrict(trade, out message)
                && CheckReceiverPhone(trade, out message) && CheckPostFee(trade, out message);
            if (complete)
                SetColorMark(trade, 201);
            else
                SetColorMark(trade, 205);
        }
        private bool CheckPostFee(TradeInfo trade, out string message)
        {
            message = "";
            // Only an exact total post fee of 0 fails this check.
            if (GetTotalPostFee(trade) != 0d)
                return true;
            message = (string)GetResourceText(248690);
            return false;
        }
        private bool CheckReceiverState(TradeInfo trade, out string message)
        {
            message = "";
            // This check passes when the receiver address is non-empty.
            if (!IsNullOrEmptyString(GetReceiverAddress(trade)))
                return true;
            message = (string)GetResourceText(248704);
            return false;
        }
        private bool CheckReceiverCity(TradeInfo trade, out string message)
        {
            message = "";
            // This check passes when the receiver state is non-empty.
            if (!IsNullOrEmptyString(GetReceiverState(trade)))
                return true;
            message = (string)GetResourceText(248728);
            return false;
        }
        private bool CheckReceiverAddress(TradeInfo trade, out string message)
        {
            message = "";
            // This check passes when the receiver city is non-empty.
            if (!IsNullOrEmptyString(GetReceiverCity(trade)))
                return true;
            message = (string)GetResourceText(248748);
            return false;
        }
        private bool CheckReceiverDistrict(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyString(GetReceiverDistrict(trade)))
                return true;
            message = (string)GetResourceText(248768);
            return false;
        }
        private bool CheckReceiverPhone(TradeInfo trade, out string message)
        {
            message = "";
            // Either a mobile or a phone number is enough to pass.
            if (!IsNullOrEmptyString(GetTradeReceiverMobile(trade)) || !IsNullOrEmptyString(GetTradeReceiverPhone(trade)))
                return true;
            message = (string)GetResourceText(248788);
            return false;
        }
        private bool CheckDlyForm(TradeInfo trade, out string message)
        {
            message = "";
            if (!IsNullOrEmptyString(GetDlyForm(trade)))
                return true;
            message = (string)GetResourceText(248812);
            return false;
        }
        private bool CheckReceiverName(TradeInfo trade, out string message)
        {
            message = "";
            // This check passes when the delivery bill number is non-empty.
            if (!IsNullOrEmptyString(GetTradeDlyBillNo(trade)))
                return true;
            message = (string)GetResourceText(248834);
            return false;
        }
        private bool CheckShipStatus(TradeInfo trade, out string message)
        {
            message = "";
            // This check passes when the receiver name is non-empty.
            if (!IsNullOrEmptyString(GetTradeReceiverName(trade)))
                return true;
            message = (string)GetResourceText(248864);
            return false;
        }
        /// <summary>
        /// 重置物流信息或修改订单状态时即时修改订单对应背景色
        /// </summary>
        /// <param name="list"></param>
        private List<TradeInfo> MarkDuplicateReceivers(List<TradeInfo> list)
        {
            // A null or empty list is returned unchanged. Otherwise the trades are updated in
            // place and the same list is returned.
            if (list == null || list.Count == 0)
                return list;

            // The dictionary keeps the first trade seen for each buyer ident, and later trades
            // with that ident are compared against it. The list records each conflicting buyer
            // only once.
            Dictionary<string, TradeInfo> hashmap = new Dictionary<string, TradeInfo>();
            List<string> viewedMatchId = new List<string>();
            foreach (TradeInfo item in list)
            {
                // Every trade starts at 201 and drops to 205 if any receiver field is empty, both
                // phone numbers are empty, or the post fee is 0.
                item.ColorMark = 201;
                if (string.IsNullOrEmpty(item.ReceiverState) || string.IsNullOrEmpty(item.ReceiverCity) ||
                    string.IsNullOrEmpty(item.ReceiverDistrict) || string.IsNullOrEmpty(item.ReceiverAddress) ||
                    string.IsNullOrEmpty(item.ReceiverName) || (string.IsNullOrEmpty(item.ReceiverPhone) && string.IsNullOrEmpty(item.ReceiverMobile)) ||
                    item.TotalPostFee.Equals(0.0))
                    item.ColorMark = 205;
                if (!string.IsNullOrEmpty(item.BuyerIdent))
                {
                    if (hashmap.ContainsKey(item.BuyerIdent))
                    {
                        TradeInfo temp = hashmap[item.BuyerIdent];
                        // State and city count as different only when both values are non-empty,
                        // and they are compared case-sensitively. District, address and name are
                        // compared ignoring case, even when empty. For example, three trades for
                        // buyer A: the second matches the first, but the third has another city,
                        // so A is recorded.
                        if ((!string.IsNullOrEmpty(item.ReceiverState) && !string.IsNullOrEmpty(temp.ReceiverState)
                             && !item.ReceiverState.Equals(temp.ReceiverState))
                            || (!string.IsNullOrEmpty(item.ReceiverCity) && !string.IsNullOrEmpty(temp.ReceiverCity) && !item.ReceiverCity.Equals(temp.ReceiverCity))
                            || 0!=string.Compare(item.ReceiverDistrict,temp.ReceiverDistrict,StringComparison.OrdinalIgnoreCase)
                            ||0!=string.Compare(item.ReceiverAddress,temp.ReceiverAddress,StringComparison.OrdinalIgnoreCase)
                            ||0!=string.Compare(item.ReceiverName,temp.ReceiverName,StringComparison.OrdinalIgnoreCase))
                        {
                            if (!viewedMatchId.Contains(item.BuyerIdent))
                            {
                                viewedMatchId.Add(item.BuyerIdent);
                            }
                        }
                    }
                    else
                    {
                        hashmap.Add(item.BuyerIdent, item);
                    }
                }
                // Ship status 3 overrides both 201 and 205, and the duplicate pass below leaves
                // 203 in place.
                if (item.ShipStatus == 3)
                {
                    item.ColorMark = 203;
                }

            }
            #region 重复订单
            foreach (string buyer in viewedMatchId)
            {
                //设置重复订单标记
                BuyerGroup group = new BuyerGroup();
                group.buyer = buyer;
                // Every trade that group.IsBuyerMatch accepts for this buyer, including the first
                // one stored, gets 204 unless it is already 203.
                TradeInfo[] matchs = list.FindAll(new Predicate<TradeInfo>(group.IsBuyerMatch)).ToArray();
                if (matchs != null && matchs.Length > 0)
                {
                    foreach (TradeInfo temp in matchs)
                    {
                        if (temp.ColorMark != 203)
                        {
                            temp.ColorMark = 204;
                        }
                    }
                }
            }
            #endregion
            return list;
        }
    }
}
