/*
 * Code-behind for a window where group boxes act as selectable template tiles, all backed by one
 * view model that is built from the action type and flag passed to the constructor. The window
 * loads its XAML, sets the view model as DataContext, then initialises it. A left click highlights
 * one box and hands its header to the view model as the template name, a double-click also runs
 * the save command, and a right click toggles the box's size. Search text from the combo box is
 * pushed to the view model before its search command runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using DevExpress.Xpf.LayoutControl;
using GroupBox = DevExpress.Xpf.LayoutControl.GroupBox;

namespace Zenmetra.Views
{
    public partial class AddDlyTemplate : BaseWindow
    {
        private bool LoadViewXaml = false;
        /// <summary>
        /// Last highlighted group box, kept so the next selection can reset it to white; null until
        /// the first click.
        /// </summary>
        private GroupBox oldGb;
        public Zenmetra.ViewModels.AddDlyTemplateViewModel ViewModel { get; set; }
        public AddDlyTemplate(ActionType actionType, bool isDz)
        {
            if (LoadViewXaml == false)
            {
                Uri resourceLocater = new Uri("/Zenmetra;component/Views/AddDlyTemplate.xaml", System.UriKind.Relative);
                System.Windows.Application.LoadComponent(this, resourceLocater);
                LoadViewXaml = true;
            }
            ViewModel = new Zenmetra.ViewModels.AddDlyTemplateViewModel(actionType, isDz);
            DataContext = ViewModel;
            // Init runs only after DataContext is set, so bindings already point at this view
            // model.
            ViewModel.Init();
        }


        private void gb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupBox gb = (GroupBox)sender;
            // Any state other than Normal, Minimized included, switches to Maximized.
            gb.State = gb.State == GroupBoxState.Normal ? GroupBoxState.Maximized : GroupBoxState.Normal;
        }

        private void gb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupBox gb = (GroupBox)sender;
            if (oldGb != null)
            {
                oldGb.Background = new SolidColorBrush(Colors.White);
            }
            oldGb = gb;
            gb.Background = new SolidColorBrush(Colors.Orange);
            // The header's text becomes the template name the save command works with.
            ViewModel.TemplateName = gb.Header.ToString();
        }

        private void gb_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GroupBox gb = (GroupBox)sender;
            if (oldGb != null)
            {
                oldGb.Background = new SolidColorBrush(Colors.White);
            }
            oldGb = gb;
            gb.Background = new SolidColorBrush(Colors.Orange);
            ViewModel.TemplateName = gb.Header.ToString();
            // The window itself is passed as the command parameter.
            ViewModel.SaveCommand.Execute(this);
        }
        private void ComboBoxEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // A cleared combo box gives a null value, which is stored as an empty search word.
            ViewModel.WordText = e.NewValue?.ToString() ?? string.Empty;
            ViewModel.SearchWordChangedCommand.Execute(null);
        }
    }
}
