/*
 * Settings window whose constructor builds its XAML content, binds a new account view model as
 * data context, and only then calls that view model's Initialize method.
 */
namespace Zenmetra.Views
{
    using System.Windows;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;
    
    
    /// <summary>
    /// EmsPrintSetting
    /// </summary>
    public partial class EmsPrintSetting : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector
    {
        public EmsPrintSetting()
        {
            InitializeComponent();
            var viewModel = new AccountSettings.AccountViewModel();
            DataContext = viewModel;
            viewModel.Initialize();
        }
    }
}
