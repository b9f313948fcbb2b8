/*
 * Code-behind for a WPF page that shows a trade grid and lets the user pick a logistics form for
 * the selected trade. The constructor creates a TradeListViewModel, hands it the named grid,
 * detail, popup and tree controls, hooks the Loaded and button-menu events, and then records
 * itself as the static current instance. On the first Loaded event the view model is initialised
 * and becomes the DataContext. Double-clicking an entry in the logistics list saves the new form
 * on the selected trade and then closes the popup. The filter-popup handler fills column filter
 * lists with parsed criteria, and RefreshDly passes a refresh on to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Zenmetra.BLL;
using Zenmetra.Controls;
using Zenmetra.Models;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels;
using TradeManagement;
using Dialogs;
using LoginSupport;
using RegionLookup;

namespace Zenmetra.Views
{
    /// <summary>
    /// OrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderPageView : BasePage
    {
        /// <summary>
        /// Every constructor overwrites this field, so CurrentInstance returns the most recently
        /// constructed page.
        /// </summary>
        private static OrderPageView _instance;

        /// <summary>
        /// Loaded can fire again when the page is shown again; this flag limits RefreshDetailPage
        /// to the first time.
        /// </summary>
        private bool _loaded;

        internal TradeListViewModel ViewModel { get; set; }

        internal static OrderPageView CurrentInstance
        {
            get { return _instance; }
        }

        public OrderPageView()
        {
            InitializeComponent();

            // The view model is given direct references to these controls here, before any Loaded
            // event, so later calls such as PopupReachable.RefreshData depend on this wiring.
            ViewModel = new TradeListViewModel();
            ViewModel.GridTrade = GridTrade;
            ViewModel.TradeDetail = TradeDetail;
            ViewModel.PopupReachable = PopupReachable;
            ViewModel.SetTradeTree(TradeTree);

            this.Loaded += new RoutedEventHandler(OrderPage_Loaded);
            ButtonMenu.ItemClick += new ItemClickEventHandler(BarItem_ItemClick);

            // Assigned last, after the view model and handlers are in place.
            _instance = this;
        }

        // Rebuilt from its name and caller: a click on the button menu runs the view model's button command for the item's ButtonId tag.
        void BarItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Takes the Tag from a FrameworkElement or a FrameworkContentElement sender; for any
            // other sender the tag is null.
            object tag = sender is FrameworkElement fe ? fe.Tag : (sender as FrameworkContentElement)?.Tag;
            // Tags that are not a ButtonId, null included, do nothing.
            if (tag is ButtonId id) ViewModel.ButtonMenuItemClickCommand.Execute(id);
        }

#region 代码自动生成

        /// <summary>
        /// 显示回调函数
        /// </summary>
        void OrderPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_loaded)
            {
                _loaded = true;

                RefreshDetailPage();
            }
        }

        /// <summary>
        /// 初始化视图模型并绑定到页面
        /// </summary>
        private void RefreshDetailPage()
        {
            // The view model is initialised before it becomes the DataContext, so bindings first
            // see initialised state.
            ViewModel.InitializeView();
            this.DataContext = ViewModel;
            // These three calls run after DataContext is set, in this fixed order.
            ViewModel.LegacyFormatStubOne();
            ViewModel.LegacyFormatStubTwo();
            ViewModel.LegacyFormatStubThree();
        }

        #endregion

        #region 详情

        /// <summary>
        /// 双击物流行，为当前订单选择物流
        /// </summary>
        private void TableView_RowDoubleClicked(object sender, RowDoubleClickEventArgs e)
        {
            #region 确认传入参数正确
            TradeInfo trade;
            LoginInfo info;

            // The trade comes from the view model's selection; the double-clicked row only
            // supplies the ReachableInfo.
            trade = ViewModel.SelectedTrade;
            if (trade == null)
                return;

            // Only the first selected row is used; any further selected rows are ignored.
            var selectRows = e.Source.SelectedRows;
            if (selectRows == null || selectRows.Count <= 0)
                return;

            ReachableInfo reachable = selectRows[0] as ReachableInfo;
            if (reachable == null)
                return;

            // An entry with no FormName shows a message and returns early, leaving the trade
            // unsaved and PopupIsOpen unchanged.
            if (string.IsNullOrEmpty(reachable.FormName))
            {
                MessageBoxHelper.ShowCaptionMessage("物流公司已不相同，单号已不适合打印，确定要选择吗？", "定单物流选择");
                return;
            }
            #endregion

            // If the form already matches, nothing is saved or refreshed; the method only goes on
            // to close the popup.
            if (trade.DlyForm != reachable.FormName)
            {
                trade.DlyForm = reachable.FormName;

                string hint = String.Empty;
                FilterTrade(trade, out hint);

                // The shop is looked up by the trade's ShopType and ShopIdent; if none is found,
                // the partner query is skipped but the trade is still saved below.
                info = ShopLoader.LoadShopCollection().Get(
                        trade.ShopType, trade.ShopIdent);
                if (info != null)
                {
                    long regionId = RegionResolver.ResolveRegionId(
                        info.ShopState, info.ShopCity, info.ShopDistrict);
                    // Partners are queried only for a positive region id and only once some page
                    // instance has been constructed.
                    if (regionId > 0 && CurrentInstance != null)
                    {
                        ViewModel.QueryLogisticsPartners(regionId, trade, info);
                    }
                }

                // Persists the trade with its new DlyForm through the business layer, after the
                // partner query has run.
                Trade tradeBLL = new Trade();
                tradeBLL.Update(trade);

                // 刷新
                ViewModel.PopupReachable.RefreshData();
            }

            // 触发更新
            ViewModel.PopupIsOpen = false;
        }

        /// <summary>
        /// 检查订单是否已设置物流模板
        /// </summary>
        private bool FilterTrade(TradeInfo trade, out string hint)
        {
            // hint starts empty, so callers always receive a non-null string. Only a null or empty
            // DlyForm fails: "" returns false with a hint, and any non-empty name returns true.
            hint = "";
            if (string.IsNullOrEmpty(trade.DlyForm))
            {
                hint = "订单未设置物流模板";
                return false;
            }

            return true;
        }

        #endregion

        #region 过滤
        /// <summary>
        /// Only four column field names are handled. Each builds a list whose first entry is a
        /// fixed display item, followed by one entry per lookup option, and assigns it to the
        /// popup's combo box. For any other column, ItemsSource is not touched.
        /// </summary>
        private void TableView_FilterPopupEvent(object sender, FilterPopupEventArgs e)
        {
            List<Object> list = null;

            string fieldName = e.Column.FieldName;

            if (fieldName == "PrintStatus")
            {
                // 打印状态
                list = new List<Object>();
                CustomComboBoxItem col = new CustomComboBoxItem();
                (col).DisplayValue = "Карьер Мазсаш";
                (col).EditValue = new CustomComboBoxItem();
                list.Add(col);

                foreach (var item in Lookups.LookupOptions.PrintStatus)
                {

                    CustomComboBoxItem it = new CustomComboBoxItem();
                    (it).DisplayValue = item.ItemText;
                    (it).EditValue = DevExpress.Data.Filtering.CriteriaOperator.Parse(string.Format("[PrintStatus] = {0}", item.ItemValue), new object[0]);

                    list.Add(it);
                }
                e.ComboBoxEdit.ItemsSource = list;
                return;
            }
            else if (fieldName == "Colors")
            {
                // 客户颜色标记
                list = new List<Object>();
                CustomComboBoxItem col = new CustomComboBoxItem();
                (col).DisplayValue = "Карьер Мазсаш";
                (col).EditValue = new CustomComboBoxItem();
                list.Add(col);

                foreach (var item in Lookups.LookupOptions.Colors)
                {
                    CustomComboBoxItem it = new CustomComboBoxItem();
                    (it).DisplayValue = item.ItemImage.Replace("【", "").Replace("】", "");
                    (it).EditValue = DevExpress.Data.Filtering.CriteriaOperator.Parse(string.Format("[ColorNum] = {0}", item.ItemValue), new object[0]);

                    list.Add(it);
                }
                e.ComboBoxEdit.ItemsSource = list;
                return;
            }
            else if (fieldName == "ShippingStatus")
            {
                // 发货状态
                list = new List<Object>();
                CustomComboBoxItem col = new CustomComboBoxItem();
                (col).DisplayValue = "Карьер Мазсаш";
                (col).EditValue = new CustomComboBoxItem();
                list.Add(col);

                foreach (var item in Lookups.LookupOptions.ShippingStatus)
                {

                    CustomComboBoxItem it = new CustomComboBoxItem();
                    (it).DisplayValue = item.ItemText;
                    (it).EditValue = DevExpress.Data.Filtering.CriteriaOperator.Parse(string.Format("[ShippingStatus] = {0}", item.ItemValue), new object[0]);

                    list.Add(it);
                }
                e.ComboBoxEdit.ItemsSource = list;
                return;
            }
            else if (fieldName == "MemoFlags")
            {
                // 备注旗帜
                list = new List<Object>();
                CustomComboBoxItem col = new CustomComboBoxItem();
                (col).DisplayValue = "Карьер Мазсаш";
                (col).EditValue = new CustomComboBoxItem();
                list.Add(col);

                foreach (var item in Lookups.LookupOptions.MemoFlags)
                {
                    CustomComboBoxItem it = new CustomComboBoxItem();
                    (it).DisplayValue = item.ItemText;
                    (it).EditValue = DevExpress.Data.Filtering.CriteriaOperator.Parse(string.Format("[MemoFlags] = {0}", item.ItemValue), new object[0]);

                    list.Add(it);
                }
                e.ComboBoxEdit.ItemsSource = list;
                return;
            }
        }

        #endregion

        /// <summary>
        /// 取得最新物流信息
        /// </summary>
        public void RefreshDly()
        {
            // Passes straight to the view model; the page itself adds no logic here.
            ViewModel.RefreshDlyInfo();
        }
    }
}
