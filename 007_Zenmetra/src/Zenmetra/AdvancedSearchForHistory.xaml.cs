namespace Zenmetra
{
  using DevExpress.Xpf.Editors;
  using System;
  using System.Windows;
  using Notifications;
  using OrderManagement;
  using Zenmetra.Controls;

  public partial class AdvancedSearchForHistory : BaseWindow {

    private StatisticStayView _statisticStayView;

    public AdvancedSearchForHistory() {
      InitializeComponent();
      _statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.高级查询);
    }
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
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal System.Delegate CreateEventHandler(System.Type c, string d) {
      return System.Delegate.CreateDelegate(c, this, d);
    }
    
  }
}
