using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// A branch's print records; the ticked ones (up to 20) get their recorded waybill number and
    /// form written back to their orders.
    /// </summary>
    public partial class DlyOperateRecords : BaseWindow
    {
        public DlyOperateRecordsViewModel ViewModel { get; private set; }

        public DlyOperateRecords()
        {
            InitializeComponent();
            ViewModel = new DlyOperateRecordsViewModel(cbx_title_shopType);
            DataContext = ViewModel;
        }
    }
}
