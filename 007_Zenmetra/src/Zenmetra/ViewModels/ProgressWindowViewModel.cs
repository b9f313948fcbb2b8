/*
 * Holds the text shown by a progress window; the constructor and SetMsg both go through the Msg
 * setter, so each change raises a property-changed notification for Msg.
 */
using System.Windows;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public class ProgressWindowViewModel : ZenmetraViewModel
    {
        #region 属性

        private string _Msg;

        public string Msg
        {
            get { return _Msg; }
            set
            {
                // Skips the notification when the new text equals the current one.
                if (_Msg != value)
                {
                    _Msg = value;
                    RaisePropertyChanged("Msg");
                }
            }
        }
        #endregion

        #region 方法

        public ProgressWindowViewModel(string msg)
        {
            SetMsg(msg);
        }

        public void SetMsg(string msg)
        {
            this.Msg = msg;
        }

        #endregion
    }
}
