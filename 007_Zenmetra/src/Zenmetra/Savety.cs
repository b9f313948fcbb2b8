/*
 * Shows a window whose view model is created, bound as the data context and then initialized from
 * the login info. Closing the window runs the view model's close command before the base close
 * handling.
 */
using System;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using DevExpress.Xpf.Core;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    public partial class Savety : BaseWindow
    {

        public Savety(LoginInfo loginInfo)
        {
            InitializeComponent();
            ViewModel = new SavetyViewModel(this);
            DataContext = ViewModel;
            // Init runs only after the view model is already the data context.
            ViewModel.Init(loginInfo);
        }

        private SavetyViewModel _model;
        internal SavetyViewModel ViewModel
        {
            get { return _model; }
            private set { _model = value; }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs on every close, whatever started it, and passes this window as the command
            // parameter.
            this.ViewModel.CloseCommand.Execute(this);
            base.OnClosed(e);
        }
    }
}
