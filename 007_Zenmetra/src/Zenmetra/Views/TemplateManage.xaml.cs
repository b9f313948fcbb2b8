/*
 * Template management window. The constructor starts stay tracking, then creates and initializes
 * the view model, and window events forward to that view model. On load it offers to add a user
 * delivery template. On closing it saves the selected shop and, if an order page is open,
 * refreshes that page's delivery info. On closed it notifies the stay tracker.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Notifications;
namespace Zenmetra.Views
{
    /// <summary>
    /// TemplateManage.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateManage : BaseWindow
    {
        #region 字段

        private StatisticStayView _Logger;
        #endregion
        #region 构造函数
        public TemplateManage()
        {

            InitializeComponent();
            // Created before anything else so the close notification in OnClosed has a tracker for
            // this page.
            _Logger = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.我的模板管理);
            ViewModel = new TemplateManageViewModel();
            // The grid is handed over before Init runs; the commands read their selection from it.
            ViewModel.GcTemplate = gcTemplate;
            DataContext = ViewModel;
            ViewModel.Init();
        }

        #endregion

        #region 属性
        public Zenmetra.ViewModels.TemplateManageViewModel ViewModel { get; private set; }
        #endregion

        #region 方法

        #endregion

        #region 事件

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowAddUserDlyTemplate();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.ViewModel.SaveDzmdShop();
            // The order page may not be open, so the refresh runs only when a current instance
            // exists.
            if (OrderPageView.CurrentInstance != null)
            {
                OrderPageView.CurrentInstance.ViewModel.RefreshDlyInfo();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            _Logger.Notify("E3打单 -> 模板管理 ->关闭窗口");
            base.OnClosed(e);
        }

        /// <summary>
        /// 保存选中的店铺
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbShops_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Saves on every shop selection change as well as on closing.
            this.ViewModel.SaveDzmdShop();
        }
        #endregion

    }
}
