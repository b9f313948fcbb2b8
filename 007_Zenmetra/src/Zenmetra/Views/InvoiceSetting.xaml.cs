using InvoiceSettingViews;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Invoice (payee) setting of one shop; saving closes it with true.
    /// </summary>
    public partial class InvoiceSetting : BaseWindow
    {
        internal InvoiceSettingViewModel ViewModel { get; private set; }

        public InvoiceSetting(LoginInfo loginInfo)
        {
            InitializeComponent();
            ViewModel = new InvoiceSettingViewModel(loginInfo);
            DataContext = ViewModel;
        }
    }
}
