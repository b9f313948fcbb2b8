using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Add-shop dialog: one button per platform login flow. The matrix channels' button
    /// (AddMatrixShopCommand) needs the channel codes, which are among the hidden strings, so none is
    /// offered here.
    /// </summary>
    public partial class ShopAdd : BaseWindow
    {
        public ShopAddViewModel ViewModel { get; private set; }

        public ShopAdd()
        {
            InitializeComponent();
            // The add-shop commands close ViewWindow before their login flow starts.
            ViewModel = new ShopAddViewModel { ViewWindow = this };
            DataContext = ViewModel;
        }
    }
}
