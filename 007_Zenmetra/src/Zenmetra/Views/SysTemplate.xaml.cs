/*
 * Code-behind for the system template window: it loads its XAML, binds a new template download
 * view model, then has it load template information.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views {
    /// <summary>
    /// SysTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class SysTemplate : BaseWindow {
        public SysTemplate() {
            System.Windows.Application.LoadComponent(this, new System.Uri("Views/SysTemplate.xaml", System.UriKind.Relative));
            var viewModel = new TemplateDownloader.TemplateDownloadViewModel();
            DataContext = viewModel;
            // Called after the DataContext assignment, so the loaded template data goes into a
            // view model that is already bound.
            viewModel.LoadTemplateInfos();
        }
    }
}
