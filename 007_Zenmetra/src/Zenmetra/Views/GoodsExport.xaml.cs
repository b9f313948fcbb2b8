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
        /// <summary>
        /// Stays null until some caller assigns it.
        /// </summary>
        public Zenmetra.ViewModels.GoodsExportViewModel ViewModel
        {
            // NoInlining keeps each get and set a real call the JIT never inlines.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }
    }
}
