/*
 * Window that loads the given delivery results into a new view model and binds that view model as
 * its data context.
 */
using DevExpress.Xpf.Grid;
using DeliveryResults;
using Zenmetra.ViewModels;
using System.Collections.Generic;

namespace Zenmetra.Views
{
    /// <summary>
    /// 物流下单日志
    /// </summary>
    public partial class DeliveryLog : Controls.BaseWindow
    {
        public DeliveryLog(List<DeliveryResultInfo> resultList)
        {
            InitializeComponent();
            DeliveryResultsViewModel vm = new DeliveryResultsViewModel();
            // Results are set before binding, so the grid's first binding sees the full list.
            vm.SetResults(resultList);
            this.DataContext = vm;
        }
    }
}
