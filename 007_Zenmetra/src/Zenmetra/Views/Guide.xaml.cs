/*
 * Guide window that creates a StatisticStayView tagged StatisticStayEnum.初始化向导 when it is
 * constructed, then notifies it with "Guide" once it has closed.
 */
using System;
using Zenmetra.Common;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Notifications;

namespace Zenmetra.Views {
    /// <summary>
    /// Guide.xaml 的交互逻辑
    /// </summary>
    public partial class Guide : BaseWindow {
        private StatisticStayView statisticStayView;

        public Guide()
        {
            InitializeComponent();
            statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.初始化向导);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Notify runs before base.OnClosed, so it happens ahead of any Closed event handlers.
            statisticStayView.Notify("Guide");
            base.OnClosed(e);
        }
    }
}
