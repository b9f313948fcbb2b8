/*
 * Code-behind for a name-entry window that wraps the given raw name in a new view model and binds
 * it as the data context.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// InputCopyTemplateName.xaml 的交互逻辑
    /// </summary>
    public partial class InputCopyTemplateName : BaseWindow
    {
        public InputCopyTemplateName(string rawName)
        {
            InitializeComponent();
            ViewModel = new InputCopyTemplateNameViewModel(rawName);
            DataContext = ViewModel;
        }

        /// <summary>
        /// Only the constructor assigns it; callers read it from outside.
        /// </summary>
        public InputCopyTemplateNameViewModel ViewModel { get; private set; }
    }
}
