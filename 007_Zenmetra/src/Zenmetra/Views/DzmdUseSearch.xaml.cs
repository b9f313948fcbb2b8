namespace Zenmetra.Views
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using Zenmetra.Controls;

    /// <summary>
    /// DzmdUseSearch.xaml 的交互逻辑
    /// </summary>
    public partial class DzmdUseSearch : BaseWindow
    {
        public DzmdUseSearch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen template is not read yet: the window has no view model to hand it to.
        /// </summary>
        public DzmdUseSearch(Zenmetra.Models.UserDlyFormsInfo userDlyForm) : this()
        {
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
