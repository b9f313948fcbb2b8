using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// Order history store. Besides pass-through reads and writes, it maps rows to models, skipping
    /// rows the mapper returns null for. It also copies a live order into a history record inside
    /// the caller's transaction.
    /// </summary>
    public class TradeHistory
    {
        private readonly Zenmetra.DAL.TradeHistory dal = new Zenmetra.DAL.TradeHistory();
        #region ---------- GetListByShopIdentAndType ----------

        /// <summary>
        /// GetTradeListByShopIdentAndType
        /// </summary>
        public List<TradeHistoryInfo> GetListByShopIdentAndType(int shopId)
        {
            return dal.GetListByShopIdentAndType(shopId);
        }

        /// <summary>
        /// GetTradeListByShopIdentAndType
        /// </summary>
        public List<TradeHistoryInfo> GetListByShopIdentAndType(int shopId, string filter)
        {
            return dal.GetListByShopIdentAndType(shopId, filter);
        }

        #endregion ---------- GetListByShopIdentAndType ----------

        #region ---------- Exists ----------

        /// <summary>
        /// is exists
        /// </summary>
        /// <param name="HisTradeId"></param>
        /// <returns></returns>
        public bool Exists(int HisTradeId)
        {
            return dal.Exists(HisTradeId);
        }
        /// <summary>
        ///  is exists
        /// </summary>
        /// <param name="ShopID"></param>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public bool Exists(int ShopID, string TradeNo)
        {
            return dal.Exists(ShopID, TradeNo);
        }

        #endregion ---------- Exists ----------

        #region ---------- Add ----------
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(TradeHistoryInfo model)
        {
            return dal.Add(model);
        }

        #endregion ---------- Add  ----------
        #region ---------- Add ----------
        /// <summary>
        /// Add
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Add(TradeHistoryInfo model,MySqlTransaction trans)
        {
            return dal.Add(model, trans);
        }

        #endregion ---------- Add  ----------

        #region ---------- Update ----------

        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="model"></param>
        public void Update(TradeHistoryInfo model)
        {
            dal.Update(model);
        }
        #endregion

        #region ---------- update ----------
        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="model"></param>
        public void Update(TradeHistoryInfo model, MySqlTransaction trans)
        {
            dal.Update(model, trans);
        }
        #endregion ---------- update ----------

        #region ---------- Model ----------

        /// <summary>
        /// Model
        /// </summary>
        /// <param name="HisTradeId"></param>
        /// <returns></returns>
        public TradeHistoryInfo GetModel(int HisTradeId)
        {
            return dal.GetModel(HisTradeId);
        }

        #endregion ---------- Model ----------

        #region ---------- GetList ----------

        /// <summary>
        /// 获得数据列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }

        #endregion ---------- GetList ----------

        #region ---------- GetModelList ----------

        /// <summary>
        /// Model
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public List<TradeHistoryInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // A null DataSet yields an empty list. A DataSet with no tables still throws at
            // Tables[0], since only the null case is checked.
            if (ds != null)
            {
                return DataTableToList(ds.Tables[0]);
            }
            return new List<TradeHistoryInfo>();
        }

        #endregion ---------- GetModelList ----------

        #region ---------- DataTableToListOld ----------

        /// <summary>
        /// 数据表转化成列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<TradeHistoryInfo> DataTableToListOld(DataTable dt)
        {
            List<TradeHistoryInfo> modelList = new List<TradeHistoryInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                for (int i = 0; i < rowsCount; i++)
                {
                    // Rows for which the older row mapper returns null are dropped, so the list
                    // can be shorter than dt.Rows.Count. A null dt throws NullReferenceException.
                    var model = dal.DataRowToModelOld(dt.Rows[i]);
                    if (model != null)
                    {
                        modelList.Add(model);
                    }
                }
            }
            return modelList;
        }

        public List<TradeHistoryInfo> DataTableToList(DataTable dt)
        {
            List<TradeHistoryInfo> modelList = new List<TradeHistoryInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                for (int i = 0; i < rowsCount; i++)
                {
                    // Same row-skipping rule as DataTableToListOld; only the row mapper differs.
                    var model = dal.DataRowToModel(dt.Rows[i]);
                    if (model != null)
                    {
                        modelList.Add(model);
                    }
                }
            }
            return modelList;
        }

        #endregion ---------- DataTableToListOld ----------

        #region ---------- GetAllList ----------
        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        public DataSet GetAllList()
        {
            return GetList("");
        }

        #endregion ---------- GetAllList ----------

        #region ---------- GetBuyersByShopIdentAndType ----------

        /// <summary>
        /// GetBuyersByShopIdentAndType
        /// </summary>
        /// <returns></returns>
        public List<TradeHistoryInfo> GetBuyersByShopIdentAndType(int shopId, string filter)
        {
            return dal.GetBuyersByShopIdentAndType(shopId, filter);
        }

        #endregion ---------- GetBuyersByShopIdentAndType ----------

        #region ---------- GetTradeCountByShopIdentAndType ----------

        /// <summary>
        /// 根据订单类型和店铺编号查找订单总数
        /// </summary>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public int GetTradeCountByShopIdentAndType(int shopId)
        {
            return dal.GetTradeCountByShopIdentAndType(shopId);
        }
        #endregion ---------- GetTradeCountByShopIdentAndType ----------

        #region ---------- GetTradeHistroyDataTable ----------

        /// <summary>
        /// GetTradeHistroyDataTable
        /// </summary>
        /// <param name="shopId"></param>
        /// <param name="strCondition"></param>
        /// <returns></returns>
        public DataTable GetTradeHistroyDataTable(int shopId, string strCondition)
        {
            return dal.GetTradeHistroyDataTable(shopId, strCondition);
        }

        #endregion ---------- GetTradeHistroyDataTable ----------

        #region ---------- ClearHistoryTrades ----------

        /// <summary>
        ///  根据时间将数据库中的历史订单清理掉
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public void ClearHistoryTrades(DateTime startTime, DateTime endTime)
        {
            dal.ClearHistoryTrades(startTime, endTime);
        }

        #endregion ---------- ClearHistoryTrades ----------

        #region ---------- SaveTradeToHistory ----------
        /// <summary>
        /// SaveOrderInfoToHistory
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int SaveTradeToHistory(TradeInfo model, int memberid, MySqlTransaction trans)
        {
            // Copies a live order into a new history record and writes it in the caller's
            // transaction, so the history row commits or rolls back with the rest of that work. A
            // null model throws NullReferenceException before any write.
            TradeHistoryInfo historymodel = new TradeHistoryInfo();
            // MemberID comes from the argument, not from the order.
            historymodel.MemberID = memberid;
            // TradeId is not copied to the history record.
            historymodel.TradeNo = model.TradeNo;
            historymodel.ShopId = model.ShopId;
            historymodel.ShopType = model.ShopType;
            historymodel.ShopIdent = model.ShopIdent;
            historymodel.BuyerIdent = model.BuyerIdent;
            historymodel.BuyerName = model.BuyerName;
            historymodel.BuyerRemark = model.BuyerRemark;
            historymodel.BuyerEmail = model.BuyerEmail;
            historymodel.ReceiverState = model.ReceiverState;
            historymodel.ReceiverCity = model.ReceiverCity;
            historymodel.ReceiverDistrict = model.ReceiverDistrict;
            historymodel.ReceiverAddress = model.ReceiverAddress;
            historymodel.ReceiverMobile = model.ReceiverMobile;
            historymodel.ReceiverName = model.ReceiverName;
            historymodel.ReceiverPhone = model.ReceiverPhone;
            historymodel.ReceiverZip = model.ReceiverZip;
            historymodel.ComboInfo = model.ComboInfo;
            historymodel.SellerFlag = model.SellerFlag;
            historymodel.SellerRemark = model.SellerRemark;
            historymodel.TradeRemark = model.TradeRemark;
            historymodel.StateInt = model.StateInt;
            historymodel.State = model.State;
            historymodel.StateDesc = model.StateDesc;
            historymodel.Type = model.Type;
            historymodel.TypeDesc = model.TypeDesc;
            historymodel.CreateTime = model.CreateTime;
            historymodel.LastUpdateTime = model.LastUpdateTime;
            historymodel.EndTime = model.EndTime;
            historymodel.PayTime = model.PayTime;
            historymodel.ConsignTime = model.ConsignTime;
            historymodel.InvoiceTitle = model.InvoiceTitle;
            historymodel.InvoiceContent = model.InvoiceContent;
            historymodel.TransportType = model.TransportType;
            historymodel.WuliuId = model.WuliuId;
            historymodel.DiscountFee = model.DiscountFee;
            historymodel.PayFeePoint = model.PayFeePoint;
            historymodel.PayFeeTicket = model.PayFeeTicket;
            historymodel.PayFeeTotal = model.PayFeeTotal;
            historymodel.PostFee = model.PostFee;
            historymodel.TotalCash = model.TotalCash;
            historymodel.SellerRecvRefund = model.SellerRecvRefund;
            historymodel.BuyerRecvRefund = model.BuyerRecvRefund;
            historymodel.GoodsAmount = model.GoodsAmount;
            historymodel.GoodsMoney = model.GoodsMoney;
            historymodel.PrintNo = model.PrintNo;
            historymodel.DlyBillStatus = model.DlyBillStatus;
            historymodel.ShipBillStatus = model.ShipBillStatus;
            historymodel.ShipStatus = model.ShipStatus;
            historymodel.DlyCorpCode = model.DlyCorpCode;
            historymodel.DlyCorp = model.DlyCorp;
            historymodel.DlyBillNo = model.DlyBillNo;
            historymodel.DlyForm = model.DlyForm;
            historymodel.ColorMark = model.ColorMark;
            historymodel.GoodsTitle = model.GoodsTitle;
            historymodel.OrderTaker = model.OrderTaker;
            historymodel.Visible = model.Visible;

            // Not carried over: MergedId, MailnoPosition, PackageCenterCode, PackageCenterName,
            // SendSMSTimes, Source, CodStatus, CodId, RegionId, StepStatus, AuditStatus,
            // IssueStatus, IsCarryOver, DataJson, MGJType, IsSmart, BuyerTaxNo, GoodsSellCode and
            // GoodsAttr. A new TradeInfo field reaches history only if it is copied here.
            historymodel.RefundStatus = model.RefundStatus;
            historymodel.CodFee = model.CodFee;
            historymodel.Memo1 = model.Memo1;
            historymodel.Memo2 = model.Memo2;

            // Returns the data layer's int from the insert.
            return dal.Add(historymodel, trans);
        }
        #endregion

        #region ---------- GetTradeHistoryCount ----------
        /// <summary>
        /// 订单历史记录总数
        /// </summary>
        /// <returns></returns>
        public int GetTradeHistoryCount()
        {
            return dal.GetTradeHistoryCount();
        }

        #endregion ---------- GetTradeHistoryCount ----------

        #region GetMinCreateDateTime ----------

        /// <summary>
        /// GetMinCreateDateTime
        /// </summary>
        /// <returns></returns>
        public string GetMinCreateDateTime()
        {
            // Returned as a string, unlike Trade.GetMinCreateTime, which returns a DateTime.
            return dal.GetMinCreateDateTime();
        }
        #endregion GetMinCreateDateTime
    }
}
