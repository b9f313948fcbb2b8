/*
 * Runs the background work behind the goods short-name view model: three reload tasks and one
 * short-name rewrite, each a small class whose fields are set before its run method starts, plus
 * an extension that packs goods into an ItemShorts. LoginState carries the view model and login
 * info that the reload tasks share, and each reload task also holds the ProgressWindow it must
 * close. Every reload follows the same order: lock the shop list, clear a buffer, load into it,
 * report the count, save, refresh shop info and filter, stamp the time, reload shops, unlock and
 * close the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Clock;
using StringOperations;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Views;
using JdWare = JdSdk.Domain.Ware.Ware;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Shared by the three reload tasks; loginfo is passed to the loaders in two of them, while
        /// RunLabelUpdate reads only ViewModel.
        /// </summary>
        private sealed class LoginState
        {
            public GoodsShortNameViewModel ViewModel;
            public LoginInfo loginfo;
        }

        private sealed class LoginContext
        {
            public LoginState LoginState;
            public ProgressWindow waitWin;

            public void RunLabelUpdate()
            {
                try
                {
                    GoodsShortNameViewModel viewModel = this.LoginState.ViewModel;

                    viewModel.SetShopListLocked(true);
                    // Emptied before loading, so the count reported below starts from zero for
                    // this run.
                    viewModel.itemBuffer.Clear();
                    viewModel.LabinforIsVisible = Visibility.Visible;
                    viewModel.LoadOnsaleItems();
                    viewModel.LoadInventoryItems();
                    // The count is read after both loaders and before the import call, so it shows
                    // what is about to be written, not what the import returns.
                    viewModel.LabinforBinding = string.Format("写入的条数：{0},请等待返回数据的提示", viewModel.itemBuffer.Count);
                    viewModel.ImportGoodsBatch();
                    viewModel.UpdateShopInfo();
                    viewModel.SaveShopFilter();

                    viewModel.UpdateTimeText = "更新时间：" + DateTime.Now;
                    // The shop reload receives the wait window, and the list lock is released only
                    // after this call returns.
                    viewModel.LoadShopInBackground(this.waitWin);
                    viewModel.SetShopListLocked(false);

                    // Reached only when every step above succeeded; on failure the catch closes
                    // the window instead.
                    this.waitWin.CloseWin();
                }
                catch (System.Exception ex)
                {
                    // Like the other two reload tasks, an exception is logged, the shop list is
                    // unlocked and the progress window closed.
                    logger.ErrorFormat("PedRequestTagGoods: {0}", ex);
                    this.LoginState.ViewModel.SetShopListLocked(false);
                    this.waitWin.CloseWin();
                }
            }
        }

        private sealed class ClearWareListTask
        {
            public LoginState LoginState;
            public ProgressWindow waitWin;

            public void RunSync()
            {
                try
                {
                    GoodsShortNameViewModel viewModel = this.LoginState.ViewModel;

                    viewModel.SetShopListLocked(true);
                    // Cleared before both listed and delisted loads, so the count below covers
                    // only this run.
                    viewModel.cachedWares.Clear();
                    viewModel.LabinforIsVisible = Visibility.Visible;
                    viewModel.LoadListedWares(this.LoginState.loginfo);
                    viewModel.LoadDelistedWares(this.LoginState.loginfo);
                    viewModel.LabinforBinding = string.Format("写入的条数：{0},请等待返回数据的提示", viewModel.cachedWares.Count);
                    viewModel.SaveWareGoods();
                    viewModel.UpdateShopInfo();
                    viewModel.SaveShopFilter();

                    viewModel.UpdateTimeText = "更新时间：" + DateTime.Now;
                    viewModel.LoadShopInBackground(this.waitWin);
                    viewModel.SetShopListLocked(false);

                    this.waitWin.CloseWin();
                }
                catch (System.Exception ex)
                {
                    // The log tag tells which of the three reload tasks failed; the failing step
                    // appears only in the exception text.
                    logger.ErrorFormat("JdRequestWareGoods: {0}", ex);
                    this.LoginState.ViewModel.SetShopListLocked(false);
                    this.waitWin.CloseWin();
                }
            }
        }

        private sealed class ProgressContext
        {
            public LoginState LoginState;
            public ProgressWindow waitWin;

            public void RunRefresh()
            {
                try
                {
                    GoodsShortNameViewModel viewModel = this.LoginState.ViewModel;

                    viewModel.SetShopListLocked(true);
                    // Cleared before loading, so the count below and the save work only on goods
                    // fetched in this run.
                    viewModel.PendingGoods.Clear();
                    viewModel.LabinforIsVisible = Visibility.Visible;
                    viewModel.LoadPddGoods(this.LoginState.loginfo);
                    viewModel.LabinforBinding = string.Format("写入的条数：{0},请等待返回数据的提示", viewModel.PendingGoods.Count);
                    viewModel.SaveGoodsInfos();
                    viewModel.UpdateShopInfo();
                    viewModel.SaveShopFilter();

                    viewModel.UpdateTimeText = "更新时间：" + DateTime.Now;
                    viewModel.LoadShopInBackground(this.waitWin);
                    viewModel.SetShopListLocked(false);

                    this.waitWin.CloseWin();
                }
                catch (System.Exception ex)
                {
                    // Logged under its own tag so this reload's failures can be told apart from
                    // the other two.
                    logger.ErrorFormat("PddRequestGoods: {0}", ex);
                    this.LoginState.ViewModel.SetShopListLocked(false);
                    this.waitWin.CloseWin();
                }
            }
        }

        /// <summary>
        /// Inputs for GoodsUpdateContext: the goods whose short names are rewritten, and the view
        /// model that supplies the filter text and the transfer buttons.
        /// </summary>
        private sealed class GoodsListState
        {
            public List<GoodsInfo> goodslist;
            public GoodsShortNameViewModel ViewModel;
        }

        private sealed class GoodsUpdateContext
        {
            public GoodsListState GoodsListState;
            public bool isUpdateTrade;

            public void RunShortNameUpdate()
            {
                GoodsShortNameViewModel viewModel = this.GoodsListState.ViewModel;

                // Transfer buttons stay disabled while the list is rewritten and stored.
                viewModel.SetTransferButtons(false);

                foreach (var good in this.GoodsListState.goodslist)
                {
                    // Each short name is replaced by what ExtractTokenValue returns for
                    // MenoFiltertext and the current short name; the objects in the list are
                    // changed in place, so those same instances are saved below.
                    good.ShortName = TextHelpers.ExtractTokenValue(viewModel.MenoFiltertext, good.ShortName);
                }

                Zenmetra.BLL.Goods general = new Zenmetra.BLL.Goods();
                general.Update(this.GoodsListState.goodslist);

                // Trade records are updated only when the caller asked for it, and only after the
                // goods themselves are stored.
                if (this.isUpdateTrade)
                {
                    general.UpdateShortNameInTrade(this.GoodsListState.goodslist);
                }

                viewModel.SetTransferButtons(true);
            }
        }
    }


    public static class ConvertForCollection
    {
        /// <summary>
        /// Copies only ItemCode and ShortName of each entry, in input order; an empty sequence
        /// still yields an ItemShorts with no items and a timestamp.
        /// </summary>
        public static ItemShorts ConvertGoodes(this IEnumerable<GoodsInfo> goodsInfos)
        {
            var itemShorts = new ItemShorts();

            foreach (var goodsInfo in goodsInfos)
            {
                itemShorts.Items.Add(new SingleItemShort()
                {
                    ItemCode = goodsInfo.ItemCode,
                    ShortName = goodsInfo.ShortName
                });
            }

            // Taken once after the loop, so one time covers the whole batch.
            itemShorts.UpdateTime = SyncSession.GetLocalNow();

            return itemShorts;
        }
    }
}
