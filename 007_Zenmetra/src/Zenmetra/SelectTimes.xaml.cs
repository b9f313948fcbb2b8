/*
 * Window code-behind that creates a fresh SelectTimesModel and makes it the data context, so the
 * XAML bindings resolve against that model.
 */
using System.Windows;
using System.Windows.Controls;

using Zenmetra.Models;
using Zenmetra.Controls;
using DevExpress.Data;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Editors;
using Zenmetra.Common.Models;

namespace Zenmetra
{
    /// <summary>
    /// SelectTimes.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTimes : BaseWindow
    {
        public SelectTimes()
        {
            InitializeComponent();
            ViewModel = new SelectTimesModel();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Assigning a new model here later does not update DataContext.
        /// </summary>
        public SelectTimesModel ViewModel { set; get; }
    }
}
