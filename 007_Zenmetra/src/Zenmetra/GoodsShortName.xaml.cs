/*
 * Code-behind for a window that edits the ShortName field of goods in a grid. The constructor
 * builds a GoodsShortNameViewModel, hands it the grid and sets it as the data context, and shop
 * changes are passed to its ShopChangedCommand. Edits in the ShortName column are saved at once
 * through Goods. Closing the window notifies the StatisticStayView created at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using Notifications;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Editors;
using StringOperations;

namespace Zenmetra
{
    /// <summary>
    /// GoodsShortName.xaml 的交互逻辑
    /// </summary>
    public partial class GoodsShortName : BaseWindow
    {
        public static RoutedCommand MenuRoutedCommand = new RoutedCommand();

        private StatisticStayView statisticStayView;

        private GoodsShortNameViewModel ViewModel { get; set; }

        public GoodsShortName()
        {
            InitializeComponent();
            statisticStayView = new StatisticStayView(Zenmetra.ViewModels.Models.StatisticStayEnum.商品简称);
            ViewModel = new GoodsShortNameViewModel();
            // The grid is handed over first; the selected goods are read from it.
            ViewModel.GcFilter = gcFilter;
            DataContext = ViewModel;
        }

        private void dpShoplist_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.ShopChangedCommand.Execute(null);
        }

        private void gvFilter_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only ShortName edits are saved here, and edits to other columns are ignored.
            if (e.Column.FieldName != "ShortName")
            {
                return;
            }
            GoodsInfo goodsInfo = gcFilter.GetRow(e.RowHandle) as GoodsInfo;
            if (goodsInfo == null)
            {
                return;
            }
            int goodId = goodsInfo.GoodId;
            Goods goods = new Goods();
            // The stored record is reloaded and the row's fields are copied onto it. If nothing is
            // stored, the grid row itself is added, and the trade update below is skipped.
            GoodsInfo model = goods.GetModel(goodId);
            if (model == null)
            {
                goods.Add(goodsInfo);
                return;
            }
            model.ShopId = goodsInfo.ShopId;
            model.SellCode = goodsInfo.SellCode;
            model.StockCode = goodsInfo.StockCode;
            model.OriginalName = goodsInfo.OriginalName;
            model.ShortName = goodsInfo.ShortName;
            model.PicUrl = goodsInfo.PicUrl;
            model.State = goodsInfo.State;
            goods.Update(model);
            // IsChecked is a nullable bool, so an indeterminate box counts as unchecked.
            if (chkSynchUpdateOrder.IsChecked == true)
            {
                goods.UpdateShortNameInTrade(model);
            }
        }

        private void gcFilter_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+O marks every item in GcFilterList as selected. Only the left Ctrl key is
            // checked, and Handled keeps the grid from acting on the key.
            if (e.Key == Key.O && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
                foreach (GoodsInfo gcFilter in ViewModel.GcFilterList)
                {
                    gcFilter.IsSelected = true;
                }
            }
        }

        private void memoFiltering_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // memoFiltered is recomputed from menoFiltertext and memoFiltering on each edit.
            memoFiltered.Text = TextHelpers.ExtractTokenValue(menoFiltertext.Text, memoFiltering.Text);
        }

        public void MenuRoutedCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        protected override void OnClosed(EventArgs e)
        {
            // The view is notified before the base close runs.
            statisticStayView.Notify("IsClose");
            base.OnClosed(e);
        }
    }
}
