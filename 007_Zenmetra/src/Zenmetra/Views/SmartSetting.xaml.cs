/*
 * Window that shows a fixed web page in an embedded browser once it has loaded.
 */
namespace Zenmetra.Views
{
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;

    public partial class SmartSetting : BasicWindow
    {
        #region ViewModel

        public LoginViewModel ViewModel { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Handles Loaded: navigates the named WebBrowser element to a hard-coded address, then
        /// subscribes to its Navigated event.
        /// </summary>
        private void _win_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var url = "http://172.16.1.161:2015/app_client/tbk/home";

            this.WebBrowser.Navigate(url);

            this.WebBrowser.Navigated += (o, ea) =>
            {
                try
                {

                }
                catch
                {
                }
            };
        }

        #endregion
    }
}
