/*
 * Code-behind for a window that creates a PrintTemplateViewModel over the caller's template
 * collection and binds it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using DlyTemplateManagement;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// AddUserDlyTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class AddUserDlyTemplate : BaseWindow
    {
        public AddUserDlyTemplate(ObservableCollection<UserDlyFormsInfo> userDlyFormsList)
        {
            InitializeComponent();
            var viewModel = new PrintTemplateViewModel();
            viewModel.UserDlyFormsList = userDlyFormsList;
            // Runs after UserDlyFormsList is assigned and before DataContext is set, so the first
            // binding pass sees the reloaded lists.
            viewModel.ReloadTemplateLists();
            this.DataContext = viewModel;
        }
    }
}
