namespace Zenmetra.Views
{
  using DevExpress.Xpf.Editors;
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Zenmetra.Common.Models;
  using Zenmetra.Controls;
  using Zenmetra.ViewModels;
  using TextUtilities2;
  
  
  public class AddNewTradeGroup : BaseWindow, System.Windows.Markup.IComponentConnector {
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal AddNewTradeGroup _win;
    
    private bool _contentLoaded;
    private AddNewTradeGroupViewModel _viewModel;
    public AddNewTradeGroupViewModel ViewModel {
      get {
        AddNewTradeGroupViewModel c = _viewModel;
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
        c = new System.Uri("/Zenmetra;component/views/addnewtradegroup.xaml", System.UriKind.Relative);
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
      if ((connectionId == 1)) {
        this._win = ((AddNewTradeGroup)(target));
        return;
      }
      this._contentLoaded = true;
    }
  }
}
