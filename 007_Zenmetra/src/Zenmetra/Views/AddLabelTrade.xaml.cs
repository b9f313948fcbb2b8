namespace Zenmetra.Views
{
  using DevExpress.Xpf.Editors;
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Zenmetra.Controls;
  using Zenmetra.ViewModels;
  using StringOperations;

  public partial class AddLabelTrade : BaseWindow {

    private AddLabelTradeViewModel _viewModel;

    public AddLabelTrade(Zenmetra.Models.TradeFilterInfo tradeFilterInfo, LoginInfo loginInfo, bool needNotDeal) {
      InitializeComponent();
      ViewModel = new AddLabelTradeViewModel(tradeFilterInfo, loginInfo, needNotDeal, TextBoxGoodsAttr);
      DataContext = ViewModel;
    }
    public AddLabelTradeViewModel ViewModel {
      get {
        return _viewModel;
      }
      private set {
        _viewModel = value;
      }
    }
    
    private void OnNumericInputKeyDown(object c, System.Windows.Input.KeyEventArgs d) {
      TextEdit e = default;
      e = c as TextEdit;
      d.Handled = TextHelpers.IsNumericInputKey(e.Text, d);
    }
    
    private void OnAllowedNumericKeyDown(object c, System.Windows.Input.KeyEventArgs d) {
      TextEdit e = default;
      e = c as TextEdit;
      d.Handled = TextHelpers.IsAllowedNumericKey(e.Text, d);
    }

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal System.Delegate CreateEventHandler(System.Type c, string d) {
      return System.Delegate.CreateDelegate(c, this, d);
    }
    
  }
}
