/*
 * Login window for one platform: the constructor passes the platform code and login info straight
 * into a new LoginMatrixViewModel, stores it, and makes it the window's DataContext so the XAML
 * bindings read from it.
 */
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

    public partial class LoginMatrix : BaseWindow
    {
        private LoginMatrixViewModel vmMatrixSDKBase;

        public LoginMatrix(string platformCode, LoginInfo loginInfo)
        {
            InitializeComponent();
            // The model must be stored before DataContext is assigned, since GetViewModel just
            // reads the field.
            SetViewModel(new LoginMatrixViewModel(platformCode, loginInfo));
            DataContext = GetViewModel();
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            // Resolves a handler method by name on this window; throws if none matches the
            // delegate type.
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LoginMatrixViewModel GetViewModel()
        {
            return this.vmMatrixSDKBase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetViewModel(LoginMatrixViewModel value)
        {
            this.vmMatrixSDKBase = value;
        }
    }
}
