/*
 * Settings window code-behind: the constructor builds a SetParamsViewModel, binds it as
 * DataContext and calls Init, and creates a StatisticStayView tagged 设置. On close it saves the
 * parameters and calls Notify on that view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Common;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Notifications;

namespace Zenmetra
{
	/// <summary>
	/// SetParams.xaml 的交互逻辑
	/// </summary>
	public partial class SetParams : BaseWindow
	{
		private StatisticStayView statisticStayView;

		public SetParams()
		{
			InitializeComponent();
			ViewModel = new SetParamsViewModel();
			DataContext = ViewModel;
			ViewModel.Init();
			statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.设置);
		}

		public SetParamsViewModel ViewModel { get; set; }
		protected override void OnClosed(EventArgs e)
		{
			// SaveParams runs on every close, ahead of Notify and base.OnClosed.
			ViewModel.SaveParams();
			statisticStayView.Notify("");
			base.OnClosed(e);
		}
	}
}
