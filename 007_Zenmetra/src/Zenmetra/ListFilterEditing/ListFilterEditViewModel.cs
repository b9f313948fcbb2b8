/*
 * View model for editing a single saved list filter. It exposes Caption and FilterString as
 * bindable properties and copies them from an optional existing ListFilterInfo when
 * LoadEditedFilter runs. On save it rejects an empty caption and asks the ListFilter business
 * object whether that caption already exists under list 1. Only if it does not exist does it fill
 * the record, pass it to Add and close the window on success.
 */
using System;
using System.Windows;
using DevExpress.Mvvm;

using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.BLL;

namespace Zenmetra.ListFilterEditing
{
    internal class ListFilterEditViewModel : ViewModels.ZenmetraViewModel
    {
        /// <summary>
        /// Record being edited; null means a new filter is being created, and SaveCommandExecute
        /// assigns it in that case.
        /// </summary>
        private ListFilterInfo _ListFilterItem;

        public ListFilterEditViewModel()
        {
        }

        public ListFilterEditViewModel(ListFilterInfo listFilterItem)
        {
            _ListFilterItem = listFilterItem;
        }

        private string _Caption;
        /// <summary>
        /// 查询方案
        /// </summary>
        public string Caption
        {
            get
            {
                return _Caption;
            }
            set
            {
                // Notifies only on a real change, so rebinding the same text raises no
                // PropertyChanged.
                if (_Caption != value)
                {
                    _Caption = value;
                    RaisePropertyChanged("Caption");
                }
            }
        }



        private string _FilterString;
        /// <summary>
        /// 查询条件
        /// </summary>
        public string FilterString
        {
            get
            {
                return _FilterString;
            }
            set
            {
                if (_FilterString != value)
                {
                    _FilterString = value;
                    RaisePropertyChanged("FilterString");
                }
            }
        }



        public void LoadEditedFilter()
        {
            // Without a record the fields keep their current values, which start as null.
            if (_ListFilterItem != null)
            {
                this.Caption = _ListFilterItem.Caption;
                this.FilterString = _ListFilterItem.FilterString;
            }

        }


        protected override void SaveCommandExecute(Window win)
        {
            // Null or empty captions stop here, but a caption of only spaces passes.
            if (String.IsNullOrEmpty(this.Caption))
            {
                Dialogs.MessageBoxHelper.ShowCaptionMessage(Zenmetra.Utility.Message.RequireCaption,
                    Zenmetra.Utility.Message.TipTitle);
                return;
            }


            ListFilter listFilterBll = new ListFilter();
            bool b;

            // The check runs before the add-or-edit branch and always uses list 1, so a loaded
            // record saved under its unchanged caption also gets the exists message.
            if (!listFilterBll.Exists(1, this.Caption))
            {
                if (_ListFilterItem == null)
                {   // 添加
                    // New records get list id 1, the same id the Exists check searched.
                    _ListFilterItem = new ListFilterInfo { ListIdent = 1 };
                }
                _ListFilterItem.Caption = this.Caption;
                // FilterString must be non-null here because Trim is called on it; only Caption is
                // validated above.
                _ListFilterItem.FilterString = this.FilterString.Trim();
                // Add is used both for new records and for a loaded record.
                b = listFilterBll.Add(_ListFilterItem);

                if (b)
                {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage(Resources2.ResourceLookup.GetString2(24080),
                                        Zenmetra.Utility.Message.TipTitle);
                    // The window closes only when Add succeeds, so a failed save leaves the
                    // entered values in place.
                    win.Close();
                }
                else
                {
                    Dialogs.MessageBoxHelper.ShowMessage(Zenmetra.Utility.Message.SaveFail,
                                        Zenmetra.Utility.Message.TipTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }
            else
            {
                Dialogs.MessageBoxHelper.ShowCaptionMessage("查询方案已存在。", "提示");
            }


        }
    }
}
