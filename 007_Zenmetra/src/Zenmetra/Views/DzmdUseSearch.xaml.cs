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
    public class DzmdUseSearch : BaseWindow, IComponentConnector
    {
        internal DzmdUseSearch _win;

        internal ComboBoxEdit cmbShops;

        internal Button btnSave;

        internal GridControl gcDzmdUseList;

        private bool _contentLoaded;

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if ((this._contentLoaded == true))
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri((string)("/Zenmetra;component/views/channelorderservice/dzmdusesearch.xaml"), System.UriKind.Relative);
#line 1 "..\..\..\Views\ChannelOrderService\DzmdUseSearch.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
#line default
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
                    this._win = ((DzmdUseSearch)(target));
                    return;
                case 2:
                    this.cmbShops = ((DevExpress.Xpf.Editors.ComboBoxEdit)(target));
                    return;
                case 3:
                    this.btnSave = ((System.Windows.Controls.Button)(target));
                    return;
                case 4:
                    this.gcDzmdUseList = ((DevExpress.Xpf.Grid.GridControl)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
