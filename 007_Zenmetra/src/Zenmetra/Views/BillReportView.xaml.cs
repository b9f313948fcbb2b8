/*
 * Report preview window: the constructor hands the embedded report viewer and the window itself to
 * a BillReportViewModel before calling Init. It binds that model as DataContext and waits for
 * Loaded to call OnLoad. The first completed render switches the viewer to print layout at 100%
 * zoom.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Common;
using Zenmetra.Models;
using Microsoft.Reporting.WinForms;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
	/// <summary>
	/// BillReportView.xaml 的交互逻辑
	/// </summary>
	public partial class BillReportView : BasicWindow
	{
		private bool initialPrintingSettings = false;

        public BillReportViewModel ViewModel { get; set; }
		public BillReportView( bool isPreview ,List<AppConfigInfo> appConfigList, ShopInfo shopInfo )
		{
			InitializeComponent();
            BillReportViewModel vm = new BillReportViewModel(isPreview,appConfigList, shopInfo);
            // The viewer and window are assigned before Init, so Init can already use them.
            vm.MyReportViewer = reportViewer;
            vm.Win = this;
            vm.Init();
			this.DataContext = vm;
            this.ViewModel = vm;
            this.Loaded += new RoutedEventHandler(BillReportView_Loaded);
        }
		
        void BillReportView_Loaded(object sender, RoutedEventArgs e)
		{
		    // OnLoad is deferred to Loaded so it runs once the window's visual tree exists.
		    this.ViewModel.OnLoad();
		}

		private void ReportViewer_RenderingComplete(object sender, RenderingCompleteEventArgs e)
		{
			// The flag limits this to the first RenderingComplete, so later renders keep any
			// display mode or zoom the user set.
			if (!initialPrintingSettings)
			{
                reportViewer.SetDisplayMode(DisplayMode.PrintLayout);
                reportViewer.ZoomMode = ZoomMode.Percent;
                reportViewer.ZoomPercent = 100;
				initialPrintingSettings = true;
			}
		}
	}
}
