/*
 * Backs a grid editor for DlyCorpInfo records. The constructor loads every record from the DlyCorp
 * business object into the DlyCorp collection. Three commands receive the GridControl itself, so
 * they read the current selection straight from the control. Add and edit hand an entity to the
 * DlyCorpEdit dialog and update the shared collection only when the dialog returns true. Delete
 * asks for confirmation, removes the record by CorpId through the business object and then drops
 * it from the collection.
 */
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Models;
using System.Collections.ObjectModel;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Dialogs;
using Resources2;

namespace CorpInfoEditor
{
    /// <summary>
    /// 物流公司档案
    /// </summary>
    internal class CorpInfoViewModel : ZenmetraViewModel
    {
        #region 私有变量

        /// <summary>
        /// In this class it is used only to load all records and to delete by CorpId; adds and
        /// edits go through the dialog.
        /// </summary>
        private readonly Zenmetra.BLL.DlyCorp _dal = new Zenmetra.BLL.DlyCorp();
        #endregion

        public CorpInfoViewModel()
        {
            AddObjectCommand = new DelegateCommand<GridControl>(AddObject);
            UpdateObjectCommand = new DelegateCommand<GridControl>(UpdateObject);
            DeleteObjectCommand = new DelegateCommand<GridControl>(DeleteObject);
            // Data is loaded once, here; nothing in this class reloads it afterwards.
            GetData();
        }

        #region 命令

        /// <summary>
        /// 增加
        /// </summary>
        public DelegateCommand<GridControl> AddObjectCommand { get; set; }
        /// <summary>
        /// 更新
        /// </summary>
        public DelegateCommand<GridControl> UpdateObjectCommand { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand<GridControl> DeleteObjectCommand { get; set; }

        #endregion

        #region 属性字段

        private ObservableCollection<DlyCorpInfo> _dlyCorp;
        public ObservableCollection<DlyCorpInfo> DlyCorp
        {
            get { return _dlyCorp; }
            set
            {
                // This is a reference check, so changes made inside the same collection raise no
                // PropertyChanged and rely on the collection's own events.
                if (_dlyCorp == value)
                {
                    return;
                }
                _dlyCorp = value;
                RaisePropertyChanged("DlyCorp");
            }
        }

        #endregion


        #region 私有方法

        /// <summary>
        /// 获取加载数据
        /// </summary>
        private void GetData()
        {
            // Assigning a new collection goes through the setter, so the grid is notified that the
            // whole list was replaced.
            DlyCorp = new ObservableCollection<DlyCorpInfo>(_dal.GetAll());
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="c"></param>
        private void AddObject(GridControl c)
        {
            var entity = new DlyCorpInfo();

            var editForm = new Zenmetra.Views.DlyCorpEdit(ActionType.Add, entity);
            // ShowDialog returns bool?, so a false or null result both leave the collection
            // untouched.
            var r = editForm.ShowDialog();
            if (r == true)
            {
                // The new entity joins the grid only after the dialog succeeded.
                DlyCorp.Add(entity);
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(323400));
            }


        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="c"></param>
        private void UpdateObject(GridControl c)
        {
            var entity = c.SelectedItem as DlyCorpInfo;
            // If items are selected but the focused item is not a DlyCorpInfo, the method returns
            // without any message.
            if (c.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择你要编辑的记录");
                return;
            }
            if (entity == null)
            {
                return;
            }
            // The dialog edits the same instance the grid shows, so no collection update is needed
            // afterwards.
            var editForm = new Zenmetra.Views.DlyCorpEdit(ActionType.Edit, entity);
            var r = editForm.ShowDialog();
            if (r == true)
            {
                MessageBoxHelper.ShowMessage("操作成功");
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="c"></param>
        private void DeleteObject(GridControl c)
        {
            if (c.SelectedItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择你要编辑的记录");
                return;
            }
            var entity = c.SelectedItem as DlyCorpInfo;
            if (entity == null)
            {
                return;
            }
            if (entity.IsReadOnly)
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(323476));
                return;
            }
            if (MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(323520), ResourceLookup.GetString2(277088), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                return;
            }
            // The record is deleted from the store before the grid, so if Delete throws, the row
            // stays visible.
            _dal.Delete(entity.CorpId);
            DlyCorp.Remove(entity);
        }
        #endregion
    }
}
