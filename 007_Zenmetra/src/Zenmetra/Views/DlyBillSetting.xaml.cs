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
using DeliveryBillSettings;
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
			this.MemoryBilling = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.快递单设置);
			this.ViewModel = new ShopSettingsViewModel();
			this.DataContext = this.ViewModel;
			this.ViewModel.LoadFlags();
		}

		private void cmbShops_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			this.ViewModel.ShopChangedCommand.Execute(null);
		}

		void SelectShopControl_ItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// The shop control itself is passed as the command parameter, so the save command
			// reads the chosen shop from it.
			this.ViewModel.GetSaveShopPopupCommandValue().Execute(this.selectShopControl);
		}

		protected override void OnClosed(EventArgs e)
		{
			// The statistics view gets the page's name on every close, however the dialog was
			// closed (rebuilt from its name and callers, as Guide and ShopEdit pass theirs).
			this.MemoryBilling?.Notify(nameof(DlyBillSetting));
			base.OnClosed(e);
		}
	}
}
