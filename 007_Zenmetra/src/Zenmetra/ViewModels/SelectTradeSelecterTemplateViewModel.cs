/*
 * Builds grouped checkbox lists from the columns of a DevExpress GridControl and shows or hides
 * those columns as the boxes change. The constructor stores the grid, creates the collections and
 * wires each command to a private method. Init then reads the grid's columns once, skipping the
 * first, and sorts one CheckBoxData per column into order, shipping or other groups by field name.
 * Every visibility change goes through CheckedCommand, which matches a box's text against column
 * headers. CheckAllCommand applies IsCheckAll to every enabled box, and the two reset commands
 * first clear all boxes that way, then re-check either the columns visible at load time or a fixed
 * set of headers.
 */
using Zenmetra.ViewModels.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using log4net;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Zenmetra.Views;
using System.Windows;

namespace Zenmetra.ViewModels
{
    public class SelectTradeSelecterTemplateViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger named after this class; it is used only to record failures while changing column
        /// visibility.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Stores the value and raises PropertyChanged for the calling property when it changed.
        private bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // With the default comparer, these collection properties compare by reference, so
            // assigning the same instance again raises no notification and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand CheckAllCommand { get; set; }

        /// <summary>
        /// 普通单选命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand NormalCommand { get; set; }


        /// <summary>
        /// 备用单选命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand BackUpCommand { get; set; }


        /// <summary>
        /// 多选命令
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<CheckBoxData> CheckedCommand { get; set; }


        private ObservableCollection<TextBlockField> sysDlyTemplateList;

        /// <summary>
        /// 物流单模板
        /// </summary>
        public ObservableCollection<TextBlockField> SysDlyTemplateList
        {
            get { return this.sysDlyTemplateList; }
            set { this.sysDlyTemplateList = value; }
        }

        /// <summary>
        /// Column headers that BackUpCommand checks after clearing everything; they are compared
        /// with each box's Content, which is matched against header text, not field names.
        /// </summary>
        private List<string> tradeButtonNames = new List<string> { "订单编号", "买家昵称", "实际支付", "姓名", "手机" };

        /// <summary>
        /// Field names whose columns go to DlyTemplateList; GetTradeButtonList tests this list
        /// before TrListDn.
        /// </summary>
        private List<string> ListDn = new List<string> { "OutSid", "BuyerNick", "LogisticsName", "LogisticsSid" };

        /// <summary>
        /// Field names whose columns go to TradeTemplateList, unless ListDn already claimed them.
        /// </summary>
        private List<string> TrListDn = new List<string> { "Tid", "BuyerNick", "PayAmount", "ReceiverName", "ReceiverMobile" };

        /// <summary>
        /// Headers of the columns that were visible when GetTradeButtonList ran; NormalCommand
        /// restores this set.
        /// </summary>
        private List<string> CheckListDn = new List<string> ();

        private List<TextBlockField> templateList = new List<TextBlockField>();

        private ObservableCollection<Zenmetra.ViewModels.Models.CheckBoxData> tradeTemplateList;

        /// <summary>
        /// 订单模板
        /// </summary>
        public ObservableCollection<CheckBoxData> TradeTemplateList
        {
            get { return this.tradeTemplateList; }
            set { this.SetField(ref this.tradeTemplateList, value); }
        }

        private ObservableCollection<CheckBoxData> dlyTemplateList;

        /// <summary>
        /// 物流模板
        /// </summary>
        public ObservableCollection<CheckBoxData> DlyTemplateList
        {
            get { return this.dlyTemplateList; }
            set { this.SetField(ref this.dlyTemplateList, value); }
        }

        private ObservableCollection<CheckBoxData> otherTemplateList;

        /// <summary>
        /// 其他模板
        /// </summary>
        public ObservableCollection<CheckBoxData> OtherTemplateList
        {
            get { return this.otherTemplateList; }
            set { this.SetField(ref this.otherTemplateList, value); }
        }

        private ObservableCollection<CheckBoxData> backUpTemplateList;

        /// <summary>
        /// 备用模板
        /// </summary>
        public ObservableCollection<CheckBoxData> BackUpTemplateList
        {
            get { return this.backUpTemplateList; }
            set { this.SetField(ref this.backUpTemplateList, value); }
        }

        /// <summary>
        /// 传入的列表控件
        /// </summary>
        public DevExpress.Xpf.Grid.GridControl _myGridControl;

