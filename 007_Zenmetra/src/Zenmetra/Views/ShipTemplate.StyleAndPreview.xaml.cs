/*
 * Event handlers for a template editor window: check boxes and radio buttons restyle whichever
 * element is held in the shared currentElement field, and the print button previews the template
 * on sample data. Each style handler reads the sender's Name and compares it with resource strings
 * to pick the style to apply. The handlers then branch on the element's concrete type. StackPanels
 * are changed through their TextBlock children, while Labels and DataGrids are changed directly.
 * The preview path builds a sample TradeInfo and passes it, together with hotPrintSetting, to a
 * ReceiptPrinter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using log4net;
using Zenmetra.Controls;
using Receipts.Printing;

namespace Zenmetra.Views
{
    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {
        //以下是对字体加粗和倾斜的设置
        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            CheckBox button = sender as CheckBox;
            // With no currentElement, or a sender that is not a CheckBox, the handler does nothing.
            if (null != button && null != currentElement)
            {
                string buttonName = button.Name;
                // IsChecked is a nullable bool, so an indeterminate box (null) counts as unchecked
                // and resets the element to normal weight or style.
                bool isChecked = button.IsChecked == true;
                // A name that matches neither resource string falls through both branches, and
                // nothing changes.
                if (GetResourceString(309992).Equals(buttonName))
                {
                    if (currentElement is StackPanel)
                    {
                        StackPanel panel = currentElement as StackPanel;
                        // Only direct TextBlock children are restyled. Nested panels and other
                        // child controls keep their current font.
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBlock)
                            {
                                TextBlock block = child as TextBlock;
                                block.FontWeight = isChecked ? FontWeights.Bold : FontWeights.Normal;
                            }
                        }
                    }
                    else if (currentElement is DataGrid)
                    {
                        DataGrid block = currentElement as DataGrid;
                        // FontWeight is an inherited WPF property, so setting it on the grid
                        // reaches cells that do not set their own weight.
                        block.FontWeight = isChecked ? FontWeights.Bold : FontWeights.Normal;
                    }
                    else if (currentElement is Label)
                    {
                        Label block = currentElement as Label;
                        block.FontWeight = isChecked ? FontWeights.Bold : FontWeights.Normal;
                    }
                }
                else if (GetResourceString(310020).Equals(buttonName))
                {
                    // This branch repeats the bold branch's type checks, but applies Italic or
                    // Normal font style instead of weight.
                    if (currentElement is StackPanel)
                    {
                        StackPanel panel = currentElement as StackPanel;
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBlock)
                            {
                                TextBlock block = child as TextBlock;
                                block.FontStyle = isChecked ? FontStyles.Italic : FontStyles.Normal;
                            }
                        }
                    }
                    else if (currentElement is DataGrid)
                    {
                        DataGrid block = currentElement as DataGrid;
                        block.FontStyle = isChecked ? FontStyles.Italic : FontStyles.Normal;
                    }
                    else if (currentElement is Label)
                    {
                        Label block = currentElement as Label;
                        block.FontStyle = isChecked ? FontStyles.Italic : FontStyles.Normal;
                    }
                }
            }

        }

        //以下是对位置进行设置
        private void OnRadioChanged(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            // With no currentElement, or a sender that is not a RadioButton, the handler does
            // nothing.
            if (null != button && null != currentElement)
            {
                string buttonName = button.Name;
                bool isChecked = button.IsChecked == true;
                // Unlike the other two branches, this one sets Left whether the button is being
                // checked or unchecked.
                if (GetResourceString(310050).Equals(buttonName))
                {
                    // Only StackPanels and Labels are aligned here. A DataGrid, or any other
                    // element type, is left unchanged.
                    if (currentElement is StackPanel)
                    {
                        StackPanel panel = currentElement as StackPanel;
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBlock)
                            {
                                TextBlock block = child as TextBlock;
                                block.TextAlignment = TextAlignment.Left;
                            }
                        }
                    }
                    else if (currentElement is Label)
                    {
                        Label block = currentElement as Label;
                        // Label is a ContentControl with no TextAlignment property, so its content
                        // is positioned through HorizontalContentAlignment instead.
                        block.HorizontalContentAlignment = HorizontalAlignment.Left;
                    }
                }
                else if (GetResourceString(310078).Equals(buttonName))
                {
                    if (currentElement is StackPanel)
                    {
                        StackPanel panel = currentElement as StackPanel;
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBlock)
                            {
                                TextBlock block = child as TextBlock;
                                // Unchecking the centre button returns the text to Left. Left is
                                // therefore the state whenever no centre or right choice is
                                // active.
                                block.TextAlignment = isChecked ? TextAlignment.Center : TextAlignment.Left;
                            }
                        }
                    }
                    else if (currentElement is Label)
                    {
                        Label block = currentElement as Label;
                        block.HorizontalContentAlignment = isChecked ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                    }
                }
                else if (GetResourceString(310110).Equals(buttonName))
                {
                    if (currentElement is StackPanel)
                    {
                        StackPanel panel = currentElement as StackPanel;
                        foreach (var child in panel.Children)
                        {
                            if (child is TextBlock)
                            {
                                TextBlock block = child as TextBlock;
                                // Same fallback as the centre branch: checked gives Right,
                                // unchecked returns to Left.
                                block.TextAlignment = isChecked ? TextAlignment.Right : TextAlignment.Left;
                            }
                        }
                    }
                    else if (currentElement is Label)
                    {
                        Label block = currentElement as Label;
                        block.HorizontalContentAlignment = isChecked ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the sample trade shown in the print preview. Its text fields come from resource
        /// strings and its three time fields come from DateTime.Now, so each preview shows the
        /// moment it was opened.
        /// </summary>
        private TradeInfo CreateTradeInfo()
        {
            //新增测试数据
            var data = new TradeInfo();
            global::App.Orders.TradeFieldAccessors.SetTradeNo(data, GetResourceString(289772));
            SetPrintNo(data, GetResourceString(310140));
            TaobaoTradeSync.DeliveryFormFilter.SetEndTime(data, DateTime.Now);
            TaobaoTradeSync.DeliveryFormFilter.SetBuyerIdent(data, GetResourceString(289882));
            TaobaoTradeSync.DeliveryFormFilter.SetReceiverMobile(data, GetResourceString(289900));
            SearchTradeForTradeNoViewModel.SetReceiverAddress(data, GetResourceString(289926));
            TaobaoTradeSync.DeliveryFormFilter.SetPayTime(data, DateTime.Now);
            TaobaoTradeSync.DeliveryFormFilter.SetConsignTime(data, DateTime.Now);
            // The trade gets a fresh list that ends up holding exactly one order line.
            data.Orders = new List<OrderInfo>();

            OrderInfo order = new OrderInfo();
            // The sample line has a count of 2 and a price of 1.5, so any total the template
            // computes from count times price comes to 3.
            OrderFulfillment.TradeSyncViewModel.SetDealCount(order, 2);
            OrderFulfillment.TradeSyncViewModel.SetDealPrice(order, 1.5);
            OrderFulfillment.TradeSyncViewModel.SetItemName(order, GetResourceString(310162));
            // The order id is fixed at 1, which is enough for a single-line preview.
            global::App.Orders.TradeFieldAccessors.SetOrderId(order, 1);
            OrderFulfillment.TradeSyncViewModel.SetStockAttr(order, GetResourceString(308320));
            OrderFulfillment.TradeSyncViewModel.SetSellCode(order, GetResourceString(308346));
            OrderFulfillment.TradeSyncViewModel.SetItemCode(order, GetResourceString(308330));
            data.Orders.Add(order);
            return data;
        }

        private void OnPrintButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without hotPrintSetting there is nothing to print with, so the user is told and no
                // printer is created.
                if (null != hotPrintSetting)
                {
                    // A new printer is created on every click, so each preview reflects the
                    // current hotPrintSetting.
                    ReceiptPrinter printer = new ReceiptPrinter(hotPrintSetting, 0, 0);
                    // The preview runs against the generated sample trade rather than a real
                    // order, letting the layout be checked without live data.
                    printer.ShowPrintPreview(CreateTradeInfo());
                }
                else
                {
                    MessageBox.Show(" 当前没有传入打印属性");
                    // Returning here skips the rest of the handler. The message box is the only
                    // feedback the user gets.
                    return;
                }

            }
            catch (Exception ex)
            {
                // The catch covers both creating the printer and showing the preview. The user
                // sees a generic failure message, while the full exception goes to the log4net
                // logger.
                MessageBox.Show("因出现异常，本次打印失败！");
                logger.ErrorFormat("发货单打印异常，异常信息：{0}", ex);
            }

        }

    }
}
