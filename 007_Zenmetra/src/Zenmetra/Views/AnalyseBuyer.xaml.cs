using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    ///     AnalyseBuyer.xaml 的交互逻辑
    /// </summary>
    public partial class AnalyseBuyer : BaseWindow
    {
    }
}
