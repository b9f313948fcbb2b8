/*
 * Shows a login page in an embedded web browser. On load, it builds a start address from looked-up
 * resource strings and a URL-encoded account value (empty here), hooks the browser's navigation
 * events, and navigates. Before each navigation, a property on the browser's private underlying
 * object is set through reflection. After each navigation, a page script is invoked.
 */
using System;
using System.Linq;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
	using System.Reflection;
	using System.Windows;
	using System.Windows.Navigation;
	using Zenmetra.Utility;

    public partial class Login : BasicWindow
	{
		public LoginViewModel ViewModel { get; set; }
		private void _win_Loaded(object sender, RoutedEventArgs e)
		{
			string account = "";
			string baseAddress = Resources2.ResourceLookup.GetString2(171704);
			string entryUrl = string.Format(Resources2.ResourceLookup.GetString2(171772), baseAddress, HttpSimulation.UrlEncode(account));
			WebBrowser.Navigated += new NavigatedEventHandler(this.WebBrowser_Navigated);
			WebBrowser.Navigating += new NavigatingCancelEventHandler(this.WebBrowser_Navigating);
			// Appending the current tick count gives each load a different address.
			string url = string.Concat(entryUrl, Resources2.ResourceLookup.GetString2(171970), DateTime.Now.Ticks);
			WebBrowser.Navigate(url);
		}
		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			this.SetBrowserOption(sender as System.Windows.Controls.WebBrowser, true);
		}
		private void SetBrowserOption(System.Windows.Controls.WebBrowser mWebBrowser, bool value)
		{
			// Looks up the private field by a resource-held name; if the field or its value is
			// missing, nothing is set.
			FieldInfo fieldInfo = typeof(System.Windows.Controls.WebBrowser).GetField(Resources2.ResourceLookup.GetString2(304780), BindingFlags.Instance | BindingFlags.NonPublic);
			if (fieldInfo == null)
			{
				return;
			}
			object comObject = fieldInfo.GetValue(mWebBrowser);
			if (comObject == null)
			{
				return;
			}
			comObject.GetType().InvokeMember(Resources2.ResourceLookup.GetString2(304814), BindingFlags.SetProperty, null, comObject, new object[]
			{
				value
			});
		}
		private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
		{
			// Any error from the cast or the script call is swallowed, so the page stays as
			// loaded.
			try
			{
				string text = Resources2.ResourceLookup.GetString2(171980);
				System.Windows.Controls.WebBrowser webBrowser = (System.Windows.Controls.WebBrowser)sender;
				webBrowser.InvokeScript(Resources2.ResourceLookup.GetString2(172060), new object[]
				{
					text,
					Resources2.ResourceLookup.GetString2(172084)
				});
			}
			catch
			{
			}
		}
	}
}
