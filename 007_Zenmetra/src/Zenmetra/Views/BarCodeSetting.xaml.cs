using System.Runtime.CompilerServices;

namespace Zenmetra.Views
{
    /// <summary>
    /// 条码设置
    /// </summary>
    public partial class BarCodeSetting : Controls.BaseWindow
    {
        /// <summary>
        /// Private setter: callers can read this view model but not replace it.
        /// </summary>
        public ViewModels.BarCodeSettingViewModel ViewModel { get; private set; }
    }
}
