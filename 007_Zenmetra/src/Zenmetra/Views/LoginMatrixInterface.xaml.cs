/*
 * Window that holds a login view model behind an internal property with a private setter; each
 * time closing starts, it sets a true dialog result before the base closing logic runs.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using System.ComponentModel;

using Zenmetra.Common;
using System.Windows.Threading;

namespace Zenmetra.Views
{
	public partial class LoginMatrixInterface : BaseWindow
	{
		private ProxyAuthorization.LoginViewModel2 viewModel;
		internal ProxyAuthorization.LoginViewModel2 ViewModel
		{
			get
			{
				return this.viewModel;
			}
			private set
			{
				this.viewModel = value;
			}
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			this.DialogResult = new bool?(true);
			base.OnClosing(e);
		}
	}
}
