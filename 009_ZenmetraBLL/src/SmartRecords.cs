/*
 * Forwards adding a record and fetching records by trade number to a single data-access instance,
 * returning its results unchanged.
 */
using System.Collections.Generic;
using Zenmetra.Common.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// 业务逻辑类SmartRecords 的摘要说明。
	/// </summary>
	public class SmartRecords
	{
        private readonly Zenmetra.DAL.SmartRecords dal = new Zenmetra.DAL.SmartRecords();
		public SmartRecords()
		{}

        public bool Add(SmartRecordsInfo model)
        {
            return dal.Add(model);
        }
        public List<SmartRecordsInfo> GetList(string tradeNo)
        {
            return dal.GetList(tradeNo);
        }
	}
}
