/*
 * Serves as the base view model for windows. It wires close and save commands that take the window
 * as their parameter, raises change notifications for the title, and keeps a select-all flag that
 * passes each real change on to a caller-supplied callback. Subclasses override the save and
 * can-save hooks. By default, save does nothing and can-save returns true.
 */
using DevExpress.Mvvm;
using Zenmetra.Models;
using System;
using System.Windows;

namespace Zenmetra.ViewModels
{
    public abstract class ZenmetraViewModel : ViewModelBase, ISelectAllItems
    {

        protected string title;

        bool blSelectAllItems;

        public virtual DelegateCommand<Window> CloseCommand { get; set; }

        public virtual DelegateCommand<Window> SaveCommand { get; set; }

        public virtual DelegateCommand<Window> SaveActivityCommand { get; set; }


        public ZenmetraViewModel()
        {
            this.SaveCommand = new DelegateCommand<Window>(SaveCommandExecute);

            this.CloseCommand = new DelegateCommand<Window>(this.CloseCommandExecute);

            // Shares the save handler with SaveCommand but adds the can-save check, so a subclass
            // can disable only this command.
            this.SaveActivityCommand = new DelegateCommand<Window>(this.SaveCommandExecute, this.CanSaveCommandExecute);
        }
        public virtual string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Compares before assigning, so the Title notification fires only when the value
                // actually differs.
                bool isChange = title != value;
                this.title = value;
                if (isChange)
                {
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        protected virtual void CloseCommandExecute(Window win)
        {
            win.Close();
        }
        protected virtual void SaveCommandExecute(Window win)
        {

        }
        protected virtual bool CanSaveCommandExecute(Window win)
        {
            return true;
        }

        /// <summary>
        /// 获取设置全选字段
        /// </summary>
        public bool IsSelectAllItems
        {
            get
            {
                return this.blSelectAllItems;
            }
            set
            {
                if (blSelectAllItems != value)
                {
                    blSelectAllItems = value;
                    this.RaisePropertyChanged("IsSelectAllItems");
                    // The callback runs after the notification and only on a real change. With no
                    // callback set, only the flag and its notification update.
                    if (SelectAllItemsAction != null)
                    {
                        this.SelectAllItemsAction(value);
                    }
                }
            }
        }

        public Action<bool> SelectAllItemsAction { get; set; }
    }
}
