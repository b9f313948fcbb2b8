/*
 * Opens a window whose view model is built with a reference to the window itself and bound as its
 * DataContext right after the XAML content loads.
 */
using Zenmetra.Controls;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using System.Windows.Markup;

namespace Zenmetra.Views
{
    /// <summary>
    /// DownLoadNewCainiao.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadNewCainiao : BaseWindow
    {           
        public DownLoadNewCainiao()
        {
            InitializeComponent();
            // The view model receives this window so it can act on the window directly.
            ViewModel = new DownLoadNewCainiaoViewModel(this);
            DataContext = ViewModel;
        }

        private DownLoadNewCainiaoViewModel _viewModel;
        public DownLoadNewCainiaoViewModel ViewModel
        {
                get { return _viewModel; }
                set
                {
                    _viewModel = value;
                }
        }
    }
}
