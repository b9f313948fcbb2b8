/*
 * Opens the evaluation settings window. The data constructor puts the successful trades, the login
 * info and the full trade list into a new view model. It makes that view model both the
 * DataContext and the ViewModel property, then has it check its state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Timers;
using Zenmetra.Utility;
using log4net; 
using Newtonsoft.Json;
using Zenmetra.Common.Models;
using System.Security.Cryptography;
using Zenmetra.BLL;
using Zenmetra.Controls;
using NPOI.HSSF.UserModel;
using System.Net.Http;
using Zenmetra.Models;
using Zenmetra.ViewModels;
namespace Zenmetra
{
    /// <summary>
    /// 评价设置
    /// </summary>
    public partial class TradeEvaluateSetting : BaseWindow
    {
        public TradeEvaluateSetting()
        {
            InitializeComponent();
        }

        public TradeEvaluateSettingViewModel ViewModel { get; set; }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before the view model is
        /// bound.
        /// </summary>
        public TradeEvaluateSetting(List<MyTrade> SuccessTradeList, LoginInfo LoginInfor, List<MyTrade> TradeList)
            : this()
        {
            TradeEvaluateSettingViewModel evaluateSettingViewModel = new TradeEvaluateSettingViewModel();
            evaluateSettingViewModel.SuccessTradeList = SuccessTradeList;
            evaluateSettingViewModel.LoginInfor = LoginInfor;
            evaluateSettingViewModel.TradeList = TradeList;
            this.DataContext = evaluateSettingViewModel;
            this.ViewModel = evaluateSettingViewModel;
            // Runs last, once all three inputs are assigned and the binding is in place.
            evaluateSettingViewModel.CheckState();
        }
    }
}
