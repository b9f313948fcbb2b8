/*
 * Window that loads its XAML through the parameterless constructor, then builds a
 * TradeReloadProcessViewModel from the trades and login info and binds it as data context.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// TradeReloadProcess.xaml 的交互逻辑
    /// </summary>
    public partial class TradeReloadProcess : Zenmetra.Controls.BaseWindow
    {
        public TradeReloadProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        public TradeReloadProcessViewModel viewModel;

        /// <summary>
        /// 抓单处理界面
        /// </summary>
        /// <param name="tradeList">交易集合</param>
        /// <param name="loginInfo">登录账户（含session）</param>
        public TradeReloadProcess(List<TradeInfo> tradeList, Zenmetra.ViewModels.LoginInfo loginInfo) : this()
        {
            // The local shares the field's name, so the next two lines assign one instance to both
            // DataContext and the public field that outside callers can read.
            var viewModel = new TradeReloadProcessViewModel(tradeList, loginInfo);
            this.DataContext = viewModel;
            this.viewModel = viewModel; 
        }
    }
}
