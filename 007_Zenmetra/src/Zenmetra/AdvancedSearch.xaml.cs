/*
 * A search window that binds a fresh OrderEditViewModel on each button click and exposes its
 * status text as FilterCondition. A StatisticStayView created at construction is notified with a
 * looked-up resource string when the window closes.
 */
using System;
using System.Windows;
using Notifications;
using OrderManagement;
using Zenmetra.Controls;
using Zenmetra.Models;

namespace Zenmetra
{
    /// <summary>
    /// AdvancedSearch.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedSearch : BaseWindow
    {
        StatisticStayView _statisticStayView;
        public AdvancedSearch()
        {
            InitializeComponent();
            _statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.高级查询);
        }

        private void OpenWin_Click(object sender, RoutedEventArgs e)
        {
            // Each click replaces the DataContext, discarding whatever the previous model held.
            this.DataContext = new OrderEditViewModel();

        }

        public string FilterCondition
        {
            get {
                string re = "";
                // Before the first click the DataContext is not an OrderEditViewModel, so an empty
                // string is returned, never null.
                if (this.DataContext is OrderEditViewModel)
                {
                    re = (this.DataContext as OrderEditViewModel).GetStatusText() ?? "";
                }
                else
                {
                    re = "";
                }
                return re;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            _statisticStayView.Notify(Resources2.ResourceLookup.GetString2(170304));
            base.OnClosed(e);
        }
    }
}
