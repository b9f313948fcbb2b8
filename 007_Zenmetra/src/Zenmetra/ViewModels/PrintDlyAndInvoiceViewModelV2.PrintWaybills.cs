/*
 * Prints waybills for each group of orders held by the view model, one delivery company at a time.
 * The loop resumes from ViewModel.pendingCount, so an early return leaves the counter on the entry
 * that stopped. For each group it queues that group's trades, finds a print template, and reads
 * the available waybill quantity from the subscription branch whose shipping address matches the
 * shop address. It then builds print messages for each queued trade on the owner window's
 * dispatcher and hands the user form to ViewModel.Run. Any exception is logged and marks the run
 * as failed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印物流订单和发票V2
    /// </summary>
    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        private sealed partial class PrintContext
        {
            public PrintDlyAndInvoiceViewModelV2 ViewModel;
            public Window window;

            public void PrintAllWaybills()
            {
                try
                {
                    ViewModel.StatusMsg = "开始通过预约单获取订单信息，准备创建模板数据";
                    // Blocks the calling thread for 300 ms after posting the status text.
                    Thread.Sleep(300);
                    // FileName is read by position and fOrders by the key found there, so FileName
                    // needs at least fOrders.Count entries.
                    while (ViewModel.pendingCount < ViewModel.fOrders.Count)
                    {
                        // Cancellation is checked only between groups, so the group in progress
                        // always finishes.
                        if (ViewModel.isCancelled)
                            break;

                        ViewModel.selectedTrades = ViewModel.fOrders[ViewModel.FileName[ViewModel.pendingCount]];

                        var fileName = ViewModel.FileName[ViewModel.pendingCount];

                        // includeDetails picks the unfiltered queue instead of the filtered one;
                        // both get generatePrintNo and 0.
                        ViewModel.pendingTrades = ViewModel.includeDetails ? ViewModel.QueueUnfilteredTrades(ViewModel.selectedTrades, ViewModel.generatePrintNo, 0) : ViewModel.QueueFilteredTrades(ViewModel.selectedTrades, ViewModel.generatePrintNo, 0);

                        ViewModel.printTemplateFile =
                            
                                TemplatePrinting.PrintTemplateHelper.FindTemplateFile(fileName);

                        // A missing template ends the whole run, not just this group, and
                        // pendingCount is not advanced.
                        if (ViewModel.printTemplateFile == null)
                        {
                            Dialogs.MessageBoxHelper.ShowMessage(window, string.Format("({0})该物流公司没有配套的物流模板,请重新选择物流公司！", ViewModel.FileName[ViewModel.pendingCount]), "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                            ViewModel.SetSendKDText("重新选择物流公司");
                            ViewModel.hasError = true;
                            ViewModel.completionSignal.Reset();
                            return;
                        }

                        // Stays 0 when the subscription has CpType 1 or no branch address matches.
                        int WayBillQuantity = 0;

                        // The form is looked up by the same file-name key as the orders; a failing
                        // lookup lands in the catch below.
                        ViewModel.currentUserForm = ViewModel.userFormsByBillNo[fileName];

                        ViewModel.StatusMsg = "开始向菜鸟平台获取物流子订单处理";

                        // When the flag is false the CainiaoWaybillApi printer is queried; when
                        // true the WaybillPrinting printer is used. Both branches apply the same
                        // address-matching rule.
                        ViewModel.isGarrorenOrder = LoginSupport.ShopLoader.GetLoginInfo().IsCaiNiao;
                        if (!ViewModel.isGarrorenOrder)
                        {
                            var waybillPrinter = new CainiaoWaybillApi.WaybillPrinter();
                            var waybillApplySubscriptionCols = waybillPrinter.GetWaybillSubscriptions(ViewModel.currentUserForm.DlyCorpTBCode);

                            if (!waybillApplySubscriptionCols.Any())
                            {
                                ViewModel.StatusMsg = "无可用网点账号";
                                ViewModel.hasError = true;
                                ViewModel.completionSignal.Reset();
                                return;
                            }
                            // Only the first subscription is examined in both branches.
                            if (waybillApplySubscriptionCols[0].CpType == 1)
                            {
                                ViewModel.DzmdMsg = "该方式为CP提供电子面单";
                            }
                            else
                            {
                                var provinceFilter = new ProvinceFilter();
                                provinceFilter.Owner = this;
                                provinceFilter.Province = string.Format("{0}{1}{2}{3}",
                                    LoginSupport.ShopLoader.GetLoginInfo().ShopState,
                                    LoginSupport.ShopLoader.GetLoginInfo().ShopCity,
                                    LoginSupport.ShopLoader.GetLoginInfo().ShopDistrict,
                                    LoginSupport.ShopLoader.GetLoginInfo().ShopAddress);
                                if (waybillApplySubscriptionCols[0].BranchAccountCols == null)
                                {
                                    ViewModel.StatusMsg = "无可用网点账号";
                                    return;
                                }
                                // Only the first branch whose address matches counts. With
                                // branches [no match, 50 matching, 30 matching], the total is 50.
                                foreach (var w in waybillApplySubscriptionCols[0].BranchAccountCols)
                                {
                                    if (w.ShippAddressCols == null)
                                        continue;
                                    if (!w.ShippAddressCols.Select(x => string.Format("{0}{1}{2}{3}", x.Province, x.City, x.District, x.Detail)).Any(provinceFilter.MatchesProvince))
                                        continue;
                                    WayBillQuantity += (int)w.Quantity;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            var addressFilter = new AddressFilter();
                            addressFilter.ContextObject = this;
                            var waybillPrinter = new WaybillPrinting.WaybillPrinter();
                            var waybillApplySubscriptionCols = waybillPrinter.QuerySubscriptions(ViewModel.currentUserForm.DlyCorpTBCode);
                            // This return sets neither hasError nor completionSignal.
                            if (!waybillApplySubscriptionCols.Any() || waybillApplySubscriptionCols[0].branchAccountCols == null)
                            {
                                ViewModel.StatusMsg = "无可用网点账号";
                                return;
                            }
                            addressFilter.TradeNoValue = string.Format("{0}{1}{2}{3}",
                                LoginSupport.ShopLoader.GetLoginInfo().ShopState,
                                LoginSupport.ShopLoader.GetLoginInfo().ShopCity,
                                LoginSupport.ShopLoader.GetLoginInfo().ShopDistrict,
                                LoginSupport.ShopLoader.GetLoginInfo().ShopAddress);
                            foreach (var w in waybillApplySubscriptionCols[0].branchAccountCols)
                            {
                                if (w.shippAddressCols == null)
                                    continue;
                                if (!w.shippAddressCols.Select(x => string.Format("{0}{1}{2}{3}", x.province, x.city, x.district, x.detail)).Any(addressFilter.MatchesTradeNo))
                                    continue;
                                // A matching branch with a null quantity adds nothing but still
                                // ends the search.
                                if (w.quantity != null)
                                    WayBillQuantity += (int)w.quantity.Value;
                                break;
                            }
                        }
                        ViewModel.StatusMsg = "获取物流电子面单领取数量成功";
                        var dlyCorpInfo = dlyCorp.GetByTBCode(ViewModel.currentUserForm.DlyCorpTBCode);
                        // Reports the quantity found above together with the delivery company's
                        // name, looked up by its TB code.
                        ViewModel.DzmdMsg = string.Format("{0}可领取数量{1}个", dlyCorpInfo.Name, WayBillQuantity);
                        ViewModel.StatusMsg = "开始逐个执行打印任务";
                        foreach (var trade in ViewModel.pendingTrades)
                        {
                            var messageBuilder = new PrintMessageBuilder();
                            messageBuilder.ParentFactory = this;
                            messageBuilder.TradeInfo = trade;
                            // Dispatcher.Invoke runs each builder on the owner window's UI thread
                            // and waits, so messages are built one trade at a time in queue order.
                            ViewModel.ownerWindow.Dispatcher.Invoke(new Action(messageBuilder.BuildMessages), new object[0]);
                        }
                        // Runs only after every message for the group is built. The counter is
                        // advanced afterwards, so the next pass moves to the next file name.
                        ViewModel.Run(window, ViewModel.currentUserForm);
                        ViewModel.pendingCount++;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged here and not rethrown; the run is marked as failed.
                    Log.Error("打印物流订单和发票失败", ex);
                    // hasError and completionSignal are set together here, as on the template and
                    // empty-subscription returns.
                    ViewModel.hasError = true;
                    ViewModel.completionSignal.Reset();
                }
            }

            private sealed partial class ProvinceFilter
            {
                public PrintContext Owner;
                public string Province;

                /// <summary>
                /// Both sides are trimmed before AreTextsEqual compares them. The shop address is
                /// the stored Province value, and the branch address is the argument.
                /// </summary>
                public bool MatchesProvince(string address)
                {
                    return DeliveryTBAdvanceViewModel.AreTextsEqual(StringOperations.TextHelpers.TrimString(Province), StringOperations.TextHelpers.TrimString(address));
                }
            }
        }
    }
}
