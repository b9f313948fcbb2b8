/*
 * Bulk-assigns delivery bill numbers to trades on a background task and reports progress to a
 * bound dialog. The constructor disables the button, sets the progress maximum and starts the
 * update. The task pairs each trade with the bill number at the same index, saves the qualifying
 * trades and records the rest as errors. Its setters raise property-change notifications for the
 * UI. It fires a static event for each saved number and one completion event carrying every saved
 * number.
 */
using DevExpress.Mvvm.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace DeliveryNoDrop
{
    /// <summary>
    /// 批量更新物流单号ViewModel
    /// </summary>
    class DropDeliveryViewModel : ZenmetraViewModel
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by every instance of the view model to persist each updated trade.
        /// </summary>
        private static readonly Trade tradeBll = new Trade();

        /// <summary>
        /// 批量编辑物流单号事件
        /// </summary>
        public static event EventHandler<DropDlyNoEventArgs> DropDlyHandler;
        /// <summary>
        /// Static, so handlers attached to the class hear from every instance; both events are
        /// raised on the background task's thread.
        /// </summary>
        public static event EventHandler<ComplateDropDlyNoEventArgs> ComplateHandler;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string TextMsg
        {
            get { return this._TextMsg; }
            set
            {
                if (this._TextMsg != value)
                {
                    this._TextMsg = value;
                    this.RaisePropertyChanged("TextMsg");
                }
            }
        }

        /// <summary>
        /// 完成进度
        /// </summary>
        public int ValueChange
        {
            get { return this._ValueChange; }
            set
            {
                if (this._ValueChange != value)
                {
                    this._ValueChange = value;
                    this.RaisePropertyChanged("ValueChange");
                }
            }
        }

        /// <summary>
        /// 按钮是否可用
        /// </summary>
        public bool IsEnable
        {
            get { return this._IsEnable; }
            set
            {
                if (this._IsEnable != value)
                {
                    this._IsEnable = value;
                    this.RaisePropertyChanged("IsEnable");
                }
            }
        }

        /// <summary>
        /// 更新失败的交易单
        /// </summary>
        public List<TradeInfo> ErrorTradeList
        {
            get { return this._ErrorTradeList; }
            set
            {
                if (this._ErrorTradeList != value)
                {
                    this._ErrorTradeList = value;
                    this.RaisePropertyChanged("ErrorTradeList");
                }
            }
        }

        /// <summary>
        /// Set to the trade count, so ValueChange equal to it means every trade was visited.
        /// </summary>
        public int MaxNumber
        {
            get { return _MaxNumber; }
            set
            {
                if(_MaxNumber != value)
                {
                    _MaxNumber = value;
                    RaisePropertyChanged("MaxNumber");
                }
            }
        }


        private string _TextMsg;
        private int _ValueChange;
        private bool _IsEnable;
        private List<TradeInfo> _ErrorTradeList;
        private int _MaxNumber;

        /// <summary>
        /// errorTrades receives the same list the task fills, so it may still be incomplete when
        /// the constructor returns.
        /// </summary>
        public DropDeliveryViewModel(List<TradeInfo> tradeList, List<string> dlyNos, out List<TradeInfo> errorTrades)
        {
            IsEnable = false;
            MaxNumber = tradeList.Count;
            UpdateDlyNo(tradeList, dlyNos);
            errorTrades = _ErrorTradeList;
        }

        private void OnDropDlyNoProcessed(DropDlyNoEventArgs e)
        {
            if (DropDlyHandler != null)
            {
                DropDlyHandler(this, e);
            }
        }

        private void OnComplateDropDlyNo(ComplateDropDlyNoEventArgs e)
        {
            if (ComplateHandler != null)
            {
                ComplateHandler(this, e);
            }
        }

        /// <summary>
        /// Setting DialogResult to true closes a modally shown window with a positive result.
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            window.DialogResult = true;
        }

        private void UpdateDlyNo(List<TradeInfo> tradeList, List<string> dlyNos) 
        {
            try
            {
                // Created before the task starts so the constructor can hand this list reference
                // out through errorTrades.
                ErrorTradeList = new List<TradeInfo>();
                Task.Factory.StartNew(() =>
                {
                    List<String> complateDlyNos = new List<string>();
                    // dlyNos is read by the same index as tradeList, so it must hold at least
                    // tradeList.Count entries.
                    for (int i = 0; i < tradeList.Count; i++)
                    {
                        // Trades with a blank delivery form, or one containing 快递, are skipped;
                        // e.g. of three trades where the second contains 快递, trades one and three
                        // are saved and trade two goes to ErrorTradeList.
                        if (!string.IsNullOrEmpty(tradeList[i].DlyForm) && tradeList[i].DlyForm.IndexOf("快递") < 0)
                        {
                            tradeList[i].DlyBillNo = dlyNos[i];
                            tradeBll.Update(tradeList[i]);

                            TextMsg = string.Format("单号:{0} 交易单号:{1} 更新物流成功,已完成{2}/{3}个交易单此番更新操作", dlyNos[i], tradeList[i].TradeNo,i+1, tradeList.Count);
                            complateDlyNos.Add(dlyNos[i]);
                            OnDropDlyNoProcessed(new DropDlyNoEventArgs() { ComplateDropDlyNo = dlyNos[i]});
                        }
                        else 
                        {
                            TextMsg = string.Format("交易单物流类型不符，更新失败");
                            ErrorTradeList.Add(tradeList[i]);
                        }

                        // Paces the loop so each message and progress step stays visible;
                        // ValueChange then counts visited trades, saved or not.
                        Thread.Sleep(100);
                        ValueChange = i + 1;
                    }
                    // Only the failure count (second argument) appears in the text.
                    TextMsg = string.Format("剩余{1}个交易单批量更新失败，更新失败原因：物流类型非快递", tradeList.Count - ErrorTradeList.Count, ErrorTradeList.Count);
                    // Re-enables the button once every trade has been visited.
                    IsEnable = true;
                    // Carries only the bill numbers that were actually saved, in trade order.
                    OnComplateDropDlyNo(new ComplateDropDlyNoEventArgs(complateDlyNos));
                });
                
               
            }
            catch (Exception ex)
            {
                // Reached only if creating the list or starting the task throws; exceptions inside
                // the task body are not caught here.
                TextMsg = string.Format("批量更新物流单号失败!");
                logger.ErrorFormat("批量更新物流单号失败!{0}", ex);
                IsEnable = true;
            }
        }
    }
}
