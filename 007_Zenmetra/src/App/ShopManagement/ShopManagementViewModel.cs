/*
 * Exposes five DelegateCommand properties alongside private handlers that add a shop, open
 * template management, download trades for the shop selected in the main window, show the settings
 * window, and start a process whose command text comes from a resource string and a login token.
 */
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm;
using Zenmetra;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using System.Runtime.CompilerServices;
using ShopManagement;
using App.ProcessLauncher;
using Resources2;

namespace App.ShopManagement
{
    class ShopManagementViewModel:ZenmetraViewModel
    {

        private object _page;

        #region Commands

        public DelegateCommand AddShopCommand { get; set; }
        
        public DelegateCommand MyTemplateCommand { get; set; }
        
        public DelegateCommand DownOrderCommand { get; set; }
        
        public DelegateCommand SettingCommand { get; set; }
        
        public DelegateCommand QuestionCommand { get; set; }


        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddShop()
        {
            ShopDialogHelper.AddShop();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenTemplateManage()
        {
            new TemplateManage().Show();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownOrder()
        {
            // MainWindow.view is static and can be null, for example before the main window
            // exists; in that case the method does nothing.
            if (MainWindow.view != null)
            {
                bool flag = MainWindow.view.ShopsBinding.ShoplistSelectedItem == null;
                // Trades are downloaded only when a shop is selected in the list; with no
                // selection the call is skipped silently.
                if (!flag)
                {
                    ShopList.DownloadTrade(MainWindow.view.ShopsBinding.ShoplistSelectedItem);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Setting()
        {
            var setting = new SetParams();
            setting.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Show opens the window without blocking, so the method returns while the window stays
            // open.
            setting.Show();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QuestionFile()
        {
           string token = ShellLauncher.BuildLoginToken();
           // A null token is replaced by an empty string, so the format call still builds a
           // command string rather than receiving null.
           ShellLauncher.TryStartProcess(string.Format(ResourceLookup.GetString2(240196), token ?? ""));
        }
        #endregion
    }
}
