/*
 * A view model for a WPF window that imports trade records from an .xlsx file and tracks the
 * import's progress. Its bindable properties cover the visibility of the file path and progress
 * bar, whether the OK button is enabled, the progress bar's maximum and value, the status text,
 * the file path and IsAll. OpenFileCommand runs SelectFile, and RestoreLastFilePath puts the view
 * in the idle state and builds a default path from a registry value. BuildMemberFromTrade finds or
 * creates the buyer's member row and returns it, and SaveTradeHistory stamps that member's id on
 * the trade and inserts it; both take a MySQL transaction. ChangeViewState switches between idle
 * and importing and sets the plain IsBusy field.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using log4net;
using Zenmetra.Common;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using StringOperations;

namespace TradeImport
{
    /// <summary>
    /// 手动导入类
    /// </summary>
    internal class TradeImportViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 记录日志
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 主窗体
        /// </summary>
        Window _outsIncident;

        /// <summary>
        /// 交易业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.Trade tradeBLL = new Zenmetra.BLL.Trade();

        /// <summary>
        /// 店铺业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.Shop shopBLL = new Zenmetra.BLL.Shop();

        /// <summary>
        /// 会员业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.HisMember hisMember_BLL = new Zenmetra.BLL.HisMember();

        /// <summary>
        /// 交易记录业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.TradeHistory hisTradeHistoryBLL = new Zenmetra.BLL.TradeHistory();

        /// <summary>
        /// 订单记录业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.OrderHistory orderHistoryBLL = new Zenmetra.BLL.OrderHistory();

        /// <summary>
        /// 会员级别业务对象
        /// </summary>
        private static readonly Zenmetra.BLL.HisMemberSystemRank hisMemberSystemRankBLL = new Zenmetra.BLL.HisMemberSystemRank();

        /// <summary>
        /// 是否正在导入
        /// </summary>
        public bool IsBusy;

        /// <summary>
        /// 是否选择文件
        /// </summary>
        private Visibility filePathVisibility;

        /// <summary>
        /// 渐变的进度条
        /// </summary>
        private Visibility progressBarVisibility;

        /// <summary>
        /// 初始化确定按钮是否可用
        /// </summary>
        private bool btnOKEnabled;

        /// <summary>
        /// 进度条最大值
        /// </summary>
        private int progressBarMaximum;

        /// <summary>
        /// 进度条的值
        /// </summary>
        private int progressBarValue;

        /// <summary>
        /// 导入交易状态
        /// </summary>
        private string jiaoYiStatus;

        /// <summary>
        /// 文件路径
        /// </summary>
        private string filePath;

        /// <summary>
        /// 是否直接转换单据
        /// </summary>
        private bool isAll;

        /// <summary>
        /// 会员
        /// </summary>
        List<HisMemberSystemRankInfo> HisMemberSystemRankInfoList = null;

        /// <summary>
        /// 当前系统会员级别
        /// </summary>
        Dictionary<string, int> SysRankDic = null;

        /// <summary>
        /// Until ChangeViewState runs, the backing fields hold their type defaults: Visible for
        /// both visibilities, false for BtnOKEnabled and 0 for both progress values.
        /// </summary>
        internal TradeImportViewModel(Window window)
        {
            _outsIncident = window;
            OpenFileCommand = new DelegateCommand(SelectFile);
        }

        #region 方法

        /// <summary>
        /// 读取导入数据
        /// </summary>
        public DelegateCommand OpenFileCommand
        {
            // The public setter raises no change notification, so a bound button keeps the command
            // it first read if this is replaced later.
            get;
            set;
        }

        /// <summary>
        /// 是否选择文件
        /// </summary>
        public Visibility FilePathVisibility
        {
            get { return filePathVisibility; }
            set
            {
                // The equality guard means assigning the current value raises no PropertyChanged,
                // so bindings refresh only on a real change; every property below follows the same
                // pattern.
                if (filePathVisibility != value)
                {
                    filePathVisibility = value;
                    this.RaisePropertyChanged("FilePathVisibility");
                }
            }
        }

        /// <summary>
        /// 渐变的进度条
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get { return progressBarVisibility; }
            set
            {
                if (progressBarVisibility != value)
                {
                    progressBarVisibility = value;
                    this.RaisePropertyChanged("ProgressBarVisibility");
                }
            }
        }

        /// <summary>
        /// 初始化确定按钮是否可用
        /// </summary>
        public bool BtnOKEnabled
        {
            get { return btnOKEnabled; }
            set
            {
                if (btnOKEnabled != value)
                {
                    btnOKEnabled = value;
                    this.RaisePropertyChanged("BtnOKEnabled");
                }
            }
        }

        /// <summary>
        /// 进度条最大值
        /// </summary>
        public int ProgressBarMaximum
        {
            get { return progressBarMaximum; }
            set
            {
                if (progressBarMaximum != value)
                {
                    progressBarMaximum = value;
                    this.RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }

        /// <summary>
        /// 进度条的值
        /// </summary>
        public int ProgressBarValue
        {
            get { return progressBarValue; }
            set
            {
                if (progressBarValue != value)
                {
                    progressBarValue = value;
                    this.RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        /// <summary>
        /// 导入交易状态
        /// </summary>
        public string Status
        {
            get { return jiaoYiStatus; }
            set
            {
                // String inequality here compares by value, so setting the same status text twice
                // raises nothing the second time.
                if (jiaoYiStatus != value)
                {
                    jiaoYiStatus = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                // The comparison is ordinal and case-sensitive, so "a.xlsx" and "A.xlsx" count as
                // different paths and both raise a notification.
                if (filePath != value)
                {
                    filePath = value;
                    this.RaisePropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// 是否直接转换单据
        /// </summary>
        public bool IsAll
        {
            get { return isAll; }
            set
            {
                if (isAll != value)
                {
                    isAll = value;
                    this.RaisePropertyChanged("IsAll");
                }
            }
        }

        /// <summary>
        /// 恢复上次使用的文件路径
        /// </summary>
        public void RestoreLastFilePath()
        {
            // With stype 0 and isStart false, this enables the OK button and clears IsBusy; it
            // does not touch either visibility or the progress values.
            ChangeViewState(0, false);
            // Registry.GetValue returns the given default "" when the value is absent and null
            // when the key does not exist; both fail the check below and leave FilePath unchanged.
            object path = Microsoft.Win32.Registry.GetValue("RegPath", "RegLabelName", "");
            if (path != null && path.ToString().Length > 0)
            {
                // The stored value is treated as a directory and a fixed workbook name is appended
                // to it, so a stored value of D:\exports gives D:\exports\烽火台出库.xlsx.
                FilePath = System.IO.Path.Combine(path.ToString(), "烽火台出库.xlsx");
            }
        }

        /// <summary>
        /// 打开文件对话框选择导入文件
        /// </summary>
        private void SelectFile()
        {
            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so browsing does not change relative-path resolution elsewhere.
            openDialog.RestoreDirectory = true;
            openDialog.Filter = "Excel文件(*.xlsx)|*.xlsx";
            // FilterIndex is 1-based, so this selects the only filter entry.
            openDialog.FilterIndex = 1;
            // ShowDialog returns a nullable bool; comparing it with true treats a cancel (false)
            // and null alike and leaves FilePath untouched.
            if (openDialog.ShowDialog() == true)
            {
                FilePath = openDialog.FileName;
            }
        }

        /// <summary>
        /// 根据交易记录获取会员信息，不存在则新增，存在则更新
        /// </summary>
        /// <param name="item">交易记录</param>
        /// <param name="tran">事务对象</param>
        /// <returns>会员信息</returns>
        public HisMemberInfo BuildMemberFromTrade(TradeHistoryInfo item, MySql.Data.MySqlClient.MySqlTransaction tran)
        {
            #region 0.获取会员信息
            // The lookup key is shop id, shop type and buyer ident, read through the same
            // transaction, so a member added earlier in that transaction is found rather than
            // added again.
            HisMemberInfo memberInfo = hisMember_BLL.GetBy(item.ShopId, item.ShopType, item.BuyerIdent, tran);
            if (memberInfo == null)
            {
                memberInfo = new HisMemberInfo();
                // Each text field is cut to an upper bound of 50, 10 or 255 characters.
                memberInfo.MemberIdent = TextHelpers.TruncateText(item.BuyerIdent, 50, false);
                memberInfo.MemberType = item.ShopType;
                memberInfo.ShopId = item.ShopId;
                memberInfo.MemberName = TextHelpers.TruncateText(item.ReceiverName, 50, false);
                memberInfo.MemberZip = TextHelpers.TruncateText(item.ReceiverZip, 10, false);
                memberInfo.MemberAddr = TextHelpers.TruncateText(item.ReceiverAddress, 255, true);
                memberInfo.MemberCity = TextHelpers.TruncateText(item.ReceiverCity, 50, true);
                memberInfo.MemberState = TextHelpers.TruncateText(item.ReceiverState, 50, true);
                // The country is set only on creation; the update branch keeps whatever country is
                // stored.
                memberInfo.MemberCountry = "中国"; //默认是中国
                memberInfo.MemberDistrict = TextHelpers.TruncateText(item.ReceiverDistrict, 50, true);
                memberInfo.MemberTelephone = TextHelpers.TruncateText(item.ReceiverPhone, 255, true);
                memberInfo.MemberMobile = TextHelpers.TruncateText(item.ReceiverMobile, 255, true);
                memberInfo.MemberEmail = TextHelpers.TruncateText(item.BuyerEmail, 255, true);

                // Level, score and delete state start at 0 for new members, and the update branch
                // never changes them.
                memberInfo.MemberLevel = 0; //默认没有会员等级
                memberInfo.MemberScore = 0; //默认无相关的积分信息
                memberInfo.MemberDelstate = 0; //正常状态
                // Add's return value becomes MemberId, so the returned object carries the id a
                // caller can pass to SaveTradeHistory.
                memberInfo.MemberId = hisMember_BLL.Add(memberInfo, tran);
            }
            else
            {
                // An existing member's contact fields are overwritten with the data from this
                // trade, so the latest imported trade wins.
                memberInfo.MemberIdent = TextHelpers.TruncateText(item.BuyerIdent, 50, false);
                memberInfo.MemberType = item.ShopType;
                memberInfo.ShopId = item.ShopId;
                memberInfo.MemberName = TextHelpers.TruncateText(item.ReceiverName, 50, false);
                memberInfo.MemberZip = TextHelpers.TruncateText(item.ReceiverZip, 10, false);
                memberInfo.MemberAddr = TextHelpers.TruncateText(item.ReceiverAddress, 255, true);
                memberInfo.MemberCity = TextHelpers.TruncateText(item.ReceiverCity, 50, true);
                memberInfo.MemberState = TextHelpers.TruncateText(item.ReceiverState, 50, true);
                memberInfo.MemberDistrict = TextHelpers.TruncateText(item.ReceiverDistrict, 50, true);
                memberInfo.MemberTelephone = TextHelpers.TruncateText(item.ReceiverPhone, 255, true);
                memberInfo.MemberMobile = TextHelpers.TruncateText(item.ReceiverMobile, 255, true);
                memberInfo.MemberEmail = TextHelpers.TruncateText(item.BuyerEmail, 255, true);
                // Update's result is not checked; MemberId stays as GetBy loaded it.
                hisMember_BLL.Update(memberInfo, tran);
            }

            #endregion

            return memberInfo;
        }

        /// <summary>
        /// 保存交易记录
        /// </summary>
        /// <param name="item">交易记录</param>
        /// <param name="memberId">会员ID</param>
        /// <param name="tran">事务对象</param>
        /// <returns>插入结果</returns>
        public int SaveTradeHistory(TradeHistoryInfo item, int memberId, MySql.Data.MySqlClient.MySqlTransaction tran)
        {
            // This changes the caller's item, so MemberID stays set on that object after the
            // method returns.
            item.MemberID = memberId;
            // Whatever Add returns is passed back unchanged.
            int hisTradeMemberId = hisTradeHistoryBLL.Add(item, tran);
            return hisTradeMemberId;
        }

        /// <summary>
        /// 修改状态信息
        /// </summary>
        /// <param name="obj">对象</param>
        private void SetStatus(object obj)
        {
            // A null obj throws here, because ToString is called on it without a check.
            this.Status = obj.ToString();
        }

        /// <summary>
        /// 变更窗体视图
        /// </summary>
        /// <param name="stype">状态：0为空闲，其他为导入中</param>
        /// <param name="isStart">是否启动</param>
        private void ChangeViewState(int stype, bool isStart)
        {
            // Any nonzero stype, such as 1 or -1, selects the importing branch.
            if (stype == 0)
            {
                // isStart is inverted, so ChangeViewState(0, true) disables OK while IsBusy is
                // still set to false.
                this.BtnOKEnabled = !isStart;
                this.IsBusy = false;
            }
            else
            {
                // The value is reset to 0 before the bar is shown so it starts empty;
                // ProgressBarMaximum is left as it was.
                this.ProgressBarValue = 0;
                this.ProgressBarVisibility = Visibility.Visible;
                // The idle branch does not change these visibilities back, so after switching to
                // idle the bar stays visible and the path stays collapsed unless something else
                // sets them.
                FilePathVisibility = Visibility.Collapsed;
                BtnOKEnabled = false;
                // IsBusy is a plain field, so this assignment raises no change notification and
                // bindings do not see it.
                this.IsBusy = true;
            }
        }
        #endregion
    }
}
