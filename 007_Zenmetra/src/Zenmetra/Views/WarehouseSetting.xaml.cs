/*
 * Code-behind that hands the shop combo box, the grid and the save button to a new
 * WarehouseSettingViewModel and binds the window to it.
 */
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels.DlyPrintViewModels;

namespace Zenmetra.Views
{
	public partial class WarehouseSetting : BaseWindow
	{
		public WarehouseSetting()
		{
			this.InitializeComponent();
			
			var viewModel = new WarehouseSettingViewModel(this.cmbShops,this.GridControl,btnSave);
			
			this.DataContext = viewModel;
		}
	}
}
