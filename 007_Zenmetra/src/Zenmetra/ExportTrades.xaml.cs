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
    public class ExportTrades : BaseWindow, IComponentConnector
    {
        private static ExportTrades _current;

        internal ExportTrades Win;

        private bool _contentLoaded;

        internal static ExportTrades GetCurrentInstance()
        {
            return _current;
        }

        public string _fileName { get; set; }

        private ExportViewModel ViewModel { get; set; }

        public Action ExportFinishedAction { get; set; }

        private void ExportTrades_Closed(object sender, EventArgs e)
        {
            if (this.ExportFinishedAction != null)
            {
                this.ExportFinishedAction();
            }
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if ((this._contentLoaded == true))
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri((string)("/Zenmetra;component/views/exporttrades.xaml"), System.UriKind.Relative);

            
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {

            switch (connectionId)
            {
                case 1:
                    this.Win = ((ExportTrades)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
