/*
 * Drives a WPF dialog that ships a batch of Zhe800 trades. It lists courier codes from the pair
 * cache and lets the user pick one. On confirm it stamps that courier on every trade and processes
 * the trades on a background thread. For each trade, HandleTrade queries the remote order, submits
 * the shipment only when the order status is 2, and queues a delivery submission. LoadData then
 * re-reads the order, counts successes and failures, advances the progress bar through the main
 * window's dispatcher and saves the trade, while failures are merged per trade number for the log
 * window and each step is appended to a text log. Init and InitChoice must run before the confirm
 * command, since they create the result list and the settings path.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models.Zhe800Models;
using Zenmetra.Views;
using Clock;
using Dialogs;
using DlyPairSync;
using LoginSupport;
using RegionLookup;
using Serialization;
using Zhe800StatusMapping;
using Order = Zenmetra.ViewModels.Models.Zhe800Models.Order;
using ResourceLookup = Resources2.ResourceLookup;
using DeliverySyncWorker = CallForwarder.DeliverySyncWorker;

namespace Zenmetra.ViewModels
{
	public class DeliveryZhe800ViewModel : ZenmetraViewModel
	{
		/// <summary>
		/// Shared by all instances; created once in the static constructor and used in LoadData to
		/// look up each trade's form type.
		/// </summary>
		private static readonly UserDlyForms userDlyFormsBLL;
		/// <summary>
		/// Public flag that is true while LoadData runs on its worker thread and false once its
		/// loop ends.
		/// </summary>
		public bool IsProcessing = false;

		/// <summary>
		/// Success and failure counts for the current batch; LoadData resets both to zero and
		/// formats them into CounterStatus after each trade.
		/// </summary>
		private int tbCounter;
		private int btxtFailCounter;
		private string s_dly_numName;
		private string s_dly_numPath;
		private string s_dly_logFullPath;
		/// <summary>
		/// Courier code chosen in SaveCommandExecute; stamped onto every trade and used in LoadData
		/// as the fallback when a trade's DlyCorp is empty.
		/// </summary>
		private string PCP;
		private string sZhe800WuliuCode;
		/// <summary>
		/// Region id resolved from the shop's state, city and district before the worker starts,
		/// then passed into each queued delivery submission.
		/// </summary>
		private long regionCode;
		/// <summary>
		/// Wires the two log links to their handlers; all other state is prepared by Init and
		/// InitChoice.
		/// </summary>
		public DeliveryZhe800ViewModel()
		{
			this.LnkViewLogNewCommand = new DevExpress.Mvvm.DelegateCommand(this.LnkViewLogNew);
			this.LnkViewLogCommand = new DevExpress.Mvvm.DelegateCommand(this.LnkViewLog);
		}
		private DevExpress.Mvvm.DelegateCommand _lnkViewLogNewCommand;
		public DevExpress.Mvvm.DelegateCommand LnkViewLogNewCommand
		{
			get
			{
				return this._lnkViewLogNewCommand;
			}
			set
			{
				this._lnkViewLogNewCommand = value;
			}
		}
		private DevExpress.Mvvm.DelegateCommand _lnkViewLogCommand;
		public DevExpress.Mvvm.DelegateCommand LnkViewLogCommand
		{
			get
			{
				return this._lnkViewLogCommand;
			}
			set
			{
				this._lnkViewLogCommand = value;
			}
		}
		private DeliveryType dlyType;
		public LoginInfo LoginInfo { get; set; }
		/// <summary>
		/// Per-trade failure records shown by the log window; created in Init, so Init must run
		/// before any batch or the Find in AddDeliveryResult fails on null.
		/// </summary>
		private List<DeliveryResultInfo> deliveryResult;
		private List<TradeInfo> Trades { get; set; }
		private Dictionary<string, DlyCorpInfo> dlyCorpDict;
		/// <summary>
		/// Data-access object whose Update persists each trade at the end of its iteration in
		/// LoadData.
		/// </summary>
		private Zenmetra.BLL.Trade bll = new Zenmetra.BLL.Trade();

		private ObservableCollection<string> _DlyCorpList;
		public ObservableCollection<string> DlyCorpList
		{
			get
			{
				return _DlyCorpList;
			}
			set
			{
				// Notifies only on a real change; the property name comes from the resource lookup
				// instead of a literal.
				if (_DlyCorpList != value)
				{
					_DlyCorpList = value;
					RaisePropertyChanged(ResourceLookup.GetString2(110118));
				}
			}
		}

		private string _DlyCorpSelectedItem;
		public string DlyCorpSelectedItem
		{
			get
			{
				return _DlyCorpSelectedItem;
			}
			set
			{
				if (_DlyCorpSelectedItem != value)
				{
					_DlyCorpSelectedItem = value;
					RaisePropertyChanged("DlyCorpSelectedItem");
				}
			}
		}

		private int _DlyCorpSelectedIndex = 0;
		public int DlyCorpSelectedIndex
		{
			get
			{
				return _DlyCorpSelectedIndex;
			}
			set
			{
				if (_DlyCorpSelectedIndex != value)
				{
					_DlyCorpSelectedIndex = value;
					RaisePropertyChanged("DlyCorpSelectedIndex");
				}
			}
		}

		private string _OrderStatus;
		public string OrderStatus
		{
			get
			{
				return _OrderStatus;
			}
			set
			{
				if (_OrderStatus != value)
				{
					_OrderStatus = value;
					RaisePropertyChanged("OrderStatus");
				}
			}
		}

		private string _CounterStatus;
		public string CounterStatus
		{
			get
			{
				return _CounterStatus;
			}
			set
			{
				if (_CounterStatus != value)
				{
					_CounterStatus = value;
					RaisePropertyChanged("CounterStatus");
				}
			}
		}


		private int _ProgressBarMaximum = 0;
		public int ProgressBarMaximum
		{
			get
			{
				return _ProgressBarMaximum;
			}
			set
			{
				if (_ProgressBarMaximum != value)
				{
					_ProgressBarMaximum = value;
					RaisePropertyChanged("ProgressBarMaximum");
				}
			}
		}

		private int _ProgressBarValue = 0;
		public int ProgressBarValue
		{
			get
			{
				return _ProgressBarValue;
			}
			set
			{
				if (_ProgressBarValue != value)
				{
					_ProgressBarValue = value;
					RaisePropertyChanged("ProgressBarValue");
				}
			}
		}

		/// <summary>
		/// The progress area starts hidden and the input area visible; VisibilityParameters swaps
		/// the two.
		/// </summary>
		private Visibility _ProgressVisibility = Visibility.Collapsed;
		public Visibility ProgressVisibility
		{
			get
			{
				return _ProgressVisibility;
			}
			set
			{
				if (_ProgressVisibility != value)
				{
					_ProgressVisibility = value;
					RaisePropertyChanged("ProgressVisibility");
				}
			}
		}

		private Visibility _InputVisibility = Visibility.Visible;
		public Visibility InputVisibility
		{
			get
			{
				return _InputVisibility;
			}
			set
			{
				if (_InputVisibility != value)
				{
					_InputVisibility = value;
					RaisePropertyChanged("InputVisibility");
				}
			}
		}

		private Visibility _DlyCorpVisibility = Visibility.Visible;
		public Visibility DlyCorpVisibility
		{
			get
			{
				return _DlyCorpVisibility;
			}
			set
			{
				if (_DlyCorpVisibility != value)
				{
					_DlyCorpVisibility = value;
					RaisePropertyChanged("DlyCorpVisibility");
				}
			}
		}

		private bool _BtnOKEnabled = true;
		public bool BtnOKEnabled
		{
			get
			{
				return _BtnOKEnabled;
			}
			set
			{
				if (_BtnOKEnabled != value)
				{
					_BtnOKEnabled = value;
					RaisePropertyChanged("BtnOKEnabled");
				}
			}
		}

		private bool _SendMessageEnabled = false;
		public bool SendMessageEnabled
		{
			get
			{
				return _SendMessageEnabled;
			}
			set
			{
				if (_SendMessageEnabled != value)
				{
					_SendMessageEnabled = value;
					RaisePropertyChanged("SendMessageEnabled");
				}
			}
		}

		private bool _IsSendMessage = false;
		public bool IsSendMessage
		{
			get
			{
				return _IsSendMessage;
			}
			set
			{
				if (_IsSendMessage != value)
				{
					_IsSendMessage = value;
					RaisePropertyChanged("IsSendMessage");
				}
			}
		}

		static DeliveryZhe800ViewModel()
		{

			userDlyFormsBLL = new UserDlyForms();
		}

		/// <summary>
		/// Must be called before use: creates the result list, puts the dialog into input mode and
		/// fills the courier list.
		/// </summary>
		public void Init()
		{

			deliveryResult = new List<DeliveryResultInfo>();

			VisibilityParameters(0);
			SearchSendSource();
		}

		private void SearchSendSource()
		{
			// Rebuilds the courier list from the pair cache, keeping each code once.
			DlyCorpList = new ObservableCollection<string>();
			Dictionary<string, DlyPairItemInfo> dlyCorp = DlyPairService.LoadPairCache();
			if (dlyCorp != null)
			{
				// The Where runs lazily while items are added, so IsNewDlyCorp sees codes already
				// taken; cache values with codes X, Y, X yield the list X, Y.
				foreach (DlyPairItemInfo item in dlyCorp.Values.Where(IsNewDlyCorp))
				{
					DlyCorpList.Add(item.Code);
				}
			}
			// With no cached pairs the selected item is left unset.
			if (DlyCorpList.Count > 0)
			{
				DlyCorpSelectedItem = DlyCorpList[0];
			}
		}

		/// <summary>
		/// Receives the trades to ship; LoginInfo must already be set because the shop key builds
		/// the settings path, from which the last courier index is restored, defaulting to 0.
		/// </summary>
		public void InitChoice(List<TradeInfo> trades, DeliveryType dlyType)
		{
			this.dlyType = dlyType;
			this.Trades = trades;

			this.s_dly_numPath = Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), ResourceLookup.GetString2(107834));
			DlyCorpSelectedIndex = IniAccess.GetInt(s_dly_numPath, ResourceLookup.GetString2(250468), ResourceLookup.GetString2(110622), 0);
		}

		/// <summary>
		/// Opens the log window over the accumulated records; every record added in this class has
		/// IsSucc false.
		/// </summary>
		private void LnkViewLogNew()
		{
			DeliveryLog view = new DeliveryLog(deliveryResult);
			view.Show();
		}

		/// <summary>
		/// Opens the text log through the program named by the resource string, passing the log
		/// path; any start error is shown in a message box.
		/// </summary>
		private void LnkViewLog()
		{
			try
			{
				System.Diagnostics.Process.Start(ResourceLookup.GetString2(110652), this.s_dly_logFullPath);
			}
			catch (Exception ex)
			{
				MessageBoxHelper.ShowMessage(ex.Message, "打开日志文件失败", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Validates the choice, switches the dialog to progress mode and starts LoadData on a
		/// background thread with the full trade list.
		/// </summary>
		protected override void SaveCommandExecute(Window win)
		{
			// An index below zero means no courier is selected.
			if (DlyCorpSelectedIndex < 0)
			{
				MessageBoxHelper.ShowMessage("没有选择快递公司", "选择快递公司", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			// Forcing ZENMETRA makes the check below always true, so every trade gets the selected
			// courier.
			this.dlyType = DeliveryType.ZENMETRA;

			this.PCP = this.DlyCorpSelectedItem;

			// The offline check runs before the dialog changes mode, so returning here leaves the
			// input area visible.
			if (!this.LoginInfo.IsOnline)
			{
				MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(110840));
				return;
			}

			VisibilityParameters(1);

			UpadteControlState("配置参数...");
			if (dlyType == DeliveryType.ZENMETRA)
			{
				foreach (TradeInfo tempTrade in Trades)
				{
					tempTrade.DlyCorp = this.PCP;
				}
			}
			List<TradeInfo> dlyTrades = Trades;

			// An empty list returns the dialog to input mode and shows a message instead of
			// starting the worker.
			if (dlyTrades.Count == 0)
			{
				VisibilityParameters(0);
				MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(108516), ResourceLookup.GetString2(732));
			}
			else
			{
				this.regionCode = RegionResolver.ResolveRegionId(this.LoginInfo.ShopState, this.LoginInfo.ShopCity, this.LoginInfo.ShopDistrict);

				// 发货，后台线程执行
				ParameterizedThreadStart pts = new ParameterizedThreadStart(LoadData);
				// IsBackground lets the application exit without waiting for the batch to finish.
				Thread t = new Thread(pts);
				t.IsBackground = true;
				t.Start(dlyTrades);
			}

			// The chosen index is saved in both branches, so the next InitChoice restores it.
			IniAccess.WriteInt(s_dly_numPath, ResourceLookup.GetString2(250468), ResourceLookup.GetString2(110622), DlyCorpSelectedIndex);
		}

		/// <summary>
		/// Worker-thread loop over the trades passed in as a List&lt;TradeInfo&gt;; it sets bound
		/// properties from this thread and marshals only the progress step to the main window's
		/// dispatcher.
		/// </summary>
		private void LoadData(object obj)
		{
			ThreadStart progressStep = null;

			IsProcessing = true;
			tbCounter = 0;
			btxtFailCounter = 0;//失败数量

			var tempTrades = obj as List<TradeInfo>;

			// Clears the previous run's log; any delete error is ignored, so the batch continues
			// and PrintLog appends to the existing file.
			try
			{
				if (File.Exists(this.s_dly_logFullPath))
					File.Delete(this.s_dly_logFullPath);
			}
			catch
			{ }

			PrintLog(ResourceLookup.GetString2(110876));

			bool ret = false;
			SetProgressMaximum(tempTrades.Count);

			var sendResulttrades = new List<TradeInfo>();

			foreach (var trade in tempTrades)
			{
				// mdType stays 0 when the trade's form has no UserDlyFormsInfo; it is forwarded to
				// the queued submission.
				int mdType = 0;
				UserDlyFormsInfo dlyFormsInfo = userDlyFormsBLL.GetUserKDFormInfo(trade.DlyForm);
				if (dlyFormsInfo != null)
				{
					mdType = dlyFormsInfo.MdType;
				}

				trade.DlyCorp = string.IsNullOrEmpty(trade.DlyCorp) ? this.PCP : trade.DlyCorp;

				UpadteControlState(string.Format(ResourceLookup.GetString2(110892), trade.TradeNo));
				// HandleTrade does the shipping; its result decides success or failure below,
				// after the status refresh.
				ret = HandleTrade(trade, mdType);
				Thread.Sleep(100);

				UpadteControlState(string.Format(ResourceLookup.GetString2(109242), trade.TradeNo));
				PrintLog(string.Format(ResourceLookup.GetString2(109242), trade.TradeNo));

				string statusMessage = "";
				// Re-queries the order after HandleTrade so the trade carries the latest status
				// and express number before it is counted and saved.
				ApiResult<string> resTrade = DlyPairService.QueryDlyPairByTime(this.LoginInfo.SessionKey, Convert.ToInt64(trade.TradeNo));
				if (!resTrade.result)
				{
					UpadteControlState(string.Format(ResourceLookup.GetString2(250502), trade.TradeNo, resTrade.code, resTrade.msg));
					PrintLog(string.Format(ResourceLookup.GetString2(250544), trade.TradeNo, resTrade.msg));
					// This continue, like the one below, skips the counters, the progress step and
					// bll.Update for this trade, whatever HandleTrade returned.
					continue;
				}
				if (string.IsNullOrWhiteSpace(resTrade.data))
				{
					UpadteControlState(string.Format(ResourceLookup.GetString2(250578), trade.TradeNo));
					PrintLog(string.Format(ResourceLookup.GetString2(250578), trade.TradeNo));
					continue;
				}

				// A null order leaves statusMessage empty and the trade's state fields as
				// HandleTrade set them.
				Order order = PayloadDecoder.DeserializePayload<Order>(resTrade.data);
				if (order != null)
				{
					statusMessage = TradeStatusMapper.GetStatusMessage(order.status);
					PrintLog(ResourceLookup.GetString2(110992) + trade.TradeNo + ResourceLookup.GetString2(111002) + statusMessage);
					trade.State = order.status.ToString();
					trade.StateInt = (int)TradeStatusMapper.ToTradeStatus(order.status);
					trade.StateDesc = statusMessage;
					if (!string.IsNullOrEmpty(order.express_no))
					{
						trade.WuliuId = order.express_no;
						trade.DlyBillNo = order.express_no;
					}
				}

				Thread.Sleep(100);

				// Success sets ShipStatus 1; failure sets ShipStatus 3 and merges a record passed
				// with isSucc true, so its StatusDesc replaces a stored one when non-empty.
				if (ret)
				{
					tbCounter++;
					trade.ShipStatus = 1;
					sendResulttrades.Add(trade);
					UpadteControlState(string.Format(ResourceLookup.GetString2(109282), trade.TradeNo));
				}
				else
				{
					btxtFailCounter++;
					trade.ShipStatus = 3;
					UpadteControlState(string.Format(ResourceLookup.GetString2(109308), trade.TradeNo));

					DeliveryResultInfo drs = new DeliveryResultInfo();
					drs.TradeNo = trade.TradeNo;
					drs.BuyerIdent = trade.BuyerIdent;
					drs.IsSucc = false;
					drs.StatusDesc = statusMessage;
					drs.Reason = ResourceLookup.GetString2(108282);
					AddDeliveryResult(drs, true);
				}

				UpdateCounterStatus(string.Format(ResourceLookup.GetString2(108384), tbCounter, btxtFailCounter, tempTrades.Count));

				// The delegate is built once and reused for every trade.
				if (progressStep == null)
				{
					progressStep = new ThreadStart(IncreaseProgress);
				}
				// Invoke blocks until the UI thread has incremented ProgressBarValue, keeping the
				// bar in step with the loop.
				MainWindow.GetInstance().Dispatcher.Invoke(progressStep, new object[0]);

				// Persists the trade with its refreshed status, express number and ShipStatus.
				bll.Update(trade);
			}

			PrintLog(ResourceLookup.GetString2(111018));

			IsProcessing = false;
		}

		private void SetProgressMaximum(int ctr)
		{
			this.ProgressBarMaximum = ctr;
		}

		/// <summary>
		/// 0 shows input and enables the buttons; any other value shows progress and disables them.
		/// </summary>
		private void VisibilityParameters(int vis)
		{
			if (vis == 0)
			{
				this.InputVisibility = Visibility.Visible;
				this.ProgressVisibility = Visibility.Collapsed;
				this.BtnOKEnabled = true;
				this.SendMessageEnabled = true;
			}
			else
			{
				this.InputVisibility = Visibility.Collapsed;
				this.ProgressVisibility = Visibility.Visible;
				this.BtnOKEnabled = false;
				this.SendMessageEnabled = false;
			}
		}

		private void UpadteControlState(object var)
		{
			this.OrderStatus = var.ToString();
		}

		private void UpdateCounterStatus(object var)
		{
			this.CounterStatus = var.ToString();
		}

		/// <summary>
		/// Merges records by TradeNo: the first record for a trade is stored as is, later ones
		/// append their Reason after a semicolon, so reasons A then B become A;B.
		/// </summary>
		private void AddDeliveryResult(DeliveryResultInfo drsinfo, bool isSucc)
		{
			if (drsinfo == null)
			{
				return;
			}

			DeliveryResultInfo oldDrsinfo = this.deliveryResult.Find(
					o =>
					{
						return (o.TradeNo == drsinfo.TradeNo);
					});
			if (oldDrsinfo == null)
			{
				this.deliveryResult.Add(drsinfo);
				return;
			}

			oldDrsinfo.Reason = oldDrsinfo.Reason + ";" + drsinfo.Reason;
			// StatusDesc is replaced only when isSucc is true and the new value is non-empty,
			// while IsSucc always takes the newest value.
			if (isSucc && !string.IsNullOrEmpty(drsinfo.StatusDesc))
			{
				oldDrsinfo.StatusDesc = drsinfo.StatusDesc;
			}
			oldDrsinfo.IsSucc = drsinfo.IsSucc;
			// The stored BuyerIdent is kept unless the new one is non-empty.
			if (!string.IsNullOrEmpty(drsinfo.BuyerIdent))
			{
				oldDrsinfo.BuyerIdent = drsinfo.BuyerIdent;
			}
		}

		/// <summary>
		/// 根据快递id
		/// </summary>
		/// <param name="dly"></param>
		/// <returns></returns>
		private DlyCorpInfo GetLogisticPanelString(string dly)
		{
			// Returns null for a null or empty code; a non-empty code missing from dlyCorpDict
			// makes the indexer throw KeyNotFoundException.
			DlyCorpInfo dlyCorpInfo = null;
			if (!string.IsNullOrEmpty(dly))
			{
				dlyCorpInfo = this.dlyCorpDict[dly];
			}

			return dlyCorpInfo;
		}

		private void AddSendResultTrade(TradeInfo trade)
		{
		}

		//常规日志
		private void PrintLog(string msg)
		{
			// Opens the file per message in append mode, which creates it if missing;
			// FileShare.ReadWrite lets the log be opened elsewhere while the batch writes, and
			// each line is prefixed with a yyyyMMdd HH:mm:ss timestamp.
			using (FileStream fs = File.Open(s_dly_logFullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
			{
				using (StreamWriter sw = new StreamWriter(fs))
				{
					sw.WriteLine(DateTime.Now.ToString("yyyyMMdd HH:mm:ss: ") + msg);
					sw.Close();
				}

				fs.Close();
			}
		}

		/// <summary>
		/// Ships one trade: returns true only after the order has status 2, the shipment call
		/// reports success and the submission is queued; every earlier exit logs the cause and
		/// returns false.
		/// </summary>
		private bool HandleTrade(Zenmetra.Models.TradeInfo trade, int mdType)
		{
			try
			{
				string stateDesc = trade.StateDesc;

				// Convert.ToInt64 throws for a non-numeric TradeNo; the catch below turns that
				// into false.
				ApiResult<string> resTrade = DlyPairService.QueryDlyPairByTime(this.LoginInfo.SessionKey, Convert.ToInt64(trade.TradeNo));
				if (!resTrade.result)
				{
					UpadteControlState(string.Format(ResourceLookup.GetString2(250544), trade.TradeNo, resTrade.msg));
					this.PrintLog(string.Format(ResourceLookup.GetString2(250626), trade.TradeNo, resTrade.msg));
					return false;
				}
				if (string.IsNullOrWhiteSpace(resTrade.data))
				{
					UpadteControlState(string.Format(ResourceLookup.GetString2(250578), trade.TradeNo));
					this.PrintLog(string.Format(ResourceLookup.GetString2(250674), trade.TradeNo, resTrade.msg));
					return false;
				}

				var order = PayloadDecoder.DeserializePayload<Order>(resTrade.data);
				// An undecodable payload is recorded with the trade's previous StateDesc, since
				// the order gave none.
				if (order == null)
				{
					this.PrintLog("发货 淘宝交易号:" + trade.TradeNo + ResourceLookup.GetString2(111086));

					DeliveryResultInfo drs1 = new DeliveryResultInfo();
					drs1.TradeNo = trade.TradeNo;
					drs1.BuyerIdent = trade.BuyerIdent;
					drs1.IsSucc = false;
					drs1.StatusDesc = trade.StateDesc;
					drs1.Reason = ResourceLookup.GetString2(111124);
					AddDeliveryResult(drs1, false);

					return false;
				}

				// Status and express number are copied onto the trade before the status gate, so
				// they are kept even when shipping is refused.
				stateDesc = TradeStatusMapper.GetStatusMessage(order.status);
				trade.State = order.status.ToString();
				trade.StateInt = (int)TradeStatusMapper.ToTradeStatus(order.status);
				trade.StateDesc = stateDesc;
				if (!string.IsNullOrEmpty(order.express_no))
				{
					trade.WuliuId = order.express_no;
					trade.DlyBillNo = order.express_no;
				}

				// Only status 2 proceeds; other statuses are recorded with isSucc true, so their
				// StatusDesc replaces any earlier one.
				if (order.status != 2)
				{
					this.PrintLog("发货 淘宝交易号:" + trade.TradeNo + ResourceLookup.GetString2(250736));

					DeliveryResultInfo drs2 = new DeliveryResultInfo();
					drs2.TradeNo = trade.TradeNo;
					drs2.BuyerIdent = trade.BuyerIdent;
					drs2.IsSucc = false;
					drs2.StatusDesc = stateDesc;
					drs2.Reason = ResourceLookup.GetString2(111326);
					AddDeliveryResult(drs2, true);

					return false;
				}

				// Sends the shipment with the courier code and bill number; the bill number is the
				// express number copied above when the order had one.
				ApiResult<string> resAddDelivery = DlyPairService.QueryPairByParameters(this.LoginInfo.SessionKey, trade.TradeNo, trade.DlyBillNo, trade.DlyCorp);
				if (!resAddDelivery.result)
				{
					this.PrintLog(string.Concat(new string[] { "发货 淘宝交易号:", trade.TradeNo, "  失败原因:", resAddDelivery.msg, " 交互服务器失败，请与开发人员联系！" }));

					DeliveryResultInfo drs3 = new DeliveryResultInfo();
					drs3.TradeNo = trade.TradeNo;
					drs3.BuyerIdent = trade.BuyerIdent;
					drs3.IsSucc = false;
					drs3.StatusDesc = stateDesc;
					drs3.Reason = resAddDelivery.msg;
					AddDeliveryResult(drs3, false);

					return false;
				}
				if (string.IsNullOrWhiteSpace(resAddDelivery.data))
				{
					this.PrintLog("发货 淘宝交易号:" + trade.TradeNo + ResourceLookup.GetString2(250798));

					DeliveryResultInfo drs4 = new DeliveryResultInfo();
					drs4.TradeNo = trade.TradeNo;
					drs4.BuyerIdent = trade.BuyerIdent;
					drs4.IsSucc = false;
					drs4.StatusDesc = stateDesc;
					drs4.Reason = ResourceLookup.GetString2(250826);
					AddDeliveryResult(drs4, false);

					return false;
				}

				// A null SendInfo would throw on is_success and be caught below as a failure.
				SendInfo sendInfo = PayloadDecoder.DeserializePayload<SendInfo>(resAddDelivery.data);
				if (sendInfo.is_success == 0)
				{
					this.PrintLog(string.Concat(new string[] { "发货 淘宝交易号:", trade.TradeNo, "  失败原因:", sendInfo.error_description, " 交互服务器失败，请与开发人员联系！" }));

					DeliveryResultInfo drs5 = new DeliveryResultInfo();
					drs5.TradeNo = trade.TradeNo;
					drs5.BuyerIdent = trade.BuyerIdent;
					drs5.IsSucc = false;
					drs5.StatusDesc = stateDesc;
					drs5.Reason = sendInfo.error_description;
					AddDeliveryResult(drs5, false);

					return false;
				}

				// ConsignTime is set only on this success path.
				trade.ConsignTime = DateTime.Now;
				this.PrintLog("发货 淘宝交易号:" + trade.TradeNo + ResourceLookup.GetString2(111400));

				// Queues the submission with local time, the shop region resolved earlier and the
				// trade's RegionId; Convert.ToInt32 throws for values outside int range, which the
				// catch reports as failure.
				DeliverySyncWorker.QueueDeliverySubmission(trade.TradeNo, trade.PayFeeTotal.ToString(ResourceLookup.GetString2(74830)), SyncSession.GetLocalNow(),
					Convert.ToInt32(this.regionCode), Convert.ToInt32(trade.RegionId), trade.DlyCorp, SellerType.Zhe800, this.LoginInfo.ShopIdent,
					mdType, trade.DlyBillNo, this.LoginInfo.ShopAddress, trade.ReceiverAddress);
				return true;
			}
			catch (Exception ex)
			{
				// Any exception is logged with its message and returns false without adding a
				// record, so such trades reach the log window only through LoadData's own record.
				string[] errInfo = { "发货 淘宝交易号:", trade.TradeNo, "  失败原因:", ex.Message, " 交互服务器失败，请与开发人员联系！" };
				this.PrintLog(string.Concat(errInfo));
				return false;
			}
		}

		/// <summary>
		/// Filter used by SearchSendSource to skip codes already in the list.
		/// </summary>
		private bool IsNewDlyCorp(DlyPairItemInfo dlyPairItemInfo)
		{
			return !DlyCorpList.Contains(dlyPairItemInfo.Code);
		}
		/// <summary>
		/// Runs on the UI thread through the dispatcher call in LoadData.
		/// </summary>
		private void IncreaseProgress()
		{
			ProgressBarValue += 1;
		}
	}
}
