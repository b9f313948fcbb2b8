/*
 * Business layer for history copies of order lines. Simple calls forward to a DAL instance owned
 * by each object, and the list methods map DataTable rows through the DAL. SaveOrderToHistory has
 * its own logic: it reads a trade's current orders through the Order business class and writes a
 * copy of each into the history detail table under the given history trade id, inside the caller's
 * transaction.
 */
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// OrderHistory
    /// </summary>
    public class OrderHistory
    {
        /// <summary>
        /// Not static: each OrderHistory object creates its own data-access object.
        /// </summary>
        private readonly Zenmetra.DAL.OrderHistory dal = new DAL.OrderHistory();
        /// <summary>
        /// HisTradeId selects the details of one history trade.
        /// </summary>
        public List<OrderHistoryInfo> GetTradeDetailsByTradeId(int HisTradeId)
        {
           return dal.GetTradeDetailsByTradeId(HisTradeId);
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int OrderId)
        {
            return dal.Exists(OrderId);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.OrderHistoryInfo model)
        {
            return dal.Add(model);
        }
        /// <summary>
        /// Writes inside the caller's transaction and returns nothing, unlike the int-returning Add
        /// above.
        /// </summary>
        public void Add(OrderHistoryInfo model, MySqlTransaction trans)
        {
            dal.Add(model, trans);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.OrderHistoryInfo model)
        {
            dal.Update(model);
        }

        public void Update(OrderHistoryInfo model, MySqlTransaction trans)
        {
            dal.Update(model, trans);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrderId)
        {
            
            dal.Delete(OrderId);
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.OrderHistoryInfo GetModel(int OrderId)
        {
            
            return dal.GetModel(OrderId);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return dal.GetList(strWhere);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<Zenmetra.Models.OrderHistoryInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Uses DataTableToList, not DataTableToListOld, and reads only the first table.
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 把DataTable转换成List
        /// </summary>
        public List<Zenmetra.Models.OrderHistoryInfo> DataTableToListOld(DataTable dt)
        {
            List<Zenmetra.Models.OrderHistoryInfo> modelList = new List<Zenmetra.Models.OrderHistoryInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.OrderHistoryInfo model;
                for (int i = 0; i < rowsCount; i++)
                {
                    // Same loop as DataTableToList, but rows are mapped through the DAL's
                    // DataRowToModelOld; null results are skipped.
                    model = dal.DataRowToModelOld(dt.Rows[i]);
                    if (model != null)
                    {
                        modelList.Add(model);
                    }
                }
            }
            return modelList;
        }

        public List<Zenmetra.Models.OrderHistoryInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.OrderHistoryInfo> modelList = new List<Zenmetra.Models.OrderHistoryInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.OrderHistoryInfo model;
                for (int i = 0; i < rowsCount; i++)
                {
                    // Rows the DAL maps to null are skipped, so the list may be shorter than the
                    // table.
                    model = dal.DataRowToModel(dt.Rows[i]);
                    if (model != null)
                    {
                        modelList.Add(model);
                    }
                }
            }
            return modelList;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAll()
        {
            // Passes an empty condition to GetList.
            return GetList("");
        }

        public void SaveOrderToHistory(TradeInfo model,int hisTradeId,MySqlTransaction trans)
        {
            // A new Order object is created on each call; its DAL is static, so the lookup uses
            // the same Order data access as elsewhere.
            Order orderBll = new Order();

            // The read takes no transaction argument, so only the inserts below run in trans;
            // GetModelList returns null when it finds no DataSet or table.
            List<OrderInfo> orderList = orderBll.GetModelList(string.Format("TradeId = {0}", model.TradeId));

            foreach (var orderInfo in orderList)
            {
                //数据插入历史交易详情表
                OrderHistoryInfo historyModel = new OrderHistoryInfo();
                // Each copy is tied to hisTradeId, and OrderId and TradeId are not copied. For
                // example, an order of trade 12 saved with hisTradeId 40 carries HisTradeId 40 and
                // no link to trade 12.
                historyModel.HisTradeId = hisTradeId;
                historyModel.OrderNo = orderInfo.OrderNo;
                historyModel.ItemCode = orderInfo.ItemCode;
                historyModel.SellCode = orderInfo.SellCode;
                historyModel.StockCode = orderInfo.StockCode;
                historyModel.StockAttr = orderInfo.StockAttr;
                historyModel.ItemName = orderInfo.ItemName;
                historyModel.GoodsPicUrl = orderInfo.GoodsPicUrl;
                historyModel.DealPrice = orderInfo.DealPrice;
                historyModel.AdjustPrice = orderInfo.AdjustPrice;
                historyModel.DiscountFee = orderInfo.DiscountFee;
                historyModel.DealCount = orderInfo.DealCount;
                historyModel.RefundState = orderInfo.RefundState;
                historyModel.RefundStateDesc = orderInfo.RefundStateDesc;
                historyModel.OriginalName = orderInfo.OriginalName;
                historyModel.ItemMeal = orderInfo.ItemMeal;
                historyModel.Status = orderInfo.Status;

                // Each insert uses the caller's transaction, so all copies commit or roll back
                // together with whatever else the caller did in it.
                dal.Add(historyModel,trans);
            }
        }
    }
}
