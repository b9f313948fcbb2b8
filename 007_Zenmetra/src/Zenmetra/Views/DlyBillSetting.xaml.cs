using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Zenmetra.Models;
using DevExpress.Mvvm;
using System.Windows.Interactivity;
using Zenmetra.Utility;
using ShopManagement2;
using Notifications;

namespace Zenmetra.Views
{
	public partial class DlyBillSetting : BaseWindow
	{
		private StatisticStayView MemoryBilling;

		private ShopSettingsViewModel ViewModel { get; set; }

		public DlyBillSetting()
		{
			this.InitializeComponent();
		}

		void SelectShopControl_ItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The shop control itself is passed as the command parameter, so the save command
			// reads the chosen shop from it.
			this.ViewModel.GetSaveShopPopupCommandValue().Execute(this.selectShopControl);
		}

		protected override void OnClosed(EventArgs e)
		{
			// The statistics view gets the memo notice on every close, however the dialog was
			// closed.
			this.MemoryBilling.Notify(FilteringDlyBill.Memo);
			base.OnClosed(e);
		}
	}
}
