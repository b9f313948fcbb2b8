/*
 * Builds the login window by creating one view model in the constructor and making it the binding
 * source. GetViewModel hands that same instance to other code in the assembly.
 */
using log4net;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;


namespace Zenmetra
{
    /// <summary>
    /// LoginFenXiaoWang.xaml 的交互逻辑
    /// </summary>
    public partial class LoginFenXiaoWang : Zenmetra.Controls.BaseWindow
    {
        private LoginFenXiaoWangViewModel _loginFenXiaoWangMV;

        public LoginFenXiaoWang()
        {
            InitializeComponent();
            _loginFenXiaoWangMV = new LoginFenXiaoWangViewModel();
            // The field and DataContext hold the same object, so callers of GetViewModel see the
            // state the XAML bindings read and write.
            DataContext = _loginFenXiaoWangMV;
        }

        internal LoginFenXiaoWangViewModel GetViewModel()
        {
            return _loginFenXiaoWangMV;
        }
    }
}
