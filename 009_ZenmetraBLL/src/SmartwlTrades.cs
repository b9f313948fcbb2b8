/*
 * Wraps one static DAL.SmartwlTrades object for trade-number records: adding a record when it is
 * missing, marking one as submitted, and deleting those already submitted.
 */
using Zenmetra.DAL;
using Zenmetra.Models;
namespace Zenmetra.BLL
{
	/// <summary>
	/// BLL:SmartwlTrades //亿联费用表业务操作
	/// </summary>
	public class SmartwlTrades
	{
        static readonly DAL.SmartwlTrades dal = null;
        static SmartwlTrades()
		{
			dal = new DAL.SmartwlTrades();
		}


     

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public bool NoExistAdd(string tradeNo)
        {
            // Always passes false as the DAL's second argument, so callers cannot choose that
            // flag.
            return dal.NoExistAdd(tradeNo, false);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool UpdateHasSubmit(string TradeNo)
        {
            // TradeNo is passed through unchanged, and the DAL's bool result is returned.
            return dal.UpdateHasSubmit(TradeNo);
        }

        /// <summary>
        /// 删除提交过的亿联费用数据
        /// </summary>
        public int DeleteHasSubmit()
        {
            // Returns the DAL's int result unchanged.
            return dal.DeleteHasSubmit();
        }
       
	}
}
