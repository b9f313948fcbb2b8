namespace Zenmetra.Views
{
  using DevExpress.Xpf.Editors;
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Zenmetra.Controls;
  using Zenmetra.ViewModels;
  using TextUtilities2;
  
  
  public class AddLabelTrade : BaseWindow, System.Windows.Markup.IComponentConnector {
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal AddLabelTrade _win;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.CheckBox BuyerRemark;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.CheckBox SellerRemark;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.CheckBox Memo1;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.CheckBox Memo2;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.TextBox TextBoxGoodsAttr;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal System.Windows.Controls.Slider Slider;
    
    private bool _contentLoaded;
    private AddLabelTradeViewModel _viewModel;
    public AddLabelTradeViewModel ViewModel {
      get {
        AddLabelTradeViewModel c = _viewModel;
        return c;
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
    public void InitializeComponent() {
      System.Uri c = default;
      if ((this._contentLoaded == false)) {
        this._contentLoaded = true;
        c = new System.Uri("/Zenmetra;component/views/addlabeltrade.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, c);
      }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal System.Delegate CreateEventHandler(System.Type c, string d) {
      return System.Delegate.CreateDelegate(c, this, d);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
      switch (connectionId)
      {
      case 1:
      this._win = ((AddLabelTrade)(target));
      return;
      case 2:
      this.BuyerRemark = ((System.Windows.Controls.CheckBox)(target));
      return;
      case 3:
      this.SellerRemark = ((System.Windows.Controls.CheckBox)(target));
      return;
      case 4:
      this.Memo1 = ((System.Windows.Controls.CheckBox)(target));
      return;
      case 5:
      this.Memo2 = ((System.Windows.Controls.CheckBox)(target));
      return;
      case 6:
      this.TextBoxGoodsAttr = ((System.Windows.Controls.TextBox)(target));
      return;
      case 7:
      this.Slider = ((System.Windows.Controls.Slider)(target));
      return;
      }
      this._contentLoaded = true;
    }
  }
}
