/*
 * Wraps DevExpress DXMessageBox calls so message boxes can be shown from any thread. The overloads
 * that take a control check whether the caller is on that control's dispatcher thread and, if not,
 * move the call there. The other overloads call DXMessageBox directly on the current thread.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using ElbeVio.Services;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;

namespace ElbeVio
{
    class UIHelper
    {

        public static MessageBoxResult ShowMessage(Control control, string message)
        {
            // Uses a fixed default caption.
            return ShowMessage(control, message, "提示");
        }

        public static MessageBoxResult ShowMessage(Control control, string message, string title)
        {
            //check if control is created in dispatcher thread context
            MessageBoxResult dr = MessageBoxResult.Cancel;
            // A null control skips the thread check and shows the box on the calling thread.
            // Dispatcher.Invoke is synchronous, so dr holds the user's answer when it is returned;
            // Cancel is only its value before the lambda runs.
            if (control != null && !control.CheckAccess())
            {
                control.Dispatcher.Invoke(new Action(() =>
                {
                    dr = UIHelper.ShowMessage(message, title);
                }));
            }
            else
            {
                dr = UIHelper.ShowMessage(message, title);
            }
            return dr;
        }

        public static MessageBoxResult ShowMessage(UIElement control, string message, string title, MessageBoxButton buttons, MessageBoxImage icon)
        {
            //check if control is created in dispatcher thread context
            MessageBoxResult dr = MessageBoxResult.Cancel;
            // Makes the same thread check as the two-argument overload, but also passes on the
            // button set and icon.
            if (control != null && !control.CheckAccess())
            {
                control.Dispatcher.Invoke(new Action(() =>
                {
                    dr = UIHelper.ShowMessage(message, title, buttons, icon);
                }));
            }
            else
            {
                dr = UIHelper.ShowMessage(message, title, buttons, icon);
            }
            return dr;
        }

        public static MessageBoxResult ShowMessage(string message)
        {
            return DXMessageBox.Show(message);
        }
        /// <summary>
        /// Passing the owner ties the box to that element's window.
        /// </summary>
        public static MessageBoxResult ShowMessageEx(FrameworkElement owner, string message)
        {
            return DXMessageBox.Show(owner, message);
        }

        public static MessageBoxResult ShowMessage(string message, string caption)
        {
            return DXMessageBox.Show(message, caption);
        }

        public static MessageBoxResult ShowMessage(string message, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return DXMessageBox.Show(message, caption, buttons, icon);
        }
    }
}
