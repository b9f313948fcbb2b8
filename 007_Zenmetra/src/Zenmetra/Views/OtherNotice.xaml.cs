/*
 * Opens a window for a list of trades: a TradeOrderViewModel is built from the list, refreshed,
 * and bound as the DataContext.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;

using log4net;
using Zenmetra.Utility;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Interactivity;
using MySql.Data.MySqlClient;
using System.Windows.Interop;


using Newtonsoft.Json;

using Zenmetra.Models;
using Zenmetra.Controls;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using TradeOrderViews;

namespace Zenmetra.Views
{
    /// <summary>
    /// OtherNotice.xaml 的交互逻辑
    /// </summary>
    public partial class OtherNotice : BaseWindow
    {
        public OtherNotice(List<TradeInfo> tradelist)
        {
            InitializeComponent();

            TradeOrderViewModel vm = new TradeOrderViewModel(tradelist);
            // Refresh runs before binding, so the view's first read already sees the loaded data.
            vm.Refresh();
            this.DataContext = vm;

        }
    }
}
