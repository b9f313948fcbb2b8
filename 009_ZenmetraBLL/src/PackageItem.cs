/*
 * Business-layer facade for package items, backed by one static DAL.PackageItem object. Most
 * methods forward their arguments and return the DAL's result. GetModelList loads a DataSet, takes
 * its first table and maps it row by row through DataTableToList, which relies on the DAL's
 * DataRowToModel and keeps only non-null models. Lookups work by a single item id, by one package
 * id with an optional caller-owned transaction, or by a string of package ids.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
using MySql.Data.MySqlClient;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 订单货品 PackageItemBLL
    /// </summary>
	public class PackageItem
	{
		private static readonly DAL.PackageItem dal=new DAL.PackageItem();
		/// <summary>
		/// The constructor does nothing; the only state is the static dal field shared by all
		/// instances.
		/// </summary>
		public PackageItem()
		{
      
		}

		#region  BasicMethod



      /// <summary>
      /// 是否存在该记录
      /// </summary>
      public bool Exists(long itemId)
      {
          return dal.Exists(itemId);
      }


      /// <summary>
      /// 增加一条数据
      /// </summary>
      public bool Add(PackageItemInfo model)
      {
          return dal.Add(model);
      }
      /// <summary>
      /// 增加一条数据
      /// </summary>
      public void Add(PackageItemInfo model, MySqlTransaction trans)
      {
          // This overload discards any result from the DAL, unlike the transaction-free Add, which
          // returns a bool.
          dal.Add(model, trans);
      }

      /// <summary>
      /// 更新一条数据
      /// </summary>
      public bool Update(PackageItemInfo model)
      {
          return dal.Update(model);
      }

      /// <summary>
      /// 删除一条数据
      /// </summary>
      public bool Delete(long itemId)
      {
		   		   
          return dal.Delete(itemId);
      }
      /// <summary>
      /// 批量删除数据
      /// </summary>
      public bool DeleteList(string itemIdlist )
      {
          return dal.DeleteList(itemIdlist);
      }

      /// <summary>
      /// 得到一个对象实体
      /// </summary>
      public PackageItemInfo GetModel(long itemId)
      {
          return dal.GetModel(itemId);
      }

      /// <summary>
      /// 获取一个订单对应的订单项
      /// </summary>
      public List<PackageItemInfo> GetByPackageId(long packageId, MySqlTransaction trans = null)
      {
          // trans is optional and is handed to the DAL unchanged, so a caller can read items
          // inside its own transaction.
          return dal.GetByPackageId(packageId, trans);
      }



      /// <summary>
      /// 获取一批订单对应的订单项
      /// </summary>
      public Dictionary<long, List<PackageItemInfo>> GetByPackageIds(string packageIds)
      {
          // packageIds is one string given to the DAL as is; the result is a dictionary of item
          // lists keyed by a long id.
          return dal.GetByPackageIds(packageIds);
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
      public List<PackageItemInfo> GetModelList(string strWhere)
      {
          DataSet ds = dal.GetList(strWhere);
          return DataTableToList(ds.Tables[0]);
      }
      /// <summary>
      /// 获得数据列表
      /// </summary>
      public List<PackageItemInfo> DataTableToList(DataTable dt)
      {
          // Returns an empty list, never null, for a table with no rows; rows the DAL maps to null
          // are left out.
          List<PackageItemInfo> modelList = new List<PackageItemInfo>();
          int rowsCount = dt.Rows.Count;
          if (rowsCount > 0)
          {
              PackageItemInfo model;
              for (int n = 0; n < rowsCount; n++)
              {
                  model = dal.DataRowToModel(dt.Rows[n]);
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
      public DataSet GetAllList()
      {
          // Calls GetList with an empty filter string.
          return GetList("");
      }

		#endregion  BasicMethod
	
	}
}
