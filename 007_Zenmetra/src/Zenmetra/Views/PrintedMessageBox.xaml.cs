/*
 * Message dialog whose only handled action is a button click that closes it with a true result for
 * the caller of ShowDialog.
 */
using Zenmetra.Controls;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;

namespace Zenmetra.Views
{    
    /// <summary>
    /// PrintedMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class PrintedMessageBox : BaseWindow
    {
        public PrintedMessageBox()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog; on a window opened with
            // Show it throws instead.
            this.DialogResult = true;
        }
    }
}
