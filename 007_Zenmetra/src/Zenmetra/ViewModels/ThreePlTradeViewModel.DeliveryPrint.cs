/*
 * Prints delivery waybills for the trades checked in the logistics list. DeliveryPrinter makes
 * sure the selected shop is logged in, collects the checked rows and asks whether to use Cainiao
 * e-waybills. PrintGroupedTrades then groups the trades by delivery template and settles trades
 * whose template is missing or empty. When a Cainiao template is involved, it checks the sender's
 * branch address and quantity and opens the modal print dialog. That dialog calls
 * UpdateShipStatusByOrderNo back for each printed trade, and the callback records the print,
 * updates status, seller flag and remark, then saves the trade and writes its trace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Xpf.Bars;
using Zenmetra.Models;
using Zenmetra.Views;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Top.Api.Response;
using TradeInfo = Zenmetra.Models.TradeInfo;
using System.Windows;
using System.Windows.Controls;
using BackgroundTasks;
using Dialogs;
using LoginSupport;
using PrintTools;
using SecretRetrieval;
using ShopManagement;
using CainiaoWaybillApi;
using ConfigAccess;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 物流发货列表ViewModel
    /// </summary>
    public partial class ThreePlTradeViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Entry point for printing the checked trades; every exception is caught at the end and
        /// shown in a confirm dialog rather than propagated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DeliveryPrinter()
        {
            try
            {
                LoginInfo user = (LoginInfo)GetSelectedShop(ShopsBinding);
                // An offline shop gets one TaoBao login attempt; a failed login ends the method
                // silently, with no message.
                if (!IsLoginOnline(user))
                {
                    string outMsg;
                    if (!Services.TBShopReptile.LoginTaoBao(ref user, out outMsg, "0"))
                    {
                        return;
                    }
                    // As below, the login must return this same shop's identity, else nothing
                    // is printed.
                    if (!TextEquals(GetShopIdent(user), outMsg))
                    {
                        return;
                    }
                }

                // The checked rows are copied into a new list, so the later regrouping and edits
                // never touch the collection the grid returned.
                var trades = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>(false));
                if (trades == null || trades.Count <= 0)
                {
                    MessageBox.Show("请选择一条记录!", "提示", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // -1 means the user cancelled; 1 selects Cainiao e-waybills, and any other value
                // prints without them.
                var printChoice = PrintCheckHelper.ConfirmPrintNumbers(trades);
                if (printChoice == -1)
                {
                    return;
                }
                var isCainiao = printChoice == 1;/*使用菜鸟电子面单*/

                PrintGroupedTrades(trades, user, isCainiao);
            }
            catch (Exception e)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetExceptionMessage(e), GetResourceString(164244));
            }
        }

        /// <summary>
        /// Groups trades by template name, resolves missing and empty templates, validates the
        /// groups and, for Cainiao templates, checks branch addresses before opening the print
        /// dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PrintGroupedTrades(List<TradeInfo> trades, LoginInfo user, bool isCainiao)
        {
            var tradeGroupByDelyForm = PrintCheckHelper.GroupTradesByForm(trades);
            if (tradeGroupByDelyForm.Count > 0)
            {
                foreach (var group in tradeGroupByDelyForm)
                {
                    if (group.Key != "空模板")
                    {
                        // A template file that can't be found makes the method clear the group's
                        // display text and start again from scratch on the same trades. The
                        // recursion only ends once ClearDisplayText changes how GroupTradesByForm
                        // groups those trades.
                        if (TemplatePrinting.PrintTemplateHelper.FindTemplateFile(group.Key) == null)
                        {
                            tradeGroupByDelyForm[group.Key].ForEach(ClearDisplayText);
                            PrintGroupedTrades(trades, user, isCainiao);
                            return;
                        }
                    }
                }

                List<TradeInfo> noSelDlyList = null;
                // Only stored forms passing IsStatusOne can supply user parameters; a group whose
                // template is not among them makes the lookups below throw KeyNotFoundException,
                // which the catch further down logs.
                var sellerFormList = userDlyFormsBll.GetListNoCache().Where(IsStatusOne).ToList();
                if (tradeGroupByDelyForm.ContainsKey("空模板"))
                {
                    noSelDlyList = tradeGroupByDelyForm["空模板"];
                    // The dialog is given the total trade count and how many of those trades have
                    // no template.
                    var selDly = new SelDly(trades.Count, noSelDlyList.Count, 0 );
                    var selDlg = selDly.ShowDialog();
                    // ShowDialog returns a nullable bool, and both null and false count as a
                    // cancel that ends printing.
                    if (selDlg != null && selDlg.Value)
                    {
                        if (selDly.ViewModel.SelectedTemplateFile == null)
                        {
                            MessageBoxHelper.ShowMessage("请选择一个需要使用的快递面单！", "温馨提示!", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        var fileName = selDly.ViewModel.SelectedTemplateFile.Name;
                        foreach (var trade in tradeGroupByDelyForm["空模板"])
                        {
                            trade.DlyForm = fileName;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // The empty-template key is dropped so that every key left can be looked up in
                // userDlyForms.
                tradeGroupByDelyForm.Remove("空模板");


                // The finally block also runs on the returns inside this try, but not on the
                // earlier returns above it.
                try
                {
                    if (tradeGroupByDelyForm != null && tradeGroupByDelyForm.Count > 0)
                    {
                        if (!PrintCheckHelper.ValidateTradeGroups(0, tradeGroupByDelyForm))
                        {
                            return;
                        }

                        #region 面单用户自定义参数

                        var userDlyForms = new Dictionary<string, UserDlyFormsInfo>();
                        // Where is evaluated lazily against the dictionary as it fills, so for
                        // duplicate form names the first row wins and later ones are skipped.
                        foreach (var row in sellerFormList.Where(p => !userDlyForms.ContainsKey(p.FormName)))
                        {
                            userDlyForms.Add(row.FormName, row);
                        }

                        #endregion

                        /*判断是否有菜鸟面单*/
                        var bhasCn1 = tradeGroupByDelyForm.Select(p => userDlyForms[p.Key]).Any(IsStatusOneAlternate);
                        // The login checks, branch check and print dialog below run only when at
                        // least one group's form passes IsStatusOneAlternate.
                        if (bhasCn1)
                        {
                            // No resolvable login means no Cainiao printing; the template manager
                            // window is opened so the user can set one.
                            LoginInfo user1 = ShopDialogHelper.ResolveLoginInfo();
                            if (user1 == null)
                            {
                                var loginMessage = "请设置淘宝登录信息";
                                MessageBoxHelper.ShowCaptionMessage(loginMessage, "提示!");
                                new TemplateManage().Show();
                                return;
                            }

                            // At most two passes: while the validator returns true the session key
                            // is emptied and IsOnline is read, and a second true result also logs
                            // an error with the shop identity.
                            for (var retry = 0; retry < 2; retry++)
                            {
                                if (!SessionSecretValidator.ValidateSessionKey(ShopLoader.GetLoginInfo()))
                                {
                                    break;
                                }
                                ShopLoader.GetLoginInfo().SessionKey = string.Empty;
                                var bol = ShopLoader.GetLoginInfo().IsOnline;
                                if (retry == 1)
                                {
                                    logger.ErrorFormat((string)GetResourceString(164436), ShopLoader.GetLoginInfo().ShopIdent);
                                }
                            }

                            // Only TaoBao shops (type "0") are logged in again here; an offline
                            // shop of any other type continues unchanged.
                            if (!user1.IsOnline)
                            {
                                if (user1.ShopType == "0")
                                {
                                    string outMsg;
                                    if (!Services.TBShopReptile.LoginTaoBao(ref user1, out outMsg, "0"))
                                    {
                                        return;
                                    }
                                    if (user1.ShopIdent != outMsg)
                                    {
                                        return;
                                    }
                                }
                            }

                            #region 菜鸟面单检测 发货地址是否有网点编码

                            var waybillPrinter = new WaybillPrinter();
                            foreach (var group in tradeGroupByDelyForm)
                            {
                                var form = userDlyForms[group.Key];
                                // The branch check applies only to forms with MdType 1 and only
                                // for TaoBao shops.
                                if (form != null && form.MdType == 1)
                                {
                                    /*淘宝店铺才会获取网点编码*/
                                    if (user1.ShopType == "0")
                                    {
                                        var mesg = "淘宝店铺";
                                        var branchAccounts = waybillPrinter.GetWaybillSubscriptions(form.DlyCorpTBCode);
                                        // A null or empty subscription list stops the whole print
                                        // after a warning pointing to template management.
                                        if (branchAccounts == null || branchAccounts.Count==0)
                                        {
                                            var message = string.Format(@"模板名称:[{0}],获取{1}网点编码失败，请刷新验证码后再重试获取,点击【发货信息】--【物流模板管理】,【获取网点编码】", group.Key, mesg);
                                            MessageBoxHelper.ShowMessage(message, "提示!", MessageBoxButton.OK, MessageBoxImage.Warning);
                                            return;
                                        }
                                        var spNetPoint = branchAccounts[0];
                                        // Only the first subscription is examined, and when its
                                        // CpType is 1 the group skips the address check entirely.
                                        if (spNetPoint.CpType==1)
                                        {
                                            continue;
                                        }
                                        var count = 0;
                                        // The sender address is built in the same "province, city,
                                        // district, detail" shape as the branch addresses, because
                                        // the match below is an exact string comparison.
                                        var sendAddr=
                                            $"{user1.ShopState}, {user1.ShopCity}, { user1.ShopDistrict}, {user1.ShopAddress}";
                                        if (spNetPoint.BranchAccountCols == null)
                                        {
                                            MessageBoxHelper.ShowMessage($"模板名称:[{form.FormName}],{mesg}没有发货网点，请去菜鸟平台设置网点位置。",
                                                "提示!", MessageBoxButton.OK, MessageBoxImage.Information);
                                            return;
                                        }
                                        // The search stops at the first branch account that has a
                                        // matching address, so count is that one account's
                                        // quantity, or 0 if none match.
                                        foreach (var netPoint in spNetPoint.BranchAccountCols)
                                        {
                                            if (netPoint.ShippAddressCols == null)
                                            {
                                                continue;
                                            }

                                            var ok = false;
                                            foreach (var netPointAddress in netPoint.ShippAddressCols)
                                            {
                                                var cnAddr =
                                                    $"{netPointAddress.Province}, {netPointAddress.City}, {netPointAddress.District}, {netPointAddress.Detail}";
                                                // Only leading and trailing spaces are ignored; any
                                                // other difference in spacing, punctuation or case
                                                // counts as a mismatch.
                                                if (sendAddr.Trim().Equals(cnAddr.Trim()))
                                                {
                                                    count = count + (int) netPoint.Quantity;
                                                    ok = true;
                                                    break;
                                                }
                                            }

                                            if (ok)
                                            {
                                                break;
                                            }
                                        }

                                        // The total of all trades, not just this group, is
                                        // compared. For example, 5 trades against a matching
                                        // quantity of 3 stop the print, and with no match (count
                                        // 0) any trade stops it. Both cases show the same message.
                                        var sum = trades.Count;
                                        if (sum > count)
                                        {
                                            var msg1 = "淘宝";
                                            var message = string.Format(@"模板名称:[{0}],{1}网点发货地址列表中没有该地址，请去菜鸟平台设置网点位置。", group.Key, msg1);
                                            MessageBoxHelper.ShowMessage(message, "提示!", MessageBoxButton.OK,
                                                MessageBoxImage.Warning);
                                            return;
                                        }
                                    }
                                }
                            }

                            #endregion

                            // The dialog receives the remaining groups and their form parameters,
                            // and ShowDialog below blocks until printing is closed.
                            var printDlyAndInvoice = new PrintDlyAndInvoiceV2(tradeGroupByDelyForm, userDlyForms,
                                true, false, isCainiao, false, true);
                            // The handler is attached before the dialog is shown so that every
                            // trade the dialog reports goes through UpdateShipStatusByOrderNo.
                            printDlyAndInvoice.ViewModel.hander += UpdateShipStatusByOrderNo;
                            printDlyAndInvoice.ShowDialog();
                        }

                        // For TaoBao shops, pending background tasks are run with the shop token
                        // after printing, even when no Cainiao print dialog was opened.
                        if (user.ShopType == "0")
                        {
                            BackgroundTaskRunner.RunPending(user.Token, GetResourceString(165126));
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("PrintShipInvoices,{0}", ex);
                }
                finally
                {
                    // The finished-print box is shown only when exactly one request is active, and
                    // the count is decremented only in that case.
                    if (ActiveRequestCount == 1)
                    {
                        var noSelect = new PrintedMessageBox();
                        noSelect.ShowDialog();
                        ActiveRequestCount--;
                    }
                }
            }
        }

        //关闭打印面单和发票回调函数
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateShipStatusByOrderNo(TradeInfo row, int type)
        {
            // Called by the print dialog for each trade. Type 0 sets only the seller flag, 1 only
            // the ship-bill status, and 2 sets both.
            var lists = AppSettingsService.GetModelList(null);
            var sellerFlag = 0;
            var remarkSetting = string.Empty;
            var remarkRegex = new Regex((string)GetResourceString(165252), RegexOptions.IgnoreCase);
            // 900 is the fallback when the shop has no flag setting, and it also serves as the
            // "leave the seller flag alone" value checked below.
            sellerFlag = ResolveShopValue(AppConfigHelper.GetConfigValueOrEmpty(lists, (string)GetResourceString(165274), GetTradeShopId(row)), 900);
            remarkSetting = AppConfigHelper.GetConfigValueOrEmpty(lists, (string)GetResourceString(165314), GetTradeShopId(row));

            // The print is written to the operation records only when no such record exists yet.
            if (!TryRecordOperation(GetTradeShopType(row), GetShopIdentifier(row), GetTradeNo(row), OperateType.Print, OperateStatus.Success))
            {
                ResetTradeState(row);
            }

            // Ship-bill status is set before the status text is built, so a type 1 or 2 callback
            // always includes its part of the text.
            if (type == 1 || type == 2)
            {
                TaobaoTradeSync.DeliveryFormFilter.SetShipBillStatus(row, 1);
            }

            if ((type == 0 || type == 2) && sellerFlag != 900)
            {
                SetSellerFlag(row, sellerFlag);
            }

            var statusText = "";
            // statusText collects one resource part per printed document type: the delivery bill
            // first, then the ship bill.
            if (GetDlyBillStatus(row) == 1)
            {
                statusText = (string)ConcatTwoParts(statusText, GetResourceString(165348));
            }
            if (GetShipBillStatus(row) == 1)
            {
                statusText = (string)ConcatTwoParts(statusText, GetResourceString(165354));
            }

            // The print mark is made of a prefix, the print number, the status text and a closing
            // part.
            var printMark = (string)ConcatFourParts(GetResourceString(165360), GetPrintNo(row), statusText, GetResourceString(19578));
            var remark = (string)(TaobaoTradeSync.DeliveryFormFilter.GetSellerRemark(row) ?? "");
            // Unless the remark setting equals the enabling value, every existing print mark is
            // stripped from the remark. Otherwise the mark is appended when none exists, or
            // replaces the existing one, so repeated prints never stack marks.
            if (!TextEquals(remarkSetting, GetResourceString(23066)))
            {
                remark = (string)global::StringOperations.TextHelpers.ReplaceByRegex(remarkRegex, remark, "");
            }
            else if (!StringOperations.TextHelpers.IsRegexMatch(remarkRegex, remark))
            {
                remark = (string)ConcatTwoParts(remark, printMark);
            }
            else
            {
                remark = (string)global::StringOperations.TextHelpers.ReplaceByRegex(remarkRegex, remark, printMark);
            }

            SearchTradeForTradeNoViewModel.SetSellerRemark(row, remark);
            // The trade is saved only after its remark, flag and status are set, and the trace is
            // written as WaitingDelivery for type 1 and YetPrintDelivery otherwise.
            TaobaoTradeSync.DeliveryFormFilter.UpdateTrade(bllTrade, row);
            DeliveryTBAdvanceViewModel.WriteTradeTrace(row, type == 1 ? EnumsHelper.TradeTraceStatus.WaitingDelivery : EnumsHelper.TradeTraceStatus.YetPrintDelivery);
        }
    }
}
