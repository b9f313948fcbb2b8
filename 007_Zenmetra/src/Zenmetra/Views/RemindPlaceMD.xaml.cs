using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// RemindPlaceMD.xaml 的交互逻辑
    /// </summary>
    public partial class RemindPlaceMD : BaseWindow
    {
        /// <summary>
        /// This constructor sets no DataContext or view model; only the XAML is loaded.
        /// </summary>
        public RemindPlaceMD()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page has nothing that shows the form name, so it is not kept.
        /// </summary>
        public RemindPlaceMD(string formName) : this()
        {
        }
    }
}
