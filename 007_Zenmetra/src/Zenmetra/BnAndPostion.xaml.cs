/*
 * Opens a window for editing product positions and binds it to a new ProductPosViewModel, which is
 * given the window itself.
 */
using DevExpress.Xpf.Grid;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using ProductPosEditor;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra {
    /// <summary>
    /// BnAndPostion.xaml 的交互逻辑
    /// </summary>
    public partial class BnAndPostion : BaseWindow {

        private static ProductPosViewModel _viewModel;

        public BnAndPostion() {
            InitializeComponent();
            // The view model is created per window instance and receives this window as its owner.
            this.DataContext = new ProductPosViewModel(this);
        }
        

    }
}
