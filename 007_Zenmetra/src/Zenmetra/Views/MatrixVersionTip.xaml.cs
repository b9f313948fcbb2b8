namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Zenmetra.ViewModels;
    using Zenmetra.Controls;

    public partial class MatrixVersionTip : BaseWindow
    {
    }
}
