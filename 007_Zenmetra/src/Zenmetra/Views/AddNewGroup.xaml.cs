/*
 * Opens a dialog for adding a group. The constructor builds a view model from the edited tag, shop
 * id and add type, binds it as data context, then calls Init. Two key handlers filter what may be
 * typed into their editors.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using Zenmetra.ViewModels;
using StringOperations;

namespace Zenmetra.Views
{
    /// <summary>
    /// AddNewGroup.xaml 的交互逻辑
    /// </summary>
    public partial class AddNewGroup : Zenmetra.Controls.BaseWindow
    {
        /// <summary>
        /// AddNewGroupViewModel ViewModel
        /// </summary>
        public AddNewGroupViewModel ViewModel { private set; get; }

        /// <summary>
        /// 初始化AddNewGroup控件
        /// </summary>
        public AddNewGroup(PropertyNodeItem editTag, int shopId, AddNewGroupType addType)
        {
            InitializeComponent();
            ViewModel = new AddNewGroupViewModel(editTag, shopId, addType);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        private void EdtIDCardInfo_OnKeyDown(object sender, KeyEventArgs e)
        {
            var edit = sender as TextEdit;
            // Handled takes the helper's verdict on the current text and key, so a true result
            // swallows the keystroke.
            e.Handled = TextHelpers.IsNumericInputKey(edit.Text, e);
        }


        private void EdtMobilePhone_OnKeyDown(object sender, KeyEventArgs e)
        {
            var edit = sender as TextEdit;
            // Same pattern as above, with a different helper for this editor.
            e.Handled = TextHelpers.IsAllowedNumericKey(edit.Text, e);
        }
    }
}
