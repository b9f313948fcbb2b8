/*
 * Window that shows a parcel-tracking web page. Once it has loaded, it points its embedded
 * WebBrowser at a fixed tracking URL.
 */
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using JdSdk;
namespace Zenmetra.Views
{
    /// <summary>
    /// LogisticsDetection.xaml 的交互逻辑
    /// </summary>
    public partial class LogisticsDetection : Window
    {
        public LogisticsDetection()
        {
            InitializeComponent();
            this.Loaded += Window_Loaded;
        }

        void _win_Navigating(object sender, NavigationEventArgs e)
        {
            try
            {
                var _y = "";
                var _wb = sender as WebBrowser;

                _wb.InvokeScript("eval", new object[] { _y, "JScript" });
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The nu parameter after the fragment carries the tracking number. Here it is left
            // blank, so the page opens with no number filled in.
            var url = "http://www.kuaidi100.com/frame/app/index.html#!/result?nu=";
            WebBrowser.Navigate(url);
        }
    }
}
