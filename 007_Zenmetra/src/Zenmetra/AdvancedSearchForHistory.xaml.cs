namespace Zenmetra
{
  using DevExpress.Xpf.Editors;
  using System;
  using System.Windows;
  using Notifications;
  using OrderManagement;
  using Zenmetra.Controls;
  
  
  public class AdvancedSearchForHistory : BaseWindow, System.Windows.Markup.IComponentConnector {
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal AdvancedSearchForHistory _win;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal DateEdit dtFromDate;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
    internal DateEdit dtToDate;
    
    private StatisticStayView _statisticStayView;
    private bool _contentLoaded;
    private void OnLoaded(object c, System.Windows.RoutedEventArgs d) {
      this.DataContext = new OrderEditViewModel();
    }
    
    public string FilterCondition {
      get {
        string c = default;
        if ((this.DataContext is OrderEditViewModel)) {
          object k = ((OrderEditViewModel)(this.DataContext)).GetStatusText();
          if ((k == null)) {
            k = "";
          }
          c = ((string)(k));
          return c;
        }
        c = "";
        return c;
      }
    }
    
    protected override void OnClosed(System.EventArgs e) {
      _statisticStayView.Notify("UserHistoryTable");
      base.OnClosed(e);
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent() {
      System.Uri c = default;
      if ((this._contentLoaded == false)) {
        this._contentLoaded = true;
        c = new System.Uri("/Zenmetra;component/views/advancedsearchforhistory.xaml", System.UriKind.Relative);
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
      this._win = ((AdvancedSearchForHistory)(target));
      return;
      case 2:
      this.dtFromDate = ((DateEdit)(target));
      return;
      case 3:
      this.dtToDate = ((DateEdit)(target));
      return;
      }
      this._contentLoaded = true;
    }
  }
}
