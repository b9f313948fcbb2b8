namespace Zenmetra.Views
{
    using Microsoft.Win32;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;

    /// <summary>
    /// Login window for the other platform. Unlike LoginMatrix, its view model is open to any
    /// caller through a public property.
    /// </summary>
    public class LoginZhe800 : BaseWindow, IComponentConnector
    {
        internal LoginZhe800 _win;
        private bool _contentLoaded;
        private LoginZhe800ViewModel vmTaobao;

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                System.Uri resourceLocator = new System.Uri("Views/LoginZhe800.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            // Throws if this window has no method named handler that fits delegateType.
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                // Id 1 is the root element. The cast throws if that element is not a LoginZhe800.
                this._win = (LoginZhe800) target;
            }
            else
            {
                // Any other id marks the content as loaded, so a later InitializeComponent call
                // skips loading.
                this._contentLoaded = true;
            }
        }

        /// <summary>
        /// Null until some caller assigns it.
        /// </summary>
        public LoginZhe800ViewModel ViewModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.vmTaobao;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.vmTaobao = value;
            }
        }
    }
}
