/*
 * Shows DevExpress DXMessageBox dialogs and returns the MessageBoxResult the user chose. The
 * overloads that take a control first check whether the caller is on that control's dispatcher
 * thread. If it is not, they run the dialog through Dispatcher.Invoke and copy the answer out of
 * the lambda, so callers on worker threads get the same return value. The other overloads cast
 * message and caption to string and pass them, with any buttons and icon, straight to
 * DXMessageBox.
 */
namespace Dialogs
{
    using DevExpress.Xpf.Core;

    using System;
    using System.Windows;
    using System.Windows.Threading;
    using Zenmetra.BLL;

    /// <summary>
    /// 消息处理
    /// </summary>
    internal class MessageBoxHelper
    {
        private static AppConfig appConfig = null;

        /// <summary>
        /// Uses the resource string with id 732 as the caption and forwards to the caption
        /// overload's thread handling.
        /// </summary>
        internal static MessageBoxResult ShowMessage(object control, object message) {
            MessageBoxResult messageBoxResult = ShowMessage(control, message, GetResourceString(732));

            return messageBoxResult;
        }

        internal static MessageBoxResult ShowMessage(object control, object message, object title) {
            string text = (string)message;
            string caption = (string)title;
            MessageBoxResult result = MessageBoxResult.Cancel;
            // A null control skips the thread check and shows the dialog on the calling thread; a
            // non-null control must be a DispatcherObject or the cast throws.
            bool hasAccess = control == null || ((DispatcherObject)control).CheckAccess();
            if (hasAccess) {
                result = ShowCaptionMessage(text, caption);
            } else {
                // Dispatcher.Invoke blocks until the lambda has run on the control's thread, so
                // result holds the dialog's answer by the time it is returned; Cancel is only its
                // starting value.
                Action showAction = () => result = ShowCaptionMessage(text, caption);
                ((DispatcherObject)control).Dispatcher.Invoke(showAction, new object[0]);
            }

            return result;
        }

        internal static MessageBoxResult ShowMessage(object control, object message, object title,
            MessageBoxButton buttons, MessageBoxImage icon) {
            string text = (string)message;
            string caption = (string)title;
            MessageBoxResult result = MessageBoxResult.Cancel;
            // Same thread rule as the caption-only overload, but buttons and icon are carried
            // through to the dialog.
            bool hasAccess = control == null || ((DispatcherObject)control).CheckAccess();
            if (hasAccess) {
                result = ShowMessage(text, caption, buttons, icon);
            } else {
                Action showAction = () => result = ShowMessage(text, caption, buttons, icon);
                ((DispatcherObject)control).Dispatcher.Invoke(showAction, new object[0]);
            }

            return result;
        }

        internal static MessageBoxResult ShowMessage(object message) {
            MessageBoxResult messageBoxResult = DXMessageBox.Show((string)message);

            return messageBoxResult;
        }

        internal static MessageBoxResult ShowOwnedMessage(object owner, object message) {
            // The owner must be a FrameworkElement and is passed to DXMessageBox as the dialog's
            // owner; no thread check is done here.
            MessageBoxResult result = DXMessageBox.Show((FrameworkElement)owner, (string)message);

            return result;
        }

        internal static MessageBoxResult ShowCaptionMessage(object message, object caption) {
            MessageBoxResult result = DXMessageBox.Show((string)message, (string)caption);

            return result;
        }

        internal static MessageBoxResult ShowMessage(object message,
            object caption, MessageBoxButton buttons,
            MessageBoxImage icon) {
            MessageBoxResult result = DXMessageBox.Show((string)message,
                (string)caption, buttons, icon);

            return result;
        }

        /// <summary>
        /// Runs once, before any member of the class is first used, so appConfig is set by then.
        /// </summary>
        static MessageBoxHelper() {
            appConfig = new AppConfig();
        }

        /// <summary>
        /// Looks up a string by numeric id; in this class it supplies only the default caption.
        /// </summary>
        private static string GetResourceString(int id) {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
