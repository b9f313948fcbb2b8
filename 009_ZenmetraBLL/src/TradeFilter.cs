using System.Collections.Generic;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// Saved order filters. Exists and Get find a filter by the triple (parentId, groupName,
    /// shopid), but Delete removes it by a single groupId. Add returns the data layer's int.
    /// </summary>
    public class TradeFilter
    {
        private Zenmetra.DAL.TradeFilter dalFilter = new Zenmetra.DAL.TradeFilter();
        #region ---------- Add ----------

        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        public int Add(TradeFilterInfo model)
        {
            // Exists is not called here, so a second filter with the same (parentId, groupName,
            // shopid) is left to the data layer.
            return dalFilter.Add(model);
        }
        #endregion

        #region ---------- Exists ----------

        /// <summary>
        /// is exists
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="groupName"></param>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public bool Exists(int parentId, string groupName,int shopid)
        {
            return dalFilter.Exists(parentId, groupName, shopid);
        }

        #endregion ---------- Exists ----------

        #region ---------- Update ----------

        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Update(TradeFilterInfo model)
        {
            return dalFilter.Update(model);
        }

        #endregion ---------- Update ----------

        #region ---------- Delete ----------

        /// <summary>
        /// Delete the specified groupId
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool Delete(int groupId)
        {
            return dalFilter.Delete(groupId);
        }

        #endregion ---------- Delete ----------


        #region ---------- Model ----------

        /// <summary>
        /// 获取基础数据filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<TradeFilterInfo> Get(string filter)
        {
            // The filter string goes to the data layer unchanged; this class adds no checks on it.
            return dalFilter.Get(filter);
        }

        /// <summary>
        /// 通过 parentID 
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="groupName"></param>
        /// <param name="shopid"></param>
        /// <returns></returns>
        public TradeFilterInfo Get(int parentId,string groupName,int shopid)
        {
            return dalFilter.Get(parentId,  groupName, shopid);
        }

        #endregion ---------- Model ----------
    }
}
