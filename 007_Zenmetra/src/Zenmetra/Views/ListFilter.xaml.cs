using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
namespace Zenmetra.Views
{
    /// <summary>
    /// ListFilter.xaml 的交互逻辑
    /// </summary>
    public partial class ListFilter : BaseWindow
    {
        /// <summary>
        /// Not assigned here; the caller sets ViewModel before any code reads it.
        /// </summary>
        public ListFilterViewModel ViewModel { get; set; }
        public ListFilter()
        {
            InitializeComponent();
        }
    }
}
