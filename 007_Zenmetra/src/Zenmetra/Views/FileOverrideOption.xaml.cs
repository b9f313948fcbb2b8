/*
 * Window that builds its XAML content, then creates a file-override view model and uses that one
 * instance both as DataContext and as the public ViewModel property.
 */
namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// FileOverrideOption.xaml 的交互逻辑
    /// </summary>
    public partial class FileOverrideOption : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector
    {
        public FileOverrideOption()
        {
            InitializeComponent();
            ViewModel = new Zenmetra.ViewModels.FileOverrideOptionViewModel();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Only the constructor assigns this; setting another instance later leaves DataContext on
        /// the old one, so the two would no longer match.
        /// </summary>
        public Zenmetra.ViewModels.FileOverrideOptionViewModel
        ViewModel
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }
    }
}
