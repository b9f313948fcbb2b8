/*
 * Reads and writes goods rows keyed by id or by shop and item code through one DAL object per
 * instance. Several operations have overloads taking a MySqlTransaction so they can join a
 * transaction the caller started, such as one from DbAccess.GetDbTransaction. GetModelList maps
 * the first table of a filtered DataSet into GoodsInfo models through DataTableToList.
 * GetModelByitemCode builds such a filter from an escaped item code, and short-name updates into
 * trades are forwarded to the DAL.
 */
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{
	/// <summary>
	/// 宝贝表
	/// </summary>
	public class Goods
	{
        private readonly Zenmetra.DAL.Goods dal = new Zenmetra.DAL.Goods();
		public Goods()
		{}

	    #region  BasicMethod
	
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ID)
		{
			return dal.Exists(ID);
		}

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string itemcode,MySqlTransaction trns)
        {
            // Matches on item code only, with no shop id, and runs within the given transaction.
            return dal.Exists(itemcode, trns);
        }

        public bool Exists(int ShopId,string itemCode)
        {
            // Matches on shop and item code together.
            return dal.Exists(ShopId, itemCode);
        }

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(GoodsInfo model)
		{
			dal.Add(model);
		}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(GoodsInfo model,MySqlTransaction trans)
        {
            dal.Add(model,trans);
        }
		
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(GoodsInfo model)
		{
			dal.Update(model);
		}

        public void Update(GoodsInfo model, MySqlTransaction trans)
        {
            dal.Update(model, trans);
        }

        /// <summary>
        /// 更新列表里的订单
        /// </summary>
        public void  Update(List<GoodsInfo> GoodsList)
        {
            dal.Update(GoodsList);
        }

        /// <summary>
        /// 更新或者添加
        /// </summary>
        public void UpdateAndAdd(List<GoodsInfo> GoodsList)
        {
            // The DAL decides for each item whether it is updated or inserted.
            dal.UpdateAndAdd(GoodsList);
        }

		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int ID)
		{
			
			return dal.Delete(ID);
		}

		/// <summary>
		/// 批量删除数据
		/// </summary>
		public bool DeleteList(string IDlist )
		{
			return dal.DeleteList(IDlist);
		}

        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool Delete(List<GoodsInfo> goods)
        {
            return dal.Delete(goods);
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public GoodsInfo GetModel(int ID)
		{
			
			return dal.GetModel(ID);
			
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public GoodsInfo GetModel(int shopID, string itemCode)
        {
            return dal.GetModel(shopID,itemCode);
        }

        /// <summary>
        /// 根据ItemCode获取数据列表，注意：一个itemcode只取第一个Goodinfo 
        /// </summary>
        public GoodsInfo GetModelByitemCode(string itemCode)
        {
            // MySqlHelper.EscapeString escapes quotes and backslashes so the code can sit inside
            // the single-quoted filter. A null code concatenates as empty text, giving
            // ItemCode=''.
            string safeItemCode = itemCode == null ? null : MySqlHelper.EscapeString(itemCode);
            // The filter carries no shop id, so the same item code in several shops yields several
            // rows and only the first is returned; null comes back when none match. Example: code
            // "A1" stored in shops 2 and 5 returns whichever row the DAL lists first.
            List<GoodsInfo> list=GetModelList(" ItemCode='"+safeItemCode+"' ");
            if (list != null && list.Count>0)
            {
                return list[0];
            }
            return null;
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
		public List<Zenmetra.Models.GoodsInfo> GetModelList(string strWhere)
		{
			DataSet ds = dal.GetList(strWhere);
			// Only the first table of the returned DataSet is mapped.
			return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.GoodsInfo> DataTableToList(DataTable dt)
		{
			List<Zenmetra.Models.GoodsInfo> modelList = new List<Zenmetra.Models.GoodsInfo>();
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                Zenmetra.Models.GoodsInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new Zenmetra.Models.GoodsInfo();
                    // Each field is read by column name through MySqlHelperUtil getters, which
                    // decide how null values come out in the model.
                    model.GoodId = MySqlHelperUtil.GetInt(dt.Rows[n], "GoodId");
                    model.ShopId = MySqlHelperUtil.GetInt(dt.Rows[n], "ShopId");
                    model.ItemCode = MySqlHelperUtil.GetString(dt.Rows[n], "ItemCode");
                    model.SellCode = MySqlHelperUtil.GetString(dt.Rows[n], "SellCode");
                    model.StockCode = MySqlHelperUtil.GetString(dt.Rows[n], "StockCode");
                    model.OriginalName = MySqlHelperUtil.GetString(dt.Rows[n], "OriginalName");
                    model.ShortName = MySqlHelperUtil.GetString(dt.Rows[n], "ShortName");
                    model.PicUrl = MySqlHelperUtil.GetString(dt.Rows[n], "PicUrl");
                    model.State = MySqlHelperUtil.GetInt(dt.Rows[n], "State");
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

	    public bool UpdateShortNameInTrade(GoodsInfo goodsInfo)
	    {
	        return dal.UpdateShortNameInTrade(goodsInfo);
	    }

        /// <summary>
        /// List form of the short-name update; the DAL returns one bool for the whole list.
        /// </summary>
        public bool UpdateShortNameInTrade(List<GoodsInfo> goodsList)
        {
           return dal.UpdateShortNameInTrade(goodsList);
        }
		#endregion  BasicMethod
	}
}
