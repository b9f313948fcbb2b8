/*
 * Keeps a log of logistics operations per trade, adding a record for a given delivery bill number
 * and operation type only once through these methods. Both save methods load the existing records
 * for the trade's shop type, shop ident and trade number. They scan those records for the same
 * bill number and operation type, and add a new record only when none matches. RecordExists is a
 * separate query that also filters on status. One static DlyOperateRecords instance backs every
 * call.
 */
using System.Collections.Generic;
using Clock;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace DlyOperateRecordSync
{
    /// <summary> 物流操作记录
    /// 
    /// </summary>
    internal class DlyOperateRecordGateway
    {
        private static readonly DlyOperateRecords dlyOperateRecords = new DlyOperateRecords();

        /// <summary>
        /// Unlike the duplicate scan in the save methods, this check also requires the stored
        /// status to match, so a record with a different status makes it return false.
        /// </summary>
        internal static bool RecordExists(string shopType, string shopIdent, string tradeNo, OperateType operateType, OperateStatus operateStatus)
        {
            return dlyOperateRecords.Exists(shopType, shopIdent, tradeNo, operateType, operateStatus);
        }

        /// <summary>
        /// Behaves like SaveTradeRecordsByType called with OperateType.DlyLose.
        /// </summary>
        internal static void SaveTradeRecords(TradeInfo tradeInfo)
        {
            List<DlyOperateRecordsInfo> oldRecords = dlyOperateRecords.GetDlyOperateRecords(
                tradeInfo.ShopType, tradeInfo.ShopIdent, tradeInfo.TradeNo);

            bool bhaveChanged = true;
            foreach (var records in oldRecords)
            {
                // Matching ignores status: with a stored DlyLose record for bill A1, another call
                // for A1 adds nothing, while a call carrying bill B2 adds a second record for the
                // same trade.
                if (records.DlyBillNo.Equals(tradeInfo.DlyBillNo) &&
                    records.OperateType == OperateType.DlyLose)
                {
                    bhaveChanged = false;
                    break;
                }
            }
            if (!bhaveChanged) return;

            var newRecords = new DlyOperateRecordsInfo()
                             {
                                 ShopType = tradeInfo.ShopType,
                                 ShopIdent = tradeInfo.ShopIdent,
                                 TradeNo = tradeInfo.TradeNo,
                                 DlyForm = tradeInfo.DlyForm,
                                 DlyBillNo = tradeInfo.DlyBillNo,
                                 OperateType = OperateType.DlyLose,
                                 OperateStatus = OperateStatus.Unchanged,
                                 CreateDate = SyncSession.GetLocalNow()
                             };
            dlyOperateRecords.Add(newRecords);
        }

        internal static void SaveTradeRecordsByType(TradeInfo tradeInfo, OperateType operateType)
        {
            List<DlyOperateRecordsInfo> oldRecords = dlyOperateRecords.GetDlyOperateRecords(
                tradeInfo.ShopType, tradeInfo.ShopIdent, tradeInfo.TradeNo);

            bool bhaveChanged = true;
            foreach (var records in oldRecords)
            {
                if (records.DlyBillNo.Equals(tradeInfo.DlyBillNo) &&
                    records.OperateType == operateType)
                {
                    bhaveChanged = false;
                    break;
                }
            }
            if (!bhaveChanged) return;

            // New records start as Unchanged, stamped with SyncSession.GetLocalNow().
            var newRecords = new DlyOperateRecordsInfo()
                             {
                                 ShopType = tradeInfo.ShopType,
                                 ShopIdent = tradeInfo.ShopIdent,
                                 TradeNo = tradeInfo.TradeNo,
                                 DlyForm = tradeInfo.DlyForm,
                                 DlyBillNo = tradeInfo.DlyBillNo,
                                 OperateType = operateType,
                                 OperateStatus = OperateStatus.Unchanged,
                                 CreateDate = SyncSession.GetLocalNow()
                             };
            dlyOperateRecords.Add(newRecords);
        }
    }
}
