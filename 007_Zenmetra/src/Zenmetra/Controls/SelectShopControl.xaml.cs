/*
 * A user control for choosing a shop from a tree, backed by a SelectShopViewModel that it creates
 * and initializes itself. Selecting or double-clicking a tree node whose Tag is a ShopInfo writes
 * that shop to the SelectedShop dependency property. A double-click then also raises
 * ItemDoubleClick, passing on the original sender and mouse event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenmetra.ViewModels;

namespace Zenmetra.Controls
{
	/// <summary>
	/// SelectShopControl.xaml 的交互逻辑
	/// </summary>
	public partial class SelectShopControl : UserControl
	{
		public SelectShopControl()
		{
			InitializeComponent();
			// This runs inside the constructor, before any outside binding or setter can apply, so
			// the view model starts with the property's default value.
			SelectShopViewModel viewModel = new SelectShopViewModel() { SelectedShop = this.SelectedShop };
			viewModel.Init();
			DataContext = viewModel;
			ViewModel = viewModel;
		}

		#region 双击事件
		public event ItemDoubleClickHandler ItemDoubleClick;
		private void tvProperties_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			PropertyNodeItem Item = tvProperties.SelectedItem as PropertyNodeItem;
			// Nodes without a ShopInfo tag are ignored, so neither SelectedShop nor the event
			// changes.
			if (Item == null || !(Item.Tag is Zenmetra.Models.ShopInfo))
			{
				return;
			}
			SelectedShop = Item.Tag as Zenmetra.Models.ShopInfo;
			if (ItemDoubleClick != null)
			{
				ItemDoubleClick(sender, e);
			}
		}
		#endregion

		public Zenmetra.Models.ShopInfo SelectedShop
		{
			get { return (Zenmetra.Models.ShopInfo)GetValue(SelectedShopProperty); }
			set { SetValue(SelectedShopProperty, value); }
		}
		public static readonly DependencyProperty SelectedShopProperty =
			DependencyProperty.Register("SelectedShop", typeof(Zenmetra.Models.ShopInfo), typeof(SelectShopControl), new PropertyMetadata(null));

		public SelectShopViewModel ViewModel
		{
			get;
			set;
		}

		#region 选择改变事件
		private void tvProperties_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			PropertyNodeItem Item = tvProperties.SelectedItem as PropertyNodeItem;
            if (Item == null || !(Item.Tag is Zenmetra.Models.ShopInfo))
			{
				return;
			}
            SelectedShop = Item.Tag as Zenmetra.Models.ShopInfo;
		}
		#endregion
	}
}
