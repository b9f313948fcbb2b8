/*
 * Backup-template window that loads its XAML, binds a fresh backup view model as DataContext and
 * calls Refresh on it so the view has data when shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    public partial class BackupTemplate : BaseWindow
    {
        private bool LoadViewXaml = false;
        public BackupTemplate()
        {
            if (LoadViewXaml == false)
            {
                Uri resourceLocater = new Uri("/Zenmetra;component/Views/BackupTemplate.xaml", System.UriKind.Relative);
                System.Windows.Application.LoadComponent(this, resourceLocater);
                LoadViewXaml = true;
            }
            var viewModel = new BackupTemplates.BackupViewModel();
            DataContext = viewModel;
            // Refresh runs after DataContext is assigned, so the bound view sees the data it
            // loads.
            viewModel.Refresh();
        }
    }
}
