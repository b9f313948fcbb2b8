/*
 * Dialog window that creates a SaveDlyTemplateViewModel from an ActionType, a dlyCorpId and a
 * template name, and uses it as its DataContext.
 */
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
        public SaveDlyTemplateViewModel ViewModel { get; set; }

        /// <summary>
        /// Passes an empty string as dlyCorpId, so callers without that id reach the same setup.
        /// </summary>
        public SaveDlyTemplate(ActionType actionType, string templateName) : this(actionType, "", templateName)
        {
        }

        public SaveDlyTemplate(ActionType actionType, string dlyCorpId, string templateName)
        {
            InitializeComponent();
            ViewModel = new SaveDlyTemplateViewModel(actionType, dlyCorpId, templateName);
            DataContext = ViewModel;
        }
      
    }
}
