/*
 * Hosts a template designer control and forwards its mouse, selection and delete events to a
 * DesignerViewModel built from the template file and edited flag. Double-click and the context
 * menu's edit item both run the view model's edit command, and editing is enabled only while items
 * are selected. Deletes that include label items need OK confirmation. A stay-statistics view is
 * created on construction and notified when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Notifications;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Designer.xaml 的交互逻辑
    /// </summary>
    public partial class Designer : BasicWindow
    {
        private StatisticStayView statisticStayView;

        public static Designer Instance { get; private set; }

        public Designer(string templateFile, bool hasEdited)
        {
            InitializeComponent();
            _win = this;
            this.statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.快递单模板编辑器);
            ViewModel = new DesignerViewModel(templateFile, hasEdited);
            DataContext = ViewModel;
            // Assigned before Init so the control is already set when Init runs.
            ViewModel.MyDesignerControl = this.designerControl;
            ViewModel.Init();
            // Instance is set only after Init returns and refers to the most recently constructed
            // window.
            Instance = this;
        }
        private void designerControl_DoubleClick(object sender, EventArgs e)
        {
            var num = this.designerControl.SelectedItems.Count;
            var bolEdit = num > 0;
            if (bolEdit)
            {
                // Null sender and args are passed, and the edit handler ignores both.
                this.MenuEdit_Click(null, null);
            }
        }

        private void designerControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Right-clicking with nothing selected leaves the menu closed.
            if (e.Button == System.Windows.Forms.MouseButtons.Right && this.designerControl.SelectedItems.Count > 0)
            {
                this.menuItem.IsOpen = true;
            }
        }

        public DesignerViewModel ViewModel { get; private set; }

        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.MenuItemDeleteCommand.Execute(null);
        }

        private void MenuEdit_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.EditPrintItemCommand.Execute(null);
        }

        private void designerControl_SelectedChanged(SelectedChangedEventArgs e)
        {
            this.ViewModel.EditIsEnabled = this.designerControl.SelectedItems.Count > 0;
        }

        private void designerControl_Deleting(DeletingEventArgs e)
        {
            if (e.LabelItems.Count > 0)
            {
                var result = Dialogs.MessageBoxHelper.ShowMessage("出411", "出412", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result != MessageBoxResult.OK)
                {
                    // Any result other than OK, including Cancel, blocks the delete.
                    e.Cancel = true;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            this.statisticStayView.Notify(Resources2.ResourceLookup.GetString2(315458));
            base.OnClosed(e);
        }
    }
}
