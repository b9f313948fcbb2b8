using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Looks up the print records of one waybill number: the first tab by courier, the second by
    /// receiver address.
    /// </summary>
    public partial class CheckedPrintedRecord : BaseWindow
    {
        public CheckedPrintedRecordViewModel ViewModel { get; private set; }

        public CheckedPrintedRecord(LoginInfo loginInfo)
        {
            InitializeComponent();
            ViewModel = new CheckedPrintedRecordViewModel(loginInfo);
            DataContext = ViewModel;
        }
    }
}
