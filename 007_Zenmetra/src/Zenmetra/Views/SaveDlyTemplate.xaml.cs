using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Zenmetra.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// SaveDlyTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class SaveDlyTemplate : BaseWindow
    {
        /// <summary>
        /// This class never assigns it, so it stays null unless set from outside.
        /// </summary>
        public SaveDlyTemplateViewModel ViewModel { get; set; }
      
    }
}
