/*
 * Turns one order's shipping outcome into a SmartRecordsInfo and passes it to the one SmartRecords
 * instance built in the static constructor. Any exception during this, including from a null
 * trade, is logged and swallowed, so callers never see a failure.
 */
using log4net;
using System;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;

namespace Zenmetra.Helper
{
    public static class SmartRecordsHelper
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog log4;

        private static readonly SmartRecords smartRecords;

        static SmartRecordsHelper()
        {
            smartRecords = new SmartRecords();
            log4 = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// 获取区分电子面单的发货记录日志
        /// </summary>
        /// <param name="trade">订单信息</param>
        /// <param name="desc">描述（发货失败原因）</param>
        public static void AddSmartRecords(TradeInfo trade, string desc)
        {
            try
            {
                SmartRecordsInfo info = new SmartRecordsInfo();
                // The Id comes from the clock's ticks, so two records created within the same tick
                // get the same Id.
                info.Id = DateTime.Now.Ticks;

                info.CreateTime = DateTime.Now;
                // Null logistics fields are stored as empty strings, while TradeNo and desc are
                // copied as they are.
                info.DlyBillNo = trade.DlyBillNo ?? "";//物流单号
                info.CpCode = trade.DlyCorpCode ?? "";//物流公司编码
                info.DlyCorp = trade.DlyCorp ?? "";//物流公司名称
                info.TradeNo = trade.TradeNo;
                info.IsSuccess = trade.IsSmart;//是否电子面单成功
                info.Desc = desc;//描述

                //店铺类型
                info.ShopType = ShopTypeInfo.ShopType2Cn(trade.ShopType);
                smartRecords.Add(info);
            }
            catch (Exception ex)
            {
                log4.ErrorFormat("订单发货记录（日志部分）：{0}", ex);
            }
        }
    }
}
