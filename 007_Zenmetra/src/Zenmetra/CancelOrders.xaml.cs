namespace Zenmetra
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using Zenmetra.Controls;
	using Zenmetra.ViewModels;

	public class AreasUpdate : BaseWindow, IComponentConnector
    {
		internal AreasUpdate _win;

		private bool _contentLoaded;

		public AreaUpdateViewModel ViewModel { get; set; }

		[DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if ((_contentLoaded == true))
			{
				return;
			}
			_contentLoaded = true;
			System.Uri resourceLocater = new System.Uri((string)("/Zenmetra;component/cancelorders.xaml"), System.UriKind.Relative);
			
			#line 1 "..\..\CancelOrders.xaml"
			System.Windows.Application.LoadComponent(this, resourceLocater);
			
			#line default
			#line hidden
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
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
			this._win = ((AreasUpdate)(target));
			return;
			}
			this._contentLoaded = true;
		}
	}
}
