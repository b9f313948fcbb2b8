/*
 * Window that builds a member-level view model from the login info, binds it as the data context
 * and applies the shop selection straight away. Shop selection changes are forwarded to the view
 * model's command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using Zenmetra.Models;
using Zenmetra.Controls;
using MemberLevelManagement;
using StringOperations;


namespace Zenmetra.Views
{
    /// <summary>
    /// RankM.xaml 的交互逻辑
    /// </summary>
    public partial class RankM: BaseWindow
    {
        public RankM(Zenmetra.ViewModels.LoginInfo login)
        {
            InitializeComponent();
            var viewModel = new ShopMemberLevelViewModel(login);
            DataContext = viewModel;
            // Runs only after the view model is set as the data context.
            viewModel.ApplyShopSelection();
        }

        private void cmbShops_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ShopMemberLevelViewModel)DataContext).ShopChangedCommand.Execute(null);
        }

        private void txtKeyDown(object sender, KeyEventArgs e)
        {
            TextEdit textbox = sender as TextEdit;
            // The helper's result becomes Handled, and a true value stops the key from reaching
            // the editor.
            e.Handled = TextHelpers.IsAllowedNumericKey(textbox.Text, e);
        }
    }
}
