/*
 * Wraps one DAL.Reachable object made by the static constructor, passing single and list inserts,
 * day-based deletes and lookups by source and target id straight through.
 */
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 地区互达关系表 ReachableBLL
    /// </summary>
	public class Reachable
	{
		static DAL.Reachable dal = null;

        static Reachable()
		{
            dal = new DAL.Reachable();
		}

		#region  BasicMethod
       

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public long Add(ReachableInfo model)
        {
           // The single insert returns the DAL's long result, while the list overload returns
           // nothing.
           return  dal.Add(model);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(List<ReachableInfo> list)
        {
           dal.Add(list);
        }

        /// <summary>
        /// days is passed as is; the DAL decides how it selects rows.
        /// </summary>
        public void Delete(int days)
        {
          dal.Delete(days);
        }

        public List<ReachableInfo> GetBy(long sourceId, long targetId)
        {
          return dal.GetBy(sourceId,targetId);
        }
		#endregion  BasicMethod
	}
}
