/*
 * Code-behind for the member page. The constructor builds the controls and creates a
 * MemberPageViewModel. It hands the view model the three grids, makes it the data context, calls
 * Init and hooks Loaded. The first Loaded event applies columns and row style again, and
 * GetSharedInstance returns the page kept in a static field.
 */
using System.Windows;
using System.Windows.Controls;

using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using System.Web.UI;
using DevExpress.Xpf.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace Zenmetra.Views
{
    /// <summary>
    /// MemberPageView.xaml 的交互逻辑
    /// </summary>
    public partial class MemberPageView : BasePage 
    {
        /// <summary>
        /// Every constructor call overwrites this field, so it refers to the most recently created
        /// page.
        /// </summary>
        private static MemberPageView _instance;

        private bool _isDataLoaded;

        public MemberPageView()
        {

            InitializeComponent();
            _instance = this;
            ViewModel = new MemberPageViewModel();
            // The grids are assigned before Init, so they are already set when Init runs.
            ViewModel.GridMember = gcMember;
            ViewModel.MemberReceiveDetail = MemberReceiveDetail;
            ViewModel.MemberTrderDetail = memberTrderDetail;
            DataContext = ViewModel;
            ViewModel.Init();
            this.Loaded += this.Page_Loaded_Handler;

        }

        internal static MemberPageView GetSharedInstance()
        {
            return _instance;
        }

        private void Page_Loaded_Handler(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the page re-enters the visual tree, so columns and
            // row style are applied only on the first load.
            if (!_isDataLoaded)
            {
                _isDataLoaded = true;
                ViewModel.LoadColumns();
                ViewModel.ApplyViewRowStyle();
            }            
        }

        public MemberPageViewModel ViewModel
        {
            get;
            set;
        }
    }
}
