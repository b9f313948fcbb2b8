using Zenmetra.Models;
using Zenmetra.DAL;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 淘宝交易轨迹的状态。加它是为了控制何时是交易轨迹上报的“分界线”
    /// </summary>
    public class TradeTraceStatus
    {
        /// <summary>
        /// All instances share one static DAL object, and each method passes straight through to it
        /// with no added logic.
        /// </summary>
        static readonly Zenmetra.DAL.TradeTraceStatus dal = new Zenmetra.DAL.TradeTraceStatus();

        /// <summary>
        /// 添加淘宝交易轨迹的状态
        /// </summary>
        /// <param name="model">淘宝交易轨迹</param>
        /// <returns>自增编号</returns>
        public int Add(TradeTraceStatusInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 更新淘宝交易轨迹的状态
        /// </summary>
        /// <param name="model">淘宝交易轨迹</param>
        public void Update(TradeTraceStatusInfo model)
        {
            dal.Update(model);
        }

        /// <summary>
        /// 获取淘宝交易轨迹的状态
        /// </summary>
        /// <param name="tradeInfo">淘宝交易</param>
        /// <returns>淘宝交易轨迹</returns>
        public TradeTraceStatusInfo GetModel(TradeInfo tradeInfo)
        {
            // Finds the status by the trade it belongs to, not by its own id.
            return dal.GetModel(tradeInfo);
        }
    }
}
