/*
 * Removes waybill numbers from a batch of selected trades through BillNumbering.JdWaybillGateway.
 * The work runs in stages. First it sorts the trades and collects their shop ids, then it checks
 * each shop's login, then it groups the trades by bill number and maps form names to forms. Last,
 * it calls UnbindWaybill once per distinct bill number. When that call returns empty text, every
 * trade sharing the number is cleared, logged and saved, and the bill record is deleted. Every
 * early exit and the exception handler close the progress window before showing a message, and a
 * normal run ends with a count summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra;
using Zenmetra.Utility;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using Dialogs;
namespace TradeManagement
{
    internal partial class TradeListViewModel
    {
        private sealed partial class JdBillNoBackOutJob
        {
            /// <summary>
            /// Its IsDlyBillNoUsed is asked, for each distinct bill number, whether that number is
            /// in use elsewhere.
            /// </summary>
            public TradeListViewModel Owner;
            /// <summary>
            /// Must be set before UnbindWaybills runs: the first loop reads it, and it is passed
            /// whole to IsDlyBillNoUsed.
            /// </summary>
            public List<TradeInfo> selectedItems;
            /// <summary>
            /// Holds the most recent message text; several paths overwrite it.
            /// </summary>
            public string msg;
            /// <summary>
            /// Must be set before the call, because it is closed on every return path and in the
            /// catch block, always before a message box appears.
            /// </summary>
            public ProgressWindow waitWin;
            public void UnbindWaybills()
            {
                // Receives trades that have no stored bill record and whose form has MdType 3;
                // they are set aside and take no further part.
                List<TradeInfo> TradeInfos = new List<TradeInfo>();
                // Can hold several trades with the same bill number; the tmpDzNos check later
                // picks one trade per number.
                List<TradeInfo> NotRepeatedTradeInfos = new List<TradeInfo>();
                //店铺和订单对应的集合
                Dictionary<TradeInfo, LoginInfo> DictShopAssociateTrade = new Dictionary<TradeInfo, LoginInfo>();
                try
                {
                    // Its ShopId fills in trades that have no stored record, and records whose
                    // ShopId is 0; without it the method opens TemplateManage and stops.
                    LoginInfo fallbackLogin = ShopManagement.ShopDialogHelper.LoadLoginInfo();
                    if (fallbackLogin == null)
                    {
                        msg = "登录指定发货方式失败！！！";
                        waitWin.CloseWin();
                        MessageBoxHelper.ShowMessage(MainWindow.mainWin, msg, "消息");
                        (new TemplateManage()).Show();
                        return;
                    }
                    int shopid = fallbackLogin.ShopId;
                    List<int> ShopIDS = new List<int>();
                    //重复的订单，按照订单不拉取
                    foreach (var trade in selectedItems)
                    {
                        DzmdDlyBillNoInfo tmpDzInfo = ((DzmdDlyBillNo)dzmdDlyBillNoService).GetBy(trade.DlyBillNo);
                        // An empty form name aborts the whole batch; no UpdateTrade or
                        // DeleteBillNo has run yet, since those calls happen only in the last
                        // loop.
                        if (string.IsNullOrEmpty(trade.DlyForm))
                        {
                            waitWin.CloseWin();
                            MessageBoxHelper.ShowMessage(GetResourceString(335892));
                            return;
                        }
                        if (tmpDzInfo == null)
                        {
                            UserDlyFormsInfo dlyForm = ((UserDlyForms)userDlyFormsService).GetDlyByName(trade.DlyForm);
                            if (dlyForm.MdType == 3)
                            {
                                TradeInfos.Add(trade);
                                continue;
                            }
                            NotRepeatedTradeInfos.Add(trade);
                            // An in-memory record that only carries the fallback shop, so the
                            // login lookup below still finds a shop for this trade.
                            tmpDzInfo = new DzmdDlyBillNoInfo();
                            tmpDzInfo.ShopId = shopid;
                            trade.DzmdDlyBillNoInfo = tmpDzInfo;
                            if (!ShopIDS.Contains(shopid))
                            {
                                ShopIDS.Add(shopid);
                            }
                        }
                        else
                        {
                            NotRepeatedTradeInfos.Add(trade);
                            // A ShopId of 0 counts as unset and takes the fallback shop; ShopIDS
                            // stays distinct, so each shop is checked once.
                            if (tmpDzInfo.ShopId == 0)
                            {
                                tmpDzInfo.ShopId = shopid;
                            }
                            if (!ShopIDS.Contains(tmpDzInfo.ShopId))
                            {
                                ShopIDS.Add(tmpDzInfo.ShopId);
                            }
                            trade.DzmdDlyBillNoInfo = tmpDzInfo;
                        }
                    }

                    List<LoginInfo> logs = new List<LoginInfo>();
                    // A shop whose login is missing, deleted or offline aborts the batch before
                    // any unbind call is made.
                    foreach (var shopID in ShopIDS)
                    {
                        LoginInfo log = (LoginInfo)GetLoginInfo(LoadShopCollection(), shopID);
                        if (log == null || IsShopDeleted(log))
                        {
                            msg = string.Format(GetResourceString(336012), GetShopName(log));
                            waitWin.CloseWin();
                            MessageBoxHelper.ShowMessage(MainWindow.mainWin, msg, "消息");
                            return;
                        }
                        if (!ThreePlTradeViewModel.IsLoginOnline(log))
                        {
                            waitWin.CloseWin();
                            MessageBoxHelper.ShowMessage(MainWindow.mainWin, string.Format(GetResourceString(335974), GetShopName(log)), "消息");
                            return;
                        }
                        logs.Add(log);
                    }

                    List<string> tmpDzNos = new List<string>();

                    // Only the first trade per bill number becomes a key; for example, if A and B
                    // share "X" and C has "Y", the keys are A and C, and B is handled with A's
                    // group.
                    foreach (var item in NotRepeatedTradeInfos)
                    {
                        string DzmdNo = item.DlyBillNo;
                        if (tmpDzNos.Contains(DzmdNo))
                        {
                            continue;
                        }
                        tmpDzNos.Add(DzmdNo);
                        if (Owner.IsDlyBillNoUsed(selectedItems, DzmdNo))
                        {
                            msg = string.Format(GetResourceString(336052), DzmdNo);
                            waitWin.CloseWin();
                            MessageBoxHelper.ShowMessage(MainWindow.mainWin, msg, "消息");
                            return;
                        }
                        //每个订单对应一个登录信息
                        LoginInfo log = logs.FirstOrDefault(l => l.ShopId == item.DzmdDlyBillNoInfo.ShopId);
                        // Keyed by the TradeInfo object, paired with the login of the shop on its
                        // bill record.
                        DictShopAssociateTrade.Add(item, log);
                    }
                    //单号和物流有关联的信息
                    Dictionary<string, UserDlyFormsInfo> dictDzmdDlyLinkedInfo = new Dictionary<string, UserDlyFormsInfo>();
                    var dlyForms = ((UserDlyForms)userDlyFormsService).GetList();
                    // Where is evaluated lazily, so ContainsKey sees earlier additions. The first
                    // form with a given FormName wins, and Add never meets a duplicate key.
                    foreach (var item in dlyForms.Where(p => !dictDzmdDlyLinkedInfo.ContainsKey(p.FormName)))
                    {
                        dictDzmdDlyLinkedInfo.Add(item.FormName, item);
                    }
                    // One gateway instance serves every unbind call in the loop below.
                    BillNumbering.JdWaybillGateway req = new BillNumbering.JdWaybillGateway();

                    int successCount = 0;
                    string failedReason = string.Empty;
                    //每个账号推送的订单
                    foreach (var item in DictShopAssociateTrade)
                    {
                        string dzmdno = item.Key.DlyBillNo;
                        LoginInfo log = item.Value;
                        //订单类型对应的
                        List<TradeInfo> tmpTrades = NotRepeatedTradeInfos.Where(p => p.DlyBillNo == dzmdno).ToList();
                        UserDlyFormsInfo dlyForm;
                        // An unknown form name leaves dlyForm null and stops the remaining groups,
                        // while groups already handled keep their saved changes.
                        dictDzmdDlyLinkedInfo.TryGetValue(item.Key.DlyForm, out dlyForm);
                        if (dlyForm == null)
                        {
                            waitWin.CloseWin();
                            ShowMessageBox(string.Format(GetResourceString(268046), GetTradeNo(item.Key)), "消息");
                            return;
                        }
                        // Non-empty returned text is counted in successCount and the first such
                        // text is kept; empty text leads to the clearing branch.
                        string ReturnInfo = (string)UnbindWaybill(req, dzmdno, GetTradeNo(item.Key), GetDlyCorpCode(dlyForm), log);
                        if (DocumentFormatting.ValueFormatter.GetLength(ReturnInfo) > 0)
                        {
                            successCount += 1;
                            if (string.IsNullOrEmpty(failedReason))
                            {
                                failedReason = ReturnInfo;
                            }
                        }
                        else
                        {
                            foreach (var trade in tmpTrades)
                            {
                                // When LogOperation returns false, LogOperationType records the
                                // operation type on the trade instead.
                                if (!Zenmetra.ViewModels.ThreePlTradeViewModel.LogOperation(GetShopType(trade), App.Dashboard.MainWindowViewModel.GetShopIdent(trade), GetTradeNo(trade), OperateType.PlatformDistribution, OperateStatus.Faile))
                                {
                                    Zenmetra.ViewModels.ThreePlTradeViewModel.LogOperationType(trade, OperateType.PlatformDistribution);
                                }
                                // The number is cleared and the smart flag reset before
                                // UpdateTrade saves the trade; MatchLongKey then gets a message
                                // naming the removed number.
                                trade.DlyBillNo = string.Empty;
                                SetIsSmart(trade, false);
                                UpdateTrade(tradeService, trade);
                                Zenmetra.ViewModels.ThreePlTradeViewModel.MatchLongKey(GetTradeId(trade), string.Format(GetResourceString(336104), dzmdno));
                            }
                            // The shared bill record is deleted only when its id is positive.
                            if (Zenmetra.ViewModels.ThreePlTradeViewModel.GetBillInfoId(tmpTrades[0].DzmdDlyBillNoInfo) > 0)
                            {
                                Zenmetra.ViewModels.ThreePlTradeViewModel.DeleteBillNo(dzmdDlyBillNoService, Zenmetra.ViewModels.ThreePlTradeViewModel.GetBillInfoId(tmpTrades[0].DzmdDlyBillNoInfo));
                            }
                        }
                    }
                    waitWin.CloseWin();
                    // Example: with three groups and successCount 1, the counts read 1 pulled, 2
                    // not pulled, 3 in total.
                    msg = string.Format("拉取了{0}张订单，{1}张订单未拉取，共需拉取{2}张订单.", successCount, DictShopAssociateTrade.Count - successCount, DictShopAssociateTrade.Count);
                    if (successCount > 0)
                    {
                        // The longer text, which adds a possible-cause note, replaces the plain
                        // summary whenever successCount is above zero.
                        msg = string.Format("拉取了{0}张订单，{1}张订单未拉取，共需拉取{2}张订单.原因可能是接口没有返回内容。", successCount, DictShopAssociateTrade.Count - successCount, DictShopAssociateTrade.Count, failedReason);
                    }
                    MessageBoxHelper.ShowMessage(MainWindow.mainWin, msg, "消息");
                }
                catch (Exception ex)
                {
                    // Any exception closes the window, writes a debug log and shows the error
                    // text; groups processed before the throw keep their changes.
                    waitWin.CloseWin();
                    LogDebug(logger, "万宏拉单抛出异常", ex);
                    MessageBoxHelper.ShowMessage(MainWindow.mainWin, "万宏拉单抛出异常" + GetErrorMessage(ex), "消息");
                }
            }

            /// <summary>
            /// Returns the localized string for a numeric id through
            /// Resources2.ResourceLookup.GetString2; every message above uses it except the literal
            /// texts.
            /// </summary>
            internal static string GetResourceString(int id)
            {
                return Resources2.ResourceLookup.GetString2(id);
            }
        }
    }
}
