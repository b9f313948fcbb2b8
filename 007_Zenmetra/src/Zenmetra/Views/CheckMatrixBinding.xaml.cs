/*
 * Window exposing a view model that only this class can assign.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class CheckMatrixBinding : BaseWindow
    {
        internal CheckMatrixBindingViewModel ViewModel { get; private set; }
    }
}
