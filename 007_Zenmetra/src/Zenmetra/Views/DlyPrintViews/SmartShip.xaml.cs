using Zenmetra.Controls;

namespace Zenmetra.Views.DlyPrintViews
{
    public partial class SmartShip : BasicWindow
    {
		/// <summary>
		/// No view model or DataContext is set here, and the XAML holds only an empty grid.
		/// </summary>
		public SmartShip()
		{
			this.InitializeComponent();
		}
	}
}
