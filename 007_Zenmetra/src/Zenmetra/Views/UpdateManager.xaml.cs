/*
 * Shows an update page in an embedded browser and then runs a script function inside it. The load
 * handler subscribes to Navigated and then starts navigation, so the handler runs once the page
 * has been navigated to. That handler calls a script function named by a resource string, passing
 * two more resource strings as arguments. The constructor only builds the XAML.
 */
using System;
using System.Windows;
using Zenmetra.Utility;
using System.Windows.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// UpdateManager.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateManager : Zenmetra.Controls.BaseWindow
    {
        private void _win_Loaded(object sender, RoutedEventArgs e)
        {

            string code = "";
            string version = global::Resources2.ResourceLookup.GetString2(171704);
            this.WebBrowser.Navigated += new System.Windows.Navigation.NavigatedEventHandler(OnNavigatedChanged);
            string _htmlCode = string.Format("http://api.shopdesk.example/Content/HtmlData/UpdateManager.htm?version={0}", version, HttpSimulation.UrlEncode(code));
            // Appending the current tick count makes each request URL different, so a cached copy
            // of the page is not reused.
            this.WebBrowser.Navigate(_htmlCode + "&nocache=" + System.DateTime.Now.Ticks.ToString());

        }
        private void OnNavigatedChanged(object c, System.Windows.Navigation.NavigationEventArgs d)
        {

            System.Windows.Controls.WebBrowser _WebBrowserCtl;
            // Any exception from the cast or the script call is caught, and the handler then
            // returns without further action.
            try
            {
                string scriptArg = global::Resources2.ResourceLookup.GetString2(171980);
                _WebBrowserCtl = (System.Windows.Controls.WebBrowser)c;
                _WebBrowserCtl.InvokeScript(global::Resources2.ResourceLookup.GetString2(172060), new object[] { scriptArg, global::Resources2.ResourceLookup.GetString2(172084) });
            }
            catch (Exception ex)
            {
                
            }
        }

        public UpdateManager()
        {
            this.InitializeComponent();
           
        }
    }
}
