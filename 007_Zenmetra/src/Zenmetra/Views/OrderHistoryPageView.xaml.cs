#pragma warning disable 1591

#pragma warning disable 1591

namespace Zenmetra.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Markup;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using Zenmetra.Common.Models;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;

    /// <summary>
    /// OrderHistoryPageView
    /// </summary>
    public partial class OrderHistoryPageView : Zenmetra.Controls.BasePage {
        
        #pragma warning disable 1591

        public OrderHistoryPageViewModel ViewModel { get; set; }

        private static OrderHistoryPageView Instance;

        private bool _columnsLoaded;

        #pragma warning restore 1591

        #pragma warning restore 1591

        public OrderHistoryPageView() {
            InitializeComponent();
            Instance = this;
            ViewModel = new OrderHistoryPageViewModel();
            ViewModel.HistoryTrade = gcTrade;
            ViewModel.SubHistoryTrade = gcSubTrade;
            DataContext = ViewModel;
            ViewModel.Init();
        }

        internal static OrderHistoryPageView GetInstance() {
            return Instance;
        }

        private void BasePage_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!_columnsLoaded) {
                _columnsLoaded = true;
                this.ViewModel.LoadColumns();
            }
        }

        private void gcTrade_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.ViewModel.SelectedTradeChangedCommand.Execute(null);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
    }
}
