/*
 * Login window that exposes a shop authorization view model, readable within the assembly but
 * assigned only by this class.
 */
using log4net;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Newtonsoft.Json.Linq;
using Zenmetra.BLL;
using Newtonsoft.Json;
using Zenmetra.ViewModels;
using System.Windows;
using ShopAuthorization;

namespace Zenmetra.Views
{
    /// <summary>
    /// LoginMGJ.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMGJ : BaseWindow
    {
        internal ShopAuthViewModel ViewModel { get; private set; }
    }
}
