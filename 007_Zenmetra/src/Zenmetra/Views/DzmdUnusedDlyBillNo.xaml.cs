/*
 * Window code-behind that binds a new DzmdDlyBillNoViewModel and has it load its bill numbers
 * during construction.
 */
namespace Zenmetra.Views
{
    public partial class DzmdUnusedDlyBillNo : Zenmetra.Controls.BaseWindow
    { 
        public DzmdUnusedDlyBillNo()
        {
            InitializeComponent();
            var viewModel = new BillNoDelivery.DzmdDlyBillNoViewModel();
            DataContext = viewModel;
            viewModel.LoadBillNos();
        }
    }
}
