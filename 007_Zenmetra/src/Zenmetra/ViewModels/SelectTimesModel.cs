/*
 * Backs a dialog where the user picks a multiplier from a list or types a custom one. Choosing a
 * list entry runs TimesChangedCommand, which copies the selected index into Number and shows the
 * number box only for index 8, the custom entry. On save, preset choices are shifted to the real
 * multiplier and the dialog is accepted.
 */
using DevExpress.Mvvm;
using System;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 选择倍数的viewmodle
    /// </summary>
    public class SelectTimesModel : ZenmetraViewModel
    {
        /// <summary>
        /// Index of the chosen list entry; 8 means the user types the multiplier into the number
        /// box.
        /// </summary>
        private int _TimesSelectIndex;

        private System.Windows.Visibility _Visibility;

        /// <summary>
        /// 记录日志
        /// </summary>
        private static readonly log4net.ILog loger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Backing field of Number; for preset choices it holds the raw index, not the multiplier,
        /// until save adds one.
        /// </summary>
        private int coefficient;

        public SelectTimesModel()
        {
            TimesChangedCommand = new DelegateCommand(TimesChanged);
            // The first choice (index 0) is no custom one: its number box stays hidden.
            Visibility = System.Windows.Visibility.Collapsed;
        }

        public DelegateCommand TimesChangedCommand { get; set; }

        public int TimesSelectIndex
        {
            get { return _TimesSelectIndex; }
            set
            {
                _TimesSelectIndex = value;
                RaisePropertyChanged("TimesSelectIndex");
            }
        }

        public System.Windows.Visibility Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; RaisePropertyChanged("Visibility"); }
        }

        public int Number
        {
            get { return coefficient; }
            set { coefficient = value; RaisePropertyChanged("Number"); }
        }

        /// <summary>
        /// 需要实现的保存方法
        /// </summary>
        protected override void SaveCommandExecute(System.Windows.Window window)
        {
            try
            {
                // Number is turned into the multiplier only here, so preset index 3 saves as 4; a
                // custom number (index 8) is saved as entered.
                if (TimesSelectIndex != 8)
                    Number += 1;
                // In WPF, setting DialogResult closes a window opened with ShowDialog and reports
                // it as accepted.
                window.DialogResult = true;
            }
            catch (Exception ex)
            {
                loger.ErrorFormat("保存倍数时出错", ex);
            }
        }

        /// <summary>
        /// 倍数选择发生改变时触发的事件
        /// </summary>
        private void TimesChanged()
        {
            try
            {
                // The command passes no parameter, so TimesSelectIndex must already hold the new
                // selection when this runs; for example, index 2 sets Number to 2, saved later as
                // 3.
                bool b = TimesSelectIndex != 8;
                if (b)
                {
                    Number = TimesSelectIndex;
                    Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    Visibility = System.Windows.Visibility.Visible;
                    // For the custom entry, the number box starts at 9, and the user can change
                    // it.
                    Number = 9;
                }
            }
            catch (Exception ex)
            {
                loger.ErrorFormat("倍数选择发生改变触发方法出错", ex);
            }
        }
    }
}
