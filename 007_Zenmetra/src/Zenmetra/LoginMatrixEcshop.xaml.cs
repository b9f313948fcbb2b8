/*
 * Login window that creates its own LoginMatrixEcshopViewModel and makes it the data context, so
 * the XAML bindings resolve against that view model.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// LoginMatrixEcshop.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMatrixEcshop : BaseWindow
    {
        internal LoginMatrixEcshopViewModel ViewModel
        {
            get; private set;
        }

        public LoginMatrixEcshop()
        {
            InitializeComponent();
            this.ViewModel = new LoginMatrixEcshopViewModel();
            this.DataContext = this.ViewModel;
        }
    }
}
