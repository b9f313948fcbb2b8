using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using DevExpress.Xpf.Grid;

using log4net;
using Zenmetra.Utility;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Interactivity;
using MySql.Data.MySqlClient;
using System.Windows.Interop;

using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using TradePrinting;

namespace Zenmetra
{
    /// <summary>
    /// PickDocument.xaml 的交互逻辑
    /// </summary>
    public partial class PickDocument : BaseWindow
    {
        public PickDocument()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so all PickDocument windows share it, and each constructor call replaces it;
        /// Loaded and OnClosing act on the window's own view model, its DataContext.
        /// </summary>
        private static TradePrintViewModel viewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tradeList">拣货订单集合</param>
        /// <param name="loginInfo">登录信息</param>
        public PickDocument(List<TradeInfo> tradeList, LoginInfo loginInfo)
            : this()
        {
            // 拣货单ViewModel
            viewModel = new TradePrintViewModel();
            // 传递订单集合
            viewModel.SetTrades(tradeList);
            // 传递登录信息
            viewModel.SetLoginUser(loginInfo);
            // 设置表格控件
            viewModel.Grid = gcTrade;
            // 设置数据源
            this.DataContext = viewModel;
            // 初始化
            viewModel.ReloadPrintState();
            // The window itself reaches the view model only on Loaded, after the visual tree has
            // been built.
            this.Loaded += new RoutedEventHandler(PickDocument_Loaded);
        }

        /// <summary>
        /// 窗体加载事件处理函数
        /// </summary>
        /// <param name="sender">objectType = object/em = 发送者</param>
        /// <param name="e">objectType = RoutedEventArgs/em = 事件数据</param>
        void PickDocument_Loaded(object sender, RoutedEventArgs e)
        {
            ((TradePrintViewModel)DataContext).Loaded(this);
        }

        /// <summary>
        /// 窗体关闭中事件处理函数
        /// </summary>
        /// <param name="e">objectType = CancelEventArgs/em = 事件数据</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs before base.OnClosing raises Closing, so the column layout is restored even if
            // a Closing handler then cancels the close.
            ((TradePrintViewModel)DataContext).RestoreColumns();
            base.OnClosing(e);
        }

    }
}
