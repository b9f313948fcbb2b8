/*
 * Backs a reminder dialog with two bindable text properties, each announcing a change only when
 * its value really differs; confirming marks the dialog as accepted, then passes the window on to
 * the base save handling.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Printing;

using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.BLL;

namespace Zenmetra.ViewModels
{
    public class DlyBillNoRemindViewModel : ZenmetraViewModel
    {
        #region Public Properties

        private string _remindMessage;
        /// <summary>
        /// The default string comparer is ordinal and case-sensitive, so assigning identical text,
        /// or null over null, raises no PropertyChanged.
        /// </summary>
        public string RemindMessage
        {
            get
            {
                return _remindMessage;
            }
            set
            {
                if (EqualityComparer<string>.Default.Equals(_remindMessage, value) == false)
                {
                    _remindMessage = value;
                    RaisePropertyChanged("RemindMessage");
                }
            }
        }

        private string _thinkNoText;
        /// <summary>
        /// Same guard as RemindMessage: only a differing value is stored and announced.
        /// </summary>
        public string ThinkNoText
        {
            get
            {
                return _thinkNoText;
            }
            set
            {
                if (EqualityComparer<string>.Default.Equals(_thinkNoText, value) == false)
                {
                    _thinkNoText = value;
                    RaisePropertyChanged("ThinkNoText");
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// 确定命令
        /// 确定之后，直接关闭窗口
        /// </summary>
        /// <param name="win">窗口</param>
        protected override void SaveCommandExecute(Window win)
        {
            // WPF allows DialogResult only on a window opened with ShowDialog and throws
            // otherwise; true becomes ShowDialog's return value.
            win.DialogResult = true;
            base.SaveCommandExecute(win);
        }

        #endregion
    }
}
