/*
 * Shows a report in a report viewer window. The constructor builds a ReportPreviewViewModel, fills
 * it with the data set, parameter string, column list and login, hands it the viewer control and
 * this window, makes it the DataContext and only then calls ShowReport. The first
 * RenderingComplete event switches the viewer to print layout at 100 percent zoom.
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

using System.Data;

using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using ReportPrinting;

namespace Zenmetra
{
    /// <summary>
    /// PickingPrint.xaml 的交互逻辑
    /// </summary>
    public partial class PickingPrint : BasicWindow
    {
        public PickingPrint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so every PickingPrint window shares it and each constructor call replaces it;
        /// the window itself binds through its DataContext.
        /// </summary>
        private static ReportPreviewViewModel viewModel;

        /// <summary>
        /// Set after the first completed render, so later RenderingComplete events leave the
        /// display mode and zoom the user picked alone.
        /// </summary>
        private bool isRendered;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isPreview">是否是预览</param>
        /// <param name="dataset">数据集</param>
        /// <param name="dlyNoBoxs">快递码</param>
        /// <param name="removeColumnList">需要移除的列名</param>
        /// <param name="loginInfo">登录信息</param>
        public PickingPrint(bool isPreview, DataSet dataset, string dlyNoBoxs, List<string> removeColumnList, LoginInfo loginInfo)
            : this()
        {
            viewModel = new ReportPreviewViewModel();
            viewModel.IsReady = isPreview;
            viewModel.ReportData = dataset;
            viewModel.ParameterValue = dlyNoBoxs;
            viewModel.SelectedKeys = removeColumnList;
            viewModel.CurrentLogin = loginInfo;
            viewModel.MyReportViewer = PrintReportViewer;
            viewModel.Win = this;
            this.DataContext = viewModel;
            // Called last, because it relies on the data, parameters, viewer and window set above.
            viewModel.ShowReport();
        }

        /// <summary>
        /// 渲染完成 触发设置可打印标识    设置缩放/还原标识
        /// </summary>
        /// <param name="sender">objectType = object/em = 事件发送者</param>
        /// <param name="e">objectType = RenderingCompleteEventArgs/em = 事件参数</param>
        private void reportViewer_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            if (!isRendered)
            {
                // Percent zoom mode is needed before ZoomPercent takes effect.
                PrintReportViewer.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                PrintReportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                PrintReportViewer.ZoomPercent = 100;
                isRendered = true;
            }
        }
    }
}
