using DevExpress.Xpf.Grid;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Chooses which columns of the order grid are shown; each tick shows or hides its column at once.
    /// </summary>
    public partial class SelectTradeSelecterTemplate : BaseWindow
    {
        public SelectTradeSelecterTemplateViewModel ViewModel { get; private set; }

        public SelectTradeSelecterTemplate(GridControl gridControl)
        {
            InitializeComponent();
            ViewModel = new SelectTradeSelecterTemplateViewModel(gridControl);
            ViewModel.Init();
            DataContext = ViewModel;
        }
    }
}
