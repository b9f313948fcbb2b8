/*
 * Collects goods from two marketplace APIs and writes the collected J* wares into the local goods
 * store. The loaders fetch one page per call and call themselves for the next page, keyed by the
 * shared currentPage counter, which each resets to 1 when paging stops. J* wares go into
 * cachedWares and Pdd goods into PendingGoods, each appended while holding a lock on that list.
 * SaveWareGoods then reads cachedWares and upserts each ware, so it has to run after a J* loader
 * has filled that list.
 */
using JdSdk;
using JdSdk.Domain.Ware;
using JdSdk.Request.Ware;
using JdSdk.Response.Ware;
using log4net;
using MySql.Data.MySqlClient;
using PddServices;
using Serialization;
using System.Collections.Generic;
using System.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public partial class GoodsShortNameViewModel:ZenmetraViewModel
    {
        /// <summary>
        /// 将已读取的商品分批（每批最多300条）写入商品库
        /// </summary>
        private void SaveWareGoods()
        {
            // One Goods instance serves every batch; the other locals are reused on each pass of
            // the loops below.
            Goods goodsBll = new Goods();
            Queue<Ware> wareQueue = new Queue<Ware>();
            List<Ware> batch = null;
            MySqlTransaction transaction = null;
            GoodsInfo goods = null;
            string itemCode = null;
            bool isNew = false;

            // Copying into a queue lets the batches be drained in order while cachedWares itself
            // stays unchanged.
            foreach (Ware ware in cachedWares)
            {
                wareQueue.Enqueue(ware);
            }

            while (wareQueue.Count > 0)
            {
                batch = new List<Ware>();
                // Takes up to 300 wares per batch; for example 650 cached wares give batches of
                // 300, 300 and 50, each with its own transaction.
                for (int i = 0; wareQueue.Count > 0 && i < 300; i++)
                {
                    batch.Add(wareQueue.Dequeue());
                }

                // If any write throws, Commit is skipped, the exception leaves the method after
                // the finally block, and later batches are never processed, while batches already
                // committed stay saved.
                transaction = BeginDbTransaction();
                try
                {
                    foreach (Ware ware in batch)
                    {
                        // Reset for every ware because the flag is reused across the loop.
                        isNew = false;
                        itemCode = ware.WareId.ToString();
                        // Existing goods are found by the current shop id plus the ware id as
                        // text, which also becomes the stored item code.
                        goods = LoadGoodsModel(goodsBll, GetShopId(CurrentLoginInfo), itemCode);
                        if (goods != null)
                        {
                            // An existing record keeps its current short name, passed through
                            // ForwardToHelper with MenoFiltertext; a new record builds its short
                            // name from the ware title instead.
                            SetGoodsShortName(goods, ForwardToHelper(MenoFiltertext, GetGoodsShortName(goods)));
                        }
                        else
                        {
                            isNew = true;
                            goods = new GoodsInfo();
                            SetGoodsShortName(goods, ForwardToHelper(MenoFiltertext, ware.Title));
                        }
                        // These fields are overwritten on both paths, so an existing record picks
                        // up the latest title, status and picture.
                        SetShopId(goods, GetShopId(CurrentLoginInfo));
                        SetOriginalName(goods, ware.Title);
                        SetItemCode(goods, itemCode);
                        SetGoodsShopIdent(goods, GetShopIdent(CurrentLoginInfo));
                        SetGoodsState(goods, MapStatusCode(ware.WareStatus));
                        // A missing logo is stored as an empty string.
                        SetGoodsPicture(goods, ware.Logo ?? "");
                        if (!isNew)
                        {
                            UpdateGoodsInTransaction(goodsBll, goods, transaction);
                        }
                        else
                        {
                            AddGoodsInTransaction(goodsBll, goods, transaction);
                        }
                    }
                    transaction.Commit();
                }
                finally
                {
                    // The connection is closed and the transaction disposed on every path.
                    if (transaction != null)
                    {
                        // Runs on success and failure alike, closing the connection before
                        // disposing the transaction.
                        transaction.Connection.Close();
                        transaction.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 将商品状态字符串转换为商品状态值
        /// </summary>
        /// <param name="status">商品状态字符串</param>
        /// <returns>商品状态值</returns>
        private int MapStatusCode(string status)
        {
            // Compares the status text with strings from LoadString; for example a status equal to
            // LoadString(285198) gives 3, and a null or unmatched status gives 4.
            int state = 0;
            string s = status;

            if (s == null)
            {
                state = 4;
            }
            else if (s == LoadString(285102) || s == LoadString(285122) || s == LoadString(285154))
            {
                state = 1;
            }
            else if (s == LoadString(285180))
            {
                state = 0;
            }
            else if (s == LoadString(285198))
            {
                state = 3;
            }
            else
            {
                state = 4;
            }
            return state;
        }


        #region J*Api
        /// <summary>
        /// 获取所有J*下架商品信息的列表
        /// </summary>
        private void LoadDelistedWares(LoginInfo loginInfo)
        {
            WareDelistingGetRequest request = null;//接口请求
            WareDelistingGetResponse response = null;//接口返回内容
            bool lockTaken = false;
            bool go = true;
            List<Ware> users = null;
            int nSum = 0;//当前已读商品数
            int? totalCount = null;//总商品数

            // Requests the page given by currentPage; the page size string must parse as an
            // integer, because it is read back with int.Parse below.
            request = new WareDelistingGetRequest();
            request.PageIndex = currentPage.ToString();
            request.PageSize = LoadString(285224);
            response = JdClient.Execute<WareDelistingGetResponse>(request, loginInfo.SessionKey);
            if (!IsJdResponseError(response))
            {
                try
                {

                    //开启独占锁
                    Monitor.Enter(users = this.cachedWares, ref lockTaken);
                    this.cachedWares.AddRange(response.WareInfos);
                    //释放独占锁
                }
                finally
                {
                    // go is reused here to mean that the lock was not taken.
                    go = !lockTaken;
                    if (!go)
                    {
                        Monitor.Exit(users);
                    }
                }
                this.LabinforBinding =string.Format("当前商品S*页码 - {0}", currentPage);
            }
            else
            {
                this.LabinforBinding = string.Format(LoadString(285232), GetJdErrorMessage(response));
                logger.Error(string.Format("S*Api Code is {0}. {1}did not get responsed", GetJdErrorCode(response), GetJdErrorMessage(response)));
            }
            // Items read so far are page times page size; for example page 3 with size 100 gives
            // 300, so a Total of 250 stops paging, and a null Total also stops because the lifted
            // comparison is false.
            nSum = currentPage * int.Parse(request.PageSize);
            totalCount = response.Total;
            go = totalCount > nSum;
            if (go)
            {
                currentPage++;
                // Each further page adds one level of recursion, and the final reset leaves
                // currentPage at 1 for the next load.
                LoadDelistedWares(loginInfo);
            }
            else
            {
                currentPage = 1;
            }


        }
        /// <summary>
        /// 获取所有J*在架商品信息的列表
        /// </summary>
        private void LoadListedWares(LoginInfo loginInfo)
        {
            WareListingGetRequest request = null;//接口请求
            WareListingGetResponse response = null;//接口返回内容
            bool lockTaken = false;
            bool go = true;
            List<Ware> users = null;
            int nSum = 0;//当前已读商品数
            int? totalCount = null;//总商品数

            // Uses the same paging and locking as LoadDelistedWares, but sends the listing
            // request.
            request = new WareListingGetRequest();
            request.PageIndex =currentPage.ToString();
            request.PageSize = LoadString(285224);
            response = JdClient.Execute<WareListingGetResponse>(request, loginInfo.SessionKey);
            if (!IsJdResponseError(response))
            {
                try
                {
                    //开启独占锁
                    Monitor.Enter(users = this.cachedWares, ref lockTaken);
                    this.cachedWares.AddRange(response.WareInfos);
                    //释放独占锁
                }
                finally
                {
                    go = !lockTaken;
                    if (!go)
                    {
                        Monitor.Exit(users);
                    }
                }
                this.LabinforBinding = string.Format("当前商品J*页码 - {0}", currentPage);
            }
            else
            {
                this.LabinforBinding = string.Format(LoadString(285510), GetJdErrorMessage(response));
                logger.Error(string.Format("J*Api Code is {0}. {1}did not get responsed", GetJdErrorCode(response), GetJdErrorMessage(response)));
            }
            // Stops once currentPage times the page size reaches the reported Total.
            nSum = currentPage * int.Parse(request.PageSize);
            totalCount = response.Total;
            go = totalCount > nSum;
            if (go)
            {
                currentPage++;
                // Recurses for the next page; the reset to 1 in the else branch prepares for the
                // next load.
                LoadListedWares(loginInfo);
            }
            else
            {
                currentPage = 1;
            }




        }
        #endregion

        #region Pdd
        /// <summary>
        /// 查询拼多多全店商品的方法
        /// </summary>
        private void LoadPddGoods(LoginInfo loginInfo)
        {
            ApiResult<string> apiResult= null;
            PddResponse ret = null;
            bool lockTaken = false;
            bool go = true;
            List<PddGoods> users = null;

            // Asks for page currentPage with 80 goods per page, passing the refreshed access
            // token, the session key and the seller id.
            apiResult = ZenmetraApiService.RetrySendCreateRecord(SellerSessionSync.SellerSessionRefresher.GetAccessToken(), loginInfo.SessionKey, PrintDlyAndInvoiceViewModel.GetSellerId(loginInfo), currentPage, 80);
            if (GetApiResultSuccess(apiResult))
            {
                // The API returns its payload as a string in data, which is decoded into a
                // PddResponse.
                ret = PayloadDecoder.DeserializePayload<PddResponse>(apiResult.data);
                try
                {
                    //开启独占锁
                    Monitor.Enter(users = this.PendingGoods, ref lockTaken);
                    // Only a non-empty goods list is appended, and this happens while PendingGoods
                    // is locked.
                    if (ret != null && ret.goods_basic_detail_list_get_response != null && ret.goods_basic_detail_list_get_response.goods_list != null && ret.goods_basic_detail_list_get_response.goods_list.Count > 0)
                    {
                        this.PendingGoods.AddRange(ret.goods_basic_detail_list_get_response.goods_list);
                    }
                    //释放独占锁
                }
                finally
                {
                    go = !lockTaken;
                    if (!go)
                    {
                        Monitor.Exit(users);
                    }
                }
                // The status label shows the page just read.
                this.LabinforBinding = string.Format("当前商品拼多多页码 - {0}", currentPage);
            }
            else
            {
                this.LabinforBinding = string.Format(LoadString(285510), global::App.Dashboard.MainWindowViewModel.GetApiResultMessage(apiResult));
                logger.Error(string.Format("Error, {0}did not get responsed", TaobaoTradeSync.DeliveryFormFilter.GetApiResultCode(apiResult), global::App.Dashboard.MainWindowViewModel.GetApiResultMessage(apiResult)));
            }
            // Continues while currentPage times 80 is below total_count; for example a total of
            // 170 reads pages 1, 2 and 3 and stops after page 3 because 240 is at least 170, while
            // a failed or empty response stops at once.
            go = ret != null && ret.goods_basic_detail_list_get_response != null && !(currentPage * 80 >= ret.goods_basic_detail_list_get_response.total_count);
            if (go)
            {
                currentPage++;
                // Each page recurses once, and the else branch resets currentPage to 1.
                LoadPddGoods(loginInfo);
            }
            else
            {
                currentPage = 1;
            }
        }
        #endregion
    }
}
