namespace Zenmetra
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using Zenmetra.Controls;
	using Zenmetra.ViewModels;

	public partial class AreasUpdate : BaseWindow
    {

		public AreaUpdateViewModel ViewModel { get; set; }

		public AreasUpdate(LoginInfo loginInfo)
		{
			InitializeComponent();
			ViewModel = new AreaUpdateViewModel(loginInfo, this);
			DataContext = ViewModel;
		}

		[DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
		{
			return System.Delegate.CreateDelegate(delegateType, this, handler);
		}
		
	}
}
