/*
 * Code-behind for a window that creates an AddImportFormNameViewModel, binds it as DataContext and
 * exposes it through the public ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// AddImportFormName.xaml 的交互逻辑
    /// </summary>
    public partial class AddImportFormName : BaseWindow
    {
        public AddImportFormName()
        {
            InitializeComponent();
            ViewModel = new AddImportFormNameViewModel();
            DataContext = ViewModel;
        }

        public AddImportFormNameViewModel ViewModel { get; set; }
    }
}
