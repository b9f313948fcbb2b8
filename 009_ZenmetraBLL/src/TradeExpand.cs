using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    /// <summary>
    /// Wrapper over the extra-order-data layer. Every call is keyed by tradeNo alone, with no shop
    /// id, unlike Trade, which matches orders on (TradeNo, ShopId).
    /// </summary>
    public class TradeExpand
    {
        private readonly Zenmetra.DAL.TradeExpand dal = new Zenmetra.DAL.TradeExpand();

        #region ---------- Exists ----------

        /// <summary>
        /// is exists
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public bool Exists(string tradeNo)
        {
            return dal.Exists(tradeNo);
        }

        #endregion ---------- Exists ----------

        #region ---------- Add ----------

        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        public void Add(TradeExpandInfo model)
        {
            // Add returns no result and does not call Exists first. Whether a row for this tradeNo
            // is already present is left to the data layer.
            dal.Add(model);
        }

        #endregion ---------- Add ----------

        #region ---------- Update ----------

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="model"></param>
        public bool Update(TradeExpandInfo model)
        {
            return dal.Update(model);
        }

        #endregion ---------- Update ----------

        #region ---------- Delete ----------

        /// <summary>
        /// Delete the specified tradeNo
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public bool Delete(string tradeNo)
        {
            return dal.Delete(tradeNo);
        }

        #endregion ---------- Delete ----------

        #region ---------- Get ----------

        /// <summary>
        /// Get
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public TradeExpandInfo Get(string tradeNo)
        {
            return dal.Get(tradeNo);
        }

        #endregion ---------- Get ----------

    }
}
