/*
 * Keeps waybill numbers in storage through one DAL object per instance. It supports lookup and
 * insert by bill number, and deletion by bill number, by id, or by code and bill number together.
 * It also removes entries older than a given time.
 */
using Zenmetra.Models;
using Zenmetra.DAL;

namespace Zenmetra.BLL
{
    /// <summary>
	/// DzmdTrade
	/// </summary>
    public class DzmdDlyBillNo
    {
        private readonly DAL.DzmdDlyBillNo dal = new DAL.DzmdDlyBillNo();
        public DzmdDlyBillNo()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string dlyBillNo)
        {
            return dal.Exists(dlyBillNo);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(DzmdDlyBillNoInfo model)
        {
            dal.Add(model);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public DzmdDlyBillNoInfo GetBy(string dlyBillNo)
        {
            return dal.GetBy(dlyBillNo);
        }


        /// <summary>
        /// Each of the three Delete overloads selects rows by bill number, numeric id, or the
        /// tbCode and bill-number pair, and returns no result.
        /// </summary>
        public void Delete(string dlyBillNo)
        {
            dal.Delete(dlyBillNo);
        }


        public void Delete(int id)
        {
            dal.Delete(id);
        }

        public void Delete(string tbCode, string dlyBillNo)
        {
            dal.Delete(tbCode, dlyBillNo);
        }

        /// <summary>
        /// 清理指定时间之前的单号
        /// </summary>
        /// <param name="strExpireTime"></param>
        public void CleanDzmdDlyBillNo(string strExpireTime)
        {
            dal.CleanDzmdDlyBillNo(strExpireTime);
        }

        #endregion  BasicMethod
    }
}
