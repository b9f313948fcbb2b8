/*
 * Refreshes the goods short-name data for the shop selected in the shop list, and logs that shop
 * in before its platform sync starts. LoadShopInBackground and Initialize both resolve the
 * selected LoginInfo into CurrentLoginInfo, which RefreshGoodsList and SaveGoodsInfos then read
 * for the shop id and ident. Login and refresh work is handed to helper objects that carry a
 * progress window and this view model, and runs on separate tasks. SaveGoodsInfos writes
 * PendingGoods in transactions of up to 300 rows, and ApplyCheckState copies a check box state
 * onto every listed goods item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MySql.Data.MySqlClient;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.DAL;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void LoadShopInBackground(Views.ProgressWindow win)
        {
            // Runs in two modes: called without a window it shows one and hands the work to
            // helpers.RunShortNameUpdate on a new task; called with a window it does the refresh
            // itself on the calling thread.
            var helpers = new GoodsHelpers();
            helpers.waitWin = win;
            helpers.ViewModel = this;
            SetCurrentLoginInfo((LoginInfo)global::App.Dashboard.MainWindowViewModel.GetSelectedShoplistItem(ShoplistBinding));
            // With no shop selected, no window is shown and nothing is refreshed.
            if (CurrentLoginInfo == null)
            {
                return;
            }
            if (helpers.waitWin == null)
            {
                //弹出等待窗口后在后台执行刷新
                helpers.waitWin = new Views.ProgressWindow("正在刷新数据，请稍后...");
                global::App.Trading.TradeGridViewModel.ShowWindow(helpers.waitWin);
                // The task is started and this method returns at once, before the refresh work
                // finishes.
                Task task = new Task(helpers.RunShortNameUpdate);
                task.Start();
                return;
            }
            SetProgressMessage(GetProgressViewModel(helpers.waitWin), "正在刷新数据，请稍后...");
            try
            {
                // Pauses the current thread for two seconds before any data is read.
                System.Threading.Thread.Sleep(2000);
                MenoFiltertext = GetShopFilterWords(CurrentLoginInfo).ToString();
                UpdateTimeText = "更新时间：" + GetLastDownloadTime(CurrentLoginInfo).ToString();
                RefreshGoodsList();
            }
            catch (Exception ex)
            {
                // Any failure in these loads is logged and swallowed, so callers see no exception
                // and GcFilterList keeps its previous contents.
                LogError(logger, "自动更新数据错误，" + ex);
            }
        }

        /// <summary>
        /// 登录当前选中的店铺
        /// </summary>
        private void Initialize()
        {
            try
            {
                // busyFlag is set and the transfer buttons stay disabled while the login runs, and
                // the finally block restores both even if login throws. The platform sync is
                // started with Task.Factory.StartNew, so they are restored once the task starts,
                // not when it ends.
                SetTransferButtons(false);
                busyFlag = true;
                SetCurrentLoginInfo((LoginInfo)global::App.Dashboard.MainWindowViewModel.GetSelectedShoplistItem(ShoplistBinding));
                if (CurrentLoginInfo != null)
                {
                    MenoFiltertext = (string)GetShopFilterWords(CurrentLoginInfo);
                    LoginToTaobao(CurrentLoginInfo);
                }
                // The label is hidden whether or not a shop was selected.
                LabinforIsVisible = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LogError(logger, "登录错误：" + ex);
            }
            finally
            {
                SetTransferButtons(true);
                busyFlag = false;
            }
        }

        /// <summary>
        /// 按店铺重新加载商品列表
        /// </summary>
        private void RefreshGoodsList()
        {
            var goodsBll = new BLL.Goods();
            // The where clause is a loaded format string whose only argument is the shop id, and
            // it is passed straight to GetModelList.
            string where = string.Format(LoadString(284320), GetShopId(CurrentLoginInfo));
            // A new collection is assigned rather than the old one being cleared, so the instance
            // bound to the view is replaced.
            GcFilterList = new ObservableCollection<GoodsInfo>(goodsBll.GetModelList(where));
        }

        /// <summary>
        /// 按平台登录店铺并在后台执行同步
        /// </summary>
        private void LoginToTaobao(LoginInfo info)
        {
            var state = new LoginState();
            state.loginfo = info;
            state.ViewModel = this;
            // A shop whose status equals the loaded status string only gets a message box, and no
            // login or sync starts.
            if (DeliveryBillSettingViewModel.AreStringsEqual(GetLoginStatus(state.loginfo), LoadString(285046)))
            {
                AddCNTemplateViewModel.ShowMessageBox(LoadString(285056));
                return;
            }

            // The platforms are checked in order and the first match wins. A shop that matches
            // none of the three branches does nothing.
            if (global::App.Dashboard.MainWindowViewModel.IsTaoBaoShop(state.loginfo))
            {
                var context = new LoginContext();
                context.LoginState = state;
                // Only offline shops go through the login call; online ones go straight to the
                // progress window.
                if (!GetIsOnline(state.loginfo))
                {
                    string shopIdent;
                    // The login may replace state.loginfo through ref. If it fails, the method
                    // ends without showing a window.
                    if (!TBShopReptile.LoginTaoBao(ref state.loginfo, out shopIdent, LoadString(92730)))
                    {
                        return;
                    }
                    // If the shop ident returned by the login differs from the one stored for this
                    // LoginInfo, the method returns without starting the update.
                    if (IsStringNotEqual(GetShopIdent(state.loginfo), shopIdent))
                    {
                        return;
                    }
                }
                context.waitWin = new Views.ProgressWindow(LoadString(285080));
                global::App.Trading.TradeGridViewModel.ShowWindow(context.waitWin);
                Task.Factory.StartNew(context.RunLabelUpdate);
            }
            else if (WaybillQuery.WaybillQueryViewModel.IsJdShop(state.loginfo))
            {
                var syncTask = new ClearWareListTask();
                syncTask.LoginState = state;
                if (!GetIsOnline(state.loginfo))
                {
                    // Only Item1 of the returned tuple decides whether to continue.
                    if (!AppConfigProvider.JdAuthHelper.LoginWithShop(ref state.loginfo, LoadString(92722)).Item1)
                    {
                        return;
                    }
                }
                syncTask.waitWin = new Views.ProgressWindow(LoadString(285080));
                global::App.Trading.TradeGridViewModel.ShowWindow(syncTask.waitWin);
                Task.Factory.StartNew(syncTask.RunSync);
            }
            else if (IsPddShop(CurrentLoginInfo))
            {
                var progress = new ProgressContext();
                progress.LoginState = state;
                progress.waitWin = new Views.ProgressWindow(LoadString(285080));
                global::App.Trading.TradeGridViewModel.ShowWindow(progress.waitWin);
                Task.Factory.StartNew(progress.RunRefresh);
            }
        }

        /// <summary>
        /// 分批（每批300条）保存下载的商品
        /// </summary>
        private void SaveGoodsInfos()
        {
            var goodsBll = new BLL.Goods();
            // PendingGoods is copied into a queue so that batches can be taken off the front.
            var queue = new Queue<PddGoods>();
            foreach (var goods in PendingGoods)
            {
                queue.Enqueue(goods);
            }

            while (queue.Count > 0)
            {
                var batch = new List<PddGoods>();
                int count = 0;
                // Takes up to 300 items per batch. For 650 pending goods this gives batches of
                // 300, 300 and 50, each in its own transaction.
                while (queue.Count > 0 && count < 300)
                {
                    batch.Add(queue.Dequeue());
                    count++;
                }

                var trans = BeginDbTransaction();
                try
                {
                    // If any row throws, Commit is skipped and the exception leaves the method
                    // after the finally block. Batches already committed stay saved, and later
                    // ones are not attempted.
                    foreach (var goods in batch)
                    {
                        bool isNew = false;
                        string itemCode = GetPddGoodsId(goods).ToString();
                        // Existing goods are looked up by shop id and the item code built from the
                        // goods id. A hit is updated and a miss is inserted.
                        var info = LoadGoodsModel(goodsBll, GetShopId(CurrentLoginInfo), itemCode);
                        if (info != null)
                        {
                            // For an existing item the new short name comes from its stored short
                            // name, and for a new one from the downloaded name, both passed
                            // through ForwardToHelper with MenoFiltertext.
                            SetGoodsShortName(info, ForwardToHelper(MenoFiltertext, GetGoodsShortName(info)));
                        }
                        else
                        {
                            isNew = true;
                            info = new GoodsInfo();
                            SetGoodsShortName(info, ForwardToHelper(MenoFiltertext, GetPddGoodsName(goods)));
                        }
                        SetShopId(info, GetShopId(CurrentLoginInfo));
                        SetOriginalName(info, GetPddGoodsName(goods));
                        SetItemCode(info, itemCode);
                        SetGoodsShopIdent(info, GetShopIdent(CurrentLoginInfo));
                        // A nonzero on-sale value maps to state 0, and zero maps to 1.
                        SetGoodsState(info, GetPddGoodsIsOnsale(goods) != 0 ? 0 : 1);
                        // A missing image URL is stored as an empty string.
                        SetGoodsImageUrl(info, GetPddGoodsImageUrl(goods) ?? "");
                        if (isNew)
                        {
                            AddGoodsInTransaction(goodsBll, info, trans);
                        }
                        else
                        {
                            UpdateGoodsInTransaction(goodsBll, info, trans);
                        }
                    }
                    trans.Commit();
                }
                finally
                {
                    // The connection is closed and the transaction disposed on every path.
                    if (trans != null)
                    {
                        trans.Connection.Close();
                        trans.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected flag of every goods item in GcFilterList to the box's state. A null or
        /// empty list does nothing.
        /// </summary>
        private void ApplyCheckState(CheckBox box)
        {
            var com = GcFilterList;
            if (com != null && com.Count != 0)
            {
                foreach (var item in com)
                {
                    // Convert.ToBoolean turns a null IsChecked, as from an indeterminate box, into
                    // false, so that state clears every item.
                    TradeManagement.TradeListViewModel.SetSelected(item, Convert.ToBoolean(box.IsChecked));
                }
            }
        }
    }
}
