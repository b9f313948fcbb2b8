using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using MySql.Data.MySqlClient;
using System.Linq;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// Business wrapper over the order data layer. Every single-order write path (Add, Update,
    /// UpdateV2, UpdateTrade and their transactional overloads) throws first if the order's TaoBao
    /// buyer fields still look encrypted. The batch Update overloads run the same check on every
    /// item before writing. Add of a list, reads, deletes and print-number updates go straight to
    /// the data layer.
    /// </summary>
    public class Trade
    {
        /// <summary>
        /// One data-layer instance, created once by the static constructor and shared by every
        /// Trade object.
        /// </summary>
        private static readonly Zenmetra.DAL.Trade dal;

        #region ---------- 构造函数 ----------

        /// <summary>
        /// 构造函数
        /// </summary>
        static Trade() 
        { 
            dal = new Zenmetra.DAL.Trade();
        }

        #endregion ---------- 构造函数 ----------

        #region ---------- Exists ----------

        /// <summary>
        /// is exists
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            return dal.Exists();
        }

        #endregion ---------- Exists ----------

        #region ---------- GetTradeIdList ----------

        /// <summary>
        /// 得到订单号列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public List<int> GetTradeIdList(string strWhere)
        {
            return dal.GetTradeIdList(strWhere);
        }

        #endregion ---------- GetTradeIdList ----------

        #region ---------- Exists ----------

        /// <summary>
        /// is exists
        /// </summary>
        /// <param name="TradeId"></param>
        /// <returns></returns>
        public bool Exists(int TradeId)
        {
            return dal.Exists(TradeId);
        }

        #endregion ---------- Exists ----------

        #region ---------- ExistsDlyBillNo ----------

        /// <summary>
        /// 是否 快递单号
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public bool ExistsDlyBillNo(string strWhere)
        {
            return dal.ExistsDlyBillNo(strWhere);
        }

        #endregion ---------- ExistsDlyBillNo ----------

        #region ---------- 是否存在已打印订单 ----------

        /// <summary>
        /// 是否存在已打印订单
        /// </summary>
        /// <param name="day">最近几天</param>
        public bool ExistsPrintedTradeByDays(int day)
        {
            return dal.ExistsPrintedTradeByDays(day);
        }
        #endregion

        #region ---------- Add ----------

        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(TradeInfo model)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            //如果存在,那么执行更新
            if (dal.Exists(model.TradeNo, model.ShopId))
            {
                // Upsert keyed on (TradeNo, ShopId). An encrypted or null model has already thrown
                // above. This calls the data layer directly, so ValidateRepeatTrade does not run
                // and a stored order is updated whatever its state.
                dal.Update(model);
                // The id returned is read back from the stored order. If that order cannot be read,
                // the model's own value is returned.
                var stored = dal.GetByTradeNo(model.ShopId, model.TradeNo);
                return stored != null ? stored.TradeId : model.TradeId;
            }
            else
            {
                // New (TradeNo, ShopId): the id comes from the data layer's insert.
                return dal.Add(model);
            }
        }

        #endregion ---------- Add ----------

        #region ---------- Add ----------
        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(TradeInfo model, MySqlTransaction trans)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            // No existence check on this path. The insert goes straight into the caller's
            // transaction, so a second row for the same TradeNo and shop is left to the data
            // layer.
            return dal.Add(model, trans);
        }

        #endregion ---------- Add ----------

        #region ---------- Add ----------

        /// <summary>
        /// add
        /// </summary>
        /// <param name="tradelist"></param>
        /// <returns></returns>
        public Tuple<int,int> Add(List<TradeInfo> tradelist)
        {
            // This batch path does not run the encrypted-buyer check that the single-order Add
            // overloads apply. The Tuple is returned as the data layer gives it.
            return dal.Add(tradelist);
        }

        #endregion ---------- Add ----------

        #region ---------- MyRegion ----------

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="list"></param>
        public void Update(List<TradeInfo> list)
        {
            // Every item is checked before anything is written, so one encrypted or null order
            // aborts the whole batch and this call writes no rows. Unlike Update(TradeInfo), the
            // repeat-trade skip is not applied per item.
            foreach (var model in list)
            {
                if (IsEncryption(model))
                    throw new Exception("订单未解密");
            }

            dal.Update(list);
        }

        #endregion

        #region ---------- UpdatePrintNo ----------
        
        /// <summary>
        /// UpdatePrintNo
        /// </summary>
        /// <param name="list"></param>
        public void UpdatePrintNo(List<TradeInfo> list)
        {
            dal.UpdatePrintNo(list);
        }

        /// <summary>
        /// UpdatePrintNo V2
        /// </summary>
        /// <param name="list"></param>
        public void UpdatePrintNoV2(List<TradeInfo> list)
        {
            dal.UpdatePrintNoV2(list);
        }

        /// <summary>
        /// 更新并返回错误消息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdatePrintNoForErrMsg(TradeInfo model)
        {
            return dal.UpdatePrintNoForErrMsg(model);
        }

        #endregion ---------- UpdatePrintNo ----------

        #region ---------- UpdatePrintNo ----------
        /// <summary>
        /// UpdatePrintNo
        /// </summary>
        /// <param name="model"></param>
        public bool UpdatePrintNo(TradeInfo model)
        {
            return dal.UpdatePrintNo(model);
        }

        /// <summary>
        /// UpdatePrintNo -V2
        /// </summary>
        /// <param name="model"></param>
        public bool UpdatePrintNoV2(TradeInfo model)
        {
            return dal.UpdatePrintNoV2(model);
        }

        #endregion ---------- UpdatePrintNo ----------

        #region ---------- UpdatePrintStatus ----------

        /// <summary>
        /// UpdatePrintStatus
        /// </summary>
        /// <param name="model"></param>
        public bool UpdatePrintStatus(TradeInfo model)
        {
            return dal.UpdatePrintStatus(model);
        }

        #endregion ---------- UpdatePrintStatus ----------

        #region ---------- Update ----------

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="list"></param>
        public void Update(ObservableCollection<TradeInfo> list)
        {
            // Same all-or-nothing precheck as the List overload. The collection reaches the data
            // layer only if no item is rejected.
            foreach (var model in list)
            {
                if (IsEncryption(model))
                    throw new Exception("订单未解密");
            }

            dal.Update(list);
        }

        #endregion ---------- Update ----------

        #region ---------- ValidateRepeatTrade ----------

        /// <summary>
        /// ValidateRepeatTrade
        /// </summary>
        /// <param name="trade"></param>
        /// <returns></returns>
        public bool ValidateRepeatTrade(TradeInfo trade)
        {
            // Returns true only when the incoming order is still "WAIT_SELLER_SEND_GOODS" and the
            // stored copy of the same (ShopId, TradeNo) is already "WAIT_BUYER_CONFIRM_GOODS" or
            // has ShipStatus 1. The caller then skips the write, so a pending snapshot cannot roll
            // a shipped order back. A null State on either side throws NullReferenceException.
            if (trade.State.Equals("WAIT_SELLER_SEND_GOODS"))
            {
                //查询该订单
                var t = GetByTradeNo(trade.ShopId, trade.TradeNo);
                //1。查询到发货成功 update输入的是待发货，则说明重复订单直接忽略
                if (t != null && (t.State.Equals("WAIT_BUYER_CONFIRM_GOODS") || t.ShipStatus == 1))//如果是发货成功过，忽略
                {
                    // Stored order already shipped: report a repeat so the update is dropped.
                    return true;
                }
            }

            // No stored order, or the incoming state is anything else: not a repeat, so the write
            // goes ahead.
            return false;
        }

        #endregion ---------- ValidateRepeatTrade ----------

        #region ---------- MyRegion ----------

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="model"></param>
        public void Update(TradeInfo model)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            //如果是重复订单那就忽略
            if (ValidateRepeatTrade(model)) return;

            // Order of the guards matters. The encryption check runs first, so an encrypted model
            // throws even when it would have been skipped as a repeat. A repeat returns silently,
            // and the caller is not told that nothing was written.
            dal.Update(model);
        }

        /// <summary>
        /// Update -V2
        /// </summary>
        /// <param name="model"></param>
        public void UpdateV2(TradeInfo model)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            //如果是重复订单那就忽略
            if (ValidateRepeatTrade(model)) return;

            // Same guards as Update; only the data-layer call differs.
            dal.UpdateV2(model);
        }

        #endregion

        #region ---------- UpdateTrade ----------

        public bool UpdateTrade(TradeInfo model)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            // The repeat-trade skip is not applied here, so a pending-state model reaches the data
            // layer even when the stored order has shipped. The bool is the data layer's result.
            return dal.UpdateTrade(model);
        }

        #endregion ---------- UpdateTrade ----------

        #region ---------- Update ----------

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="model"></param>
        public void Update(TradeInfo model, MySqlTransaction trans)
        {
            //check raw trade
            if (IsEncryption(model))
                throw new Exception("订单未解密");

            //如果是重复订单那就忽略
            if (ValidateRepeatTrade(model)) return;

            // Same guards as Update(TradeInfo). Only the write takes the caller's transaction; the
            // repeat lookup through GetByTradeNo takes none.
            dal.Update(model, trans);
        }
        
        #endregion ---------- Update ----------

        #region ---------- UpdateIssueStatus ----------

        /// <summary>
        /// 修改问题类型
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="tradeNo"></param>
        /// <param name="issueStatus"></param>
        /// <returns></returns>
        public bool UpdateIssueStatus(int shopId, string tradeNo, TradeIssueStatus issueStatus)
        {
            return dal.UpdateIssueStatus(shopId, tradeNo, issueStatus);
        }

        #endregion ---------- UpdateIssueStatus ----------

        #region ---------- GetPartialByTradeId ----------
        
        /// <summary>
        /// 获取部分字段
        /// </summary>
        public TradeInfo GetPartialByTradeId(long tradeId)
        {
            return dal.GetPartialByTradeId(tradeId);
        }
        
        #endregion ---------- GetPartialByTradeId ----------

        #region ---------- GetCompleteByTradeId ----------
        
        /// <summary>
        /// 获取全部字段
        /// </summary>
        public TradeInfo GetCompleteByTradeId(long tradeId)
        {
            return dal.GetCompleteByTradeId(tradeId);
        }
        
        #endregion ---------- GetCompleteByTradeId ----------
        
        #region ---------- MyRegion ----------

        /// <summary>
        /// GetTradeIdListByMergedId
        /// </summary>
        /// <param name="mergedId"></param>
        /// <returns></returns>
        public List<int> GetTradeIdsByMergedId(long mergedId)
        {
            return dal.GetTradeIdsByMergedId(mergedId);
        }

        #endregion

        #region ---------- UpdateTradeMergedId ----------

        /// <summary>
        /// UpdateTradeMergedId
        /// </summary>
        /// <param name="model"></param>
        public void UpdateTradeMergedId(TradeInfo model, MySqlTransaction trans)
        {
            dal.UpdateTradeMergedId(model, trans);
        }

        #endregion ---------- UpdateTradeMergedId ----------
        
        #region ---------- GetByTradeNo ----------

        /// <summary>
        /// 从原始订单根据原始TradeNo获取原始订单
        /// </summary>
        public TradeInfo GetByTradeNo(int shopId, string tradeNo)
        {
            return dal.GetByTradeNo(shopId, tradeNo);
        }
        
        #endregion ---------- GetByTradeNo ----------

        #region ---------- Delete ----------

        /// <summary>
        /// Delete the specified tradeId
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public int Delete(int tradeId)
        {
            // false selects the plain delete in the shared data-layer call. VirtualDelete passes
            // true for the 假删除 variant, which RevertDelete is the counterpart of.
            return dal.Delete(tradeId, false);
        }

        #endregion ---------- Delete ----------

        #region ---------- Delete ----------

        /// <summary>
        /// Delete the specified multiple tradeIds
        /// </summary>
        /// <param name="tradeIds"></param>
        /// <returns></returns>
        public bool Delete(int[] tradeIds)
        {
            return dal.Delete(tradeIds, false);
        }

        #endregion ---------- Delete ----------

        #region ---------- Delete ----------

        /// <summary>
        /// 假删除一条数据
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public int VirtualDelete(int tradeId)
        {
            return dal.Delete(tradeId, true);
        }

        #endregion ---------- Delete ----------

        #region ---------- Delete ----------
        /// <summary>
        /// 假删除多条数据
        /// </summary>
        /// <param name="tradeIds">订单id集合</param>
        /// <returns></returns>
        public bool VirtualDelete(int[] tradeIds)
        {
            return dal.Delete(tradeIds, true);
        }
        #endregion ---------- Delete ----------

        #region ---------- RevertDelete ----------
        /// <summary>
        /// 恢复假删除多条数据
        /// </summary>
        /// <param name="tradeIds">订单id集合</param>
        /// <returns></returns>
        public bool RevertDelete(int[] tradeIds)
        {
            return dal.RevertDelete(tradeIds);
        }

        #endregion ---------- Delete ----------
        
        #region ---------- Model ----------

        /// <summary>
        /// Model
        /// </summary>
        /// <param name="TradeId"></param>
        /// <returns></returns>
        public TradeInfo GetModel(int TradeId)
        {
            return dal.GetModel(TradeId);
        }

        #endregion ---------- Model ----------

        #region ---------- GetModelList ----------

        /// <summary>
        /// 普通订单查询
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public List<TradeInfo> GetModelList(string strWhere, bool isContainOrders = false, string limit = "", SMSType smsType = SMSType.UnSend)
        {
            // Returns an empty list, never null, when the data layer yields no DataSet or one
            // without tables.
            List<TradeInfo> tList = new List<TradeInfo>();
            DataSet ds = dal.GetList(strWhere, isContainOrders, limit, smsType);
            if (ds != null && ds.Tables.Count > 0)
            {
                // DataTableToList reads its tables by name, so having some table is not enough:
                // both "Trade" and "Order" must be present.
                tList = DataTableToList(ds);
            }
            return tList;
        }

        #endregion ---------- GetModelList ----------

        #region ---------- GetModelList ----------

        /// <summary>
        /// GetTradeList
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public List<TradeInfo> GetTradeList(string strWhere)
        {
            return dal.GetTradeList(strWhere);
        }

        #endregion ---------- GetModelList ----------

        #region ---------- GetTradeCount ----------

        /// <summary>
        /// 计算已发送的行数
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public int GetTradeCount(string strWhere,bool hasSent, SMSType smsType = SMSType.UnSend)
        {
            return dal.GetTradeCount(strWhere,hasSent,smsType);
        }

        public int GetTradeCount(string strWhere)
        {
            return dal.GetTradeCount(strWhere);
        }

        #endregion ---------- GetTradeCount ----------

        #region ---------- DataTableToList ----------

        /// <summary>
        /// DataSetToList
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public List<TradeInfo> DataTableToList(DataSet ds)
        {
            // Precondition: ds holds tables named "Trade" and "Order". A missing one is null here
            // and throws NullReferenceException when first used; for "Order" that happens only
            // once a trade row exists.
            var dt = ds.Tables["Trade"];
            var ot = ds.Tables["Order"];

            List<TradeInfo> modelList = new List<TradeInfo>();
            int rowsCount = dt.Rows.Count;

            if (rowsCount > 0)
            {
                for (int i = 0; i < rowsCount; i++)
                {
                    TradeInfo model = new TradeInfo();
                    // DBNull.ToString() returns String.Empty, so the empty-text checks below leave
                    // the model's default for NULL columns. Non-empty text that is not an integer
                    // still throws FormatException from int.Parse.
                    if (dt.Rows[i]["TradeId"].ToString() != "")
                    {
                        model.TradeId = int.Parse(dt.Rows[i]["TradeId"].ToString());
                    }
                    model.MergedId = Utility.MySqlHelperUtil.GetInt64(dt.Rows[i], "MergedId");
                    model.TradeNo = dt.Rows[i]["TradeNo"].ToString();
                    model.ShopType = dt.Rows[i]["ShopType"].ToString();
                    
                    model.ShopIdent = dt.Rows[i]["ShopIdent"].ToString();
                    model.BuyerIdent = dt.Rows[i]["BuyerIdent"].ToString();
                    model.BuyerName = dt.Rows[i]["BuyerName"].ToString();
                    model.BuyerRemark = dt.Rows[i]["BuyerRemark"].ToString();
                    model.ReceiverState = dt.Rows[i]["ReceiverState"].ToString();
                    model.ReceiverCity = dt.Rows[i]["ReceiverCity"].ToString();

                    model.ReceiverDistrict = dt.Rows[i]["ReceiverDistrict"].ToString();
                    model.ReceiverAddress = dt.Rows[i]["ReceiverAddress"].ToString();
                    model.ReceiverMobile = dt.Rows[i]["ReceiverMobile"].ToString();
                    model.ReceiverName = dt.Rows[i]["ReceiverName"].ToString();
                    model.ReceiverPhone = dt.Rows[i]["ReceiverPhone"].ToString();
                    model.ReceiverZip = dt.Rows[i]["ReceiverZip"].ToString();
                    model.ComboInfo = dt.Rows[i]["ComboInfo"].ToString();
                    if (dt.Rows[i]["SellerFlag"].ToString() != "")
                    {
                        model.SellerFlag = int.Parse(dt.Rows[i]["SellerFlag"].ToString());
                    }
                    model.SellerRemark = dt.Rows[i]["SellerRemark"].ToString();
                    model.TradeRemark = dt.Rows[i]["TradeRemark"].ToString();
                    model.State = dt.Rows[i]["State"].ToString();
                    model.StateInt = Utility.MySqlHelperUtil.GetInt(dt.Rows[i], "StateInt");
                    model.StateDesc = dt.Rows[i]["StateDesc"].ToString();
                    model.Type = dt.Rows[i]["Type"].ToString();
                    model.TypeDesc = dt.Rows[i]["TypeDesc"].ToString();
                    model.CreateTime = Utility.MySqlHelperUtil.GetDateTime(dt.Rows[i], "CreateTime", ConstInfo.MySqlMaxDate);
                    model.LastUpdateTime = Utility.MySqlHelperUtil.GetDateTime(dt.Rows[i], "LastUpdateTime", ConstInfo.MySqlMaxDate);
                    model.EndTime = Utility.MySqlHelperUtil.GetDateTime(dt.Rows[i], "EndTime", ConstInfo.MySqlMaxDate);
                    model.PayTime = Utility.MySqlHelperUtil.GetDateTime(dt.Rows[i], "PayTime", ConstInfo.MySqlMaxDate);
                    model.ConsignTime = Utility.MySqlHelperUtil.GetDateTime(dt.Rows[i], "ConsignTime", ConstInfo.MySqlMaxDate);
                    model.InvoiceTitle = dt.Rows[i]["InvoiceTitle"].ToString();
                    model.InvoiceContent = dt.Rows[i]["InvoiceContent"].ToString();
                    model.TransportType = dt.Rows[i]["TransportType"].ToString();
                    model.WuliuId = dt.Rows[i]["WuliuId"].ToString();
                    model.DiscountFee = Convert.ToDouble(dt.Rows[i]["DiscountFee"].ToString());
                    model.PayFeePoint = Convert.ToDouble(dt.Rows[i]["PayFeePoint"].ToString());
                    model.PayFeeTicket = Convert.ToDouble(dt.Rows[i]["PayFeeTicket"].ToString());
                    model.PayFeeTotal = Convert.ToDouble(dt.Rows[i]["PayFeeTotal"].ToString());
                    model.PostFee = Convert.ToDouble(dt.Rows[i]["PostFee"].ToString());
                    model.TotalCash = Convert.ToDouble(dt.Rows[i]["TotalCash"].ToString());
                    model.SellerRecvRefund = Convert.ToDouble(dt.Rows[i]["SellerRecvRefund"].ToString());
                    if (dt.Rows[i]["BuyerRecvRefund"].ToString() != "")
                    {
                        model.BuyerRecvRefund = double.Parse(dt.Rows[i]["BuyerRecvRefund"].ToString());
                    }
                    if (dt.Rows[i]["GoodsAmount"].ToString() != "")
                    {
                        model.GoodsAmount = int.Parse(dt.Rows[i]["GoodsAmount"].ToString());
                    }
                    model.PrintNo = dt.Rows[i]["PrintNo"].ToString();
                    if (dt.Rows[i]["DlyBillStatus"].ToString() != "")
                    {
                        model.DlyBillStatus = int.Parse(dt.Rows[i]["DlyBillStatus"].ToString());
                    }
                    if (dt.Rows[i]["ShipBillStatus"].ToString() != "")
                    {
                        model.ShipBillStatus = int.Parse(dt.Rows[i]["ShipBillStatus"].ToString());
                    }
                    if (dt.Rows[i]["ShipStatus"].ToString() != "")
                    {
                        model.ShipStatus = int.Parse(dt.Rows[i]["ShipStatus"].ToString());
                    }
                    model.DlyCorpCode = dt.Rows[i]["DlyCorpCode"].ToString();
                    model.DlyCorp = dt.Rows[i]["DlyCorp"].ToString();
                    model.DlyBillNo = dt.Rows[i]["DlyBillNo"].ToString();
                    model.MailnoPosition = dt.Rows[i]["MailnoPosition"].ToString();
                    model.PackageCenterCode = dt.Rows[i]["PackageCenterCode"].ToString();
                    model.PackageCenterName = dt.Rows[i]["PackageCenterName"].ToString();
                    model.DlyForm = dt.Rows[i]["DlyForm"].ToString();
                    if (dt.Rows[i]["ColorMark"].ToString() != "")
                    {
                        model.ColorMark = int.Parse(dt.Rows[i]["ColorMark"].ToString());
                    }
                    model.GoodsTitle = dt.Rows[i]["GoodsTitle"].ToString();
                    if (dt.Rows[i]["OrderTaker"].ToString() != "")
                    {
                        model.OrderTaker = dt.Rows[i]["OrderTaker"].ToString();
                    }
                    // Visible is converted without a NULL check; a NULL here throws
                    // InvalidCastException from Convert.ToBoolean.
                    model.Visible = Convert.ToBoolean(dt.Rows[i]["Visible"]);
                    model.BuyerEmail = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "BuyerEmail");
                    model.GoodsMoney = Utility.MySqlHelperUtil.GetDouble(dt.Rows[i], "GoodsMoney");
                    model.RefundStatus = Utility.MySqlHelperUtil.GetInt(dt.Rows[i], "RefundStatus");
                    // Tested against DBNull rather than empty text, so the model keeps its default
                    // when the column is NULL.
                    if (dt.Rows[i]["SendSMSTimes"] != DBNull.Value)
                    {
                        model.SendSMSTimes = Convert.ToInt32(dt.Rows[i]["SendSMSTimes"]);
                    }
                    model.CodFee = Utility.MySqlHelperUtil.GetDouble(dt.Rows[i], "CodFee");
                    model.Memo1 = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "Memo1");
                    model.Memo2 = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "Memo2");
                    model.Source = Utility.MySqlHelperUtil.GetInt16(dt.Rows[i], "Source");
                    model.CodStatus = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "CodStatus");
                    model.CodId = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "CodId");
                    model.RegionId = Utility.MySqlHelperUtil.GetInt64(dt.Rows[i], "RegionId");
                    model.ShopId = Utility.MySqlHelperUtil.GetInt(dt.Rows[i], "ShopId");
                    model.StepStatus = Utility.MySqlHelperUtil.GetByte(dt.Rows[i], "StepStatus");
                    model.AuditStatus = Utility.MySqlHelperUtil.GetByte(dt.Rows[i], "AuditStatus");
                    model.IssueStatus = Utility.MySqlHelperUtil.GetByte(dt.Rows[i], "IssueStatus");
                    model.IsCarryOver = Utility.MySqlHelperUtil.GetBoolean(dt.Rows[i], "IsCarryOver", false);
                    model.DataJson = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "DataJson");
                    model.MGJType = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "MGJType");
                    model.IsSmart = Utility.MySqlHelperUtil.GetBoolean(dt.Rows[i], "IsSmart", false);
                    model.BuyerTaxNo = Utility.MySqlHelperUtil.GetString(dt.Rows[i], "BuyerTaxNo");
                    modelList.Add(model);

                    // When the "Order" table has no rows at all, the goods fields are left
                    // untouched rather than set to "".
                    if (ot.Rows.Count > 0)
                    {
                        // Matches order rows on the TradeId parsed above. A trade row with an
                        // empty TradeId keeps the model's default id and is matched on that value.
                        var rows = ot.Select(string.Format("TradeId={0}", model.TradeId));
                        model.GoodsSellCode = "";
                        model.GoodsAttr = "";
                        foreach (var row in rows)
                        {
                            // Each value is prefixed with the full-width "；", and the single
                            // leading separator is cut below. Example: SellCode rows "A1" and "B2"
                            // give "；A1；B2", then "A1；B2". An empty value still adds a separator:
                            // "A1" and "" give "A1；".
                            model.GoodsSellCode += "；" + Utility.MySqlHelperUtil.GetString(row, "SellCode");
                            model.GoodsAttr += "；" + Utility.MySqlHelperUtil.GetString(row, "StockAttr");
                        }
                        // Length is above zero only when at least one order row matched; with no
                        // match both fields stay "".
                        if (model.GoodsSellCode.Length > 0)
                            model.GoodsSellCode = model.GoodsSellCode.Substring(1);
                        if (model.GoodsAttr.Length > 0)
                            model.GoodsAttr = model.GoodsAttr.Substring(1);
                    }
                }
            }
            return modelList;
        }

        #endregion ---------- DataTableToList ----------

        #region ---------- GetTradeCount ----------

        /// <summary>
        /// 获取原始订单总数量
        /// </summary>
        /// <returns></returns>
        public int GetTradeCount()
        {
            return dal.GetTradeCount();
        }

        #endregion ---------- GetTradeCount ----------

        #region ---------- GetMinCreateTime ----------

        /// <summary>
        /// 获取最早的订单创建时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetMinCreateTime()
        {
            return dal.GetMinCreateTime();
        }

        #endregion ---------- GetMinCreateTime ----------

        #region ---------- CleanWorkingTrades ----------

        /// <summary>
        /// CleanWorkingTrades
        /// </summary>
        /// <param name="isClear"></param>
        public void CleanWorkingTrades(bool isClear)
        {
            // With isClear false, the clean runs only when the data layer reports finished trades.
            // With true it runs without that check, and the flag is passed on.
            if (isClear || dal.ExistsFinished())
            {
                dal.CleanWorkingTrades(isClear);
            }
        }

        #endregion ---------- CleanWorkingTrades ----------

        #region ---------- CleanTrades ----------

        /// <summary>
        /// CleanTrades
        /// </summary>
        public void CleanTrades(MySqlTransaction trans, TradeInfo tradeInfo)
        {
            dal.CleanTrades(trans, tradeInfo);
        }
        
        /// <summary>
        /// CleanTrades
        /// </summary>
        public void CleanTrades(TradeInfo tradeInfo)
        {
            dal.CleanTrades(tradeInfo);
        }

        /// <summary>
        /// CleanTrades
        /// </summary>
        public void CleanTrades(string strExpireTime)
        {
            dal.CleanTrades(strExpireTime);
        }

        #endregion ---------- CleanTrades ----------

        #region ---------- UpdateTradeIsCarryOver ----------

        /// <summary>
        /// UpdateTradeIsCarryOver
        /// </summary>
        public void UpdateTradeIsCarryOver(TradeInfo model, MySqlTransaction trans)
        {
            dal.UpdateTradeIsCarryOver(model, trans);
        }
       
        #endregion ---------- UpdateTradeIsCarryOver ----------

        #region GetCityCode

        /// <summary>
        /// 省市区code
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public string GetCityCode(string where)
        {
            return dal.GetCityCode(where);
        }

        #endregion

        #region ---------- IsEncryption ----------

        /// <summary>
        /// 判断解密
        /// </summary>
        /// <param name="tradeInfo"></param>
        /// <returns></returns>
        private bool IsEncryption(TradeInfo tradeInfo)
        {
            // A null order counts as encrypted, so every write guard rejects null with the same
            // "订单未解密" exception instead of a NullReferenceException.
            if (tradeInfo == null) return true;
            
            //只限制淘宝平台
            if (!tradeInfo.ShopType.Equals("TaoBao")) return false;

            //解密BuyerIdent
            if (!string.IsNullOrWhiteSpace(tradeInfo.BuyerIdent))
            {
                // Only shops whose ShopType is exactly "TaoBao" are tested; a null ShopType throws
                // NullReferenceException above. BuyerIdent counts as encrypted when it contains
                // '~' and is longer than 10 characters. An 11-character value with a '~' is
                // rejected; a 10-character one passes.
                if (tradeInfo.BuyerIdent.Contains("~") && tradeInfo.BuyerIdent.Length > 10)
                    return true;
            }

            //解密ReceiverName
            if (!string.IsNullOrWhiteSpace(tradeInfo.ReceiverName))
            {
                // Split('~').Length > 1 holds exactly when the name contains a '~'. The name must
                // also exceed 24 characters, so a 24-character name with a '~' passes.
                if (tradeInfo.ReceiverName.Split('~').Length > 1 && tradeInfo.ReceiverName.Length > 24)
                    return true;
            }

            //解密ReceiverMobile
            if (!string.IsNullOrWhiteSpace(tradeInfo.ReceiverMobile))
            {
                // Any '$' in the mobile number counts as encrypted, whatever the length.
                if (tradeInfo.ReceiverMobile.Contains("$"))
                    return true;
            }

            // Blank fields are skipped above, so an order with all three fields empty passes.
            return false;
        }

        #endregion ---------- IsEncryption ----------
    }
}
