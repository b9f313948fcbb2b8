/*
 * Thin wrapper that passes print record inserts, lookups by ID or by trade number, and date-based
 * deletes straight to a DAL.PrintRecords object.
 */
using System;
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// PrintRecords
	/// </summary>
	public class PrintRecords
	{
        /// <summary>
        /// Not static, so each PrintRecords instance creates its own DAL object.
        /// </summary>
        private readonly Zenmetra.DAL.PrintRecords dal = new Zenmetra.DAL.PrintRecords();
		public PrintRecords()
		{}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool Add(Zenmetra.Models.PrintRecordsInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.PrintRecordsInfo GetModel(int ID)
        {
            return dal.GetModel(ID);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public List<Zenmetra.Models.PrintRecordsInfo> GetModelByTradeNo(string TradeNo)
        {
            // Returns a list, so one trade number can match several print records.
            return dal.GetModelByTradeNo(TradeNo);
        }


        /// <summary>
        /// 删除某一段时间的记录
        /// </summary>
        /// <param name="CreateTime">日期</param>
        public int DeleteList(DateTime CreateTime)
        {
            // The DAL's int result is returned unchanged; how CreateTime limits the delete is
            // decided by the DAL.
            return dal.DeleteList(CreateTime);
        }
		
	}
}
