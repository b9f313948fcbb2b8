/*
 * Hosts the delivery-bill layout designer, with the view model doing the work. The constructor
 * hands the header designer, footer designer and grid controls to the view model. Refreshing and
 * binding wait until the window has loaded. Width edits resize the window and realign field items.
 * Deleting in either designer triggers a reset command. Closing removes the view model's XML file
 * and sends a stay-statistics notification.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.IO;
using System.Windows;
using Zenmetra;
using Zenmetra.Controls;
using System.Windows.Input;

namespace Zenmetra.Views
{
    /// <summary>
    /// Customize.xaml 的交互逻辑
    /// </summary>
    public partial class Customize : Zenmetra.Controls.BasicWindow
    {
        private global::App.Selection.BillSettingsViewModel _vm;

        private global::Notifications.StatisticStayView _statisticStayView;

        public Customize(Zenmetra.Models.DeliveryBillSettingInfo setting, Zenmetra.Models.ShopInfo shop)
        {
            InitializeComponent();
            this._statisticStayView = new global::Notifications.StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.自定义发货单);
            // The view model gets its designer and grid controls here, before Loaded, so Refresh
            // can already use them.
            this._vm = new global::App.Selection.BillSettingsViewModel(setting, shop);
            this._vm.DesignerHeader = this.DesignerContent;
            this._vm.DesignerFooter = this.DesignerFooter;
            this._vm.GcContent = this.gcContent;
            this.Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Refresh runs before DataContext is set, so bindings first see the refreshed state.
            this._vm.Refresh();
            this.DataContext = this._vm;
        }

        private void designerHeader_Deleting(DeletingEventArgs e)
        {
            // The popup command picks a header or footer reset by its string argument.
            this._vm.GetPopupCommand().Execute("HeaderReset");
        }

        private void designerFooter_Deleting(DeletingEventArgs e)
        {
            this._vm.GetPopupCommand().Execute("FooterReset");
        }

        private void txtWidth_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            double s = this._vm.Width;
            // Convert.ToInt32 rounds, so 9.6 becomes 10 and passes, while 9.4 becomes 9 and leaves
            // the window unchanged.
            bool ff = !string.IsNullOrEmpty(s.ToString()) && Convert.ToInt32(Convert.ToSingle(this._vm.Width)) >= 10;
            if (ff)
            {
                // The margin is subtracted twice, once per side: Width 80 and LRMargin 5 give 70
                // before scaling to pixels.
                s = this._vm.Width - this._vm.LRMargin - this._vm.LRMargin;
                this.Width = this._vm.ToScaledPixels(s.ToString());
                this._vm.AlignFieldItemsRight();
            }
        }

        private void NumericText_KeyDown(object sender, KeyEventArgs e)
        {
            var txt = sender as TextEdit;
            // Setting Handled to true blocks the key; the helper decides this from the current
            // text and the pressed key.
            e.Handled = global::StringOperations.TextHelpers.IsAllowedNumericKey(txt.Text, e);
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // An IOException from this delete is caught, which also skips the notification and
                // base.OnClosed.
                if (!string.IsNullOrEmpty(this._vm.XmlUrl))
                    System.IO.File.Delete(this._vm.XmlUrl);
                this._statisticStayView.Notify("张三界面设计");
                base.OnClosed(e);
            }
            catch (System.IO.IOException ex) { }
        }
    }
}
