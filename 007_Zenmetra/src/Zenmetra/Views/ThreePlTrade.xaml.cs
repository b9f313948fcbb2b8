/*
 * Window code-behind that wraps the gcTrade grid in a ThreePlTradeViewModel used as data context;
 * when the shop combo box changes, it stores the chosen LoginInfo on the view model and runs its
 * selection command.
 */
namespace Zenmetra.Views {
    using Zenmetra.ViewModels;
    using Zenmetra.Controls;

    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// ThreePlTrade.xaml 的交互逻辑
    /// </summary>
    public partial class ThreePlTrade : BaseWindow {
        // 视图模型对象
        ThreePlTradeViewModel _vm = null;

        public ThreePlTrade() {
            InitializeComponent();
            _vm = new ThreePlTradeViewModel(gcTrade);
            DataContext = _vm;
        }

        private void cmbShopList_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
            // 执行刷新命令
            var cb = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
            // Events from any sender that is not a ComboBoxEdit are ignored.
            if (cb != null) {
                _vm.ShopsBinding.ShoplistSelectedItem = (LoginInfo)cb.SelectedItem;
                _vm.SelectedIndexCommand.Execute(null);
            }
        }
    }
}
