/*
 * Marks trades as printed after ship-bill printing and runs the ship-bill print flow from the
 * trade list. PrintShipBill takes either the focused row or the checked grid rows, confirms print
 * numbers and an optional review dialog, then PrintTradeGroups splits the trades by shop. Mixed
 * page sizes go to a dialog; otherwise each shop group is printed on the UI dispatcher.
 * UpdateTradesAfterPrint and ProcessSingleTrade apply the same per-trade changes to a list or to
 * one trade: a delivery log written once, bill status and seller flag set from the type, and a
 * print stamp kept in the seller remark, then a save and a queued trace status. The
 * printFocusedRowOnly field, which RunShipBillPrintFlow sets around PrintShipBill, decides which
 * trades are taken.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using static Zenmetra.ViewModels.EnumsHelper;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;

namespace TradeManagement
{
    /// <summary>
    /// 交易
    /// </summary>
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel,
        Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler,
        Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener,
        Zenmetra.ViewModels.NavigationEvents.INavigationListener,
        Zenmetra.ViewModels.TradeEditing.ITradeEditor,
        ReportExport.IReportExporter
    {
        #region 发货信息相关
        // Matches an earlier print stamp such as "-打单3次-…年…月…日…时…分", and the "已打印…-" stamp
        // written below. Shared by UpdateTradesAfterPrint and ProcessSingleTrade.
        private static readonly Regex printStampPattern = new Regex("-打单(\\d+)次-(\\d+)年(\\d+)月(\\d+)日(\\d+)时(\\d+)分|已打印[^-]*(-打印快递单)?(-打印发货单)?-", RegexOptions.IgnoreCase);

        /// <summary>
        /// type 1 marks the ship bill as printed, 0 applies the configured seller flag, and 2 does
        /// both; PrintTradeGroups passes 1 for trades coming back from the PrintRemaind dialog.
        /// </summary>
        public void UpdateTradesAfterPrint(List<TradeInfo> list, int type)
        {
            List<Zenmetra.Models.AppConfigInfo> expressSet = appConfigService.GetModelList(null);

            int _PrintType = 0;
            string _PrintContent = System.String.Empty;
            // A print stamp that matches is overwritten in place; without one the new text is appended.
            Regex reg = printStampPattern;
            foreach (Zenmetra.Models.TradeInfo ti in list)
            {
                // 900 is passed as the default; a result of 900 leaves SellerFlag unchanged below,
                // so a shop without a usable setting keeps its current flag.
                _PrintType = ObjectConversion.Conversions.ToInt32OrDefault(ConfigAccess.AppConfigHelper.GetConfigValueOrEmpty(expressSet, Resources2.ResourceLookup.GetString2(165274), ti.ShopId), 900);
                _PrintContent = ConfigAccess.AppConfigHelper.GetConfigValueOrEmpty(expressSet, "expressId", ti.ShopId);//根据物流配置ID锁定该物流信息
                // The delivery log is written only when no successful 发货 record exists for this
                // shop and trade number, so printing the same trade again adds no duplicate log.
                if (!DlyOperateRecordSync.DlyOperateRecordGateway.RecordExists(ti.ShopType, ti.ShopIdent, ti.TradeNo, OperateType.发货, OperateStatus.成功))
                {
                    DlyOperateRecordSync.DlyOperateRecordGateway.SaveTradeRecords(ti);//发货日志
                }

                if (type.Equals(1) || type.Equals(2))
                {
                    ti.ShipBillStatus = 1;
                }
                if (type.Equals(0) || type.Equals(2))
                {
                    // Only a configured value other than 900 overwrites SellerFlag.
                    if (_PrintType != 900)
                    {
                        ti.SellerFlag = _PrintType;
                    }
                }
                // The stamp reflects status after the lines above. For example, PrintNo 5 with
                // both bill statuses at 1 gives "已打印5-打印快递单-打印发货单-".
                string _PrintBill = "";
                if (ti.DlyBillStatus == 1) _PrintBill += "-打印快递单";
                if (ti.ShipBillStatus == 1) _PrintBill += "-打印发货单";
                string _PrintInfo = @"已打印" + ti.PrintNo + _PrintBill + "-";
                string _SellerMemo = ti.SellerRemark ?? "";
                // When the expressId setting equals this resource string, the stamp is kept
                // current; any other value, empty included, strips old stamps instead.
                if (_PrintContent.Equals(Resources2.ResourceLookup.GetString2(23066)))
                {
                    // Replace rewrites every match, so a remark holding "已打印4-打印发货单-" becomes
                    // "已打印5-打印快递单-打印发货单-" rather than gaining a second stamp.
                    if (reg.IsMatch(_SellerMemo))
                    {
                        _SellerMemo = reg.Replace(_SellerMemo, _PrintInfo);
                    }
                    else
                    {
                        _SellerMemo += _PrintInfo;
                    }
                }
                else
                {
                    // Removes both stamp styles, leaving the rest of the remark text untouched.
                    _SellerMemo = reg.Replace(_SellerMemo, "");
                }
                //发货单备注和打印次数加入
                ti.SellerRemark = _SellerMemo;//增加卖家备注，打印次数
            }
            // All trades are saved in one call after the loop, and only then are traces queued, so
            // the queued items carry the updated remark and status.
            tradeService.Update(list);//更新已打印信息
            TradeTraceStatus _traceStatus = TradeTraceStatus.生成发货单;
            // Type 1 queues the combined ship-bill-and-express-bill trace; types 0 and 2 queue the
            // ship-bill-only trace.
            if (type == 1)
            {
                _traceStatus = TradeTraceStatus.生成发货单和快递单;
            }
            foreach (TradeInfo item in list)
            {
                TradeTraceQueue.TradeSyncWorker.EnqueueTradeTrace(item, _traceStatus);
            }
        }
        #endregion

        /// <summary>
        /// value has the same meaning as type in UpdateTradesAfterPrint, and the steps are the
        /// same, but only one trade is saved and traced.
        /// </summary>
        public void ProcessSingleTrade(TradeInfo trade, int value)
        {
            List<AppConfigInfo> expressSet = appConfigService.GetModelList(null);

            int _PrintType = 0;
            string _PrintContent = string.Empty;
            Regex reg = printStampPattern;

            _PrintType = ObjectConversion.Conversions.ToInt32OrDefault(ConfigAccess.AppConfigHelper.GetConfigValueOrEmpty(expressSet, Resources2.ResourceLookup.GetString2(165274), trade.ShopId), 900);
            _PrintContent = ConfigAccess.AppConfigHelper.GetConfigValueOrEmpty(expressSet, "expressId", trade.ShopId);//根据物流配置ID锁定该物流信息
            if (!DlyOperateRecordSync.DlyOperateRecordGateway.RecordExists(trade.ShopType, trade.ShopIdent, trade.TradeNo, OperateType.发货, OperateStatus.成功))
            {
                DlyOperateRecordSync.DlyOperateRecordGateway.SaveTradeRecords(trade);//发货日志
            }

            if (value.Equals(1) || value.Equals(2))
            {
                trade.ShipBillStatus = 1;
            }
            if (value.Equals(0) || value.Equals(2))
            {
                if (_PrintType != 900)
                {
                    trade.SellerFlag = _PrintType;
                }
            }
            string _PrintBill = "";
            if (trade.DlyBillStatus == 1) _PrintBill += "-打印快递单";
            if (trade.ShipBillStatus == 1) _PrintBill += "-打印发货单";
            string _PrintInfo = @"已打印" + trade.PrintNo + _PrintBill + "-";
            string _SellerMemo = trade.SellerRemark ?? "";
            if (_PrintContent.Equals(Resources2.ResourceLookup.GetString2(23066)))
            {
                if (reg.IsMatch(_SellerMemo))
                {
                    _SellerMemo = reg.Replace(_SellerMemo, _PrintInfo);
                }
                else
                {
                    _SellerMemo += _PrintInfo;
                }
            }
            else
            {
                _SellerMemo = reg.Replace(_SellerMemo, "");
            }
            //发货单备注和打印次数加入
            trade.SellerRemark = _SellerMemo;//增加卖家备注，打印次数
            // Saves this single trade before its trace is queued.
            tradeService.Update(trade);//更新已打印信息
            TradeTraceStatus _traceStatus = TradeTraceStatus.生成发货单;
            if (value == 1)
            {
                _traceStatus = TradeTraceStatus.生成发货单和快递单;
            }
            TradeTraceQueue.TradeSyncWorker.EnqueueTradeTrace(trade, _traceStatus);
        }

        /// <summary>
        /// 打印发货单
        /// </summary>
        void HotPrintShipBill()
        {
            List<TradeInfo> tradeList;
            // Returns without building a list when the group check for mode 1 fails.
            bool old = PrintTools.PrintCheckHelper.ValidateTradeGroups(1, null);
            if (!old)
            {
                return;
            }
            tradeList = null;

            // The focused row alone is taken when printFocusedRowOnly is set; otherwise the
            // checked grid rows are taken.
            if (printFocusedRowOnly)
            {
                if (SelectedTrade == null)
                {
                    return;
                }
                tradeList = new List<TradeInfo>();
                tradeList.Add(SelectedTrade);
            }
            else
            {
                tradeList = new List<TradeInfo>(GridControlExtensions.Ext_GetSelectedChecked<TradeInfo>(GridTrade, false));
            }
        }

        /// <summary>
        /// 发货单打印
        /// </summary>
        void PrintShipBill()
        {
            List<TradeInfo> seltradeList;
            int iCount;
            // Stops the whole flow when the group check for mode 1 fails, before any trade is
            // read.
            bool key = PrintTools.PrintCheckHelper.ValidateTradeGroups(1, null);
            if (!key)
            {
                return;
            }
            seltradeList = null;
            if (printFocusedRowOnly)
            {
                //选中当前数据进行单个物流单打印
                if (SelectedTrade == null)
                {
                    return;
                }
                seltradeList = new List<TradeInfo>();
                seltradeList.Add(SelectedTrade);
            }
            else
            {
                seltradeList = new List<TradeInfo>(GridControlExtensions.Ext_GetSelectedChecked<TradeInfo>(GridTrade, false));
            }
            // An empty checked selection shows a message and stops here.
            if (seltradeList.Count <= 0)
            {
                ShowMessageWithButtons(Resources2.ResourceLookup.GetString2(164106), Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // -1 stops the flow; otherwise a result of exactly 1 sets isOk, which is passed on to
            // AssignGroupedPrintNos for every shop group.
            iCount = PrintTools.PrintCheckHelper.ConfirmPrintNumbers(seltradeList);
            if (iCount == -1)
            {
                return;
            }
            bool isOk = iCount == 1;

            ConfirmMessage newwin = new ConfirmMessage(seltradeList, TradeList, isOk, 1);
            // The review dialog appears only when IsConfirmShown allows it; closing it with any
            // result but true cancels printing.
            if (IsConfirmShown(newwin.ViewModel))
            {
                bool? keyval = newwin.ShowDialog();
                if (keyval != true)
                {
                    return;
                }
                // The dialog's list replaces the selection, so trades dropped in the dialog are
                // not printed.
                seltradeList = newwin.ViewModel.SeltradeList;
            }
            //继续打印发货单
            PrintTradeGroups(seltradeList, isOk);
            // The statistic is recorded once the grouped printing has returned.
            TrackStatistic(StatisticEnums.打印发货单);
        }

        /// <summary>
        /// 发货单
        /// </summary>
        /// <param name="seltradeList"></param>
        /// <param name="isOk"></param>
        void PrintTradeGroups(List<TradeInfo> seltradeList, bool isOk)
        {
            // Read once, before the loop; its ShopType decides whether pending background tasks
            // run after each shop group.
            LoginInfo me = MainWindow.GetViewModel().ShopsBinding.ShoplistSelectedItem;

            //拆分订单
            Dictionary<string, List<TradeInfo>> shoplist = DeliveryBills.DeliveryBillBuilder.GroupTradesByShop(seltradeList);

            // A null grouping stops printing with no trades updated.
            if (shoplist == null) return;
            // Refreshes the shared settings field, which the mixed-page-size dialog receives.
            m_SettingsSelected = appConfigService.GetModelList(null);
            List<Zenmetra.Models.DeliveryBillSettingInfo> _setlist = new Zenmetra.BLL.DeliveryBillSetting().GetList();
            // When the shop groups need different page sizes, the PrintRemaind dialog takes over
            // printing, and only the trades in its hasPrintList are marked as printed afterwards.
            if (DeliveryBills.DeliveryBillBuilder.HasMixedPageSizes(shoplist, _setlist))
            {
                PrintRemaind newwin = new PrintRemaind(shoplist, m_SettingsSelected, _setlist, false);
                newwin.ShowDialog();

                UpdateTradesAfterPrint(newwin.ViewModel.hasPrintList, 1);
            }
            else
            {
                // One state object is shared by every shop group's context, so values
                // PrintGroupBills stores in it carry over from one group to the next.
                PrintBatchState state = new PrintBatchState();
                state.key = string.Empty;
                state.tmp = null;
                state.shopInfo = null;
                if (shoplist.Count > 0)
                {
                    foreach (KeyValuePair<string, List<TradeInfo>> templist in shoplist)
                    {
                        BatchPrintContext context = new BatchPrintContext();
                        context.State = state;
                        context.ViewModel = this;
                        context.templist = templist;
                        // Print numbers are assigned to the group before it is printed.
                        Filtering.TradeMerger.AssignGroupedPrintNos(templist.Value, isOk);

                        System.Threading.ThreadStart BindingInvoker = new System.Threading.ThreadStart(context.PrintGroupBills);

                        // Dispatcher.Invoke runs PrintGroupBills synchronously on the UI thread,
                        // so each group finishes before the next group starts.
                        MainWindow.GetInstance().Dispatcher.Invoke(BindingInvoker);

                        // For the logged-in shop's type matching this resource string, pending
                        // background tasks run with that shop's token after each group.
                        bool me_shop = me.ShopType == Resources2.ResourceLookup.GetString2(92730);
                        if (me_shop)
                        {
                            BackgroundTasks.BackgroundTaskRunner.RunPending(me.Token, Resources2.ResourceLookup.GetString2(266862));
                        }
                    }
                }
            }
        }

        //手动打印发货单按钮事件
        void RunShipBillPrintFlow()
        {
            // The flag makes PrintShipBill take only SelectedTrade, and resetting it afterwards
            // restores checked-row printing for other callers.
            printFocusedRowOnly = true;
            PrintShipBill();
            printFocusedRowOnly = false;
        }
    }
}
