/*
 * Code-behind for a window that builds a PrintJdDlyAndInvoiceViewModel from orders grouped under
 * string keys, calls its Init with the window, and makes it the DataContext. The window's close
 * events are forwarded to that view model, so the closing logic lives there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
	public partial class PrintJdDlyAndInvoice : BaseWindow
	{
		public PrintJdDlyAndInvoice(Dictionary<string, List<TradeInfo>> mdOrders, bool genPrintNo, bool isGarroren, bool isReGenerateOld)
		{
			this.InitializeComponent();
			PrintJdDlyAndInvoiceViewModel printJdDlyAndInvoiceViewModel = new PrintJdDlyAndInvoiceViewModel(mdOrders, genPrintNo, isGarroren, isReGenerateOld);
			printJdDlyAndInvoiceViewModel.Init(this);
			base.DataContext = printJdDlyAndInvoiceViewModel;
			ViewModel = printJdDlyAndInvoiceViewModel;
		}
		public PrintJdDlyAndInvoice(Dictionary<string, List<TradeInfo>> mdOrders, Dictionary<string, UserDlyFormsInfo> userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld)
		{
			InitializeComponent();
			this.ViewModel = new PrintJdDlyAndInvoiceViewModel(mdOrders,userDlyForms, genPrintNo, isGarroren, isReGenerateOld);
			ViewModel.Init(this);
			this.DataContext = ViewModel;
			// This overload, which also takes per-key user forms, is the only one that gives the
			// view model the ListView control.
			ViewModel.ListView = this.ListView;
		}
		

		private void _win_Closed(object sender, EventArgs e)
		{
			this.ViewModel.WinClosedCommand.Execute(this);
		}

		/// <summary>
		/// Passing the CancelEventArgs through lets the view model cancel the close.
		/// </summary>
		private void _win_Closing(object sender, CancelEventArgs e)
		{
			this.ViewModel.WindowClosing(this, e);
		}

		public PrintJdDlyAndInvoiceViewModel ViewModel { get; set; }


	};
}
