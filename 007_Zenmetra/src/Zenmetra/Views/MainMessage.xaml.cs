using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// MainMessage.xaml 的交互逻辑
    /// </summary>
    public partial class MainMessage : BaseWindow
    {
     
    }
}
