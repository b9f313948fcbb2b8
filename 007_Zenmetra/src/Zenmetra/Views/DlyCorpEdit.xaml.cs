/*
 * Edit dialog whose view model comes from an action type and record; Save switches it to Edit mode
 * and refreshes control states.
 */
using System.Windows;
using System.Windows.Controls;
using DlyCorpDialogs;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// DlyCorpEdit.xaml 的交互逻辑
    /// </summary>
    public partial class DlyCorpEdit : BaseWindow
    {

        public DlyCorpEdit(ActionType actionType, DlyCorpInfo dlyCorpInfo)
        {
            InitializeComponent();
            DataContext = new DlyCorpEditViewModel(actionType, dlyCorpInfo);
        }


        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var vm = (this.DataContext as DlyCorpEditViewModel);
            vm.SetActionType(ActionType.Edit);
            // When DataContext is not a DlyCorpInfo, the ?? keeps the current record.
            vm.DlyCorpInfo = (this.DataContext as DlyCorpInfo) ?? vm.DlyCorpInfo;
            vm.UpdateControlStates();
        }
    }
}
