/*
 * Handles three jobs for the trade list: deleting selected trades, reloading the list when a
 * filter-tree node is picked, and looking up delivery forms. Deletion calls the trade service
 * first and removes rows from TradeList only if the service reports success. A filter change
 * unzips and deserializes the node's stored filter, queries trades with it, then rebuilds
 * TradeList from NoFilterTradeList after enrichment and filtering. The form helpers are one-line
 * predicates and dictionary lookups keyed by form name, and CompleteShipping closes a progress
 * window on the UI thread.
 */
namespace TradeManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Dialogs;
    using Newtonsoft.Json;
    using Resources2;
    using Zenmetra;
    using Zenmetra.Models;
    using Zenmetra.Utility;
    using Zenmetra.ViewModels;

    /// <summary>
    /// 交易列表VM
    /// </summary>
    internal partial class TradeListViewModel
    {
        /// <summary>
        /// 删除选中的订单
        /// </summary>
        /// <param name="tradeList">选中的订单列表</param>
        /// <param name="processCount">已处理数量</param>
        private void DeleteSelectedTrades(List<TradeInfo> tradeList, int processCount)
        {
            // 选中的订单编号
            int[] tradeIds = new int[tradeList.Count];
            // Collect the ids first so all selected trades are sent in a single Delete call.
            for (int i = 0; i < tradeList.Count; i++)
            {
                tradeIds[i] = tradeList[i].TradeId;
            }

            if (!TradeListViewModel.tradeService.Delete(tradeIds))
            {
                // The wait message is cleared only when more than 100 items were processed; at 100
                // or fewer it is left as it is.
                if (processCount > 100)
                {
                    MainWindow.GetMainWindowViewModel().SetWaitMessage("");
                }

                // 弹出提示
                MessageBoxHelper.ShowMessage(MainWindow.GetMainWindowHandle(), ResourceLookup.GetString2(335870), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Hand);
                // On failure nothing is removed, so the list still matches what the service holds.
                return;
            }

            foreach (TradeInfo item in tradeList)
            {
                this.TradeList.Remove(item);
                // The selection-changed command runs after each removal, so for three deleted
                // trades it runs three times.
                this.SelectedTradeChangedCommand.Execute(null);
            }

            if (processCount > 100)
            {
                MainWindow.GetMainWindowViewModel().SetWaitMessage("");
            }

            MessageBoxHelper.ShowMessage(MainWindow.GetMainWindowHandle(), ResourceLookup.GetString2(335848), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// 筛选器选中变更处理
        /// </summary>
        /// <param name="e">选中变更参数</param>
        private void OnFilterChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Clicking off a node or onto a node with no filter data does nothing and leaves
                // the current list unchanged.
                if (e.NewValue == null)
                {
                    return;
                }

                // A NewValue that is not a PropertyNodeItem, or a Tag that is not a
                // TradeFilterInfo, throws here and goes to the catch block.
                var node = (PropertyNodeItem)e.NewValue;

                object filterObj = node.Tag;

                if (filterObj == null)
                {
                    return;
                }

                TradeFilterInfo tradeFilter = (TradeFilterInfo)filterObj;
                LabelFitlerInfo labelFilter = null; // 标签筛选

                // Only leaf nodes below the root level carry a filter, so group nodes and level 0
                // are ignored.
                if (!tradeFilter.IsLeafNode || tradeFilter.Level == 0)
                {
                    return;
                }

                string filterStr = tradeFilter.FilterSql; // 筛选语句

                if (!string.IsNullOrEmpty(filterStr))
                {
                    // FilterSql holds compressed JSON, so it must be unzipped before it can be
                    // deserialized into a LabelFitlerInfo.
                    string filterStrTemp = UtilHelper.StringUnZip(filterStr);
                    labelFilter = JsonConvert.DeserializeObject<LabelFitlerInfo>(filterStrTemp);
                }

                // This is reached when FilterSql is empty or the JSON deserializes to null.
                if (labelFilter == null)
                {
                    return;
                }

                MainWindow.GetMainWindowViewModel().SetWaitMessage(ResourceLookup.GetString2(249860));

                // Trades, orders and print records are all cleared so no detail from the previous
                // filter stays on screen while the new query runs.
                if (this.TradeList != null)
                {
                    this.TradeList.Clear();
                }

                if (this.OrderList != null)
                {
                    this.OrderList.Clear();
                }

                if (this.TradePrintRecordList != null)
                {
                    this.TradePrintRecordList.Clear();
                }

                string condiction = this.BuildFilterDescription(labelFilter);
                List<TradeInfo> trs = TradeListViewModel.tradeService.GetModelList(condiction, false);
                this.LoadTrades(trs); // 交易列表

                // The shown list is built from a copy of NoFilterTradeList, not from trs directly;
                // enrichment must run before ApplyFilters, which removes the trades that do not
                // match.
                ObservableCollection<TradeInfo> trades = new ObservableCollection<TradeInfo>(this.NoFilterTradeList);
                this.EnrichTradesWithGoodsAttributes(trades);

                // 剔除不匹配的
                this.ApplyFilters(trades);
                // TradeList is replaced as a whole instead of being edited in place.
                this.TradeList = trades; // 设置交易列表
                MainWindow.GetMainWindowViewModel().SetWaitMessage("");
            }
            catch (Exception ex)
            {
                // On error the wait text is replaced by an error message rather than cleared, and
                // only ex.Message is logged.
                MainWindow.GetMainWindowViewModel().SetWaitMessage(ResourceLookup.GetString2(339114));
                TradeListViewModel.logger.ErrorFormat(ResourceLookup.GetString2(339154), ex.Message);
            }
        }

        /// <summary>
        /// 判断可达信息是否属于表单的物流公司
        /// </summary>
        /// <param name="reachable">可达信息</param>
        /// <param name="form">业务表单</param>
        /// <returns>物流公司编码一致时返回true</returns>
        private static bool MatchesCompany(ReachableInfo reachable, UserDlyFormsInfo form)
        {
            return reachable.CompanyCode == form.DlyCorpTBCode;
        }

        /// <summary>
        /// 判断表单名称是否尚未加入清单
        /// </summary>
        /// <param name="userDlyForms">业务表单清单</param>
        /// <param name="info">业务表单</param>
        /// <returns>未加入时返回true</returns>
        private static bool IsFormNameAvailable(Dictionary<string, UserDlyFormsInfo> userDlyForms, UserDlyFormsInfo info)
        {
            // Dictionary.ContainsKey throws when FormName is null.
            return !userDlyForms.ContainsKey(info.FormName);
        }

        /// <summary>
        /// 按表单名称取业务表单
        /// </summary>
        /// <param name="userDlyForms">业务表单清单</param>
        /// <param name="key">表单名称</param>
        /// <returns>业务表单</returns>
        private static UserDlyFormsInfo GetFormByKey(Dictionary<string, UserDlyFormsInfo> userDlyForms, string key)
        {
            // The indexer throws KeyNotFoundException when the name is absent, so check with
            // IsFormNameAvailable first.
            return userDlyForms[key];
        }

        /// <summary>
        /// 取多单合单的订单所用的业务表单
        /// </summary>
        /// <param name="userDlyForms">业务表单清单</param>
        /// <param name="mdorder">支持多单合单的订单</param>
        /// <returns>业务表单</returns>
        private static UserDlyFormsInfo GetFormForOrder(Dictionary<string, UserDlyFormsInfo> userDlyForms, KeyValuePair<string, List<TradeInfo>> mdorder)
        {
            // The order group's key is used as the form name, so it must already be present in the
            // dictionary.
            return userDlyForms[mdorder.Key];
        }

        /// <summary>
        /// 处理完成回调，关闭进度窗口
        /// </summary>
        /// <param name="tradereload">进度窗口</param>
        private void CompleteShipping(TradeReloadProcess tradereload)
        {
            // Dispatcher.Invoke runs Close on the UI thread and blocks until it returns, so this
            // can be called from a worker thread.
            MainWindow.GetMainWindowHandle().Dispatcher.Invoke(new Action(tradereload.Close), new object[0]);
        }
    }
}
