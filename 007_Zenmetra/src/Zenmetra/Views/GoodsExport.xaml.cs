/*
 * Goods export window: its constructor builds the XAML content, then creates a
 * GoodsExportViewModel and uses that single instance both as DataContext and as ViewModel.
 */
namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;
    
    /// <summary>
    /// GoodsExport.xaml 的交互逻辑
    /// </summary>
    public partial class GoodsExport : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector
    {
        public GoodsExport()
        {
            InitializeComponent();
            ViewModel = new GoodsExportViewModel();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Both accessors are marked NoInlining, so the JIT keeps each one as a real method call
        /// rather than inlining it into callers.
        /// </summary>
        public Zenmetra.ViewModels.GoodsExportViewModel ViewModel
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }
    }
}
