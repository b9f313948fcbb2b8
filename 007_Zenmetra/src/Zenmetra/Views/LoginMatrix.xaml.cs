namespace Zenmetra.Views
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Zenmetra.Controls;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;

    /// <summary>
    /// Login window for one platform. It holds its view model in a private field that only this
    /// class can assign.
    /// </summary>
    public class LoginMatrix : BaseWindow, IComponentConnector
    {
        internal LoginMatrix _win;
        private bool _contentLoaded;
        private LoginMatrixViewModel vmMatrixSDKBase;

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                System.Uri resourceLocator = new System.Uri("Views/LoginMatrix.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            // Throws if this window has no method named handler that fits delegateType.
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [EditorBrowsable(EditorBrowsableState.Never), MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                // Id 1 is the root element. The cast throws if that element is not a LoginMatrix.
                this._win = (LoginMatrix) target;
            }
            else
            {
                // Any other id also marks the content as loaded, so a later InitializeComponent
                // call skips loading.
                this._contentLoaded = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LoginMatrixViewModel GetViewModel()
        {
            // Returns null until SetViewModel has run.
            return this.vmMatrixSDKBase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetViewModel(LoginMatrixViewModel value)
        {
            this.vmMatrixSDKBase = value;
        }
    }
}
