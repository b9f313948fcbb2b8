/*
 * Fetches the shop's on-sale and in-stock item lists page by page from the Taobao API, collects
 * them in the shared itemBuffer, then writes them into the goods table in batches with a short
 * name built from the filter text. Both loaders read and advance the shared currentPage and call
 * themselves until every page is fetched, then reset it to 1, so a later load starts from the
 * first page again. ImportGoodsBatch should run only after loading has filled itemBuffer. The
 * remaining helpers save shop settings and toggle button and list states.
 */
using AppState;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Request;
using Top.Api.Response;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 获取淘宝在售列表
        /// </summary>
        private void LoadOnsaleItems()
        {
            //拼装请求对象
            ItemsOnsaleGetRequest request = new ItemsOnsaleGetRequest();

            // The page number comes from the shared currentPage field, which each recursive call
            // advances by one.
            request.PageNo = currentPage;

            request.PageSize = pageSize;

            // Only these columns are requested, and ImportGoodsBatch reads only these fields from
            // each item.
            request.Fields = "num_iid,title,outer_id,approve_status,pic_url";

            request.OrderBy = "list_time:desc";

            // Every API call carries the sub-account nick, the user identity and the client IP as
            // usage log parameters.
            TopUseLogParams top_uselog = new TopUseLogParams();
            top_uselog.UserID = CurrentLoginInfo.SubTaobaoUserNick;
            top_uselog.UserIP = GetUserIdentity();
            top_uselog.Ati = GetClientIp();

            var respon = GetCurrentSession().ExecuteWithSession<ItemsOnsaleGetResponse>(request, CurrentLoginInfo.SessionKey, top_uselog);

            //判断响应对象正确
            if (!respon.IsError)
            {
                // itemBuffer is shared, so each append is made under a lock on the list itself.
                lock (itemBuffer)
                {
                    if (respon.Items != null)
                    {
                        itemBuffer.AddRange(respon.Items);
                    }
                }
                // Shows how many pages have been fetched so far, for example "获取3次" after the
                // third page.
                LabinforBinding = "获取" + currentPage + "次";
            }
            else
            {
                LabinforBinding = "获取失败：" + respon.ErrMsg;

                logger.Error(string.Format("GetTmallItemslist-API响应无效，错误信息：{1}错误码：{0}", respon.ErrCode, respon.ErrMsg));
            }

            // Paging check, for example with pageSize 100 on page 3 and 350 results: fetched is
            // 300 < 350, so page 4 is fetched, and on page 4 400 is not less than 350, so paging
            // stops. A lifted comparison with a null side is false, which also ends paging.
            long? fetched = currentPage * request.PageSize;
            if (fetched < respon.TotalResults)
            {
                currentPage++;
                LoadOnsaleItems();
            }
            else
            {
                // Resetting here lets the next load start again from page 1.
                currentPage = 1;
            }
        }

        /// <summary>
        /// 获取淘宝在库列表
        /// </summary>
        private void LoadInventoryItems()
        {
            //拼装请求对象
            ItemsInventoryGetRequest request = new ItemsInventoryGetRequest();

            request.PageNo = currentPage;

            request.PageSize = pageSize;

            request.Fields = "num_iid,title,outer_id,approve_status,pic_url";

            request.OrderBy = "list_time:desc";

            TopUseLogParams top_uselog = new TopUseLogParams();
            top_uselog.UserID = CurrentLoginInfo.SubTaobaoUserNick;
            top_uselog.UserIP = GetUserIdentity();
            top_uselog.Ati = GetClientIp();

            var respon = GetCurrentSession().ExecuteWithSession<ItemsInventoryGetResponse>(request, CurrentLoginInfo.SessionKey, top_uselog);

            if (!respon.IsError)
            {
                lock (itemBuffer)
                {
                    // Unlike the on-sale loader, an empty item list ends paging at once and resets
                    // currentPage, even if more pages might remain.
                    if (respon.Items == null)
                    {
                        logger.Error("业务错误信息：商品数据为空");
                        currentPage = 1;
                        return;
                    }
                    itemBuffer.AddRange(respon.Items);
                }
                LabinforBinding = "获取" + currentPage + "次";
            }
            else
            {
                LabinforBinding = "获取失败：" + respon.ErrMsg;

                logger.Error(string.Format("GetTmallItemslist1-API响应无效，错误信息：{1}错误码：{0}", respon.ErrCode, respon.ErrMsg));
            }

            // Same paging rule as in LoadOnsaleItems; an API error still reaches this check and
            // continues or stops paging according to TotalResults.
            long? fetched = currentPage * request.PageSize;
            if (fetched < respon.TotalResults)
            {
                currentPage++;
                LoadInventoryItems();
            }
            else
            {
                currentPage = 1;
            }
        }

        /// <summary>
        /// 更新商品简称
        /// </summary>
        private void ImportGoodsBatch()
        {
            Goods goodsoperation = new Goods();

            // The buffer is copied into a queue so that it can be drained in fixed-size chunks.
            Queue<Top.Api.Domain.Item> temqueue = new Queue<Top.Api.Domain.Item>();

            //数据从列表入队列
            foreach (var item in itemBuffer)
            {
                temqueue.Enqueue(item);
            }

            //数据同步为300条商品记录每组
            while (temqueue.Count > 0)
            {
                List<Top.Api.Domain.Item> templist = new List<Top.Api.Domain.Item>();

                // Takes at most 300 items per batch, so 650 buffered items give batches of 300,
                // 300 and 50.
                for (int i = 0; temqueue.Count > 0 && i < 300; i++)
                {
                    templist.Add(temqueue.Dequeue());
                }

                // Each batch commits on its own, so an exception leaves the current batch
                // uncommitted while earlier batches stay saved. The connection is closed either way.
                using (MySqlTransaction mysqltransaction = BeginDbTransaction())
                using (MySqlConnection connection = mysqltransaction.Connection)
                {
                    foreach (var item in templist)
                    {
                        bool isNew = false;

                        string itemCode = item.NumIid.ToString();

                        // Goods are matched by shop id and by the Taobao numeric item id as a
                        // string.
                        GoodsInfo temgoodsinfo = goodsoperation.GetModel(CurrentLoginInfo.ShopId, itemCode);

                        if (temgoodsinfo != null)
                        {
                            // An existing record's short name is rebuilt from its current short
                            // name, so its earlier edits are kept as the input.
                            temgoodsinfo.ShortName = ForwardToHelper(MenoFiltertext, temgoodsinfo.ShortName);
                        }
                        else
                        {
                            isNew = true;
                            temgoodsinfo = new GoodsInfo();
                            temgoodsinfo.ShortName = ForwardToHelper(MenoFiltertext, item.Title);
                        }

                        temgoodsinfo.ShopId = CurrentLoginInfo.ShopId;
                        temgoodsinfo.OriginalName = item.Title;
                        temgoodsinfo.ItemCode = itemCode;
                        // Maps "instock" to 0 and every other approve status to 1.
                        temgoodsinfo.State = item.ApproveStatus == "instock" ? 0 : 1;
                        // A missing outer id is stored as an empty string in both the stock and
                        // sell codes, never as null.
                        temgoodsinfo.StockCode = item.OuterId ?? string.Empty;
                        temgoodsinfo.SellCode = item.OuterId ?? "";
                        temgoodsinfo.PicUrl = item.PicUrl ?? string.Empty;

                        // Each record is inserted or updated inside the batch's transaction.
                        if (!isNew)
                        {
                            goodsoperation.Update(temgoodsinfo, mysqltransaction);
                        }
                        else
                        {
                            goodsoperation.Add(temgoodsinfo, mysqltransaction);
                        }
                    }
                    // Committing after the whole batch makes each group of up to 300 records save
                    // or fail together.
                    mysqltransaction.Commit();
                    mysqltransaction.Connection.Close();
                }
            }
        }

        private void UpdateShopInfo()
        {
            Shop Shopoperation = new Shop();

            // Records the local time of this download on the login info before the shop row is
            // saved.
            CurrentLoginInfo.LastDownloadGoods = DateTime.Now;

            Shopoperation.Update(CurrentLoginInfo);
        }

        private void ReportStartupStatus()
        {
            // The isBusy check makes a second call do nothing while the flag is still set.
            if (isBusy)
            {
                return;
            }
            isBusy = true;

            string temresult = "API许可证无效！";

            // Shows the license-invalid message when shop sync is disabled, and "SUCCESS！"
            // otherwise.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                MessageBox.Show(" 系统提示：" + temresult);
            }
            else
            {
                MessageBox.Show("SUCCESS！");
            }
        }

        private void SaveShopFilter()
        {
            // Without a logged-in shop there is nothing to save the filter words to.
            if (CurrentLoginInfo == null)
            {
                return;
            }

            CurrentLoginInfo.FilterWords = MenoFiltertext;

            Shop Shopoperation = new Shop();

            Shopoperation.Update(CurrentLoginInfo);
        }

        /// <summary>
        /// One flag turns the download and list-update buttons on or off together.
        /// </summary>
        private void SetTransferButtons(bool temvalue)
        {
            BtnDownloadIsEnabled = temvalue;
            BtnListUpdateEnabled = temvalue;
        }

        private void SetShopListLocked(bool temvalue)
        {
            // Locking the shop list also turns off the download button, so true disables both and
            // false enables both.
            DpShoplistIsEnabled = !temvalue;
            BtnDownloadIsEnabled = !temvalue;
        }
    }

}
