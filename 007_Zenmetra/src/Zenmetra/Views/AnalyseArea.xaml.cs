/*
 * Shows analysis for one shop by binding an AnalyseViewModel built from the shop id, calling Init
 * only after it is set as DataContext.
 */
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.Views
{
    /// <summary>
    /// AnalyseArea.xaml 的交互逻辑
    /// </summary>
    public partial class AnalyseArea : BaseWindow
    {
        public AnalyseArea(int shopId)
        {
            InitializeComponent();
            var viewModel = new Zenmetra.Common.AnalyseViewModel(shopId);
            DataContext = viewModel;
            viewModel.Init();
        }

    }
}
