/*
 * Base view model that provides a Title with change notification and Close and Save commands bound
 * to a window, whose actions derived view models can override.
 */
using DevExpress.Mvvm;
using System.Windows;

namespace ElbeVio.ViewModels
{
    class ElbeVioViewModel : ViewModelBase
    {
        #region 属性定义
        /// <summary>
        /// title
        /// </summary>
        protected string title;

        /// <summary>
        /// close
        /// </summary>
        public virtual DelegateCommand<Window> CloseCommand { get; set; }

        /// <summary>
        /// save
        /// </summary>
        public virtual DelegateCommand<Window> SaveCommand { get; set; }

        /// <summary>
        /// 保存活动
        /// </summary>
        public virtual DelegateCommand<Window> SaveActivityCommand { get; set; }
        #endregion

        #region ctor
        public ElbeVioViewModel()
        {
            CloseCommand = new DelegateCommand<Window>(this.CloseCommandExecute);
            SaveCommand = new DelegateCommand<Window>(this.SaveCommandExecute);
            // Runs the same SaveCommandExecute as SaveCommand but adds a CanExecute check.
            // CanSaveCommandExecute returns true here, so the command stays enabled unless a
            // derived class overrides it.
            SaveActivityCommand = new DelegateCommand<Window>(this.SaveCommandExecute, this.CanSaveCommandExecute);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the Title.
        /// </summary>
        public virtual string Title
        {
            get { return title; }
            set
            {
                // Raises PropertyChanged only when the value actually changes, so assigning the
                // same title does not refresh bindings.
                if (title != value)
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }
        #endregion

        #region 方法定义
        /// <summary>
        /// The command parameter must be the window to close, passed in from the binding.
        /// </summary>
        protected virtual void CloseCommandExecute(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Empty in this base class, so SaveCommand does nothing unless a derived class overrides
        /// it.
        /// </summary>
        protected virtual void SaveCommandExecute(Window win)
        {
        }

        protected virtual bool CanSaveCommandExecute(Window win)
        {
            return true;
        }
        #endregion
    }
}
