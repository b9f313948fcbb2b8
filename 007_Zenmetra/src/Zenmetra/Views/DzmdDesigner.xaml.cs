/*
 * Code-behind for a print-layout designer window that forwards the hosted designer control's
 * events to its view model. The constructor builds the view model from the file name, binds it as
 * DataContext, hands it the designer control and only then calls Init. A right click opens the
 * context menu, a double click edits and the menu's delete runs the view model's delete command.
 * Deletion of selected items asks for confirmation first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.BLL;
using System.Windows.Forms;
using DevExpress.Mvvm;
using System.Windows.Forms.Integration;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraReports.Parameters;
using System.Drawing.Printing;
using System.Printing;
using Zenmetra.ViewModels;
using Dialogs;

namespace Zenmetra.Views
{
    /// <summary>
    /// DzmdDesigner.xaml 的交互逻辑
    /// </summary>
    public partial class DzmdDesigner : BasicWindow
    {
        public DzmdDesignerViewModel ViewModel { get; private set; }
        public DzmdDesigner(string fileName)
        {
            InitializeComponent();
            ViewModel = new DzmdDesignerViewModel(fileName);
            DataContext = ViewModel;
            // The control is assigned before Init is called, so Init can already reach it.
            ViewModel.MyDesignerControl = designerControl;
            ViewModel.Init();
        }

        private void designerControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The menu opens only for a right click with at least one selected item; other clicks
            // do nothing here.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (designerControl.SelectedItems.Count > 0)
                {
                    menuItem.IsOpen = true;
                }
            }
        }

        private void MenuItem_Click(object c, RoutedEventArgs d)
        {
            ViewModel.MenuItemDeleteCommand.Execute(null);
        }

        private void designerControl_SelectedChanged(SelectedChangedEventArgs e)
        {
            // Edit is enabled exactly when the selection is non-empty, e.g. 0 items gives false.
            this.ViewModel.EditIsEnabled = designerControl.SelectedItems.Count > 0;
        }
        private void designerControl_DoubleClick(object sender, EventArgs e)
        {
            // A double click with nothing selected is ignored; otherwise it takes the same edit
            // path as the menu, passing nulls that MenuEdit_Click never reads.
            if (designerControl.SelectedItems.Count<=0)
            {
                return;
            }
            this.MenuEdit_Click(null, null);
        }
        private void MenuEdit_Click(object c, RoutedEventArgs d)
        {
            this.ViewModel.EditPrintItemCommand.Execute(null);
        }
        private void designerControl_Deleting(DeletingEventArgs e)
        {
            // An empty deletion proceeds without a prompt.
            if (e.LabelItems.Count <= 0)
            {
                return;
            }
            bool isYes = false;
            isYes = MessageBoxHelper.ShowMessage("确定要删除所选项？", "提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK;
            // Choosing Cancel sets e.Cancel to stop the deletion; OK leaves it to proceed.
            if (!isYes)
            {
                e.Cancel = true;
            }
        }
    }
}
