/*
 * Pushes waybill numbers for a batch of JD orders through the JD API, confirms each one by reading
 * the order back, and reports the outcome per trade. Init loads the carrier list and puts the view
 * in input mode, and InitChoice stores the trades, sets the shop's settings and log paths, and
 * restores the last chosen carrier index. SaveCommandExecute stamps the chosen carrier on every
 * trade and hands the list to ResendTrades on a background thread. That thread drives
 * DeliverTrade, saves each trade and updates the status, counter and progress properties. Failures
 * are merged per trade number into deliveryResults, which ShowDeliveryLog displays, while WriteLog
 * appends a text log.
 */
using App.JdApi;
using DevExpress.Mvvm;
using Dialogs;
using JdSdk.Domain.Delivery;
using JdSdk.Domain.Order;
using LoginSupport;
using OrderStatusMapping;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Switches a view between an input mode and a progress mode (see SwitchMode). LoginInfo must
    /// be set before Init and InitChoice, since Init reads its session key and InitChoice reads its
    /// shop key.
    /// </summary>
    public class DeliveryResendJDViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Set true when a background run starts and false after that run's final log line; it is a
        /// plain field written from the worker thread.
        /// </summary>
        public bool IsProcessing;
        string infoText;
        string iniPath;
        string logFilePath;
        /// <summary>
        /// Per-run counters, reset at the start of ResendTrades and shown through CounterStatus.
        /// </summary>
        int successCount;
        int failCount;
        /// <summary>
        /// Copied from the selected carrier in SaveCommandExecute before the worker starts;
        /// ResendTrades reads the name for trades that have no carrier name.
        /// </summary>
        string dlyCorpName;
        string dlyCorpCode;
        DeliveryType deliveryType;
        /// <summary>
        /// Starts empty in the constructor; GetDlyCorpInfo reads it by code.
        /// </summary>
        Dictionary<string, DlyCorpInfo> dlyCorps;
        /// <summary>
        /// Created once in Init and not cleared between runs, so results from earlier runs in the
        /// same instance stay and are merged by trade number.
        /// </summary>
        List<DeliveryResultInfo> deliveryResults;
        Trade tradeBll;
        List<TradeInfo> trades;
        ObservableCollection<CodeNameListItem> dlyCorpList;
        CodeNameListItem dlyCorpSelectedItem;
        int dlyCorpSelectedIndex;
        string orderStatus;
        string counterStatus;
        int progressBarMaximum;
        int progressBarValue;

        Visibility progressVisibility;
        Visibility inputVisibility;
        Visibility dlyCorpVisibility;
        bool btnOKEnabled;
        bool sendMessageEnabled;
        bool isSendMessage;
        DelegateCommand lnkViewLogNewCommand;
        DelegateCommand lnkViewLogCommand;
        LoginInfo loginInfo;

        public DeliveryResendJDViewModel()
        {
            LnkViewLogNewCommand = new DelegateCommand(ShowDeliveryLog);
            LnkViewLogCommand = new DelegateCommand(OpenLogFile);
            dlyCorps = new Dictionary<string, DlyCorpInfo>();
            tradeBll = new Trade();
        }

        public DelegateCommand LnkViewLogNewCommand
        {
            get
            {
                return lnkViewLogNewCommand;
            }
            set
            {
                lnkViewLogNewCommand = value;
            }
        }

        public DelegateCommand LnkViewLogCommand
        {
            get
            {
                return lnkViewLogCommand;
            }
            set
            {
                lnkViewLogCommand = value;
            }
        }

        public LoginInfo LoginInfo
        {
            get
            {
                return loginInfo;
            }
            set
            {
                loginInfo = value;
            }
        }

        /// <summary>
        /// Private and raises no change notification; InitChoice fills it and SaveCommandExecute
        /// reads it.
        /// </summary>
        List<TradeInfo> Trades
        {
            get
            {
                return trades;
            }
            set
            {
                trades = value;
            }
        }

        /// <summary>
        /// LoadDlyCorpList replaces the whole collection; items added afterwards notify through the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CodeNameListItem> DlyCorpList
        {
            get
            {
                return dlyCorpList;
            }
            set
            {
                if (dlyCorpList != value)
                {
                    dlyCorpList = value;

                    RaisePropertyChanged(LookupString(110118));
                }
            }
        }

        public CodeNameListItem DlyCorpSelectedItem
        {
            get
            {
                return dlyCorpSelectedItem;
            }
            set
            {
                if (dlyCorpSelectedItem != value)
                {
                    dlyCorpSelectedItem = value;

                    RaisePropertyChanged(LookupString(110144));
                }
            }
        }

        public int DlyCorpSelectedIndex
        {
            get
            {
                return dlyCorpSelectedIndex;
            }
            set
            {
                if (dlyCorpSelectedIndex != value)
                {
                    dlyCorpSelectedIndex = value;

                    RaisePropertyChanged(LookupString(110186));
                }
            }
        }

        public string OrderStatus
        {
            get
            {
                return orderStatus;
            }
            set
            {
                if (orderStatus != value)
                {
                    orderStatus = value;

                    RaisePropertyChanged(LookupString(110230));
                }
            }
        }

        public string CounterStatus
        {
            get
            {
                return counterStatus;
            }
            set
            {
                if (counterStatus != value)
                {
                    counterStatus = value;

                    RaisePropertyChanged(LookupString(110256));
                }
            }
        }

        public int ProgressBarMaximum
        {
            get
            {
                return progressBarMaximum;
            }
            set
            {
                if (progressBarMaximum != value)
                {
                    progressBarMaximum = value;

                    RaisePropertyChanged(LookupString(110286));
                }
            }
        }

        /// <summary>
        /// Only incremented through the main window dispatcher, so the read and the write both
        /// happen on the UI thread; ProgressBarMaximum holds the trade count.
        /// </summary>
        public int ProgressBarValue
        {
            get
            {
                return progressBarValue;
            }
            set
            {
                if (progressBarValue != value)
                {
                    progressBarValue = value;

                    RaisePropertyChanged(LookupString(110326));
                }
            }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                return progressVisibility;
            }
            set
            {
                if (progressVisibility != value)
                {
                    progressVisibility = value;

                    RaisePropertyChanged(LookupString(110362));
                }
            }
        }

        public Visibility InputVisibility
        {
            get
            {
                return inputVisibility;
            }
            set
            {
                if (inputVisibility != value)
                {
                    inputVisibility = value;

                    RaisePropertyChanged(LookupString(235642));
                }
            }
        }

        public Visibility DlyCorpVisibility
        {
            get
            {
                return dlyCorpVisibility;
            }
            set
            {
                if (dlyCorpVisibility != value)
                {
                    dlyCorpVisibility = value;

                    RaisePropertyChanged(LookupString(110402));
                }
            }
        }

        public bool BtnOKEnabled
        {
            get
            {
                return btnOKEnabled;
            }
            set
            {
                if (btnOKEnabled != value)
                {
                    btnOKEnabled = value;

                    RaisePropertyChanged(LookupString(110440));
                }
            }
        }

        public bool SendMessageEnabled
        {
            get
            {
                return sendMessageEnabled;
            }
            set
            {
                if (sendMessageEnabled != value)
                {
                    sendMessageEnabled = value;

                    RaisePropertyChanged(LookupString(110468));
                }
            }
        }

        public bool IsSendMessage
        {
            get
            {
                return isSendMessage;
            }
            set
            {
                if (isSendMessage != value)
                {
                    isSendMessage = value;

                    RaisePropertyChanged(LookupString(110508));
                }
            }
        }

        /// <summary>
        /// Creates deliveryResults, which MergeDeliveryResult searches, so a run started before
        /// Init would hit a null list there.
        /// </summary>
        public void Init()
        {
            LoadDlyCorpList();
            SwitchMode(0);

            deliveryResults = new List<DeliveryResultInfo>();
        }

        void LoadDlyCorpList()
        {
            DlyCorpList = new ObservableCollection<CodeNameListItem>();
            // Uses the session key from LoginInfo. A null result or a null list leaves DlyCorpList
            // empty with nothing selected.
            LogisticsCompanies logisticsCompanies = JdApiGateway.GetLogisticsCompanies(this.LoginInfo.SessionKey);

            if (logisticsCompanies != null && logisticsCompanies.LogisticsList != null)
            {
                List<LogisticsCompany> logisticsList = logisticsCompanies.LogisticsList;
                // Sorts in place by Sequence ascending, e.g. sequences 3, 1, 2 end up listed as 1,
                // 2, 3.
                logisticsList.Sort(delegate (LogisticsCompany a, LogisticsCompany b)
                {
                    return a.Sequence.CompareTo(b.Sequence);
                });

                foreach (LogisticsCompany item in logisticsList)
                {
                    // A null LogisticsId becomes an empty code, since ToString on an empty
                    // nullable returns an empty string.
                    long? logisticsId = item.LogisticsId;
                    CodeNameListItem listItem = new CodeNameListItem(logisticsId.ToString(), item.LogisticsName);
                    DlyCorpList.Add(listItem);
                }
            }

            // Only a non-empty list gets a default selection, and that selection is its first
            // entry.
            if (DlyCorpList.Count > 0)
            {
                DlyCorpSelectedItem = DlyCorpList[0];
            }
        }

        /// <summary>
        /// Both paths sit in the folder named by the shop key, so each shop keeps its own settings
        /// and log. The stored carrier index defaults to 0 when the settings file has no value.
        /// </summary>
        public void InitChoice(List<TradeInfo> trades)
        {
            this.trades = trades;
            iniPath = Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), LookupString(107834));
            // The log file's path is set nowhere else; it is kept beside the settings file.
            logFilePath = Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), "DeliveryResendJD.log");
            DlyCorpSelectedIndex = IniAccess.GetInt(iniPath, LookupString(250258), LookupString(110622), 0);
        }

        void ShowDeliveryLog()
        {
            // The window is given the deliveryResults list, which holds the failures collected so
            // far.
            DeliveryLog deliveryLog = new DeliveryLog(deliveryResults);
            deliveryLog.Show();
        }

        void OpenLogFile()
        {
            try
            {
                // Starts the program named by the looked-up string and passes the log path as its
                // argument. Any exception is shown in an error message box rather than thrown.
                Process.Start(LookupString(110652), logFilePath);
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage(e.Message, LookupString(110678), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Checks run in this order: a negative selected index or an offline login stops the method
        /// before any trade is touched.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            if (DlyCorpSelectedIndex < 0)
            {
                MessageBoxHelper.ShowMessage(LookupString(110686), LookupString(110746), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            deliveryType = DeliveryType.Offline;
            // Reads the selected item rather than the index; the index is what gets saved to the
            // settings file at the end.
            dlyCorpName = DlyCorpSelectedItem.Name;
            dlyCorpCode = DlyCorpSelectedItem.Code;

            if (!this.LoginInfo.IsOnline)
            {
                MessageBoxHelper.ShowMessage(LookupString(110840));
                return;
            }

            SwitchMode(1);
            ShowOrderStatus(LookupString(108498));
            // Every trade is stamped with the chosen carrier code and name before the worker
            // starts, so DeliverTrade sends this code for all of them.
            if (deliveryType == DeliveryType.Offline)
            {
                foreach (TradeInfo tradeInfo in Trades)
                {
                    tradeInfo.DlyCorpCode = dlyCorpCode;
                    tradeInfo.DlyCorp = dlyCorpName;
                }
            }

            List<TradeInfo> tradeList = Trades;
            if (tradeList.Count != 0)
            {
                // A background thread does not keep the process alive if the app exits during a
                // run, and this method returns without waiting for the thread.
                Thread thread = new Thread(new ParameterizedThreadStart(ResendTrades));
                thread.IsBackground = true;
                thread.Start(tradeList);
            }
            else
            {
                // An empty list returns the view to input mode and shows a message.
                SwitchMode(0);
                MessageBoxHelper.ShowCaptionMessage(LookupString(108516), LookupString(732));
            }

            // Runs on both branches, possibly while the worker is already processing. It stores
            // the index under the same section and key that InitChoice reads.
            IniAccess.WriteInt(iniPath, LookupString(250258), LookupString(110622), DlyCorpSelectedIndex);
        }

        /// <summary>
        /// Runs on the worker thread. For each trade it sends the waybill, pauses, reads the order
        /// back, decides success, updates the counters and progress, then saves the trade through
        /// tradeBll.
        /// </summary>
        private void ResendTrades(object param)
        {
            IsProcessing = true;
            successCount = 0;
            failCount = 0;
            List<TradeInfo> tradeList = param as List<TradeInfo>;

            // Removes the previous run's log so the file holds only this run. Any error while
            // deleting is ignored, and WriteLog then appends to the existing file.
            try
            {
                if (File.Exists(logFilePath))
                {
                    File.Delete(logFilePath);
                }
            }
            catch
            {
            }
            WriteLog(LookupString(236170));

            bool isSuccess = false;
            SetProgressMaximum(tradeList.Count);
            List<TradeInfo> succeededTrades = new List<TradeInfo>();

            foreach (TradeInfo trade in tradeList)
            {
                // A trade keeps its own carrier name; the selected name is used only when that
                // name is null or empty.
                trade.DlyCorp = string.IsNullOrEmpty(trade.DlyCorp) ? dlyCorpName : trade.DlyCorp;
                ShowOrderStatus(string.Format(LookupString(236628), trade.TradeNo));
                isSuccess = DeliverTrade(trade);
                // Together with the second pause, each trade takes at least 200 ms, e.g. at least
                // 10 seconds for 50 trades.
                Thread.Sleep(100);
                ShowOrderStatus(string.Format(LookupString(109242), trade.TradeNo));

                string statusName = "";
                string waybill = "";
                // Reads the order back after the update to confirm the waybill; the last argument
                // is a looked-up string passed through to the gateway.
                JdSdk.Domain.Order.OrderInfo order = JdApiGateway.GetOrderInfo(trade.TradeNo, this.LoginInfo.SessionKey, LookupString(110924));
                if (order != null)
                {
                    statusName = TradeStatusResolver.LookupStatusName(order.OrderState);
                    waybill = order.Waybill;
                }
                // A matching waybill counts as success even when DeliverTrade returned false. If
                // the lookup returned null, waybill stays empty, so only a trade with an empty
                // DlyBillNo matches.
                if (trade.DlyBillNo == waybill)
                {
                    isSuccess = true;
                }
                Thread.Sleep(100);

                // On success, ShipStatus is set to 1. On failure, ShipStatus is set to 3,
                // ColorMark to 203, and a result entry is recorded.
                if (isSuccess)
                {
                    successCount++;
                    trade.ShipStatus = 1;
                    succeededTrades.Add(trade);
                    ShowOrderStatus(string.Format(LookupString(236712), trade.TradeNo));
                }
                else
                {
                    failCount++;
                    trade.ShipStatus = 3;
                    trade.ColorMark = 203;
                    ShowOrderStatus(string.Format(LookupString(236754), trade.TradeNo));

                    DeliveryResultInfo resultInfo = new DeliveryResultInfo();
                    resultInfo.TradeNo = trade.TradeNo;
                    resultInfo.BuyerIdent = trade.BuyerIdent;
                    resultInfo.IsSucc = false;
                    resultInfo.StatusDesc = statusName;
                    resultInfo.Reason = LookupString(108282);
                    // updateStatus is true, so the status name read from the order replaces the
                    // one DeliverTrade stored for this trade, as long as it is not empty.
                    MergeDeliveryResult(resultInfo, true);
                }

                // Shows successes, failures and the total, e.g. 7, 2 and 10 after nine of ten
                // trades.
                ShowCounterStatus(string.Format(LookupString(108384), successCount, failCount, tradeList.Count));
                MainWindow.GetInstance().Dispatcher.Invoke(new ThreadStart(delegate { ProgressBarValue += 1; }), new object[0]);
                // Every trade is saved after its status fields are set, the failed ones included.
                tradeBll.Update(trade);
            }

            ShowOrderStatus(LookupString(108440));
            WriteLog(LookupString(250296));
            IsProcessing = false;
        }

        void SetProgressMaximum(int cnt)
        {
            ProgressBarMaximum = cnt;
        }

        /// <summary>
        /// 0 selects input mode. Any other value selects progress mode, which hides the input,
        /// shows the progress and clears BtnOKEnabled and SendMessageEnabled.
        /// </summary>
        void SwitchMode(int mType)
        {
            if (mType == 0)
            {
                InputVisibility = Visibility.Visible;
                ProgressVisibility = Visibility.Collapsed;
                BtnOKEnabled = true;
                SendMessageEnabled = true;
            }
            else
            {
                InputVisibility = Visibility.Collapsed;
                ProgressVisibility = Visibility.Visible;
                BtnOKEnabled = false;
                SendMessageEnabled = false;
            }
        }

        void ShowOrderStatus(object text)
        {
            OrderStatus = text.ToString();
        }

        void ShowCounterStatus(object text)
        {
            CounterStatus = text.ToString();
        }

        /// <summary>
        /// Keeps one entry per TradeNo, and a null entity is ignored. A new trade number is added
        /// as is. For a repeat, the new Reason is appended to the existing one after the looked-up
        /// separator, e.g. "A" then "B" gives "A", separator, "B". IsSucc is overwritten.
        /// StatusDesc is replaced only when updateStatus is set and the new value is non-empty, and
        /// BuyerIdent only when the new value is non-empty.
        /// </summary>
        void MergeDeliveryResult(DeliveryResultInfo entity, bool updateStatus)
        {
            if (entity == null)
            {
                return;
            }

            DeliveryResultInfo existing = deliveryResults.Find((DeliveryResultInfo o) => o.TradeNo == entity.TradeNo);
            if (existing == null)
            {
                deliveryResults.Add(entity);
                return;
            }

            existing.Reason = existing.Reason + LookupString(1140) + entity.Reason;
            if (updateStatus && !string.IsNullOrEmpty(entity.StatusDesc))
            {
                existing.StatusDesc = entity.StatusDesc;
            }
            existing.IsSucc = entity.IsSucc;
            if (!string.IsNullOrEmpty(entity.BuyerIdent))
            {
                existing.BuyerIdent = entity.BuyerIdent;
            }
        }

        /// <summary>
        /// Returns null for a null or empty code. A code absent from dlyCorps makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        DlyCorpInfo GetDlyCorpInfo(string dlyCorpCode)
        {
            DlyCorpInfo info = null;
            if (!string.IsNullOrEmpty(dlyCorpCode))
                info = dlyCorps[dlyCorpCode];
            return info;
        }

        void PrepareTrade(TradeInfo trade)
        {
        }

        /// <summary>
        /// Each call opens the file, appends one line and closes it, so the file is created on
        /// first use. FileShare.ReadWrite lets the log be opened elsewhere while a run is writing
        /// to it. Each line starts with the current time in a looked-up format.
        /// </summary>
        void WriteLog(string text)
        {
            using (Stream stream = File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(DateTime.Now.ToString(LookupString(111034)) + text);
                    writer.Close();
                }
                stream.Close();
            }
        }

        /// <summary>
        /// Returns false on an API error or an exception and true otherwise. Only an API error adds
        /// a result entry. An exception is just logged, so the failure entry that ResendTrades adds
        /// is then the first one for that trade.
        /// </summary>
        bool DeliverTrade(TradeInfo trade)
        {
            bool result;
            try
            {
                // Captured before the call, so the recorded status describes the trade as it was
                // loaded.
                string stateDesc = trade.StateDesc;
                ApiResult apiResult = JdApiGateway.OrderSopWaybillUpdate(trade.TradeNo, trade.DlyCorpCode, trade.DlyBillNo, this.LoginInfo.SessionKey);
                if (apiResult.IsError)
                {
                    WriteLog(LookupString(111078) + trade.TradeNo + LookupString(1140) + apiResult.ErrMsg + LookupString(236924));

                    DeliveryResultInfo resultInfo = new DeliveryResultInfo();
                    resultInfo.TradeNo = trade.TradeNo;
                    resultInfo.BuyerIdent = trade.BuyerIdent;
                    resultInfo.IsSucc = false;
                    resultInfo.StatusDesc = stateDesc;
                    resultInfo.Reason = apiResult.ErrMsg;
                    // updateStatus is false, but a new trade number is added whole, so this state
                    // description is kept unless ResendTrades later supplies a non-empty one.
                    MergeDeliveryResult(resultInfo, false);
                    result = false;
                }
                else
                {
                    // Only a successful update stamps ConsignTime, and it uses the local time.
                    trade.ConsignTime = DateTime.Now;
                    WriteLog(LookupString(111078) + trade.TradeNo + LookupString(236894));
                    result = true;
                }
            }
            catch (Exception e)
            {
                WriteLog(LookupString(111078) + trade.TradeNo + LookupString(1140) + e.Message + LookupString(236924));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// All user-visible text, settings keys, format strings and property-change names in this
        /// class come from numeric ids resolved here.
        /// </summary>
        static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
