/*
 * A login window that holds a LoginViewModel2, readable within the assembly but settable only by
 * this class.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using ProxyAuthorization;


namespace Zenmetra.Views
{
    /// <summary>
    /// LoginJd.xaml 的交互逻辑
    /// </summary>
    public partial class LoginJd : BaseWindow
    {
        internal LoginViewModel2 ViewModel { get; private set; }
    }
}