        /// <summary>
        /// The grid whose columns are read at load time and shown or hidden by CheckedCommand; a
        /// notification is raised only when a different instance is assigned.
        /// </summary>
        public DevExpress.Xpf.Grid.GridControl GridControl
        {
            get { return _myGridControl; }
            set
            {
                if (_myGridControl != value)
                {
                    _myGridControl = value;
                    this.RaisePropertyChanged("GridControl");
                }
            }
        }

        private bool isCheckAll = false;

        /// <summary>
        /// Target state for CheckAllCommand: SetBackUpButton copies this value into every enabled
        /// box, and the command never flips it, so it must be set before the command runs. Both
        /// reset methods leave it false.
        /// </summary>
        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set
            {
                if (isCheckAll != value)
                {
                    isCheckAll = value;
                    this.RaisePropertyChanged("IsCheckAll");
                }
            }
        }

        /// <summary>
        /// 重置子元素选项
        /// </summary>
        private void ReSetChinldItem()
        {
            // Both branches end with IsCheckAll false and CheckAllCommand run, which unchecks
            // every enabled box and hides its column; the flag is written only when it was true,
            // so no notification is raised otherwise.
            if (!IsCheckAll)
            {
                this.CheckAllCommand.Execute(null);
            }
            else
            {
                IsCheckAll = false;
                this.CheckAllCommand.Execute(null);
            }
            // Re-checks each saved header, searching the order group, then shipping, then other,
            // and using the first group that holds a box with that text. Example: if 订单编号 and 姓名
            // were visible at load, both boxes are checked again and their columns shown, while
            // every other enabled column stays hidden. A header with no matching box is skipped.
            foreach (var normal in CheckListDn)
            {
                CheckBoxData checkBoxData = null;
                if (TradeTemplateList.Any(r => r.Content.ToString().Equals(normal)))
                {
                    checkBoxData = TradeTemplateList.First(r => r.Content.ToString().Equals(normal));
                    // CheckedCommand then copies this checked state to the matching column's
                    // Visible.
                    checkBoxData.IsChecked = true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
                else if (DlyTemplateList.Any(r => r.Content.ToString().Equals(normal)))
                {
                    checkBoxData = DlyTemplateList.First(r => r.Content.ToString().Equals(normal));
                    checkBoxData.IsChecked = true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
                else if (OtherTemplateList.Any(r => r.Content.ToString().Equals(normal)))
                {
                    checkBoxData = OtherTemplateList.First(r => r.Content.ToString().Equals(normal));
                    checkBoxData.IsChecked =true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
            }
        }

        /// <summary>
        /// 按备用列表重置子元素选项
        /// </summary>
        private void ReSetBackUpItem()
        {
            // The flag is forced false because SetBackUpButton copies it into each box, so every
            // enabled box is cleared before the fixed headers are checked.
            IsCheckAll = false;
            this.CheckAllCommand.Execute(null);
            // Only the headers in tradeButtonNames that have a box end up checked and visible; the
            // same order, shipping, other search order applies as in ReSetChinldItem.
            foreach (var backUp in tradeButtonNames)
            {
                CheckBoxData checkBoxData = null;
                if (TradeTemplateList.Any(r => r.Content.ToString().Equals(backUp)))
                {
                    checkBoxData = TradeTemplateList.First(r => r.Content.ToString().Equals(backUp));
                    checkBoxData.IsChecked = true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
                else if (DlyTemplateList.Any(r => r.Content.ToString().Equals(backUp)))
                {
                    checkBoxData = DlyTemplateList.First(r => r.Content.ToString().Equals(backUp));
                    checkBoxData.IsChecked = true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
                else if (OtherTemplateList.Any(r => r.Content.ToString().Equals(backUp)))
                {
                    checkBoxData = OtherTemplateList.First(r => r.Content.ToString().Equals(backUp));
                    checkBoxData.IsChecked = true;
                    this.CheckedCommand.Execute(checkBoxData);
                }
            }
        }

        /// <summary>
        /// 根据选项设置列的显示
        /// </summary>
        private void SetColumnVisibleByCheck(CheckBoxData checkBoxData)
        {
            try
            {
                // Does nothing when there is no grid, the grid has no columns, or no box was
                // passed; any exception thrown while changing columns is logged, not rethrown.
                if (GridControl != null && GridControl.Columns.Count != 0 && checkBoxData != null)
                {
                    int i = 0;
                    foreach (GridColumn column in GridControl.Columns)
                    {
                        // The first column is skipped here as in GetTradeButtonList, so it never
                        // gets a box and these commands never change its visibility.
                        if (i++ == 0)
                        {
                            continue;
                        }
                        // Matching is by header text against the box's Content, not by field name,
                        // and the loop does not stop at the first match, so every non-first column
                        // with that header takes the checked state.
                        if (column.Header.ToString().Equals(checkBoxData.Content))
                        {
                            column.Visible = checkBoxData.IsChecked;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("设置列显示出错：{0}", ex);
            }
        }

        /// <summary>
        /// The grid is assigned here but its columns are not read until Init runs; the commands can
        /// run before then but act on empty groups.
        /// </summary>
        public SelectTradeSelecterTemplateViewModel(DevExpress.Xpf.Grid.GridControl gridControl)
        {
            GridControl = gridControl;
            TradeTemplateList = new ObservableCollection<CheckBoxData>();
            DlyTemplateList = new ObservableCollection<CheckBoxData>();
            OtherTemplateList = new ObservableCollection<CheckBoxData>();
            BackUpTemplateList = new ObservableCollection<CheckBoxData>();
            CheckAllCommand = new DevExpress.Mvvm.DelegateCommand(SetBackUpButton);
            NormalCommand = new DevExpress.Mvvm.DelegateCommand(ReSetChinldItem);
            BackUpCommand = new DevExpress.Mvvm.DelegateCommand(ReSetBackUpItem);
            CheckedCommand = new DevExpress.Mvvm.DelegateCommand<CheckBoxData>(SetColumnVisibleByCheck);
        }

        /// <summary>
        /// 初始化列表数据
        /// </summary>
        public void Init()
        {
            // The progress window is shown and closed on the calling thread around a synchronous
            // scan, so it is up only while GetTradeButtonList runs.
            ProgressWindow progressWindow = new ProgressWindow("请稍等");
            progressWindow.Show();
            GetTradeButtonList();
            progressWindow.CloseWin();
        }

        /// <summary>
        /// 获取所需模板列表
        /// </summary>
        private void GetTradeButtonList()
        {
            int i = 0;
            #region
                // GridControl must be set here; unlike SetColumnVisibleByCheck this loop has no
                // null check. Each call appends to CheckListDn and the three groups without
                // clearing them.
                foreach (GridColumn column in GridControl.Columns)
                {
                    if (i++ == 0)
                    {
                        continue;
                    }
                    string content = column.Header.ToString();
                    // Example: a visible Tid column headed 订单编号 adds that header to CheckListDn
                    // and its box to TradeTemplateList; a hidden OutSid column adds nothing to
                    // CheckListDn and its box goes to DlyTemplateList.
                    if (column.Visible)
                    {
                        CheckListDn.Add(content);
                    }
                    CheckBoxData checkBoxData = new CheckBoxData(content, column.Visible, true, column.FieldName);
                    // The field name is kept in Tag as well, while later matching uses the header
                    // text.
                    checkBoxData.Tag = column.FieldName;
                    // Grouping tests the field name against ListDn (shipping) first, then
                    // TrListDn (order). A field name in neither goes to the other group. For example,
                    // "BuyerNick" is in both lists but lands in shipping, because ListDn is tested
                    // first.
                    if (ListDn.Contains(column.FieldName))
                    {
                        DlyTemplateList.Add(checkBoxData);
                    }
                    else if (TrListDn.Contains(column.FieldName))
                    {
                        TradeTemplateList.Add(checkBoxData);
                    }
                    else
                    {
                        OtherTemplateList.Add(checkBoxData);
                    }
                }
            #endregion
        }

        /// <summary>
        /// Handler for CheckAllCommand: sets every enabled box in the three groups to IsCheckAll
        /// and passes each through CheckedCommand so its column follows; disabled boxes keep both
        /// their state and their column's visibility.
        /// </summary>
        private void SetBackUpButton()
        {
            foreach (CheckBoxData item in TradeTemplateList.Where(r=>r.IsEnabled))
            {
                item.IsChecked = IsCheckAll;
                this.CheckedCommand.Execute(item);
            }

            foreach (CheckBoxData item in DlyTemplateList.Where(r => r.IsEnabled))
            {
                item.IsChecked = IsCheckAll;
                this.CheckedCommand.Execute(item);
            }

            foreach (CheckBoxData item in OtherTemplateList.Where(r => r.IsEnabled))
            {
                item.IsChecked = IsCheckAll;
                this.CheckedCommand.Execute(item);
            }
        }
    }
}
