using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 列表过滤条件业务层
    /// </summary>
    public class ListFilter
    {
        /// <summary>
        /// Static, so one data-layer object is shared by every instance and thread.
        /// </summary>
        private static readonly DAL.ListFilter dal = new DAL.ListFilter();

        /// <summary>
        /// 判断列表过滤条件是否存在
        /// </summary>
        /// <param name="listIdent"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        public bool Exists(int listIdent, string caption)
        {
            return dal.Exists(listIdent,caption);
        }

        /// <summary>
        /// 添加列表过滤条件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Add(ListFilterInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 更新列表过滤条件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Update(ListFilterInfo model)
        {
            return dal.Update(model);
        }

        /// <summary>
        /// 删除列表过滤
        /// </summary>
        /// <param name="listIdent"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        public bool Delete(int listIdent, string caption)
        {
            return dal.Delete(listIdent, caption);
        }

        /// <summary>
        /// 获取列表过滤
        /// </summary>
        /// <param name="listIdent"></param>
        /// <returns></returns>
        /// <remarks>获取列表过滤条件集合的时候，将caption为DEFAULT放在最前面</remarks>
        public List<ListFilterInfo> GetListBy(int listIdent)
        {
            // No sorting is done here; the order of the returned list comes from the data layer.
            return dal.GetListBy(listIdent);
        }
    }
}
