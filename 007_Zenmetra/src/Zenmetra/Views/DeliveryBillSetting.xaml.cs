/*
 * Code-behind for the delivery bill settings window, which leaves the logic to a
 * DeliveryBillSettingViewModel. The constructor creates the view model, binds it as the window's
 * data context and hands it the paper-type list box before initializing it. Shop double-clicks and
 * shop selection changes are forwarded to view model commands. On close, a held StatisticStayView
 * is notified with a resource string.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.BLL;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors.Helpers;
using Notifications;
using Label = System.Windows.Controls.Label;

namespace Zenmetra.Views
{
    /// <summary>
    /// Interaction logic for DeliveryBillSetting.xaml
    /// </summary>
    public partial class DeliveryBillSetting : BaseWindow
    {
        private StatisticStayView statisticStayView;

        public DeliveryBillSettingViewModel ViewModel { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeliveryBillSetting()
        {
            this.ViewModel = new DeliveryBillSettingViewModel();
            InitializeComponent();
            this._Win.DataContext = this.ViewModel;
            // The view model gets the list box control itself, and this is set before Init so that
            // Init can use it.
            this.ViewModel.ListBoxPaperType = this.ListBoxPaperType;
            this.ViewModel.Init();
        }

        private void SelectShopControl_ItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The command receives the shop control as its parameter, not the event sender.
            this.ViewModel.ShoplistItemDoubleClickCommand.Execute(this.selectShopControl);
        }

        private void cmbShops_SelectedIndexChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ViewModel.ShopChangedCommand.Execute(null);
        }

        //当窗口关闭的时候
        protected override void OnClosed(EventArgs e)
        {
            // The notification is sent only when a stay view is held.
            if (this.statisticStayView != null)
            {
                this.statisticStayView.Notify(Resources2.ResourceLookup.GetString2(278488));
            }
            base.OnClosed(e);
        }
    }
}
