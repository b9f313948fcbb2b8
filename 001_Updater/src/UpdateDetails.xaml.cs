/*
 * Shows an update's details page in an embedded web browser, in a window sized by the caller. The
 * page is only requested once the window has loaded, and scrollbars are hidden by script after
 * each navigation.
 */
namespace Updater
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for UpdateDetails.xaml
    /// </summary>
    public partial class UpdateDetails : BaseWindow
    {
        #region Private Fields

        /// <summary>
        /// Kept from the constructor for the Loaded handler; if null or blank, no page is
        /// requested.
        /// </summary>
        private string _url;

        #endregion Private Fields

        #region Public Constructors

        public UpdateDetails(string url, double width = 400, double height = 300)
        {
            InitializeComponent();

            Width = width;
            Height = height;

            _url = url;

            Loaded += UpdateDetails_Loaded;
        }

        #endregion Public Constructors

        #region Private Methods

        private void UpdateDetails_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed before Navigate so the first page also gets the scrollbar script.
            webBrowser.Navigated += webBrowser_Navigated;
            // Invoke navigate once done with initialization, otherwise Css goes weird
            if (!string.IsNullOrWhiteSpace(_url))
            {
                webBrowser.Navigate(_url);
            }
        }

        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Javascript injection to disable scrollbars
            string javascriptCommandString = "document.body.style.overflow ='hidden'";
            // Calls the page's execScript function with the script text; this runs after every
            // navigation, including links followed inside the page.
            webBrowser.InvokeScript("execScript", new object[] { javascriptCommandString, "JavaScript" });
        }

        #endregion Private Methods
    }
}
