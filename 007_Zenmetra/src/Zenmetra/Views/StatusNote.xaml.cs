/*
 * Code-behind for the status note window, which only loads its XAML markup.
 */
using DevExpress.Mvvm.POCO;
using System;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views {
    /// <summary>
    /// StatusNote.xaml 的交互逻辑
    /// </summary>
    public partial class StatusNote : BaseWindow {
        public StatusNote() {
            // Loads the markup from a relative URI instead of calling InitializeComponent; no
            // DataContext is set here.
            System.Windows.Application.LoadComponent(this, new System.Uri("Views/StatusNote.xaml", System.UriKind.Relative));
        }
    }
}
