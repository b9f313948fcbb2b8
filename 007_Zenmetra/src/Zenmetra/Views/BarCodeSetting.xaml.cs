/*
 * Window that wraps the given print item in a settings view model, initializes it and binds it as
 * the data context.
 */
using System.Runtime.CompilerServices;

namespace Zenmetra.Views
{
    /// <summary>
    /// 条码设置
    /// </summary>
    public partial class BarCodeSetting : Controls.BaseWindow
    {
        public BarCodeSetting(Controls.PrintItem item)
        {
            InitializeComponent();
            ViewModel = new ViewModels.BarCodeSettingViewModel(item);
            // Init runs before DataContext is assigned, so bindings first attach to the
            // initialized view model.
            ViewModel.Init();
            DataContext = ViewModel;
        }

        public ViewModels.BarCodeSettingViewModel ViewModel { get; private set; }
    }
}
