/*
 * Downloads the JD province, city and county area tree and writes each area into the local store,
 * keeping failed items so a later run can retry just those. A command handler checks the three-day
 * interval and the login, then starts a BackgroundWorker. Its DoWork either fetches the whole tree
 * through GetUpdateArea, which caches it in _allAreasData, or takes the failed items left in Area.
 * DoWork starts one task per item, and each task adds, skips or updates its area and reports
 * progress. ProgressChanged turns those reports into the bound PValue, Text and CountText. When no
 * failed item is left in Area, RunWorkerCompleted saves the update time, raises Complate and
 * closes the window.
 */
namespace Zenmetra.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using DevExpress.Mvvm;
    using global::App.JdApi;
    using global::Clock;
    using global::ConfigAccess;
    using global::Dialogs;
    using JdSdk.Response.Address;
    using log4net;
    using Zenmetra.BLL;
    using Zenmetra.DAL;
    using Zenmetra.Models;
    using Zenmetra.Utility;

    /// <summary>
    ///     ViewModel
    /// </summary>
    public class JDAreaUpdateViewModel : ZenmetraViewModel
    {
        /// <summary>
        ///     完成事件
        /// </summary>
        public event HandledEventHandler Complate;

        // Log4net
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // 当前登录账号信息
        private static LoginInfo _loginInfo;

        // 后台工作者
        private BackgroundWorker _BackWorker;

        /// <summary>
        /// 失败次数
        /// </summary>
        private int _completedCount;

        /// <summary>
        /// 成功次数
        /// </summary>
        private int _doingCount;

        private LockThis _lock = new LockThis();

        /// <summary>
        /// Reference point for the three-day check in UpdateAreasCommandDo; it is replaced by the
        /// local time after a run that leaves no failures, and that time is also written to the
        /// config.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.Now;

        //区域BLL对象
        private Zenmetra.BLL.JDArea _jdAreaBll;

        //区域更新窗口
        private JDAreasUpdate jdAreasUpdate;

        // 数据库表对象
        private ZenmetraTables tables;

        // 总区域数据
        private List<JDAreasInfo> _allAreasData;

        // 更新失败的区域数据
        private ObservableCollection<JDAreasInfo> _area;

        /// <summary>
        /// Progress bar value; ProgressChanged sets it to the reported item index plus one, and the
        /// retry branch of DoWork resets it to zero.
        /// </summary>
        private int _pValue;

        private string _updateAreaBtnText;

        private string _text;

        /// <summary>
        ///     更新过程动作按钮是否使用
        /// </summary>
        private bool _isAreaEnabled;

        /// <summary>
        ///     更新完成进度值
        /// </summary>
        private int _maximum;

        /// <summary>
        /// Summary line that ProgressChanged builds from the success and failure counters and
        /// Maximum; it is replaced by the next-update time once a run finishes with no failures.
        /// </summary>
        private string _countText;

        /// <summary>
        ///     更新区域命令按钮
        /// </summary>
        private DelegateCommand _updateAreasCommand;

        /// <summary>
        /// Wires the worker's three handlers once, so every later RunWorkerAsync reuses them; the
        /// window's Closed event raises Complate, and IsAreaEnabled starts true.
        /// </summary>
        public JDAreaUpdateViewModel(LoginInfo loginInfo, JDAreasUpdate window)
        {
            // The login is kept in a static field, so each new view model replaces the login seen
            // by all instances.
            _loginInfo = loginInfo;
            jdAreasUpdate = window;
            _jdAreaBll = new Zenmetra.BLL.JDArea();
            tables = new ZenmetraTables();
            Area = new ObservableCollection<JDAreasInfo>();
            BackWorker.WorkerReportsProgress = true;
            BackWorker.DoWork += BackWorker_DoWork;
            BackWorker.ProgressChanged += BackWorker_ProgressChanged;
            BackWorker.RunWorkerCompleted += BackWorker_RunWorkerCompleted;
            jdAreasUpdate.Closed += ConnectionTest;
            UpdateAreasCommand = new DelegateCommand(UpdateAreasCommandDo);
            IsAreaEnabled = true;
        }

        private BackgroundWorker BackWorker
        {
            get
            {
                // Created lazily on first access, so the constructor's first use of BackWorker
                // creates the single worker that the handlers are attached to.
                return _BackWorker ?? (_BackWorker = new BackgroundWorker());
            }
            set
            {
                _BackWorker = value;
            }
        }

        /// <summary>
        ///     更新区域数据
        /// </summary>
        public ObservableCollection<JDAreasInfo> Area
        {
            // Holds areas whose add or update failed; worker tasks fill it, and DoWork drains it
            // when a retry starts.
            get
            {
                return _area;
            }

            set
            {
                if (_area != value)
                {
                    _area = value;
                    RaisePropertyChanged("Area");
                }
            }
        }

        /// <summary>
        /// 当前值
        /// </summary>
        public int PValue
        {
            get
            {
                return _pValue;
            }

            set
            {
                if (_pValue != value)
                {
                    _pValue = value;
                    RaisePropertyChanged("PValue");
                }
            }
        }

        /// <summary>
        ///     更新操作按钮
        /// </summary>
        public string UpdateAreaBtnText
        {
            get
            {
                return _updateAreaBtnText;
            }

            set
            {
                if (_updateAreaBtnText != value)
                {
                    _updateAreaBtnText = value;
                    RaisePropertyChanged("UpdateAreaBtnText");
                }
            }
        }

        /// <summary>
        ///     text
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        ///     更新过程动作按钮是否使用
        /// </summary>
        public bool IsAreaEnabled
        {
            get
            {
                return _isAreaEnabled;
            }

            set
            {
                if (_isAreaEnabled != value)
                {
                    _isAreaEnabled = value;
                    RaisePropertyChanged("IsAreaEnabled");
                }
            }
        }

        /// <summary>
        ///     更新完成进度值
        /// </summary>
        public int Maximum
        {
            get
            {
                return _maximum;
            }

            set
            {
                if (_maximum != value)
                {
                    _maximum = value;
                    RaisePropertyChanged("Maximum");
                }
            }
        }

        public string CountText
        {
            get
            {
                return _countText;
            }

            set
            {
                if (_countText != value)
                {
                    _countText = value;
                    RaisePropertyChanged("CountText");
                }
            }
        }

        /// <summary>
        ///     更新区域命令按钮
        /// </summary>
        public DelegateCommand UpdateAreasCommand
        {
            get
            {
                return _updateAreasCommand;
            }

            set
            {
                _updateAreasCommand = value;
            }
        }

        /// <summary>
        /// 判断数据库链接是否成功
        /// </summary>
        /// <returns>true：成功</returns>
        private bool ConnectionTest()
        {
            // Calls the ConnectionTest database function and treats the result as text; it returns
            // false only when an exception is thrown, after logging it.
            string sqlstr = null;
            try
            {
                sqlstr = "select ConnectionTest()";
                string result = tables.ConnectionTable(sqlstr);

                // A match on any of these patterns triggers creating the table and function below
                // through the Belraria connection string.
                if (Regex.IsMatch(result, "invalid argument:using:1")
                    || Regex.IsMatch(result, "[Err] 1146 - Table")
                    || Regex.IsMatch(result, "connectiontest-pattern"))
                {
                    // One batch holds both the table definition and a function that returns 1, so
                    // the next ConnectionTest query has something to call.
                    var sqlstr1 = "CREATE TABLE `connectiontest` (`test` int(11) DEFAULT NULL)" + " ENGINE=InnoDB DEFAULT CHARSET=gb2312;" + "CREATE DEFINER=`root`@`localhost` FUNCTION  `ConnectionTest`() RETURNS int(11)" + " begin return 1; end";

                    MySqlHelperUtil.ExecuteNonQuery(Zenmetra.DAL.DbAccess.BelrariaConnString, System.Data.CommandType.Text, sqlstr1);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("数据库链接失败：{0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        ///     触发完成事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void ConnectionTest(object sender, EventArgs e)
        {
            // Raised whenever the window closes, including the Close call at the end of
            // RunWorkerCompleted.
            if (Complate != null)
            {
                Complate(this, new HandledEventArgs());
            }
        }

        /// <summary>
        ///     更新区域命令执行
        /// </summary>
        private void UpdateAreasCommandDo()
        {
            // Whole days elapsed since the last recorded update; for example, 2 days 23 hours
            // gives Days = 2, which still counts as under three.
            TimeSpan span = SyncSession.GetLocalNow() - _lastUpdateTime;
            // A full update is refused inside three days, but pending failed items in Area bypass
            // the interval so a retry can run.
            if (span.Days < 3 && Area.Count == 0)
            {
                MessageBoxHelper.ShowMessage(string.Format("上次更新时间{0}，3天内无需重复更新", _lastUpdateTime));
                return;
            }

            // Checked after the interval, so a non-JD login only sets Text and never starts the
            // worker.
            if (_loginInfo == null || !_loginInfo.IsJD)
            {
                Text = "当前店铺不是京东店铺，无法更新地区";
                return;
            }

            if (Area.Count > 0)
            {
                // Answering No clears the failures, so DoWork sees an empty Area and runs a full
                // update; Yes keeps them and DoWork retries only those. The count shown comes from
                // _completedCount.
                if (MessageBoxHelper.ShowMessage(string.Format("上次有{0}条数据更新失败，是否只更新失败的数据？", _completedCount), "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    Area.Clear();
                }
            }

            // DoWork runs on a pool thread, while ProgressChanged and RunWorkerCompleted come back
            // through the synchronization context captured when this call is made.
            BackWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 获取地区更新信息
        /// </summary>
        private void GetUpdateArea()
        {
            try
            {
                Text = "开始获取省/市/区";

                // A previously fetched tree is reused without calling the API again; only Maximum
                // is refreshed, because DoWork sizes its task array from it.
                if (_allAreasData != null && _allAreasData.Count() > 0)
                {
                    Maximum = _allAreasData.Count();
                    return;
                }

                // Three nested API levels follow: provinces, then the cities of each province,
                // then the counties of each city, each call using the login's session key.
                var areaResult = JdApiGateway.GetProvinceAreas(_loginInfo.SessionKey);
                if (areaResult.IsError)
                {
                    Text = string.Format("获取信息错误{0}", areaResult.ErrMsg);
                    return;
                }

                // Areas are appended parent before children, with Level 1, 2 or 3 and ParentId set
                // to the enclosing province or city id (0 for provinces). Example: one province
                // with two cities of three counties each yields 1 + 2 + 6 = 9 entries.
                _allAreasData = new List<JDAreasInfo>();
                foreach (Area a in areaResult.Data)
                {
                    JDAreasInfo provinceArea = new JDAreasInfo
                                                   {
                                                       AreaId = a.Id,
                                                       AreaName = a.Name,
                                                       Level = 1,
                                                       ParentId = 0
                                                   };
                    Text = string.Format("正在获取省级地区：{0}", provinceArea.AreaName);
                    _allAreasData.Add(provinceArea);
                    var cityResult = JdApiGateway.GetCityAreas(_loginInfo.SessionKey, provinceArea.AreaId);
                    if (cityResult.IsError)
                    {
                        Text = string.Format("获取信息错误{0}", cityResult.ErrMsg);
                        // A failure at any level discards the partial list, so DoWork sees null
                        // and cancels instead of writing an incomplete tree.
                        _allAreasData = null;
                        return;
                    }

                    foreach (Area b in cityResult.Data)
                    {
                        JDAreasInfo cityArea = new JDAreasInfo
                                                   {
                                                       AreaId = b.Id,
                                                       AreaName = b.Name,
                                                       Level = 2,
                                                       ParentId = a.Id
                                                   };
                        Text = string.Format("正在获取下级地区：{0}", cityArea.AreaName);
                        _allAreasData.Add(cityArea);
                        var countyResult = JdApiGateway.GetCountyAreas(_loginInfo.SessionKey, b.Id);
                        if (countyResult.IsError)
                        {
                            Text = string.Format("获取信息错误{0}", countyResult.ErrMsg);
                            _allAreasData = null;
                            return;
                        }

                        // A city with no county data keeps its own entry but gets no children.
                        if (countyResult.Data == null)
                        {
                            continue;
                        }

                        JDAreasInfo areaModel;
                        foreach (Area c in countyResult.Data)
                        {
                            areaModel = new JDAreasInfo
                                            {
                                                AreaId = c.Id,
                                                AreaName = c.Name,
                                                Level = 3,
                                                ParentId = b.Id
                                            };
                            Text = string.Format("正在获取下级地区：{0}", areaModel.AreaName);
                            _allAreasData.Add(areaModel);
                        }
                    }
                }

                // Maximum is the item count, and DoWork creates exactly this many tasks.
                Maximum = _allAreasData.Count();
                Text = "暂存完成";
                Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                // Exceptions also null the cache, so the next run fetches from the API again.
                Text = string.Format("获取信息错误{0}", ex.Message);
                _allAreasData = null;
            }
        }

        /// <summary>
        ///     线程开始
        /// </summary>
        /// <param name="sender">数据</param>
        /// <param name="e">开始</param>
        private void BackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<JDAreasInfo> items;
                // An empty Area means a full run from the fetched tree; otherwise only the
                // previous failures are retried.
                if (Area.Count <= 0)
                {
                    // 取得地区信息
                    GetUpdateArea();
                    if (_allAreasData == null || _allAreasData.Count == 0)
                    {
                        // Cancel makes RunWorkerCompleted return at once, leaving Text as
                        // GetUpdateArea set it.
                        e.Cancel = true;
                        return;
                    }

                    items = new List<JDAreasInfo>(_allAreasData);
                }
                else
                {
                    // 只更新失败的地区
                    items = new List<JDAreasInfo>(Area);
                    // Cleared before the tasks start, so afterwards Area holds only the failures
                    // of this run.
                    Area.Clear();
                    Maximum = items.Count;
                    PValue = 0;
                }

                // One task is started per index, so Maximum must equal items.Count here:
                // GetUpdateArea sets it from the full list, and the retry branch sets it just
                // above.
                Task[] tasks = new Task[Maximum];
                // Disabled for the run; RunWorkerCompleted re-enables it only when failures
                // remain.
                IsAreaEnabled = false;
                for (int i = 0; i < Maximum; i++)
                {
                    // The loop index is passed in as the task state object, so each task reads its
                    // own index instead of the shared loop variable.
                    tasks[i] = TaskHelper.factory.StartNew(
                        o =>
                        {
                            try
                            {
                                int index = (int)o;

                                // 取得index对应的地区
                                JDAreasInfo jdArea = items[index];
                                // Looks up the stored area by id: a missing row means add, the
                                // same name means no write, and a different name means update.
                                JDAreasInfo item = _jdAreaBll.Get(jdArea.AreaId);
                                string text = "";
                                if (item == null)
                                {
                                    if (_jdAreaBll.Add(jdArea))
                                    {
                                        text = string.Format("成功添加数据[{0}]", jdArea.AreaName);
                                        Interlocked.Increment(ref _doingCount);
                                    }
                                    else
                                    {
                                        // Tasks run concurrently, so appends to the shared failure
                                        // list are serialized on Area itself; each failure is kept
                                        // for the next retry and counted in _completedCount.
                                        lock (Area)
                                        {
                                            Area.Add(jdArea);
                                        }

                                        text = string.Format("添加数据失败[{0}]", jdArea.AreaName);
                                        Interlocked.Increment(ref _completedCount);
                                    }
                                }
                                else if (item.AreaName.Equals(jdArea.AreaName))
                                {
                                    // An existing row with the same name counts as a success
                                    // without any write.
                                    text = string.Format("数据相同[{0}]", jdArea.AreaName);
                                    Interlocked.Increment(ref _doingCount);
                                }
                                else if (_jdAreaBll.Update(jdArea))
                                {
                                    text = string.Format("成功更新数据[{0}]", item.AreaName, jdArea.AreaName);
                                    Interlocked.Increment(ref _doingCount);
                                }
                                else
                                {
                                    lock (Area)
                                    {
                                        Area.Add(jdArea);
                                    }

                                    text = string.Format("更新数据失败[{0}]", jdArea.AreaName);
                                    Interlocked.Increment(ref _completedCount);
                                }

                                // The item index goes out as the progress value, and
                                // ProgressChanged adds one for the bar. For example, index 41
                                // becomes PValue 42, so with tasks finishing out of order the bar
                                // shows the last reported item rather than a running count.
                                Thread.Sleep(30);
                                BackWorker.ReportProgress(index, text);
                            }
                            catch (Exception ex)
                            {
                                // The catch only reports the error, using Area.Count as the
                                // progress value.
                                BackWorker.ReportProgress(Area.Count, string.Format("更新数据出错：{0}", ex.Message));
                            }
                        }, i);
                }

                // Blocks the worker thread until every item task finishes, so RunWorkerCompleted
                // sees the final contents of Area.
                Task.WaitAll(tasks);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("更新地区信息出错", ex);
                BackWorker.ReportProgress(0, "更新地区信息出错");
            }
        }

        /// <summary>
        /// 进度条发生变化
        /// </summary>
        /// <param name="sender">发生者</param>
        /// <param name="e">变化</param>
        private void BackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            lock (_lock)
            {
                // Example: with Maximum 9, a report for index 8 gives PValue 9, which is the full
                // bar.
                PValue = e.ProgressPercentage + 1;
                Text = e.UserState.ToString();
                // _doingCount counts successes, including unchanged rows, and _completedCount
                // counts failures; the tasks increment both with Interlocked.
                CountText = string.Format("正在下载{0}/{1}，完成{2}", _doingCount, Maximum, _completedCount);
            }
        }

        /// <summary>
        /// 完成
        /// </summary>
        /// <param name="sender">完成者</param>
        /// <param name="e">完成事件</param>
        private void BackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run, where the fetch failed or returned nothing, leaves IsAreaEnabled,
            // the counters and the saved time unchanged.
            if (e.Cancelled)
            {
                return;
            }

            Text = "更新完成";
            // The button stays enabled only when failures remain to retry; in that case the method
            // stops here, so the time is not saved and the window stays open.
            IsAreaEnabled = Area.Count > 0;
            if (Area.Count != 0)
            {
                return;
            }

            //全部成功，记录更新时间
            _lastUpdateTime = SyncSession.GetLocalNow();
            // Persisted under the config key shown so it outlives the window; the in-memory field
            // is what the three-day check reads.
            AppConfigHelper.SaveConfig("上次更新时间", _lastUpdateTime.ToString("yyyy.MM.dd hh:mm:ss"));
            // The next allowed full update is three days later, matching the check in
            // UpdateAreasCommandDo.
            CountText = string.Format("下次更新时间{0}", _lastUpdateTime.AddDays(3));

            if (Complate != null)
            {
                Complate(this, new HandledEventArgs());
            }

            // Closing also fires the Closed handler hooked up in the constructor.
            jdAreasUpdate.Close();
        }
    }
}
