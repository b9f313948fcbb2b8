/*
 * Window that hosts the filter editor. Once loaded, it casts its DataContext to
 * ListFilterEditViewModel and calls LoadEditedFilter, so that DataContext must be set before
 * loading.
 */
using Zenmetra.ViewModels;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Zenmetra.Models;

namespace Zenmetra.ListFilterEditing {
    /// <summary>
    /// ListFilterWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class ListFilterWindow : DXWindow {

        public ListFilterWindow() {
            InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            ((ListFilterEditViewModel)this.DataContext).LoadEditedFilter();
        }        
    }
}
