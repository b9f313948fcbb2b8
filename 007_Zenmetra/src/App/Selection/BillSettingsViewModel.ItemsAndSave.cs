/*
 * Turns checkbox choices into footer label items and keeps both designers in step with the
 * checkboxes, popups and grid setting. Selected designer items can also uncheck their matching
 * boxes. Before closing the dialog, saving requires both designers to hold at least one label and
 * the layout export to succeed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Adds a label for each checked entry in SendInfo and deletes the label of each unchecked
        /// one, then closes the footer popup.
        /// </summary>
        private void BuildFooterLabels()
        {
            bool flag;
            bool removed = false;
            // The label is built before IsChecked is tested, so unchecked entries also get one,
            // but it is never used.
            foreach (CheckBoxData item in SendInfo)
            {
                ItemMatcher matcher = new ItemMatcher();
                matcher.Item = item;
                FieldItem labelItem = new FieldItem();
                SetPrintItemFixHeight(labelItem, true);
                SetFieldCaption(labelItem, item.Content);
                // Size depends on the caption: "快递条码" gets 74x90, "派件条码" gets 90x90, and any other
                // caption gets 150x20.
                flag = !item.Content.Equals("快递条码");
                if (flag)
                {
                    flag = !item.Content.Equals("派件条码");
                    if (flag)
                    {
                        labelItem.Rect = new Rectangle(0, 0, 150, 20);
                    }
                    else
                    {
                        labelItem.Rect = new Rectangle(0, 0, 90, 90);
                    }
                }
                else
                {
                    labelItem.Rect = new Rectangle(0, 0, 74, 90);
                }
                flag = !item.IsChecked;
                if (flag)
                {
                    if (DeleteItem(DesignerFooter, item.Content))
                    {
                        removed = true;
                    }
                    continue;
                }
                // A checked entry is added only if the matcher finds no existing footer label, so
                // repeated calls do not create duplicates.
                if (DesignerFooter.LabelItems.FirstOrDefault<PrintItem>(matcher.Matches) != null)
                {
                    continue;
                }
                DesignerFooter.LabelItems.Add(labelItem);
                // Only the new label's rectangle, grown by one pixel on each side, is redrawn. For
                // 150x20 at the origin this is (-1,-1,152,22).
                DesignerFooter.Invalidate(Rectangle.Inflate(labelItem.Rect, 1, 1));
            }
            FooterPopupIsOpen = false;
            // Deletions redraw the whole footer once, after the loop, rather than once per
            // deletion.
            if (removed)
            {
                DesignerFooter.Invalidate();
            }
        }
        private void ClosePopups(string item)
        {
            switch (item)
            {
                case "二维码":
                    {
                        HeaderPopupIsOpen = false;
                        break;
                    }
                case "表格":
                    {
                        FooterPopupIsOpen = false;
                        break;
                    }
                default:
                    {
                        // A caption matching neither literal closes the content popup only if it
                        // equals the string looked up by that key.
                        if (item == (string)LookupString(73114))
                        {
                            ContentPopupIsOpen = false;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// A null or unrecognised caption does nothing.
        /// </summary>
        private void ProcessSelection(string item)
        {
            string str = item;
            if (str != null)
            {
                if (str == "二维码")
                {
                    WriteHeaderItems();
                    return;
                }
                if (str == "表格")
                {
                    WriteFooterItems();
                    return;
                }
            }
        }
        private void WriteHeaderItems()
        {
            IList<PrintItem> item = DesignerHeader.SelectedItems;
            foreach (var d in item)
            {
                // Each selected header item must be a FieldItem. Any other type throws
                // InvalidCastException.
                SetCheckBoxChecked(RecInfo, ((FieldItem)d).Caption, false);
            }
        }
        private void WriteFooterItems()
        {
            foreach (var d in DesignerFooter.SelectedItems)
            {
                SetCheckBoxChecked(SendInfo, ((FieldItem)d).Caption, false);
            }
        }
        private void ApplyGridVisibility()
        {
            DesignerHeader.IsShowGrid = IsShowGrid;
            DesignerFooter.IsShowGrid = IsShowGrid;
        }
        protected override void SaveCommandExecute(Window window)
        {
            bool flag;
            // Empty header: shows the first message below and returns. Empty footer: shows the
            // second and returns.
            flag = !(DesignerHeader.LabelItems.Count == 0);
            if (flag)
            {
                flag = !(DesignerFooter.LabelItems.Count == 0);
                if (!flag)
                {
                    MessageBox.Show("快递条码，派件条码，子母件标识，收件人姓名，必须打印其中之一。", "SET", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // A failed export returns with no message from this method and leaves the window
                // open.
                flag = !TryExportLayout();
                if (flag)
                {
                    return;
                }
            }
            else
            {
                MessageBox.Show("请在唛头上添加字段。", "SET", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBox.Show("模板设置成功。", "SET", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // Setting DialogResult is what reports success to the code that opened the window.
            window.DialogResult = true;
            window.Close();
        }
    }
}
