/*
 * Lists the print-operation records of the branch picked in the window's combobox and resets the
 * print data of checked records on a background thread. Picking a branch or running the search
 * command reloads that branch's records, keeping only those whose trade number contains the search
 * text. The update command starts the worker only when a branch is selected and one to twenty
 * records are checked. For each checked record, the worker looks up the trade, copies the record's
 * bill number and form onto it and stores the result in the record's message and brush.
 * SuccessCount and ErrorCount are written by the worker and read by the progress handler, which
 * drives the progress bar and status texts.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Zenmetra.Models;
using Zenmetra.BLL;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using BarcodeLib;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using log4net;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public class DlyOperateRecordsViewModel : ZenmetraViewModel
    {
        #region 后台任务execel
        /// <summary>
        /// Logger named after the declaring type, found through reflection at type load.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private System.ComponentModel.BackgroundWorker _BackgroundWorker;
        /// <summary>
        /// 后台线程
        /// </summary>
        private System.ComponentModel.BackgroundWorker BackgroundWorker
        {
            get
            {
                return _BackgroundWorker ?? (_BackgroundWorker = new System.ComponentModel.BackgroundWorker());
            }
            set
            {
                _BackgroundWorker = value;
            }
        }

        #endregion

        #region 业务变量
        Zenmetra.BLL.DlyOperateRecords dlyOperateRecords = new Zenmetra.BLL.DlyOperateRecords();
        Zenmetra.BLL.Trade tradeBLL = new Zenmetra.BLL.Trade();
        Zenmetra.BLL.UserDlyForms orgUserDlyFormsBLL = new Zenmetra.BLL.UserDlyForms();
        /// <summary>
        /// Reset at the start of each run; their sum is the number of checked records handled so
        /// far and is the value passed to ReportProgress.
        /// </summary>
        int ErrorCount = 0;
        int SuccessCount = 0;
        LockThis _lockAll = new LockThis();
        private DateTime dt_nowFile;
        /// <summary>
        /// Kept so the constructor can subscribe to its SelectionChanged event.
        /// </summary>
        ComboBox cbx_title_shopType;
        #endregion

        #region 属性字段

        #region 操作记录属性
        private List<Zenmetra.Models.DlyOperateRecordsInfo> _dlyOperateRecordsInfoRange = null;
        private ObservableCollection<Zenmetra.Models.DlyOperateRecordsInfo> _DlyOperateRecordsInfo;

        /// <summary>
        /// Searches replace the whole collection rather than editing it, so the setter raises
        /// PropertyChanged and the bound grid picks up the new list.
        /// </summary>
        public ObservableCollection<Zenmetra.Models.DlyOperateRecordsInfo> DlyOperateRecordsInfo
        {
            get
            {
                return _DlyOperateRecordsInfo;
            }
            set
            {
                if (_DlyOperateRecordsInfo != value)
                {
                    _DlyOperateRecordsInfo = value;
                    RaisePropertyChanged("DlyOperateRecordsInfo");
                }
            }
        }
        #endregion

        #region 单号搜索

        private string _TradeNo;
        /// <summary>
        /// Search text used by the search command and by branch changes: null or empty shows every
        /// record of the branch, otherwise only trade numbers containing it.
        /// </summary>
        public string TradeNo
        {
            get
            {
                return _TradeNo;
            }
            set
            {
                if (_TradeNo != value)
                {
                    _TradeNo = value;
                    RaisePropertyChanged("TradeNo");
                }
            }
        }
        #endregion

        #region 营业部相关

        private ObservableCollection<LoginInfo> _ShopItems = null;
        public ObservableCollection<LoginInfo> ShopItems
        {
            get
            {
                return _ShopItems;
            }
            set
            {
                if (_ShopItems != value)
                {
                    _ShopItems = value;
                    RaisePropertyChanged("ShopItems");
                }
            }
        }
        private LoginInfo _SelectShopItem = null;
        /// <summary>
        /// Both commands refuse to run while this is null; its ShopType and ShopIdent choose which
        /// records load, and its ShopId is used to look up trades.
        /// </summary>
        public LoginInfo SelectShopItem
        {
            get
            {
                return _SelectShopItem;
            }
            set
            {
                if (_SelectShopItem != value)
                {
                    _SelectShopItem = value;
                    RaisePropertyChanged("SelectShopItem");
                }
            }
        }

        #endregion

        #region 更新数据列表进度条

        private int _PValue;
        /// <summary>
        /// Bound progress value, set to the progress reported by the worker plus one.
        /// </summary>
        public int PValue
        {
            get
            {
                return _PValue;
            }
            set
            {
                if (_PValue != value)
                {
                    _PValue = value;
                    RaisePropertyChanged("PValue");
                }
            }
        }

        private string _UpdateAreaBtnText;
        public string UpdateAreaBtnText
        {
            get
            {
                return _UpdateAreaBtnText;
            }
            set
            {
                if (_UpdateAreaBtnText != value)
                {
                    _UpdateAreaBtnText = value;
                    RaisePropertyChanged("UpdateAreaBtnText");
                }
            }
        }

        private string _Text;
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        private int _Maximum;
        /// <summary>
        /// Number of checked records when a run starts, shown in CountText as the total.
        /// </summary>
        public int Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                if (_Maximum != value)
                {
                    _Maximum = value;
                    RaisePropertyChanged("Maximum");
                }
            }
        }

        private string _CountText;
        public string CountText
        {
            get
            {
                return _CountText;
            }
            set
            {
                if (_CountText != value)
                {
                    _CountText = value;
                    RaisePropertyChanged("CountText");
                }
            }

        }

        #endregion

        #region 按钮命令

        public DelegateCommand UpdateAreasCommand { get; set; }
        public DelegateCommand SearchTradeNoCommand { get; set; }
        #endregion

        #endregion
        /// <summary>
        /// cbx is the branch list of the window: choosing another branch searches again.
        /// </summary>
        public DlyOperateRecordsViewModel(ComboBox cbx)
        {
            cbx_title_shopType = cbx;
            cbx_title_shopType.SelectionChanged += cbx_title_shopType_SelectionChanged;
            // Branch list comes from the login support loader once, at construction.
            ShopItems = LoginSupport.ShopLoader.LoadShopCollection().List;
            DlyOperateRecordsInfo = new ObservableCollection<Zenmetra.Models.DlyOperateRecordsInfo>();
            UpdateAreasCommand = new DelegateCommand(OnUpdateAreas);
            SearchTradeNoCommand = new DelegateCommand(onSearchTradeNo);
            // ReportProgress throws InvalidOperationException unless this is true, and DoWork
            // calls it for each handled record.
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.DoWork += BackgroundWork_DoWork;
            BackgroundWorker.ProgressChanged += BackgroundWork_ProgressChanged;
            BackgroundWorker.RunWorkerCompleted += BackgroundWork_RunWorkerCompleted;
        }

        /// <summary>
        /// Always reloads from the data layer rather than filtering the current list, so a search
        /// also picks up records added since the last load. The filter uses string.IndexOf, so p
        /// "123" keeps TradeNo "A1234" but not "A1324".
        /// </summary>
        private void OnSearchTradeNo(string p)
        {
            if (SelectShopItem == null) {
                MessageBoxHelper.ShowMessage("请选择营业部数据！");
                return;
            }
            // Only records of the Print operation type are loaded for the branch.
            List<Zenmetra.Models.DlyOperateRecordsInfo> resultList =dlyOperateRecords.GetDlyOperateRecords(SelectShopItem.ShopType,SelectShopItem.ShopIdent, OperateType.Print);
            if (!string.IsNullOrEmpty(p))
            {
                DlyOperateRecordsInfo = new ObservableCollection<Zenmetra.Models.DlyOperateRecordsInfo>(resultList.Where(r => r.TradeNo.IndexOf(p) >= 0));
            }
            else
            {
                DlyOperateRecordsInfo = new ObservableCollection<Zenmetra.Models.DlyOperateRecordsInfo>(resultList);
            }
        }

        /// <summary>
        ///  修改营业部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbx_title_shopType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads with the current search text whenever the branch changes.
            OnSearchTradeNo(this.TradeNo);

        }

        /// <summary>
        /// 查询脏单
        /// </summary>
        private void onSearchTradeNo()
        {
            // Parameterless wrapper because the search command is built from an Action with no
            // argument.
            OnSearchTradeNo(this.TradeNo);
        }

        /// <summary>
        /// 更新打印数据
        /// </summary>
        private void OnUpdateAreas()
        {
            if (SelectShopItem == null)
            {
                MessageBoxHelper.ShowMessage("请选择营业部数据！");
                return;
            }
            // Deferred query over the current collection, evaluated again by each Count call
            // below.
            var waybills = from r in DlyOperateRecordsInfo where r.IsChecked == true select r;
            // Accepts 1 to 20 checked records: 20 starts the worker, 21 is refused with a message.
            if (waybills.Count() == 0)
            {
                MessageBoxHelper.ShowMessage("请选择待解析的记录!");
                return;
            }
            else if (waybills.Count() > 20)
            {
                MessageBoxHelper.ShowMessage("不能同时打印20件以上!");
                return;
            }
            BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 后台线程线程启动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Counters start at zero so a second run does not add to the first one's totals.
            ErrorCount = 0;
            SuccessCount = 0;
            Maximum = DlyOperateRecordsInfo.Where(r =>r.IsChecked).Count();
            // Walks the whole collection by index and skips unchecked rows, so record order in the
            // grid is the processing order.
            for (int i = 0; i < DlyOperateRecordsInfo.Count(); i++)
            {
                string msg = "";
                if (!DlyOperateRecordsInfo[i].IsChecked)
                {
                    continue;
                }

                try
                {
                    // Trade is looked up by the branch's ShopId and the record's trade number.
                    TradeInfo trade_Msg = tradeBLL.GetByTradeNo(SelectShopItem.ShopId, DlyOperateRecordsInfo[i].TradeNo);

                    // An unknown trade counts as a failure, gets a message and is skipped without
                    // calling the update.
                    if (trade_Msg == null)
                    {
                        ErrorCount++;
                        msg = string.Format("重置失败【查询订单数据失败】单号【{0}】", DlyOperateRecordsInfo[i].TradeNo);
                        DlyOperateRecordsInfo[i].OperateMsg = string.Format("{0}", msg);
                        BackgroundWorker.ReportProgress(SuccessCount + ErrorCount, msg);
                        continue;
                    }

                    // The record's bill number and form are copied onto the trade before it is
                    // passed to the update.
                    trade_Msg.DlyBillNo = DlyOperateRecordsInfo[i].DlyBillNo;
                    trade_Msg.DlyForm= DlyOperateRecordsInfo[i].DlyForm;
                    // An empty returned string means success; any other text is the failure reason
                    // and is shown as the record's OperateMsg.
                    string Fj_If_string = tradeBLL.UpdatePrintNoForErrMsg(trade_Msg);
             
                    if (Fj_If_string.Length == 0)
                    {
                        // The status text includes the bill number, while the row message shows
                        // only the trade number.
                        msg = string.Format("重置成功【单号】：{0}-{1}", DlyOperateRecordsInfo[i].TradeNo, DlyOperateRecordsInfo[i].DlyBillNo);
                        DlyOperateRecordsInfo[i].OperateMsg = string.Format("重置成功【单号】：{0}", DlyOperateRecordsInfo[i].TradeNo);
                        DlyOperateRecordsInfo[i].ErrBrush = Brushes.Green;
                        SuccessCount++;
                        // Each handled record waits half a second before reporting, so a batch of
                        // 20 takes at least ten seconds.
                        System.Threading.Thread.Sleep(500);
                        // Progress value is the count handled so far: after 3 successes and 1
                        // failure it is 4.
                        BackgroundWorker.ReportProgress(SuccessCount + ErrorCount, msg);
                        
                    }
                    else
                    {
                        msg = string.Format("重置失败【单号】：{0}-{1}", DlyOperateRecordsInfo[i].TradeNo, DlyOperateRecordsInfo[i].DlyBillNo);
                        DlyOperateRecordsInfo[i].OperateMsg = string.Format("{0}", Fj_If_string);
                        DlyOperateRecordsInfo[i].ErrBrush = Brushes.Red;
                        ErrorCount++;
                        System.Threading.Thread.Sleep(500);
                        BackgroundWorker.ReportProgress(SuccessCount + ErrorCount, msg);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and counted as a failure; its brush is left unchanged
                    // and progress is reported as 0, so PValue becomes 1.
                    Log.ErrorFormat("重置更新出库表失败{0}",ex);
                    DlyOperateRecordsInfo[i].OperateMsg = string.Format("重置失败【系统异常】单号：{0}", ex.Message);
                    ErrorCount++;
                    BackgroundWorker.ReportProgress(0, "重置失败【系统异常】");
                }
            }

        }


        /// <summary>
        /// 后台线程更新UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWork_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

            // Runs on the thread that started the worker; with 4 records handled, PValue becomes
            // 5.
            PValue = e.ProgressPercentage + 1;
            Text = ((e.UserState)).ToString();
            // Counts are read from the shared fields at the time the event is handled, not from
            // the reported value.
            CountText = string.Format("成功 {0}件, 总共 {1}件数, 失败 {2}件", SuccessCount, Maximum, ErrorCount);
        }

        /// <summary>
        /// 解析完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWork_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Set when the worker ends, whatever the number of failures.
            Text = "解析完成!";
        }
    }


}
