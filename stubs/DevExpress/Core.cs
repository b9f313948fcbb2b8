// Stand-in for DevExpress's WPF core (DevExpress.Xpf.Core): message box, themes, splash screen, window and tabs,
// each passed through to plain WPF.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return MessageBox.Show(messageBoxText); }
        public static MessageBoxResult Show(string messageBoxText, string caption) { return MessageBox.Show(messageBoxText, caption); }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { return MessageBox.Show(messageBoxText, caption, button, icon); }
        public static MessageBoxResult Show(FrameworkElement owner, string messageBoxText)
        {
            var window = owner == null ? null : Window.GetWindow(owner);
            return window == null ? MessageBox.Show(messageBoxText) : MessageBox.Show(window, messageBoxText);
        }
    }

    // The stand-in has no theme resources: the theme name is kept and nothing is restyled.
    public static class ThemeManager
    {
        public static string ApplicationThemeName { get; set; }
    }

    public class Theme
    {
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public Uri SmallGlyph { get; private set; }
        public static IList<Theme> Themes { get; } = new List<Theme>();
    }

    public interface ISplashScreen
    {
        void Progress(double value);
        void CloseSplashScreen();
        void SetProgressState(bool isIndeterminate);
    }

    // Shows one splash window of the given type at a time, on the calling thread.
    public static class DXSplashScreen
    {
        static Window splash;

        public static void Show<T>(WindowStartupLocation startupLocation) where T : new()
        {
            Close();
            object content = new T();
            splash = content as Window ?? new Window { Content = content, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.None, ShowInTaskbar = false };
            splash.WindowStartupLocation = startupLocation;
            splash.Show();
        }

        public static void Progress(double value, double maxValue)
        {
            var screen = splash as ISplashScreen;
            if (screen != null) screen.Progress(maxValue == 0 ? 0 : value * 100 / maxValue);
        }

        public static void Close()
        {
            if (splash == null) return;
            var screen = splash as ISplashScreen;
            if (screen != null) screen.CloseSplashScreen(); else splash.Close();
            splash = null;
        }
    }

    public class DXWindow : Window
    {
    }

    public class DXTabControl : TabControl
    {
    }

    public class DXTabItem : TabItem
    {
    }

    // The look of a grid format condition.
    public class Format
    {
        public Brush Background { get; set; }
    }

    public class DXGridDataController
    {
        readonly DevExpress.Xpf.Grid.DataControlBase owner;
        public DXGridDataController(DevExpress.Xpf.Grid.DataControlBase owner) { this.owner = owner; }
        public static bool DisableThreadingProblemsDetection { get; set; }
        public int VisibleListSourceRowCount { get { return owner.Items.Count; } }
    }

    public class CriteriaOperatorInfo
    {
        public CriteriaOperatorInfo(string filterString) { FilterString = filterString; }
        public string FilterString { get; private set; }
    }
}
