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
            DataContext = new DzmdShipping.DzmdShipViewModel();
        }

        /// <summary>
        /// The chosen template's courier is handed to the courier binding.
        /// </summary>
        public DzmdUseSearch(Zenmetra.Models.UserDlyFormsInfo userDlyForm) : this()
        {
            ((DzmdShipping.DzmdShipViewModel)DataContext).DlyCorpBinding.InputDlyCorpId = userDlyForm.DlyCorpId.ToString();
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

    }
}
