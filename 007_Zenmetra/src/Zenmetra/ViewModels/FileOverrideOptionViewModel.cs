using DevExpress.Mvvm;
using System.Windows;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 文件存在处理ViewModel
    /// </summary>
    public class FileOverrideOptionViewModel : ZenmetraViewModel
    {
        #region Method Hooks
        internal static bool StringsDiffer(object c, object d)
        {
            return (string)c != (string)d;
        }
        internal static object GetLocalizedText(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        internal static void NotifyPropertyChanged(object c, object d)
        {
            ((FileOverrideOptionViewModel)c).RaisePropertyChanged((string)d);
        }
        internal static void SetTitle(object c, object d)
        {
            ((ZenmetraViewModel)c).Title = (string)d;
        }
        internal static void CloseWindow(object c)
        {
            ((Window)c).Close();
        }
        #endregion

        private string msgInfo;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string MsgInfo
        {
            get
            {
                return msgInfo;
            }
            set
            {
                // The text is compared by value and an unchanged text is ignored, so setting the
                // same message again raises no change notification.
                if (!StringsDiffer(msgInfo, value))
                    return;
                msgInfo = value;
                NotifyPropertyChanged(this, GetLocalizedText(273500));
            }
        }

        private bool isRimand;
        /// <summary>
        /// 是否留档
        /// </summary>
        public bool IsRimand
        {
            get
            {
                return isRimand;
            }
            set
            {
                // Only a real change of the flag is stored and announced.
                if (isRimand == value)
                    return;
                isRimand = value;
                NotifyPropertyChanged(this, GetLocalizedText(282874));
            }
        }

        private OverrideOption overrideOption;
        /// <summary>
        /// 文档已存在选择项
        /// </summary>
        public OverrideOption OverrideOption
        {
            get
            {
                return overrideOption;
            }
            set
            {
                // Raises no change notification. The choice is read by whoever opened the dialog.
                overrideOption = value;
            }
        }

        /// <summary>
        /// 确定取消执行命令
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            // Confirming overrides all when the flag is set and this one otherwise. The option is set
            // before closing so it is in place once the window shuts.
            OverrideOption = IsRimand ? OverrideOption.OverrideAll : OverrideOption.Override;
            CloseWindow(win);
        }

        /// <summary>
        /// 关闭取消执行命令
        /// </summary>
        /// <param name="win"></param>
        protected override void CloseCommandExecute(Window win)
        {
            // Cancelling skips all when the flag is set and this one otherwise, again before the
            // window closes.
            OverrideOption = IsRimand ? OverrideOption.SkipAll : OverrideOption.Skip;
            CloseWindow(win);
        }
    }
}
