using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// Asks to confirm numbering the other selected orders from the given waybill number; OK
    /// returns true from ShowDialog.
    /// </summary>
    public partial class DlyBillNoRemind : BaseWindow
    {
        public DlyBillNoRemindViewModel ViewModel { get; private set; }

        public DlyBillNoRemind(string thinkNoText)
        {
            InitializeComponent();
            ViewModel = new DlyBillNoRemindViewModel { ThinkNoText = thinkNoText };
            DataContext = ViewModel;
        }
    }
}
