/*
 * Lets the user pick a text file of trade numbers or type a buyer nickname, then collects full
 * trade details for them and processes them on a background worker. OpenFile reads, filters and
 * comma-joins file lines into TextInfo. RunTradeSearch checks input, resets the paging fields and
 * fills _tradeFullinfoGetResponses, either from TextInfo directly or page by page through SoldGet,
 * and only then starts BackgroundWorker1. DoWorkLoadOrders copies shop settings and blocks on a
 * task running BatchWorkState.ProcessTradeNos. Status reaches the user through Text and MsgBrush.
 */
using Gateway;
using Microsoft.Win32;
using PddServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

namespace Zenmetra.ViewModels
{
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {
        #region 方法

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string OpenFile()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "文本文件(*.txt)|*.txt";
            fileDialog.FilterIndex = 2;
            fileDialog.RestoreDirectory = true;
            List<string> no = new List<string>();
            // On cancel nothing is read and the method returns an empty string.
            if (fileDialog.ShowDialog() == true)
            {
                try
                {
                    string[] oldFiles = File.ReadAllLines(fileDialog.FileName, Encoding.UTF8);
                    for (int i = 0; i < oldFiles.Length; i++)
                    {
                        OrderNoFilter no2 = new OrderNoFilter();
                        no2.TradeNo = oldFiles[i];
                        // A line matching the pattern from resource 157000 shows a message and
                        // stops reading, but numbers gathered from earlier lines are still
                        // returned.
                        if (Regex.IsMatch(no2.TradeNo.Trim(), GetResourceString(157000)))
                        {
                            MessageBox.Show(GetResourceString(157036));
                            break;
                        }
                        // Blank or whitespace-only lines are skipped rather than rejected.
                        if (string.IsNullOrEmpty(no2.TradeNo.Trim())) continue;
                        // A number that MatchesTradeNo reports as already present is not added
                        // again.
                        if (no.Any(no2.MatchesTradeNo)) continue;
                        no.Add(no2.TradeNo);
                    }
                }
                catch (Exception ex)
                {
                    // A read failure leaves whatever was collected so far, which is still joined
                    // and returned below.
                    Text = " 无法打开文件";
                    MsgBrush = "Red";
                    logger.Error("打开文本文件报错：", ex);
                }
            }
            // Example: lines "A", "", "B" give "A,B", the format RunTradeSearch splits on commas.
            return string.Join(",", no);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PickFileIntoTextInfo()
        {
            TextInfo = OpenFile();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RaiseCompletedEvent(object obj, EventArgs args)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke. The incoming sender and args are ignored.
            var handler = Complate;
            if (handler != null)
                handler(this, new HandledEventArgs());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshTradeTypeState()
        {
            // Index 0 means the input is Taobao order numbers; any other index means offline order
            // numbers.
            TypeText = DownLoadTradeTypeIndex == 0 ? "选中此项后文件内容请输入淘系订单号" : "选中此项后文件内容请输入线下订单号";
            IsEnabled = DownLoadTradeTypeIndex == 0;
            // Clearing the input stops numbers of one kind from being searched under the other
            // mode.
            TextInfo = string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TradesSoldGetResponse SoldGet()
        {
            try
            {
                TradesSoldGetRequest request = new TradesSoldGetRequest();
                request.Fields = "buyer_nick,buyer_area,received_payment,buyer_alipay_no,trade_from,tid,status,created,payment,invoice_name,type,num_iid,title,num,seller_nick,seller_email,price,seller_flag,is_lgtype, is_daixiao, lg_aging_type";
                // In the non-zero mode TextInfo holds a buyer nickname, not trade numbers.
                request.BuyerNick = TextInfo.Trim();
                // UseHasNext makes the response report HasNext, which drives the paging loop in
                // RunTradeSearch; pageNo is the shared field that loop advances.
                request.UseHasNext = true;
                request.PageSize = 50;
                request.PageNo = pageNo;
                // The log parameters carry the shop's sub-account nick, a default IP and a shared
                // instance alongside the request.
                var param = new TopUseLogParams();
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserId(param, TaobaoTradeSync.DeliveryFormFilter.GetSubTaobaoUserNick(SelectShopItem));
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserIp(param, TaobaoTradeSync.DeliveryFormFilter.ResolveDefaultValue());
                TaobaoTradeSync.DeliveryFormFilter.SetLogAti(param, TaobaoTradeSync.DeliveryFormFilter.GetSharedInstance());
                return ((TopGatewayClient)TaobaoTradeSync.DeliveryFormFilter.GetDefaultProvider()).ExecuteWithSession<TradesSoldGetResponse>(request, (string)AppState.ShopSyncService.GetSessionKey(SelectShopItem), param);
            }
            catch (Exception)
            {
                // Any failure yields null; RunTradeSearch then throws on reading Trades, and its
                // outer catch reports the exception message.
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunTradeSearch()
        {
            // Both an input and a selected shop are required before any remote call.
            if (string.IsNullOrEmpty(TextInfo))
            {
                MessageBox.Show(GetResourceString(157318));
                return;
            }
            if (SelectShopItem == null)
            {
                MessageBox.Show(GetResourceString(157348));
                return;
            }
            // Per-search state is reset here; pageNo starts at 1 because SoldGet reads it for the
            // first page.
            _tradeFullinfoGetResponses = new List<TradeFullinfoGetResponse>();
            currentPage = 0;
            pageOffset = 0;
            pageNo = 1;
            message.Text = "";
            MsgBrush = GetResourceString(114832);
            try
            {
                string ids = "";
                if (DownLoadTradeTypeIndex == 0)
                {
                    try
                    {
                        string[] tradeNos = TextInfo.Split(new char[] { ',' });
                        if (tradeNos == null || tradeNos.Length == 0)
                        {
                            throw new Exception(GetResourceString(157372));
                        }
                        // More than 100 comma-separated numbers are refused; for example, 101
                        // numbers show message 156358 and nothing is fetched.
                        if (tradeNos.Length > 100)
                        {
                            Text = GetResourceString(156358);
                            MsgBrush = "Red";
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        Text = GetResourceString(157392);
                        MsgBrush = "Red";
                        return;
                    }
                    // The comma list is passed unchanged as the ids for one batch request.
                    ids = TextInfo;
                    var response = ZenmetraApiService.GetBatchFullInfo(Clock.SyncSession.Token, SelectShopItem.Token, ids, DateTime.Now.ToString(), SelectShopItem.SubTaobaoUserNick);
                    if (!response.result || response.data == null)
                    {
                        // Which failure text is shown depends on whether response.msg contains the
                        // text of resource 157414 after its first character.
                        if (response.msg.IndexOf(GetResourceString(157414)) > 0)
                        {
                            Text = " 获取订单失败.异常原因";
                            MsgBrush = "Red";
                        }
                        else
                        {
                            Text = " 获取订单失败.";
                            MsgBrush = "Red";
                        }
                        return;
                    }
                    _tradeFullinfoGetResponses.AddRange(response.data.TradeFullinfoGetResponses);

                }
                else
                {
                    // First page of the buyer's sold trades; later pages are fetched in the loop
                    // below.
                    var response = SoldGet();
                    if (response.Trades == null || response.Trades.Count() == 0)
                    {
                        Text = " 获取订单失败.";
                        MsgBrush = "Red";
                        return;
                    }
                    // Tids from this page are comma-joined so one batch call returns full details
                    // for the whole page.
                    ids = string.Join(",", response.Trades.Select(GetTradeTid));
                    var responseResult = ZenmetraApiService.GetBatchFullInfo(Clock.SyncSession.Token, SelectShopItem.Token, ids, DateTime.Now.ToString(), SelectShopItem.SubTaobaoUserNick);
                    if (!responseResult.result || responseResult.data == null)
                    {
                        if (responseResult.msg.IndexOf(GetResourceString(157414)) > 0)
                        {
                            Text = " 获取订单失败.异常原因";
                            MsgBrush = "Red";
                        }
                        else
                        {
                            Text = " 获取订单失败.";
                            MsgBrush = "Red";
                        }
                        return;
                    }
                    _tradeFullinfoGetResponses.AddRange(responseResult.data.TradeFullinfoGetResponses);
                    // Each extra page first increments pageNo, then fetches and converts it; any
                    // failure returns before the worker starts, so partial results gathered here
                    // are not processed.
                    while (response.HasNext == true)
                    {
                        pageNo++;
                        response = SoldGet();
                        if (response.IsError)
                        {
                            Text = response.ErrMsg;
                            MsgBrush = "Red";
                            return;
                        }
                        if (response.Trades == null || response.Trades.Count() == 0)
                        {
                            Text = "获取该用户" + TextInfo + "名称的订单信息为空";
                            MsgBrush = "Red";
                            return;
                        }
                        ids = string.Join(",", response.Trades.Select(GetTradeTid));
                        responseResult = ZenmetraApiService.GetBatchFullInfo(Clock.SyncSession.Token, SelectShopItem.Token, ids, DateTime.Now.ToString(), SelectShopItem.SubTaobaoUserNick);
                        if (!responseResult.result || responseResult.data == null)
                        {
                            Text = responseResult.msg;
                            MsgBrush = "Red";
                            return;
                        }
                        _tradeFullinfoGetResponses.AddRange(responseResult.data.TradeFullinfoGetResponses);
                    }

                }
                // Reached only when every request succeeded; RunWorkerAsync throws if the worker
                // is still busy, and that lands in the catch below.
                BackgroundWorker1.RunWorkerAsync();
            }
            catch (Exception e)
            {
                Text = " 获取订单失败.原因:" + e.Message;
                MsgBrush = "Red";
            }
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetTextOnUi(string c)
        {
            TradeNoMessageUpdater updater = new TradeNoMessageUpdater();
            updater.text = c;
            updater.Owner = this;
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so this call
            // blocks until the message is applied.
            searchTradeNoQuery.Dispatcher.Invoke(new Action(updater.ApplyMessageText), new object[0]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DoWorkLoadOrders(object sender, DoWorkEventArgs e)
        {
            // The state object gives the task a link back to this view model and an empty error
            // list.
            BatchWorkState state = new BatchWorkState();
            state.Owner = this;
            state.tradeErrNo = "";
            try
            {
                // With nothing collected the worker just reports completion ("完成").
                if (_tradeFullinfoGetResponses == null || _tradeFullinfoGetResponses.Count() == 0)
                {
                    Text = "完成";
                    return;
                }
                // Maximum is set to the number of collected responses.
                Maximum = _tradeFullinfoGetResponses.Count();


                // The shop's order-taker prefix, filter and suffix are copied into fields before
                // the task starts.
                order_taker_prefix = SelectShopItem.OrderTakerPrefix;

                filter_order_taker = SelectShopItem.FilterOrderTaker;

                order_taker_suffix = SelectShopItem.OrderTakerSuffix;

                Task task = Task.Factory.StartNew(new Action(state.ProcessTradeNos));
                Task[] taskList = new Task[1];
                taskList[0] = task;
                // WaitAll keeps the worker thread busy until processing ends; an exception in the
                // task comes back here wrapped in an AggregateException.
                Task.WaitAll(taskList);
            }
            catch (Exception ex)
            {
                logger.Error("SearchTradeForTradeNo ThreadProc", ex);
                Text = " 获取订单失败.原因:" + ex.Message;
                MsgBrush = "Red";
                // Progress 0 with the state "msgDictionary" is reported to the ProgressChanged
                // handler after the error fields are set.
                BackgroundWorker1.ReportProgress(0, "msgDictionary");
            }
        }

        /// <summary>
        /// Returns the resource string for a numeric id; messages and the regex pattern used above
        /// come from here.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
