using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// LoginMatrix485.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMatrix485 : BaseWindow
    {
        internal LoginMatrix485ViewModel ViewModel
        {
            get; private set;
        }

        public LoginMatrix485()
        {
            InitializeComponent();
            this.ViewModel = new LoginMatrix485ViewModel();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.DataContext = this.ViewModel;
        }
	}
}
