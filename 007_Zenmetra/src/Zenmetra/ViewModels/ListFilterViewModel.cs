/*
 * View model for picking a saved filter for one list section. Init loads the filters for the
 * section's numeric identifier into FilterList. DeleteCommand removes the selected filter after
 * the user confirms. Save closes the dialog with DialogResult true only when a filter is selected,
 * and the caller reads SelectFilter. FilterList stays null until Init runs, and deletion removes
 * from it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;

using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Windows;

namespace Zenmetra.ViewModels
{
    public class ListFilterViewModel : ZenmetraViewModel
    {
        private ListIdent _ListIdent ;   // 栏目标识，1产品，2护理人员，3客户管理，4水疗护理

        public ListFilterViewModel(ListIdent listIdent)
        {
            _ListIdent = listIdent;
            // The command is built once in the constructor and delegates to DeleteCommandExecute.
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);
        }

        private ObservableCollection<ListFilterInfo> _FilterList;
        /// <summary>
        /// 查询列表
        /// </summary>
        public ObservableCollection<ListFilterInfo> FilterList
        {
            get { return _FilterList; }
            set
            {
                if (_FilterList != value)
                {
                    _FilterList = value;
                    RaisePropertyChanged("FilterList");
                }
            }
        }

        private ListFilterInfo _SelectFilter;
        /// <summary>
        /// 当前选择的记录
        /// </summary>
        public ListFilterInfo SelectFilter
        {
            get { return _SelectFilter; }
            set
            {
                if (_SelectFilter != value)
                {
                    _SelectFilter = value;
                    RaisePropertyChanged("SelectFilter");
                }
            }
        }

        public void Init()
        {
            ListFilter listFilterBll = new ListFilter();
            // The enum is cast to its integer value, which is the key the business layer filters
            // on.
            var listFilList = listFilterBll.GetListBy((int)_ListIdent);
            // A new collection replaces the old one and raises FilterList, so bound controls
            // rebind.
            FilterList = new ObservableCollection<ListFilterInfo>(listFilList);            
        }



        #region 命令实现

        private DelegateCommand _DeleteCommand;
        /// <summary>
        /// 删除筛选
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get { return _DeleteCommand; }
            set { _DeleteCommand = value; }
        }
        /// <summary>
        /// 删除按钮
        /// </summary>
        private void DeleteCommandExecute()
        {
            if (this.SelectFilter == null)
            {
                return;
            }
            var dr = Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.Utility.Message.DeleteConfirmMessage,
                        Zenmetra.Utility.Message.DeleteConfirmTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // Cancel or closing the box aborts without deleting.
            if (dr != MessageBoxResult.OK)
            {
                return;
            }

            ListFilter listFilter = new ListFilter();
            bool b;

            // Deletion is keyed by the record's ListIdent and Caption values, not by object
            // reference.
            b = listFilter.Delete(this.SelectFilter.ListIdent, this.SelectFilter.Caption);

            if (!b)
            {
                // A failed delete leaves the list unchanged and shows no message.
                return;
            }
            // Removing from the ObservableCollection updates any bound grid immediately.
            FilterList.Remove(this.SelectFilter);
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            if (this.SelectFilter == null)
            {
                Dialogs.MessageBoxHelper.ShowCaptionMessage("请选择一条筛选记录。", Zenmetra.Utility.Message.TipTitle);
            }
            else
            {
                // Setting DialogResult requires the window to have been opened with ShowDialog,
                // and it tells that caller a filter was confirmed.
                win.DialogResult = true;
                win.Close();  // 退出
            }
        }      
        #endregion
    }
}
