/*
 * Printer settings window: builds a PrinterSettingsViewModel, sets its selected index, initializes
 * it, then binds the window to it.
 */
using Zenmetra.Controls;
using Zenmetra.Utility;
using PrintSettings;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Windows.Ink;
using System.Printing;
using System.Web;

namespace Zenmetra
{
    /// <summary>
    /// LockPrinter.xaml 的交互逻辑
    /// </summary>
    public partial class LockPrinter : BaseWindow
    {
        /// <summary>
        /// With no argument, the window opens at selected index 1.
        /// </summary>
        public LockPrinter() : this(1)
        {
        }

        public LockPrinter(int selectedIndex)
        {
            InitializeComponent();

            PrinterSettingsViewModel viewModel = new PrinterSettingsViewModel();
            // The index is set before Initialize, and DataContext is assigned last, so bindings
            // first read the initialized model.
            viewModel.SelectedIndex = selectedIndex;
            viewModel.Initialize();
            this.DataContext = viewModel;
        }
    }
}
