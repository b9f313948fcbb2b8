/*
 * Window code-behind that creates its view model from the login info, makes it the data context,
 * and then calls its Init.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Printing;
using System.Windows;

namespace Zenmetra
{
    /// <summary>
    /// DownMGJOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownMGJOrder : BaseWindow
    {
        public DownMGJOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownMGJOrderViewModel(login);
            DataContext = ViewModel;
            // Init runs only after DataContext is set, so bindings already point at this view
            // model when it starts.
            ViewModel.Init();
        }

        public DownMGJOrderViewModel ViewModel { get; set; }
    }
}
