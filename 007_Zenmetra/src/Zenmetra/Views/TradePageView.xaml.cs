/*
 * Hosts a trade grid page. The constructor creates a TradeGridViewModel, gives it the grid and
 * detail controls, and records the page as the static ActiveView. On the first Loaded event it
 * loads lookups, binds the view model as DataContext, then applies two sets of format conditions.
 * When the CodId or MemoFlag column opens its filter popup, it gets a dropdown of filter criteria
 * built from lookup options, headed by a blank entry.
 */
using System;

using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;

using Zenmetra.ViewModels;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using DevExpress.Xpf.Bars;

using App.Trading;
using Lookups;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    public partial class TradePageView : BasePage
    {
        /// <summary>
        /// Each new page overwrites this, so ActiveView returns the most recently constructed
        /// instance.
        /// </summary>
        private static TradePageView _instance;
        /// <summary>
        /// Loaded can fire more than once in WPF, so this flag keeps InitView to a single run.
        /// </summary>
        private bool _pageLoaded = false;

        internal TradeGridViewModel ViewModel { get; set; }

        internal static TradePageView ActiveView
        {
            get { return _instance; }
        }

        public TradePageView()
        {
            InitializeComponent();

            ViewModel = new TradeGridViewModel();
            ViewModel.GridTrade = gcTrade;
            ViewModel.TradeDetail = tradeDetail;

            _instance = this;
        }

        private static string LookupString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!_pageLoaded)
            {
                _pageLoaded = true;
                this.InitView();
            }
        }

        private void InitView()
        {
            ViewModel.LoadLookups();
            // Lookups are loaded before the view model becomes the DataContext, so bindings first
            // evaluate with lookup data present.
            this.DataContext = ViewModel;
            ViewModel.LegacyFormatConditionsA();
            ViewModel.LegacyFormatConditionsB();
        }

        private void column_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            List<object> list;
            switch (e.Column.FieldName)
            {
                case "CodId":
                    list = new List<object>();
                    // The blank first entry carries an empty CustomComboBoxItem as its EditValue
                    // instead of a parsed criterion.
                    list.Add(new CustomComboBoxItem()
                    {
                        DisplayValue = "",
                        EditValue = new CustomComboBoxItem()
                    });
                    foreach (var item in LookupOptions.Colors)
                    {
                        // Display text is ItemImage with "auto" and resource string 247450
                        // removed. The value is a parsed criterion, so ItemValue 3 gives
                        // CodId='3'.
                        CustomComboBoxItem cc = new CustomComboBoxItem()
                        {
                            DisplayValue = item.ItemImage.Replace("auto", "").Replace(LookupString(247450), ""),
                            EditValue =
                            CriteriaOperator
                            .Parse(String.Format(@"CodId='{0}'", item.ItemValue))
                        };
                        list.Add(cc);
                    }
                    e.ComboBoxEdit.ItemsSource = list;
                    break;
                case "MemoFlag":
                    list = new List<object>();
                    list.Add(new CustomComboBoxItem()
                    {
                        DisplayValue = "",
                        EditValue = new CustomComboBoxItem()
                    });
                    foreach (var item in LookupOptions.MemoFlags)
                    {
                        // Uses the same pattern as CodId, but shows ItemText directly.
                        CustomComboBoxItem cc = new CustomComboBoxItem()
                        {
                            DisplayValue = item.ItemText,
                            EditValue =
                            CriteriaOperator
                            .Parse(String.Format(@"MemoFlag='{0}'", item.ItemValue))
                        };
                        list.Add(cc);
                    }
                    e.ComboBoxEdit.ItemsSource = list;
                    break;
                // Other columns keep the grid's default filter popup items.
                default:
                    break;
            }

        }
    }
}
