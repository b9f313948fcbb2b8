/*
 * Business layer for order lines that belong to trades. Most methods forward to one static DAL
 * shared by all instances, several through overloads that take the caller's MySqlTransaction. The
 * list path builds a WHERE condition, fetches a DataSet through GetList and maps its first table
 * column by column in DataTableToList, which is the only mapping code in the class. Lookups run by
 * order id, order number, trade id or trade number.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
    /// <summary>
    /// Order
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Static, so all Order instances share this data-access object.
        /// </summary>
        private static readonly Zenmetra.DAL.Order dal = new DAL.Order();

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int OrderId)
        {
            return dal.Exists(OrderId);
        }


        /// <summary>
        /// 判断订单号是否存在
        /// </summary>
        /// <param name="orderno">订单号</param>
        /// <returns></returns>
        public bool Exists(string orderno)
        {
            // Checks by order number rather than by the numeric id used in the overload above.
            return dal.Exists(orderno);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.OrderInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.OrderInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// The transactional overloads do the same write inside the caller's transaction and return
        /// nothing; the caller commits or rolls back.
        /// </summary>
        public void Add(OrderInfo model, MySqlTransaction trans)
        {
            dal.Add(model, trans);
        }
        public void Update(OrderInfo model, MySqlTransaction trans)
        {
            dal.Update(model, trans);
        }

        public void Update(List<OrderInfo> orderlist)
        {
            // Each order goes through the single-item Update on its own, with no transaction
            // shared across the list; an empty list does nothing.
            foreach (OrderInfo info in orderlist)
            {
                Update(info);
            }
        }

        /// <summary>
        /// 删除指定交易下的所有子订单
        /// </summary>
        public void DeleteByTradeId(int tradeId)
        {
            dal.DeleteByTradeId(tradeId);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrderId)
        {

            dal.Delete(OrderId);
        }

        public void DeleteBy(long tradeId, string orderNo)
        {
            dal.DeleteBy(tradeId, orderNo);
        }

        public void DeleteBy(int tradeId, string orderNo, MySqlTransaction trans)
        {
            dal.DeleteBy(tradeId, orderNo, trans);
        }

        /// <summary>
        /// Looks up one order by trade id and order number inside the caller's transaction.
        /// </summary>
        public OrderInfo GetBy(long tradeId, string orderNo, MySqlTransaction trans)
        {
            return dal.GetBy(tradeId, orderNo, trans);
        }
        public OrderInfo GetBy(long tradeId, string orderNo)
        {
            return dal.GetBy(tradeId, orderNo);
        }

        /// <summary>
        /// 通过交易标识获取详情标识列表
        /// </summary>
        public List<long> GetBy(int tradeId)
        {
            // Returns only the long identifiers of the trade's orders, not full models.
            return dal.GetBy(tradeId);
        }


        public List<OrderInfo> GetByTradeId(int tradeId)
        {
            return dal.GetByTradeId(tradeId);
        }

        /// <summary>
        /// 通过交易标识字符串，返回交易详情，
        /// </summary>
        /// <param name="tradeIds">如：1,2,3,4 </param>
        /// <returns></returns>
        public Dictionary<int, List<OrderInfo>> GetStockAttrByTradeIds(string tradeIds)
        {
            // tradeIds is one comma-separated string such as "1,2,3", passed unchanged to the DAL.
            return dal.GetStockAttrByTradeIds(tradeIds);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.OrderInfo GetModel(int OrderId)
        {
            return dal.GetModel(OrderId);
        }
        /// <summary>
        /// 通过交易标识获取订单信息
        /// </summary>
        /// <param name="tradeId">交易标识</param>
        /// <returns></returns>
        public List<OrderInfo> GetModelList(int tradeId)
        {
            // Builds the condition from an int, so tradeId 5 gives "TradeId = 5".
            return GetModelList(string.Format("TradeId = {0}", tradeId));
        }

        /// <summary>
        /// 通过交易编号获取订单信息
        /// </summary>
        /// <param name="tradeNo">交易标识</param>
        /// <returns></returns>
        public List<OrderInfo> GetTrades(string tradeNo)
        {
            // A null trade number becomes empty. EscapeString escapes quote characters so the
            // value stays inside the quoted literal; for example, O'1 is escaped before it is
            // wrapped in quotes.
            return GetModelList(string.Format("tradeNo = '{0}'", MySqlHelper.EscapeString(tradeNo ?? string.Empty)));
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
        public List<Zenmetra.Models.OrderInfo> GetModelList(string strWhere)
        {
            DataSet ds = dal.GetList(strWhere);
            // Returns null, not an empty list, when the DAL gives no DataSet or a DataSet without
            // tables; callers must check for null.
            if (ds == null || ds.Tables.Count == 0) return null;
            return DataTableToList(ds.Tables[0]);
        }
        /// <summary>
        /// 把DataTable转换成List
        /// </summary>
        public List<Zenmetra.Models.OrderInfo> DataTableToList(DataTable dt)
        {
            List<Zenmetra.Models.OrderInfo> modelList = new List<Zenmetra.Models.OrderInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                Zenmetra.Models.OrderInfo model;
                for (int i = 0; i < rowsCount; i++)
                {
                    model = new Zenmetra.Models.OrderInfo();
                    // A DBNull cell converts to an empty string, so OrderId and DealCount are
                    // parsed only when a value is present and otherwise keep the model's default.
                    if (dt.Rows[i]["OrderId"].ToString() != "")
                    {
                        model.OrderId = int.Parse(dt.Rows[i]["OrderId"].ToString());
                    }
                    // TradeId and the three price columns are parsed without an empty check, so
                    // these cells need a value in every row.
                    model.TradeId = int.Parse(dt.Rows[i]["TradeId"].ToString());
                    model.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    model.ItemCode = dt.Rows[i]["ItemCode"].ToString();
                    model.SellCode = dt.Rows[i]["SellCode"].ToString();
                    model.StockCode = dt.Rows[i]["StockCode"].ToString();
                    model.StockAttr = dt.Rows[i]["StockAttr"].ToString();
                    model.ItemName = dt.Rows[i]["ItemName"].ToString();
                    model.GoodsPicUrl = dt.Rows[i]["GoodsPicUrl"].ToString();
                    model.DealPrice = System.Convert.ToDouble(dt.Rows[i]["DealPrice"].ToString());
                    model.AdjustPrice = System.Convert.ToDouble(dt.Rows[i]["AdjustPrice"].ToString());
                    model.DiscountFee = System.Convert.ToDouble(dt.Rows[i]["DiscountFee"].ToString());
                    if (dt.Rows[i]["DealCount"].ToString() != "")
                    {
                        model.DealCount = int.Parse(dt.Rows[i]["DealCount"].ToString());
                    }
                    model.RefundState = dt.Rows[i]["RefundState"].ToString();
                    model.RefundStateDesc = dt.Rows[i]["RefundStateDesc"].ToString();
                    // These three columns are read through the MySqlHelperUtil helper instead of
                    // direct indexing.
                    model.OriginalName = Zenmetra.Utility.MySqlHelperUtil.GetString(dt.Rows[i], "OriginalName");
                    model.ItemMeal = Zenmetra.Utility.MySqlHelperUtil.GetString(dt.Rows[i], "ItemMeal");
                    model.Status = Zenmetra.Utility.MySqlHelperUtil.GetString(dt.Rows[i], "Status");
                    // Every row becomes a model; nothing is filtered out here.
                    modelList.Add(model);
                }
            }
            return modelList;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetAllList()
        {
            return GetList("");
        }

        /// <summary>
        /// 清除和线上交易没有关联的订单
        /// </summary>
        public int  ClearOrder()
        {
            // Returns the DAL's integer result.
            return dal.ClearOrder();
        }

        /// <summary>
        /// count is passed to the DAL, which returns the titles as an array.
        /// </summary>
        public string[] GetGoodsTitles(int count)
        {
            return dal.GetGoodsTitles(count);
        }
    }
}
