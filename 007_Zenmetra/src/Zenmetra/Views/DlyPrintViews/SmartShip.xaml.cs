using Zenmetra.Controls;

namespace Zenmetra.Views.DlyPrintViews
{
    public partial class SmartShip : BasicWindow
    {
		/// <summary>
		/// The XAML holds only an empty grid; the shop is not read.
		/// </summary>
		public SmartShip(Zenmetra.ViewModels.LoginInfo loginInfo)
		{
			this.InitializeComponent();
			this.DataContext = new Zenmetra.ViewModels.SmartShipViewModel();
		}
	}
}
