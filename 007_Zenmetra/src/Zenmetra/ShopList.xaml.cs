/*
 * Keeps one lazily created, screen-centred shop list window bound to its view model; static
 * helpers show or focus it and run its download command, and closing only hides it so the instance
 * is reused.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Zenmetra.ViewModels;
using Zenmetra.Controls;
using ShopListing;
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm;

namespace Zenmetra
{
    /// <summary>
    /// ShopList.xaml 的交互逻辑
    /// </summary>
    public partial class ShopList : BaseWindow
    {
        /// <summary>
        /// Null until Instance is first read; closing never clears it.
        /// </summary>
        static ShopList _instance = null;
        public static ShopList Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShopList();
                    _instance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                return _instance;
            }
        }

        public static void ShowWin()
        {
            // A hidden window is shown again; a visible one only gets focus.
            bool isShow = Instance.Visibility == Visibility.Visible;
            if (isShow)
            {
                Instance.Focus();
            }
            else
            {
                Instance.Show();
            }
        }

        /// <summary>
        /// 下载交易记录
        /// </summary>
        public static void DownloadTrade(LoginInfo loginInfo)
        {
            // Reading Instance creates the window first if none exists yet.
            Instance.ViewModel.DownloadCommand.Execute(loginInfo);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Hide();

            // 不让窗体关闭
            e.Cancel = true;

            base.OnClosing(e);
        }

        internal ShopListViewModel ViewModel { get; set; }

        public ShopList()
        {
            this.InitializeComponent();

            ViewModel = new ShopListViewModel();
            this.DataContext = ViewModel;
            // Called after InitializeComponent, which creates gcShopList.
            ViewModel.SetShopGrid(gcShopList);
        }
    }
}
