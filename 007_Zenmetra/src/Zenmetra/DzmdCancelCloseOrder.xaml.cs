namespace Zenmetra
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;

    /// <summary>
    /// DzmdCancelCloseOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DzmdCancelCloseOrder : BaseWindow
    {

        public DzmdCancelCloseOrderViewModel ViewModel { get; set; }

        public DzmdCancelCloseOrder()
        {
            InitializeComponent();
            ViewModel = new DzmdCancelCloseOrderViewModel();
            DataContext = ViewModel;
            ViewModel.Init();
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
