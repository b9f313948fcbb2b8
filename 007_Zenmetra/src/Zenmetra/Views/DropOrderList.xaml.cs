/*
 * Window class that hands out one shared instance through GetInstance, creating it the first time
 * it is requested.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Printing;

namespace Zenmetra.Views
{
    /// <summary>
    /// DropOrderList.xaml 的交互逻辑
    /// </summary>
    public partial class DropOrderList : BaseWindow
    {
        private DropOrderListViewModel ViewModel;

        /// <summary>
        /// Shared window returned by GetInstance; null until the first call creates it.
        /// </summary>
        private static DropOrderList _instance;

        internal static DropOrderList GetInstance()
        {
            // Only the first call constructs a window; every later call returns the same object.
            if (_instance == null)
            {
                _instance = new DropOrderList();
            }
            return _instance;
        }
    }
}
