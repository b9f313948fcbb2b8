/*
 * Prints the current trade as a receipt when the print button is clicked, using the window's print
 * setting; without one it only writes a console note, and any failure is logged and rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.Models;
using System.Windows.Interactivity;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Receipts.Printing;

namespace Zenmetra.Views
{
    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {
        /// <summary>
        /// 打印按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (hotPrintSetting != null)
                {
                    ReceiptPrinter printer = new ReceiptPrinter(hotPrintSetting, 0, 0);
                    // Trade info is built only after a printer exists, so nothing is assembled
                    // when there is no setting.
                    printer.PrintTrade(CreateTradeInfo());
                }
                else
                {
                    Console.WriteLine("print_setting_missing");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("window_loaded");
                logger.Error("open_ShipTemplate_error", ex);
                // Rethrowing after logging passes the exception on to the caller instead of
                // swallowing it.
                throw;
            }
        }
    }
}
