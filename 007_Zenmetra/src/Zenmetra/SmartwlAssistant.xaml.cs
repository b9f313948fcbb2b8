/*
 * Opens the assistant window for a login and a list of trades. It builds the view model, binds it
 * as DataContext, initializes it, and keeps a static reference to it.
 */
using System.Collections.Generic;
using System.Windows.Media.Animation;
using System.Windows;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;

namespace Zenmetra {
    /// <summary>
    /// SmartwlAssistant.xaml 的交互逻辑
    /// </summary>
    public partial class SmartwlAssistant : Controls.BaseWindow {
        /// <summary>
        /// Static, so every instance shares this one field; each newly constructed window
        /// overwrites the previous window's view model here.
        /// </summary>
        private static SmartwlAssistantViewModel WinContext;
        public SmartwlAssistant(LoginInfo loginInfo, List<Models.TradeInfo> trades) {
            InitializeComponent();
            var viewModel = new SmartwlAssistantViewModel(loginInfo, trades);
            this.DataContext = viewModel;
            viewModel.Init();
            WinContext = viewModel;
        }
    }
}
