/*
 * Nested helper classes hold the state for delivery work. ProgressClosure applies one progress
 * report to ViewModel, updating the percentage, the result list, the counters and the statistics
 * text. DeliveryContext sends a remark event for one trade to TradeTraceQueue.TradeSyncWorker and
 * logs any exception instead of rethrowing it. SendRecordState forwards its shipment fields to
 * SubmitOrderForm.
 */
using System;
using Zenmetra.Common.Models;
using Zenmetra.Models;
namespace Zenmetra.ViewModels
{
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {
        private sealed partial class ProgressClosure
        {
            // 实时显示百分比
            public void RunProgressWorkflow() {

                // The result row travels in UserState, and ProgressPercentage is read as a
                // position in tradeList rather than a percentage.
                DeliveryAdvancelMessage message = ProgressArgs.UserState as DeliveryAdvancelMessage;
                int id = ProgressArgs.ProgressPercentage;
                bool test = id > 0;

                if (test) {
                    // Integer arithmetic with the next position: id 4 of 10 trades gives 5 * 100 /
                    // 10 = 50; a report with id 0 leaves ProcessValue unchanged.
                    ViewModel.ProcessValue = (id + 1) * 100 / ViewModel.tradeList.Count;
                }

                // Inserting at index 0 keeps the newest result at the top of the list.
                ViewModel.DeliveryTBV2Result.Insert(0, message);

                if (message.IsSuccess) {
                    ViewModel.errorCount++;
                }
                else {
                    ViewModel.processedCount++;
                }

                // 订单统计
                ViewModel.OrderStatistics = string.Format(ResourceHelper.GetString("OrderStatistics"), ViewModel.tradeList.Count, ViewModel.errorCount, ViewModel.processedCount);
            }
        }

        private sealed class DeliveryContext
        {
            /// <summary>
            /// Both fields must be set before a report method runs; a null one fails inside the try
            /// and is only logged.
            /// </summary>
            public TradeInfo tradeInfo;
            public LoginInfo loginInfo;

            public void ReportTradeOnce() {
                long shopId = 0;
                try {
                    DateTime createTime = tradeInfo.CreateTime;
                    // The creation time is formatted with a resource format and parsed as a
                    // number; if parsing fails, TryParse leaves shopId at 0 and the event is still
                    // sent.
                    long.TryParse(createTime.ToString(ResourceHelper.GetString("DateTimeFormat")), out shopId);
                    TradeTraceQueue.TradeSyncWorker.SendEventProduce(QiMenStatus.Remark, tradeInfo.TradeNo, QiMenPlatform.TradeRemark, shopId, tradeInfo.BuyerIdent, loginInfo.SessionKey);
                }
                catch(Exception ex) {
                    log.ErrorFormat(ResourceHelper.GetString("FSCommandFormat"), ex);
                }
            }

            /// <summary>
            /// Same body and event as ReportTradeOnce.
            /// </summary>
            public void ReportTradeChecked() {
                long shopId = 0;
                try {
                    DateTime createTime = tradeInfo.CreateTime;
                    long.TryParse(createTime.ToString(ResourceHelper.GetString("DateTimeFormat")), out shopId);
                    TradeTraceQueue.TradeSyncWorker.SendEventProduce(QiMenStatus.Remark, tradeInfo.TradeNo, QiMenPlatform.TradeRemark, shopId, tradeInfo.BuyerIdent, loginInfo.SessionKey);
                }
                catch(Exception ex) {
                    log.ErrorFormat(ResourceHelper.GetString("FSCommandFormat"), ex);
                }
            }

            /// <summary>
            /// Same body and event as ReportTradeOnce.
            /// </summary>
            public void ReportTradeCounted() {
                long shopId = 0;
                try {
                    DateTime createTime = tradeInfo.CreateTime;
                    long.TryParse(createTime.ToString(ResourceHelper.GetString("DateTimeFormat")), out shopId);
                    TradeTraceQueue.TradeSyncWorker.SendEventProduce(QiMenStatus.Remark, tradeInfo.TradeNo, QiMenPlatform.TradeRemark, shopId, tradeInfo.BuyerIdent, loginInfo.SessionKey);
                }
                catch(Exception ex) {
                    log.ErrorFormat(ResourceHelper.GetString("FSCommandFormat"), ex);
                }
            }
        }

        private sealed class SendRecordState
        {
            public string TradeId;
            public string totalFee;
            public DateTime sendTime;
            public int sendRegion;
            public int recRegion;
            public string dlyCorp;
            public SellerType shopType;
            public string shopIdent;
            public int mdType;
            public string dlyCode;
            public string sendAddress;
            public string recAddress;

            public void SubmitShipment() {
                // The sender and receiver ids are always passed as zero; only the fields above
                // vary.
                long sendId = 0L;
                long recId = 0L;
                PddServices.ZenmetraApiService.SubmitOrderForm(TradeId, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, sendId, recId, mdType, dlyCode, sendAddress, recAddress);
            }
        }
    }
}
