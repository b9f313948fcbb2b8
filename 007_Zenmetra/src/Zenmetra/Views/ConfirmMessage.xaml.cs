/*
 * Confirmation dialog code-behind: the constructor creates a ConfirmMessageViewModel and passes it
 * both trade collections, the flag and the type. It then binds the model as DataContext and
 * exposes it through ViewModel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Common;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.Views
{
	/// <summary>
    /// ConfirmMessage.xaml 的交互逻辑
	/// </summary>
	public partial class ConfirmMessage : BaseWindow
	{
		public ConfirmMessage(List<TradeInfo> seltradeList, ObservableCollection<TradeInfo> tradeList,bool isReGenerateOld,int type)
		{
			InitializeComponent();
            ConfirmMessageViewModel vm = new ConfirmMessageViewModel();
            // Init gets the selected trades, the full collection, the reuse flag and the type
            // together.
            vm.Init(seltradeList, tradeList, isReGenerateOld , type);
			this.DataContext = vm;
			this.ViewModel = vm;
		}
        public ConfirmMessageViewModel ViewModel { get; set; }
	}
}
