/*
 * Exchanges goods short names between the local database and the seller service for the logged-in
 * shop. LoadShortNames reads the shop's goods, serializes them to JSON, compresses the text and
 * uploads it. RefreshShortNames downloads the compressed list, asks for confirmation and hands the
 * items to SaveShortNames on a background task. SaveShortNames writes matching short names onto
 * the goods in GcFilterList inside one MySQL transaction and reports progress through SaveState.
 * Both commands first check that sync is enabled and that a login is present, and they report
 * their outcomes in message boxes.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using MySql.Data.MySqlClient;
using AppState;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        #region Properties
        /// <summary>
        /// The setter raises a change notification only when the value actually differs, so
        /// repeated assignments of the same text do not refresh bindings.
        /// </summary>
        public string MemoFiltering
        {
            get { return memoFiltering; }
            set
            {
                if (this.memoFiltering != value)
                {
                    this.memoFiltering = value;
                    this.RaisePropertyChanged("MemoFiltering");
                }
            }
        }

        /// <summary>
        /// Follows the same change-only notification rule as MemoFiltering.
        /// </summary>
        public string MemoFiltered
        {
            get { return memoFiltered; }
            set
            {
                if (this.memoFiltered != value)
                {
                    this.memoFiltered = value;
                    this.RaisePropertyChanged("MemoFiltered");
                }
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Sets the picture URL before flipping IsOpen, so the popup has its source when it opens.
        /// A second call closes the popup again.
        /// </summary>
        private void ShowPicPopup(string p)
        {
            this.PopPicUrl = p;
            this.IsOpen = !IsOpen;
        }

        private void LoadShortNames()
        {
            // When sync is disabled, the startup task runs instead and nothing is uploaded.
            if (!ShopSyncService.isSyncEnabled)
            {
                RunStartupTask();
                return;
            }
            if (CurrentLoginInfo == null)
            {
                MessageBoxHelper.ShowMessage(LoadString(283500), LoadString(732), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBoxResult result = MessageBoxHelper.ShowMessage(string.Format(LoadString(283528), CurrentLoginInfo), LoadString(278682), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            String msg;
            try
            {

                // The query text comes from a resource formatted with the shop id. A null or empty
                // result stops the method before any network call.
                var list = goodsBll.GetModelList(string.Format(LoadString(283618), GetShopId(CurrentLoginInfo)));
                if (list == null || list.Count <= 0)
                {
                    MessageBoxHelper.ShowMessage("没有商品资料可更新", LoadString(278682), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                SellerType sellerType = ConvertToSellerType(GetShopType(CurrentLoginInfo));
                string d_o_code = "";
                long stuffId = 0;//默认为0，总店id为0；如果是分店，为分店id
                string shopIdent = (string)GetShopIdent(CurrentLoginInfo);
                // Goods are converted to the short-name shape, serialized to JSON and compressed,
                // so the service receives a zipped JSON string.
                ItemShorts shorts = ConvertForCollection.ConvertGoodes(list);
                String shortsString = JsonConvert.SerializeObject(shorts);
                string zippedShorts = (string)ZipString(shortsString);
                // Sends a stuff id of 0 and an empty code. Per the comment above, 0 addresses the
                // head shop.
                ApiResult apiResult = (ApiResult)CallSellerService(sellerType, shopIdent, zippedShorts, stuffId, d_o_code);
                // A service-reported failure is shown, logged and ends the method. Exceptions from
                // any step reach the catch below, which uses the same message format.
                if (IsApiError(apiResult))
                {
                    msg = string.Format("操作失败：{0}", GetApiErrorMessage(apiResult));
                    MessageBoxHelper.ShowMessage(msg, "操作信息", MessageBoxButton.OK, MessageBoxImage.Hand);

                    logger.Error(string.Format("上传商品短名：={0}", msg));
                    return;
                }
                MessageBoxHelper.ShowMessage(LoadString(283824), "操作信息", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception er)
            {
                msg = string.Format("操作失败：{0}", er.Message);
                MessageBoxHelper.ShowMessage(msg, "操作信息", MessageBoxButton.OK, MessageBoxImage.Hand);

                logger.Error(string.Format("上传商品短名：={0}", msg));
            }
        }

        /// <summary>
        /// Unlike the upload, this method requires GcFilterList to be non-empty, because that list
        /// holds the goods that receive the downloaded names.
        /// </summary>
        private void RefreshShortNames()
        {
            if (!ShopSyncService.isSyncEnabled)
            {
                RunStartupTask();
                return;
            }
            if (CurrentLoginInfo == null)
            {
                MessageBoxHelper.ShowMessage(LoadString(283500), LoadString(732), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            String msg;
            try
            {
                if (GcFilterList == null || GcFilterList.Count <= 0)
                {
                    MessageBoxHelper.ShowMessage(LoadString(283838), LoadString(283902), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                SellerType sellerType = ConvertToSellerType(GetShopType(CurrentLoginInfo));
                long stuffId = 0;//默认为0，总店id为0；如果是分店，为分店id
                string d_o_code = "";
                string shopIdent = (string)GetShopIdent(CurrentLoginInfo);
                ItemShorts shorts = null;
                String shortsString = string.Empty;
                ApiResult apiResult = (ApiResult)InvokeSellerQuery(sellerType, shopIdent, stuffId, d_o_code);
                if (IsApiError(apiResult))
                {
                    msg = string.Format("错误：{0}", GetApiErrorMessage(apiResult));
                    MessageBoxHelper.ShowMessage(msg, LoadString(283902), MessageBoxButton.OK, MessageBoxImage.Hand);
                    logger.Error(LoadString(283946) + msg);
                    return;
                }
                // On success, the payload is read through GetApiErrorMessage and decompressed. An
                // empty result ends the method with a message.
                shortsString = (string)UnzipString(GetApiErrorMessage(apiResult));
                if (string.IsNullOrEmpty(shortsString))
                {
                    MessageBoxHelper.ShowMessage("没有商品短名数据", LoadString(283902), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                shorts = JsonConvert.DeserializeObject<ItemShorts>(shortsString);
                // Confirmation is requested only when the deserialized list holds at least one
                // item. Otherwise the method returns without a message.
                if (shorts != null && shorts.Items != null && shorts.Items.Count() > 0)
                {
                    MessageBoxResult result = MessageBoxHelper.ShowMessage(string.Format(LoadString(284108), GetUpdateTime(shorts)), LoadString(278682), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Saving runs on a thread-pool task, so the caller returns while SaveState
                        // reports progress. WaitForSaveTasks is scheduled to run once that task
                        // finishes.
                        Task task = Task.Factory.StartNew(() =>
                        {
                            SaveShortNames(shorts.Items);
                        });
                        Task.Factory.ContinueWhenAll(new Task[] { task }, WaitForSaveTasks);
                    }
                }
            }
            catch (Exception er)
            {
                msg = string.Format("操作失败：{0}", er.Message);
                MessageBoxHelper.ShowMessage(msg, "操作信息", MessageBoxButton.OK, MessageBoxImage.Hand);

                logger.Error(LoadString(283946) + msg);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds a lookup keyed by item code, then walks GcFilterList and updates each goods whose
        /// code appears in the lookup, all within one transaction.
        /// </summary>
        private void SaveShortNames(List<SingleItemShort> shortList)
        {
            SaveState = "开始保存短名到本地数据库";
            Thread.Sleep(1000);

            Dictionary<String, SingleItemShort> shortDic = new Dictionary<string, SingleItemShort>();
            foreach (var s in shortList)
            {
                // When item codes repeat in the download, only the first entry is kept, so the
                // first short name wins.
                if (!shortDic.ContainsKey(s.ItemCode))
                {
                    shortDic.Add(s.ItemCode, s);
                }
            }

            using (MySqlTransaction dbTran = Zenmetra.BLL.DbAccess.GetDbTransaction())
            {
                int i = 1;
                int total = GcFilterList.Count;
                try
                {
                    int sleepMs = CalculateSleepInterval(total);
                    // Goods without a downloaded short name are not written, but they still count
                    // toward the progress figure, so the counter reaches the total.
                    foreach (var goods in GcFilterList)
                    {
                        if (shortDic.ContainsKey(goods.ItemCode))
                        {
                            goods.ShortName = shortDic[goods.ItemCode].ShortName;
                            goodsBll.Update(goods, dbTran);
                        }
                        // The computed delay follows every item, whether or not that item was
                        // updated.
                        Thread.Sleep(sleepMs);

                        SaveState = string.Format("短名商品[{0}]保存本地({1}/{2})", goods.ItemCode, i, total);
                        i++;

                    }
                    SaveState = "短名商品保存本地成功，请关闭该窗口";
                    // The commit happens only after every item is processed. An exception skips
                    // it, so none of this run's updates are committed, and the error is shown and
                    // placed in SaveState.
                    dbTran.Commit();
                }
                catch (Exception er)
                {
                    String msg = string.Format("操作失败：{0}", er.Message);
                    MessageBoxHelper.ShowMessage(msg, "操作信息", MessageBoxButton.OK, MessageBoxImage.Hand);
                    SaveState = msg;
                }
                finally
                {
                    // Closes the connection whether or not the commit ran.
                    dbTran.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Derives the per-item delay in milliseconds from the item count, using integer division
        /// that truncates toward zero. For 0 items, (0-7200)/-144 = 50. For 720 items, -6480/-144 =
        /// 45. For 7200 items, the delay is 0. Above 7200 the quotient turns negative and Math.Abs
        /// makes it grow again, so 14400 items give 50.
        /// </summary>
        private int CalculateSleepInterval(int total)
        {
            int sleepMs = Math.Abs((total - 7200) / -144);

            return sleepMs;
        }
        #endregion

        /// <summary>
        /// Looks up a resource by numeric id. The message texts and the goods query above use it.
        /// </summary>
        internal static string LoadString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
