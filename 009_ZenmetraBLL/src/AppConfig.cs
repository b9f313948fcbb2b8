/*
 * Reads and writes key/value configuration rows, optionally scoped to a shop, by delegating to one
 * DAL object per instance. Most methods forward straight to the DAL. GetModelList turns the DAL's
 * DataSet into AppConfigInfo models through DataTableToList. SetConfig combines GetByKey with
 * Update or Add to insert or update a row keyed on key and shop.
 */
using System.Data;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 应用程序配置
    /// </summary>
    public class AppConfig
	{
        private readonly Zenmetra.DAL.AppConfig dal = new Zenmetra.DAL.AppConfig();

		public AppConfig()
		{
		}	
	
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int ConfigId)
		{
			return dal.Exists(ConfigId);
		}
		
		
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(Zenmetra.Models.AppConfigInfo model)
		{
			dal.Insert(model);
		}
		
		
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Zenmetra.Models.AppConfigInfo model)
		{
			dal.Update(model);
		}

        public Zenmetra.Models.AppConfigInfo GetByKey(string key,int shopId)
        {
            return dal.GetByKey(key,shopId);
        }

        public Zenmetra.Models.AppConfigInfo GetByKey(string key)
        {
            return dal.GetByKey(key);
        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int ConfigId)
		{
			
			dal.Delete(ConfigId);
		}

        /// <summary>
        /// 根据Key删除配置对象
        /// </summary>
        public bool DeleteByKey(string key)
        {            
            return dal.DeleteByKey(key);
        }

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Zenmetra.Models.AppConfigInfo GetModel(int ConfigId)
		{
			
			return dal.GetModel(ConfigId);
			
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
		public List<Zenmetra.Models.AppConfigInfo> GetModelList(string strWhere)
		{
			DataSet ds = dal.GetList(strWhere);
            // Returns null, not an empty list, when the DAL gives no DataSet or one without
            // tables, so callers must check for null.
            if (ds == null || ds.Tables.Count == 0) return null;
			return DataTableToList(ds.Tables[0]);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public List<Zenmetra.Models.AppConfigInfo> DataTableToList(DataTable dt)
		{
			List<Zenmetra.Models.AppConfigInfo> modelList = new List<Zenmetra.Models.AppConfigInfo>();
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                Zenmetra.Models.AppConfigInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new Zenmetra.Models.AppConfigInfo();
					// An empty ConfigId leaves the default, and DBNull also prints as empty; a
					// non-numeric value makes int.Parse throw.
					if(dt.Rows[n]["ConfigId"].ToString()!="")
					{
						model.ConfigId=int.Parse(dt.Rows[n]["ConfigId"].ToString());
					}
					model.CKey=dt.Rows[n]["CKey"].ToString();
					model.CValue=dt.Rows[n]["CValue"].ToString();

                    //新增shopId
                    model.ShopId = MySqlHelperUtil.GetInt(dt.Rows[n], "ShopID");

					modelList.Add(model);
				}
			}
			return modelList;
		}

		/// <summary>
		/// 获得所有
		/// </summary>
		public DataSet GetAllList()
		{
			return GetList("");
		}

        /// <summary>
        /// A类方法：无则创建,有则更新（通过C键更新配置项）
        /// </summary>
        public void SetConfig(string key, string value,int shopId)
        {
            Zenmetra.Models.AppConfigInfo model = new Zenmetra.Models.AppConfigInfo();
            model.CKey = key;
            model.CValue = value;
            model.ShopId = shopId;

            // If the row found for this key and shop carries the same CKey, that row is updated;
            // otherwise a new one is added. GetByKey must return a model, not null, even when no
            // row exists. Example: SetConfig("Theme", "Dark", 3) with no stored Theme row for shop
            // 3 goes to Add.
            if (GetByKey(key,shopId).CKey.Equals(key))
            {
                Update(model);
            }
            else
            {
                Add(model);
            }
        }

	}

}
