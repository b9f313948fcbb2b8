namespace Zenmetra
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using Zenmetra.Controls;
	using Zenmetra.Models;
	using Zenmetra.ViewModels;
	using DevExpress.Xpf.Grid;
	using GridExport;

    /// <summary>
    /// ExportTrades.xaml 的交互逻辑
    /// </summary>
    public partial class ExportTrades : BaseWindow
    {
        private static ExportTrades _current;

        internal static ExportTrades GetCurrentInstance()
        {
            return _current;
        }

        public string _fileName { get; set; }

        private ExportViewModel ViewModel { get; set; }

        public Action ExportFinishedAction { get; set; }

        public ExportTrades(TableView view, Action exportFinishedAction)
        {
            InitializeComponent();
            _current = this;
            ExportFinishedAction = exportFinishedAction;
            ViewModel = new ExportViewModel(view);
            DataContext = ViewModel;
        }

        private void ExportTrades_Closed(object sender, EventArgs e)
        {
            if (this.ExportFinishedAction != null)
            {
                this.ExportFinishedAction();
            }
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
