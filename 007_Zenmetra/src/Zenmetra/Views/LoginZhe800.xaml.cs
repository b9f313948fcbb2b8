/*
 * Login window whose LoginZhe800ViewModel sits in a field exposed through a read/write ViewModel
 * property, plus a factory that binds named handler methods for event wiring.
 */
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

    public partial class LoginZhe800 : BaseWindow
    {
        private LoginZhe800ViewModel vmTaobao;

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Returns null until a caller assigns a model; the setter only stores the field and does
        /// not touch DataContext.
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
