/*
 * Records and queries logistics operations per shop type, shop identity and trade through one DAL
 * object per instance. Each method forwards its arguments to the matching DAL method and returns
 * its result unchanged. Exists checks whether an operation of a given type and status is already
 * recorded for a trade. The overloads taking a long date count or remove records relative to that
 * value.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.DAL;


namespace Zenmetra.BLL
{
    /// <summary>
    /// 物流操作表
    /// </summary>
    public class DlyOperateRecords
    {
        private readonly DAL.DlyOperateRecords dal = new DAL.DlyOperateRecords();
        public DlyOperateRecords()
        { }
        #region  BasicMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(DlyOperateRecordsInfo model)
        {
            return dal.Add(model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(DlyOperateRecordsInfo model)
        {

            return dal.Update(model);
        }

        /// <summary>
        /// 是否已经操作过
        /// </summary>
        public bool Exists(string shopType, string shopIdent, string tradeNo, OperateType operateType,
            OperateStatus status)
        {
            // Both enum values go to the DAL, so a match needs the same operate type and the same
            // status.
            return dal.Exists(shopType, shopIdent, tradeNo, operateType, status);
        }

       /// <summary>
       /// 删除超期的打单记录
       /// </summary>
        public bool RemoveDlyOperateRecord(long date)
        {
            // The date value is passed through as is; its unit and comparison are defined in the
            // DAL.
            return dal.RemoveDlyOperateRecord(date);
        }


        /// <summary>
        /// 计算表的记录数
        /// </summary>
        public int GetDlyOperateRecordCount(long date)
        {
            return dal.GetDlyOperateRecordCount(date);
        }

        /// <summary>
        /// 是否已经传送到淘宝（支持TradeNo为逗号分隔的订单号）
        /// </summary>
        public List<DlyOperateRecordsInfo> GetDlyOperateRecords(string shopType, string shopIdent, string tradeNo)
        {
            return dal.GetDlyOperateRecords(shopType, shopIdent, tradeNo);
        }

        /// <summary>
        /// 根据操作类型获取物流操作记录，默认日期时间范围是7天
        /// </summary>
        public List<DlyOperateRecordsInfo> GetDlyOperateRecords(string shopType, string shopIdent,OperateType operateType)
        {
            return dal.GetDlyOperateRecords(shopType,shopIdent, operateType);
        }
        #endregion  BasicMethod
    }
}
