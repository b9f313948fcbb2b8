/*
 * Trade detail dialog whose button closes it with a true result, which ShowDialog returns to the
 * caller.
 */
using Zenmetra.Controls;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{    
    /// <summary>
    /// TradeDetailMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class TradeDetailMessageBox : BaseWindow
    {
      

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This only closes the window if it was opened with ShowDialog.
            this.DialogResult = true;
        }
    }
}
