/*
 * Drives a window that downloads the Taobao administrative region list and writes it into the
 * local region store through a BackgroundWorker. The command runs UpdateAreaDate, which applies a
 * three-day gate and a platform check and then starts the worker. DoWork downloads or reuses the
 * list and starts one task per region; each task inserts, skips or updates that region's row and
 * reports progress back to the UI. Regions that fail are collected in the bound Area collection,
 * which also serves as the retry set for the next run. A run that ends with no failures saves the
 * update time, raises Complate and closes the window; otherwise the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Windows;
using System.Threading;
using Zenmetra.Models;
using Top.Api.Domain;
using System.Collections.ObjectModel;
using DevExpress.Mvvm.Native;
using Top.Api.Request;
using Top.Api.Response;
using log4net;
using System.ComponentModel;
using Zenmetra.Utility;
using System.Collections;
using AppState;
using TradeSync4;
using Clock;
using Dialogs;
using ConfigAccess;

namespace Zenmetra.ViewModels
{
    public class AreaUpdateViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Raised from Window_Closed and, after a run with no failures, from
        /// bgWorker_RunWorkerCompleted just before the window is closed.
        /// </summary>
        public event HandledEventHandler Complate;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so every instance shares the login of the most recently constructed view model;
        /// UpdateAreaDate and GetAreaList read it.
        /// </summary>
        private static LoginInfo userinfo { get; set; }

        private BackgroundWorker _bgWorker;
        /// <summary>
        /// Created on first access; the constructor's first access creates the worker whose events
        /// it wires, and a worker assigned through the setter would not have those handlers.
        /// </summary>
        private BackgroundWorker bgWorker
        {
            get
            {
                return _bgWorker ?? (_bgWorker = new BackgroundWorker());
            }
            set
            {
                _bgWorker = value;
            }
        }

        private Zenmetra.BLL.Region areaBLL { get; set; }
        /// <summary>
        /// Count of regions added, found unchanged or updated; the worker tasks increment it and
        /// nothing here resets it, so it accumulates across runs of this view model.
        /// </summary>
        private int overnum { get; set; }
        /// <summary>
        /// Count of regions that failed; shown in the keep-failures prompt and in CountText, and
        /// likewise never reset here.
        /// </summary>
        private int errornum { get; set; }
        /// <summary>
        /// Monitor object held by bgWorker_ProgressChanged while it updates the three progress
        /// properties together.
        /// </summary>
        private LockThis _objLock = new LockThis();

        /// <summary>
        /// 行政区域最后的更新时间
        /// </summary>
        private DateTime lastdate { get; set; }

        /// <summary>
        /// The window this view model closes after a successful run and whose Closed event raises
        /// Complate.
        /// </summary>
        private AreasUpdate here { get; set; }

        public AreaUpdateViewModel(LoginInfo loginInfo, AreasUpdate window)
        {
            userinfo = loginInfo;
            here = window;
            areaBLL = new Zenmetra.BLL.Region();
            Area = new ObservableCollection<Area>();
            // Read back from the key bgWorker_RunWorkerCompleted saves; missing means never updated.
            DateTime date;
            DateTime.TryParse(AppConfigHelper.ReadConfigValue("AreaUpdateDate"), out date);
            // When the key is missing or unparsable, TryParse leaves date as DateTime.MinValue, so
            // the three-day gate in UpdateAreaDate always lets the first update through.
            lastdate = date;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += bgWorker_DoWork;
            bgWorker.ProgressChanged += bgWorker_ProgressChanged;
            bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
            here.Closed += Window_Closed;
            UpdateAreasCommand = new DevExpress.Mvvm.DelegateCommand(UpdateAreaDate);
            IsAreaEnabled = true;
        }


        /// <summary>
        /// 行政区域列表
        /// </summary>
        private List<Area> Area0 { get; set; }

        /// <summary>
        /// Holds the regions that failed in the last run; DoWork uses it as the retry set, and
        /// changes made from the worker are marshalled to the UI dispatcher.
        /// </summary>
        private ObservableCollection<Area> _Area;
        /// <summary>
        /// 行政区域列表
        /// </summary>
        public ObservableCollection<Area> Area
        {
            get { return _Area; }
            set
            {
                if (_Area != value)
                {
                    _Area = value; RaisePropertyChanged("Area");
                }
            }
        }

        /// <summary>
        /// Set to the reported index plus one, so with Maximum items the last index, Maximum - 1,
        /// fills the bar.
        /// </summary>
        private int _PValue = 0;
        /// <summary>
        /// 进度条数值（按百分比）
        /// </summary>
        public int PValue
        {
            get { return _PValue; }
            set
            {
                if (_PValue != value)
                {
                    _PValue = value;
                    this.RaisePropertyChanged("PValue");
                }
            }
        }

        private string _UpdateAreaBtnText;
        /// <summary>
        /// 更新州地区数据按钮的文本
        /// </summary>
        public string UpdateAreaBtnText
        {
            get { return _UpdateAreaBtnText; }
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
            get { return _Text; }
            set
            {
                if (_Text != value)
                {
                    _Text = value;
                    this.RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Disabled when DoWork starts its tasks and re-enabled at completion when failures remain
        /// or the run failed as a whole.
        /// </summary>
        private bool _IsAreaEnabled = true;
        /// <summary>
        /// 更新州地区数据按钮是否可用
        /// </summary>
        public bool IsAreaEnabled
        {
            get { return _IsAreaEnabled; }
            set
            {
                if (_IsAreaEnabled != value)
                {
                    _IsAreaEnabled = value;
                    RaisePropertyChanged("IsAreaEnabled");
                }
            }
        }
        /// <summary>
        /// 最大数值
        /// </summary>
        private int _Maximum = 0;
        /// <summary>
        /// Progress bar total; GetAreaList sets it to the list size, the retry branch of DoWork to
        /// the failure count, and DoWork also uses it as the number of tasks.
        /// </summary>
        public int Maximum
        {
            get { return _Maximum; }
            set
            {
                if (_Maximum != value)
                {
                    _Maximum = value;
                    this.RaisePropertyChanged("Maximum");
                }
            }
        }
        private string _CountText = "";
        /// <summary>
        /// 下载个数百分比文本
        /// </summary>
        public string CountText
        {
            get { return _CountText; }
            set
            {
                if (_CountText != value)
                {
                    _CountText = value;
                    this.RaisePropertyChanged("CountText");
                }
            }
        }
        /// <summary>
        /// 更新地区数据命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand UpdateAreasCommand { get; set; }

        /// <summary>
        /// 关闭界面命令触发
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (this.Complate != null)
            {
                this.Complate(this, new HandledEventArgs());
            }
        }

        private void UpdateAreaDate()
        {
            // Proceeds only if at least three whole days have passed since the saved update or
            // failures from an earlier run are waiting; e.g. a last update 2 days 23 hours ago
            // with an empty Area shows the date and stops.
            TimeSpan dayspan = SyncSession.GetLocalNow() - lastdate;
            if (!(dayspan.Days >= 3 || Area.Count != 0))
            {
                MessageBoxHelper.ShowMessage(string.Format("地区数据最后更新日期:{0}", lastdate));
                return;
            }
            // Only Taobao logins can call the region API; others get a status text and no run.
            if (!(userinfo != null && userinfo.IsTaoBao))
            {
                Text = "当前店铺不支持更新地区数据";
                return;
            }
            // Answering No empties Area, so DoWork takes its first branch and processes the whole
            // cached or downloaded list instead of only the failed regions.
            if (Area.Count > 0)
            {
                if (MessageBoxHelper.ShowMessage(string.Format("上次更新有{0}条地区数据失败,是否保留失败记录继续更新?", errornum), "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    Area.Clear();
                }
            }
            // bgWorker_DoWork runs on a thread-pool thread; progress and completion come back
            // through the worker's events.
            bgWorker.RunWorkerAsync();
        }

        private void GetAreaList()
        {
            try
            {

                Text = "淘宝平台正在获取数据";

                // The list is downloaded only once per view model; later runs reuse the cached
                // Area0 and set Maximum back to its size.
                bool iBo = Area0 == null || Area0.Count <= 0;
                if (!iBo)
                {
                    Maximum = Area0.Count;
                    return;
                }

                AreasGetRequest request = new AreasGetRequest();
                // These fields are the ones each task copies into RegionInfo.
                request.Fields = "id,type,name,zip,parent_id";
                // Per-call logging parameters passed to Execute along with the request.
                var topUseLog = new TopUseLogParams();
                topUseLog.UserID = userinfo.SubTaobaoUserNick;
                topUseLog.UserIP = SyncSession.FetchResponseBody();
                topUseLog.Ati = TradeSyncService.GetSessionKey();
                var response = ShopSyncService.SharedStore.Execute<AreasGetResponse>(request, topUseLog);

                // On an API error the message is shown and Area0 stays as it was, which on the
                // first run means null.
                if (response.IsError)
                {
                    Text = $"{ response.ErrMsg}";
                    return;
                }
                // Cached for later runs; Maximum then sizes both the progress bar and the task
                // array in DoWork.
                Area0 = response.Areas;
                Maximum = Area0.Count;
                Text = "";
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                // Exceptions become status text and are not rethrown, so DoWork continues to the
                // copy of Area0.
                Text = $"{ex.Message}";
            }
        }


        /// <summary>
        /// Chooses between a full pass over the downloaded list and a retry of the regions left in
        /// Area.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<Area> items;
                if (Area.Count <= 0)
                {
                    this.GetAreaList();
                    // If the download failed and Area0 is still null, this copy throws and the
                    // outer catch logs it and hands it to RunWorkerCompleted.
                    items = new List<Area>(Area0);
                }
                else
                {
                    // The tasks iterate this copy, not Area itself, because they append failed
                    // regions to Area while running. Area is emptied first, so it holds only this
                    // run's failures.
                    items = new List<Area>(Area);
                    Application.Current.Dispatcher.Invoke(new Action(() => Area.Clear()));
                    Maximum = items.Count;
                    PValue = 0;
                }
                // One task per region; both branches above have just set Maximum to the item
                // count, so the array and loop match items.
                var tasks = new Task[Maximum];
                IsAreaEnabled = false;
                for (int i = 0; i < Maximum; i++)
                {
                    // The index goes in as the task's state argument instead of being captured, so
                    // each task gets its own value of i rather than sharing the loop variable.
                    tasks[i] = Zenmetra.Utility.TaskHelper.factory.StartNew(index =>
                    {
                        try
                        {
                            Area db = default(Area);
                            RegionInfo av = default(RegionInfo);
                            string str = "";

                            int ins = (int)index;
                            db = items[ins];

                            // The lookup by region id decides the branch: a missing row is
                            // inserted, the same name counts as unchanged, and a different name
                            // triggers an update; zip, parent and type are not compared.
                            RegionInfo old = areaBLL.GetModel((int)db.Id);
                            if (old == null)
                            {
                                av = new RegionInfo();
                                av.Name = db.Name;
                                av.ParentId = db.ParentId;
                                av.RegionId = db.Id;
                                av.Type = (int)db.Type;
                                av.ZipCode = db.Zip;

                                bool f = areaBLL.Add(av);
                                if (f)
                                {
                                    overnum++;
                                    str = string.Format("------{0}数据新增成功", db.Name);
                                }
                                else
                                {
                                    // Failed regions go back into Area so the next run retries
                                    // just those, and Area.Count above zero keeps the button
                                    // enabled. The adds go through the UI thread, one at a time.
                                    Application.Current.Dispatcher.Invoke(new Action(() => Area.Add(db)));
                                    str = string.Format("------{0}数据新增or修改失败", db.Name);
                                    errornum++;
                                }
                            }
                            else if (old.Name.Equals(db.Name))
                            {
                                str = string.Format("------{0}数据无变化", db.Name);
                                overnum++;
                            }
                            else
                            {
                                av = new RegionInfo();
                                av.Name = db.Name;
                                av.ParentId = db.ParentId;
                                av.RegionId = db.Id;
                                av.Type = (int)db.Type;
                                av.ZipCode = db.Zip;

                                bool bg = areaBLL.Update(av);
                                if (bg)
                                {
                                    str = string.Format("------{0}=>{1}数据更新成功", old.Name, db.Name);
                                    overnum++;
                                }
                                else
                                {
                                    // Same re-queue as a failed insert, so the region is retried
                                    // on the next run.
                                    Application.Current.Dispatcher.Invoke(new Action(() => Area.Add(db)));
                                    str = string.Format("------{0}数据新增or修改失败", db.Name);
                                    errornum++;
                                }
                            }
                            Thread.Sleep(30);
                            // The item index is sent as the progress value, so ProgressChanged
                            // sets PValue to index + 1 and shows str.
                            bgWorker.ReportProgress(ins, str);
                        }
                        catch (Exception ex)
                        {
                            // An exception in one region's work re-queues that region and counts
                            // an error without stopping the other tasks.
                            Application.Current.Dispatcher.Invoke(new Action(() => Area.Add(items[(int)index])));
                            errornum++;
                            // Here the progress value is the current failure count, not an item
                            // index.
                            bgWorker.ReportProgress(Area.Count, string.Format("------地区更新失败:{0}", ex.Message));
                        }
                    }, i);
                }
                // Blocks the worker thread until the tasks finish, so RunWorkerCompleted sees the
                // final contents of Area.
                Task.WaitAll(tasks);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("地区更新失败:{0}", ex);
                // Stored in e.Result instead of being rethrown, so RunWorkerCompleted can test it
                // with is Exception.
                e.Result = ex;
                bgWorker.ReportProgress(0, "------地区更新失败");
            }
        }
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The worker raises this through the context captured when the command called
            // RunWorkerAsync; the lock keeps the PValue, Text and CountText updates together.
            lock (this._objLock)
            {
                this.PValue = e.ProgressPercentage + 1;
                this.Text = e.UserState.ToString();
                // Example: 120 successes, 2 errors and Maximum 3000 show (120/3000) with 2 errors.
                this.CountText = string.Format("正在更新区域({0}/{1})---更新错误:{2}", this.overnum, this.Maximum, this.errornum);
            }

        }

        /// <summary>
        /// Runs after DoWork returns, including after its outer catch, and decides whether to save
        /// the date and close.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Text = "州地区数据更新完成";
            // Left enabled only when failures remain to retry; the exception branch below
            // overrides this.
            this.IsAreaEnabled = this.Area.Count > 0;
            // A run that failed as a whole (e.g. the download) saves nothing and keeps the button
            // usable.
            if (e.Result is Exception)
            {
                this.Text = "------地区更新失败";
                this.IsAreaEnabled = true;
                return;
            }
            // With failures left, the date is not saved and the window stays open for a retry.
            bool hu = this.Area.Count != 0;
            if (hu)
            {
                return;
            }
            this.lastdate = SyncSession.GetLocalNow();
            // Saved in a format that the constructor's DateTime.TryParse reads back on the next
            // open.
            AppConfigHelper.SaveConfig("AreaUpdateDate", this.lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            // Shows the date three days later, the earliest the gate in UpdateAreaDate passes when
            // no failures are pending.
            this.CountText = string.Format("最后更新日期:{0}", this.lastdate.AddDays(3.0));
            if (this.Complate != null)
            {
                this.Complate(this, new HandledEventArgs());
            }

            // Closing also raises Closed, which runs Window_Closed.
            this.here.Close();
        }
    }
}
