using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// AddImportFormName.xaml 的交互逻辑
    /// </summary>
    public partial class AddImportFormName : BaseWindow
    {
        /// <summary>
        /// Not assigned in this file, so it is null until something sets it.
        /// </summary>
        public AddImportFormNameViewModel ViewModel { get; set; }
    }
}
