/*
 * Opens the logistics selection window for a list of trades and a login. The constructor passes
 * both, plus the window itself, to a new view model, which becomes the binding source.
 * GetViewModel exposes that instance to other code in the assembly.
 */
using log4net;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Logistics;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using WebSocket4Net;

namespace Zenmetra.Views
{
    /// <summary>
    /// Intelligentlogistics.xaml 的交互逻辑
    /// </summary>
    public partial class Intelligentlogistics : Zenmetra.Controls.BaseWindow
    {
        private LogisticsSelectViewModel _viewModel;

        internal LogisticsSelectViewModel GetViewModel()
        {
            return _viewModel;
        }

        public Intelligentlogistics(List<TradeInfo> tradeInfos, LoginInfo loginInfo)
        {
            InitializeComponent();
            // Passing this gives the view model a reference to the window that owns it.
            this._viewModel = new LogisticsSelectViewModel(tradeInfos, loginInfo, this);
            // The field must be assigned first, because GetViewModel only returns it.
            this.DataContext = GetViewModel();
        }
    }
}
